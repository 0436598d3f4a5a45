/*
 * Solo tests log carol in and open a mantra by its id. Party tests have bob create a party through
 * the API that starts four seconds ahead, with alice joined and accepted, before alice's app logs
 * in and counts down. Progress is read from labels found by name, such as CurrentBeads and
 * CurrentMala, and from AudioManager's currentBead. A finished practice shows Done and sends a
 * workoutDidEnd event, read back here with get_log; party tests also read the RSVPs that bob's
 * session sees.
 */
using System;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Mantra practice and the See & Do party session, driven as the player drives them.
public class MantraTests
{
	static string Text (string name) { return Display.Find (name, 1).GetComponent<UILabel> ().text; }

	static bool Shown (string name) { return GameObject.Find (name) != null; }

	static MantraState Mantra { get { return GameObject.Find ("MantraState(Clone)").GetComponent<MantraState> (); } }

	/// <summary>
	/// Display.Show () starts with "== " and the top state's name on a line of its own.
	/// </summary>
	static bool Top (string name) { return Display.Show ().StartsWith ("== " + name + "\n"); }

	static void Practise (string id)
	{
		TestServer.LogIn ("carol@example.com", "carol123");
		TestServer.Click ("Mantra", () => Shown ("MantraSelectState"));
		Assert.False (PopUpManager.Instance.StatusOverlay.activeSelf);
		// Clicking the mantra waits for Resume, the button that starts it.
		TestServer.Click (id, () => Shown ("Resume"));
	}

	static void Drag ()
	{
		Display.Drag (Display.Find ("RightBead", 1));
		TestServer.Run (() => true);
	}

	static JsonElement Api (string session, string method, string args)
	{
		// Unlike the party tests' helper, the comma is added here, so args start with a member
		// name.
		return TestServer.Post ("/api", "{\"method\":\"" + method + "\",\"session_id\":\"" + session + "\"," + args + "}").GetProperty ("response");
	}

	static JsonElement[] Log (string email, string password)
	{
		// A range from 2000 to 2100 takes in every event of the account.
		return TestServer.Post ("/api/get_log", "{\"session_id\":\"" + TestServer.Session (email, password) + "\",\"start\":\"2000-1-1 00:00\",\"end\":\"2100-1-1 23:59\"}").GetProperty ("events").EnumerateArray ().ToArray ();
	}

	const string Om = "{\"id\":\"beginner-om\",\"difficulty\":\"Beginner\",\"title\":\"Om\",\"beads\":9,\"malas\":1}";
	const string OmShanti = "{\"id\":\"beginner-om-shanti\",\"difficulty\":\"Beginner\",\"title\":\"Om Shanti\",\"beads\":12,\"malas\":1}";

	// Bob's party of these mantras starting in a few seconds, which alice has joined; alice's app then logs in.
	static int JoinedParty (string agenda)
	{
		string bob = TestServer.Session ("bob@example.com", "bob123"), alice = TestServer.Session ("alice@example.com", "alice123");
		// Four seconds ahead in UTC gives the count down time to show before the start.
		string start = DateTime.UtcNow.AddSeconds (4).ToString ("yyyy-MM-dd HH:mm:ss");
		// The agenda goes as a JSON string, and the party id comes back in party.
		int party = Api (bob, "partyCreate", "\"name\":\"Dawn\",\"start_time\":\"" + start + "\",\"difficulty\":\"1\",\"agenda\":" + JsonSerializer.Serialize (agenda)).GetProperty ("party").GetInt32 ();
		// partyJoin answers with an rsvp, which rsvpRespond then answers with response 1.
		string rsvp = Api (alice, "partyJoin", "\"party\":\"" + party + "\"").GetProperty ("rsvp").ToString ();
		Api (alice, "rsvpRespond", "\"rsvp\":\"" + rsvp + "\",\"response\":\"1\"");
		TestServer.LogIn ("alice@example.com", "alice123");
		// Returns once the count down label shows a value.
		TestServer.Run (() => Shown ("CountDownLabel") && Text ("CountDownLabel") != "");
		return party;
	}

