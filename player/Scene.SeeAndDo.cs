// The scene: See & Do's featured parties (SDMain), finding a party (level, day of the week, time of day, the list)
// and joining it, with the prefabs these states instantiate: the party icons (PersistenceManager.Icons), the featured
// item, the week view, the list rows, the note view with its mantra rows, and the verify overlay.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	public static SDMain SeeAndDo;
	public static FindEventsState FindEvents;
	public static SelectADayState SelectADay;
	public static SelectATimeState SelectATime;
	public static FindAnEventState FindAnEvent;
	public static JoinEventState JoinEvent;
	static List<GameObject> icons;
	static GameObject dayHilight;

	static partial void BuildSeeAndDo ()
	{
		SeeAndDo = State<SDMain> ("SDMain", "FindEvent", "MyEvents");
		FindEvents = State<FindEventsState> ("FindEventsState", "Beginner", "Intermediate", "Advanced", "Custom");
		SelectADay = State<SelectADayState> ("SelectADayState", "LeftArrow", "RightArrow", "Next");
		SelectATime = State<SelectATimeState> ("SelectATimeState");
		FindAnEvent = State<FindAnEventState> ("FindAnEventState");
		JoinEvent = State<JoinEventState> ("JoinEventState", "RSVP");
		MyEventsStates ();
		Manager<AppStateManager> ().SeeAndDo = SeeAndDo.gameObject;

		//The party icons, named after level and visibility; in My Events' week they are the party buttons
		icons = new List<GameObject> ();
		foreach (string difficulty in new[] { "Beginner", "Intermediate", "Advanced", "Custom" })
			foreach (string visibility in new[] { "Public", "Private" })
			{
				GameObject icon = Button (Prefab (difficulty + visibility), MyEvents.gameObject);
				icon.tag = "Party";
				Add<Note> (icon);
				if (difficulty == "Custom") Add<UIFilledSprite> (icon);
				else Add<UISprite> (icon);
				icons.Add (icon);
			}
		Manager<PersistenceManager> ().Icons = icons;
		dayHilight = Add<UISlicedSprite> (Prefab ("DayHilight")).gameObject;

		//The featured carousel: the items in a draggable grid, the sensors that find the centred one by a ray
		GameObject sd = SeeAndDo.gameObject;
		SeeAndDo.AttendEvent = JoinEvent.gameObject;
		SeeAndDo.FindEvent = FindEvents.gameObject;
		SeeAndDo.MyEvent = MyEvents.gameObject;
		SeeAndDo.Info = Main.Info;
		SeeAndDo.InfoButton = Button (sd, "InfoButton", sd);
		SeeAndDo.CenterFeature = At (Child (sd, "CenterFeature"), 0f, 0f, -100f);
		SeeAndDo.LeftFeature = At (Child (sd, "LeftFeature"), -260f, 0f, -100f);
		SeeAndDo.RightFeature = At (Child (sd, "RightFeature"), 260f, 0f, -100f);
		GameObject panel = At (Child (sd, "Featured"), 0f, 0f, -10f);
		Add<UIDraggablePanel> (panel);
		SeeAndDo.UICenterOnChild = Add<UICenterOnChild> (panel);
		SeeAndDo.UIGrid = SeeAndDo.ThisUIGrid = Child (panel, "UIGrid");
		SeeAndDo.Placeholder = Child (sd, "Placeholder");
		SeeAndDo.Placeholder.transform.localScale = new Vector3 (0.725f, 0.725f, 0.725f);
		SeeAndDo.Short_Blank = Prefab ("Short_Blank");
		SeeAndDo.Long_Blank = Prefab ("Long_Blank");
		GameObject feature = Button (Prefab ("Feature"), sd);
		feature.tag = "Feature";
		feature.GetComponent<BoxCollider> ().size = new Vector3 (250f, 300f, 1f);
		Add<Note> (feature).thisTitle = Label (feature, "Title");
		At (Button (feature, "Event", sd), 0f, 0f, 10f).GetComponent<BoxCollider> ().size = new Vector3 (250f, 300f, 1f);
		SeeAndDo.FeaturedPrefab = feature;
		SeeAndDo.Badge = Child (sd, "Badge");
		SeeAndDo.Invitations = Label (SeeAndDo.Badge, "Invitations");
		Fill (SeeAndDo);

		//The level, with the invitations
		GameObject fe = FindEvents.gameObject;
		FindEvents.SelectADay = SelectADay.gameObject;
		FindEvents.Invitations = Invitations.gameObject;
		FindEvents.InvitationsButton = Button (fe, "Invitations", fe);
		Add<UIButtonColor> (FindEvents.InvitationsButton);
		FindEvents.InvitationText = Label (FindEvents.InvitationsButton, "InvitationText", "Invitations");
		FindEvents.Badge = Child (FindEvents.InvitationsButton, "Badge");
		FindEvents.BadgeText = Label (FindEvents.Badge, "BadgeText");

		//The week, with the parties and participants of each day
		GameObject week = Prefab ("SelectADayWeekView");
		SelectADayWeekView weekView = Add<SelectADayWeekView> (week);
		weekView.WeekLabel = Label (week, "WeekLabel", "Please Wait.");
		weekView.TheseDaysOfTheWeek = new List<GameObject> ();
		weekView.DaysOfTheWeekLabel = new List<UILabel> ();
		WeekDays (week, SelectADay.gameObject, weekView.TheseDaysOfTheWeek, weekView.DaysOfTheWeekLabel);
		SelectADay.WeekViewOverlay = week;
		SelectADay.WeekView_DayHilight_Weekend = SelectADay.WeekView_DayHilight_MidWeek = dayHilight;
		SelectADay.SelectATime = SelectATime.gameObject;
		SelectADay.FindAEvent = FindAnEvent.gameObject;
		Fill (SelectADay);

		//The times of day, each with its count
		GameObject st = SelectATime.gameObject;
		SelectATime.FindAnEvent = FindAnEvent.gameObject;
		string[,] slots = { { "One", "12am - 4am" }, { "Four", "4am - 8am" }, { "Two", "8am - 12pm" }, { "Five", "12pm - 4pm" }, { "Three", "4pm - 8pm" }, { "Six", "8pm - 12am" } };
		for (int i = 0; i < slots.GetLength (0); i++)
		{
			GameObject slot = Button (st, slots[i, 0], st);
			Label (slot, "Time", slots[i, 1]);
			GameObject badge = Child (slot, "Badge");
			typeof (SelectATimeState).GetField ("Badge" + slots[i, 0]).SetValue (SelectATime, badge);
			typeof (SelectATimeState).GetField ("Count" + slots[i, 0] + "Label").SetValue (SelectATime, Label (badge, "Count"));
		}

		//The list of parties, sortable and searchable, and the view of a party's mantras
		GameObject fa = FindAnEvent.gameObject;
		FindAnEvent.JoinEvent = JoinEvent.gameObject;
		PartyList (FindAnEvent, fa);
		Fill (FindAnEvent);

		//The party to join, and the overlay that asks to verify
		GameObject je = JoinEvent.gameObject;
		JoinEvent.MyEvents = MyEvents.gameObject;
		GameObject verify = Prefab ("VerifyOverlay");
		Fill (Add<VerifyOverlayData> (verify));
		Button (verify, "VerifyOk", je);
		Button (verify, "VerifyCancel", je);
		JoinEvent.VerifyOverlayView = verify;
		Fill (JoinEvent);
		ExtendLabel (JoinEvent.Description);
	}

	/// <summary>The component of that type on a root object (the managers).</summary>
	static T Manager<T> () where T : Component
	{
		return Roots.Find (root => root.GetComponent<T> () != null).GetComponent<T> ();
	}

	static GameObject At (GameObject go, float x, float y, float z)
	{
		go.transform.localPosition = new Vector3 (x, y, z);
		return go;
	}

	/// <summary>The seven days of a week view, each with its DateButton (and, with a target, a button with its counts).</summary>
	static void WeekDays (GameObject week, GameObject target, List<GameObject> days, List<UILabel> labels)
	{
		for (int i = 1; i <= 7; i++)
		{
			GameObject go = target != null ? Button (week, "Day" + i, target) : Child (week, "Day" + i);
			DateButton day = Add<DateButton> (go);
			day.DayLabel = Label (go, "DayLabel");
			if (target != null)
			{
				day.NumOfSessions = Label (go, "NumOfSessions");
				day.Sessions = Label (go, "Sessions", "parties");
				day.NumOfPart = Label (go, "NumOfPart");
				day.Participants = Label (go, "Participants", "people");
			}
			days.Add (go);
			labels.Add (day.DayLabel);
		}
	}

	/// <summary>
	/// What FindAnEventState and InvitationsState share (their fields have the same names): the sort buttons, the
	/// search input, the grid, the list rows with their RSVP and ViewParty buttons, the note view and its mantra rows.
	/// </summary>
	static void PartyList (Component list, GameObject target)
	{
		var fields = new Dictionary<string, object> ();
		string[,] sorts = { { "StartTime", "StartTimeSort" }, { "Title", "TitleSort" }, { "Duration", "DurationSort" }, { "NumAttending", "PopSort" } };
		for (int i = 0; i < sorts.GetLength (0); i++) fields[sorts[i, 1]] = Child (Button (target, sorts[i, 0], target), sorts[i, 1]);
		UIInput search = TextInput (target, "Search", "SearchText");
		search.eventReceiver = target;
		search.functionName = "ReceivedInput";
		fields["TextInput"] = search.label;
		GameObject panel = Child (target, "Parties");
		Add<UIDraggablePanel> (panel);
		fields["ThisUIGrid"] = Child (panel, "UIGrid");
		fields["Placeholder"] = Child (target, "Placeholder");
		fields["CustomDark"] = PartyRow ("PartyDark", target);
		fields["CustomLight"] = PartyRow ("PartyLight", target);
		fields["NoteViewPopup"] = NoteView (target, "Cancel");
		fields["NoteDark"] = MantraRow ("MantraDark");
		fields["NoteLight"] = MantraRow ("MantraLight");
		foreach (var field in fields) list.GetType ().GetField (field.Key).SetValue (list, field.Value);
	}

	/// <summary>A party in a list: its Note with the sort labels, its masks, and the RSVP and ViewParty buttons.</summary>
	static GameObject PartyRow (string name, GameObject target)
	{
		GameObject row = Prefab (name);
		Note note = Add<Note> (row);
		note.PartyTitle = Label (row, "PartyTitle");
		note.SortTime = Label (row, "SortTime");
		note.SortDuration = Label (row, "SortDuration");
		note.SortNumOfPeople = Label (row, "SortNumOfPeople");
		Button (row, "RSVP", target);
		Button (row, "ViewParty", target).tag = "ViewParty";
		Add<ManageMasks> (row).Masks = new List<GameObject> { Child (row, "Mask") };
		return row;
	}

	/// <summary>The note view: a popup with a scrolling grid of rows, a date (or title) label, and its cancel button.</summary>
	static GameObject NoteView (GameObject target, string cancel)
	{
		GameObject view = Prefab ("NoteView");
		NoteViewManager manager = Add<NoteViewManager> (view);
		GameObject rows = Child (view, "Rows");
		Add<UIDraggablePanel> (rows);
		manager.NoteUIGrid = Child (rows, "UIGrid");
		manager.Placeholder = Child (view, "Placeholder");
		manager.NoteDate = Label (view, "NoteDate");
		Button (view, cancel, target);
		return view;
	}

	/// <summary>A mantra (or party) in a note view: its Note with the title, time and level labels and the level dots.</summary>
	static GameObject MantraRow (string name)
	{
		GameObject row = Prefab (name);
		Fill (Add<Note> (row));
		return row;
	}
}
