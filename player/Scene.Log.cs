// The practice log: LogState (the main menu's Log), with the week, month, note and note input views it instantiates,
// the hour row (Field), the note rows, the practice icons and the day highlight.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	static readonly string[] DayNames = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

	static partial void BuildLog ()
	{
		LogState log = State<LogState> ("LogState");
		GameObject state = log.gameObject;
		Button (state, "Back", state, "OnBackButton");
		log.ViewLabel = Label (Button (state, "ToggleMonthWeek", state, "OnToggleMonthWeekButton"), "ViewLabel", "View Month Log");
		log.MoveToTarget = Child (state, "NoteViewTarget");
		Button (MainButtons, "Log", Main.gameObject);
		Main.Log = state;

		//The week: a label, the arrows, the seven days and the grid of hour rows
		WeekViewState week = Add<WeekViewState> (Prefab ("WeekView"));
		week.WeekLabel = Label (week.gameObject, "WeekLabel");
		Arrows (week.gameObject, string.Empty, state);
		week.TheseDaysOfTheWeek = new List<GameObject> ();
		week.DaysOfTheWeekLabel = new List<UILabel> ();
		foreach (string day in DayNames)
		{
			DateButton date = Add<DateButton> (Child (week.gameObject, day));
			week.TheseDaysOfTheWeek.Add (date.gameObject);
			week.DaysOfTheWeekLabel.Add (Label (date.gameObject, "Date"));
		}
		week.Placeholder = Child (week.gameObject, "Placeholder");
		week.UIGrid = Child (week.gameObject, "Grid");
		log.WeekViewPopup = week.gameObject;

		//An hour row: for each day its time label (shown when a practice is there) and its spawn location
		FieldManager field = Add<FieldManager> (Prefab ("Field"));
		field.SpawnLocs = new List<GameObject> ();
		field.DaysOfTheWeek = new List<GameObject> ();
		foreach (string day in DayNames)
		{
			field.DaysOfTheWeek.Add (Label (field.gameObject, day + "Time").gameObject);
			field.DaysOfTheWeek[field.DaysOfTheWeek.Count - 1].SetActive (false);
			field.SpawnLocs.Add (Child (field.gameObject, day + "Spawn"));
		}
		log.Field = field.gameObject;

		//The month: a label, the arrows and a grid of 42 days (a date label in each cell, the practices beside it)
		MonthViewState month = Add<MonthViewState> (Prefab ("MonthView"));
		month.MonthLabel = Label (month.gameObject, "MonthLabel");
		Arrows (month.gameObject, "LogMonth", state);
		month.DayNumbers = new List<GameObject> ();
		month.Days = new List<GameObject> ();
		for (int i = 0; i < 42; i++)
		{
			GameObject cell = Child (month.gameObject, "Cell" + (i + 1));
			UILabel date = Label (cell, DayNames[i % 7].Substring (0, 3));
			Add<Day> (date.gameObject).DayOfWeek = DayNames[i % 7];
			month.DayNumbers.Add (cell);
			month.Days.Add (date.gameObject);
		}
		log.MonthViewPopup = month.gameObject;

		//The day highlight, and the count shown where more than three practices share a place
		Add<UISlicedSprite> (log.WeekView_DayHilight_Weekend = Prefab ("Hilight"));
		log.NumOfMantrasText = Button (Prefab ("NumOfMantras"), state, "OnLogNoteTransitionButton");
		Add<UILabel> (log.NumOfMantrasText).font = font;
		Add<Note> (log.NumOfMantrasText);

		//The practice icons, named after their difficulty (and a guided session's title), and the positions
		log.Icons = new List<GameObject> ();
		foreach (string name in new[] { "Beginner", "Intermediate", "Advanced", "Custom", "GuidedSeven", "GuidedTwelve", "SeeAndDo" })
		{
			log.Icons.Add (Button (Prefab (name), state, "OnLogNoteTransitionButton"));
			Add<Note> (log.Icons[log.Icons.Count - 1]);
		}
		log.Positions = new List<GameObject> ();
		foreach (string name in new[] { "Sitting", "Standing", "Laying" }) log.Positions.Add (Prefab (name));

		//The notes of a day: a scrolling list of note rows; a row opens its note input
		NoteViewManager noteView = Add<NoteViewManager> (Prefab ("NoteView"));
		noteView.NoteDate = Label (noteView.gameObject, "NoteDate");
		Button (noteView.gameObject, "NoteViewCancel", state, "OnNoteViewCancelButton");
		noteView.Placeholder = Child (noteView.gameObject, "Placeholder");
		GameObject panel = Child (noteView.gameObject, "Panel");
		Add<UIDraggablePanel> (panel);
		noteView.NoteUIGrid = Child (panel, "Grid");
		log.NoteViewPopup = noteView.gameObject;
		log.NoteDark = NoteRow (state);
		log.NoteLight = NoteRow (state);

		//The note input: the description and OK
		NoteInputManager input = Add<NoteInputManager> (Prefab ("NoteInput"));
		input.Description = TextInput (input.gameObject, "Description", "DescriptionText").label;
		Button (input.gameObject, "LogNoteInputOk", state, "OnLogNoteInputOkButton");
		log.NoteInputViewPopup = input.gameObject;

		Fill (log);
	}

	static void Arrows (GameObject view, string prefix, GameObject state)
	{
		foreach (string arrow in new[] { "LeftArrow", "RightArrow" }) Button (view, prefix + arrow, state, "On" + prefix + arrow + "Button");
	}

	static GameObject NoteRow (GameObject state)
	{
		Note row = Add<Note> (Button (Prefab ("EditNote"), state, "OnNoteViewLogEditNoteButton"));
		row.thisTitle = Label (row.gameObject, "Title");
		row.thisTime = Label (row.gameObject, "Time");
		row.DifficultyAndMalasBeads = Label (row.gameObject, "Practice");
		Fill (row);
		return row.gameObject;
	}
}
