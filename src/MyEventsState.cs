/*
 * Drives a week calendar screen. Initialize waits half a second, then fetches the parties from
 * Sunday midnight to Saturday 23:59:59 through APIManager while a "Please Wait" label animates.
 * PartyReady then labels the seven day columns and groups parties by start hour and weekday into
 * row objects ("field buttons"), placing one icon per party or one count label per crowded slot.
 * Processed parties are removed from the shared Parties list as they are placed, and
 * thisFieldButton holds the row being filled between helper calls. Clicking an icon flies in a
 * popup listing that row's notes for the same day; failed fetches retry every two seconds until a
 * ten-second timeout shows an error overlay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Public entry points are PartyReady, ErrorRetrievingParty, ActivateTimeOut, DeactivateTimeOut,
/// Activate, Deactivate, CompletedTransition and SeeAndDoPush; the private OnButtonPressed and
/// OnComplete react to button presses and to the flags set before each popup animation.
/// </summary>
public class MyEventsState : MonoBehaviour, IPartyControl, IStateControl, ITimeOutControl 
{
	public GameObject SelectDate; // main menu_create party_select date view
	public GameObject ManageEvent; // main menu_see and do_see details
	public GameObject ManageEventIPhone5; // main menu_see and do_see details
	public GameObject WeekViewOverlay; // main menu_see and do_my events_week view
	public GameObject WeekView_DayHilight_Weekend;
	public GameObject WeekView_DayHilight_MidWeek;
	public GameObject Placeholder;
	public GameObject ThisUIGrid;
	public GameObject NumOfMantrasText;
	public GameObject Field;
	
	public GameObject MoveToTarget; // main manu_see and do_my events_note view
	public GameObject NoteViewPopup; // main manu_see and do_my events_note view
	public GameObject NotePlaceholder; // main manu_see and do_my events_note view
	public GameObject NoteDark; // main manu_see and do_my events_note view
	public GameObject NoteLight; // main manu_see and do_my events_note view
	public GameObject ThisNoteUIGrid; // main manu_see and do_my events_note view
	public UILabel NoteDate; // main manu_see and do_my events_note view
	
	public UILabel NoteDescription;
	
	/// <summary>
	/// Rows of the open note popup; ClearNoteButtons destroys them, while OnComplete only empties
	/// the list after destroying the popup that holds them.
	/// </summary>
	public List<GameObject> NoteFieldButtons;
	public List<UILabel> DaysOftheWeekLabels;
	
	/// <summary>
	/// Gate for ToggleNote: false from the moment a popup is requested until its rows are built or
	/// it has been removed, so a second click cannot spawn a second popup mid-animation.
	/// </summary>
	public bool NoteReady = true;
	
	public Note viewThisNote; // notes clicked
	/// <summary>
	/// Row the clicked note lives in; InitializeNoteView lists that row's ActiveNotes whose Day
	/// equals the clicked note's Day.
	/// </summary>
	public FieldManager viewThisManager;
	
	public GameObject thisNoteView; // note view currently active
	
	/// <summary>
	/// Button the popup flew out from; CancelNoteView animates the popup back to its transform, so
	/// it must still be set when CancelNoteView runs.
	/// </summary>
	private GameObject ReturnToTarget;
	/// <summary>
	/// ScaleNoteView and RemoveNoteView are set just before each popup animation and read by
	/// OnComplete to choose between building the rows and destroying the popup.
	/// </summary>
	private bool ScaleNoteView;
	private bool RemoveNoteView;
	
	private GameObject CustomButton; // current button
	
	
	public Vector3 notePosition;
	
	private bool ReturningFromState;
	
	/// <summary>
	/// One row object per hour slot in the week grid; a row can hold one entry per weekday, tracked
	/// through the FieldManager day-taken flags.
	/// </summary>
	public List<GameObject> FieldButtons;
	/// <summary>
	/// Every note object created for the current week; ClearNotes only empties this list.
	/// </summary>
	public List<GameObject> NoteToRemove;
	public List<GameObject> Days;
	public List<GameObject> Icons;
	public List<GameObject> DayNumbers;
	public List<GameObject> Positions;
	public List<GameObject> ConstDaysOfTheWeek;
	public int thisMonth;
	public int nextThisMonth;
	/// <summary>
	/// Set to the current time in SetDays; used to find today's column for the highlight and as the
	/// time stamp of a new event template.
	/// </summary>
	public DateTime currentDate;
	public UILabel WeekLabel;
	
	private GameObject newField;
	
	// week view components
	private GameObject thisWeekView;
	private GameObject newHilight;
	private GameObject currentPreviousMonth;
	private GameObject currentNextMonth;
	private GameObject currentMonth;
	
	private GameObject newNote;
	
	/// <summary>
	/// Row count minus one, so it is -1 on an empty grid; CreateNewField and InitializeNoteView
	/// derive each new row's y position from it.
	/// </summary>
	private int NumOfButtons;
	private int ButtonCounter;
	/// <summary>
	/// Number of notes placed for the current weekday/hour group; ScaleAndPositionDayNotes picks
	/// icon sizes from it (1, 2 or 3).
	/// </summary>
	private int PartyCounter;
	/// <summary>
	/// Number of parties sharing the weekday and hour being processed, as counted by GetDays.
	/// </summary>
	private int NumOfNotes;
	private int currentTime;
	/// <summary>
	/// Set when more than three parties share a slot, switching FillInTheField from icons to count
	/// labels.
	/// </summary>
	private bool CreateTextField;
	
	private bool Created;
	
	private bool Processing;
	
	/// <summary>
	/// "am" or "pm"; ProcessNotes only handles parties whose lowercased AM/PM designator equals it.
	/// </summary>
	private string currentTT;
	private string currentDayOfWeek;
	private string Month;
	
	/// <summary>
	/// Row currently being filled; the row search or CreateNewField sets it before SetDayTaken and
	/// SetHour use it.
	/// </summary>
	private FieldManager thisFieldButton;
	
	/// <summary>
	/// Notes of the current weekday/hour group, cleared per group so ScaleAndPositionDayNotes lays
	/// out only that group.
	/// </summary>
	private List<GameObject> DayNotes = new List<GameObject>();
	/// <summary>
	/// Parties matching the slot being processed, filled by GetDays; callers must clear it first
	/// because GetDays only appends.
	/// </summary>
	private List<Party> MultipleParties = new List<Party>();
	
	
	/// <summary>
	/// Distinct start hours (0 to 23) of the week's parties, ascending.
	/// </summary>
	private List<int> noteHours = new List<int>();
	
	private bool GetParty = true;
	
	/// <summary>
	/// Parties still to be placed; the Fill methods remove entries as they place them, so indices
	/// shift during ProcessNotes.
	/// </summary>
	private List<Party> Parties = new List<Party>();
	private List<Party> SortedParties = new List<Party>();
	
	
	/// <summary>
	/// Sunday and Saturday of the displayed week once GetParties has run; arrow presses move
	/// firstDayOfWeek by seven days.
	/// </summary>
	private DateTime firstDayOfWeek = DateTime.Now;
	private DateTime lastDayOfWeek = DateTime.Now;
	
	/// <summary>
	/// Range of the last request, kept so Reconnect can repeat it unchanged.
	/// </summary>
	private DateTime attemptRange_Start;
	private DateTime attemptRange_End;
	
	/// <summary>
	/// Keeps the ObtainingData coroutine rescheduling itself; cleared when data arrives or on
	/// timeout.
	/// </summary>
	private bool obtainingData;
	
	
/// <summary> ITimeOut variables. Contains all the method and variables used for the time out system. </summary>
	private ITimeOutControl timeOutControl;
	/// <summary>
	/// Object whose ITimeOutControl is told to give up when the TimeOut coroutine fires.
	/// </summary>
	private GameObject TimeOutTarget;


// removes notes in the entire week view grid
	private void RemoveNotes()
	{
		// Unlike ClearNotes, leaves NoteToRemove and the row counters as they were.
		Debug.Log("removing notes/field buttons");
		
		// remove field buttons
		for(int i = 0; i < FieldButtons.Count; i++)
		{
			DestroyImmediate(FieldButtons[i]);
		}
		
		FieldButtons.Clear();
	}
	
	
	/// <summary>
	/// Builds the week overlay under this object and copies its grid, label, placeholder and day
	/// references into this component so the other methods address the new instance.
	/// </summary>
	public void InitializeWeekView()
	{
		FieldButtons.Clear();
		
		// The list was just emptied, so this sets -1, the value CreateNewField expects for an
		// empty grid.
		NumOfButtons = FieldButtons.Count - 1;
		ButtonCounter = 0;
		
		// Starts at 0.001 scale and is then animated by UtilitiesManager.ScaleTo.
		thisWeekView = Instantiate(WeekViewOverlay) as GameObject;
		thisWeekView.transform.parent = this.gameObject.transform;
		thisWeekView.transform.localPosition = new Vector3(7.972f, 0f, -50f);
		thisWeekView.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		
		MyEventsWeekView newWeekView = thisWeekView.GetComponent<MyEventsWeekView>();
		ThisUIGrid = newWeekView.UIGrid;
		ThisUIGrid.transform.localScale = new Vector3(1f, 1f, 1f);
		
		WeekLabel = newWeekView.WeekLabel;
		
		Placeholder = newWeekView.Placeholder;
		
		ConstDaysOfTheWeek = newWeekView.TheseDaysOfTheWeek;
		
		DaysOftheWeekLabels = newWeekView.DaysOfTheWeekLabel;
		
		// Starts the waiting animation immediately; PartyReady or DeactivateTimeOut stops it.
		obtainingData = true;
		StartCoroutine("ObtainingData", 1f);
		
		UtilitiesManager.Instance.ScaleTo(thisWeekView, true, 0.001f, 0.88f, this.gameObject, 0.5f);
		
	}
	
	
	/// <summary>
	/// Advances the label one step per second: "." to "..", ".." to "...", "..." back to ".". The
	/// longest pattern must be tested first because "..." also contains ".." and ".". A label with
	/// no dot is left as it is.
	/// </summary>
	private IEnumerator ObtainingData(float time)
	{
		yield return new WaitForSeconds(time);
	
		if(WeekLabel.text.Contains("..."))
		{
			WeekLabel.text = "Please Wait.";
		}
		else if(WeekLabel.text.Contains(".."))
		{
			WeekLabel.text = "Please Wait...";
		}
		else if(WeekLabel.text.Contains("."))
		{
			WeekLabel.text = "Please Wait..";
		}
		
		// Restarted by name so StopCoroutine("ObtainingData") in PartyReady can end the cycle.
		if(obtainingData)
		{
			StartCoroutine("ObtainingData", 1f);
		}
		
	}
	
	/// <summary>
	/// Labels the seven columns from firstDayOfWeek (a Sunday) onward, writes each date into the
	/// column's DateButton, and highlights today if it falls in this week.
	/// </summary>
	private void SetDays()
	{
		DateTime newDate = firstDayOfWeek;
		string DayOfWeek = firstDayOfWeek.DayOfWeek.ToString(); 
		int theDay = newDate.Day;
		
		string Letter = null;
		
		// Column i is Sunday plus i days; e.g. a Wednesday the 14th becomes the label "wed\n14"
		// and the object name "Wednesday".
		for(int i = 0; i < 7; i++)
		{
			newDate = firstDayOfWeek.AddDays(i);
		
			DayOfWeek = newDate.DayOfWeek.ToString(); 
			theDay = newDate.Day;
			Letter = GetLetter(DayOfWeek);
			
			ConstDaysOfTheWeek[i].name = DayOfWeek;
			
			DaysOftheWeekLabels[i].text = Letter.ToLower() + "\n" + theDay;
			ConstDaysOfTheWeek[i].GetComponent<DateButton>().Year = newDate.Year;
			ConstDaysOfTheWeek[i].GetComponent<DateButton>().Month = newDate.Month;
			ConstDaysOfTheWeek[i].GetComponent<DateButton>().Day = theDay;
			ConstDaysOfTheWeek[i].GetComponent<DateButton>().DayOfWeek = DayOfWeek;
			
		}
		
		DateTime newWeekDate = firstDayOfWeek;
		Month = GetMonth(newWeekDate.Month);
		
		// determine the month/year to display
		
		WeekLabel.pivot = UIWidget.Pivot.Center;
		// readjust the label's position
		WeekLabel.gameObject.transform.localPosition = new Vector3(0, WeekLabel.gameObject.transform.localPosition.y, WeekLabel.gameObject.transform.localPosition.z);
		
		// Centred again here because the arrow handlers switch the label to a left pivot for the
		// waiting text.
		WeekLabel.text = "Week of " + Month + " " + firstDayOfWeek.Day + ", " + firstDayOfWeek.Year;

		currentDate = DateTime.Now;
		
		// Compares day, month and year so the same day number in another month is not highlighted.
		for(int i = 0; i < 7; i++)
		{
			newWeekDate = firstDayOfWeek.AddDays(i);
			
			if(newWeekDate.Day == currentDate.Day && newWeekDate.Month == currentDate.Month && newWeekDate.Year == currentDate.Year)
			{
				SetHilight(currentDate.Month, newWeekDate.Day, ConstDaysOfTheWeek[i]);
			}
		}
	}
	
	/// <summary>
	/// Entry point for laying out a fetched week: clears old rows, collects the distinct start
	/// hours, then runs ProcessNotes once for morning and once for afternoon.
	/// </summary>
	public void ProcessWeeklyNotes()
	{
		ClearNotes();
		
		noteHours.Clear();
		
        
		// get all the hours of the parties in the array
		for(int i = 0; i < SortedParties.Count; i++)
		{
			Party newParty = SortedParties[i];
			
			DateTime theHour = newParty.StartTime;
			
			// Duplicates are skipped, so parties at 9:00 and 9:30 yield a single entry 9.
			if(!noteHours.Contains(theHour.Hour))
			{
				noteHours.Add(theHour.Hour);
			}
		}
		
		// sort ascending
		noteHours.Sort();
		
		// begin looping through all days by those hours for 24 hours
		for(int i = 0; i < 2; i++)
		{		
			// First pass places "am" parties, second pass "pm" ones; since a party's hour fixes
			// its designator, each party is matched in only one pass.
			currentTT = "am";
			
			if(i == 1)
			{
				currentTT = "pm";
			}
			
			
			ProcessNotes();
		}
		
	}
	
	// processess the notes, for each hour, for each day, solves for duplicate notes
	private void ProcessNotes()
	{		
		// For every hour and every remaining party at that hour and designator, GetDays gathers
		// all parties sharing its weekday and hour. A group of 2 or 3 goes through
		// FillMultipleParties, and a single party or a group of 4 or more goes through
		// FillInTheField. Because the request covers one Sunday-to-Saturday week, weekday plus
		// hour identifies one slot.
		for(int i = 0; i < noteHours.Count; i++)
		{	
			// get notes of the same day
			for(int d = 0; d < Parties.Count; d++)
			{
				DateTime theHour = Parties[d].StartTime;
				// Lowercased AM/PM designator of the current culture, compared with "am"/"pm".
				string partyTT = theHour.ToString("tt").ToLower();
				string partyDayOfWeek = theHour.DayOfWeek.ToString();
				
				if(theHour.Hour == 21 && theHour.Day == 27 && currentTT == "pm" && i == 4 && d == 0)
				{
					Debug.Log(string.Empty);
				}
				
				// if party hour is at current loop hour and party TT is at currentTT 
				if(theHour.Hour == noteHours[i] && partyTT == currentTT)
				{
					// reset 
					PartyCounter = 0;
					NumOfNotes = 0;
					
					DayNotes.Clear();
	
					CreateTextField = false;
					
					MultipleParties.Clear();
					
					// determine whether any of the notes share the same date
					NumOfNotes = GetDays(partyDayOfWeek, noteHours[i]);
					
					// E.g. five parties on Monday at 9 give NumOfNotes 5, so the slot shows a
					// count label instead of five icons.
					if(NumOfNotes > 3)
					{
						CreateTextField = true;
					}
				
					// Two or three parties: each gets its own icon, with all of them in the same
					// weekday cell.
					if((MultipleParties.Count > 1) && (MultipleParties.Count < 4))
					{
						for(int m = 0; m < MultipleParties.Count; m++)
						{
							FillMultipleParties(m);
						}
					}
					else
					{
						// One party, or four or more; the four-or-more case is recognised inside
						// through CreateTextField.
						FillInTheField(d);
					}
					
					// the processed parties were removed: the next party has moved to this index
					if(MultipleParties.Count > 1)
					{
						d--;
					}
				}
				
			}
		
		}
	}
	
	
	/// <summary>
	/// Steps back one week: empties the grid, restarts the waiting label, and requests the Sunday
	/// seven days earlier.
	/// </summary>
	public void ProcessLeftArrow()
	{
		ClearNotes();
	
		obtainingData = true;
		WeekLabel.text = "Please Wait.";
		// With a left pivot at x = -75 the changing dot count only grows to the right; SetDays
		// restores the centred pivot.
		WeekLabel.pivot = UIWidget.Pivot.Left;
		// readjust the label's position
		WeekLabel.gameObject.transform.localPosition = new Vector3(-75f, WeekLabel.gameObject.transform.localPosition.y, WeekLabel.gameObject.transform.localPosition.z);
		StartCoroutine("ObtainingData", 1f);
		
		GetParties(-7);
	}
	
	/// <summary>
	/// Same as ProcessLeftArrow but moves forward seven days.
	/// </summary>
	public void ProcessRightArrow()
	{
		ClearNotes();
		
		obtainingData = true;
		WeekLabel.text = "Please Wait.";
		WeekLabel.pivot = UIWidget.Pivot.Left;
		// readjust the label's position
		WeekLabel.gameObject.transform.localPosition = new Vector3(-75f, WeekLabel.gameObject.transform.localPosition.y, WeekLabel.gameObject.transform.localPosition.z);
		StartCoroutine("ObtainingData", 1f);
		
		GetParties(7);
	}
	
	
	
	// set multiple notes
	private void FillMultipleParties(int i)
	{
		// Counts how many notes of this group are placed so far; ScaleAndPositionDayNotes sizes
		// them from it.
		PartyCounter++;
	
		Party newParty = MultipleParties[i];
		
		DateTime theHour = newParty.StartTime;
		string partyTT = theHour.ToString("tt").ToLower();
		string partyDayOfWeek = theHour.DayOfWeek.ToString();
		
		// do we have an existing field button
		int TotalFieldButtons = FieldButtons.Count;
		bool noExistingField = true;
		FieldManager newFieldButton = null;
		
		// Reuses a row whose first note has the same hour without checking whether the weekday is
		// free; if several rows match, the last one wins.
		for(int f = 0; f < TotalFieldButtons; f++)
		{
			newFieldButton = FieldButtons[f].GetComponent<FieldManager>();
			
			if(newFieldButton.ActiveNotes.Count > 0)
			{
				if(theHour.Hour == newFieldButton.ActiveNotes[0].GetComponent<Note>().Hour)
				{
					noExistingField = false;
					thisFieldButton = newFieldButton;
					
				}
			}
		}
		
		// create new field
		if(noExistingField)
		{
			// CreateNewField also sets thisFieldButton to the new row.
			CreateNewField();
		}
		
		
		// set the note icon
		GameObject newNoteLoc = thisFieldButton.GetSpawnLoc(theHour.DayOfWeek.ToString());
		
		// Week icons come from PersistenceManager by difficulty and visibility names; the popup
		// uses the local GetIcon over Icons instead.
		string mantraDifficulty = PersistenceManager.Instance.GetDifficultyName(newParty.Difficulty);
		string mantraVisibility = PersistenceManager.Instance.GetVisibility(newParty.Public);

		GameObject newNoteIcon = PersistenceManager.Instance.GetIcon(mantraDifficulty, mantraVisibility);
		GameObject newNote = Instantiate(newNoteIcon) as GameObject;
		newNote.name = newParty.Name;
		newNote.transform.parent = newNoteLoc.transform;
		newNote.transform.localPosition = Vector3.zero;
		Note thisNote = newNote.GetComponent<Note>();
		thisNote.ID = "Party";
		thisNote.PartyID = newParty.Id.ToString();
		thisNote.Day = theHour.Day;
		thisNote.DayOfWeek = partyDayOfWeek;
		thisNote.Month = theHour.Month;
		thisNote.Year = theHour.Year;
		thisNote.Difficulty = mantraDifficulty;
		thisNote.Title = newParty.Name;
		thisNote.Hour = theHour.Hour;
		thisNote.Minute = theHour.Minute;
		thisNote.Second = theHour.Second;
		thisNote.Description = newParty.Description;
		thisNote.TT = partyTT;
		thisNote.Visibility = mantraVisibility;
		thisNote.numAttending = newParty.NumberParticipants;
				
        thisNote.Date = theHour;
		// Rounds up after dividing by 60, e.g. 90 becomes 2 and 3600 becomes 60.
		thisNote.Duration = (int)Math.Ceiling(newParty.Duration / 60f);

		
		
		thisNote.Agenda = newParty.Agenda;

		thisNote.createdBy = newParty.CreatedBy; 

        NoteToRemove.Add(newNote);
		
		DayNotes.Add(newNote);
		
		thisFieldButton.ActiveNotes.Add(newNote);
		
		// Marks the weekday taken only once, after the last party of the group.
		if(i == (MultipleParties.Count - 1))
		{
			SetDayTaken(thisFieldButton, partyDayOfWeek);
		}
		
		
		// Hour labels use the row chosen above, so this must follow the row search.
		SetHour(theHour.Hour, partyDayOfWeek, partyTT);
		
		
		// remove party once processed
		Parties.Remove(newParty);
		
		// Runs after every addition; since PartyCounter and DayNotes grow together, the last call
		// lays out the whole group with the right count.
		ScaleAndPositionDayNotes();
	}
	


	
	// set single note individually
	private void FillInTheField(int i)
	{
		// Places one party, or a crowded slot when CreateTextField is set.
		PartyCounter++;
		
		Party newParty = Parties[i];
	
		DateTime theHour = newParty.StartTime;
		string partyTT = theHour.ToString("tt").ToLower();
		string partyDayOfWeek = theHour.DayOfWeek.ToString();
		
		// do we have an existing field button
		int TotalFieldButtons = FieldButtons.Count;
		bool noExistingField = true;
		FieldManager newFieldButton = null;
		
		// A row is reused only if it holds notes at the same hour and this weekday is still free,
		// e.g. single parties Monday 9 am and Tuesday 9 am share one row, but a second Monday
		// entry at 9 would start a new row.
		for(int f = 0; f < TotalFieldButtons; f++)
		{
			newFieldButton = FieldButtons[f].GetComponent<FieldManager>();
			
			if(newFieldButton.ActiveNotes.Count > 0)
			{
				if(theHour.Hour == newFieldButton.ActiveNotes[0].GetComponent<Note>().Hour && IsDayFree(newFieldButton, partyDayOfWeek))
				{
					noExistingField = false;
					thisFieldButton = newFieldButton;
				}
			}
		}
		
		// create new field
		if(noExistingField)
		{
			CreateNewField();
		}
		
		// set the note icon
		GameObject newNoteLoc = thisFieldButton.GetSpawnLoc(partyDayOfWeek);
		
		string mantraDifficulty = PersistenceManager.Instance.GetDifficultyName(newParty.Difficulty);
		string mantraVisibility = PersistenceManager.Instance.GetVisibility(newParty.Public);

		GameObject newNoteIcon = PersistenceManager.Instance.GetIcon(mantraDifficulty, mantraVisibility);
		
		// set the icon
		Transform newNoteParent = GetParent(partyDayOfWeek, thisFieldButton);
		
		// Four or more parties: one count label per party is stacked on the weekday's spawn
		// location, and only the first shows the number, e.g. "5".
		if(CreateTextField)
		{
			bool addedIcon = false;
			
			for(int m = 0; m < MultipleParties.Count; m++)
			{
				newParty = MultipleParties[m];
				theHour = newParty.StartTime;
				
				newNoteParent = GetSpawnLocParent(partyDayOfWeek, thisFieldButton);
				
				GameObject newNote = Instantiate(NumOfMantrasText) as GameObject;
				newNote.name = newNoteParent.name;
				newNote.transform.parent = newNoteParent;
				newNote.transform.localPosition = new Vector3(0.0866f, 0f, -0.25f);
				newNote.transform.localScale = new Vector3(64, 64, 1);
				
				
				if(!addedIcon)
				{
					newNote.GetComponent<UILabel>().text = NumOfNotes.ToString();
				}
				
				Note thisNote = newNote.GetComponent<Note>();
				thisNote.ID = "Party";
				thisNote.PartyID = newParty.Id.ToString();
				thisNote.Day = theHour.Day;
				thisNote.DayOfWeek = partyDayOfWeek;
				thisNote.Month = theHour.Month;
				thisNote.Year = theHour.Year;
				thisNote.Difficulty = mantraDifficulty;
				thisNote.Title = newParty.Name;
				thisNote.Hour = theHour.Hour;
				thisNote.Minute = theHour.Minute;
				thisNote.Second = theHour.Second;
				thisNote.Description = newParty.Description;
				thisNote.TT = partyTT;
				thisNote.Visibility = mantraVisibility;
				thisNote.numAttending = newParty.NumberParticipants;
				thisNote.Date = newParty.StartTime;
				thisNote.Duration = (int)Math.Ceiling(newParty.Duration / 60f);
				
				
				thisNote.Agenda = newParty.Agenda;
				thisNote.createdBy = newParty.CreatedBy;
				
				NoteToRemove.Add(newNote);
		
				thisFieldButton.ActiveNotes.Add(newNote);
				
				SetDayTaken(thisFieldButton, partyDayOfWeek);
				
				addedIcon = true;
			}
			
			// remove party once processed
			for(int m = 0; m < MultipleParties.Count; m++)
			{
				// Every party in the slot is removed, and ProcessNotes steps back its index
				// because MultipleParties has more than one entry.
				Parties.Remove(MultipleParties[m]);
			}
			
		}
		else
		{
			GameObject newNote = Instantiate(newNoteIcon) as GameObject;
			newNote.name = newParty.Name;
			
			// The "Party" tag is what OnButtonPressed uses to open the popup for this icon.
			newNote.tag = "Party";
			newNote.transform.parent = newNoteLoc.transform;
			newNote.transform.localPosition = Vector3.zero;
			Note thisNote = newNote.GetComponent<Note>();
			thisNote.ID = "Party";
			thisNote.PartyID = newParty.Id.ToString();
			thisNote.Day = theHour.Day;
			thisNote.DayOfWeek = partyDayOfWeek;
			thisNote.Month = theHour.Month;
			thisNote.Year = theHour.Year;
			thisNote.Difficulty = mantraDifficulty;
			thisNote.Title = newParty.Name;
			thisNote.Hour = theHour.Hour;
			thisNote.Minute = theHour.Minute;
			thisNote.Second = theHour.Second;
			thisNote.Description = newParty.Description;
			thisNote.TT = partyTT;
			thisNote.Visibility = mantraVisibility;
			thisNote.numAttending = newParty.NumberParticipants;
            thisNote.Date = newParty.StartTime;
			thisNote.Duration = (int)Math.Ceiling(newParty.Duration / 60f);
			thisNote.Agenda = newParty.Agenda;
			thisNote.createdBy = newParty.CreatedBy; 

            NoteToRemove.Add(newNote);
		
			DayNotes.Add(newNote);
			
			thisFieldButton.ActiveNotes.Add(newNote);

			
			SetDayTaken(thisFieldButton, partyDayOfWeek);
			
			ScaleAndPositionDayNotes();
		}
		
		SetHour(theHour.Hour, partyDayOfWeek, partyTT);
	}
	
	/// <summary>
	/// Turns a 24-hour value into a 12-hour label on the current row, e.g. 15 becomes "3 pm" with
	/// value 3, 0 with "am" becomes "12 am", and 12 stays "12 pm".
	/// </summary>
	private void SetHour(int thisHour, string thisDayOfTheWeek, string tt)
	{
		// process hour
		if(thisHour > 12)
		{
			int adjustedHour = thisHour - 12;
			
			thisFieldButton.TurnOnTime(thisDayOfTheWeek, adjustedHour.ToString() + " " + tt, (thisHour - 12));
		}
		else
		{
			int displayHour = thisHour;
			
			if(tt == "am")
			{
				if(thisHour == 0)
				{
					displayHour = 12;
				}
			}
			// if do not exceed 12'o clock
			thisFieldButton.TurnOnTime(thisDayOfTheWeek, displayHour.ToString() + " " + tt, displayHour);
		}
	}
	
	
	// create a new field button
	private void CreateNewField()
	{
		// Adds a row under the grid, stacked below the previous rows.
		newField = Instantiate(Field) as GameObject;
		newField.transform.parent = ThisUIGrid.transform;
		newField.transform.localScale = Placeholder.transform.localScale;
		newField.transform.localPosition = Vector3.zero;
		// The offset is 81 × (rows − 2): the first row after a clear sits at placeholder y + 162,
		// the second at + 81, the third at the placeholder, and each later row 81 lower.
		float thisYPos = (Placeholder.transform.position.y) - (81 * (NumOfButtons - 1));
		newField.transform.localPosition = new Vector3(0.213f, thisYPos, -0.25f);
		
		FieldButtons.Add(newField);
		
		
		thisFieldButton = newField.GetComponent<FieldManager>();
		// Recomputed after adding so the next row lands one step lower.
		NumOfButtons = FieldButtons.Count - 1;
		ButtonCounter++;
	}
	
	// set hilight on object
	private void SetHilight(int Month, int Day, GameObject newObject)
	{
		// Only called for a column that matches today, so taking the year from currentDate gives
		// today's date.
		DateTime thisDay = new DateTime(currentDate.Year, Month, Day);
		string Day_Of_The_Week = thisDay.DayOfWeek.ToString();
		
		Vector3 newCoords = Vector3.zero;
		Vector3 newScale = new Vector3(16.886f, 3.915f, 0f);
		
		// Each weekday has its own offset inside the column; Sunday also gets a taller scale.
		if(Day_Of_The_Week.Contains("Sun"))
		{
			newCoords = new Vector3(0.031f, -9.082f, 0f);
			newScale = new Vector3(16.886f, 4.208f, 1f);
		}
		else if(Day_Of_The_Week.Contains("Mon"))
		{
			newCoords = new Vector3(0.094f, -9.068f, 0f);
		}
		else if(Day_Of_The_Week.Contains("Tue"))
		{
			newCoords = new Vector3(0.033f, -9.068f, 0f);
		}
		else if(Day_Of_The_Week.Contains("Wed"))
		{
			newCoords = new Vector3(-0.027f, -9.068f, 0f);
		}
		else if(Day_Of_The_Week.Contains("Thu"))
		{
			newCoords = new Vector3(-0.079f, -9.068f, 0f);
		}
		else if(Day_Of_The_Week.Contains("Fri"))
		{
			newCoords = new Vector3(-0.153f, -9.068f, 0f);
		}
		else if(Day_Of_The_Week.Contains("Sat"))
		{
			newCoords = new Vector3(-0.215f, -9.068f, 0f);
		}
		
		// Stored in newHilight so GetParties can destroy it before showing another week, leaving
		// at most one highlight.
		newHilight = Instantiate(WeekView_DayHilight_Weekend) as GameObject;
		
		newHilight.name = Day_Of_The_Week;
		newHilight.transform.parent = newObject.transform;
		newHilight.transform.localPosition = newCoords;
		
		// Rotated a quarter turn and tinted black at 20% alpha.
		newHilight.transform.Rotate(0f, 0f, 90f);
		
		newHilight.transform.localScale = newScale;
		
		newHilight.GetComponent<UISlicedSprite>().color = new Color(0f, 0f, 0f, 0.2f);
	}
	
	
	
	// scale and arrange notes depending on the amount
	public void ScaleAndPositionDayNotes()
	{
		// Resets each note of the current group to the cell centre, sizes it by difficulty and by
		// PartyCounter, then spreads groups of two or three sideways. Difficulty names matching
		// none of the cases keep the prefab's scale, and PartyCounter above 3 changes no scale.
		for(int i = 0; i < DayNotes.Count; i++)
		{
			Note note = DayNotes[i].GetComponent<Note>();
			
			DayNotes[i].transform.localPosition = new Vector3(0, 0, -0.25f);
			
			if(PartyCounter == 1)
			{
				if(note.Difficulty.Contains("Custom"))
				{
					DayNotes[i].transform.localScale = new Vector3(39.629f, 66.049f, 1);
				}
				else if(note.Difficulty.Contains("Beginner"))
				{
					DayNotes[i].transform.localScale = new Vector3(69.6f, 71.29f, 1);
				}
				else if(note.Difficulty.Contains("Intermediate"))
				{
					DayNotes[i].transform.localScale = new Vector3(69.6f, 71.29f, 1);
				}
				else if(note.Difficulty.Contains("Advanced"))
				{
					DayNotes[i].transform.localScale = new Vector3(69.6f, 71.29f, 1);
				}
				else if(note.Difficulty.Contains("Guided"))
				{
					// Guided notes whose title contains "Seven" keep the same 34 × 64 scale at
					// every count.
					if(note.Title.Contains("Seven"))
					{
						DayNotes[i].transform.localScale = new Vector3(34f, 64f, 1);
					}
					else
					{
						DayNotes[i].transform.localScale = new Vector3(66f, 58f, 1);
					}
				}
			}
			else if(PartyCounter == 2)
			{
				if(note.Difficulty.Contains("Custom"))
				{
					DayNotes[i].transform.localScale = new Vector3(31.321f, 52.203f, -6);
				}
				else if(note.Difficulty.Contains("Beginner"))
				{
					DayNotes[i].transform.localScale = new Vector3(49f, 52f, -6f);
				}
				else if(note.Difficulty.Contains("Intermediate"))
				{
					DayNotes[i].transform.localScale = new Vector3(50f, 52f, -6f);
				}
				else if(note.Difficulty.Contains("Advanced"))
				{
					DayNotes[i].transform.localScale = new Vector3(50f, 52f, -6f);
				}
				else if(note.Difficulty.Contains("Guided"))
				{
					if(note.Title.Contains("Seven"))
					{
						DayNotes[i].transform.localScale = new Vector3(34f, 64f, 1);
					}
					else
					{
						DayNotes[i].transform.localScale = new Vector3(48f, 42f, 1);
					}
				}
			}
			else if(PartyCounter == 3)
			{
				if(note.Difficulty.Contains("Custom"))
				{
					DayNotes[i].transform.localScale = new Vector3(23.708f, 39.513f, -6);
				}
				else if(note.Difficulty.Contains("Beginner"))
				{
					DayNotes[i].transform.localScale = new Vector3(44.193f, 45.261f, -6);
				}
				else if(note.Difficulty.Contains("Intermediate"))
				{
					DayNotes[i].transform.localScale = new Vector3(44.193f, 45.261f, -6);
				}
				else if(note.Difficulty.Contains("Advanced"))
				{
					DayNotes[i].transform.localScale = new Vector3(44.193f, 45.261f, -6);
				}
				else if(note.Difficulty.Contains("Guided"))
				{
					if(note.Title.Contains("Seven"))
					{
						DayNotes[i].transform.localScale = new Vector3(34f, 64f, 1);
					}
					else
					{
						DayNotes[i].transform.localScale = new Vector3(40, 36f, 1);
					}
				}
			}
			
			// position if only two
			if(DayNotes.Count == 2)
			{
				// Two notes sit at x = +25 and x = −25.
				if(i == 0)
				{
					DayNotes[i].transform.localPosition = new Vector3(25, 0, -0.25f);
				}
				
				if(i == 1)
				{
					DayNotes[i].transform.localPosition = new Vector3(-25, 0, -0.25f);
				}
			}
			
			// position if three
			if(DayNotes.Count == 3)
			{
				// With three notes the first stays centred and the others move to x = +45 and x =
				// −45.
				if(i == 1)
				{
					DayNotes[i].transform.localPosition = new Vector3(45, 0, -0.25f);
				}
					
				if(i == 2)
				{
					DayNotes[i].transform.localPosition = new Vector3(-45, 0, -0.25f);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Maps 1 to 12 onto English month names; any other value yields "January".
	/// </summary>
	private string GetMonth(int newMonth)
	{
		switch(newMonth)
		{
		case 1:	return "January";	break;
		case 2:	return "February";	break;
		case 3:	return "March";		break;
		case 4:	return "April";		break;
		case 5:	return "May";		break;
		case 6:	return "June";		break;
		case 7:	return "July";		break;
		case 8:	return "August";	break;
		case 9:	return "September";	break;
		case 10:return "October";	break;
		case 11:return "November";	break;
		case 12:return "December";	break;
		default:return "January";	break;
		}
	}
	
	// clear the field of all entries
	public void ClearNotes()
	{
		// Destroying a row also destroys its child objects.
		for(int i = 0; i < FieldButtons.Count; i++)
		{
			DestroyImmediate(FieldButtons[i]);
		}
		
		FieldButtons.Clear();
		NoteToRemove.Clear();
		
		// Back to -1, the empty-grid value CreateNewField counts from.
		NumOfButtons = FieldButtons.Count - 1;
		ButtonCounter = 0;
	}
	
	// returns the number of days where the passed day of week matches a party
	private int GetDays(string DayOfWeek, int Hour)
	{
		// Counts remaining parties with the given weekday name and hour and appends each to
		// MultipleParties. The party being processed is included, so the result is at least 1 when
		// called from ProcessNotes.
		int days = 0;
		
		for(int i = 0; i < Parties.Count; i++)
		{
			Party newParty = Parties[i];
			DateTime thisDate = newParty.StartTime;
			
			if(thisDate.DayOfWeek.ToString() == DayOfWeek && thisDate.Hour == Hour)
			{
				days++;
				MultipleParties.Add(Parties[i]);
			}
		}
		
		return days;
	}
	
	// set the day of the week to taken
	private void SetDayTaken(FieldManager currentField, string noteDay)
	{
		// Names come from DayOfWeek.ToString(), the English enum names; any other string changes
		// nothing.
		switch(noteDay)
		{
		case "Sunday"		: currentField.SundayTaken = true;	break;
		case "Monday"		: currentField.MondayTaken = true;	break;
		case "Tuesday"		: currentField.TuesdayTaken = true;	break;
		case "Wednesday"	: currentField.WednesdayTaken = true;	break;
		case "Thursday"		: currentField.ThursdayTaken = true;	break;
		case "Friday"		: currentField.FridayTaken = true;	break;
		case "Saturday"		: currentField.SaturdayTaken = true;	break;
		}
	}
	

	/// <summary>
	/// Returns the first day object whose name contains the weekday name, or null when none does.
	/// </summary>
	private Transform GetParent(string Day, FieldManager currentField)
	{
		for(int i = 0; i < currentField.DaysOfTheWeek.Count; i++)
		{
			if(currentField.DaysOfTheWeek[i].name.Contains(Day))
			{
				return currentField.DaysOfTheWeek[i].transform;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Same lookup over the row's spawn locations.
	/// </summary>
	private Transform GetSpawnLocParent(string Day, FieldManager currentField)
	{
		for(int i = 0; i < currentField.SpawnLocs.Count; i++)
		{
			if(currentField.SpawnLocs[i].name.Contains(Day))
			{
				return currentField.SpawnLocs[i].transform;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// True only when the weekday name is known and not yet taken on that row; unknown names count
	/// as not free.
	/// </summary>
	private bool IsDayFree(FieldManager currentField, string noteDay)
	{
		switch(noteDay)
		{
		case "Sunday"		: if(!currentField.SundayTaken){return true;}	break;
		case "Monday"		: if(!currentField.MondayTaken){return true;}	break;
		case "Tuesday"		: if(!currentField.TuesdayTaken){return true;}	break;
		case "Wednesday"	: if(!currentField.WednesdayTaken){return true;}	break;
		case "Thursday"		: if(!currentField.ThursdayTaken){return true;}	break;
		case "Friday"		: if(!currentField.FridayTaken){return true;}	break;
		case "Saturday"		: if(!currentField.SaturdayTaken){return true;}	break;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Returns the first entry of Icons whose name contains both strings, or null when none does.
	/// </summary>
	private GameObject GetIcon(string Difficulty, string Visibility)
	{
		for(int i = 0; i < Icons.Count; i++)
		{
			if(Icons[i].name.Contains(Difficulty) && Icons[i].name.Contains(Visibility))
			{
				return Icons[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Days left in the week counting the given day, e.g. "Mon" gives 6 (Monday through Saturday);
	/// unrecognised input gives 1.
	/// </summary>
	private int GetNextAvailableDays(string newDay)
	{
		switch(newDay)
		{
			case "Sun"	: return 7;	break;
			case "Mon"	: return 6;	break;
			case "Tue"	: return 5;	break;
			case "Wed"	: return 4;	break;
			case "Thu"	: return 3;	break;
			case "Fri"	: return 2;	break;
			case "Sat"	: return 1;	break;
			default		: return 1;	break;
		}
	}
	


	
	private void CreateEventTemplate()
	{
		// Processing guards against building a second template; within this class it is only ever
		// set to true.
		if(!Processing)
		{
			Processing = true;
			
			int Year = currentDate.Year;
			int Month = currentDate.Month;
			this.Month = GetMonth(Month);
			int Day = currentDate.Day;
			string DayOfWeek = currentDate.DayOfWeek.ToString();
			int Hour = currentDate.Hour;
			int Minute = currentDate.Minute;
			int Second = currentDate.Second;
			// Raw designator here; it is lowercased when stored on the note.
			string TT = currentDate.ToString("tt");
			
			newNote = Instantiate(AppStateManager.Instance.thisNote) as GameObject;
			newNote.name = "NewEvent";
			
			
			// Parents and registers the note on every month object whose name contains the month
			// name.
			for(int i = 0; i < LogManager.Instance.Months.Count; i++)
			{
				if(LogManager.Instance.Months[i].name.Contains(this.Month))
				{
					newNote.transform.parent = LogManager.Instance.Months[i].transform;
					LogManager.Instance.Months[i].GetComponent<PartyList>().Parties.Add(newNote);
				}
			}
			
			Note thisNote = newNote.GetComponent<Note>();
			
			// set information
			Guid guid = Guid.NewGuid();
			
			// The same new id is stored on PersistenceManager and on the note so later screens can
			// find this template.
			PersistenceManager.Instance.TempNoteID = guid.ToString();
			thisNote.ID = guid.ToString();
			thisNote.Year = Year;
			thisNote.Month = Month;
			thisNote.Day = Day;
			thisNote.DayOfWeek = DayOfWeek;
			thisNote.Hour = Hour;
			thisNote.Minute = Minute;
			thisNote.Second = Second;
			thisNote.Description = " ";
			thisNote.Difficulty = PersistenceManager.Instance.TempMantraDifficulty;
			thisNote.Title = " ";
			
			thisNote.TT = TT.ToLower();
			thisNote.SessionID = "Empty";
			thisNote.Visibility = "Public";
			thisNote.Organization = "Yes";
			thisNote.Beads = 1;
			thisNote.Malas = 1;
			
			// Template defaults: blank title and description, public visibility, one bead and one
			// mala.
			PersistenceManager.Instance.currentParty = thisNote;
		}
	}
	
	/// <summary>
	/// Finds the Sunday and Saturday of the target week, clears the highlight, and asks APIManager
	/// for that range with this object as the receiver. An adjustment of 0 starts from now; ±7
	/// moves from the current Sunday.
	/// </summary>
	private void GetParties(int WeekAdjustment)
	{
		DateTime thisDate;
		
		// reset
		if(WeekAdjustment != 0)
		{
			// firstDayOfWeek is already a Sunday here, so ±7 lands on another Sunday and the loop
			// below does nothing.
			thisDate = firstDayOfWeek.AddDays(WeekAdjustment);
			firstDayOfWeek = thisDate;
			lastDayOfWeek = thisDate;
		}
		else
		{
			thisDate = DateTime.Now;
			firstDayOfWeek = thisDate;
			lastDayOfWeek = thisDate;
		}

		
		int increments = 0;
		
		// Steps back one day at a time; from a Wednesday it visits Wed, Tue, Mon and stops at Sun.
		// The first pass uses offset 0, so a Sunday start stays put.
		while(!firstDayOfWeek.DayOfWeek.ToString().Contains("Sun"))
		{
			firstDayOfWeek = thisDate.AddDays(increments);
			increments--;
		}
		
		increments = 0;
		
		// Steps forward the same way until Saturday, e.g. Wednesday to Saturday in three steps.
		while(!lastDayOfWeek.DayOfWeek.ToString().Contains("Sat"))
		{
			lastDayOfWeek = thisDate.AddDays(increments);
			increments++;
		}
		
		if(newHilight != null)
		{
			DestroyImmediate(newHilight);
		}
		
		// Widens the days to Sunday 00:00:00 through Saturday 23:59:59 so the whole of both ends
		// is included.
		DateTime startDay = new DateTime(firstDayOfWeek.Year, firstDayOfWeek.Month, firstDayOfWeek.Day, 0, 0, 0, 0);
		DateTime endDay = new DateTime(lastDayOfWeek.Year, lastDayOfWeek.Month, lastDayOfWeek.Day, 23, 59, 59, 0);
		
		// Saved before the request so a retry asks for exactly this range.
		attemptRange_Start = startDay;
		attemptRange_End = endDay;
		
		
		APIManager.Instance.GetParties(true, false, false, this.gameObject,  startDay, endDay, 1, true);
	}
	
	/// <summary>
	/// Receives the fetched week: cancels retry and timeout, stops the waiting label, relabels the
	/// columns, and lays out the notes when there are any.
	/// </summary>
	public void PartyReady(List<Party> newParties)
	{
		// Stopped by name, matching how ErrorRetrievingParty and ActivateTimeOut start them.
		StopCoroutine("Reconnect");
		StopCoroutine("TimeOut");
		
		Parties = newParties;
		
		obtainingData = false;
		
		StopCoroutine("ObtainingData");
		
		// Runs even for an empty week so the labels and highlight still update.
		SetDays();
		
		if(Parties.Count > 0)
		{
			// Both fields now refer to the same list, so the sort also orders Parties, and
			// removals during layout show in both.
			SortedParties = newParties;
			
			SortedParties.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
			
			ProcessWeeklyNotes();
		}
	}
	
	
	/// <summary>
	/// Starts a ten-second timeout, then schedules a retry two seconds out; a later success in
	/// PartyReady cancels both.
	/// </summary>
	public void ErrorRetrievingParty()
	{
		ActivateTimeOut(this.gameObject, 10f);
		
		// Stopping first leaves at most one pending retry when errors arrive in quick succession.
		StopCoroutine("Reconnect");
		StartCoroutine("Reconnect", 2f);
	}
	
	private IEnumerator Reconnect(float time)
	{
		yield return new WaitForSeconds(time);
		
		// Repeats the saved range, so a retry never recomputes the week.
		APIManager.Instance.GetParties(true, false, false, this.gameObject,  attemptRange_Start, attemptRange_End, 1, true);
	}
	
	/// <summary>
	/// After Duration seconds, TimeOut calls DeactivateTimeOut on callBackTarget's ITimeOutControl.
	/// </summary>
	public void ActivateTimeOut(GameObject callBackTarget, float Duration)
	{
		TimeOutTarget = callBackTarget;
		StartCoroutine("TimeOut", Duration);
	}
	
	public void DeactivateTimeOut()
	{
		Debug.Log("STOP ALL COROUTINES!!");
		// Ends the waiting animation, retries and any pending timeouts before the error overlay is
		// shown.
		StopAllCoroutines();
		
		obtainingData = false;
		
		PopUpManager.Instance.CreateErrorOverlay("Unable to connect to server");
	}
	
	private IEnumerator TimeOut(float time)
	{
		yield return new WaitForSeconds(time);
		
		if(TimeOutTarget != null)
		{
			// Looks the interface up when it fires, so the target only needs an ITimeOutControl
			// component at that moment.
			timeOutControl = TimeOutTarget.GetComponent(typeof(ITimeOutControl)) as ITimeOutControl;
			timeOutControl.DeactivateTimeOut();
		}
	}
	
	/// <summary>
	/// Three-letter abbreviation of an English weekday name; anything else gives "None".
	/// </summary>
	private string GetLetter(string newDay)
	{
		switch(newDay)
		{
			case "Sunday"		: return "Sun";		break;
			case "Monday"		: return "Mon";		break;
			case "Tuesday"		: return "Tue";		break;
			case "Wednesday"		: return "Wed";		break;
			case "Thursday"		: return "Thu";		break;
			case "Friday"		: return "Fri";		break;
			case "Saturday"		: return "Sat";		break;
			default			: return "None";	break;
		}
	}

	// create a new note view
	private void InitializeNoteView()
	{
		// Row count minus one, as in the week grid; each popup row is placed 120 units below the
		// last.
		NumOfButtons = NoteFieldButtons.Count - 1;
		ButtonCounter = 0;
		
		int thisDay = viewThisNote.Day;
		
		for(int i = 0; i < viewThisManager.ActiveNotes.Count; i++)
		{
			Note checkThisNote = viewThisManager.ActiveNotes[i].GetComponent<Note>();
			
			// Lists only notes on the clicked note's day, since a row covers one hour across all
			// weekdays.
			if(checkThisNote.Day == thisDay)
			{
				// Alternates dark and light rows. The first row of the first popup is dark because
				// CustomButton starts null, and the alternation carries over between popups since
				// the field is kept.
				if(CustomButton == NoteDark)
				{
					CustomButton = NoteLight;
				}
				else
				{
					CustomButton = NoteDark;
				}
				
				GameObject newNoteField = Instantiate(CustomButton) as GameObject;
				newNoteField.transform.parent = ThisNoteUIGrid.transform;
				newNoteField.transform.localScale = new Vector3(1f, 1f, 1f);
				newNoteField.transform.localPosition = Vector3.zero;
				
				// Same stacking scheme as CreateNewField with a 120-unit step: the first row lands
				// at placeholder y + 120 × (1 − NumOfButtons).
				float thisYPos = (NotePlaceholder.transform.position.y) - (120 * (NumOfButtons - 1));
				newNoteField.transform.localPosition = new Vector3(0f, thisYPos, -0.25f);
				
				NoteFieldButtons.Add(newNoteField);
				
				NumOfButtons = NoteFieldButtons.Count - 1;
				ButtonCounter++;
				
				Note newNote = newNoteField.GetComponent<Note>();
				
				newNote.TurnOffIcons();
				
				// assign and set note properties
				newNote.ID = checkThisNote.ID;
				newNote.PartyID = checkThisNote.PartyID;
				newNote.Day = checkThisNote.Day;
				newNote.DayOfWeek = checkThisNote.DayOfWeek;
				newNote.Month = checkThisNote.Month;
				newNote.Year = checkThisNote.Year;
				newNote.Difficulty = checkThisNote.Difficulty;
				newNote.Title = checkThisNote.Title;
				newNote.Hour = checkThisNote.Hour;
				newNote.Minute = checkThisNote.Minute;
				newNote.Second = checkThisNote.Second;
				newNote.Description = checkThisNote.Description;
				newNote.TT = checkThisNote.TT;
				newNote.Visibility = checkThisNote.Visibility;
				newNote.Agenda = checkThisNote.Agenda;
				newNote.createdBy = checkThisNote.createdBy; 
				newNote.Duration = checkThisNote.Duration;				
				newNote.numAttending = checkThisNote.numAttending;
				newNote.Beads = checkThisNote.Beads;
				newNote.Malas = checkThisNote.Malas;

                newNote.Date = checkThisNote.Date;                
				
				// then process/set the time
				int thisHour = checkThisNote.Hour;
				
				// 24-hour to 12-hour display, e.g. 15 becomes 3 and 0 with "am" becomes 12.
				if(thisHour > 12)
				{
					thisHour = thisHour - 12;
				}
				
				if((newNote.TT == "am") && (thisHour == 0))
				{
					thisHour = 12;
				}
				
				if(newNote.Difficulty.Contains("Beginner"))
				{
					newNote.BeginnerDotIcon.SetActive(true);
				}
				else if(newNote.Difficulty.Contains("Intermediate"))
				{
					newNote.IntermediateDotIcon.SetActive(true);
				}
				else if(newNote.Difficulty.Contains("Advanced"))
				{
					newNote.AdvancedDotIcon.SetActive(true);
				}
				
				string Month = PersistenceManager.Instance.GetMonth(checkThisNote.Month);
				
				NoteDate.text = Month + " " + newNote.Day + ", " + newNote.Year;
				
				
				newNote.thisTitle.text = newNote.Title;
				// Minutes below 10 get a leading zero, e.g. "9:05 am".
				if(newNote.Minute < 10)
				{
					newNote.thisTime.text = thisHour + ":0" + newNote.Minute + " " + newNote.TT + " " + newNote.Duration + " Min";
				}
				else if(newNote.Hour > 12)
				{
					newNote.thisTime.text = thisHour + ":" + newNote.Minute + " " + newNote.TT + " " + newNote.Duration + " Min";
				}
				else
				{
					newNote.thisTime.text = thisHour + ":" + newNote.Minute + " " + newNote.TT + " " + newNote.Duration + " Min";
				}
				
				
				if(newNote.Difficulty.Contains("Guided"))
				{
					newNote.DifficultyAndMalasBeads.text = newNote.Difficulty + " Minutes";
				}
				else
				{
					newNote.DifficultyAndMalasBeads.text = newNote.Difficulty;
				}
				

				// Copies the icon matching the note's difficulty and visibility into the row.
				GameObject newNoteIcon = GetIcon(checkThisNote.Difficulty, checkThisNote.Visibility);
				GameObject iconCopy = Instantiate(newNoteIcon) as GameObject;
				iconCopy.transform.parent = newNoteField.transform;
				// With its collider off, the copy does not take clicks meant for the row.
				iconCopy.GetComponent<BoxCollider>().enabled = false;
				
				iconCopy.transform.localPosition = newNote.DifficultyIcon.transform.localPosition;
				
				// Custom icons get their own scale, position and white tint; "Seven" icons their
				// own scale; the rest match the row's DifficultyIcon.
				if(iconCopy.name.Contains("Custom"))
				{
					iconCopy.transform.localScale = new Vector3(45.653f, 76.089f, -6f);
					iconCopy.transform.localPosition = new Vector3(-115.545f, -18.703f, -0.25f);
					iconCopy.GetComponent<UIFilledSprite>().color = Color.white;
				}
				else if(iconCopy.name.Contains("Seven"))
				{
					iconCopy.transform.localScale = new Vector3(40.01f, 74, -6f);
				}
				else
				{
					iconCopy.transform.localScale = newNote.DifficultyIcon.transform.localScale;
				}
			}
			
			// Snaps the scroll panel back to its start after rows are added, and reopens
			// ToggleNote.
			ThisNoteUIGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		
			NoteReady = true;
		}
	}
	
	// toggle note (open/close)
	public void ToggleNote(GameObject thisButton)
	{
		// Opens the popup at the clicked button's position and grows it towards MoveToTarget; the
		// rows are filled in OnComplete.
		if(NoteReady)
		{
			NoteReady = false;
			ReturnToTarget = thisButton;
			
			// instantiate and set parent
			thisNoteView =  Instantiate(NoteViewPopup) as GameObject;
			thisNoteView.transform.parent = this.gameObject.transform;
			thisNoteView.transform.position = thisButton.transform.position;
			thisNoteView.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
			
			NoteViewManager newNoteView = thisNoteView.GetComponent<NoteViewManager>();
			ThisNoteUIGrid = newNoteView.NoteUIGrid;
			NotePlaceholder = newNoteView.Placeholder;
			NoteDate = newNoteView.NoteDate;
			
			// Set before the animations start so OnComplete builds the rows instead of removing
			// the popup.
			ScaleNoteView = true;
			UtilitiesManager.Instance.MoveTo(thisNoteView, null, MoveToTarget.transform, 0.1f);
			UtilitiesManager.Instance.ScaleTo(thisNoteView, true, 0.001f, 1.5f, this.gameObject, 0.5f);
		}
	}
	
	/// <summary>
	/// Sends the popup back to the button it came from while shrinking it; OnComplete then destroys
	/// it because RemoveNoteView is set.
	/// </summary>
	public void CancelNoteView()
	{
		ScaleNoteView = true;
		RemoveNoteView = true;
		UtilitiesManager.Instance.MoveTo(thisNoteView, null, ReturnToTarget.transform, 0.5f);
		UtilitiesManager.Instance.ScaleTo(thisNoteView, false, 0.001f, 1f, this.gameObject, 0.5f);
	}
	
	/// <summary>
	/// Destroys the popup at once, with no animation or flag changes.
	/// </summary>
	public void DeleteNoteView()
	{
		DestroyImmediate(thisNoteView);
	}
	
	/// <summary>
	/// Destroys the popup rows and forgets the source button; the counter is reset to -1 for the
	/// next popup.
	/// </summary>
	private void ClearNoteButtons()
	{
		for(int i = 0; i < NoteFieldButtons.Count; i++)
		{
			DestroyImmediate(NoteFieldButtons[i]);
		}
		
		ReturnToTarget = null;
		NoteFieldButtons.Clear();

		NumOfButtons = NoteFieldButtons.Count - 1;
		ButtonCounter = 0;
	}
	
	/// <summary>
	/// Routes by tag first ("Party" week icons, "ViewParty" popup rows), then by object name for
	/// the screen's fixed buttons.
	/// </summary>
	private void OnButtonPressed(GameObject thisButton)
	{
		switch(thisButton.tag)
		{
			case "Party":
				
				Note thisNote = thisButton.GetComponent<Note>();
				
				// int.Parse throws if PartyID is not a whole number.
				PersistenceManager.Instance.TempPartyID = int.Parse(thisNote.PartyID);
				
				viewThisNote = thisButton.GetComponent<Note>();
				// Expects the row's FieldManager three parents above the icon.
				viewThisManager = thisButton.transform.parent.transform.parent.transform.parent.transform.GetComponent<FieldManager>();
				ToggleNote(thisButton);
				break;
			case "ViewParty":
				PersistenceManager.Instance.TempNote = thisButton.GetComponent<Note>();
				// CancelNoteView reads ReturnToTarget, so it must run before the field is cleared
				// below.
				CancelNoteView();
				ReturningFromState = true;
				ReturnToTarget = null;
				AppStateManager.Instance.PushState(ManageEvent);
				break;
    		default:
				switch(thisButton.name)
				{
					// Both exits stop this screen's coroutines first, so no retry or timeout fires
					// after leaving.
					case "Exit":		Debug.Log("STOP ALL COROUTINES!!");
					StopAllCoroutines();PersistenceManager.Instance.PopOutOfSeeAndDo();break;
					case "Back":		Debug.Log("STOP ALL COROUTINES!!");
					StopAllCoroutines();AppStateManager.Instance.PopState(); break;
					// ReturningFromState is set and a new event template is created before
					// SelectDate is pushed.
					case "NewEvent":ReturningFromState = true;CreateEventTemplate();AppStateManager.Instance.PushState(SelectDate);	break;
					case "RightArrow":		ProcessRightArrow();break;
					case "LeftArrow":		ProcessLeftArrow();break;
					case "CancelNote":		CancelNoteView();break;
				}break;
		}
	}

	private void OnComplete()
	{
		if(ScaleNoteView)
		{
			ScaleNoteView = false;
			
			// A closing popup is destroyed and NoteReady reopens; otherwise the popup has just
			// grown and its rows are built.
			if(RemoveNoteView)
			{
				RemoveNoteView = false;
				DestroyImmediate(thisNoteView);
				NoteFieldButtons.Clear();
				NoteReady = true;
			}
			else
			{
				InitializeNoteView();
			}
		}
	
		// GetParty is set by Initialize and cleared here; nothing else in this class reads it.
		if(GetParty)
		{
			GetParty = false;
		}
	}
	
	/// <summary>
	/// Screen activation simply runs Initialize.
	/// </summary>
	public void Activate()
	{
		Initialize();
	}
	
	/// <summary>
	/// Stops pending fetches, retries, timeouts and the waiting label.
	/// </summary>
	public void Deactivate()
	{		
		Debug.Log("STOP ALL COROUTINES!!");
		StopAllCoroutines();
	}
	
	public void CompletedTransition()
	{	

		
	}
	
	/// <summary>
	/// Removes any open note popup immediately.
	/// </summary>
	public void SeeAndDoPush()
	{
		DeleteNoteView();
	}

	/// <summary>
	/// Empties both the grid and the popup, then after half a second fetches this week and builds
	/// the week view once.
	/// </summary>
	private void Initialize()
	{
		ClearNotes();
		ClearNoteButtons();
		
		// GetParties(0) aims at the week containing now.
		StartCoroutine("DelayGet", 0.5f);
		
		GetParty = true;
		
		// PartyReady writes to WeekLabel and the day objects that InitializeWeekView assigns.
		StartCoroutine("DelayInit", 0.5f);
	}
	
	/// <summary>
	/// Delayed request for the current week.
	/// </summary>
	private IEnumerator DelayGet(float time)
	{
		yield return new WaitForSeconds(time);
		GetParties(0);
	}
	
	private IEnumerator DelayInit(float time)
	{
		yield return new WaitForSeconds(time);
		// Created keeps later activations from building a second overlay; they reuse the first
		// one.
		if(!Created)
		{
			Created = true;
			InitializeWeekView();
			AppStateManager.Instance.SeeAndDoBack.SetActive(true);
		}
	}

}
