/*
 * Builds three scrolling wheels of hour, minute and AM/PM buttons each time the state is
 * activated, reads the value lined up under each wheel's ray object when Next is pressed, and
 * writes that time into the current party's date. Initialize destroys and recreates every button,
 * then MoveGrid scrolls the wheels to the party's stored time, but only when an earlier GetTime
 * has left CheckForTime set. GetTime turns the 12-hour pick into a 24-hour DateTime on the party's
 * existing day. OnButtonPressed rejects a same-day start within six minutes of now before pushing
 * the title and description state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SelectTimeState : MonoBehaviour, IStateControl
{
    public GameObject AddTitleDescription;

    public GameObject HourPlaceHolder;
    public GameObject MinPlaceHolder;
    public GameObject TTPlaceHolder;

    public GameObject HourUIGrid;
    public GameObject MinUIGrid;
    public GameObject TTUIGrid;

    public GameObject HourRay;
    public GameObject MinuteRay;
    public GameObject TTRay;
    
    /// <summary>
    /// These lists own the spawned buttons so RemoveButtons can destroy them on the next
    /// Initialize; anything placed in them from the Inspector is destroyed too.
    /// </summary>
    public List<GameObject> HourButtons;
    public List<GameObject> MinButtons;
    public List<GameObject> TTButtons;

    private int NumOfButtons;
    private int ButtonCounter;

    private int SelectedHour;
    private int SelectedMinute;
    private string SelectedTT;
    /// <summary>
    /// Makes GetTime read the wheels only once; Initialize and a rejected Next clear it.
    /// </summary>
    private bool TimeRetrieved;

    public bool BreakOut;
    /// <summary>
    /// Set by GetTime and cleared by MoveGrid or a rejected Next, so the wheels jump to the stored
    /// time only when the screen is rebuilt after an accepted Next.
    /// </summary>
    private bool CheckForTime;

    private void Initialize()
    {
        RemoveButtons();

        HourButtons.Clear();
        MinButtons.Clear();
        TTButtons.Clear();
        TimeRetrieved = false;

        //hour
        HourUIGrid.transform.localPosition = new Vector3(-190.092f, HourUIGrid.transform.localPosition.y, HourUIGrid.transform.localPosition.z);
        TTUIGrid.transform.localPosition = new Vector3(190.270f, TTUIGrid.transform.localPosition.y, TTUIGrid.transform.localPosition.z);
        // The list was just cleared, so this starts at -1 and the first button lands at y - 115 *
        // (-2) = y + 230; the count is updated after each add, so every later button sits 115
        // lower.
        NumOfButtons = HourButtons.Count - 1;
        ButtonCounter = 0;
        int k = 1;
        // Makes 16 buttons: i = 3..14 are named and labelled 1..12, while the first two and last
        // two are blank and named "0".
        for (int i = 1; i < 17; ++i)
        {
            GameObject button = Instantiate(HourPlaceHolder) as GameObject;
            button.transform.parent = HourUIGrid.transform;
            button.transform.localScale = HourPlaceHolder.transform.localScale;
            button.transform.localPosition = Vector3.zero;

            // Takes the placeholder's world y but applies the result as a local position.
            float YPos = HourPlaceHolder.transform.position.y - (115f * (NumOfButtons - 1));
            button.transform.localPosition = new Vector3(0, YPos, 0);
            button.name = "0";
            button.GetComponent<PlaceHolderManager>().Label.text = " ";
            if (i > 2 && i < 15)
            {
                button.name = k.ToString();
                button.GetComponent<PlaceHolderManager>().Label.text = k.ToString();
                k++;
            }
            
            HourButtons.Add(button);
            NumOfButtons = HourButtons.Count - 1;
            ButtonCounter++;
        }
        // Resetting the draggable panel after the rebuild places the new buttons back at its start
        // position.
        HourUIGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();

        //min
        NumOfButtons = MinButtons.Count - 1;
        ButtonCounter = 0;
        k = 0;
        // Makes 64 buttons: i = 3..62 are named 0..59, with labels zero-padded below ten (5 shows
        // "05"); the two at each end are blank and named "0".
        for (int i = 1; i < 65; ++i)
        {
            GameObject button = Instantiate(MinPlaceHolder) as GameObject;
            button.transform.parent = MinUIGrid.transform;
            button.transform.localScale = MinPlaceHolder.transform.localScale;
            button.transform.localPosition = Vector3.zero;

            float YPos = MinPlaceHolder.transform.position.y - (115f * (NumOfButtons - 1));
            button.transform.localPosition = new Vector3(0, YPos, 0);
            button.name = "0";
            button.GetComponent<PlaceHolderManager>().Label.text = " ";
            if (i > 2 && i < 63)
            {
                button.name = k.ToString();
                if (k < 10)
                {
                    button.GetComponent<PlaceHolderManager>().Label.text = "0" + k.ToString();
                }
                else
                {
                    button.GetComponent<PlaceHolderManager>().Label.text = k.ToString();
                }
                k++;
            }
            MinButtons.Add(button);
            NumOfButtons = MinButtons.Count - 1;
            ButtonCounter++;
        }
        MinUIGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();

        //tt
        NumOfButtons = TTButtons.Count - 1;
        ButtonCounter = 0;
        k = 1;
        // Makes six buttons 120 apart: the third is "AM", the fourth "PM", and the rest are named
        // and labelled " ".
        for (int i = 1; i < 7; ++i)
        {
            GameObject button = Instantiate(TTPlaceHolder) as GameObject;
            button.transform.parent = TTUIGrid.transform;
            button.transform.localScale = TTPlaceHolder.transform.localScale;
            button.transform.localPosition = Vector3.zero;

            float YPos = TTPlaceHolder.transform.position.y - (120f * (NumOfButtons - 1));
            button.transform.localPosition = new Vector3(0, YPos, 0);
            button.name = " ";

            if (i == 3)
            {
                button.name = "AM";
            }
            if (i == 4)
            {
                button.name = "PM";
            }
            button.GetComponent<PlaceHolderManager>().Label.text = button.name;
           

            TTButtons.Add(button);
            NumOfButtons = TTButtons.Count - 1;
            ButtonCounter++;
        }
        TTUIGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();

        // Runs after the panel resets so the offsets below are added to the reset grid positions.
        MoveGrid();
    }

    private void RemoveButtons()
    {
        for (int i = 0; i < HourButtons.Count; ++i)
        {
            Destroy(HourButtons[i]);
        }
        for (int i = 0; i < MinButtons.Count; ++i)
        {
            Destroy(MinButtons[i]);
        }
        for (int i = 0; i < TTButtons.Count; ++i)
        {
            Destroy(TTButtons[i]);
        }
        HourButtons.Clear();
        MinButtons.Clear();
        TTButtons.Clear();

    }

    private void MoveGrid()
    {
        if (CheckForTime)
        {
            CheckForTime = false;
            //Hours
            int Hour = PersistenceManager.Instance.currentParty.Date.Hour;
            Hour = PersistenceManager.Instance.ConvertHourToTwelve(Hour);
            // Each hour below the top adds one 115 row; for a converted hour of 3 the grid rises
            // 230, two rows.
            float YPos = HourUIGrid.transform.localPosition.y + (115f * (Hour - 1));
            HourUIGrid.transform.localPosition = new Vector3(HourUIGrid.transform.localPosition.x, YPos, HourUIGrid.transform.localPosition.z);

            //Minutes
            int Min = PersistenceManager.Instance.currentParty.Date.Minute;
            // Minute 0 leaves the grid in place; minute 45 lifts it 45 * 115 = 5175.
            YPos = MinUIGrid.transform.localPosition.y + (115f * Min);
            MinUIGrid.transform.localPosition = new Vector3(MinUIGrid.transform.localPosition.x, YPos, MinUIGrid.transform.localPosition.z);

            // "tt" yields the culture's AM/PM designator, so it is lowercased before the "pm"
            // check; PM lifts the grid one 120 row, AM leaves it.
            string TT = PersistenceManager.Instance.currentParty.Date.ToString("tt");
            TT = TT.ToLower();
            if (TT.Contains("pm"))
            {
                YPos = TTUIGrid.transform.localPosition.y + (120f);
                TTUIGrid.transform.localPosition = new Vector3(TTUIGrid.transform.localPosition.x, YPos, TTUIGrid.transform.localPosition.z);
            }
        }
    }

    void GetTime()
    {
        if (!TimeRetrieved)
        {
            TimeRetrieved = true;
            CheckForTime = true;

            // Casts 100 units along this object's forward axis from the ray object; if several
            // colliders carry the tag, the last hit wins, and if none does, the earlier selection
            // is kept.
            RaycastHit[] hit = Physics.RaycastAll(HourRay.transform.position, transform.forward, 100);
            for (int i = 0; i < hit.Length; ++i)
            {
                if (hit[i].collider.tag == "Hour")
                {
                    SelectedHour = int.Parse(hit[i].collider.name);
                }
            }

            hit = Physics.RaycastAll(MinuteRay.transform.position, transform.forward, 100);
            for (int i = 0; i < hit.Length; ++i)
            {
                if (hit[i].collider.tag == "Minute")
                {
                    SelectedMinute = int.Parse(hit[i].collider.name);
                }
            }

            hit = Physics.RaycastAll(TTRay.transform.position, transform.forward, 100);
            for (int i = 0; i < hit.Length; ++i)
            {
                if (hit[i].collider.tag == "TT")
                {
                    SelectedTT = hit[i].collider.name.ToLower();
                }
            }
            
            DateTime date = PersistenceManager.Instance.currentParty.Date;
            // Converts to 24-hour time: 3 PM becomes 15, 12 AM becomes 0, and 12 PM stays 12; any
            // other AM/PM text leaves the hour unchanged.
            if (SelectedTT == "pm" && SelectedHour < 12)
            {
                SelectedHour += 12;
            }
            if (SelectedTT == "am" && SelectedHour == 12)
            {
                SelectedHour = 0;
            }
            // Keeps the stored year, month and day, and sets seconds to zero.
            PersistenceManager.Instance.currentParty.Date = new DateTime(date.Year, date.Month, date.Day, SelectedHour, SelectedMinute, 0);
        }
    }

    void OnButtonPressed(GameObject thisButton)
    {
        switch (thisButton.name)
        {
            case "Exit":
                PersistenceManager.Instance.PopOutOfSeeAndDo();
                break;
            case "Back":
                AppStateManager.Instance.PopState();
                break;
            case "Next":
                GetTime();
                // The party's date has already been overwritten here, so a rejected time stays
                // stored until the next accepted read.
                if (PersistenceManager.Instance.currentParty.Date.Date == DateTime.Now.Date)
                {
                    if (PersistenceManager.Instance.currentParty.Date <= DateTime.Now.AddMinutes(6))
                    {
                        // Clearing both flags lets the next Next press read the wheels again and
                        // stops a rebuild from scrolling to the rejected time.
                        TimeRetrieved = false;
                        CheckForTime = false;
                        PopUpManager.Instance.CreateErrorOverlay("Start time must be more than six\nminutes after current time.");
                        break;
                    }
                }
                AppStateManager.Instance.PushState(AddTitleDescription);
                break;
        }
    }

    public void Activate()
    {
        // Every activation rebuilds all three wheels from scratch.
        Initialize();
    }

    public void Deactivate()
    {
   
    }
    public void CompletedTransition()
    {

    }
    public void SeeAndDoPush()
    {

    }
}