	static JsonElement[] Rsvps (int party)
	{
		return Api (TestServer.Session ("bob@example.com", "bob123"), "rsvpListParty", "\"party\":\"" + party + "\"").EnumerateArray ().ToArray ();
	}

	[Fact]
	public void AutomaticModeCountsABeadPerClipThroughTheMalasToTheCompletionAndTheLog ()
	{
		Practise ("beginner-so-ham");
		Assert.Equal ("Manual", Text ("SettingState"));
		// Gear switches the mode from Manual to Automatic, and Resume starts counting.
		TestServer.Click ("Gear");
		TestServer.Click ("Resume");
		Assert.Equal ("Automatic", Text ("SettingState"));
		Assert.Equal ("0", Text ("CurrentBeads"));
		TestServer.Run (() => Text ("CurrentBeads") == "1");
		float oneBead = Time.time;
		TestServer.Run (() => Text ("CurrentBeads") == "2");
		Assert.InRange (Time.time - oneBead, 2.4f, 2.7f);		//So Ham's clip
		Assert.Equal ("1", Text ("CurrentMala"));
		// When CurrentMala turns 2, the beads still read 9; then they drop to 0, and the second
		// mala ends in Done.
		TestServer.Run (() => Text ("CurrentMala") == "2", 20);
		Assert.Equal ("9", Text ("CurrentBeads"));
		TestServer.Run (() => Text ("CurrentBeads") == "0");
		TestServer.Run (() => Shown ("Done"), 20);
		Assert.Equal ("2", Text ("CurrentMala"));
		Assert.Equal ("So Ham", Text ("CompletedTitle"));
		TestServer.Run (() => PopUpManager.Instance.StatusLabel.text == "Success");

		// The newest event has the highest id.
		JsonElement workout = Log ("carol@example.com", "carol123").OrderBy (e => e.GetProperty ("id").GetInt32 ()).Last ();
		Assert.Equal ("workoutDidEnd", workout.GetProperty ("name").GetString ());
		Assert.True ((DateTime.Now - DateTime.Parse (workout.GetProperty ("timestamp").GetString ())).TotalSeconds < 30);
		Assert.Equal ("So Ham", workout.GetProperty ("data").GetProperty ("title").GetString ());
		Assert.Equal ("Beginner", workout.GetProperty ("data").GetProperty ("difficulty").GetString ());
		Assert.Equal (9, workout.GetProperty ("data").GetProperty ("beads").GetInt32 ());
		Assert.Equal (2, workout.GetProperty ("data").GetProperty ("malas").GetInt32 ());
		Assert.True (workout.GetProperty ("data").GetProperty ("duration").GetInt32 () >= 0);

		TestServer.Click ("Done", () => Shown ("MantraSelectState") && !Shown ("MantraComplete(Clone)"));
	}

	[Fact]
	public void ManualModeCountsADraggedBeadOnlyOnceItsClipHasPlayedAndGearGoesAutomatic ()
	{
		Practise ("beginner-om");
		TestServer.Click ("Resume");
		// In manual mode a drag starts the next bead's clip, but the count moves only at the drag
		// after that clip has played: the first drag gives 0, the second 1 and the third 2.
		Drag ();
		Assert.Equal ("0", Text ("CurrentBeads"));			//the clip is still playing
		TestServer.Run (() => AudioManager.Instance.currentBead == 1);
		float ended = Time.time;
		TestServer.Run (() => Time.time > ended + 1f);
		Assert.Equal ("0", Text ("CurrentBeads"));			//manual: the clip's end counts nothing
		Drag ();
		Assert.Equal ("1", Text ("CurrentBeads"));
		TestServer.Run (() => AudioManager.Instance.currentBead == 2);
		Drag ();
		Assert.Equal ("2", Text ("CurrentBeads"));

		TestServer.Click ("Gear");
		Assert.Equal ("Automatic", Text ("SettingState"));
		// Once automatic, each played clip adds a bead, 3 and then 4, whatever the drag between
		// them.
		TestServer.Run (() => Text ("CurrentBeads") == "3");
		Drag ();
		Assert.Equal ("3", Text ("CurrentBeads"));			//automatic: a drag counts nothing
		TestServer.Run (() => Text ("CurrentBeads") == "4");
	}

