/*
 * Drives the app's screens through TestServer to test invitations, the My Events week view, a
 * party's details and leaving a party. Each test first seeds the server through the PartyTest
 * helpers (Party, Join, Api), then logs in and clicks through the UI. Shown waits until My Events
 * is on top and has redrawn its week. MyWeek reaches My Events from See & Do, and Arrows then
 * steps one week at a time until the week label matches the wanted day. Details goes from a party
 * icon through the note view to the ManageEvent screen.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 6: invitations, My Events, a party's details, and leaving a party.
public class MyEventsTests : PartyTest
{
	/// <summary>Does that and runs the frames until My Events shows its week anew (SetDays stamps currentDate).</summary>
	static void Shown (Action action)
	{
		// The date is taken before the action, so the wait below only ends on a redraw that the
		// action itself caused.
		DateTime before = Scene.MyEvents.currentDate;
		action ();
		// Both conditions are needed: a My Events screen still showing its old date would pass the
		// first test alone.
		TestServer.Run (() => OnTop (Scene.MyEvents) && Scene.MyEvents.currentDate != before);
	}

	/// <summary>See & Do, My Events, and the arrows to the week of that day.</summary>
	static void MyWeek (DateTime day)
	{
		Open ("SeeAndDo", Scene.SeeAndDo);
		Shown (() => TestServer.Click ("MyEvents"));
		Arrows (day);
	}

	static void Arrows (DateTime day)
	{
		// The direction comes from comparing the day with now, not with the week shown. For
		// example, Tomorrow.AddDays (7) is later than now, so RightArrow is clicked until the
		// label reads that week.
		while (Scene.MyEvents.WeekLabel.text != WeekOf (day))
			Shown (() => TestServer.Click (day > DateTime.Now ? "RightArrow" : "LeftArrow"));
	}

	/// <summary>A party of the week shown: its icon opens the note view, whose row opens the details.</summary>
	static void Details (string party)
	{
		// The click only counts as done once the note view has built at least one row.
		TestServer.Click (party, () => Scene.MyEvents.NoteFieldButtons.Count > 0);
		// The last row of the note view is the one that opens the party's details.
		Display.Click (Scene.MyEvents.NoteFieldButtons.Last ());
		// The wait ends only once ManageEvent is on top and the note view is gone.
		TestServer.Run (() => OnTop (Scene.ManageEvent) && Scene.MyEvents.thisNoteView == null);
	}

	[Fact]
	public void InvitationsListTheComingWeeksSortAndSearchAndRsvpJoinsOneAndTheCountGoesDown ()
	{
		// Three invitations go to alice. Only TooFar, nine days past tomorrow, falls outside the
		// coming week, so the badge and the count below expect 2.
		Api ("bob", "rsvpCreate", "party", Party ("bob", "Invite1", Tomorrow.AddHours (15), 1, 10, Om, false), "email", "alice@example.com");
		Api ("carol", "rsvpCreate", "party", Party ("carol", "Invite2", Tomorrow.AddDays (1).AddHours (16), 2, 20), "email", "alice@example.com");
		Api ("carol", "rsvpCreate", "party", Party ("carol", "TooFar", Tomorrow.AddDays (9)), "email", "alice@example.com");
		LogIn ("alice");
		Open ("SeeAndDo", Scene.SeeAndDo);
		Open ("FindEvent", Scene.FindEvents);
		TestServer.Run (() => Scene.FindEvents.BadgeText.text == "2");
		Assert.Equal (2, APIManager.Instance.Invitations);
		// By default the list is ordered by time, so Invite1 at tomorrow 15:00 comes before
		// Invite2 a day later.
		TestServer.Click ("Invitations", () => OnTop (Scene.Invitations) && Scene.Invitations.HourButtons.Count == 2);
		Assert.Equal (new[] { "Invite1", "Invite2" }, Titles (Scene.Invitations.HourButtons));
		// After two clicks on Title, the list is in reverse title order.
		TestServer.Click ("Title");
		TestServer.Click ("Title");
		Assert.Equal (new[] { "Invite2", "Invite1" }, Titles (Scene.Invitations.HourButtons));
		// The search text "1" matches only the title Invite1.
		Display.Type (Display.Find ("Search", 1), "1");
		TestServer.Run (() => Scene.Invitations.HourButtons.Count == 1);
		Assert.Equal (new[] { "Invite1" }, Titles (Scene.Invitations.HourButtons));

		// A null result from RsvpVerify means the rsvp went through, and My Events must then be on
		// top.
		Assert.Null (RsvpVerify (Scene.Invitations.HourButtons[0], () => OnTop (Scene.MyEvents)));
		// Accepting one invitation brings the count from 2 down to 1.
		TestServer.Run (() => APIManager.Instance.Invitations == 1);
		Assert.Equal ("1", (string) Api ("alice", "rsvpList", "status", 1)[0]["accepted"]);
	}

	[Fact]
	public void AnInvitationsViewStartsEachMantraAfterAllTheOnesBeforeItInAnyLocale ()
	{
		// The mantras' times follow from beads × malas × clip_length seconds. Mantra A is 120 × 1
		// × 10 = 1200 s, or 20 min. Mantra B is 72 × 10 × 2.5 = 1800 s, or 30 min, with its clip
		// length given as a string.
		string session = "{\"id\":\"s2\",\"title\":\"Long\",\"session_mantras\":{\"0\":{\"id\":\"a\",\"title\":\"A\",\"difficulty\":\"Beginner\",\"beads\":120,"
			+ "\"malas\":1,\"clip_length\":10},\"1\":{\"id\":\"b\",\"title\":\"B\",\"difficulty\":\"Beginner\",\"beads\":72,\"malas\":10,\"clip_length\":\"2.5\"},\"2\":" + Om + "}}";
		Api ("bob", "rsvpCreate", "party", Party ("bob", "Morning", Tomorrow.AddHours (11).AddMinutes (50), 1, 60, session), "email", "alice@example.com");
		LogIn ("alice");
		Open ("SeeAndDo", Scene.SeeAndDo);
		Open ("FindEvent", Scene.FindEvents);
		TestServer.Click ("Invitations", () => OnTop (Scene.Invitations) && Scene.Invitations.HourButtons.Count == 1);
		// In de-DE the decimal separator is a comma, so this checks that the string "2.5" is still
		// read as two and a half.
		TestServer.InCulture ("de-DE", () => TestServer.Click ("ViewParty", () => Scene.Invitations.NoteFieldButtons.Count == 3));		//a decimal comma
		// The starts add up from the party's 11:50: 11:50 + 20 min = 12:10, and 12:10 + 30 min =
		// 12:40.
		Assert.Equal (new[] { "11:50am 20 (Min)", "12:10pm 30 (Min)", "12:40pm 4 (Min)" },
			Scene.Invitations.NoteFieldButtons.Select (m => m.GetComponent<NoteButton> ().thisTime.text));
	}

	[Fact]
	public void MyEventsShowsTheWeeksPartiesOfTheUserAndTheArrowsChangeTheWeek ()
	{
		// Of the three parties, only the joined one belongs in tomorrow's week. The invited but
		// unanswered party must not appear, and the hosted one lies seven days later.
		Join ("alice", Party ("bob", "Joined", Tomorrow.AddHours (9)));
		Party ("alice", "Hosted", Tomorrow.AddDays (7).AddHours (12), 2);
		Api ("bob", "rsvpCreate", "party", Party ("bob", "Invited", Tomorrow.AddHours (10)), "email", "alice@example.com");
		LogIn ("alice");
		MyWeek (Tomorrow);
		GameObject joined = Assert.Single (Scene.MyEvents.NoteToRemove);
		Assert.Equal ("Joined", joined.name);
		// Each note is placed under the spawn object of its weekday, named after the DayOfWeek
		// value, such as "MondaySpawn".
		Assert.Equal (Tomorrow.DayOfWeek + "Spawn", joined.transform.parent.name);

		Arrows (Tomorrow.AddDays (7));
		Assert.Equal ("Hosted", Assert.Single (Scene.MyEvents.NoteToRemove).name);
	}

	[Fact]
	public void APartyOpensItsDetailsWithTimeParticipantsDescriptionAndTheArrivalsOnTheMap ()
	{
		// The expected count of 3 participants is bob as host plus alice and carol.
		int party = Party ("bob", "Sunrise", Tomorrow.AddHours (9), 1, 20);
		Join ("alice", party);
		Join ("carol", party);
		// Only carol arrives, so the map below expects exactly one point.
		Api ("carol", "rsvpArrive", "party", party, "location", 5);
		LogIn ("alice");
		MyWeek (Tomorrow);
		Details ("Sunrise");
		Assert.Equal ("Sunrise", Scene.ManageEvent.Title.text);
		// The format is month name, day, then time and minutes, with two spaces before the
		// duration.
		Assert.Equal (PersistenceManager.Instance.GetMonth (Tomorrow.Month) + " " + Tomorrow.Day + ", 9:00am  20(Min)", Scene.ManageEvent.thisTime.text);
		Assert.Equal ("3 Participants", Scene.ManageEvent.numOfParticipants.text);
		Assert.Equal ("Sunrise party", Scene.ManageEvent.Description.text);
		TestServer.Run (() => Scene.ManageEvent.EarthMap.transform.childCount == 1);
		Transform point = Scene.ManageEvent.EarthMap.transform.GetChild (0);
		// The map point is named after the location number and labelled with the arriving user's
		// name.
		Assert.Equal (new[] { "Location 5", "Carol" }, new[] { point.name, point.GetComponent<UILabel> ().text });
	}

	[Fact]
	public void TheHostGetsInviteAGuestLeaveAndAPastPartyNeither ()
	{
		// The three parties cover the cases: a party alice hosts, a future party she joined, and a
		// joined party that started two minutes ago.
		Party ("alice", "Mine", Tomorrow.AddHours (12));
		Join ("alice", Party ("bob", "Theirs", Tomorrow.AddHours (9)));
		Join ("alice", Party ("bob", "Gone", DateTime.Now.AddMinutes (-2)));
		LogIn ("alice");
		MyWeek (DateTime.Now);
		// For each party, the lambda moves to its week, opens its details, reads the Invite and
		// Leave buttons, then pops back to My Events. It waits for the redraw so that the next
		// call starts from a fresh week.
		Func<string, bool[]> buttons = party =>
		{
			// Gone started today, while the other two are tomorrow.
			Arrows (party == "Gone" ? DateTime.Now : Tomorrow);
			Details (party);
			bool[] shown = { Scene.ManageEvent.InviteButton.activeSelf, Scene.ManageEvent.LeaveButton.activeSelf };
			Shown (AppStateManager.Instance.PopState);
			return shown;
		};
		Assert.Equal (new[] { true, false }, buttons ("Mine"));
		Assert.Equal (new[] { false, true }, buttons ("Theirs"));
		Assert.Equal (new[] { false, false }, buttons ("Gone"));
		Assert.Single (Scene.ManageEvent.transform.Cast<Transform> (), child => child.tag == "Party");		//the last party's icon only
	}

	[Fact]
	public void LeaveAsksToConfirmAndThenRemovesTheUserFromTheParty ()
	{
		int party = Party ("bob", "Leaving", Tomorrow.AddHours (9));
		Join ("alice", party);
		Party ("alice", "Staying", Tomorrow.AddHours (12));
		LogIn ("alice");
		MyWeek (Tomorrow);
		Details ("Leaving");
		// Clicking Leave first shows the confirmation overlay and does not leave yet.
		TestServer.Click ("Leave", () => PopUpManager.Instance.ConfirmOverlay.activeSelf);
		Assert.Equal ("Are you sure you want to leave\n this Party?", PopUpManager.Instance.ConfirmLabel.text);
		// Answering No keeps the details screen on top, and alice stays in the party.
		TestServer.Click ("No");
		Assert.True (OnTop (Scene.ManageEvent));
		TestServer.Click ("Leave");
		// Answering Yes returns to My Events, and Shown waits for its redraw.
		Shown (() => TestServer.Click ("Yes"));
		Arrows (Tomorrow);
		// Staying, the party alice hosts, is the only note left in tomorrow's week.
		Assert.Equal ("Staying", Assert.Single (Scene.MyEvents.NoteToRemove).name);
		// The server's rsvp list for the party has a single entry left after alice leaves.
		Assert.Single (Api ("bob", "rsvpListParty", "party", party).AsArray ());
	}

	[Fact]
	public void TwoPartiesOfADayAndHourLeaveTheNextDaysPartyAtThatHourShown ()
	{
		// This moves to the first Sunday after tomorrow, 1 to 7 days later. DayOfWeek counts
		// Sunday as 0, so a Wednesday (3) adds 4, and a Sunday adds 7.
		DateTime sunday = Tomorrow.AddDays (7 - (int) Tomorrow.DayOfWeek);
		Party ("alice", "First", sunday.AddHours (9));
		Party ("alice", "Second", sunday.AddHours (9));
		Party ("alice", "Monday", sunday.AddDays (1).AddHours (9));
		LogIn ("alice");
		MyWeek (sunday);
		// The names are sorted because only which notes are shown is checked, not their order.
		Assert.Equal (new[] { "First", "Monday", "Second" }, Scene.MyEvents.NoteToRemove.Select (note => note.name).OrderBy (name => name));
	}

	[Fact]
	public void ANoteViewOpenedAgainPlacesItsRowAsBefore ()
	{
		Party ("alice", "Again", Tomorrow.AddHours (9));
		LogIn ("alice");
		MyWeek (Tomorrow);
		// The test waits for the screen transition to finish before clicking the icon.
		TestServer.Run (() => !AppStateManager.Instance.Transitioning);
		TestServer.Click ("Again", () => Scene.MyEvents.NoteReady);
		// This is the local position of the row on the first opening, compared after the view is
		// closed and opened again.
		Vector3 row = Scene.MyEvents.NoteFieldButtons.Last ().transform.localPosition;
		TestServer.Click ("CancelNote", () => Scene.MyEvents.thisNoteView == null);
		TestServer.Click ("Again", () => Scene.MyEvents.NoteReady);
		Assert.Equal (row, Scene.MyEvents.NoteFieldButtons.Last ().transform.localPosition);
	}

	[Fact]
	public void AWeekLoadedOnTheRetryAfterAFailureShowsNoConnectionErrorLater ()
	{
		LogIn ("alice");
		Open ("SeeAndDo", Scene.SeeAndDo);
		// The real server address is saved so that it can be restored after the first fetch has
		// failed.
		string server = Environment.GetEnvironmentVariable ("MANTRA_SERVER");
		// Nothing answers at this address, so the first fetch fails.
		Environment.SetEnvironmentVariable ("MANTRA_SERVER", "http://127.0.0.1:9");
		// Time.time is the clock for both waits below.
		float start = Time.time;
		Shown (() =>
		{
			TestServer.Click ("MyEvents", () => Time.time > start + 1);		//the first fetch has gone to no server, the retry comes after two seconds
			Environment.SetEnvironmentVariable ("MANTRA_SERVER", server);
		});
		// The test runs well past the retry, so that any error popup raised by the first failure
		// would have time to show.
		TestServer.Run (() => Time.time > start + 15, 30);
		// The week loaded on the retry, so no connection error may be showing.
		Assert.False (PopUpManager.Instance.ErrorOverlay.activeSelf);
	}
}
