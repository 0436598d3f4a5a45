/*
 * Runs a week-view day picker. It builds a Sunday-to-Saturday overlay, asks APIManager for per-day
 * RSVP and party counts over that range, and fills each day button with its date, its counts and
 * an enabled or greyed state. Requests go out from SetWeek or AdjustWeek. SetCount receives the
 * reply, stops the retry, timeout and "Please Wait" coroutines, then calls SetDays. The flags
 * setNewCount, setCurrentCount, leftArrow and rightArrow carry state from a request to its reply,
 * so on first activation two requests are made before real numbers show. Pressing a day saves its
 * date and fetches that day's parties to choose the next state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using System;
using UnityEngine;

public class SelectADayState : MonoBehaviour, IPartyControl, IStateControl, ITimeOutControl {

    /// <summary>
    /// Shade overlays made by SetHilight for days that can't be picked. ClearHilights destroys and
    /// empties them before an arrow moves the week.
    /// </summary>
    public List<GameObject> Hilights = new List<GameObject>();
    public GameObject SelectATime;
    public GameObject FindAEvent;
    public GameObject WeekViewOverlay;
    public GameObject WeekView_DayHilight_Weekend;
    public GameObject WeekView_DayHilight_MidWeek;
    public List<GameObject> ConstDaysOfTheWeek;
    public List<UILabel> DaysOftheWeekLabels;
    public UILabel WeekLabel;
    /// <summary>
    /// Set when the component is created, and used by SetDays as "now": days before it, or more
    /// than seven days after it, are disabled.
    /// </summary>
    public System.DateTime currentDate = System.DateTime.Now;

    private GameObject thisWeekView;
    /// <summary>
    /// Last overlay made by SetHilight; earlier ones are reachable only through Hilights.
    /// </summary>
    private GameObject newHilight;
    /// <summary>
    /// Set by DelayInit so the overlay is built and the first request made only once, even if
    /// Activate runs again.
    /// </summary>
    private bool Created;
    /// <summary>
    /// Guards EditEventNote so only the first day pressed is written to TempDateTime, until
    /// Initialize or ErrorRetrievingParty clears it.
    /// </summary>
    private bool SavedDate;
    /// <summary>
    /// setNewCount marks the first reply after creation. setCurrentCount marks a reply whose counts
    /// are shown and whose week is restyled.
    /// </summary>
    private bool setNewCount;
    private bool setCurrentCount;
    /// <summary>
    /// Set by the arrow handlers. SetDays clears them only on a pass where setCurrentCount was
    /// already false, and a set flag there keeps it from calling SetWeek(0).
    /// </summary>
    private bool rightArrow;
    private bool leftArrow;
    /// <summary>
    /// Keeps ObtainingData restarting itself; cleared when counts arrive or on timeout.
    /// </summary>
    private bool obtainingData;
    private Dictionary<string, System.Object> NewCount = new Dictionary<string, System.Object>();
    /// <summary>
    /// Reply keyed by yyyy-MM-dd strings, each value a dictionary with int "parties" and "rsvps";
    /// SetDays reads only this dictionary.
    /// </summary>
    private Dictionary<string, System.Object> CurrentCount = new Dictionary<string, System.Object>();
    private System.DateTime firstDayOfWeek = System.DateTime.Now;
    private System.DateTime lastDayOfWeek = System.DateTime.Now;
    /// <summary>
    /// Range and difficulty of the latest count request, kept so Reconnect can repeat it unchanged.
    /// </summary>
    private int attemptDifficulty;
    private System.DateTime attemptThisDate;
    private System.DateTime attemptLastDate;
    private ITimeOutControl timeOutControl;
    private GameObject TimeOutTarget;

    /// <summary>
    /// Instantiates the week overlay under this object and takes its week label, day buttons and
    /// day labels, which SetDays indexes 0 to 6 from Sunday. It then starts the waiting animation,
    /// which runs until SetCount or DeactivateTimeOut clears obtainingData.
    /// </summary>
    public void InitializeWeekView() {

        thisWeekView = Instantiate(WeekViewOverlay) as GameObject;
        thisWeekView.transform.parent = gameObject.transform;
        thisWeekView.transform.localPosition = new Vector3(0f, 0f, -50f);
        thisWeekView.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);

        var newWeekView = thisWeekView.GetComponent<SelectADayWeekView>();
        WeekLabel = newWeekView.WeekLabel;
        ConstDaysOfTheWeek = newWeekView.TheseDaysOfTheWeek;
        DaysOftheWeekLabels = newWeekView.DaysOfTheWeekLabel;

        obtainingData = true;

        // Started by name so that StopCoroutine("ObtainingData") in SetCount can end it.
        StartCoroutine("ObtainingData", 1f);

        UtilitiesManager.Instance.ScaleTo(thisWeekView, true, 0.001f, 1f, gameObject, 0.5f);
    }

    private void ClearHilights() {
        for (int i = 0; i < Hilights.Count; i++) {
            Destroy(Hilights[i]);
        }
        Hilights.Clear();
    }

    /// <summary>
    /// Removes the old shading and marks the reply as one to display, then requests the week seven
    /// days earlier.
    /// </summary>
    public void ProcessLeftArrow() {
        ClearHilights();
        setCurrentCount = true;
        leftArrow = true;
        AdjustWeek(-7);
    }

    /// <summary>
    /// Same as the left arrow, but requests the week seven days later.
    /// </summary>
    public void ProcessRightArrow() {
        ClearHilights();
        setCurrentCount = true;
        rightArrow = true;
        AdjustWeek(7);
    }

    /// <summary>
    /// Moves the week by WeekAdjustment days from the current Sunday and requests its counts; with
    /// 0 it restarts from today. firstDayOfWeek is already a Sunday at midnight, so a step of 7 or
    /// -7 lands on another Sunday: the first loop does nothing and the second walks six days to
    /// Saturday.
    /// </summary>
    private void AdjustWeek(int WeekAdjustment) {

        Debug.Log("adjust week");

        System.DateTime thisDate;

        if (WeekAdjustment != 0) {
            thisDate = firstDayOfWeek.AddDays(WeekAdjustment);
            firstDayOfWeek = thisDate;
            lastDayOfWeek = thisDate;
        } else {
            thisDate = System.DateTime.Today;
            firstDayOfWeek = thisDate;
            lastDayOfWeek = thisDate;
        }

        // Walks back to Sunday. The first pass reassigns thisDate itself, then each pass steps one
        // day earlier: from a Wednesday it assigns Wed, Tue, Mon, Sun and stops.
        int i = 0;
        while(!firstDayOfWeek.DayOfWeek.ToString().Contains("Sun")) {
            firstDayOfWeek = thisDate.AddDays(i);
            i--;
        }

        i = 0;
        // Same walk forward to Saturday: from a Wednesday it assigns Wed, Thu, Fri, Sat.
        while(!lastDayOfWeek.DayOfWeek.ToString().Contains("Sat")) {
            lastDayOfWeek = thisDate.AddDays(i);
            i++;
        }

        i = 1;

        if (newHilight != null) {
            Destroy(newHilight);
        }

        // Truncates to midnight so the request, and later seven-day steps, start on a whole day.
        firstDayOfWeek = new System.DateTime(firstDayOfWeek.Year, firstDayOfWeek.Month, firstDayOfWeek.Day, 0, 0, 0);

        int intDifficulty = PersistenceManager.Instance.GetDifficulty(PersistenceManager.Instance.TempDifficulty);
        attemptDifficulty = intDifficulty;
        attemptThisDate = firstDayOfWeek;

        // lastDayOfWeek has a midnight time here, so adding 23:59:59 ends the range at the last
        // second of Saturday.
        lastDayOfWeek = lastDayOfWeek.AddHours(23);
        lastDayOfWeek = lastDayOfWeek.AddMinutes(59);
        lastDayOfWeek = lastDayOfWeek.AddSeconds(59);
        attemptLastDate = lastDayOfWeek;

        // UTC time minus local time is the negated UTC offset at each end. Different hours, for
        // example 5 on Sunday and 4 on Saturday, mean a daylight-saving change inside the week, so
        // the DLS request is used.
        TimeSpan DSTend = lastDayOfWeek.ToUniversalTime() - lastDayOfWeek;
        TimeSpan DSTstart = firstDayOfWeek.ToUniversalTime() - firstDayOfWeek;

        if (DSTend.Hours != DSTstart.Hours) {
            APIManager.Instance.GetRSVPAndPartyCountDLS(intDifficulty.ToString(), gameObject, firstDayOfWeek, lastDayOfWeek);
        } else {
            APIManager.Instance.GetRSVPAndPartyCount(intDifficulty.ToString(), gameObject, firstDayOfWeek, lastDayOfWeek);
        }
    }

    /// <summary>
    /// Cycles the label's trailing dots once per second: "..." becomes ".", ".." becomes "...", and
    /// "." becomes "..". "..." is tested first because it also contains "..". A label with no dot
    /// is left as it is.
    /// </summary>
    IEnumerator ObtainingData(float time) {
        yield return new WaitForSeconds(time);
        if (WeekLabel.text.Contains("...")) {
            WeekLabel.text = "Please Wait.";
        } else if (WeekLabel.text.Contains("..")) {
            WeekLabel.text = "Please Wait...";
        } else if (WeekLabel.text.Contains(".")) {
            WeekLabel.text = "Please Wait..";
        }
        if(obtainingData) {
            StartCoroutine("ObtainingData", 1f);
        }
    }

    /// <summary>
    /// Writes each of the seven buttons from Sunday: its name becomes the English weekday, its
    /// label the short day and day number, and its DateButton the date. A day missing from
    /// CurrentCount shows "?" on a non-display pass and "0" on a display pass. With setCurrentCount
    /// set it also restyles the week; otherwise it arms the flag and, unless an arrow flag is set,
    /// requests the week again.
    /// </summary>
    private void SetDays() {

        System.DateTime thisDate = firstDayOfWeek;
        string currentDay = firstDayOfWeek.DayOfWeek.ToString();
        int currentNum = thisDate.Day;

        string dayText = null;
        string monthText = null;
        string numText = null;

        for (int i = 0; i < 7; i++) {

            thisDate = firstDayOfWeek.AddDays(i);
            currentDay = thisDate.DayOfWeek.ToString();
            currentNum = thisDate.Day;

            dayText = GetLetter(currentDay);

            // OnButtonPressed sends any name other than the control names to EditEventNote, so day
            // buttons reach it through the default case.
            ConstDaysOfTheWeek[i].name = currentDay;
            DaysOftheWeekLabels[i].text = dayText.ToLower() + "\n" + currentNum;

            ConstDaysOfTheWeek[i].GetComponent<DateButton>().Year = thisDate.Year;
            ConstDaysOfTheWeek[i].GetComponent<DateButton>().Month = thisDate.Month;
            ConstDaysOfTheWeek[i].GetComponent<DateButton>().Day = currentNum;
            ConstDaysOfTheWeek[i].GetComponent<DateButton>().DayOfWeek = currentDay;

            monthText = thisDate.Month.ToString();
            numText = thisDate.Day.ToString();
            // Zero-padding turns month 3 and day 7 into "03" and "07", giving the yyyy-MM-dd
            // lookup key.
            if (thisDate.Month < 10) { monthText = "0" + thisDate.Month; }
            if (thisDate.Day < 10) { numText = "0" + thisDate.Day; }

            string newKey = thisDate.Year + "-" + monthText + "-" + numText;
            Dictionary<string, System.Object> newCount = new Dictionary<string, System.Object>();

            // Both comparisons pick CurrentCount, so every day looks up the same dictionary.
            if (thisDate < currentDate) { newCount = CurrentCount; }
            if (thisDate >= currentDate) { newCount = CurrentCount; }

            if (newCount.ContainsKey(newKey)) {
                Dictionary<string, System.Object> newDictionary = (Dictionary<string, System.Object>)newCount[newKey];
                int newParties = (int)newDictionary["parties"];
                int newRSVPs = (int)newDictionary["rsvps"];
                var parties = (float)newParties;
                var RSVP = (float)newRSVPs;
                // Counts above 1000 are integer-divided by 1000 before display, so 2500 RSVPs
                // shows as 2; smaller counts show unchanged.
                if (newRSVPs > 1000) { RSVP = newRSVPs / 1000; }
                else if (newRSVPs > 10000) { RSVP = newRSVPs / 10000; }
                else if (newRSVPs > 100000) { RSVP = newRSVPs / 100000; }
                else if (newRSVPs > 1000000) { RSVP = newRSVPs / 1000000; }
                if (newParties > 1000) { parties = newParties / 1000; }
                else if (newParties > 10000) { parties = newParties / 10000; }
                else if (newParties > 100000) { parties = newParties / 100000; }
                else if (newParties > 1000000) { parties = newParties / 1000000; }
                ConstDaysOfTheWeek[i].GetComponent<DateButton>().NumOfPart.text = RSVP.ToString();
                ConstDaysOfTheWeek[i].GetComponent<DateButton>().NumOfSessions.text = parties.ToString();
            } else {
                // "?" is shown on the first reply, which goes to NewCount and leaves CurrentCount
                // unset; "0" means a displayed reply had no entry for that day.
                if (!setCurrentCount) {
                    ConstDaysOfTheWeek[i].GetComponent<DateButton>().NumOfPart.text = "?";
                    ConstDaysOfTheWeek[i].GetComponent<DateButton>().NumOfSessions.text = "?";
                } else { 
                    ConstDaysOfTheWeek[i].GetComponent<DateButton>().NumOfPart.text = "0";
                    ConstDaysOfTheWeek[i].GetComponent<DateButton>().NumOfSessions.text = "0"; }
            }
        }


        if (setCurrentCount) {

            // Cleared so the next reply, unless an arrow arms the flag again, takes the other
            // branch.
            setCurrentCount = false;

            thisDate = firstDayOfWeek;

            monthText = GetMonth(thisDate.Month);

            WeekLabel.pivot = UIWidget.Pivot.Center;
            WeekLabel.gameObject.transform.localPosition = new Vector3(0f, WeekLabel.gameObject.transform.localPosition.y, WeekLabel.gameObject.transform.localPosition.z);
            WeekLabel.text = "Week of " + monthText + " " + firstDayOfWeek.Day + ", " + firstDayOfWeek.Year;

            // Example: with currentDate a Wednesday afternoon, this week's Sunday to Tuesday fall
            // before it and are shaded and disabled. Wednesday matches today and stays enabled,
            // and Thursday to Saturday are inside the seven-day window. In the next week, Sunday
            // to Wednesday are inside the window and Thursday onward is shaded.
            for (int i = 0; i < 7; i++) {
                thisDate = firstDayOfWeek.AddDays(i);
                System.DateTime weekFromNow = currentDate.AddDays(7);
                if (thisDate > currentDate && thisDate <= weekFromNow) {
                    DateButton thisDateButton = ConstDaysOfTheWeek[i].GetComponent<DateButton>();
                    ConstDaysOfTheWeek[i].GetComponent<BoxCollider>().enabled = true;
                    thisDateButton.NumOfPart.color = Color.black;
                    thisDateButton.NumOfSessions.color = Color.black;
                    thisDateButton.DayLabel.color = Color.black;
                    thisDateButton.Participants.color = Color.black;
                    thisDateButton.Sessions.color = Color.black;
                }
                // Today needs its own test: its midnight date is earlier than currentDate and
                // would otherwise be shaded.
                if (thisDate.Day == currentDate.Day && thisDate.Month == currentDate.Month && thisDate.Year == currentDate.Year) {
                    DateButton thisDateButton = ConstDaysOfTheWeek[i].GetComponent<DateButton>();
                    ConstDaysOfTheWeek[i].GetComponent<BoxCollider>().enabled = true;
                    thisDateButton.NumOfPart.color = Color.black;
                    thisDateButton.NumOfSessions.color = Color.black;
                    thisDateButton.DayLabel.color = Color.black;
                    thisDateButton.Participants.color = Color.black;
                    thisDateButton.Sessions.color = Color.black;
                } else if (thisDate < currentDate || thisDate > weekFromNow) {
                    DateButton thisDateButton = ConstDaysOfTheWeek[i].GetComponent<DateButton>();
                    SetHilight(thisDate.Year, thisDate.Month, thisDate.Day, ConstDaysOfTheWeek[i]);
                    ConstDaysOfTheWeek[i].GetComponent<BoxCollider>().enabled = false;
                    thisDateButton.NumOfPart.color = Color.gray;
                    thisDateButton.NumOfSessions.color = Color.gray;
                    thisDateButton.DayLabel.color = Color.gray;
                    thisDateButton.Participants.color = Color.gray;
                    thisDateButton.Sessions.color = Color.gray;
                }
            }
        } else { 

            // Reached after the first reply. The flag is armed so that the repeated request below
            // is displayed.
            setCurrentCount = true;

            if(leftArrow) {

                leftArrow = false;

            } else if(rightArrow) {

                rightArrow = false;

            } else { 

                // Requests the current week again, now with setCurrentCount set, so the reply
                // fills CurrentCount and the week is styled.
                SetWeek(0);
            }
        }
    }

    /// <summary>
    /// Receives the counts for a request. The first reply after creation goes to NewCount and a
    /// reply meant for display goes to CurrentCount. Pending retry, timeout and waiting coroutines
    /// are stopped by name before SetDays draws the week.
    /// </summary>
    public void SetCount(Dictionary<string, System.Object> newCount) {
        if(setNewCount) {
            setNewCount = false;
            NewCount = newCount;
        }
        if(setCurrentCount) {
            CurrentCount = newCount;
        }
        StopCoroutine("Reconnect");
        StopCoroutine("TimeOut");
        obtainingData = false;
        StopCoroutine("ObtainingData");
        SetDays();
    }

    /// <summary>
    /// Retries the last request after 2 s while a 10 s TimeOut on this object runs. Each call adds
    /// another TimeOut, so the earliest fires 10 s after the first failure unless SetCount stops
    /// them all by name.
    /// </summary>
    public void ErrorRetrievingCount() {
        ActivateTimeOut(gameObject, 10f);
        StopCoroutine("Reconnect");
        StartCoroutine("Reconnect", 2f);
    }

    IEnumerator Reconnect(float time) {
        yield return new WaitForSeconds(time);
        // Same daylight-saving test as AdjustWeek and SetWeek, applied to the saved attempt range.
        if ((attemptLastDate.ToUniversalTime() - attemptLastDate).Hours != (attemptThisDate.ToUniversalTime() - attemptThisDate).Hours) {
            APIManager.Instance.GetRSVPAndPartyCountDLS(attemptDifficulty.ToString(), gameObject, attemptThisDate, attemptLastDate);
        } else {
            APIManager.Instance.GetRSVPAndPartyCount(attemptDifficulty.ToString(), gameObject, attemptThisDate, attemptLastDate);
        }
    }

    /// <summary>
    /// Started by name so SetCount can cancel it with StopCoroutine("TimeOut").
    /// </summary>
    public void ActivateTimeOut(GameObject callBackTarget, float Duration) {
        TimeOutTarget = callBackTarget;
        StartCoroutine("TimeOut", Duration);
    }

    /// <summary>
    /// Reached from TimeOut when this object is its own target. It stops every coroutine on this
    /// component, including pending retries, ends the waiting animation and shows the connection
    /// error.
    /// </summary>
    public void DeactivateTimeOut() {

        Debug.Log("STOP ALL COROUTINES");

        StopAllCoroutines();
        obtainingData = false;
        PopUpManager.Instance.CreateErrorOverlay("Unable to connect to server");

    }

    /// <summary>
    /// After the delay, looks up ITimeOutControl on the target and calls DeactivateTimeOut; nothing
    /// happens if the target is null.
    /// </summary>
    IEnumerator TimeOut(float time) {

        yield return new WaitForSeconds(time);

        if (TimeOutTarget != null) {
            timeOutControl = TimeOutTarget.GetComponent(typeof(ITimeOutControl)) as ITimeOutControl;
            timeOutControl.DeactivateTimeOut();
        }

    }

    /// <summary>
    /// Same week walk as AdjustWeek, but Saturday's end is rebuilt as 23:59:59 directly. The
    /// requested range starts on Sunday when setNewCount or setCurrentCount is set; otherwise it
    /// starts at today's midnight.
    /// </summary>
    private void SetWeek(int WeekAdjustment) {

        System.DateTime thisDate;

        if (WeekAdjustment != 0) {
            thisDate = firstDayOfWeek.AddDays(WeekAdjustment);
            firstDayOfWeek = thisDate;
            lastDayOfWeek = thisDate;
        } else {
            thisDate = System.DateTime.Today;
            firstDayOfWeek = thisDate;
            lastDayOfWeek = thisDate;
        }

        int i = 0;
        while(!firstDayOfWeek.DayOfWeek.ToString().Contains("Sun")) {
            firstDayOfWeek = thisDate.AddDays(i);
            i--;
        }

        i = 0;
        while(!lastDayOfWeek.DayOfWeek.ToString().Contains("Sat")) {
            lastDayOfWeek = thisDate.AddDays(i);
            i++;
        }

        lastDayOfWeek = new System.DateTime(lastDayOfWeek.Year, lastDayOfWeek.Month, lastDayOfWeek.Day, 23, 59, 59);

        i = 1;

        if (newHilight != null) {
            Destroy(newHilight);
        }

        System.DateTime firstDate = System.DateTime.Now;

        if (setNewCount) {
            firstDate = firstDayOfWeek;
        } if (setCurrentCount) {
            firstDate = firstDayOfWeek;
        }

        firstDate = new System.DateTime(firstDate.Year, firstDate.Month, firstDate.Day, 0, 0, 0);

        int intDifficulty = PersistenceManager.Instance.GetDifficulty(PersistenceManager.Instance.TempDifficulty);
        attemptDifficulty = intDifficulty;
        attemptThisDate = firstDate;
        attemptLastDate = lastDayOfWeek;

        TimeSpan DSTend = lastDayOfWeek.ToUniversalTime() - lastDayOfWeek;
        TimeSpan DSTstart = firstDate.ToUniversalTime() - firstDate;

        if (DSTend.Hours != DSTstart.Hours) {
            APIManager.Instance.GetRSVPAndPartyCountDLS(intDifficulty.ToString(), gameObject, firstDate, lastDayOfWeek);
        } else {
            APIManager.Instance.GetRSVPAndPartyCount(intDifficulty.ToString(), gameObject, firstDate, lastDayOfWeek);
        }
    }

    /// <summary>
    /// Maps the English names from DayOfWeek.ToString to three letters; any other string gives
    /// "None".
    /// </summary>
    private string GetLetter(string newDay) {

        switch (newDay) {
            case "Sunday":
                return "Sun";
            case "Monday":
                return "Mon";
            case "Tuesday":
                return "Tue";
            case "Wednesday":
                return "Wed";
            case "Thursday":
                return "Thu";
            case "Friday":
                return "Fri";
            case "Saturday":
                return "Sat";
        }

        return "None";

    }

    /// <summary>
    /// Maps months 1 to 12 to English names; any other value falls back to "January".
    /// </summary>
    private string GetMonth(int newMonth) {

        switch (newMonth) {
            case 1:
                return "January";
            case 2:
                return "February";
            case 3:
                return "March";
            case 4:
                return "April";
            case 5:
                return "May";
            case 6:
                return "June";
            case 7:
                return "July";
            case 8:
                return "August";
            case 9:
                return "September";
            case 10:
                return "October";
            case 11:
                return "November";
            case 12:
                return "December";
        }

        return "January";

    }

    /// <summary>
    /// Handles a day button. It stores that day's date at midnight only if SavedDate was clear,
    /// then fetches parties for whatever date TempDateTime holds.
    /// </summary>
    private void EditEventNote(GameObject thisButton) {

        if (!SavedDate) {
            SavedDate = true;
            DateButton dateButton = thisButton.GetComponent<DateButton>();
            System.DateTime date = new System.DateTime(dateButton.Year, dateButton.Month, dateButton.Day);
            PersistenceManager.Instance.TempDateTime = date;
        }

        GetParties();
    }

    /// <summary>
    /// Requests public parties from 00:00:00 to 23:59:59 local time on TempDateTime's day, with
    /// both ends converted to UTC.
    /// </summary>
    private void GetParties () {

        var startHour = 0;
        var endHour = 23;
        System.DateTime StartTime = PersistenceManager.Instance.TempDateTime;
        System.DateTime StartTimeUTC = new System.DateTime(StartTime.Year, StartTime.Month, StartTime.Day, startHour, 00, 00).ToUniversalTime();
        var endDay = StartTime.Day;

        if(endHour == 0) { 
            endDay = StartTime.Day + 1;
        }

        var endDate = new System.DateTime(StartTime.Year, StartTime.Month, endDay, endHour, 59, 59).ToUniversalTime();
        APIManager.Instance.GetPublicParties(false, true, false, gameObject, StartTimeUTC, endDate, PersistenceManager.Instance.TempDifficulty, true);
    }

    /// <summary>
    /// More than 10 parties opens the time picker; 10 or fewer resets the saved start and end hours
    /// to 0 and goes to FindAEvent.
    /// </summary>
    public void PartyReady(List<Party> newParties) {
        if(newParties.Count > 10) {
            AppStateManager.Instance.PushState(SelectATime);
        } else { 
            PersistenceManager.Instance.TempStartHour = PersistenceManager.Instance.TempEndHour = 0;
            AppStateManager.Instance.PushState(FindAEvent);
        }
    }

    /// <summary>
    /// Clears SavedDate so the next day pressed is stored afresh.
    /// </summary>
    public void ErrorRetrievingParty() {
        SavedDate = false;
        PopUpManager.Instance.CreateErrorOverlay("Unable to connect to server");
    }

    /// <summary>
    /// Shades one disabled day. It instantiates the Weekend highlight for every weekday, parents it
    /// to the day button at a per-weekday position, turns it 90 degrees and tints it black at 20%
    /// alpha. Sunday gets a taller scale with z 1; the other days keep the default scale with z 0.
    /// </summary>
    private void SetHilight(int Year, int Month, int Day, GameObject newObject) {

        var date = new System.DateTime(Year, Month, Day);
        var currentDay = date.DayOfWeek.ToString();
        GameObject currentHilight = WeekView_DayHilight_Weekend;
        Vector3 newPos = Vector3.zero;
        Vector3 newScale = new Vector3(18.487f, 3.915f, 0f);

        if (currentDay.Contains("Sun")) {
            newPos = new Vector3(0.031f, 0.017f, 0f);
            newScale = new Vector3(18.487f, 4.208f, 1f);

        } else if (currentDay.Contains("Mon")) {
            newPos = new Vector3(0.094f, 0.017f, 0f);

        }  else if (currentDay.Contains("Tue")) {
            newPos = new Vector3(0.033f, 0.017f, 0f);

        }  else if (currentDay.Contains("Wed")) {
            newPos = new Vector3(-0.028f, 0.017f, 0f);

        } else if (currentDay.Contains("Thu")) {
            newPos = new Vector3(0f, 0.017f, 0f);

        }  else if (currentDay.Contains("Fri")) {
            newPos = new Vector3(-0.154f, 0.017f, 0f);
            
        }  else if (currentDay.Contains("Sat")) {
            newPos = new Vector3(-0.216f, 0.017f, 0f);
        }

        newHilight = Instantiate(currentHilight) as GameObject;
        newHilight.name = currentDay;
        newHilight.transform.parent = newObject.transform;
        newHilight.transform.localPosition = newPos;
        newHilight.transform.Rotate(0f, 0f, 90f);
        newHilight.transform.localScale = newScale;
        newHilight.GetComponent<UISlicedSprite>().color = new Color(0f, 0f, 0f, 0.2f);

        Hilights.Add(newHilight);
    }

    /// <summary>
    /// Day buttons are renamed to weekday names in SetDays, so they never match a control name and
    /// go to the default case.
    /// </summary>
    private void OnButtonPressed(GameObject thisButton) {

        switch (thisButton.name) {
            case "LeftArrow":
                ProcessLeftArrow();
                break;

            case "RightArrow":
                ProcessRightArrow();
                break;

            case "Exit":
                PersistenceManager.Instance.PopOutOfSeeAndDo();
                break;

            case "Back":
                AppStateManager.Instance.PopState();
                break;

            case "Next":
                AppStateManager.Instance.PushState(SelectATime);
                break;

            default:
                EditEventNote(thisButton);
                break;
        }

    }

    /// <summary>
    /// Each activation clears SavedDate; the overlay and first request happen only the first time.
    /// </summary>
    public void Activate() {
        Initialize();
    }

    public void Deactivate() {

    }

    public void CompletedTransition() {

    }

    public void SeeAndDoPush() {}

    private void Initialize() {
        SavedDate = false;
        StartCoroutine(DelayInit(0f));
    }

    /// <summary>
    /// With setNewCount set, SetWeek(0) sends the first request for the current week. Its reply
    /// makes SetDays request the same week again for display.
    /// </summary>
    IEnumerator DelayInit(float time) {
        yield return new WaitForSeconds(time);
        if (!Created) {
            Created = true;
            InitializeWeekView();
            setNewCount = true;
            SetWeek(0);
        }
    }
}