	[Fact]
	public void ManualModeCountsTheDraggedBeadsOfAMalaToTheCompletion ()
	{
		Practise ("beginner-om");
		TestServer.Click ("Resume");
		for (int bead = 1; bead <= 9; bead++)
		{
			// Each drag waits until AudioManager has reached that bead, so no drag comes before
			// its clip.
			TestServer.Run (() => AudioManager.Instance.currentBead == bead);
			Drag ();
		}
		TestServer.Run (() => Shown ("Done"));
		Assert.Equal ("Om", Text ("CompletedTitle"));
	}

	[Fact]
	public void PauseHoldsTheBeadsResumeGoesOnAndStopStartsAgain ()
	{
		Practise ("beginner-om");
		TestServer.Click ("Gear");
		TestServer.Click ("Resume", () => Text ("CurrentBeads") == "1");
		TestServer.Click ("Pause");
		Assert.True (Shown ("MantraPaused"));
		float paused = Time.time;
		TestServer.Run (() => Time.time > paused + 5f);
		Assert.Equal ("1", Text ("CurrentBeads"));
		TestServer.Click ("Resume", () => Text ("CurrentBeads") == "2");
		Assert.False (Shown ("MantraPaused"));
		TestServer.Click ("Pause");
		TestServer.Click ("Stop");
		// Stop resets both the label and AudioManager's bead to 0 and brings back Resume in place
		// of Stop. Resume then counts from 1 again.
		Assert.Equal ("0", Text ("CurrentBeads"));
		Assert.Equal (0, AudioManager.Instance.currentBead);
		Assert.True (Shown ("Resume"));
		Assert.False (Shown ("Stop"));
		TestServer.Click ("Resume", () => Text ("CurrentBeads") == "1");
	}

	[Fact]
	public void FlameAndTitleSwapPlaces ()
	{
		Practise ("beginner-om");
		// Title and Flame take turns as the clickable one, and each click waits for ReadyToLerp.
		// After the Flame click the title sits above the flame and the affirmation shows; the
		// Title click puts them back.
		Assert.False (Display.Find ("Title", 1).GetComponent<BoxCollider> ().enabled);
		TestServer.Click ("Flame", () => Mantra.ReadyToLerp);
		Assert.True (Display.Find ("Title", 1).GetComponent<BoxCollider> ().enabled);
		Assert.False (Display.Find ("Flame", 1).GetComponent<BoxCollider> ().enabled);
		Assert.True (Mantra.Affirmative.enabled);
		Assert.Equal ("I am here, now.", Mantra.Affirmative.text);
		Assert.True (Mantra.LerpTitle.transform.position.y > Mantra.LerpFlame.transform.position.y);
		TestServer.Click ("Title", () => Mantra.ReadyToLerp);
		Assert.True (Display.Find ("Flame", 1).GetComponent<BoxCollider> ().enabled);
		Assert.False (Mantra.Affirmative.enabled);
		Assert.True (Mantra.LerpTitle.transform.position.y < Mantra.LerpFlame.transform.position.y);
	}

