/*
 * Lists upcoming parties for a chosen day, hour window and difficulty as alternating dark and
 * light rows, and opens a popup that splits a chosen party's agenda into timed mantra rows.
 * Initialize requests parties from APIManager using the window stored in PersistenceManager.
 * PartyReady keeps the parties that start more than a minute from now and sorts them by start
 * time; after that, the four sort toggles and the text filter rebuild the rows from
 * FilteredParties. A ViewParty press stores the row's Note in viewThisNote and scales the popup
 * in. OnComplete then either fills the popup or, after CancelNoteView, destroys it, guided by the
 * ScaleNoteView and RemoveNoteView flags. NumOfButtons, ButtonCounter and CustomButton are shared
 * by the list rows and the popup rows.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using System;
using System.Globalization;

public class FindAnEventState : MonoBehaviour, IPartyControl, IStateControl
{
    public GameObject JoinEvent;
    public GameObject CustomDark;
    public GameObject CustomLight;
    
    public GameObject ThisUIGrid;
    public GameObject Placeholder;
    public GameObject Field;
    public UILabel TextInput;
    
    public GameObject StartTimeSort;
    public GameObject TitleSort;
    public GameObject PopSort;
    public GameObject DurationSort;
    
    public List<UISlicedSprite> Sprites;
    
    /// <summary>
    /// Parties holds the last non-empty list given to PartyReady. FilteredParties is the subset on
    /// screen; it is what the sorts reorder and what BuildButtons reads.
    /// </summary>
    List<Party> Parties = new List<Party>();
    List<Party> FilteredParties = new List<Party>();
    
    public List<GameObject> HourButtons;
    public List<GameObject> DurationButtons;
    public List<GameObject> TitleButtons;
    public List<GameObject> PopulationButtons;
    
    /// <summary>
    /// Row index used for vertical spacing. BuildButtons and the popup code both reset and reuse
    /// it, so it only describes whichever grid was built last.
    /// </summary>
    int NumOfButtons;
    int ButtonCounter;
    
    /// <summary>
    /// Prefab used for the previous row. Each new row flips it, which gives the striping;
    /// CreateMantraField reuses it for NoteDark and NoteLight.
    /// </summary>
    GameObject CustomButton;
    GameObject SelectedButton;
    
    /// <summary>
    /// Direction flags for the four sorts. False means the next press sorts ascending and turns the
    /// arrow by +180; true means descending and turns it back. They persist across rebuilds, so
    /// each column alternates on its own.
    /// </summary>
    bool ToggleStartTime = false;
    bool ToggleTitle = false;
    bool ToggleDuration = false;
    bool TogglePopulation = false;
  	
  	/// <summary>
  	/// Last mantra object read from session_mantras in InitializeNoteView.
  	/// </summary>
  	Dictionary<string, object> currentMantra = new Dictionary<string,object>();

    /// <summary>
    /// Destroys every row object held in the four lists and empties the lists, so a rebuild starts
    /// from an empty grid.
    /// </summary>
    void RemoveButtons()
    {
        for(int i = 0; i < HourButtons.Count; i++)
        {
            Destroy(HourButtons[i]);
        }
        
        for(int i = 0; i < DurationButtons.Count; i++)
        {
            Destroy(DurationButtons[i]);
        }
        
        for(int i = 0; i < TitleButtons.Count; i++)
        {
            Destroy(TitleButtons[i]);
        }
        
        for(int i = 0; i < PopulationButtons.Count; i++)
        {
            Destroy(PopulationButtons[i]);
        }
        
        HourButtons.Clear();
        DurationButtons.Clear();
        TitleButtons.Clear();
        PopulationButtons.Clear();
    }

    /// <summary>
    /// Hides all arrows, clears the rows, shows this column's arrow, flips the direction and
    /// rebuilds. On the first press ToggleStartTime is false, so the arrow turns +180, the flag
    /// becomes true and parties sort earliest first; the next press turns the arrow back and sorts
    /// latest first.
    /// </summary>
    void ToggleStartTimeSort()
    {
    
        TurnOffSortArrows();
        
        RemoveButtons();
        
        StartTimeSort.SetActive(true);
        
        if(ToggleStartTime)
        {
            StartTimeSort.transform.Rotate(0, 0, -180f);
            ToggleStartTime = !ToggleStartTime;
            // Multiplying the comparison by -1 reverses it, which gives descending order.
            FilteredParties.Sort((a,b)=>a.StartTime.CompareTo(b.StartTime)*-1);
        }
        else
        {
            StartTimeSort.transform.Rotate(0, 0, 180f);
            ToggleStartTime = !ToggleStartTime;
            FilteredParties.Sort((a,b)=>a.StartTime.CompareTo(b.StartTime));
        }
        
        BuildButtons();
    }

    /// <summary>
    /// Same alternation as the start-time toggle, ordering by Name with string.CompareTo, which
    /// compares by culture rather than ordinal.
    /// </summary>
    void ToggleTitleSort()
    {

        RemoveButtons();

        TurnOffSortArrows();
        
        TitleSort.SetActive(true);
        
        if(ToggleTitle)
        {
            TitleSort.transform.Rotate(0, 0, -180f);
            ToggleTitle = !ToggleTitle;
            FilteredParties.Sort((a,b)=>a.Name.CompareTo(b.Name)*-1);
        }
        else
        {
            TitleSort.transform.Rotate(0, 0, 180f);
            ToggleTitle = !ToggleTitle;
            FilteredParties.Sort((a,b)=>a.Name.CompareTo(b.Name));
        }
        
        BuildButtons();
    }

    /// <summary>
    /// Alternates ascending and descending order on Duration, as the start-time toggle does.
    /// </summary>
    void ToggleDurationSort()
    {
    
        RemoveButtons();

        TurnOffSortArrows();
        
        DurationSort.SetActive(true);
        
        if(ToggleDuration)
        {
            DurationSort.transform.Rotate(0, 0, -180f);
            ToggleDuration = !ToggleDuration;
           	FilteredParties.Sort((a,b)=>a.Duration.CompareTo(b.Duration)*-1);
        }
        else
        {
            DurationSort.transform.Rotate(0, 0, 180f);
            ToggleDuration = !ToggleDuration;
            FilteredParties.Sort((a,b)=>a.Duration.CompareTo(b.Duration));
        }
        
        BuildButtons();
    }

    /// <summary>
    /// Alternates ascending and descending order on NumberParticipants, as the start-time toggle
    /// does.
    /// </summary>
    void TogglePopulationSort()
    {
    
        RemoveButtons();

        TurnOffSortArrows();
        
        PopSort.SetActive(true);
        
        if(TogglePopulation)
        {
            PopSort.transform.Rotate(0, 0, -180f);
            TogglePopulation = !TogglePopulation;
            FilteredParties.Sort((a,b)=>a.NumberParticipants.CompareTo(b.NumberParticipants)*-1);
        }
        else
        {
            PopSort.transform.Rotate(0, 0, 180f);
            TogglePopulation = !TogglePopulation;
            FilteredParties.Sort((a,b)=>a.NumberParticipants.CompareTo(b.NumberParticipants));
        }
        
        BuildButtons();
    }

    /// <summary>
    /// Creates one row per entry of FilteredParties, in its current order, and copies the party's
    /// fields into the row's Note for the popup and RSVP paths. Rows start with CustomLight,
    /// because CustomButton is reset to CustomDark and flipped before the first row.
    /// </summary>
    void BuildButtons()
    {
        CustomButton = CustomDark;
        
        // Emptied without destroying anything; the callers run RemoveButtons first, so the old
        // rows are already gone.
        HourButtons.Clear();
        
        // With no rows this is -1, which fixes the first row's offset.
        NumOfButtons = HourButtons.Count - 1;
        
        ButtonCounter = 0;

        int Hour = 1;
        string TT = "am";
        for(int i = 0; i < FilteredParties.Count; i++)
        {
            Party Item = FilteredParties[i];
            
            DateTime thisStart = Item.StartTime;
            // Lower-cased AM/PM designator of the current culture, e.g. "pm" when the culture
            // writes "PM".
            TT = thisStart.ToString("tt").ToLower();
            Hour = PersistenceManager.Instance.ConvertHourToTwelve(thisStart.Hour);
            
            if(CustomButton == CustomDark)
            {
                CustomButton = CustomLight;
            }
            else
            {
                CustomButton = CustomDark;
            }
            
            GameObject Button = Instantiate(CustomButton) as GameObject;
            Button.transform.parent = ThisUIGrid.transform;
            Button.transform.localScale = Placeholder.transform.localScale;
            Button.transform.localPosition = new Vector3(0,0,0);
            // Rows step down by 83 from a start above the placeholder. NumOfButtons is -1, 0 and 1
            // for the first three rows, which gives placeholder y +166, +83 and +0.
            float yAdj = Placeholder.transform.position.y-(83)*(NumOfButtons - 1);
            Button.transform.localPosition = new Vector3(0, yAdj, 0);
            
            HourButtons.Add(Button);
            
            // Masks stay off on every row except the last, which is switched on after the loop.
            Button.GetComponent<ManageMasks>().DeactivateMasks();
            
            NumOfButtons = HourButtons.Count - 1;
            
            ButtonCounter++;
            
            Note thisNote = Button.GetComponent<Note>();
        
            thisNote.ID = Item.Id.ToString();
            
            thisNote.Day = thisStart.Day;
            thisNote.DayOfWeek = thisStart.DayOfWeek.ToString();
            thisNote.Month = thisStart.Month;
            thisNote.Year = thisStart.Year;
            thisNote.SortNumOfPeople.text = Item.NumberParticipants.ToString();
            thisNote.numAttending = Item.NumberParticipants;
            thisNote.Difficulty = APIManager.Instance.GetDifficulty(Item.Difficulty);
            thisNote.Title = Item.Name;
            // The Note keeps the 24-hour hour; CreateMantraField uses it for its am/pm test.
            thisNote.Hour = thisStart.Hour;
            thisNote.Minute = thisStart.Minute;
            thisNote.Second = thisStart.Second;
            thisNote.Description = Item.Description;
            thisNote.TT = TT; 

            string Publicity = string.Empty;
            
            if(Item.Public)
            {
                Publicity = "Public";
            }
            else
            {
                Publicity = "Private";
            }
            
            thisNote.Visibility = Publicity;
            
            // Rounds the duration up in units of 60: 90 gives 2 and 120 gives 2, so any remainder
            // counts as a whole unit.
            int Mins = (int)Math.Ceiling(Item.Duration / 60f);
            
            thisNote.Duration = Mins;
            
            thisNote.PartyID = Item.Id.ToString();
            
            thisNote.Agenda = Item.Agenda;
            
            // Pads single-digit minutes, so 5 shows as "05"; the "01" start value is always
            // overwritten.
            string Minute = "01";
            if(thisStart.Minute < 10)
            {
                Minute = "0" + thisStart.Minute;
            }
            else
            {
                Minute = thisStart.Minute.ToString();
            }
            
            string Month = PersistenceManager.Instance.GetMonth(thisStart.Month);
            
            // Uses the 12-hour Hour from ConvertHourToTwelve plus the padded minute and am/pm.
            thisNote.SortTime.text = Month + " " + thisStart.Day +", " + Hour + ":" + Minute + TT;
            thisNote.SortDuration.text = Mins.ToString();
            thisNote.SortNumOfPeople.text = Item.NumberParticipants.ToString();
            thisNote.PartyTitle.text = Item.Name;
        }
        
        // An empty list builds no rows, and this guard skips the mask call.
        if (HourButtons.Count > 0)
            HourButtons[HourButtons.Count - 1].GetComponent<ManageMasks>().ActivateMasks();
    }
    
    //Enter into Note View (Popup Window that opens over Parties
    public void ToggleNote()
    {
        // Places the popup as a child at a fixed offset and small scale, then takes its grid,
        // placeholder and date label from NoteViewManager. The rows are not built here but by
        // InitializeNoteView, when OnComplete runs with ScaleNoteView set and RemoveNoteView
        // clear.
        thisNoteView = Instantiate(NoteViewPopup) as GameObject;
        thisNoteView.transform.parent = gameObject.transform;
        thisNoteView.transform.localPosition = new Vector3(0f, -70.2060f, -15f);
        thisNoteView.transform.localScale = new Vector3(.0767f, .0767f, .0767f);
        
        NoteViewManager thisNoteViewMgr = thisNoteView.GetComponent<NoteViewManager>();
        ThisNoteUIGrid = thisNoteViewMgr.NoteUIGrid;
        NotePlaceholder = thisNoteViewMgr.Placeholder;
        NoteDate = thisNoteViewMgr.NoteDate;
        NoteDate.text = viewThisNote.Title;
        
        //If NoteView is an active state
        ScaleNoteView = true;
       
        UtilitiesManager.Instance.ScaleTo(thisNoteView, true, .0767f, 1f, gameObject, .6f);
       
    }

    public Note viewThisNote;
    
    GameObject thisNoteView;
    bool ScaleNoteView;
    bool RemoveNoteView;
    
    //View Note = View Session
    
    public GameObject NoteViewPopup;
    public GameObject NotePlaceholder;
    public GameObject NoteDark;
    public GameObject NoteLight;
    
    //View Note = View Session (ThisUIGrid now equals the Popup's UIGrid)
    public GameObject ThisNoteUIGrid;    
    
    public UILabel NoteDate;
    public UILabel NoteDescription;
    
    public List<GameObject> NoteFieldButtons;
    
    /// <summary>
    /// Minutes already used by the mantra rows built so far. Each row's start time is the party
    /// start plus this value.
    /// </summary>
    float Duration = 0;
    
    public Vector3 notePosition;
    
    /// <summary>
    /// Setting both flags makes OnComplete destroy the popup instead of filling it, once the popup
    /// has been scaled toward 0.001.
    /// </summary>
    public void CancelNoteView()
    {
        //If NoteView is an active state
        ScaleNoteView = true;
        
        //Remove the noteview from the scene
        RemoveNoteView = true;
        
        UtilitiesManager.Instance.ScaleTo(thisNoteView, false, .001f, 1f, gameObject, .6f);
    }
    
    void ClearNoteButtons()
    {
        //Clear existing Buttons
        for(int i = 0; i < NoteFieldButtons.Count; i++)
        {
            Destroy(NoteFieldButtons[i]);
        }
        
        NoteFieldButtons.Clear();
       
        // Empty grid values: -1 and 0, matching the start state BuildButtons uses.
        NumOfButtons = NoteFieldButtons.Count - 1;
   
        ButtonCounter = 0;
    }
    
    /// <summary>
    /// Acts only when ToggleNote or CancelNoteView has set ScaleNoteView. Clearing it first means a
    /// repeated call does nothing. With RemoveNoteView set the popup is destroyed; otherwise it is
    /// filled with mantra rows.
    /// </summary>
    void OnComplete()
    {
        if(ScaleNoteView)
        {
            ScaleNoteView = false;
            
            if(RemoveNoteView)
            {
                RemoveNoteView = false;
                Destroy(thisNoteView);
                NoteReady = true;
            }
            else
            {
                InitializeNoteView();
            }
        }
    }
    
    /// <summary>
    /// Adds one popup row for a mantra dictionary and shows the row's start time. id, difficulty
    /// and title must be strings and beads and malas must be ints; a missing key or another type
    /// throws at these casts.
    /// </summary>
    void CreateMantraField(Dictionary<string, object> Mantra)
    {
        // After the party list, CustomButton holds a list prefab, so the first mantra row is
        // NoteDark and later rows alternate.
        if(CustomButton == NoteDark)
        {
            CustomButton = NoteLight;
        }
        else
        {
            CustomButton = NoteDark;
        }
        
        GameObject Button = Instantiate(CustomButton) as GameObject;
        Button.transform.parent = ThisNoteUIGrid.transform;
        Button.transform.localScale = NotePlaceholder.transform.localScale;
        Button.transform.localPosition = new Vector3(0,0,0);
        // Same spacing scheme as BuildButtons at 120 per row. After ClearNoteButtons NumOfButtons
        // is -1, so rows sit at placeholder y +240, +120 and +0, moved to z -60.
        float yAdj = NotePlaceholder.transform.position.y-(120)*(NumOfButtons - 1);
        Button.transform.localPosition = new Vector3(0, yAdj, -60.0f);
        
        NoteFieldButtons.Add(Button);
        
        NumOfButtons = NoteFieldButtons.Count - 1;
        
        ButtonCounter++;
   	
        Note thisNote = Button.GetComponent<Note>();
        thisNote.ID = (string)Mantra["id"];
        thisNote.Difficulty = (string)Mantra["difficulty"];
        thisNote.Title = (string)Mantra["title"];
        thisNote.Beads = (int)Mantra["beads"];
        thisNote.Malas = (int)Mantra["malas"];
        if (Mantra.ContainsKey("clip_length")) {
            // Converting through invariant text accepts a number or a string, so 2.5 or "2.5" both
            // become 2.5f.
            string clip_length = Convert.ToString(Mantra["clip_length"], CultureInfo.InvariantCulture);//Seems to be either a string or a float. :/
            thisNote.ClipLength = float.Parse(clip_length, CultureInfo.InvariantCulture);
        }

        // At most one dot is shown, picked by the first of Beginner, Intermediate and Advanced
        // that the difficulty text contains.
        thisNote.BeginnerDotIcon.SetActive(false);
        thisNote.IntermediateDotIcon.SetActive(false);
        thisNote.AdvancedDotIcon.SetActive(false);
        if(thisNote.Difficulty.Contains("Beginner"))
        {
            thisNote.BeginnerDotIcon.SetActive(true);
        }
        else if(thisNote.Difficulty.Contains("Intermediate"))
        {
            thisNote.IntermediateDotIcon.SetActive(true);
        }
        else if(thisNote.Difficulty.Contains("Advanced"))
        {
            thisNote.AdvancedDotIcon.SetActive(true);
        }

        thisNote.thisTitle.text = thisNote.Title;
        thisNote.DifficultyAndMalasBeads.text = thisNote.Difficulty + " \n" + thisNote.Malas + " Malas " + thisNote.Beads + " Beads";
            
        int PartyHour = PersistenceManager.Instance.ConvertHourToTwelve(viewThisNote.Hour);
        
        string PartyMinute = "00";
        
        string TT = "am";
        // Uses the 24-hour party start plus elapsed minutes, wrapped at 24. A 14:50 start with 20
        // minutes used gives (14 + 70/60) % 24 = 15, so pm.
        if((viewThisNote.Hour + (int)(Duration + viewThisNote.Minute) / 60) % 24 >= 12)
        {
            TT = "pm";
        }
        
        // Minutes past the start hour, truncated to whole minutes. Above 59, whole hours carry
        // into PartyHour, which wraps past 12; 50 + 20 = 70 gives one extra hour and minute 10.
        float Mins = (int)(Duration + viewThisNote.Minute);
        
        if(Mins > 59)
        {
            float Overtime = (int)(Mins / 60);
            Mins = Mins % 60;
            
            PartyHour += (int)Overtime;
            
            if (PartyHour > 12)
            {
                PartyHour = PartyHour - 12;
            }
            
        }
        
        // Pads to two digits, so 7 shows as "07".
        if(Mins < 10)
        {
            PartyMinute = "0" + Mins;
        }
        else
        {
            PartyMinute = Mins.ToString();
        }
        
        // Row length is clip length times beads times malas: 5 * (108 * 1) = 540, shown as 9
        // (Min). It is added to Duration only after this row's time is set, so the next row starts
        // 9 minutes later.
        thisNote.Duration = thisNote.ClipLength * (thisNote.Beads * thisNote.Malas);
        
        Duration += thisNote.Duration / 60.0f;
        thisNote.thisTime.text = PartyHour + ":" + PartyMinute + TT + " " + (int)(thisNote.Duration / 60.0f) + " (Min)";
        
        // The icon is picked from the party's difficulty and visibility, not this mantra's. Its
        // collider is disabled, and its scale comes from the prefab name, falling back to the
        // row's own icon scale.
        GameObject DifficultyIcon = PersistenceManager.Instance.GetIcon(viewThisNote.Difficulty, viewThisNote.Visibility);
        
        GameObject NoteDifficultyIcon = Instantiate(DifficultyIcon) as GameObject;
        
        NoteDifficultyIcon.transform.parent = Button.transform;
        NoteDifficultyIcon.GetComponent<BoxCollider>().enabled = false;
        
        if(NoteDifficultyIcon.name.Contains("Beginner"))
        {
            NoteDifficultyIcon.transform.localScale = new Vector3(60, 68, -6);
        }
        else if(NoteDifficultyIcon.name.Contains("Intermediate"))
        {
            NoteDifficultyIcon.transform.localScale = new Vector3(62, 66, -6);
        }
        else if(NoteDifficultyIcon.name.Contains("Advanced"))
        {
            NoteDifficultyIcon.transform.localScale = new Vector3(62, 66, -6);
        }
        else if(NoteDifficultyIcon.name.Contains("Custom"))
        {
            NoteDifficultyIcon.transform.localScale = new Vector3(38, 64.28865f, -6);
        }
        else
        {
            NoteDifficultyIcon.transform.localScale = thisNote.DifficultyIcon.transform.localScale;
        }
        NoteDifficultyIcon.transform.localPosition = thisNote.DifficultyIcon.transform.localPosition;
    }
    
    /// <summary>
    /// Rebuilds the popup rows from the viewThisNote.Agenda JSON. A top-level object with id and no
    /// session_mantras gives one row. An object with session_mantras gives one row per value in
    /// enumeration order, and each value must itself be an object. Duration is zeroed first, so
    /// times count from the party start.
    /// </summary>
    void InitializeNoteView()
    {
        ClearNoteButtons();
        
        NumOfButtons = NoteFieldButtons.Count - 1;
        
        ButtonCounter = 0;
        
        Duration = 0;
        
        //For Viewing Note and see what's inside.
        JsonReader reader = new JsonReader(viewThisNote.Agenda);
        Dictionary<string, object> mantra = reader.Deserialize<Dictionary<string,object>>();
        if(mantra.ContainsKey("id") && !mantra.ContainsKey("session_mantras")){
            CreateMantraField(mantra);
        }
        if(mantra.ContainsKey("session_mantras"))
        {
            var json_mantra = (Dictionary<string,object>)mantra["session_mantras"];
            foreach (var item in json_mantra) {
                    currentMantra = (Dictionary<string,object>)item.Value;
                    CreateMantraField(currentMantra);
            }
        }
        
        // Resets the draggable panel that holds the grid after its rows have changed.
        ThisNoteUIGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        
        NoteReady = true;
    }
    
    public bool NoteReady = true;

    /// <summary>
    /// Builds the request window from the hours and date held in PersistenceManager, treating them
    /// as local time and converting to UTC. An end hour of 0 means the next day, so the window runs
    /// to 00:59:59 there.
    /// </summary>
    private void GetParties()
    {
        //Get Time
        int StartHour = PersistenceManager.Instance.TempStartHour;
        int EndHour = PersistenceManager.Instance.TempEndHour;
        
        //Get Date
        DateTime thisDateTime = PersistenceManager.Instance.TempDateTime;
        
        //Convert Views Start Hour (From Time Picker) to DateTime
        DateTime thisStartDateTime = new DateTime(thisDateTime.Year, thisDateTime.Month, thisDateTime.Day, StartHour,0,0).ToUniversalTime();
		
		int EndDay = thisDateTime.Day;
		//Convert Views End Hour (From Time Picker) to DateTime
		if(EndHour == 0)
		{
			thisDateTime = thisDateTime.AddDays(1);
			EndDay = thisDateTime.Day;
			
		}
        
        // Year and month are read after AddDays, so a 31 March date with end hour 0 ends on 1
        // April.
        DateTime thisEndDateTime = new DateTime(thisDateTime.Year, thisDateTime.Month, EndDay, EndHour,59,59).ToUniversalTime();
        
        //Get Public Parties within the passed parameters.
        APIManager.Instance.GetPublicParties(false, true , false,gameObject, thisStartDateTime, thisEndDateTime, PersistenceManager.Instance.TempDifficulty, false);
    }
    
    
    /// <summary>
    /// An empty list is ignored, so the earlier Parties and rows stay. Otherwise only parties
    /// starting more than a minute after now are kept, and ToggleStartTimeSort sorts and builds
    /// them. Because its flag persists, repeated calls alternate between ascending and descending
    /// order.
    /// </summary>
    public void PartyReady(List<Party> newParties)
    {
        if(newParties.Count > 0)
        {
			FilteredParties.Clear();
			
			DateTime thisTime = DateTime.Now;
			
            Parties = newParties;
         	for(int i = 0; i < Parties.Count; i++)
         	{
				if(Parties[i].StartTime > thisTime.AddMinutes(1))
				{
					FilteredParties.Add(Parties[i]);
				}
			}
            //Build filtered parties. Filter out parties that are in the past.
            
            ToggleStartTimeSort();
        }
    }

    public void ErrorRetrievingParty()
    {
    }
    
    private void OnButtonPressed(GameObject thisButton)
    {
        // Checks the tag and then the name, so one button can match both switches. ViewParty and
        // RSVP read the Note on the button's parent row.
        switch(thisButton.tag)
        {
            case "ViewParty":
                viewThisNote = thisButton.transform.parent.gameObject.GetComponent<Note>();
                ToggleNote();
                break;
            default:
                break;
        }
        switch (thisButton.name)
        {
            case "Exit":
                PersistenceManager.Instance.PopOutOfSeeAndDo();
                break;
            case "Back":
                AppStateManager.Instance.PopState();
                break;
            case "StartTime":
                ToggleStartTimeSort();
                break;
            case "Duration":
                ToggleDurationSort();
                break;
            case "Title":
                ToggleTitleSort();
                break;
            case "NumAttending":
                TogglePopulationSort();
                break;
            case "Cancel":
                CancelNoteView();
                break;
            case "RSVP":
                // TempNote and FromFindAnEvent hand the chosen party to the JoinEvent state pushed
                // next.
                PersistenceManager.Instance.TempNote = thisButton.transform.parent.gameObject.GetComponent<Note>();
                PersistenceManager.Instance.FromFindAnEvent = true;
                AppStateManager.Instance.PushState(JoinEvent);
                break;
            default:
                break;
        }
    }
	
	void ReceivedInput()
	{
		// Refilters from the full Parties list with the same one-minute rule and a
		// case-insensitive name match. The label's last character is dropped first, so "abc"
		// matches names containing "AB". The result keeps the order of Parties, not the active
		// sort, and the arrows are left as they were.
		FilteredParties = Parties.FindAll(p => p.StartTime > DateTime.Now.AddMinutes(1) && p.Name.ToUpper().Contains(TextInput.text.ToUpper().Substring(0,TextInput.text.Length - 1)));
		
		RemoveButtons();
		
		BuildButtons();
	}
	
	void TurnOffSortArrows()
	{
	    TitleSort.SetActive(false);
	    DurationSort.SetActive(false);
	    PopSort.SetActive(false);
	    StartTimeSort.SetActive(false);
	}
    
    public void Activate() {
        Initialize();
    }

    public void Deactivate() {
    }

    public void CompletedTransition() {
    }

    public void SeeAndDoPush() {
    }
	
	void Initialize() {
	    // Resets the striping prefab and hides all arrows before the request; rows appear only
	    // once PartyReady gets a non-empty list.
	    CustomButton = CustomDark;
	    TurnOffSortArrows();
		//Initialize Parties.
		GetParties();
	}
} 
