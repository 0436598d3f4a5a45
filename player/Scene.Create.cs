// The scene: creating a party and inviting people (date, time, title and description, session, public or private,
// invitees), with the week view, time wheels, list rows and overlays that these states instantiate.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	public static SelectDateState SelectDate;
	public static InviteIndividualsState Invite, ManageInvite;

	static partial void BuildCreate ()
	{
		SelectDate = State<SelectDateState> ("SelectDateState", "LeftArrow", "RightArrow", "Next");
		SelectTimeState time = State<SelectTimeState> ("SelectTimeState", "Next");
		AddTitleDescriptionState title = State<AddTitleDescriptionState> ("AddTitleDescriptionState");
		SelectSessionState session = State<SelectSessionState> ("SelectSessionState", "Beginner", "Intermediate", "Advanced", "Custom");
		MakePublicPrivateState visibility = State<MakePublicPrivateState> ("MakePublicPrivateState", "Public", "Private", "Next");
		InviteOrganizationState organization = State<InviteOrganizationState> ("InviteOrganizationState", "Yes", "No", "Next");
		//The invitees of the party being created, and (a state of its own, whose Next becomes Invite) of a party's Manage
		Invite = InviteState ("InviteIndividualsState");
		// Each InviteState call asks Prefab for its own AddOverlay and VerifyOverlay, and every
		// button in it targets that call's own state.
		ManageInvite = InviteState ("ManageInviteState");

		//Date: a week of day buttons, instantiated once; the hilight of today
		SelectDate.SelectTime = time.gameObject;
		GameObject week = Prefab ("WeekView");
		SelectDateWeekView view = Add<SelectDateWeekView> (week);
		view.WeekLabel = Label (week, "WeekLabel");
		view.TheseDaysOfTheWeek = new List<GameObject> ();
		view.DaysOfTheWeekLabel = new List<UILabel> ();
		// TheseDaysOfTheWeek[i] and DaysOfTheWeekLabel[i] describe the same day button Day0 to
		// Day6, so the two lists must be filled in step.
		for (int i = 0; i < 7; i++)
		{
			GameObject day = Button (week, "Day" + i, SelectDate.gameObject);
			Add<DateButton> (day).DayLabel = Label (day, "Date");
			view.TheseDaysOfTheWeek.Add (day);
			view.DaysOfTheWeekLabel.Add (day.GetComponent<DateButton> ().DayLabel);
		}
		SelectDate.WeekViewOverlay = week;
		SelectDate.WeekView_DayHilight_Weekend = Add<UISlicedSprite> (Prefab ("DayHilight")).gameObject;
		// Fill runs after every field of SelectDate is set.
		Fill (SelectDate);

		//Time: three wheels (draggable panels); the rays read the hour, minute and AM/PM at the panels' centre
		time.AddTitleDescription = title.gameObject;
		time.HourPlaceHolder = TimePlaceHolder ("Hour");
		time.MinPlaceHolder = TimePlaceHolder ("Minute");
		time.TTPlaceHolder = TimePlaceHolder ("TT");
		// The three wheels share y and differ only in x: hours at -190.092, minutes at 0 and AM/PM
		// at 190.27. Each ray sits at its wheel's x.
		time.HourUIGrid = TimeWheel (time, "Hours", -190.092f, out time.HourRay);
		time.MinUIGrid = TimeWheel (time, "Minutes", 0f, out time.MinuteRay);
		time.TTUIGrid = TimeWheel (time, "AMPM", 190.27f, out time.TTRay);
		Fill (time);

		//Title and description
		title.SelectSession = session.gameObject;
		UIInput titleInput = TextInput (title.gameObject, "Title", "TitleText");
		// Only the title input gets an initial label text. The description input keeps whatever
		// TextInput gave it.
		titleInput.label.text = "Title";
		ExtendInput (titleInput);
		UIInput description = TextInput (title.gameObject, "Description", "DescriptionText");
		ExtendInput (description);
		title.iOS_Title = titleInput.gameObject;
		title.iOS_Title_Label = title.Title = titleInput.label;
		title.iOS_Description = description.gameObject;
		title.iOS_Description_Label = title.Description = description.label;
		NextButton (title.gameObject, out title.NextButton, out title.NextLabel, out title.NextSprite);
		Fill (title);

		//Session: the level tabs and a row per mantra or custom session
		session.MakePublicPrivate = visibility.gameObject;
		session.Sprites = new List<UISlicedSprite> ();
		foreach (string level in new[] { "Beginner", "Intermediate", "Advanced", "Custom" })
			session.Sprites.Add (Add<UISlicedSprite> (session.transform.Find (level).gameObject));
		session.CustomDark = SessionRow (session, "SessionDark");
		session.CustomLight = SessionRow (session, "SessionLight");
		session.ThisUIGrid = Child (session.gameObject, "Sessions");
		NextButton (session.gameObject, out session.NextButton, out session.NextLabel, out session.NextSprite);
		Fill (session);

		//Public or private
		visibility.InviteOrganization = organization.gameObject;
		// Both the visibility state and the organization state point their InviteIndividuals at
		// the same Invite state.
		visibility.InviteIndividuals = organization.InviteIndividuals = Invite.gameObject;
		visibility.Public = Add<UISlicedSprite> (visibility.transform.Find ("Public").gameObject);
		visibility.Private = Add<UISlicedSprite> (visibility.transform.Find ("Private").gameObject);

		//The organization (nothing pushes this state)
		organization.YesCheck = Child (organization.transform.Find ("Yes").gameObject, "YesCheck");
		organization.NoCheck = Child (organization.transform.Find ("No").gameObject, "NoCheck");
		Fill (organization);

		//My Events' NewEvent starts here, a party's Invite (Manage) adds invitees
		MyEvents.SelectDate = SelectDate.gameObject;
		ManageEvent.Invite = ManageInvite.gameObject;
	}

	/// <summary>The invitees: a row each (with Delete), the overlay to add one, the overlay to verify the party.</summary>
	static InviteIndividualsState InviteState (string name)
	{
		InviteIndividualsState invite = State<InviteIndividualsState> (name, "Add");
		GameObject state = invite.gameObject;
		invite.Next = Button (state, "Next", state);
		invite.NextLabel = Label (invite.Next, "NextLabel", "Next");
		invite.ThisUIGrid = Child (state, "Invitees");
		invite.CustomDark = InviteeRow (state, "InviteeDark");
		invite.CustomLight = InviteeRow (state, "InviteeLight");
		GameObject add = Prefab ("AddOverlay");
		AddOverlayData person = Add<AddOverlayData> (add);
		// ExtendInput's result is searched for its UIInput so that Name and Email hold the input's
		// label rather than the input itself.
		person.Name = ExtendInput (TextInput (add, "Name", "NameText")).GetComponent<UIInput> ().label;
		person.Email = ExtendInput (TextInput (add, "Email", "EmailText")).GetComponent<UIInput> ().label;
		Button (add, "OkAddOverlay", state);
		Button (add, "CancelAddOverlay", state);
		invite.AddOverlayView_iOS = add;
		GameObject verify = Prefab ("VerifyOverlay");
		Fill (Add<VerifyOverlayData> (verify));
		Button (verify, "VerifyOk", state);
		Button (verify, "Cancel", state);
		invite.VerifyOverlayView = verify;
		invite.MyEvents = MyEvents.gameObject;
		Fill (invite);
		return invite;
	}

	/// <summary>
	/// The prefab name is built from the tag, so "Hour" gives the object HourPlaceHolder tagged
	/// Hour. Its collider is 200 by 110.
	/// </summary>
	static GameObject TimePlaceHolder (string tag)
	{
		GameObject button = Prefab (tag + "PlaceHolder");
		button.tag = tag;
		Add<BoxCollider> (button).size = new Vector3 (200f, 110f, 1f);
		Add<UICenterOnClick> (button);
		Add<PlaceHolderManager> (button).Label = Label (button, "Text");
		return button;
	}

	/// <summary>
	/// For "Hours" at x -190.092 this makes HoursPanel with a UIPanel and UIDraggablePanel,
	/// HoursRay at (-190.092, 0, -50), and returns the grid Hours at (-190.092, 0, 0). The ray is a
	/// child of the state, not of the panel.
	/// </summary>
	static GameObject TimeWheel (SelectTimeState time, string name, float x, out GameObject ray)
	{
		GameObject panel = Child (time.gameObject, name + "Panel");
		Add<UIPanel> (panel);
		Add<UIDraggablePanel> (panel);
		ray = At (Child (time.gameObject, name + "Ray"), x, 0f, -50f);
		return At (Child (panel, name), x, 0f, 0f);
	}

	/// <summary>
	/// Sets three fields of the caller through out parameters. It makes the Next button targeting
	/// the state, its NextLabel and a UISlicedSprite on the button itself.
	/// </summary>
	static void NextButton (GameObject state, out GameObject button, out UILabel label, out UISlicedSprite sprite)
	{
		button = Button (state, "Next", state);
		label = Label (button, "NextLabel", "Next");
		sprite = Add<UISlicedSprite> (button);
	}

	/// <summary>
	/// The row prefab itself is made a button targeting the session state. Its Definition's Check
	/// child gets a UISprite, and its Masks starts as an empty list.
	/// </summary>
	static GameObject SessionRow (SelectSessionState session, string name)
	{
		GameObject row = Button (Prefab (name), session.gameObject);
		Definition def = Add<Definition> (row);
		def.Check = Child (row, "Check", false);
		Add<UISprite> (def.Check);
		Add<ManageMasks> (row).Masks = new List<GameObject> ();
		Add<Data> (row).Text = Label (row, "Text");
		return row;
	}

	/// <summary>
	/// Unlike a session row, an invitee row is not a button. Only its Delete child is, and it
	/// targets the invite state.
	/// </summary>
	static GameObject InviteeRow (GameObject state, string name)
	{
		GameObject row = Prefab (name);
		Add<CustomButtonBehavior> (row).Title = Label (row, "Title");
		Add<ManageMasks> (row).Masks = new List<GameObject> ();
		Button (row, "Delete", state);
		return row;
	}
}
