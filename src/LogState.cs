/*
 * Runs a log screen that shows saved session notes either as a week grid of hour rows or as a
 * 42-cell month calendar, plus a popup listing one day's notes and a popup for editing a note's
 * description. The arrow and toggle handlers all lead into GetNotes, which moves the shown date
 * window, stores range_start and range_end, and loads the log once (from the server, after a
 * re-login, or from the PlayerPrefs cache) before running ProcessRange. ProcessRange collects the
 * in-range notes from the per-month NoteManager objects, sorts them by time and passes them to the
 * week or month layout code, which spawns copies of note icons under grid cells. Popups scale in
 * and out, and OnComplete reads a set of Init, Scale and Remove flags to destroy finished views,
 * build note rows, run the first load and turn navigation back on through CanMoveView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Implements IStateControl, so a state manager drives it through Activate and Deactivate. Several
/// public references (ThisUIGrid, Placeholder, WeekLabel, ConstDaysOfTheWeek, Days, DayNumbers,
/// MonthLabel, ThisNoteUIGrid, NotePlaceholder, NoteDate, NoteDescription) are overwritten at
/// runtime with parts of the popup that was just instantiated, so later layout code writes into
/// that popup instance.
/// </summary>
public class LogState : MonoBehaviour, IStateControl 
{
    public GameObject NoteViewPopup;
    public GameObject WeekViewPopup;
    public GameObject NoteInputViewPopup;
    public GameObject MonthViewPopup;

    public GameObject WeekView_DayHilight_Weekend;
    public GameObject WeekView_DayHilight_MidWeek;

    public GameObject MonthView_DayHilight_Weekend;
    public GameObject MonthView_DayHilight_MidWeek;

    public GameObject From;
    public GameObject Main;

    public GameObject Placeholder;
    public GameObject NotePlaceholder;
    public GameObject NoteDark;
    public GameObject NoteLight;
    public GameObject TT;
    public GameObject thisTime;
    public GameObject Field;
    public GameObject ThisUIGrid;
    public GameObject ThisNoteUIGrid;
    public GameObject NumOfMantrasText;
    public GameObject NoteInputPanel;
    public GameObject MoveToTarget;
    public UILabel WeekLabel;
    public UILabel MonthLabel;
    public UILabel ViewLabel;
    public UILabel NoteDate;
    public UILabel NoteDescription;
    /// <summary>
    /// Notes gathered by ProcessRange for the current window. After ProcessRange, SortedNotes
    /// refers to this same list, so ClearNotes emptying either name empties both.
    /// </summary>
    public List<Note> Notes = new List<Note>();
    /// <summary>
    /// Icons spawned for the cell or time slot being filled right now. It is cleared before each
    /// slot, so ScaleAndPositionDayNotes only lays out the siblings of one slot.
    /// </summary>
    private List<GameObject> DayNotes = new List<GameObject>();
    /// <summary>
    /// Every icon and count label spawned into the month grid; ClearMonthlyDayNotes destroys them
    /// on toggling and on month navigation.
    /// </summary>
    private List<GameObject> MonthlyDayNotes = new List<GameObject>();
    private List<GameObject> NotesForThisWeek = new List<GameObject>();
    /// <summary>
    /// Week rows, one per distinct hour and am/pm pair; ClearNotes destroys them and empties the
    /// list.
    /// </summary>
    public List<GameObject> FieldButtons;
    public List<GameObject> NoteFieldButtons;
    /// <summary>
    /// Collects spawned week icons and count labels; ClearNotes only empties the list and does not
    /// destroy these objects itself.
    /// </summary>
    public List<GameObject> NoteToRemove;
    /// <summary>
    /// Notes that share one weekday, hour and am/pm value with the note being placed, filled by
    /// GetDays. Its size decides whether the slot gets separate icons or a single count label.
    /// </summary>
    private List<Note>MultipleNotes = new List<Note>();
    public List<GameObject> Days;
    public List<GameObject> Icons;
    public List<GameObject> DayNumbers;
    /// <summary>
    /// Distinct note hours in the order week rows are built, with 12 moved to the front by
    /// ProcessWeeklyNotes.
    /// </summary>
    private List<int>noteHours = new List<int>();
    public List<GameObject>Positions;
    public List<GameObject>ConstDaysOfTheWeek;
    public List<UILabel>DaysOftheWeekLabels;
    private List<Note>SortedNotes = new List<Note>();

    /// <summary>
    /// Guard for the edit popup: set when it opens and cleared when OK is pressed, so a second tap
    /// on the edit button cannot open another input view.
    /// </summary>
    public bool AddNote = false;
    public Vector3 notePosition;

    private GameObject newField;
    private GameObject CustomButton;
    private GameObject ReturnToTarget;
    private bool CreateTextField = false;
    /// <summary>
    /// Kept equal to the row count minus one, so it is -1 with no rows. CreateNewField and
    /// InitializeNoteView use it to compute the vertical offset of the next row.
    /// </summary>
    private int NumOfButtons;
    private int ButtonCounter = 0;
    private int thisDay = 0;
    private int lastDay = 0;
    private bool previousWeekTriggered = false;
    /// <summary>
    /// Counts icons placed in the current slot; ScaleAndPositionDayNotes uses values 1 to 3 to pick
    /// a size tier.
    /// </summary>
    private int NoteCounter = 0;
    /// <summary>
    /// Note count for the current slot, shown as text on the count label when it is above three.
    /// </summary>
    private int NumOfNotes = 0;
    private Note thisNote;
    /// <summary>
    /// Row used or created by the last placement. FillInTheField, FillMultipleNotes and SetHour all
    /// act on it, so SetHour has to run after the placement that set it.
    /// </summary>
    private FieldManager thisFieldButton;
    /// <summary>
    /// Sunday and Saturday that bound the shown week. GetNotes recomputes them on every call.
    /// </summary>
    private DateTime firstDayOfWeek = DateTime.Now;
    private DateTime lastDayOfWeek = DateTime.Now;
    /// <summary>
    /// Kept in fields because RetrievedData and FailedToRetrieveData call ProcessRange with them
    /// after GetNotes has already returned.
    /// </summary>
    private DateTime range_start = DateTime.Now;
    private DateTime range_end = DateTime.Now;
    private DateTime thisDate;
    /// <summary>
    /// Set by Initialize so the next OnComplete runs the first GetNotes(0, 0).
    /// </summary>
    private bool GetNote = false;
    /// <summary>
    /// Keeps DelayInit from building a second week view if Initialize runs again.
    /// </summary>
    private bool Created = false;
    /// <summary>
    /// Once true, GetNotes skips the server or cache load and goes straight to ProcessRange.
    /// Nothing in this class sets it back to false.
    /// </summary>
    private bool RetrievedLogData = false;
    private int currentTime;
    private int currentDay;
    /// <summary>
    /// The "am" or "pm" pass that ProcessWeeklyNotes is currently running; ProcessNotes and GetDays
    /// only match notes with this TT.
    /// </summary>
    private string currentTT;
    private string currentDayOfWeek;
    private GameObject thisWeekView;
    /// <summary>
    /// Only the latest highlight instance is tracked; GetNotes and the month arrows destroy it
    /// before a new one is made.
    /// </summary>
    private GameObject newHilight;
    /// <summary>
    /// Init flags ask OnComplete to build a view; Scale flags mark that a view's scale animation
    /// ran; Remove flags ask OnComplete to destroy that view afterwards.
    /// </summary>
    private bool InitWeekView;
    private bool ScaleWeekView;
    private bool RemoveWeekView;
    /// <summary>
    /// The date the view is centred on. Week steps, month steps, toggling and InitializeNoteView
    /// all move it; SetCurrentMonth and the month grid read it.
    /// </summary>
    private DateTime adjusted_Month = DateTime.Now;
    private DateTime currentMonthDate;
    private DateTime previousMonthDate;
    private DateTime nextMonthDate;
    private string previousMonth;
    private string nextMonth;
    private int previousThisMonth;
    public int nextThisMonth;
    private int NumberOfDaysPreviousMonth;
    private int NumberOfDaysNextMonth;
    private int NumberOfNextAvailableDays = 1;
    private int NumberOfPreviousAvailableDays = 1;
    private int previousMonthLastDay;
    private int previousMonthFirstDay;
    private int nextMonthLastDay;
    private int nextMonthFirstDay;
    private int currentMonthFirstDay;
    private int currentMonthLastDay;
    private int NumOfDaysInMonth = 31;
    private int NumberOfCurrentAvailableDays;
    private string firstDayOfTheMonthName = "Sunday";
    private NoteManager currentNoteManager;
    private NoteManager previousNoteManager;
    private NoteManager nextNoteManager;
    private GameObject thisMonthView;
    /// <summary>
    /// Cleared while the note popup closes; OnComplete sets it back once the popup is destroyed,
    /// and InitializeNoteView sets it when rows are built.
    /// </summary>
    public bool NoteReady = true;
    private bool InitMonthView;
    private bool ScaleMonthView;
    private bool RemoveMonthView;
    /// <summary>
    /// Month object under LogManager whose name contains the shown month's name, picked by
    /// SetCurrentMonth.
    /// </summary>
    private GameObject currentMonth;
    private GameObject thisNoteView;
    private bool ScaleNoteView;
    private bool RemoveNoteView;
    private GameObject thisNoteInputView;
    private bool ScaleNoteInputView;
    private bool RemoveNoteInputView;
    private Note inputNote;
    /// <summary>
    /// Cleared while a view transition runs and set back at the end of every OnComplete.
    /// ToggleMonthWeek and ToggleNoteInput do nothing while it is false.
    /// </summary>
    public bool CanMoveView = true;
    /// <summary>
    /// False while the week view is shown and true while the month view is shown.
    /// </summary>
    private bool ToggleView = false;

    //-------------------------------------------------------------------------
    public bool WeekView = true;
    public bool MonthView = false;
    /// <summary>
    /// Month number 1 to 12 of adjusted_Month, compared against Note.Month when filling the month
    /// grid.
    /// </summary>
    public int thisMonth = 0;
    /// <summary>
    /// Written in several places: DateTime.Now in SetDays, PopulateDaysOfTheMonth and
    /// InitializeMonthView, and adjusted_Month at the end of GetNotes. ProcessDayInMonth reads its
    /// Year after GetNotes has set it, and SetHilight takes its Year.
    /// </summary>
    public DateTime currentDate;
    /// <summary>
    /// Note of the tapped button. InitializeNoteView lists the notes from its day, and OnComplete
    /// passes it to InitializeTemplate.
    /// </summary>
    public Note viewThisNote;

    //-------------------------------------------------------------------------
    public void ToggleMonthWeek()
    {
        // Each branch needs CanMoveView and returns, so one press switches views once. The
        // ClearNotes and ClearMonthlyDayNotes calls remove icons from the view being closed.
        if (ToggleView == false && CanMoveView == true)
        {
            MonthView = true;
            WeekView = false;

            ClearNotes();
            ClearMonthlyDayNotes();

            ToggleView = true;
            CanMoveView = false;
            ViewLabel.text = "View Week Log";
            // Resetting to now means toggling always opens on the current week or month, whatever
            // was being browsed.
            adjusted_Month = DateTime.Now;

            // With both flags set, OnComplete destroys thisWeekView once the shrink to 0.001 is
            // done.
            ScaleWeekView = true;
            RemoveWeekView = true;
            UtilitiesManager.Instance.ScaleTo(thisWeekView, false, 0.001f, 1f, gameObject, .5f);

            // The month popup is created before GetNotes so that Days, DayNumbers and MonthLabel
            // already point at the new grid when GrabDaysOfTheMonth and ProcessMonthDays fill it.
            InitializeMonthView();

            GetNotes(0, 0);

            return;
        }

        if (ToggleView == true && CanMoveView == true)
        {
            MonthView = false;
            WeekView = true;

            ClearNotes();
            ClearMonthlyDayNotes();

            ToggleView = false;
            CanMoveView = false;
            ViewLabel.text = "View Month Log";
            adjusted_Month = DateTime.Now;

            ScaleMonthView = true;
            RemoveMonthView = true;
            UtilitiesManager.Instance.ScaleTo(thisMonthView, false, 0.001f, 1f, gameObject, .5f);

            // The week popup comes first for the same reason: SetDays inside GetNotes writes to
            // the ConstDaysOfTheWeek and WeekLabel taken from it.
            InitializeWeekView();
            
            GetNotes(0, 0);

            return;
        }
    }

    //-------------------------------------------------------------------------
    public void InitializeWeekView() 
    {
        // Only the list is emptied here; ClearNotes destroys the row objects. NumOfButtons becomes
        // -1, so the first CreateNewField gets the top offset.
        FieldButtons.Clear();
        NumOfButtons = FieldButtons.Count-1;
        ButtonCounter = 0;

        // The popup starts at near-zero scale and grows to 0.9. ScaleWeekView marks this animation
        // for OnComplete, and with RemoveWeekView false the view is kept.
        thisWeekView = Instantiate(WeekViewPopup) as GameObject;
        thisWeekView.transform.parent = gameObject.transform;
        thisWeekView.transform.localPosition = new Vector3(7.972f, 0f, -1f);
        thisWeekView.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);

        // References from the popup's WeekViewState replace the inspector fields, so SetDays and
        // CreateNewField target this instance.
        WeekViewState _WeekViewState = thisWeekView.GetComponent<WeekViewState>();
        ThisUIGrid = _WeekViewState.UIGrid;
        ThisUIGrid.transform.localScale = new Vector3(1f, 1f, 1f);
        WeekLabel = _WeekViewState.WeekLabel;
        Placeholder = _WeekViewState.Placeholder;
        ConstDaysOfTheWeek = _WeekViewState.TheseDaysOfTheWeek;
        DaysOftheWeekLabels = _WeekViewState.DaysOfTheWeekLabel;

        ScaleWeekView = true;
        UtilitiesManager.Instance.ScaleTo(thisWeekView, true, 0.001f, 0.9f, gameObject, .5f);
    }

    //-------------------------------------------------------------------------
    private void SetDays()
    {
        // Fills the seven header columns of the Sunday-based week starting at firstDayOfWeek.
        // AddDays handles month and year rollover, so a week starting on the 29th of a 30-day
        // month labels 29, 30, 1, 2 and so on.
        DateTime tempDate = firstDayOfWeek;
        string newDay = firstDayOfWeek.DayOfWeek.ToString();
        int newDayNum = tempDate.Day;

        string thisDay = null;
        for (int i=0; i<7; i++)
        {
            tempDate = firstDayOfWeek.AddDays(i);
            newDay = tempDate.DayOfWeek.ToString();
            newDayNum = tempDate.Day;
            thisDay = GetLetter(newDay);

            // Each column gets the English day name as object name, a lowercase short name above
            // the day number, and its full date on DateButton so a tap on the column knows which
            // day it is.
            ConstDaysOfTheWeek[i].name = newDay;
            DaysOftheWeekLabels[i].text = thisDay.ToLower()+"\n"+newDayNum;
            ConstDaysOfTheWeek[i].GetComponent<DateButton>().Year = tempDate.Year;
            ConstDaysOfTheWeek[i].GetComponent<DateButton>().Month = tempDate.Month;
            ConstDaysOfTheWeek[i].GetComponent<DateButton>().Day = newDayNum;
            ConstDaysOfTheWeek[i].GetComponent<DateButton>().DayOfWeek = newDay;
        }

        DateTime tmpDate = firstDayOfWeek;
        string MonthName = GetMonth(tmpDate.Month);
        WeekLabel.text = "Week of "+MonthName+" "+firstDayOfWeek.Day+", "+firstDayOfWeek.Year;

        // Each of the seven dates is compared by day, month and year with DateTime.Now; at most
        // one column matches and receives the highlight.
        currentDate = DateTime.Now;
        

        for (int i=0;i<7;i++)
        {
            tmpDate = firstDayOfWeek.AddDays(i);
            if (tmpDate.Day == currentDate.Day && tmpDate.Month == currentDate.Month && tmpDate.Year == currentDate.Year)
            {
                SetHilight(currentDate.Month, tmpDate.Day, ConstDaysOfTheWeek[i]);
            }
        }
    }

    //-------------------------------------------------------------------------
    private string GetLetter(string newDay)
    {
        // DayOfWeek enum names do not depend on culture, so the English case labels match; any
        // other string gives "None".
        switch(newDay)
        {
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
            default:
                return "None";
        }
    }

    //-------------------------------------------------------------------------
    private void SetHilight(int thisMonth, int thisDay, GameObject newObject)
    {
        // The year comes from the currentDate field, which the local of the same name hides. Both
        // callers set that field to DateTime.Now just before, so the rebuilt date is today.
        DateTime currentDate = new DateTime(this.currentDate.Year, thisMonth, thisDay);
        string newDay = currentDate.DayOfWeek.ToString();

        Vector3 newPosition = new Vector3(0f,0f,-.5f);
        Vector3 newScale = new Vector3(18.152f, 3.915f, 0f);

        // Month cells all use one position and scale. Week columns get a per-weekday offset and
        // Sunday also its own scale; each short name matches only its own English day name.
        if (MonthView == true)
        {
            newPosition = new Vector3(.031f, 0f, -.5f);
            newScale = new Vector3(142f, 83.362f, -.5f);
        }
        
        else if (newDay.Contains("Sun"))
        {
            newPosition = new Vector3(.031f, -9.627f, -.5f);
            newScale = new Vector3(18.152f, 4.208f, -.5f);
        }
        else if (newDay.Contains("Mon"))
        {
            newPosition = new Vector3(.094f, -9.627f, -.5f);
        }
        else if (newDay.Contains("Tue"))
        {      
            newPosition = new Vector3(.032f, -9.627f, -.5f);
        }
        else if (newDay.Contains("Wed"))
        {
            newPosition = new Vector3(-.027f, -9.627f, -.5f);
        }
        else if (newDay.Contains("Thu"))
        {
            newPosition = new Vector3(-.079f, -9.627f, -.5f);
        }
        else if (newDay.Contains("Fri"))
        {
            newPosition = new Vector3(-.153f, -9.627f, -.5f);
        }
        else if (newDay.Contains("Sat"))
        {
            newPosition = new Vector3(0f, -9.627f, -.5f);
        }

        // The same prefab serves both views; in week view it is turned 90 degrees about Z. The
        // tint is black at 0.2 alpha so the cell stays visible.
        newHilight = Instantiate(WeekView_DayHilight_Weekend) as GameObject;
        newHilight.name = newDay;
        newHilight.transform.parent = newObject.transform;
        newHilight.transform.localPosition = newPosition;
        if (MonthView == false)
        {
            newHilight.transform.Rotate(0f, 0f, 90f);       
        }
        newHilight.transform.localScale = newScale;
        newHilight.GetComponent<UISlicedSprite>().color = new Color(0f, 0f, 0f, 0.2f);
    }

    //-------------------------------------------------------------------------
    public void ProcessLeftArrow()
    {
        // Clears the week rows and steps back seven days; GetNotes applies the offset to the
        // current Sunday, so the result is again a Sunday.
        ClearNotes();
        GetNotes(-7, 0);
    }

    //-------------------------------------------------------------------------
    public void ProcessRightArrow()
    {
        ClearNotes();
        GetNotes(7, 0);
    }

    //-------------------------------------------------------------------------
    public void ProcessWeeklyNotes()
    {
        // Hours come from the sorted notes after ProcessRange folded pm times back into 12-hour
        // form, so am and pm notes at the same clock hour share one entry. Notes at 9 am, 3 pm and
        // 12 pm give {3, 9, 12} after sorting.
        noteHours.Clear();
        for (int i=0;i<SortedNotes.Count; i++)
        {
            Note thisNote = SortedNotes[i];
            DateTime thisDate = thisNote.Date;
            if (!noteHours.Contains(thisDate.Hour))
            {
                noteHours.Add(thisDate.Hour);
            }
        }

        noteHours.Sort();


        // Moving 12 to the front puts a half-day in clock order: {3, 9, 12} becomes {12, 3, 9}, so
        // the 12 o'clock row is built before the 1 to 11 rows.
        if (noteHours.Contains(12))
        {
            noteHours.Remove(12);
            noteHours.Insert(0, 12);
        }

        // Two passes, am then pm, so every am row is created before any pm row, and rows appear in
        // the order they are created.
        for (int j=0;j<2;j++)
        {
            currentTT = "am";
            if (j == 1)
            {
                currentTT = "pm";
            }
            ProcessNotes();
        }
    }

    //-------------------------------------------------------------------------
    private void GetNotes(int WeekAdjustment, int MonthAdjustment) 
    {
        // Runs in one of three modes: a week step, a month step, or a reset to today when both
        // arguments are zero. It then sets the bounds, redraws headers or the grid, and loads or
        // processes notes.
        Notes.Clear();
        DateTime tempDate;

        if (WeekAdjustment != 0)
        {
            // A week step shifts the current Sunday by plus or minus seven days; adjusted_Month
            // follows, so SetCurrentMonth picks the month object of the new Sunday's month.
            tempDate = firstDayOfWeek.AddDays(WeekAdjustment);
            firstDayOfWeek = tempDate;
            lastDayOfWeek = tempDate;
            adjusted_Month = tempDate;

            SetCurrentMonth();
        }

        else if (MonthAdjustment != 0)
        {
            // AddMonths keeps the day where it can and clamps it otherwise, so the 31st moving
            // into a 30-day month becomes the 30th. firstDayOfWeek and lastDayOfWeek then bracket
            // that whole month.
            adjusted_Month = adjusted_Month.AddMonths(MonthAdjustment);
            tempDate = adjusted_Month;
            firstDayOfWeek = new DateTime(tempDate.Year, tempDate.Month, 1, 0, 0, 0);
            int currentMonthLastDay = DateTime.DaysInMonth(firstDayOfWeek.Year, firstDayOfWeek.Month);
            lastDayOfWeek = new DateTime(tempDate.Year, tempDate.Month, currentMonthLastDay, 23, 59, 59);

            SetCurrentMonth();
        }

        else
        {
            // Reset to today, used on the first load and after every toggle.
            adjusted_Month = DateTime.Now;
            tempDate = adjusted_Month;
            firstDayOfWeek = tempDate;
            lastDayOfWeek = tempDate;
        }

        int thisDayOfTheWeek = 0;

        if (WeekAdjustment >= 0 || WeekAdjustment <= 0)
        {  
            // Walks back from tempDate until a Sunday. The first pass adds 0, so from a Wednesday
            // the offsets tried are 0, -1, -2 and -3, stopping on the Sunday three days earlier.
            // When firstDayOfWeek already is a Sunday, as after a week step, the body never runs.
            while (firstDayOfWeek.DayOfWeek.ToString().Contains("Sun") != true)
            {
                firstDayOfWeek = tempDate.AddDays(thisDayOfTheWeek);
                thisDayOfTheWeek--;
            }
            thisDayOfTheWeek = 0;
            // The same walk forward to Saturday: from a Sunday the offsets 0 to 6 are tried, and
            // it stops at +6.
            while (lastDayOfWeek.DayOfWeek.ToString().Contains("Sat") != true)
            {
                lastDayOfWeek = tempDate.AddDays(thisDayOfTheWeek);
                thisDayOfTheWeek++;
            }
            thisDayOfTheWeek = 1;
        }

        // Removing the old highlight before SetDays or GrabDaysOfTheMonth adds a new one keeps at
        // most one alive.
        if (newHilight != null)
        {
            Destroy(newHilight);
        }


        if (WeekView == true)
        {
            SetDays();
            // The week range runs from Sunday 00:00:00 to Saturday 23:59:59, both ends inclusive
            // in ProcessRange.
            range_start = new DateTime(firstDayOfWeek.Year, firstDayOfWeek.Month, firstDayOfWeek.Day, 0, 0, 0, 0);
            range_end = new DateTime(lastDayOfWeek.Year, lastDayOfWeek.Month, lastDayOfWeek.Day, 23, 59, 59);
        }
        
        else
        {
            // The month range covers the 6-by-7 grid, including leading days of the previous month
            // and trailing days of the next; the DayOfWeek cast makes Sunday 0. A 30-day month
            // starting on Wednesday (3) gives 42 - 3 - 30 = 9 trailing days, with calendarStart 3
            // days before the 1st and calendarEnd on the 9th of the next month: 3 + 30 + 9 = 42
            // cells.
            DateTime firstMonth = new DateTime(adjusted_Month.Year, adjusted_Month.Month, 1);
            int firstDayOfMonth = (int)firstMonth.DayOfWeek;
            int NumOfPostMonthDays = 42 - firstDayOfMonth - DateTime.DaysInMonth(firstMonth.Year, firstMonth.Month);

            firstDayOfMonth = -firstDayOfMonth;
            DateTime calendarStart = firstMonth.AddDays(firstDayOfMonth);
            DateTime calendarEnd = firstMonth.AddMonths(1).AddDays(NumOfPostMonthDays).AddDays(-1);

            range_start = new DateTime(calendarStart.Year, calendarStart.Month, calendarStart.Day, 0, 0, 0, 0);
            range_end = new DateTime(calendarEnd.Year, calendarEnd.Month, calendarEnd.Day, 0, 0, 0, 0);

            GrabDaysOfTheMonth();
        }

        // From here on currentDate follows the shown month, and ProcessDayInMonth matches notes
        // against its Year.
        currentDate = adjusted_Month;

        // The log is loaded only once per object. RetrievedData and FailedToRetrieveData both end
        // with ProcessRange(range_start, range_end), which is why the range is stored in fields
        // before the load starts.
        if (RetrievedLogData == false)
        {
            if (PersistenceManager.Instance.LoggedIn == true)
            {
                PopUpManager.Instance.CreateStatusOverlay("Retrieving Log Data");
                PersistenceManager.Instance.GetLogData(gameObject);
            }
            else
            {
                PopUpManager.Instance.CreateReconnectOverlay("Attempting to reconnect...");
                // When not logged in, login is retried with the stored credentials; reconnected
                // runs on success and FailedToRetrieveData on failure.
                LoginManager.Instance.Login(ClientServerAPI.getUsername(), ClientServerAPI.getPassword(), reconnected, FailedToRetrieveData);
            }
        }

        else
        {
//          While on local info use current time to compare notes ...
//          Rationale: since the notes are stored using the users local time its
//                     better to useLocal time rather than server time
//          ----------------------------------------------------
            ProcessRange(range_start, range_end);
        }
    }

    void reconnected()
    {
        // After a successful re-login, marks the session as logged in, finishes the login flow,
        // then requests the log the same way as the logged-in branch of GetNotes.
        PersistenceManager.Instance.LoggedIn = true;
        LoginManager.Instance.loginFinished();
        PersistenceManager.Instance.GetLogData(gameObject);
    }
    //-------------------------------------------------------------------------
    private void FailedToRetrieveData()
    {
        PersistenceManager.Instance.LoggedIn = false; // next time try again
        // While on local info use current time to compare notes ...
        // Rationale: since the notes are stored using the users local time its
        //            better to use LocalTime rather than ServerTime
        // -------------------------------------------
        string newLogData = PlayerPrefs.GetString(ClientServerAPI.getUsername()+"_meditation_log", "[ ]");
        // Marking the log as retrieved even on failure means later navigation goes straight to
        // ProcessRange with the cached notes instead of trying to reconnect.
        RetrievedLogData = true;
        // The cached string is the one RetrievedData saved under the user name plus
        // "_meditation_log". With nothing saved, the default "[ ]" is an empty JSON array, so no
        // notes are shown.
        PersistenceManager.Instance.GetNotesFromLog(newLogData);
        PopUpManager.Instance.RemoveStatus();
        PopUpManager.Instance.CreateErrorOverlay("No connection found. Using locally stored log information.");
        ProcessRange(range_start, range_end);
    }

    //-------------------------------------------------------------------------
    public void RetrievedData(string newLogData)
    {
        // Caches every server response per user so FailedToRetrieveData can show the last known
        // log offline; the key must stay identical to the one read there.
        PlayerPrefs.SetString(ClientServerAPI.getUsername()+"_meditation_log", newLogData);
        Debug.Log(newLogData);
        RetrievedLogData = true;
        PersistenceManager.Instance.GetNotesFromLog(newLogData);
        PopUpManager.Instance.RemoveStatus();
        ProcessRange(range_start, range_end);
    }

    //-------------------------------------------------------------------------
    private void ProcessRange(DateTime range_start, DateTime range_end)
    {   
        // Visits each day from range_start to range_end, 7 days for a week and 42 for the month
        // grid; day is rebuilt from range_start plus daysCount on each pass.
        int daysCount = 0;
        GameObject monthObject = null;
        for (var day = range_start; day <= range_end; day = range_start.AddDays(daysCount))
        {   
            // The month object is picked by name only, without a year. The last entry in
            // LogManager.Months whose name contains the month name wins, and if none matches,
            // monthObject keeps the previous day's object.
            string thisMonth = PersistenceManager.Instance.GetMonth(day.Month);

            for (int j=0; j<LogManager.Instance.Months.Count; j++)
            {
                if (LogManager.Instance.Months[j].name.Contains(thisMonth))
                {
                    monthObject = LogManager.Instance.Months[j];
                }
                
                else
                {
                    //month not found
                }
            }

            currentNoteManager = monthObject.GetComponent<NoteManager>();

            // Every day in the range scans all notes of its month, so a week inside one month
            // checks each note seven times; the Notes.Contains test below keeps each note to a
            // single entry.
            for (int i=0; i<currentNoteManager.Notes.Count;i++)
            {
                Note tempNote = currentNoteManager.Notes[i].GetComponent<Note>();

                // fix the bug for guided 14 minute here
                if (tempNote.Difficulty == "Guided" && tempNote.Title == "Fourteen")
                {
                    tempNote.Title = "Twelve";
                }

                // Notes without an ID or with Day 0 or less are skipped, since no DateTime can be
                // built for day 0.
                if (tempNote.ID != null && tempNote.Day > 0) // this is a server bug but clients are experiencing it
                {   
                    int hour;
                    // Date gets a 24-hour time for sorting: 3 pm becomes 15 and 12 pm stays 12,
                    // while am hours are kept. Date is rebuilt from the stored fields on every
                    // visit, so an earlier shift does not carry over.
                    if(tempNote.TT == "pm" && tempNote.Hour < 12) 
                    {
                        hour = tempNote.Hour + 12;
                    }
                    else 
                    {
                        hour = tempNote.Hour;
                    }
                    
                    DateTime date = new DateTime(tempNote.Year, tempNote.Month, tempNote.Day, hour, tempNote.Minute, tempNote.Second);
                    tempNote.Date = date;

                    // Both bounds are inclusive, so a note exactly at range_start or range_end is
                    // included.
                    if (tempNote.Date >= range_start && tempNote.Date <= range_end)
                    {
                        if (Notes.Contains(tempNote) == false)
                        {
                            Notes.Add(tempNote);
                        }
                    }
                }
            }
            daysCount++;
        }

        // Assigning the list copies the reference, so the sort also reorders Notes; ProcessNotes,
        // which walks Notes, therefore sees notes in time order.
        SortedNotes = Notes;
        SortedNotes.Sort((a, b) => a.Date.CompareTo(b.Date));

        // After sorting on 24-hour times, pm dates are moved back 12 hours so Date.Hour matches
        // the 12-hour Hour used for row lookup and labels. A 3 pm note is sorted as 15:00 and then
        // stored as 3:00; Hour is brought down too if it is above 12.
        for (int i=0;i<SortedNotes.Count;i++)
        {
            if (SortedNotes[i].TT == "pm" && SortedNotes[i].Date.Hour > 12)
            {
                SortedNotes[i].Date = SortedNotes[i].Date.AddHours(-12);
                if (SortedNotes[i].Hour > 12)
                {
                    SortedNotes[i].Hour = SortedNotes[i].Hour - 12;
                }
            }
        }

        // Only one of the two flags is true at a time, since both toggle branches set them as a
        // pair.
        if (WeekView == true)
        {
            ProcessWeeklyNotes();
        }

        if (MonthView == true)
        {
            ProcessMonthDays();
        }
    }

    //-------------------------------------------------------------------------
    private void GrabDaysOfTheMonth()
    {
        // Every cell's label is blanked and its thisDay reset to 0 first. Cells left at 0, the
        // leading and trailing days of other months, then never match a note day or today in later
        // steps.
        thisDate = adjusted_Month;

        for (int i=0;i<Days.Count;i++)
        {
            Days[i].GetComponent<UILabel>().text = string.Empty;
            Days[i].GetComponent<Day>().thisDay = 0;
        }

        DateTime firstMonth = new DateTime(adjusted_Month.Year, adjusted_Month.Month, 1);
        int firstDayOfMonth = (int)firstMonth.DayOfWeek;
        int NumOfPostMonthDays = 42 - firstDayOfMonth - DateTime.DaysInMonth(firstMonth.Year, firstMonth.Month);

        firstDayOfMonth = -firstDayOfMonth;
        DateTime calendarStart = firstMonth.AddDays(firstDayOfMonth);
        DateTime calendarEnd = firstMonth.AddMonths(1).AddDays(NumOfPostMonthDays).AddDays(-1);

        NumOfDaysInMonth = DateTime.DaysInMonth(thisDate.Year, thisDate.Month);

        // The "ddd" format with the invariant culture gives "Sun" to "Sat" whatever the device
        // language, matching GetNextAvailableDays and the substring test against Day.DayOfWeek.
        firstDayOfTheMonthName = firstMonth.ToString("ddd", System.Globalization.CultureInfo.InvariantCulture);
        int firstDayOfTheMonth = PopulateFirstDayOfTheMonth(firstDayOfTheMonthName);
        PopulateDaysOfTheMonth(firstDayOfTheMonth);
        // For a month starting on Wednesday, GetNextAvailableDays gives 4 days of this month in
        // the first row, so 7 - 4 = 3 leading cells; with a 31-day previous month,
        // previousMonthFirstDay is 31 - 3 + 1 = 29, and the cells show 29, 30 and 31 in gray.
        NumberOfNextAvailableDays = GetNextAvailableDays(firstDayOfTheMonthName);
        DateTime tempDate = thisDate.AddMonths(-1);
        NumberOfDaysPreviousMonth = DateTime.DaysInMonth(tempDate.Year, tempDate.Month);
        NumberOfPreviousAvailableDays = 7 - NumberOfNextAvailableDays;
        previousMonthFirstDay = NumberOfDaysPreviousMonth - NumberOfPreviousAvailableDays +1;

        // Fills the cells before the day-1 cell, which the two earlier steps left blank.
        PopulateDaysOfThePreviousMonth(0);
    }

    //-------------------------------------------------------------------------
    private int PopulateFirstDayOfTheMonth(string thisDayName)
    {
        // Labels the first cell whose Day.DayOfWeek contains the short name with 1 and returns its
        // index. If no cell matches it returns 1.
        int count = 1;
        for (int i=0;i<Days.Count;i++)
        {   
            Day thisDay = Days[i].GetComponent<Day>();
            if (thisDay.DayOfWeek.Contains(thisDayName))
            {
                thisDay.thisDay = count;
                Days[i].GetComponent<UILabel>().text = count.ToString();
                Days[i].GetComponent<UILabel>().color = Color.white;
                return i;
            }
        }

        return count;
    }

    //-------------------------------------------------------------------------
    private void PopulateDaysOfTheMonth(int element)
    {
        // Numbers the cells after day 1 starting at 2. Once count passes the month length, the
        // rest get gray next-month numbers from 1 without setting thisDay, so they stay 0. With a
        // 30-day month and day 1 at index 3, cells 4 to 32 get 2 to 30 and cells 33 to 41 get 1 to
        // 9.
        int count = 2;
        int nextMonthCount = 1;
        Color newGray = new Color(.64f, .64f, .64f, 1f);
        element = element+1;

        currentDate = DateTime.Now;
        DateTime newDate = new DateTime(adjusted_Month.Year, adjusted_Month.Month, 1);


        // Day 1 is tested here against its own cell, because inside the loop newDate is advanced
        // before each check and never equals the 1st there.
        if (newDate.Year == currentDate.Year && newDate.Day == currentDate.Day && newDate.Month == currentDate.Month)
        {
            SetHilight(currentDate.Month, currentDate.Day, DayNumbers[element-1]);
        }

        for (int i=element;i<Days.Count;i++)
        {
            Day thisDay = Days[i].GetComponent<Day>(); 

            newDate = newDate.AddDays(1);
            if (count <= NumOfDaysInMonth)
            {
                thisDay.thisDay = count;
                Days[i].GetComponent<UILabel>().text = count.ToString();
                Days[i].GetComponent<UILabel>().color = Color.white;
                count++;
            }
            else
            {
                Days[i].GetComponent<UILabel>().text = nextMonthCount.ToString();
                Days[i].GetComponent<UILabel>().color = newGray;
                nextMonthCount++;
            }

            // thisDay.thisDay is either this month's day number or 0, so only today's cell in the
            // shown month can match.
            if (newDate.Year == currentDate.Year && thisDay.thisDay == currentDate.Day && newDate.Month == currentDate.Month)
            {
                SetHilight(currentDate.Month, thisDay.thisDay, DayNumbers[i]);
            }
        }
    }

    //-------------------------------------------------------------------------
    private void PopulateDaysOfThePreviousMonth(int element)
    {
        // Gray numbers for the leading cells, counting up from previousMonthFirstDay; with zero
        // leading cells, as for a month starting on Sunday, the loop does not run.
        int previousCount = previousMonthFirstDay;
        Color newGray = new Color(.64f, .64f, .64f, 1f);

        for (int i = element; i < NumberOfPreviousAvailableDays; i++)
        {
            Days[i].GetComponent<UILabel>().text = previousCount.ToString();
            Days[i].GetComponent<UILabel>().color = newGray;
            previousCount++;
        }
    }

    //-------------------------------------------------------------------------
    public void InitializeMonthView() 
    {
        // Called before GetNotes in ToggleMonthWeek and from OnComplete when InitMonthView is set.
        // SetCurrentMonth runs first so currentMonth exists when its NoteManager is read below.
        FieldButtons.Clear();
        NumOfButtons = FieldButtons.Count-1;
        ButtonCounter = 0;

        currentDate = DateTime.Now;
        thisMonth = currentDate.Month;

        SetCurrentMonth();

        thisMonthView = Instantiate(MonthViewPopup) as GameObject;
        thisMonthView.transform.parent = gameObject.transform;
        thisMonthView.transform.localPosition = Vector3.zero;
        thisMonthView.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);

        // Grid references from the popup's MonthViewState replace the inspector fields, so
        // GrabDaysOfTheMonth fills this instance.
        MonthViewState _monthViewState = thisMonthView.GetComponent<MonthViewState>();
        MonthLabel = _monthViewState.MonthLabel;
        DayNumbers = _monthViewState.DayNumbers;
        Days = _monthViewState.Days;

        currentNoteManager = currentMonth.GetComponent<NoteManager>();

        ScaleMonthView = true;
        UtilitiesManager.Instance.ScaleTo(thisMonthView, true, 0.001f, 1f, gameObject, .5f);
        // The grid is numbered right away, before the scale-in finishes; icons are added later by
        // GetNotes through ProcessMonthDays.
        GrabDaysOfTheMonth();
    }

    //-------------------------------------------------------------------------
    private void ProcessDayInMonth(int thisDay)
    {
        // Index j stands for day j + 1. ProcessMonthDays passes every DayNumbers index, so indices
        // past the month length simply find no notes. Counters and DayNotes are reset so icon
        // sizing only counts this day.
        currentNoteManager = currentMonth.GetComponent<NoteManager>();
        NoteCounter = 0;
        NumOfNotes = 0;
        DayNotes.Clear();
        currentDay = thisDay+1;

        for (int i=0;i<currentNoteManager.Notes.Count;i++)
        {
            Note thisNote = currentNoteManager.Notes[i].GetComponent<Note>();
            if (thisNote.Year == currentDate.Year && thisNote.Month == thisMonth && thisNote.Day == currentDay)
            {
                NumOfNotes++;
            }
        }

        Transform SpawnLocParent = null;

        // More than three notes on a day get one count label in that day's cell instead of icons,
        // found by matching Day.thisDay.
        if (NumOfNotes > 3)
        {
            for (int i=0;i<Days.Count;i++)
            {
                Day thisSelectedDay = Days[i].GetComponent<Day>();
                if (thisSelectedDay.thisDay == currentDay)
                {
                    SpawnLocParent = DayNumbers[i].transform;
                }
            }

            GameObject newObject = Instantiate(NumOfMantrasText) as GameObject;
            newObject.name = SpawnLocParent.name;
            newObject.transform.parent = SpawnLocParent;
            newObject.transform.localPosition = new Vector3(.0866f, 0f, 0f);
            newObject.transform.localScale = new Vector3(64f, 64f, 1f);
            newObject.GetComponent<UILabel>().text = NumOfNotes.ToString();
            Note newNote = newObject.GetComponent<Note>();
            newNote.Day = currentDay;
            newNote.Month = thisMonth;
            newNote.Year = currentDate.Year;
            MonthlyDayNotes.Add(newObject);
        }

        else
        {
            // Up to three notes are placed one by one through FillInMonth, which lays out all
            // icons of the day again after each addition. The method returns at the first note
            // already marked as posted.
            for (int i=0;i<currentNoteManager.Notes.Count;i++)
            {
                Note thisNote = currentNoteManager.Notes[i].GetComponent<Note>();
                if (thisNote.Year == currentDate.Year && thisNote.Month == thisMonth && thisNote.Day == currentDay)
                {   
                    if (thisNote.NotePosted == true)
                    {
                        return;
                    }
                    FillInMonth(i, currentDay);
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    private void FillInMonth(int i, int thisDay)
    {
        // NoteCounter rises with each icon, so the size tier in ScaleAndPositionDayNotes shrinks
        // as the second and third icons arrive.
        NoteCounter++;

        Note thisNote = currentNoteManager.Notes[i].GetComponent<Note>();

        Transform SpawnLocParent = null;

        // Only current-month cells carry a non-zero thisDay, so the icon goes into the cell of
        // this month's day, never into a gray one.
        for (int j=0;j<Days.Count;j++)
        {
            Day thisSelectedDay = Days[j].GetComponent<Day>();
            if (thisSelectedDay.thisDay == thisDay)
            {
                SpawnLocParent = DayNumbers[j].transform;
            }
        }

        GameObject newIcon = GetIcon(thisNote.Title, thisNote.Difficulty, thisNote.Attentiveness, thisNote.MantraNote);

        GameObject spawnObject = Instantiate(newIcon) as GameObject;
        spawnObject.name = thisNote.Title;
        spawnObject.transform.parent = SpawnLocParent;

        // The icon carries a full copy of the note's fields, so tapping it later gives
        // OnLogNoteTransitionButton a Note with the same data.
        Note thisIconNote = spawnObject.GetComponent<Note>();
        thisIconNote.ID = thisNote.ID;
        thisIconNote.Day = thisNote.Day;
        thisIconNote.DayOfWeek = thisNote.DayOfWeek;
        thisIconNote.Month = thisNote.Month;
        thisIconNote.Year = thisNote.Year;
        thisIconNote.Difficulty = thisNote.Difficulty;
        thisIconNote.Title = thisNote.Title;
        thisIconNote.Hour = thisNote.Hour;
        thisIconNote.Minute = thisNote.Minute;
        thisIconNote.Second = thisNote.Second;
        thisIconNote.Description = thisNote.Description;
        thisIconNote.Position = thisNote.Position;
        thisIconNote.Attentiveness = thisNote.Attentiveness;
        thisIconNote.TT = thisNote.TT;
        thisIconNote.MantraNote = thisNote.MantraNote;
        thisIconNote.Beads = thisNote.Beads;
        thisIconNote.Malas = thisNote.Malas;

        // DayNotes drives the layout of this day only; MonthlyDayNotes keeps the icon for
        // destruction on the next navigation.
        DayNotes.Add(spawnObject);
        MonthlyDayNotes.Add(spawnObject);

        ScaleAndPositionDayNotes();
    }

    //-------------------------------------------------------------------------
    private void SetCurrentMonth()
    {
        // The last entry in LogManager.Months whose name contains the month name wins; if none
        // matches, currentMonth keeps its old value.
        thisMonth = adjusted_Month.Month;
        string newMonthName = GetMonth(adjusted_Month.Month);

        for (int i=0; i<LogManager.Instance.Months.Count;i++)
        {
            if (LogManager.Instance.Months[i].name.Contains(newMonthName))
            {
                currentMonth = LogManager.Instance.Months[i];
            }

            else
            {
                //month not found
            }
        }
    }

    //-------------------------------------------------------------------------
    public void MonthLeftArrow()
    {
        // The old highlight and month icons are removed first, then GetNotes moves adjusted_Month
        // one month back and redraws the grid.
        if (newHilight != null)
        {
            Destroy(newHilight);
        }

        ClearMonthlyDayNotes();
        GetNotes(0, -1);
    }

    //-------------------------------------------------------------------------
    public void MonthRightArrow()
    {
        if (newHilight != null)
        {
            Destroy(newHilight);
        }

        ClearMonthlyDayNotes();
        GetNotes(0, 1);
    }

    //-------------------------------------------------------------------------
    public void InitializeNoteView() 
    {
        // Old rows are destroyed first. adjusted_Month jumps to the tapped note's date so
        // SetCurrentMonth picks that note's month object.
        ClearNoteButtons();

        NumOfButtons = NoteFieldButtons.Count-1;
        ButtonCounter = 0;

        adjusted_Month = new DateTime(viewThisNote.Year, viewThisNote.Month, viewThisNote.Day);

        SetCurrentMonth();

        NoteManager thisMonthManager = currentMonth.GetComponent<NoteManager>();

        // Lists every note in that month object whose Day equals the tapped note's Day.
        for (int i=0;i<thisMonthManager.Notes.Count;i++)
        {
            if (thisMonthManager.Notes[i].GetComponent<Note>().Day == viewThisNote.Day)
            {     
                Note tempFieldNote = thisMonthManager.Notes[i].GetComponent<Note>();

                // Alternates two row prefabs for striped rows. CustomButton keeps the last choice,
                // so the alternation carries over between openings.
                if (CustomButton == NoteDark)
                {
                    CustomButton = NoteLight;
                }
                else
                {
                    CustomButton = NoteDark;
                }

                GameObject newField = Instantiate(CustomButton) as GameObject;
                newField.transform.parent = ThisNoteUIGrid.transform;
                newField.transform.localScale = NotePlaceholder.transform.localScale;
                // Rows step down 120 units: with NumOfButtons at -1 the first row is 240 above the
                // placeholder, then 120, then level with it.
                float newY = NotePlaceholder.transform.position.y-(120*(NumOfButtons-1));
                newField.transform.localPosition = new Vector3(0f, newY, -60f);

                NoteFieldButtons.Add(newField);
                NumOfButtons = NoteFieldButtons.Count-1;
                ButtonCounter++;
 

                Note thisNote = newField.GetComponent<Note>();
                thisNote.TurnOffIcons();
                thisNote.ID = tempFieldNote.ID;
                thisNote.Day = tempFieldNote.Day;
                thisNote.DayOfWeek = tempFieldNote.DayOfWeek;
                thisNote.Month = tempFieldNote.Month;
                thisNote.Year = tempFieldNote.Year;
                thisNote.Difficulty = tempFieldNote.Difficulty;
                thisNote.Title = tempFieldNote.Title;
                thisNote.Hour = tempFieldNote.Hour;
                thisNote.Minute = tempFieldNote.Minute;
                thisNote.Second = tempFieldNote.Second;
                thisNote.Description = tempFieldNote.Description;
                thisNote.Position = tempFieldNote.Position;
                thisNote.Attentiveness = tempFieldNote.Attentiveness;
                thisNote.TT = tempFieldNote.TT;
                thisNote.MantraNote = tempFieldNote.MantraNote;
                thisNote.Beads = tempFieldNote.Beads;
                thisNote.Malas = tempFieldNote.Malas;

                // Converts to 12-hour display: 15 becomes 3 and 0 becomes 12. With Minute 5 the
                // text is "3:05 pm", because minutes below 10 get a leading zero.
                int tempHour = tempFieldNote.Hour;
                if (tempHour > 12)
                {
                    tempHour = tempHour-12;
                }
                else if (tempHour == 0)
                {
                    tempHour = 12;
                }

                if (thisNote.Difficulty.Contains("Beginner"))
                {
                    thisNote.BeginnerDotIcon.SetActive(true);
                }
                else if (thisNote.Difficulty.Contains("Intermediate"))
                {
                    thisNote.IntermediateDotIcon.SetActive(true);
                }
                else if (thisNote.Difficulty.Contains("Advanced"))
                {
                    thisNote.AdvancedDotIcon.SetActive(true);
                }

                // NoteDate is written once per row, so it ends up with the date of the last listed
                // note, which shares the day of the others.
                string newMonthName = GetMonth(thisNote.Month);

                NoteDate.text = newMonthName+" " +thisNote.Day +", "+thisNote.Year;

                if (thisNote.Difficulty.Contains("Guided"))
                {
                    thisNote.thisTitle.text = thisNote.Title + " Minutes";
                }
                else
                {
                    thisNote.thisTitle.text = thisNote.Title;

                }

                if (thisNote.Minute < 10)
                {
                    thisNote.thisTime.text = tempHour + ":0" + thisNote.Minute + " " + thisNote.TT;
                }

                else if (thisNote.Hour > 12)
                {
                    thisNote.thisTime.text = tempHour + ":" + thisNote.Minute + " " + thisNote.TT;
                }
                else
                {
                    thisNote.thisTime.text = tempHour + ":" + thisNote.Minute + " " + thisNote.TT;
                }

                // Guided notes show the difficulty as a meditation label; other notes add malas
                // and beads counts on a second line.
                if (thisNote.Difficulty.Contains("Guided"))
                {
                    thisNote.DifficultyAndMalasBeads.text = thisNote.Difficulty + " Meditation";
                }
                else
                {
                    thisNote.DifficultyAndMalasBeads.text = thisNote.Difficulty + " \n" + thisNote.Malas + " Malas " + thisNote.Beads + " Beads";
                }

                // The icon size and position depend on its kind; the DifficultyIcon placeholder on
                // the row supplies the scale for Twelve and Fourteen icons and both scale and
                // position for the remaining kinds.
                GameObject newIcon = GetIcon(thisNote.Title, thisNote.Difficulty, thisNote.Attentiveness, thisNote.MantraNote);

                GameObject spawnObject = Instantiate(newIcon) as GameObject;
                spawnObject.transform.parent = newField.transform;
                // Disabling the collider stops the copied icon from getting its own touch events
                // inside the row.
                spawnObject.GetComponent<BoxCollider>().enabled = false;
                if (thisNote.MantraNote == false)
                {
                    spawnObject.transform.localScale = new Vector3(76f, 40f, -6f);
                    spawnObject.transform.localPosition = new Vector3(-116f, -33f, -6f);
                }

                else if (spawnObject.name.Contains("Custom"))
                {
                    spawnObject.transform.localScale = new Vector3(45.653f, 76.089f, -6f);
                    spawnObject.transform.localPosition = new Vector3(-115.54f, -14.65f, -6f);
                }

                else if (spawnObject.name.Contains("Seven"))
                {
                    spawnObject.transform.localScale = new Vector3(40.01f, 74f, -6f);
                    spawnObject.transform.localPosition = new Vector3(-115.54f, -14.65f, -6f);
                }

                else if (spawnObject.name.Contains("Twelve") || spawnObject.name.Contains("Fourteen"))
                {
                    spawnObject.transform.localScale = thisNote.DifficultyIcon.transform.localScale;
                    spawnObject.transform.localPosition = new Vector3(-115.54f, -14.312f, -6f);
                }

                else
                {
                    spawnObject.transform.localScale = thisNote.DifficultyIcon.transform.localScale;
                    spawnObject.transform.localPosition = thisNote.DifficultyIcon.transform.localPosition;
                }
                
                // A position icon is optional: GetPositionIcon returns null when no prefab name
                // contains the note's Position, and then nothing is spawned.
                GameObject newPosition = GetPositionIcon(thisNote.Position);

                if (newPosition != null)
                {
                    GameObject spawnPos = Instantiate(newPosition) as GameObject;
                    spawnPos.transform.parent = newField.transform;
                    if (thisNote.Position.Contains("Laying"))
                    {   
                        spawnPos.transform.localScale = new Vector3(36.6f, 8.37f, 1f);
                    }
                    else
                    {
                        spawnPos.transform.localScale = thisNote.PositionIcon.transform.localScale;
                    }
                    
                    spawnPos.transform.localPosition = thisNote.PositionIcon.transform.localPosition;
                }
            }
            
        }

        // Resets the scroll panel holding the rows so the list opens at its start.
        ThisNoteUIGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        NoteReady = true;
    }

    //-------------------------------------------------------------------------
    public void ToggleNote(GameObject thisNote) 
    {
        // The tapped button is remembered so CancelNoteView can shrink the popup back toward it.
        ReturnToTarget = thisNote;

        thisNoteView = Instantiate(NoteViewPopup) as GameObject;
        thisNoteView.transform.parent = gameObject.transform;
        thisNoteView.transform.position = thisNote.transform.position;
        thisNoteView.transform.localScale = new Vector3(0.0767f,0.0767f,0.0767f);

        NoteViewManager _ThisManager = thisNoteView.GetComponent<NoteViewManager>();
        ThisNoteUIGrid = _ThisManager.NoteUIGrid;
        NotePlaceholder = _ThisManager.Placeholder;
        NoteDate = _ThisManager.NoteDate;

        // ScaleNoteView without RemoveNoteView makes OnComplete call InitializeNoteView, so the
        // rows are built after the popup grows, using the grid and placeholder taken above.
        ScaleNoteView = true;
        UtilitiesManager.Instance.MoveTo(thisNoteView, null, MoveToTarget.transform, .5f);
        UtilitiesManager.Instance.ScaleTo(thisNoteView, true, 0.0767f, 1.5f, gameObject, .5f);
    }

    //-------------------------------------------------------------------------
    public void CancelNoteView()
    {   
        // With both flags set, OnComplete destroys the note popup and sets NoteReady once the
        // shrink finishes.
        ScaleNoteView = true;
        RemoveNoteView = true;
        UtilitiesManager.Instance.MoveTo(thisNoteView, null, ReturnToTarget.transform, .5f);
        UtilitiesManager.Instance.ScaleTo(thisNoteView, false, 0.001f, 1.5f, gameObject, .5f);
    }

    //-------------------------------------------------------------------------
    private void ClearNoteButtons()
    {
        // Destroys the rows from the previous opening and resets the counters, so NumOfButtons is
        // -1 again for the first new row.
        for (int i=0;i<NoteFieldButtons.Count;i++)
        {
            Destroy(NoteFieldButtons[i]);
        }
        NoteFieldButtons.Clear();
        NumOfButtons = NoteFieldButtons.Count-1;
        ButtonCounter = 0;
    }

    //-------------------------------------------------------------------------
    public void ToggleNoteInput(Note Note) 
    {
        if (CanMoveView == true)
        {
            // Opens the input popup only while no transition is running, prefilled with the note's
            // current description.
            thisNoteInputView = Instantiate(NoteInputViewPopup) as GameObject;
            thisNoteInputView.transform.parent = gameObject.transform;
            thisNoteInputView.transform.localPosition = new Vector3(0f,0f,-6f);
            thisNoteInputView.transform.localScale = new Vector3(0.01f,0.01f,0.01f);
            NoteInputManager _NoteInputManager = thisNoteInputView.GetComponent<NoteInputManager>();
            NoteDescription = _NoteInputManager.Description;
            NoteDescription.text = Note.Description;

            // The note view shrinks but is kept. The OnComplete that follows sees ScaleNoteView
            // without RemoveNoteView and rebuilds the note rows, and ScaleNoteInputView without
            // RemoveNoteInputView and calls InitializeTemplate(viewThisNote).
            ScaleNoteView = true;
            UtilitiesManager.Instance.ScaleTo(thisNoteView, false, 0.001f, 1f, gameObject, .5f);
            ScaleNoteInputView = true;
            UtilitiesManager.Instance.ScaleTo(thisNoteInputView, true, 0.01f, 1f, gameObject, .5f);
        }
    }

    //-------------------------------------------------------------------------
    public void InitializeTemplate(Note Note)
    {
        // Copies the input label's text onto the note, records its ID on PersistenceManager, and
        // updates the row with the same ID so the list matches.
        Note.Description = NoteDescription.text;
        PersistenceManager.Instance.TempNoteID = Note.ID;

        for (int i=0;i<NoteFieldButtons.Count;i++)
        {
            if (NoteFieldButtons[i].GetComponent<Note>().ID == Note.ID)
            {
                NoteFieldButtons[i].GetComponent<Note>().Description = Note.Description;
            }
        }
    }

    //-------------------------------------------------------------------------
    public void CancelNoteInputView()
    {   
        // Closes the input popup and grows the note view again; OnComplete then destroys the input
        // view and, since RemoveNoteView is not set, rebuilds the note rows.
        ScaleNoteInputView = true;
        RemoveNoteInputView = true;
        UtilitiesManager.Instance.ScaleTo(thisNoteInputView, false, 0.001f, 1.5f, gameObject, .5f);
        ScaleNoteView = true;
        UtilitiesManager.Instance.ScaleTo(thisNoteView, true, 0.001f, 1.5f, gameObject, .5f);
    }

    //-------------------------------------------------------------------------
    private void ResetState() 
    {
    }

    //-------------------------------------------------------------------------
    private void Initialize() 
    {
        // Registers this object on PersistenceManager and clears old rows. GetNote makes the next
        // OnComplete run GetNotes(0, 0), which needs the week view that DelayInit builds.
        PersistenceManager.Instance.LogState = gameObject;
        currentMonthDate = DateTime.Now;     
        ClearNotes();
        GetNote = true;
        StartCoroutine(DelayInit(0.5f));
    }

    //-------------------------------------------------------------------------
    IEnumerator DelayInit(float time)
    {
        // The delay runs before the week view is built; Created keeps repeated activations from
        // building it twice.
        yield return new WaitForSeconds(time);
        if (Created == false)
        {
            Created = true;
            InitializeWeekView();
        }
    }

    //-------------------------------------------------------------------------
    private void ProcessNotes() 
    {
        // For each hour in noteHours, finds the first unposted note at that hour in the current
        // am/pm pass and places its whole slot, meaning all notes sharing its weekday, hour and
        // TT.
        for (int j=0;j<noteHours.Count;j++)
        {
            for (int i=0;i<Notes.Count;i++)
            {
                DateTime thisDate = Notes[i].Date;
                string thisDayOfWeek = thisDate.DayOfWeek.ToString();
            
                // NotePosted skips notes already placed with an earlier note of the same slot.
                if ((thisDate.Hour == noteHours[j]) && Notes[i].TT == currentTT && Notes[i].NotePosted == false)
                {
                    NoteCounter = 0;
                    NumOfNotes = 0;
                    DayNotes.Clear();
                    CreateTextField = false;
                    MultipleNotes.Clear();
                
                    // GetDays refills MultipleNotes and returns its count, including notes already
                    // posted.
                    NumOfNotes = GetDays(thisDayOfWeek, noteHours[j]);

                    if (NumOfNotes > 3)
                    {
                        CreateTextField = true;
                    }
 
                    // Two or three notes in a slot are each placed through FillMultipleNotes and
                    // marked as posted. One note, or more than three, goes through FillInTheField,
                    // which shows a count label when CreateTextField is set.
                    if (MultipleNotes.Count > 1 && MultipleNotes.Count < 4)
                    {        
                        for (int p=0; p<MultipleNotes.Count;p++)
                        {
                            FillMultipleNotes(p);
                            MultipleNotes[p].NotePosted = true;
                        }
                        continue;
                    }
                    else
                    {
                        FillInTheField(i);                           
                    }
                }              
            }
        }
    }

    //-------------------------------------------------------------------------
    private int GetNextAvailableDays(string newDay)
    {
        // Returns how many first-row cells belong to the new month: "Sun" gives 7 and "Sat" gives
        // 1. Any other string also gives 1.
        switch(newDay)
        {
            case "Sun":
                return 7;
            case "Mon":
                return 6;
            case "Tue":
                return 5;
            case "Wed":
                return 4;
            case "Thu":
                return 3;
            case "Fri":
                return 2;
            case "Sat":
                return 1;
            default:
                return 1;
        }
    }

    //-------------------------------------------------------------------------
    private void FillMultipleNotes(int i)
    {   
        // Places one note of a two- or three-note slot. NoteCounter rises on each call, so
        // ScaleAndPositionDayNotes shrinks all icons in the slot as each one is added.
        NoteCounter++;
        Note thisNote = MultipleNotes[i];

        if (thisNote.NotePosted == true)
        {   
            return;
        }

        DateTime newDate = thisNote.Date;
        string newTT = thisNote.TT;
        String thisDateOfTheWeekName = newDate.DayOfWeek.ToString();
        int fieldButtonsCount = FieldButtons.Count;
        bool dateMatch = true;

        FieldManager fieldManager = null;
        // Looks for a row whose first icon has the same hour and TT, comparing the 12-hour
        // Date.Hour with the copied Hour field; the last matching row wins. With no match a new
        // row is created.
        for (int j=0;j<fieldButtonsCount;j++)
        {
            fieldManager = FieldButtons[j].GetComponent<FieldManager>();
            if (fieldManager.ActiveNotes.Count > 0 && newDate.Hour == fieldManager.ActiveNotes[0].GetComponent<Note>().Hour && newTT == fieldManager.ActiveNotes[0].GetComponent<Note>().TT)
            {
                dateMatch = false;
                thisFieldButton = fieldManager;
            }
        }

        if (dateMatch)
        {  
            CreateNewField();
        }

        GameObject SpawnLoc = thisFieldButton.GetSpawnLoc(thisNote.DayOfWeek);

        GameObject newIcon = GetIcon(thisNote.Title, thisNote.Difficulty, thisNote.Attentiveness, thisNote.MantraNote);

        GameObject spawnObject = Instantiate(newIcon) as GameObject;
        spawnObject.name = thisNote.Title;
        spawnObject.transform.parent = SpawnLoc.transform;
        spawnObject.transform.localPosition = Vector3.zero;

        Note thisIconNote = spawnObject.GetComponent<Note>();
        thisIconNote.ID = thisNote.ID;
        thisIconNote.Day = thisNote.Day;
        thisIconNote.DayOfWeek = thisNote.DayOfWeek;
        thisIconNote.Month = thisNote.Month;
        thisIconNote.Year = thisNote.Year;
        thisIconNote.Difficulty = thisNote.Difficulty;
        thisIconNote.Title = thisNote.Title;
        thisIconNote.Hour = thisNote.Hour;
        thisIconNote.Minute = thisNote.Minute;
        thisIconNote.Second = thisNote.Second;
        thisIconNote.Description = thisNote.Description;
        thisIconNote.Position = thisNote.Position;
        thisIconNote.Attentiveness = thisNote.Attentiveness;
        thisIconNote.TT = thisNote.TT;
        thisIconNote.MantraNote = thisNote.MantraNote;
        thisIconNote.Beads = thisNote.Beads;
        thisIconNote.Malas = thisNote.Malas;


        // The icon goes to NoteToRemove, DayNotes for layout, and the row's ActiveNotes, so later
        // notes at this hour find this row.
        NoteToRemove.Add(spawnObject);
        DayNotes.Add(spawnObject);    
        thisFieldButton.ActiveNotes.Add(spawnObject);

        // The weekday is marked as taken on the row only after the last note of the slot.
        if (i == MultipleNotes.Count-1)
        {
            SetDayTaken(thisFieldButton, thisNote.DayOfWeek);
        }

        SetHour(newDate.Hour, thisDateOfTheWeekName, newTT);
        ScaleAndPositionDayNotes();                 
    }
    
    //-------------------------------------------------------------------------
    private void SetHour(int thisHour, string thisDayOfTheWeek, string tt)
    {   
        // Turns the hour into 12-hour text for the row: 15 gives "3 pm", and hour 0 with "am"
        // gives "12 am". TurnOnTime gets the weekday, the text and the 12-hour number.
        if (thisHour > 12)
        {
            int newHour = thisHour-12;
            string tempHour = newHour.ToString();
            thisFieldButton.TurnOnTime(thisDayOfTheWeek, tempHour+" "+tt, thisHour-12);
        }
        else
        {
            int tempHour = thisHour;
            if (tt == "am" && thisHour == 0)
            {
                tempHour = 12;
            }
            thisFieldButton.TurnOnTime(thisDayOfTheWeek, tempHour.ToString()+" "+tt, tempHour);
        }
    }

    //-------------------------------------------------------------------------
    private void FillInTheField(int i)
    {
        // Places one note, or a count label for a slot of more than three, into the row for its
        // hour and TT, creating that row if none matches.
        NoteCounter++;
        Note thisNote = Notes[i];
        DateTime thisDate = thisNote.Date;
        string thisTT = Notes[i].TT;
        string thisDayOfWeek = thisDate.DayOfWeek.ToString();
        int FieldButtonsCount = FieldButtons.Count;
        bool dateMatch = true;
        FieldManager FieldManager = null;
        for (int j=0; j<FieldButtonsCount;j++)
        {
            FieldManager = FieldButtons[j].GetComponent<FieldManager>();
            if (FieldManager.ActiveNotes.Count > 0 && thisDate.Hour == FieldManager.ActiveNotes[0].GetComponent<Note>().Hour && thisTT == FieldManager.ActiveNotes[0].GetComponent<Note>().TT)
            {
                dateMatch = false;
                thisFieldButton = FieldManager;
            }
        }

        if (dateMatch)
        {  
            CreateNewField();
        }

        GameObject SpawnLoc = thisFieldButton.GetSpawnLoc(thisNote.DayOfWeek);
        GameObject newIcon = GetIcon(thisNote.Title, thisNote.Difficulty, thisNote.Attentiveness, thisNote.MantraNote);
        Transform SpawnLocParent = GetParent(thisNote.DayOfWeek, thisFieldButton);

        // A busy slot gets one label showing NumOfNotes under the weekday's spawn location instead
        // of an icon; the label holds a copy of the triggering note's data.
        if (CreateTextField)
        {
            SpawnLocParent = GetSpawnLocParent(thisNote.DayOfWeek, thisFieldButton);

            GameObject newObject = Instantiate(NumOfMantrasText) as GameObject;
            newObject.name = SpawnLocParent.name;
            newObject.transform.parent = SpawnLocParent;
            newObject.transform.localPosition = new Vector3(.0866f, 0f, 0f);
            newObject.transform.localScale = new Vector3(64f, 64f, 1f);
            newObject.GetComponent<UILabel>().text = NumOfNotes.ToString();

            Note newNote = newObject.GetComponent<Note>();
            newNote.ID = thisNote.ID;
            newNote.Day = thisNote.Day;
            newNote.DayOfWeek = thisNote.DayOfWeek;
            newNote.Month = thisNote.Month;
            newNote.Year = thisNote.Year;
            newNote.Difficulty = thisNote.Difficulty;
            newNote.Title = thisNote.Title;
            newNote.Hour = thisNote.Hour;
            newNote.Minute = thisNote.Minute;
            newNote.Second = thisNote.Second;
            newNote.Description = thisNote.Description;
            newNote.Position = thisNote.Position;
            newNote.Attentiveness = thisNote.Attentiveness;
            newNote.TT = thisNote.TT;
            newNote.MantraNote = thisNote.MantraNote;
            newNote.Beads = thisNote.Beads;
            newNote.Malas = thisNote.Malas;

            NoteToRemove.Add(newObject);
            thisFieldButton.ActiveNotes.Add(newObject);

            SetDayTaken(thisFieldButton, thisNote.DayOfWeek);

            // Marks every note of the slot as posted, so the remaining notes on this weekday and
            // hour are skipped by ProcessNotes.
            for (int j=0;j<MultipleNotes.Count;j++)
            {
                Note thisNewNote = MultipleNotes[j];
                if (thisNewNote.DayOfWeek == newNote.DayOfWeek)
                {
                    thisNewNote.NotePosted = true;
                }
            }
        }

        else
        {
            // A single note becomes an icon copy under the weekday's spawn location and is marked
            // as posted before the layout pass.
            GameObject spawnObject = Instantiate(newIcon) as GameObject;
            spawnObject.name = thisNote.Title;
            spawnObject.transform.parent = SpawnLoc.transform;
            spawnObject.transform.localPosition = Vector3.zero;

            Note thisIconNote = spawnObject.GetComponent<Note>();
            thisIconNote.ID = thisNote.ID;
            thisIconNote.Day = thisNote.Day;
            thisIconNote.DayOfWeek = thisNote.DayOfWeek;
            thisIconNote.Month = thisNote.Month;
            thisIconNote.Year = thisNote.Year;
            thisIconNote.Difficulty = thisNote.Difficulty;
            thisIconNote.Title = thisNote.Title;
            thisIconNote.Hour = thisNote.Hour;
            thisIconNote.Minute = thisNote.Minute;
            thisIconNote.Second = thisNote.Second;
            thisIconNote.Description = thisNote.Description;
            thisIconNote.Position = thisNote.Position;
            thisIconNote.Attentiveness = thisNote.Attentiveness;
            thisIconNote.TT = thisNote.TT;
            thisIconNote.MantraNote = thisNote.MantraNote;
            thisIconNote.Beads = thisNote.Beads;
            thisIconNote.Malas = thisNote.Malas;

            NoteToRemove.Add(spawnObject);
            DayNotes.Add(spawnObject);    
            thisFieldButton.ActiveNotes.Add(spawnObject);

            SetDayTaken(thisFieldButton, thisNote.DayOfWeek);

            thisNote.NotePosted = true;
            ScaleAndPositionDayNotes();
        }
        SetHour(thisDate.Hour, thisDayOfWeek, thisTT);
    }

    //-------------------------------------------------------------------------
    public void ClearNotes()            
    {   
        // Clearing NotePosted on every note of every month lets the next render place them again,
        // then the week rows are destroyed. Notes and SortedNotes are emptied; after ProcessRange
        // they are one list.
        for (int j=0; j<LogManager.Instance.Months.Count;j++)
        {
            NoteManager newNoteManager = LogManager.Instance.Months[j].GetComponent<NoteManager>();
            for (int i=0; i<newNoteManager.Notes.Count;i++)
            {
                Note tempNote = newNoteManager.Notes[i].GetComponent<Note>();
                tempNote.NotePosted = false;
            }
        }

        for (int i=0; i<FieldButtons.Count; i++)
        {
            Destroy(FieldButtons[i]);
        }

        FieldButtons.Clear();
        NoteToRemove.Clear();

        NumOfButtons = FieldButtons.Count-1;
        ButtonCounter = 0;
        Notes.Clear();
        SortedNotes.Clear();
    }

    //-------------------------------------------------------------------------
    public void ClearMonthlyDayNotes()
    {
        // Destroys every icon and count label spawned into the month grid and empties the list.
        for (int i=0;i<MonthlyDayNotes.Count;i++)
        {
            Destroy (MonthlyDayNotes[i]);
        }
        MonthlyDayNotes.Clear();
    }

    //-------------------------------------------------------------------------
    private int GetDays(string DayOfWeek, int Hour)
    {
        // Counts notes in Notes on the given English weekday name, hour and currentTT, and appends
        // each match to MultipleNotes; callers clear MultipleNotes first.
        int numOfDays = 0;

        for (int i=0; i<Notes.Count;i++)
        {
            Note tempNote = Notes[i];
            DateTime newDate = tempNote.Date;
            if (newDate.DayOfWeek.ToString() == DayOfWeek && newDate.Hour == Hour && tempNote.TT == currentTT)
            {
                numOfDays++;

                MultipleNotes.Add(Notes[i]);
            }
        }
        return numOfDays;
    }

    //-------------------------------------------------------------------------
    private Transform GetSpawnParent(string DayOfWeek)
    {
        Transform returnParent = null;
        for (int i=0; i<NotesForThisWeek.Count;i++)
        {
            Note thisNote = NotesForThisWeek[i].GetComponent<Note>();
            if (thisNote.DayOfWeek == DayOfWeek)
            {
                return returnParent;
            }
        }

        return returnParent;
    }

    //-------------------------------------------------------------------------
    private void SetDayTaken(FieldManager currentField, string noteDay)
    {
        // Sets the row's flag for the named weekday; names other than the seven English day names
        // change nothing.
        switch (noteDay)
        {
            case "Sunday":
                currentField.SundayTaken = true;
                break;
            case "Monday":
                currentField.MondayTaken = true;
                break;
            case "Tuesday":
                currentField.TuesdayTaken = true;
                break;
            case "Wednesday":
                currentField.WednesdayTaken = true;
                break;
            case "Thursday":
                currentField.ThursdayTaken = true;
                break;
            case "Friday":
                currentField.FridayTaken = true;
                break;
            case "Saturday":
                currentField.SaturdayTaken = true;
                break;
        }
    }

    //-------------------------------------------------------------------------
    private Transform GetParent(string Day, FieldManager currentField)
    {
        // Returns the first weekday object on the row whose name contains the day name, or null
        // when none does.
        Transform returnParent = null;
        for (int i=0;i<currentField.DaysOfTheWeek.Count;i++)
        {
            if (currentField.DaysOfTheWeek[i].name.Contains(Day))
            {
                return currentField.DaysOfTheWeek[i].transform;

            }
        }
        return returnParent;
    }

    //-------------------------------------------------------------------------
    private Transform GetSpawnLocParent(string Day, FieldManager currentField)
    {
        // Returns the first spawn location on the row whose name contains the day name, or null
        // when none does.
        Transform returnParent = null;
        for (int i=0;i<currentField.SpawnLocs.Count; i++)
        {
            if (currentField.SpawnLocs[i].name.Contains(Day))
            {
                return currentField.SpawnLocs[i].transform;
            }
        }
        return returnParent;
    }

    //-------------------------------------------------------------------------
    private bool IsDayFree(FieldManager currentField, string noteDay)
    {
        // Returns true only when the named weekday's flag on the row is false; taken days and
        // unknown names give false.
        bool dayIsFree = false;
        switch (noteDay)
        {
            case "Sunday":
                if (currentField.SundayTaken == false)
                {
                    return true;
                }
                break;
            case "Monday":
                if (currentField.MondayTaken == false)
                {
                    return true;
                }
                break;
            case "Tuesday":
                if (currentField.TuesdayTaken == false)
                {
                    return true;
                }
                break;
            case "Wednesday":
                if (currentField.WednesdayTaken == false)
                {
                    return true;
                }
                break;
            case "Thursday":
                if (currentField.ThursdayTaken == false)
                {
                    return true;
                }
                break;
            case "Friday":
                if (currentField.FridayTaken == false)
                {
                    return true;
                }
                break;
            case "Saturday":
                if (currentField.SaturdayTaken == false)
                {
                    return true;
                }
                break;
        }
        return dayIsFree;
    }

    //-------------------------------------------------------------------------
    private GameObject GetIcon(string Title, string Difficulty, string Attentiveness, bool MantraNote)
    {
        // Searches Icons in list order and returns the first entry that passes any of three tests,
        // so the order of Icons decides ties. Non-mantra notes take the first icon named with
        // their Attentiveness and "SeeAndDo". Mantra notes need Difficulty, Attentiveness and
        // Title in the name, or for non-Guided ones just Difficulty and Attentiveness. Callers
        // instantiate the result directly, so a matching entry has to exist.
        GameObject returnObject = null;

        if (Difficulty == "Guided" && Title == "Fourteen")
        {
            Title = "Twelve";
        }

        for (int i=0; i<Icons.Count; i++)
        {
            if (MantraNote == false && Icons[i].name.Contains(Attentiveness) && Icons[i].name.Contains("SeeAndDo"))
            {
                return Icons[i];
            }

            if (Icons[i].name.Contains(Difficulty)&& Icons[i].name.Contains(Attentiveness) && Icons[i].name.Contains(Title) && (MantraNote == true))
            {
                return Icons[i];
            }

            if ((!Difficulty.Contains("Guided")) && Icons[i].name.Contains(Difficulty)&& Icons[i].name.Contains(Attentiveness) && (MantraNote == true))
            {
                return Icons[i];
            }
        }
        return returnObject;
    }

    //-------------------------------------------------------------------------
    private GameObject GetPositionIcon(string Position)
    {
        // Returns the first prefab whose name contains Position, or null when none does.
        GameObject returnObject = null;
        for (int i=0;i<Positions.Count;i++)
        {
            if (Positions[i].name.Contains(Position))
            {
                return Positions[i];
            }
        }

        return returnObject;
    }

    //-------------------------------------------------------------------------
    private void CreateNewField()
    {
        // Adds a week row below the earlier ones: each row is 83 units lower, so with NumOfButtons
        // at -1, 0 and 1 the offsets from the placeholder are +166, +83 and 0. The new row becomes
        // thisFieldButton.
        newField = Instantiate(Field) as GameObject;

        newField.transform.parent = ThisUIGrid.transform;
        newField.transform.localScale = Placeholder.transform.localScale;
        float newY = Placeholder.transform.position.y-(83*(NumOfButtons-1));
        newField.transform.localPosition = new Vector3(.213f, newY, -6f);

        FieldButtons.Add(newField);
        thisFieldButton = newField.GetComponent<FieldManager>();
        NumOfButtons = FieldButtons.Count-1;
        ButtonCounter++;
    }

    //-------------------------------------------------------------------------
    private string GetMonth(int newMonth)
    {
        // Maps 1 to 12 to English month names; these names are matched against the month object
        // names, and any other number gives "January".
        switch (newMonth)
        {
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
            default:
                return "January";
        }
    }

    //-------------------------------------------------------------------------
    public void ScaleAndPositionDayNotes()
    {   
        // Re-lays out every icon of the current slot on each call. NoteCounter 1 to 3 picks the
        // size tier for each icon kind; above 3 the prefab scale is kept.
        for (int j=0; j<DayNotes.Count;j++)
        {
            Note thisNote = DayNotes[j].GetComponent<Note>();
            
            DayNotes[j].transform.localPosition = Vector3.zero;
            
            if (NoteCounter == 1)
            {   
                if (thisNote.MantraNote == false)
                {   
                    DayNotes[j].transform.localScale = new Vector3(58f, 30f, 1f);
                }

                else if (thisNote.Difficulty.Contains("Custom"))
                {
                    DayNotes[j].transform.localScale = new Vector3(39.629f, 66.049f, 1f);
                }

                else if (thisNote.Difficulty.Contains("Beginner"))
                {
                    DayNotes[j].transform.localScale = new Vector3(69.6f, 71.29f, 1f);
                }

                else if (thisNote.Difficulty.Contains("Intermediate"))
                {
                    DayNotes[j].transform.localScale = new Vector3(69.6f, 71.29f, 1f);
                }

                else if (thisNote.Difficulty.Contains("Advanced"))
                {
                    DayNotes[j].transform.localScale = new Vector3(69.6f, 71.29f, 1f);
                }

                else if (thisNote.Difficulty.Contains("Guided"))
                {
                    if (thisNote.Title.Contains("Seven"))
                    {
                        DayNotes[j].transform.localScale = new Vector3(34f, 64f, 1f);
                    }
                    else
                    {
                        DayNotes[j].transform.localScale = new Vector3(66f, 58f, 1f);
                    }
                }
            }

            else if(NoteCounter == 2)
            {   
                if (thisNote.MantraNote == false)
                {   
                    DayNotes[j].transform.localScale = new Vector3(44f, 24f, 1f);
                }

                else if (thisNote.Difficulty.Contains("Custom"))
                {
                    DayNotes[j].transform.localScale = new Vector3(31.321f, 52.203f, -6f);
                }

                else if (thisNote.Difficulty.Contains("Beginner"))
                {
                    DayNotes[j].transform.localScale = new Vector3(49f, 52f, -6f);
                }

                else if (thisNote.Difficulty.Contains("Intermediate"))
                {
                    DayNotes[j].transform.localScale = new Vector3(50f, 52f, -6f);
                }

                else if (thisNote.Difficulty.Contains("Advanced"))
                {
                    DayNotes[j].transform.localScale = new Vector3(50f, 52f, -6f);
                }

                else if (thisNote.Difficulty.Contains("Guided"))
                {
                    if (thisNote.Title.Contains("Seven"))
                    {
                        DayNotes[j].transform.localScale = new Vector3(34f, 64f, 1f);
                    }
                    else
                    {
                        DayNotes[j].transform.localScale = new Vector3(48f, 42f, 1f);
                    }
                }
            }

            else if(NoteCounter == 3)
            {   
                if (thisNote.MantraNote == false)
                {   
                    DayNotes[j].transform.localScale = new Vector3(36f, 18f, 1f);
                }

                else if (thisNote.Difficulty.Contains("Custom"))
                {
                    DayNotes[j].transform.localScale = new Vector3(23.708f, 39.513f, -6f);
                }

                else if (thisNote.Difficulty.Contains("Beginner"))
                {
                    DayNotes[j].transform.localScale = new Vector3(44.193f, 45.261f, -6f);
                }

                else if (thisNote.Difficulty.Contains("Intermediate"))
                {
                    DayNotes[j].transform.localScale = new Vector3(44.193f, 45.261f, -6f);
                }

                else if (thisNote.Difficulty.Contains("Advanced"))
                {
                    DayNotes[j].transform.localScale = new Vector3(44.193f, 45.261f, -6f);
                }

                else if (thisNote.Difficulty.Contains("Guided"))
                {
                    if (thisNote.Title.Contains("Seven"))
                    {
                        DayNotes[j].transform.localScale = new Vector3(34f, 64f, 1f);
                    }
                    else
                    {
                        DayNotes[j].transform.localScale = new Vector3(40f, 36f, 1f);
                    }
                }
            }

            // Two icons sit at +25 and -25 on X. With three, the first stays at the centre set at
            // the top of the loop and the others go to +40 and -40.
            if (DayNotes.Count == 2)
            {
                if (j == 0)
                {
                    DayNotes[j].transform.localPosition = new Vector3(25f,0f,-6f);
                }

                if (j == 1)
                {
                    DayNotes[j].transform.localPosition = new Vector3(-25f,0f,-6f);
                }
            }

            if (DayNotes.Count == 3)
            {
                if (j == 1)
                {
                    DayNotes[j].transform.localPosition = new Vector3(40f,0f,-6f);
                }

                if (j == 2)
                {
                    DayNotes[j].transform.localPosition = new Vector3(-40f,0f,-6f);
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    public void ScaleThis(GameObject thisObject, bool ScaleUp, float minScale, float maxScale)
    {
        // Tweens the object to a uniform scale over 0.5 seconds with iTween, then iTween calls
        // OnComplete on this object.
        Vector3 newScale = Vector3.zero;

        if (ScaleUp == true)
        {
            newScale = new Vector3(maxScale, maxScale, maxScale);
        }
        
        else
        {
            newScale = new Vector3(minScale, minScale, minScale);
        }

        iTween.ScaleTo(thisObject, iTween.Hash("scale", newScale , "time", .5f, "oncompletetarget", gameObject, "oncomplete", "OnComplete"));
    }

    //-------------------------------------------------------------------------
    public void OnComplete()
    {
        // Each call handles every flag that is set, not only the one for the animation that just
        // ended, and finally sets CanMoveView back to true.
        if (InitWeekView == true)
        {
            InitWeekView = false;
            InitializeWeekView();
        }

        if (InitMonthView == true)
        {
            InitMonthView = false;
            InitializeMonthView();
        }   

        if (ScaleWeekView == true)
        {
            ScaleWeekView = false;

            if (RemoveWeekView == true)
            {
                RemoveWeekView = false;
                Destroy(thisWeekView);
            }
        }

        if (ScaleMonthView == true)
        {
            ScaleMonthView = false;

            if (RemoveMonthView == true)
            {
                RemoveMonthView = false;
                Destroy(thisMonthView);
            }
        }

        if (ScaleNoteView == true)
        {
            ScaleNoteView = false;

            if (RemoveNoteView == true)
            {
                RemoveNoteView = false;
                Destroy(thisNoteView);
                NoteReady = true;
            }
            else
            {
                // A note view that grew rather than shrank away gets its rows built now.
                InitializeNoteView();
            }
        }

        if (ScaleNoteInputView == true)
        {
            ScaleNoteInputView = false;

            if (RemoveNoteInputView == true)
            {
                RemoveNoteInputView = false;
                Destroy(thisNoteInputView);
            }
            else
            {
                InitializeTemplate(viewThisNote);
            }
        }

        // Consumes the flag set by Initialize, running the first load and render once a view
        // animation has finished.
        if (GetNote == true)
        {
            GetNote = false;
            GetNotes(0, 0);
        }

        CanMoveView = true;
    }

    //-------------------------------------------------------------------------
    public void ProcessMonthDays()
    {   
        // Writes the month heading, then fills each grid cell's day in turn through
        // ProcessDayInMonth.
        string newMonthName = GetMonth(adjusted_Month.Month);
        MonthLabel.text = newMonthName + " " + adjusted_Month.Year;
        for (int j=0; j<DayNumbers.Count;j++)
        {   
            ProcessDayInMonth(j);
        }
    }

    //-------------------------------------------------------------------------
    private void OnBackButton()
    {
        // Clears the week rows and the posted flags before the state manager leaves this screen.
        ClearNotes();
        AppStateManager.Instance.PopState();
    }

    //-------------------------------------------------------------------------
    private void OnToggleMonthWeekButton()
    {
        ToggleMonthWeek();
    }

    //-------------------------------------------------------------------------
    private void OnLogMonthRightArrowButton()
    {
        MonthRightArrow();
    }

    //-------------------------------------------------------------------------
    private void OnLogMonthLeftArrowButton()
    {
        MonthLeftArrow();
    }

    //-------------------------------------------------------------------------
    private void OnRightArrowButton()
    {
        ProcessRightArrow();
    }

    //-------------------------------------------------------------------------
    private void OnLeftArrowButton()
    {
        ProcessLeftArrow();
    }
   
    //-------------------------------------------------------------------------
    private void OnLogNoteTransitionButton(GameObject thisButton)
    {
        // Blocks other view changes until OnComplete and records the tapped note;
        // InitializeNoteView later lists that note's day.
        CanMoveView = false;
        viewThisNote = thisButton.GetComponent<Note>();
        ToggleNote(thisButton);
    }

    //-------------------------------------------------------------------------
    private void OnNoteViewCancelButton()
    {
        // NoteReady stays false until OnComplete destroys the note popup.
        NoteReady = false;
        CancelNoteView();
    }

    //-------------------------------------------------------------------------
    private void OnNoteViewButton()
    {
    }

    //-------------------------------------------------------------------------
    private void OnNoteViewLogEditNoteButton(GameObject thisButton)
    {
        // AddNote keeps a second tap from opening another input popup while one is open.
        if (AddNote == false)
        {
            AddNote = true;
            inputNote = thisButton.GetComponent<Note>();
            ToggleNoteInput(inputNote);
        }
    }

    //-------------------------------------------------------------------------
    private void OnLogNoteInputOkButton()
    {
        // Sends the edited description to PersistenceManager with the note's existing Position and
        // Attentiveness, updates the matching rows in the open list, then closes the input popup
        // after a short wait.
        if (AddNote == true)
        {
            AddNote = false;

            string tempPosition = inputNote.Position;
            string tempAttentive = inputNote.Attentiveness;

            PersistenceManager.Instance.EditNote(inputNote.ID, NoteDescription.text, tempPosition, tempAttentive);

            for (int i=0;i<NoteFieldButtons.Count;i++)
            {   
                Note thisNote = NoteFieldButtons[i].GetComponent<Note>();
                if (thisNote.ID == inputNote.ID)
                {
                    thisNote.Description = NoteDescription.text;
                    thisNote.Position = tempPosition;
                    thisNote.Attentiveness = tempAttentive;
                }
            }
            StartCoroutine(Delay(.1f));
        }
    }

    //-------------------------------------------------------------------------
    IEnumerator Delay(float time)
    {
        // Waits the given time before closing the input popup, so the edit has been applied to the
        // rows first.
        yield return new WaitForSeconds(time);
        CancelNoteInputView();
    }

    //------------------------------------------------------
    // IStateControl Methods

    //------------------------------------------------------
    public void Activate()
	{
        // Starts the screen each time the state manager activates it.
        Initialize();
    }
    
    //------------------------------------------------------
    public void Deactivate() 
    {
        ResetState();
	}

    //------------------------------------------------------
    public void CompletedTransition()
    {
    }

    public void SeeAndDoPush() {}
}
