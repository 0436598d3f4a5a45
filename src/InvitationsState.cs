/*
 * Lists upcoming parties as a scrollable grid of alternating dark and light rows that can be
 * sorted by column or filtered by typed text, and opens a popup showing a chosen party's agenda of
 * mantras with running start times. Activate calls Initialize, which asks APIManager for parties
 * in a window ending seven days ahead and passes this gameObject along; PartyReady then stores the
 * list and sorts it by start time, which builds the rows. Every sort or filter destroys the
 * current rows and rebuilds them from FilteredParties. Opening or closing the popup sets
 * ScaleNoteView before calling ScaleTo, and OnComplete then either fills the agenda or destroys
 * the popup, depending on RemoveNoteView. NumOfButtons, ButtonCounter and CustomButton are shared
 * by the party rows and the agenda rows.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class InvitationsState : MonoBehaviour, IPartyControl, IStateControl
{
	public GameObject JoinEvent;
	public GameObject CustomDark;
	public GameObject CustomLight;
	public GameObject ThisUIGrid;
	public GameObject Placeholder;
	public GameObject Field;
	public GameObject StartTimeSort;
	public GameObject TitleSort;
	public GameObject PopSort;
	public GameObject DurationSort;
	public List<UISlicedSprite> Sprites;
	public List<GameObject> HourButtons;
	public List<GameObject> DurationButtons;
	public List<GameObject> TitleButtons;
	public List<GameObject> PopulationButtons;
	public UILabel TextInput;
	/// <summary>
	/// Holds one less than the count of the list being built and sets the Y offset of the next row
	/// it adds.
	/// </summary>
	private int NumOfButtons;
	private int ButtonCounter;
	/// <summary>
	/// The row prefab used last; each new row takes the other colour, which gives the stripes.
	/// </summary>
	private GameObject CustomButton;
	private GameObject SelectedButton;
	private Rsvp selectedRSVP;
	private bool ToggleStartTime;
	private bool ToggleTitle;
	private bool ToggleDuration;
	private bool TogglePopulation;
	private float UpdateTimer;
	/// <summary>
	/// Minutes of agenda placed so far, added up mantra by mantra so each agenda row shows its own
	/// start time.
	/// </summary>
	private float Duration = 0f;
	public GameObject NoteViewPopup;
	public GameObject NotePlaceholder;
	public GameObject NoteDark;
	public GameObject NoteLight;
	public GameObject ThisNoteUIGrid;
	public UILabel NoteDate;
	public UILabel NoteDescription;
	public List<GameObject> NoteFieldButtons;
	public bool NoteReady = true;
	public Note viewThisNote;
	private GameObject thisNoteView;
	private GameObject currentPreviousMonth;
	private GameObject currentNextMonth;
	private GameObject currentMonth;
	private GameObject newNote;
	private bool ScaleNoteView;
	private bool RemoveNoteView;
	public Vector3 notePosition;
	private Dictionary<string, object> currentMantra = new Dictionary<string, object>();
	/// <summary>
	/// Parties holds everything received; FilteredParties is what the rows show, and both sorting
	/// and the text filter act on it.
	/// </summary>
	private List<Party> Parties = new List<Party>();
	private List<Party> FilteredParties = new List<Party>();
	private InvitationList currentInvitationManager;
	private InvitationList previousInvitationManager;
	private InvitationList nextInvitationManager;
	
	/// <summary>
	/// Destroys every row in all four lists and then empties them, so the next BuildButtons starts
	/// from an empty grid.
	/// </summary>
	void RemoveButtons()
	{
		for (int i = 0; i < HourButtons.Count; i++)
		{
			Destroy(HourButtons[i]);
		}
		
		for (int i = 0; i < DurationButtons.Count; i++)
		{
			Destroy(DurationButtons[i]);
		}
		
		for (int i = 0; i < TitleButtons.Count; i++)
		{
			Destroy(TitleButtons[i]);
		}
		
		for (int i = 0; i < PopulationButtons.Count; i++)
		{
			Destroy(PopulationButtons[i]);
		}
		
		HourButtons.Clear();
		DurationButtons.Clear();
		TitleButtons.Clear();
		PopulationButtons.Clear();
	}
	
	/// <summary>
	/// Each call flips the direction: when ToggleStartTime is false it sorts ascending and turns
	/// the arrow 180 degrees, and the next call sorts descending and turns it back. PartyReady also
	/// calls this, so the direction alternates with each new list that arrives.
	/// </summary>
	private void ToggleStartTimeSort()
	{	
		TurnOffSortArrows();
		
		RemoveButtons();

		StartTimeSort.SetActive(true);

		if (ToggleStartTime)
		{
			StartTimeSort.transform.Rotate(0.0f,0.0f,-180.0f);
			ToggleStartTime = !ToggleStartTime;
			FilteredParties.Sort(
				(a, b) => a.StartTime.CompareTo(b.StartTime) * -1 //decending
			);

		}
		else
		{
			StartTimeSort.transform.Rotate(0.0f,0.0f,180.0f);
			ToggleStartTime = !ToggleStartTime;
			FilteredParties.Sort(
				(a, b) => a.StartTime.CompareTo(b.StartTime) //ascending
			);

		}

		BuildButtons();
	}

	/// <summary>
	/// Works like the start time sort but compares Name; a row with a null Name as the left operand
	/// would throw.
	/// </summary>
	private void ToggleTitleSort()
	{
		RemoveButtons();
		TurnOffSortArrows();
		
		TitleSort.SetActive(true);
		if (ToggleTitle)
		{
			TitleSort.transform.Rotate(0.0f,0.0f,-180.0f);
			ToggleTitle = !ToggleTitle;
			FilteredParties.Sort(
				(a, b) => a.Name.CompareTo(b.Name) * -1 //decending
			);
		}
		else
		{
			TitleSort.transform.Rotate(0.0f,0.0f,180.0f);
			ToggleTitle = !ToggleTitle;
			FilteredParties.Sort(
				(a, b) => a.Name.CompareTo(b.Name) //ascending
			);
		}

		BuildButtons();
	}

	private void ToggleDurationSort()
	{
		RemoveButtons();
		TurnOffSortArrows();
		
		DurationSort.SetActive(true);
		if (ToggleDuration)
		{
			DurationSort.transform.Rotate(0.0f,0.0f,-180.0f);
			ToggleDuration = !ToggleDuration;
			FilteredParties.Sort(
				(a, b) => a.Duration.CompareTo(b.Duration) * -1 //decending
			);
		}
		else
		{
			DurationSort.transform.Rotate(0.0f,0.0f,180.0f);
			ToggleDuration = !ToggleDuration;
			FilteredParties.Sort(
				(a, b) => a.Duration.CompareTo(b.Duration) //ascending
			);
		}

		BuildButtons();
	}

	private void TogglePopulationSort()
	{
		RemoveButtons();
		TurnOffSortArrows();
		
		PopSort.SetActive(true);
		if (TogglePopulation)
		{
			PopSort.transform.Rotate(0.0f,0.0f,-180.0f);
			TogglePopulation = !TogglePopulation;
			FilteredParties.Sort(
				(a, b) => a.NumberParticipants.CompareTo(b.NumberParticipants) * -1 //decending
			);
		}
		else
		{
			PopSort.transform.Rotate(0.0f,0.0f,180.0f);
			TogglePopulation = !TogglePopulation;
			FilteredParties.Sort(
				(a, b) => a.NumberParticipants.CompareTo(b.NumberParticipants) //ascending
			);
		}

		BuildButtons();
	}
	
	/// <summary>
	/// HourButtons is cleared here without destroying anything, so callers run RemoveButtons first.
	/// NumOfButtons starts at -1, so rows land at Placeholder Y plus 166, plus 83, plus 0 and so
	/// on, 83 units apart. Because CustomButton starts at CustomDark, the first row is CustomLight.
	/// </summary>
	private void BuildButtons()
	{
		CustomButton = CustomDark;
		HourButtons.Clear();
		NumOfButtons = HourButtons.Count - 1;
		ButtonCounter = 0;
		int hour = 1;
		string tt = "am";

		for (int i = 0; i < FilteredParties.Count; i++)
		{
			Party p = FilteredParties[i];
			DateTime pTime = p.StartTime;
			// The "tt" format gives the AM/PM designator of the current culture, lowercased to
			// match the labels.
			tt = pTime.ToString("tt").ToLower();
			hour = PersistenceManager.Instance.ConvertHourToTwelve(pTime.Hour);

			if (CustomButton == CustomDark)
			{
				CustomButton = CustomLight;
			}
			else
			{
				CustomButton = CustomDark;
			}

			GameObject thisCopy = Instantiate(CustomButton) as GameObject;
			thisCopy.transform.parent = ThisUIGrid.transform;
			thisCopy.transform.localScale = Placeholder.transform.localScale;
			thisCopy.transform.localPosition = Vector3.zero;

			float positionY = Placeholder.transform.position.y - (83 * (NumOfButtons - 1));
			thisCopy.transform.localPosition = new Vector3(0, positionY, 0);
			HourButtons.Add(thisCopy);
			// Masks are turned off on every row and later turned back on only for the last row.
			thisCopy.GetComponent<ManageMasks>().DeactivateMasks();
			NumOfButtons = HourButtons.Count - 1;
			ButtonCounter++;

			Note thisNote = thisCopy.GetComponent<Note>();
			thisNote.ID = p.Id.ToString();
			thisNote.Day = pTime.Day;
			thisNote.DayOfWeek = pTime.DayOfWeek.ToString();
			thisNote.Month = pTime.Month;
			thisNote.Year = pTime.Year;
			thisNote.SortNumOfPeople.text = p.NumberParticipants.ToString();
			thisNote.numAttending = p.NumberParticipants;
			string difficulty = APIManager.Instance.GetDifficulty(p.Difficulty);
			thisNote.Difficulty = difficulty;
			thisNote.Title = p.Name;
			thisNote.Hour = pTime.Hour;
			thisNote.Minute = pTime.Minute;
			thisNote.Second = pTime.Second;
			thisNote.Description = p.Description;

			thisNote.TT = tt;
			string visibility = string.Empty;

			if(p.Public)
			{
				visibility = "Public";
			}
			else
			{
				visibility = "Private";
			}
			thisNote.Visibility = visibility;

			// Party.Duration is in seconds; integer division drops the remainder, so 150 becomes 2
			// minutes.
			int durInMin = p.Duration/60;
			thisNote.Duration = durInMin;

			thisNote.PartyID = p.Id.ToString();

			thisNote.Agenda = p.Agenda;

			// Pads single-digit minutes, so 5 becomes "05" and the label reads like month + " 3,
			// 2:05pm".
			string minuteString = "01";
			if(pTime.Minute < 10)
			{
				minuteString = "0" + pTime.Minute;
			}
			else
			{
				minuteString = pTime.Minute.ToString();
			}

			string month = PersistenceManager.Instance.GetMonth(pTime.Month);
			thisNote.SortTime.text = (month + " " + pTime.Day + ", " + hour + ":" + minuteString + tt);
			thisNote.SortDuration.text = durInMin.ToString();
			thisNote.SortNumOfPeople.text = p.NumberParticipants.ToString();
			thisNote.PartyTitle.text = p.Name;
		}
		
		// Only the bottom row gets its masks back; this check skips that step when no party
		// matched.
		if(HourButtons.Count > 0)
		{
			HourButtons[HourButtons.Count-1].GetComponent<ManageMasks>().ActivateMasks();
		}
	}
	
	/// <summary>
	/// Duration restarts at zero, so the first mantra shows the party's own start time. Agenda is
	/// JSON holding either a single mantra with an "id" and no "session_mantras", or a
	/// "session_mantras" object whose values are mantras, added in the order the dictionary
	/// enumerates them.
	/// </summary>
	void InitializeNoteView()
	{
		Duration = 0.0f;
		ClearNoteButtons();
		NumOfButtons = NoteFieldButtons.Count - 1;
		ButtonCounter = 0;

		JsonReader reader = new JsonReader(viewThisNote.Agenda);
		Dictionary<string, object> sessionMantras = reader.Deserialize<Dictionary<string, object>>();
		
		//notification is here, single mantra
		if(sessionMantras.ContainsKey("id") && sessionMantras.ContainsKey("session_mantras") == false)
		{
			CreateMantraField(sessionMantras);
		}

		if(sessionMantras.ContainsKey("session_mantras"))
		{
			Dictionary<string, object> mantras = (Dictionary<string, object>)sessionMantras["session_mantras"];

			foreach(KeyValuePair<string, object> entry in mantras)
			{
				currentMantra = (Dictionary<string, object>)entry.Value;
				CreateMantraField(currentMantra);
			}
		}

		//position note grid to top
		ThisNoteUIGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		NoteReady = true;
	}

	/// <summary>
	/// CustomButton carries over from the party rows: any value other than NoteDark gives NoteDark
	/// first. The direct string and int casts throw if the JSON holds another type. clip_length
	/// goes through an invariant string, so both integer and decimal JSON numbers parse.
	/// </summary>
	void CreateMantraField(Dictionary<string, object> Mantra)
	{
		if(CustomButton == NoteDark)
		{
			CustomButton = NoteLight;
		}
		else
		{
			CustomButton = NoteDark;
		}
		
		GameObject thisCopy = Instantiate(CustomButton) as GameObject;
		thisCopy.transform.parent = ThisNoteUIGrid.transform;
		thisCopy.transform.localScale = NotePlaceholder.transform.localScale;
		thisCopy.transform.localPosition = Vector3.zero;
		
		//spread them out so they can be seen
		float positionY = NotePlaceholder.transform.position.y - (120 * (NumOfButtons - 1));
		thisCopy.transform.localPosition = new Vector3(0, positionY, -60f);
		NoteFieldButtons.Add(thisCopy);
		NumOfButtons = NoteFieldButtons.Count - 1;
		ButtonCounter++;
		
		//get the basic note button
		NoteButton thisNote = thisCopy.GetComponent<NoteButton>();
		thisNote.ID = (string)Mantra["id"];
		thisNote.Difficulty = (string)Mantra["difficulty"];
		thisNote.Title = (string)Mantra["title"];
		thisNote.Beads = (int)Mantra["beads"];
		thisNote.Malas = (int)Mantra["malas"];

		string lengthString = Convert.ToString(Mantra["clip_length"], CultureInfo.InvariantCulture);
		thisNote.ClipLength = float.Parse(lengthString, CultureInfo.InvariantCulture);
		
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
		thisNote.DifficultyAndMalasBeads.text = thisNote.Difficulty + " " + "\n" + thisNote.Malas + " Malas " + thisNote.Beads + " Beads";
		
		int hour = PersistenceManager.Instance.ConvertHourToTwelve(viewThisNote.Hour);
		string minute = "00";
		string tod = "am";
		
		// Decides am or pm on the 24-hour clock after the minute overflow: Hour 11, Minute 50 and
		// Duration 20 give (11 + 70 / 60) % 24 = 12, which is pm. The cast drops fractional
		// minutes from Duration.
		if((viewThisNote.Hour + ((int)Duration + viewThisNote.Minute) / 60) % 24 >= 12)
		{
			tod = "pm";
		}
		float minutesPlusDuration = (int)Duration + viewThisNote.Minute;
		
		// Carries whole hours into the 12-hour value: hour 11 with 70 minutes becomes 12 and 10,
		// shown as "12:10pm". The 12 is taken off once, only when the hour goes past 12.
		if(minutesPlusDuration > 59)
		{
			float extraHour = (int)(minutesPlusDuration / 60);
			minutesPlusDuration = minutesPlusDuration % 60;
			hour += (int)extraHour;
			
			if(hour > 12)
			{
				hour = hour - 12;
			}
		}
		
		if(minutesPlusDuration < 10)
		{
			minute = "0" + minutesPlusDuration.ToString();
		}
		else
		{
			minute = minutesPlusDuration.ToString();
		}
		
		// Length in seconds is clip_length times beads times malas; 2.5 × 108 × 1 gives 270 s,
		// which adds 4.5 to Duration and shows "4 (Min)", because the label truncates.
		thisNote.Duration = (thisNote.ClipLength * (thisNote.Beads * thisNote.Malas));
		Duration += (thisNote.Duration / 60.0f);
		
		thisNote.thisTime.text = hour + ":" + minute + tod + " " + (int)(thisNote.Duration / 60.0f) + " (Min)";
		
		// Every agenda row gets the same icon, picked from the party's difficulty and visibility.
		// Its collider is turned off so it takes no taps, and its scale depends on the name of the
		// icon returned.
		GameObject icon = PersistenceManager.Instance.GetIcon(viewThisNote.Difficulty, viewThisNote.Visibility);
		GameObject iconCopy = Instantiate(icon) as GameObject;
		iconCopy.transform.parent = thisCopy.transform;
		iconCopy.GetComponent<BoxCollider>().enabled = false;
		
		if(iconCopy.name.Contains("Beginner"))
		{
			iconCopy.transform.localScale = new Vector3(60, 68f, -6f);
		}
		else if(iconCopy.name.Contains("Intermediate"))
		{
			iconCopy.transform.localScale = new Vector3(62, 66, -6f);
		}
		else if(iconCopy.name.Contains("Advanced"))
		{
			iconCopy.transform.localScale = new Vector3(62, 66, -6f);
		}
		else if(iconCopy.name.Contains("Custom"))
		{
			iconCopy.transform.localScale = new Vector3(38, 64.28865f, -6f);
		}
		else
		{
			iconCopy.transform.localScale = thisNote.DifficultyIcon.transform.localScale;
		}
		iconCopy.transform.localPosition = thisNote.DifficultyIcon.transform.localPosition;
	}

	/// <summary>
	/// Points ThisNoteUIGrid, NotePlaceholder and NoteDate at the new popup, so CreateMantraField
	/// places the agenda rows inside it. ScaleNoteView without RemoveNoteView makes OnComplete fill
	/// the agenda.
	/// </summary>
	public void ToggleNote()
	{
		thisNoteView = Instantiate(NoteViewPopup) as GameObject;
		thisNoteView.transform.parent = gameObject.transform;
		thisNoteView.transform.localPosition = new Vector3(0, -70.206f, -15f);
		thisNoteView.transform.localScale = new Vector3(0.0767f, 0.0767f, 0.0767f);
		NoteViewManager thisNoteViewManager = thisNoteView.GetComponent<NoteViewManager>();
		ThisNoteUIGrid =  thisNoteViewManager.NoteUIGrid;
		NotePlaceholder =  thisNoteViewManager.Placeholder;
		NoteDate =  thisNoteViewManager.NoteDate;
		NoteDate.text = viewThisNote.Title;
		
		ScaleNoteView = true;
		UtilitiesManager.Instance.ScaleTo(thisNoteView, true, 0.0767f, 1.0f, gameObject, 0.6f);
	}
	
	/// <summary>
	/// Setting both flags makes OnComplete destroy the popup instead of filling it.
	/// </summary>
	public void CancelNoteView()
	{
		ScaleNoteView = true;
		RemoveNoteView = true;
		UtilitiesManager.Instance.ScaleTo(thisNoteView, false, 0.001f, 1.0f, gameObject, 0.6f);
	}
	
	void ClearNoteButtons()
	{
		for (int i = 0; i < NoteFieldButtons.Count; i++)
		{
			Destroy(NoteFieldButtons[i]);
		}
		
		NoteFieldButtons.Clear();
		NumOfButtons = NoteFieldButtons.Count - 1;
		ButtonCounter = 0;
	}
	
	/// <summary>
	/// Does nothing unless a scale was started by ToggleNote or CancelNoteView. It clears the flag
	/// so a second call does nothing.
	/// </summary>
	void OnComplete()
	{
		if (ScaleNoteView)
		{
			ScaleNoteView = false;
			
			if (RemoveNoteView)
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
	/// The tag and the name are checked in two separate switches, so one button can match in both.
	/// </summary>
	void OnButtonPressed(GameObject thisButton)
	{
		switch(thisButton.tag)
		{
		case "ViewParty":
			viewThisNote = thisButton.transform.parent.gameObject.GetComponent<Note>();

			ToggleNote();
			break;
		}

		switch(thisButton.name)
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
			// The chosen Note goes on PersistenceManager before JoinEvent is pushed, so that state
			// can read which party was picked.
			PersistenceManager.Instance.TempNote = thisButton.transform.parent.gameObject.GetComponent<Note>();
			AppStateManager.Instance.PushState(JoinEvent);
			break;
		}
	}

	private void ReceivedInput()
	{
		// Drops the last character of the input before matching, case-insensitively, so "yogaX"
		// searches for "YOGA"; empty text makes Substring throw. FindAll keeps the order of
		// Parties, and the current sort arrow is not applied again.
		FilteredParties = Parties.FindAll(p => (p.Name.ToUpper()).Contains( (TextInput.text.ToUpper()).Substring(0, TextInput.text.Length-1)));
		RemoveButtons();
		BuildButtons();
	}
	
	private void TurnOffSortArrows()
	{
		TitleSort.SetActive(false);
		DurationSort.SetActive(false);
		PopSort.SetActive(false);
		StartTimeSort.SetActive(false);
	}

	public void PartyReady(List<Party> newParties)
	{
		// An empty result is ignored and the existing rows stay.
		if (newParties.Count > 0)
		{
			Parties = newParties;
			// Both fields point at the same list until a filter runs, so sorting also reorders
			// Parties.
			FilteredParties = newParties;
			ToggleStartTimeSort();
		}
	}

	public void ErrorRetrievingParty()
	{
	
	}
	
	/// <summary>
	/// Each activation sends a new request and refreshes the list.
	/// </summary>
	public void Activate ()
	{
		Initialize();
	}
	
	public void Deactivate ()
	{
	
	}
	
	public void CompletedTransition ()
	{
	
	}
	
	public void SeeAndDoPush ()
	{
	
	}

	private void Initialize()
	{
		TurnOffSortArrows();
		CustomButton = CustomDark;
		DateTime now = DateTime.Now;
		DateTime toDate = now.AddDays (7);
		// The window runs from now to 23:59:59 on the day seven days ahead.
		DateTime toDateEnd = new DateTime (toDate.Year, toDate.Month, toDate.Day, 23, 59, 59);
		APIManager.Instance.GetParties(false, false, true, gameObject, now, toDateEnd, 0, true);

	}
}