	[Fact]
	public void AJoinedPartyCountsDownPlaysItsMantrasInTurnAndEndsInTheLog ()
	{
		int party = JoinedParty ("{\"session_mantras\":{\"0\":" + Om + ",\"1\":" + OmShanti + "}}");
		Assert.False (Shown ("Resume"));
		Assert.Equal ("Om", Text ("MantraTitle"));
		// The party starts four seconds after it was made, so between 1 and 4 seconds are left to
		// count.
		Assert.InRange (int.Parse (Text ("CountDownLabel")), 1, 4);
		TestServer.Run (() => !Shown ("CountDown"));
		Assert.True (DateTime.Now.Add (PersistenceManager.Instance.Offset) >= PersistenceManager.Instance.currentPartyDate);		//not a second early
		Assert.Equal (0, AudioManager.Instance.currentBead);
		TestServer.Run (() => Text ("CurrentBeads") == "1", 10);
		Assert.True (DateTime.Now.Add (PersistenceManager.Instance.Offset) > PersistenceManager.Instance.currentPartyDate.AddSeconds (-1));
		// Om's 9 beads are followed by Om Shanti, with 12 beads on MaxBeads.
		TestServer.Run (() => Text ("MantraTitle") == "Om Shanti", 20);
		Assert.Equal ("12", Text ("MaxBeads"));
		TestServer.Run (() => Shown ("Done"), 30);
		// The completion is titled with the party's name, not a mantra's.
		Assert.Equal ("Dawn", Text ("CompletedTitle"));
		Assert.Equal ("1", Rsvps (party).Single (r => r.GetProperty ("email").GetString () == "alice@example.com").GetProperty ("arrived").GetString ());
		TestServer.Run (() => PopUpManager.Instance.StatusLabel.text == "Success");
		JsonElement workout = Log ("alice@example.com", "alice123").OrderBy (e => e.GetProperty ("id").GetInt32 ()).Last ();
		Assert.Equal ("Dawn", workout.GetProperty ("data").GetProperty ("title").GetString ());
		// One mala each: 9 beads of Om and 12 of Om Shanti make 21.
		Assert.Equal (21, workout.GetProperty ("data").GetProperty ("beads").GetInt32 ());

		TestServer.Click ("Done", () => Top ("MainState") && !Shown ("MantraState(Clone)"));
		Assert.False (PersistenceManager.Instance.SeeAndDoSessionReady);
	}

	[Fact]
	public void StopDuringAPartyAsksToConfirmAndLeavingRemovesTheUserFromIt ()
	{
		int party = JoinedParty (Om);
		// During a party, Stop opens a confirmation. No keeps the mantra screen, while Yes leaves
		// for MainState and takes alice's RSVP off the party.
		TestServer.Click ("Stop", () => Shown ("ConfirmOverlay"));
		TestServer.Click ("No");
		Assert.True (Top ("MantraState(Clone)"));
		Assert.False (Shown ("ConfirmOverlay"));
		TestServer.Click ("Stop", () => Shown ("ConfirmOverlay"));
		TestServer.Click ("Yes", () => Top ("MainState") && !Shown ("MantraState(Clone)"));
		Assert.DoesNotContain (Rsvps (party), r => r.GetProperty ("email").GetString () == "alice@example.com");
		Assert.False (PersistenceManager.Instance.SeeAndDoSessionReady);
		Assert.False (Shown ("ErrorOverlay"));
	}

	[Fact]
	public void AFailedLeaveStillEndsTheSessionWithAnError ()
	{
		int party = JoinedParty (Om);
		string alice = TestServer.Session ("alice@example.com", "alice123");
		// Alice's RSVP is first answered with -1 through the API, so leaving from the app fails.
		// Yes still returns to MainState and ends the session, with an error overlay.
		Api (alice, "rsvpRespond", "\"rsvp\":\"" + Api (alice, "rsvpForParty", "\"party\":\"" + party + "\"").GetProperty ("rsvp") + "\",\"response\":\"-1\"");
		// Waits for any screen change to finish before Stop is clicked.
		TestServer.Run (() => !AppStateManager.Instance.Transitioning);
		TestServer.Click ("Stop", () => Shown ("ConfirmOverlay"));
		TestServer.Click ("Yes", () => Shown ("ErrorOverlay"));
		Assert.True (Top ("MainState"));
		Assert.False (PersistenceManager.Instance.SeeAndDoSessionReady);
	}
}
