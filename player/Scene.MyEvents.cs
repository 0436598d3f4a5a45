// The scene: See & Do's invitations, My Events (the week of the user's parties) and the party's details, where
// the host invites more people and a guest leaves; with the prefabs these states instantiate: the week view, the
// hour row (FieldManager) with a spawn location for each day, the note view with its party rows, and the Note
// that AppStateManager.thisNote names.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	public static MyEventsState MyEvents;
	public static InvitationsState Invitations;
	public static ManageEventState ManageEvent;

	/// <summary>The states themselves, made before the See & Do states that point at them.</summary>
	static void MyEventsStates ()
	{
		MyEvents = State<MyEventsState> ("MyEventsState", "LeftArrow", "RightArrow", "NewEvent");
		Invitations = State<InvitationsState> ("InvitationsState");
		ManageEvent = State<ManageEventState> ("ManageEventState");
	}

	static partial void BuildMyEvents ()
	{
		Manager<AppStateManager> ().thisNote = Add<Note> (Prefab ("Note")).gameObject;

		//My Events: the week view, an hour row for each hour with parties, and a spawn location for each day in it
		GameObject me = MyEvents.gameObject;
		MyEvents.ManageEvent = ManageEvent.gameObject;
		GameObject week = Prefab ("MyEventsWeekView");
		MyEventsWeekView weekView = Add<MyEventsWeekView> (week);
		weekView.WeekLabel = Label (week, "WeekLabel", "Please Wait.");
		weekView.UIGrid = Child (week, "UIGrid");
		weekView.Placeholder = Child (week, "Placeholder");
		weekView.TheseDaysOfTheWeek = new List<GameObject> ();
		weekView.DaysOfTheWeekLabel = new List<UILabel> ();
		WeekDays (week, null, weekView.TheseDaysOfTheWeek, weekView.DaysOfTheWeekLabel);
		MyEvents.WeekViewOverlay = week;
		MyEvents.WeekView_DayHilight_Weekend = MyEvents.WeekView_DayHilight_MidWeek = dayHilight;
		GameObject field = Prefab ("Field");
		FieldManager hours = Add<FieldManager> (field);
		hours.DaysOfTheWeek = new List<GameObject> ();
		hours.SpawnLocs = new List<GameObject> ();
		foreach (string day in DayNames)
		{
			GameObject dayOfWeek = Label (field, day).gameObject;
			hours.DaysOfTheWeek.Add (dayOfWeek);
			hours.SpawnLocs.Add (Child (dayOfWeek, day + "Spawn"));
		}
		MyEvents.Field = field;
		GameObject many = Button (Prefab ("NumOfMantras"), me);
		many.tag = "Party";
		Add<UILabel> (many).font = font;
		Add<Note> (many);
		MyEvents.NumOfMantrasText = many;
		MyEvents.Icons = icons;
		MyEvents.MoveToTarget = Child (me, "MoveToTarget");
		MyEvents.NoteViewPopup = NoteView (me, "CancelNote");
		MyEvents.NoteDark = Button (MantraRow ("Party"), me);
		MyEvents.NoteLight = Button (MantraRow ("Party"), me);
		MyEvents.NoteDark.tag = MyEvents.NoteLight.tag = "ViewParty";
		Fill (MyEvents);

		//The invitations: a list like Find Event's
		Invitations.JoinEvent = JoinEvent.gameObject;
		PartyList (Invitations, Invitations.gameObject);
		Fill (Invitations);

		//A party's details: the host's Invite or a guest's Leave (shown as the party calls for), and the map of arrivals
		GameObject manage = ManageEvent.gameObject;
		ManageEvent.InviteButton = Button (Child (manage, "Invite", false), manage);
		ManageEvent.LeaveButton = Button (Child (manage, "Leave", false), manage);
		Fill (ManageEvent);
		ExtendLabel (ManageEvent.Description);
	}
}
