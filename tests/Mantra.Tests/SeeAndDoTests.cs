/*
 * Drives the See & Do screens of the running app against a party API server of each test's own,
 * with the parties set up beforehand over HTTP as other accounts. PartyTest's constructor starts
 * that server and points MANTRA_SERVER at it, and Dispose kills it and points the variable back at
 * the shared server. Because Api and Post use the URL the constructor read, every helper depends
 * on the constructor having finished. The UI helpers click through TestServer, which steps engine
 * frames until a condition holds. The tests then read the app's scene objects: the featured
 * carousel, the week counts, the time-of-day split, the sorted list, the mantra view and the joins
 * it refuses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// A See & Do test runs against a server replacement of its own (the parties one test makes stay out of the others'
// lists and counts); other accounts make the parties through the party API, as another app would.
public abstract class PartyTest : IDisposable
{
	/// <summary>
	/// An agenda of one mantra with 108 beads, 1 mala and a 2.5 second clip, or 270 seconds in all.
	/// It is the default agenda of Party and is also embedded in the larger sessions below.
	/// </summary>
	protected const string Om = "{\"id\":\"b1\",\"title\":\"Om\",\"difficulty\":\"Beginner\",\"beads\":108,\"malas\":1,\"clip_length\":2.5}";
	/// <summary>
	/// Local midnight at the start of the next day, fixed once for the type. Parties placed at hour
	/// offsets from it all fall on one day of the week view.
	/// </summary>
	protected static readonly DateTime Tomorrow = DateTime.Today.AddDays (1);
	readonly Process server;
	readonly string url;

	/// <summary>
	/// xUnit builds a new instance for each test, so each test starts and later kills a server of
	/// its own.
	/// </summary>
	protected PartyTest ()
	{
		// Reading TestServer.Address first makes the shared start run, with its environment set
		// up, before this server replaces MANTRA_SERVER.
		string shared = TestServer.Address, folder = AppContext.BaseDirectory;
		// Cuts the base directory at "/tests/" to find the repository root and takes the first
		// ApiServer.dll under the stub's bin folder. The path must contain "/tests/" with forward
		// slashes.
		string dll = Directory.GetFiles (folder.Substring (0, folder.IndexOf ("/tests/")) + "/stubs/ApiServer/bin", "ApiServer.dll", SearchOption.AllDirectories)[0];
		// Port 0 lets the operating system pick a free port.
		server = Process.Start (new ProcessStartInfo ("dotnet", dll + " --port 0") { RedirectStandardOutput = true });
		// Blocks until the server prints its first line, then takes that line's fourth
		// space-separated word as the base URL.
		url = server.StandardOutput.ReadLine ().Split (' ')[3];
		// From here on, the app started by the test sends its requests to this test's server.
		Environment.SetEnvironmentVariable ("MANTRA_SERVER", url);
	}

	public void Dispose ()
	{
		server.Kill ();
		// Restores the shared address so that later tests using TestServer alone reach a live
		// server.
		Environment.SetEnvironmentVariable ("MANTRA_SERVER", TestServer.Address);
	}

	/// <summary>A party API call as that account (its password is its name and 123).</summary>
	protected JsonNode Api (string user, string method, params object[] args)
	{
		// Logs in again on every call, so each call runs under a fresh session of that account.
		JsonNode login = Post ("/api/login", new JsonObject { ["email"] = user + "@example.com", ["password"] = user + "123", ["install_guid"] = "test" });
		var call = new JsonObject { ["method"] = method, ["session_id"] = (string) login["session_id"] };
		// The arguments are name and value pairs, and every value is sent as its ToString text;
		// for example, 600 is sent as "600".
		for (int i = 0; i < args.Length; i += 2) call[(string) args[i]] = args[i + 1].ToString ();
		JsonNode answer = Post ("/api", call);
		// A refused call fails the test here instead of returning an error node.
		Assert.Equal ("ok", (string) answer["status"]);
		return answer["response"];
	}

	JsonNode Post (string path, JsonObject body)
	{
		// Blocks on each result, so the call finishes before the test goes on to drive the app.
		return JsonNode.Parse (new HttpClient ().PostAsync (url + path, new StringContent (body.ToJsonString ())).Result.Content.ReadAsStringAsync ().Result);
	}

	protected int Party (string user, string name, DateTime start, int difficulty = 1, int minutes = 10, string agenda = Om, bool isPublic = true)
	{
		// The start is sent as UTC text, the duration in seconds (10 minutes gives 600), and the
		// description is the name plus " party", which the featured test reads back. The returned
		// id is the response's "party" field.
		return (int) Api (user, "partyCreate", "name", name, "start_time", start.ToUniversalTime ().ToString ("yyyy-MM-dd HH:mm:ss"), "difficulty", difficulty,
			"duration", minutes * 60, "agenda", agenda, "description", name + " party", "public", isPublic)["party"];
	}

	/// <summary>That account joins the party (partyJoin, then accepts).</summary>
	protected void Join (string user, int party)
	{
		// The inner partyJoin runs first and yields the RSVP id, which rsvpRespond then accepts
		// with response 1.
		Api (user, "rsvpRespond", "rsvp", (int) Api (user, "partyJoin", "party", party)["rsvp"], "response", 1);
	}

	/// <summary>The app started and logged in as that account.</summary>
	protected static void LogIn (string user)
	{
		TestServer.LogIn (user + "@example.com", user + "123");
	}

	protected static bool OnTop (Component state)
	{
		// A state counts as on top when Display.Show's text starts with its "== name" heading
		// line.
		return Display.Show ().StartsWith ("== " + state.name + "\n");
	}

	protected static void Open (string button, Component state)
	{
		// Clicks, then steps frames until the state is on top, so the next line sees the new
		// screen.
		TestServer.Click (button, () => OnTop (state));
	}

	/// <summary>See & Do, Find Event, the level, the arrows to the week of that day (the week view counts in).</summary>
	protected static void FindWeek (string level, DateTime day)
	{
		Open ("SeeAndDo", Scene.SeeAndDo);
		Open ("FindEvent", Scene.FindEvents);
		// Choosing a level waits until the week label reads "Week of", because the label only
		// reads that once the week has loaded.
		TestServer.Click (level, () => Scene.SelectADay.WeekLabel.text.StartsWith ("Week of"));
		string week = WeekOf (day);
		// Only moves forward. Each RightArrow waits until the label has changed and reads "Week
		// of" again, so the day must lie in the shown week or a later one.
		for (string shown = Scene.SelectADay.WeekLabel.text; shown != week; shown = Scene.SelectADay.WeekLabel.text)
			TestServer.Click ("RightArrow", () => Scene.SelectADay.WeekLabel.text != shown && Scene.SelectADay.WeekLabel.text.StartsWith ("Week of"));
	}

	/// <summary>The week label of a week view for the week of that day.</summary>
	protected static string WeekOf (DateTime day)
	{
		// Goes back by the day's index, with Sunday as 0; for example, a Wednesday (3) goes back
		// three days to its Sunday.
		DateTime sunday = day.AddDays (-(int) day.DayOfWeek);
		// Uses the app's own month names, so the text can be compared with the label as it is
		// shown.
		return "Week of " + PersistenceManager.Instance.GetMonth (sunday.Month) + " " + sunday.Day + ", " + sunday.Year;
	}

	/// <summary>The list of that day's parties of that level (ten or fewer).</summary>
	protected static void FindList (string level, DateTime day)
	{
		FindWeek (level, day);
		// The day buttons are named after DayOfWeek, for example "Tuesday". The wait needs at
		// least one row, so a day with no parties times out.
		TestServer.Click (day.DayOfWeek.ToString (), () => OnTop (Scene.FindAnEvent) && Scene.FindAnEvent.HourButtons.Count > 0);
	}

	protected static List<string> Titles (List<GameObject> rows)
	{
		return rows.Select (row => row.GetComponent<Note> ().PartyTitle.text).ToList ();
	}

	/// <summary>RSVP on that row of a list, then RSVP and Verify OK on the party; answers the error shown, if any.</summary>
	protected static string RsvpVerify (GameObject row, Func<bool> done)
	{
		// Clicks the row's own RSVP child, because the rows all share that child name.
		Display.Click (row.transform.Find ("RSVP").gameObject);
		TestServer.Run (() => OnTop (Scene.JoinEvent));
		TestServer.Click ("RSVP", () => GameObject.Find ("VerifyOk") != null);
		// The click finishes either when the caller's condition holds or when an error is shown.
		// Passing a condition that is always false makes the call wait for an error.
		TestServer.Click ("VerifyOk", () => done () || PopUpManager.Instance.ErrorOverlay.activeSelf);
		// Null means that no error overlay was up when the wait ended.
		return PopUpManager.Instance.ErrorOverlay.activeSelf ? PopUpManager.Instance.ErrorLabel.text : null;
	}
}

// Issue 5: featured parties, finding a party (level, week, day, time of day, list) and joining it.
public class SeeAndDoTests : PartyTest
{
	[Fact]
	public void FeaturedPartiesAreListedAClickCentresOneAndTheCentredOneOpensToJoin ()
	{
		Party ("bob", "Nine", Tomorrow.AddHours (9));
		Party ("bob", "Eleven", Tomorrow.AddHours (11), 3);
		Party ("carol", "Ten", Tomorrow.AddHours (10), 2);
		LogIn ("alice");
		Open ("SeeAndDo", Scene.SeeAndDo);
		// Three parties fill the middle three of the five feature buttons. Ten starts centred, as
		// it is the middle one by start time.
		TestServer.Run (() => Scene.SeeAndDo.FeatureButtons.Count == 5 && GameObject.Find ("Ten").tag == "Feature_Center");
		Assert.Equal (new[] { "Nine", "Ten", "Eleven" }, Scene.SeeAndDo.FeatureButtons.Skip (1).Take (3).Select (f => f.GetComponent<Note> ().thisTitle.text));

		TestServer.Click ("Nine");										//not centred: nothing
		Assert.True (OnTop (Scene.SeeAndDo));
		// After this click, Nine takes the centre tag and Ten falls back to plain "Feature".
		TestServer.Click ("Event", () => GameObject.Find ("Nine").tag == "Feature_Center");
		Assert.Equal ("Feature", GameObject.Find ("Ten").tag);
		// Only the centred feature opens JoinEvent, here showing the name and the description that
		// Party set.
		Open ("Nine", Scene.JoinEvent);
		Assert.Equal ("Nine", Scene.JoinEvent.Title.text);
		Assert.Equal ("Nine party", Scene.JoinEvent.Description.text);
		Assert.True (PersistenceManager.Instance.FeatureEventSelected);
	}

	[Fact]
	public void TheWeekCountsPartiesAndParticipantsPerDayOfTheLevelAndTheArrowsChangeTheWeek ()
	{
		// Full gets a second participant through the join. Harder is left out of the Beginner
		// counts by its level, and Later falls a week on.
		int full = Party ("bob", "Full", Tomorrow.AddHours (9));
		Join ("carol", full);
		Party ("bob", "Other", Tomorrow.AddHours (15));
		Party ("bob", "Harder", Tomorrow.AddHours (12), 3);
		Party ("bob", "Later", Tomorrow.AddDays (7).AddHours (8));
		LogIn ("alice");
		FindWeek ("Beginner", Tomorrow);
		// The day slots are indexed by DayOfWeek, so index 0 is Sunday.
		DateButton day = Scene.SelectADay.ConstDaysOfTheWeek[(int) Tomorrow.DayOfWeek].GetComponent<DateButton> ();
		// Two Beginner parties tomorrow, Full and Other, with three participants between them, the
		// join included.
		Assert.Equal (new[] { "2", "3" }, new[] { day.NumOfSessions.text, day.NumOfPart.text });

		string week = Scene.SelectADay.WeekLabel.text;
		TestServer.Click ("RightArrow", () => Scene.SelectADay.WeekLabel.text != week && Scene.SelectADay.WeekLabel.text.StartsWith ("Week of"));
		DateButton later = Scene.SelectADay.ConstDaysOfTheWeek[(int) Tomorrow.DayOfWeek].GetComponent<DateButton> ();
		// The same weekday slot now holds the date seven days on.
		Assert.Equal (Tomorrow.AddDays (7).Day, later.Day);
		// Only Later counts in the next week.
		Assert.Equal (new[] { "1", "1" }, new[] { later.NumOfSessions.text, later.NumOfPart.text });
		TestServer.Click ("LeftArrow", () => Scene.SelectADay.WeekLabel.text == week);
		// The DateButton object read before the arrows shows the first week's count again.
		Assert.Equal ("2", day.NumOfSessions.text);
	}

	[Fact]
	public void ADayOfTenPartiesOrFewerOpensTheListAndOfMoreTheTimesOfDayWithTheirCounts ()
	{
		Party ("bob", "Only", Tomorrow.AddHours (20));
		Party ("bob", "Hard", Tomorrow.AddHours (20), 3);
		// Eleven parties on the next day, more than ten, so that day opens the time-of-day picker
		// instead of the list.
		int[] hours = { 1, 5, 6, 8, 9, 10, 13, 17, 20, 21, 22 };
		foreach (int hour in hours) Party ("bob", "At" + hour, Tomorrow.AddDays (1).AddHours (hour), 3);
		LogIn ("alice");
		FindList ("Beginner", Tomorrow);
		// The Beginner view of tomorrow has one party, so it goes straight to the list.
		Assert.Equal (new[] { "Only" }, Titles (Scene.FindAnEvent.HourButtons));

		LogIn ("alice");
		FindWeek ("Advanced", Tomorrow.AddDays (1));
		TestServer.Click (Tomorrow.AddDays (1).DayOfWeek.ToString (), () => OnTop (Scene.SelectATime) && Scene.SelectATime.BadgeSix.activeSelf);
		// The expected counts group the eleven hours in four-hour blocks: hour 1 under One, 5 and
		// 6 under Four, 8 to 10 under Two, 13 under Five, 17 under Three, and 20 to 22 under Six.
		Assert.Equal (new[] { "1", "2", "3", "1", "1", "3" }, new[] { Scene.SelectATime.CountOneLabel, Scene.SelectATime.CountFourLabel,
			Scene.SelectATime.CountTwoLabel, Scene.SelectATime.CountFiveLabel, Scene.SelectATime.CountThreeLabel, Scene.SelectATime.CountSixLabel }.Select (l => l.text));
		TestServer.Click ("Two", () => OnTop (Scene.FindAnEvent) && Scene.FindAnEvent.HourButtons.Count == 3);
		// Two covers the 8, 9 and 10 o'clock parties, in start order.
		Assert.Equal (new[] { "At8", "At9", "At10" }, Titles (Scene.FindAnEvent.HourButtons));

		AppStateManager.Instance.PopState ();
		TestServer.Run (() => OnTop (Scene.SelectATime) && Scene.SelectATime.BadgeSix.activeSelf);
		Assert.Equal ("3", Scene.SelectATime.CountSixLabel.text);		//counted again, not added up

		// Returns to the main screen, so the next search starts from the top.
		AppStateManager.Instance.PopTo (Scene.Main.gameObject);
		FindWeek ("Beginner", Tomorrow);								//the whole day again, not the hours picked before
		TestServer.Click (Tomorrow.DayOfWeek.ToString (), () => OnTop (Scene.FindAnEvent) && Titles (Scene.FindAnEvent.HourButtons).SequenceEqual (new[] { "Only" }));
	}

	[Fact]
	public void TheListSortsByStartTimeTitleDurationAndAttendanceAndSearchesByTitle ()
	{
		Party ("bob", "Beta", Tomorrow.AddHours (9), 1, 30);
		Join ("carol", Party ("bob", "Alpha", Tomorrow.AddHours (10), 1, 10));
		Party ("carol", "Gamma", Tomorrow.AddHours (8), 1, 20);
		LogIn ("alice");
		FindList ("Beginner", Tomorrow);
		List<GameObject> rows = Scene.FindAnEvent.HourButtons;
		// The list opens sorted by start time, ascending: Gamma at 8, Beta at 9, Alpha at 10.
		Assert.Equal (new[] { "Gamma", "Beta", "Alpha" }, Titles (rows));
		Note first = rows[0].GetComponent<Note> ();
		// Gamma shows its 20 minutes and one attendee.
		Assert.Equal (new[] { "20", "1" }, new[] { first.SortDuration.text, first.SortNumOfPeople.text });
		// StartTime on a list already sorted by start time reverses it.
		TestServer.Click ("StartTime");
		Assert.Equal (new[] { "Alpha", "Beta", "Gamma" }, Titles (rows));
		TestServer.Click ("Title");
		// The first Title click sorts ascending, and the second click reverses the order.
		Assert.Equal (new[] { "Alpha", "Beta", "Gamma" }, Titles (rows));
		TestServer.Click ("Title");
		Assert.Equal (new[] { "Gamma", "Beta", "Alpha" }, Titles (rows));
		TestServer.Click ("Duration");
		// Duration sorts ascending: 10, 20, 30 minutes.
		Assert.Equal (new[] { "Alpha", "Gamma", "Beta" }, Titles (rows));
		TestServer.Click ("NumAttending");
		// Alpha has the extra join, so the first attendance click puts it last and the second puts
		// it first.
		Assert.Equal ("Alpha", Titles (rows).Last ());
		TestServer.Click ("NumAttending");
		Assert.Equal ("Alpha", Titles (rows).First ());

		// Typing "AM" leaves only Gamma, the one title containing "am" in any case. rows is the
		// same list object, so it shows the filtering in place.
		Display.Type (Display.Find ("Search", 1), "AM");
		TestServer.Run (() => rows.Count == 1);
		Assert.Equal (new[] { "Gamma" }, Titles (rows));
	}

	[Fact]
	public void ViewShowsThePartysMantras ()
	{
		// A session whose mantras are keyed "0" and "1": Om, then an Intermediate mantra of 2
		// malas of 54 beads.
		string session = "{\"id\":\"s1\",\"title\":\"Calm\",\"session_mantras\":{\"0\":" + Om + ",\"1\":{\"id\":\"i2\",\"title\":\"Shanti\","
			+ "\"difficulty\":\"Intermediate\",\"beads\":54,\"malas\":2,\"clip_length\":3}}}";
		Party ("bob", "Session", Tomorrow.AddHours (18), 1, 30, session);
		LogIn ("alice");
		FindList ("Beginner", Tomorrow);
		TestServer.Click ("ViewParty", () => Scene.FindAnEvent.NoteFieldButtons.Count == 2);
		// NoteDate shows the party's name, not the session's title.
		Assert.Equal ("Session", Scene.FindAnEvent.NoteDate.text);
		Note[] mantras = Scene.FindAnEvent.NoteFieldButtons.Select (row => row.GetComponent<Note> ()).ToArray ();
		Assert.Equal (new[] { "Om", "Shanti" }, mantras.Select (m => m.thisTitle.text));
		Assert.Equal ("Intermediate \n2 Malas 54 Beads", mantras[1].DifficultyAndMalasBeads.text);
		// Climbs from the first mantra row to the view that holds it, so its destruction can be
		// awaited.
		GameObject view = Scene.FindAnEvent.NoteFieldButtons[0].transform.parent.parent.parent.gameObject;
		// Unity's overloaded == makes a destroyed object compare equal to null.
		TestServer.Click ("Cancel", () => view == null);
	}

	[Fact]
	public void ViewStartsEachMantraAfterAllTheOnesBeforeItAndReadsADottedClipLengthInAnyLocale ()
	{
		// A is 120 × 1 × 10 s = 20 min. B gives its clip length as the string "2.5", so 100 × 24 ×
		// 2.5 s = 100 min. Om is 270 s, shown as 4 minutes.
		string session = "{\"id\":\"s2\",\"title\":\"Long\",\"session_mantras\":{\"0\":{\"id\":\"a\",\"title\":\"A\",\"difficulty\":\"Beginner\",\"beads\":120,"
			+ "\"malas\":1,\"clip_length\":10},\"1\":{\"id\":\"b\",\"title\":\"B\",\"difficulty\":\"Beginner\",\"beads\":100,\"malas\":24,\"clip_length\":\"2.5\"},\"2\":" + Om + "}}";
		Party ("bob", "Morning", Tomorrow.AddHours (11).AddMinutes (50), 1, 130, session);
		Party ("bob", "Noon", Tomorrow.AddHours (12).AddMinutes (50), 1, 130, session);
		LogIn ("alice");
		FindList ("Beginner", Tomorrow);
		List<GameObject> mantras = Scene.FindAnEvent.NoteFieldButtons;
		Func<int, string[]> times = row =>
		{
			// Under a culture with a decimal comma, B's "2.5" must still read as two and a half
			// seconds.
			TestServer.InCulture ("de-DE", () =>											//a decimal comma
			{
				Display.Click (Scene.FindAnEvent.HourButtons[row].transform.Find ("ViewParty").gameObject);
				TestServer.Run (() => mantras.Count == 3 && mantras[0] != null);
			});
			// Reads the times after the culture is restored; only opening the view ran under
			// de-DE.
			string[] shown = mantras.Select (m => m.GetComponent<Note> ().thisTime.text).ToArray ();
			TestServer.Click ("Cancel", () => mantras[0] == null);
			return shown;
		};
		// Each mantra starts after the ones before it: 11:50 plus 20 minutes is 12:10pm, and plus
		// a further 100 minutes is 1:50pm.
		Assert.Equal (new[] { "11:50am 20 (Min)", "12:10pm 100 (Min)", "1:50pm 4 (Min)" }, times (0));
		Assert.Equal (new[] { "12:50pm 20 (Min)", "1:10pm 100 (Min)", "2:50pm 4 (Min)" }, times (1));
	}

	[Fact]
	public void RsvpAndVerifyOkJoinThePartyAndMyEventsOpensAfterTheConfirmation ()
	{
		int party = Party ("bob", "Joinable", Tomorrow.AddHours (9));
		LogIn ("alice");
		FindList ("Beginner", Tomorrow);
		// The join counts as done once MyEvents is on top, with no error shown.
		Assert.Null (RsvpVerify (Scene.FindAnEvent.HourButtons[0], () => OnTop (Scene.MyEvents)));
		Assert.Equal ("Success", PopUpManager.Instance.StatusLabel.text);
		// The server's RSVP list confirms the join: this party, accepted as "1".
		JsonNode rsvp = Api ("alice", "rsvpList")[0];
		Assert.Equal (new[] { party.ToString (), "1" }, new[] { (string) rsvp["party_id"], (string) rsvp["accepted"] });
	}

	[Fact]
	public void JoiningIsRefusedForAPartyJoinedOneOverlappingAndOneAboutToStart ()
	{
		int joined = Party ("carol", "Joined", Tomorrow.AddHours (10), 1, 30);
		Join ("alice", joined);
		// Before runs from 9:40 to 9:50.
		Party ("bob", "Before", Tomorrow.AddHours (9).AddMinutes (40), 1, 10);		//ends within 15 minutes of Joined's start
		LogIn ("alice");
		FindList ("Beginner", Tomorrow);
		Assert.Equal (new[] { "Before", "Joined" }, Titles (Scene.FindAnEvent.HourButtons));
		// The second row is Joined, which this account already belongs to.
		Assert.Equal ("You have already joined this party.", RsvpVerify (Scene.FindAnEvent.HourButtons[1], () => false));
		Assert.False (PopUpManager.Instance.StatusOverlay.activeSelf);
		TestServer.Click ("OK");
		// Back on the list, the rows come as Joined then Before, so index 1 is now Before.
		AppStateManager.Instance.PopState ();
		TestServer.Run (() => OnTop (Scene.FindAnEvent) && Scene.FindAnEvent.HourButtons.Count == 2);
		Assert.Equal (new[] { "Joined", "Before" }, Titles (Scene.FindAnEvent.HourButtons));
		Assert.Equal ("The party can not be joined. \nParty duration overlaps another party.", RsvpVerify (Scene.FindAnEvent.HourButtons[1], () => false));
		// Neither refusal added an RSVP.
		Assert.Single (Api ("alice", "rsvpList").AsArray ());

		// Starts 40 seconds from now. It is reached through the featured carousel, since it is the
		// only party that starts so soon.
		Party ("bob", "Soon", DateTime.Now.AddSeconds (40));
		LogIn ("alice");
		Open ("SeeAndDo", Scene.SeeAndDo);
		TestServer.Run (() => Scene.SeeAndDo.FeatureButtons.Count == 5);
		TestServer.Click ("Event", () => GameObject.Find ("Soon").tag == "Feature_Center");
		Open ("Soon", Scene.JoinEvent);
		TestServer.Click ("RSVP", () => GameObject.Find ("VerifyOk") != null);
		TestServer.Click ("VerifyOk", () => PopUpManager.Instance.ErrorOverlay.activeSelf);
		Assert.Equal ("Unable to join that close to the start time.", PopUpManager.Instance.ErrorLabel.text);

		// Inside is a level-2 party, joined over the API on the next day.
		Join ("alice", Party ("carol", "Inside", Tomorrow.AddDays (1).AddHours (10), 2));
		Party ("bob", "Around", Tomorrow.AddDays (1).AddHours (9), 1, 120);			//starts before Inside and ends after it
		LogIn ("alice");
		FindList ("Beginner", Tomorrow.AddDays (1));
		// The overlap is refused even though Inside is of another level and does not show in this
		// Beginner list.
		Assert.Equal ("The party can not be joined. \nParty duration overlaps another party.", RsvpVerify (Scene.FindAnEvent.HourButtons[0], () => OnTop (Scene.MyEvents)));
	}

	[Fact]
	public void AJoinWhoseCheckOfTheUsersPartiesFailsEndsInAnError ()
	{
		Party ("bob", "Unchecked", Tomorrow.AddHours (9));
		LogIn ("alice");
		FindList ("Beginner", Tomorrow);
		// Replacing the app's session id makes its next API requests fail, including the check of
		// the user's parties.
		PersistenceManager.Instance.adapter.SessionId = "ended";
		Assert.Equal ("*Error* unable to join Party.", RsvpVerify (Scene.FindAnEvent.HourButtons[0], () => false));
		Assert.False (PopUpManager.Instance.StatusOverlay.activeSelf);
	}

	[Fact]
	public void APartysCustomMantraIsDownloadedBeforeTheJoin ()
	{
		// Uploads a small audio file to the server, which answers with the URL to fetch it from.
		string file = (string) Api ("bob", "uploadData", "name", "own.wav", "data", "UklGRg==", "encoding", "base64")["dataUrl"];
		string custom = "{\"id\":\"c7\",\"title\":\"Own\",\"difficulty\":\"Custom\",\"beads\":10,\"malas\":1,\"clip_length\":3,\"url\":\"" + file + "\"}";
		// Level 4 is the one the list shows as "Custom".
		Party ("bob", "Custom", Tomorrow.AddHours (9), 4, 10, custom);
		LogIn ("alice");
		FindList ("Custom", Tomorrow);
		Assert.Null (RsvpVerify (Scene.FindAnEvent.HourButtons[0], () => OnTop (Scene.MyEvents)));
		// The download is stored under persistentDataPath/RecordedAudio, named after the mantra's
		// id.
		Assert.Equal ("RIFF", File.ReadAllText (Application.persistentDataPath + "/RecordedAudio/c7.wav"));
		Assert.Equal ("1", (string) Api ("alice", "rsvpList")[0]["accepted"]);

		Party ("bob", "Plain", Tomorrow.AddHours (12));								//then one without custom mantras
		// Goes back to Main so FindList can start over.
		TestServer.Click ("Exit", () => OnTop (Scene.Main));
		FindList ("Beginner", Tomorrow);
		// Only Plain is a Beginner party, so it is the first row once it shows.
		TestServer.Run (() => Titles (Scene.FindAnEvent.HourButtons).Contains ("Plain"));
		Assert.Null (RsvpVerify (Scene.FindAnEvent.HourButtons[0], () => OnTop (Scene.MyEvents)));
	}

	static string Custom (string id, string url)
	{
		// A Custom mantra whose id is also its title, fetched from the given URL.
		return "{\"id\":\"" + id + "\",\"title\":\"" + id + "\",\"difficulty\":\"Custom\",\"beads\":10,\"malas\":1,\"clip_length\":3,\"url\":\"" + url + "\"}";
	}

	[Fact]
	public void APartyWithACustomMantraThatCannotBeDownloadedIsNotJoined ()
	{
		string file = (string) Api ("bob", "uploadData", "name", "own.wav", "data", "UklGRg==", "encoding", "base64")["dataUrl"];
		// Changes the file name, so this URL names no uploaded file.
		string missing = file.Replace ("/files/", "/files/9");
		// A session whose first mantra cannot be fetched and whose second can.
		Party ("bob", "Missing", Tomorrow.AddHours (9), 4, 10, "{\"id\":\"s2\",\"title\":\"Two\",\"session_mantras\":{\"0\":" + Custom ("m8", missing) + ",\"1\":" + Custom ("m9", file) + "}}");
		LogIn ("alice");
		FindList ("Custom", Tomorrow);
		Assert.Equal ("Party Mantras not present", RsvpVerify (Scene.FindAnEvent.HourButtons[0], () => OnTop (Scene.MyEvents)));
		// The failed download left no RSVP behind.
		Assert.Empty (Api ("alice", "rsvpList").AsArray ());
	}

	[Fact]
	public void AfterACustomMantraDownloadTimesOutPartiesCanBeOpenedAgain ()
	{
		// A URL on the default HTTP port of the loopback address.
		Party ("bob", "Slow", Tomorrow.AddHours (9), 4, 10, Custom ("m10", "http://127.0.0.1/files/1"));
		LogIn ("alice");
		FindList ("Custom", Tomorrow);
		// Listens on a free port but never accepts or answers, so a request sent to it only waits.
		var silent = new System.Net.Sockets.TcpListener (System.Net.IPAddress.Loopback, 0);
		silent.Start ();
		//once the join has checked the user's parties, the server answers no more: the mantra's download hangs
		PersistenceManager.Instance.adapter.userParties.RegisterCallback ((parties, tag, error) => Environment.SetEnvironmentVariable ("MANTRA_SERVER", "http://" + silent.LocalEndpoint));
		Display.Click (Scene.FindAnEvent.HourButtons[0].transform.Find ("RSVP").gameObject);
		TestServer.Run (() => OnTop (Scene.JoinEvent));
		TestServer.Click ("RSVP", () => GameObject.Find ("VerifyOk") != null);
		// Clicks VerifyOk without waiting, because the download now hangs until the app times it
		// out.
		Display.Click (Display.Find ("VerifyOk", 1));
		// Allows up to 30 seconds for the timeout to bring the list back.
		TestServer.Run (() => OnTop (Scene.FindAnEvent), 30f);
		Display.Click (Scene.FindAnEvent.HourButtons[0].transform.Find ("RSVP").gameObject);
		TestServer.Run (() => OnTop (Scene.JoinEvent));
		int frame = Time.frameCount;
		// Waits 120 frames. JoinEvent must still be on top, so nothing left over from the
		// timed-out join closes the new screen.
		TestServer.Run (() => Time.frameCount > frame + 120 || !OnTop (Scene.JoinEvent), 30f);
		Assert.True (OnTop (Scene.JoinEvent));
		silent.Stop ();
	}

	[Fact]
	public void FeaturedPartiesFetchedOnTheRetryBringNoConnectionError ()
	{
		Party ("bob", "Retried", Tomorrow.AddHours (9));
		LogIn ("alice");
		string session = PersistenceManager.Instance.adapter.SessionId;
		PersistenceManager.Instance.adapter.SessionId = "ended";						//the first fetch fails
		Open ("SeeAndDo", Scene.SeeAndDo);
		// Restored right after the first fetch has gone out, so the retry succeeds.
		PersistenceManager.Instance.adapter.SessionId = session;
		// One party gives three feature buttons.
		TestServer.Run (() => Scene.SeeAndDo.FeatureButtons.Count == 3);
		int frame = Time.frameCount;
		// Watches for 300 frames to check that the first failure never shows an error.
		TestServer.Run (() => Time.frameCount > frame + 300 || PopUpManager.Instance.ErrorOverlay.activeSelf, 30f);
		Assert.False (PopUpManager.Instance.ErrorOverlay.activeSelf);
	}

	class Counts : MonoBehaviour
	{
		public Dictionary<string, object> Days;

		/// <summary>
		/// Only this method sets Days, and the test waits for Days to be set.
		/// </summary>
		void SetCount (Dictionary<string, object> days) { Days = days; }
	}

	[Fact]
	public void AWeekAcrossADaylightSavingChangeCountsEachDayWithItsOwnOffset ()
	{
		string zone = Environment.GetEnvironmentVariable ("TZ");
		Environment.SetEnvironmentVariable ("TZ", "America/New_York");
		// Clears the cached zones so that TimeZoneInfo.Local reads the new TZ.
		TimeZoneInfo.ClearCachedData ();
		try
		{
			DateTime sunday = new DateTime (2027, 3, 14);								//the clocks go forward at 2 am
			// Half past midnight on the Saturday, after the clock change.
			Party ("bob", "AfterMidnight", sunday.AddDays (6).AddMinutes (30));
			LogIn ("alice");
			Counts counts = new GameObject ("Counts").AddComponent<Counts> ();
			// Asks for the seven days from Sunday midnight up to the last second of Saturday.
			APIManager.Instance.GetRSVPAndPartyCountDLS ("Beginner", counts.gameObject, sunday, sunday.AddDays (7).AddSeconds (-1));
			TestServer.Run (() => counts.Days != null);
			Assert.Equal (7, counts.Days.Count);
			// The party is counted on Saturday by that day's own offset, not moved into Friday by
			// the hour the change took.
			Assert.Equal (1, ((Dictionary<string, object>) counts.Days["2027-03-20"])["parties"]);
			Assert.Equal (0, ((Dictionary<string, object>) counts.Days["2027-03-19"])["parties"]);
		}
		finally
		{
			Environment.SetEnvironmentVariable ("TZ", zone);
			// Clears the cache again so that later tests see the restored zone.
			TimeZoneInfo.ClearCachedData ();
		}
	}

	class CountCalls : MonoBehaviour
	{
		public int Calls;

		void SetCount (Dictionary<string, object> days) { Calls++; }
	}

	[Fact]
	public void CountsThatFailAreRetriedOnceAndShownWithNoConnectionError ()
	{
		LogIn ("alice");
		Open ("SeeAndDo", Scene.SeeAndDo);
		Open ("FindEvent", Scene.FindEvents);
		// Counts the SetCount calls that reach the week view's object.
		CountCalls counts = Scene.SelectADay.gameObject.AddComponent<CountCalls> ();
		string server = Environment.GetEnvironmentVariable ("MANTRA_SERVER");
		// Makes the first count request fail.
		Environment.SetEnvironmentVariable ("MANTRA_SERVER", "http://127.0.0.1:9");
		// Only waits for the label object to exist, not for any counts.
		TestServer.Click ("Beginner", () => Scene.SelectADay.WeekLabel != null);
		TestServer.Click ("RightArrow");										//asked again while the first retry waits
		Environment.SetEnvironmentVariable ("MANTRA_SERVER", server);
		TestServer.Run (() => Scene.SelectADay.WeekLabel.text.StartsWith ("Week of"));
		float shown = Time.time;
		// Ten seconds of game time let any late retry or error show up.
		TestServer.Run (() => Time.time > shown + 10f);
		// The RightArrow took effect: the shown week is the one after today's.
		Assert.Equal (WeekOf (DateTime.Today.AddDays (7)), Scene.SelectADay.WeekLabel.text);
		// Only one set of counts arrived, so the request made while the first retry waited did not
		// add a second.
		Assert.Equal (1, counts.Calls);
		Assert.False (PopUpManager.Instance.ErrorOverlay.activeSelf);
	}
}
