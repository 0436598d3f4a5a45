/*
 * Walks alice through the party screens with TestServer and Display, then reads what the account
 * API stored for the party and its invitees. Most steps are clicks that wait for a state: Top
 * reads the state named on the first line of Display.Show (), and Showing searches the whole dump
 * for a bracketed name or a label's text. Fixed waits in game time (0.1 s after typing, 0.6 s
 * around the invite overlay, 1.1 s after cancelling it) let the screen settle before the next
 * step. Setup parties and preferences go to the API as JSON strings built by hand.
 */
using System;
using System.Globalization;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Creating a party and inviting people, driven like the player, checked through the party API.
public class CreatePartyTests
{
	/// <summary>
	/// The dump's first line is "== " and the top state's name, so Substring (3) keeps only the
	/// name: "== SDMain" gives "SDMain".
	/// </summary>
	static string Top { get { return Display.Show ().Split ('\n')[0].Substring (3); } }

	static bool Showing (string text) { return Display.Show ().Contains (text); }

	static void Click (string name, string top) { TestServer.Click (name, () => Top == top); }

	static void Wait (float seconds)
	{
		float end = Time.time + seconds;
		TestServer.Run (() => Time.time > end);
	}

	static void Type (string name, string text)
	{
		Display.Type (Display.Find (name, 1), text);
		Wait (0.1f);
	}

	static bool Enabled (string name) { return Display.Find (name, 1).GetComponent<BoxCollider> ().enabled; }

	/// <summary>Logs in, opens My Events and clicks NewEvent: the week to pick the day in.</summary>
	static void NewEvent ()
	{
		TestServer.LogIn ("alice@example.com", "alice123");
		Click ("SeeAndDo", "SDMain");
		Click ("MyEvents", "MyEventsState");
		Click ("NewEvent", "SelectDateState");
		TestServer.Run (() => Scene.SelectDate.WeekLabel.text.StartsWith ("Week of"));
	}

	/// <summary>Picks the day (in this week or the next) and the time on the wheels, then Next.</summary>
	static void PickDayAndTime (DateTime when)
	{
		// Today plus 7 minus its weekday is next Sunday, the first day of the next week shown:
		// with today a Thursday (4), that is 3 days on. A day on or after it needs RightArrow
		// first.
		if (when.Date >= DateTime.Today.AddDays (7 - (int) DateTime.Today.DayOfWeek)) TestServer.Click ("RightArrow");
		Click (when.DayOfWeek.ToString (), "SelectTimeState");
		// Hours sit on a 12-hour wheel: hours 0 and 12 both give "12", and hour 13 gives "1". AM
		// or PM is chosen below from Hour < 12.
		TestServer.Click ((when.Hour % 12 == 0 ? 12 : when.Hour % 12).ToString ());
		Display.Click (Display.Find (when.Minute.ToString (), when.Minute <= 12 ? 2 : 1));	//hours 1-12 come first
		Wait (0.1f);
		TestServer.Click (when.Hour < 12 ? "AM" : "PM");
		TestServer.Click ("Next");
	}

	/// <summary>Waits for My Events' week to load, then goes on to the next week if the day lies in it.</summary>
	static void ToMyEventsWeekOf (DateTime day)
	{
		TestServer.Run (() => Showing ("WeekLabel: \"Week of"));
		if (day.Date >= DateTime.Today.AddDays (7 - (int) DateTime.Today.DayOfWeek)) TestServer.Click ("RightArrow");
	}

	/// <summary>Logs in, opens alice's party of that name (starting then) from My Events, then Manage's Invite.</summary>
	static void ManageInvite (string name, DateTime start)
	{
		TestServer.LogIn ("alice@example.com", "alice123");
		Click ("SeeAndDo", "SDMain");
		Click ("MyEvents", "MyEventsState");
		ToMyEventsWeekOf (start);
		// Once My Events has loaded the party, its title shows in brackets. Clicking it waits for
		// the spawned Party(Clone) row, and that row leads to Manage.
		TestServer.Run (() => Showing ("[" + name + "]"));
		TestServer.Click (name, () => Showing ("[Party(Clone)]"));
		Click ("Party(Clone)", "ManageEventState");
		Click ("Invite", "ManageInviteState");
	}

	static void AddInvitee (string name, string email)
	{
		TestServer.Click ("Add", () => Showing ("[OkAddOverlay]"));
		Wait (0.6f);
		Type ("Name", name);
		Type ("Email", email);
		// The wait ends on either outcome. While the overlay stays open, an Error: line must show;
		// once it closes, the list must show "Name (email)", whose closing bracket follows the
		// address. So the same helper serves both refused and accepted invitees.
		TestServer.Click ("OkAddOverlay", () => Showing ("[OkAddOverlay]") ? Showing ("Error:") : Showing (email + ")"));
		Wait (0.6f);
	}

	/// <summary>
	/// Arguments are spliced raw into the JSON object, so args must start with a comma. Only the
	/// response member comes back.
	/// </summary>
	static JsonElement Api (string email, string password, string method, string args)
	{
		string session = TestServer.Session (email, password);
		return TestServer.Post ("/api", "{\"method\":\"" + method + "\",\"session_id\":\"" + session + "\"" + args + "}").GetProperty ("response");
	}

	static JsonElement Invitations (string email, string password)
	{
		// The window runs in UTC from now to nine days on. It covers a party tomorrow and those an
		// hour or two ahead.
		string from = DateTime.UtcNow.ToString ("yyyy-MM-dd HH:mm:ss"), to = DateTime.UtcNow.AddDays (9).ToString ("yyyy-MM-dd HH:mm:ss");
		return Api (email, password, "userParties", ",\"range_start\":\"" + from + "\",\"range_end\":\"" + to + "\",\"status\":\"0\"");
	}

	[Fact]
	public void CreatesAPrivatePartyWithACustomSessionAndInvitesBob ()
	{
		string session = TestServer.Session ("alice@example.com", "alice123");
		// A custom session "evening" holds three mantras, one of them "recorded-1" with Custom
		// difficulty. The agenda checked at the end holds only the other two.
		string prefs = "{\"sessions\":[{\"id\":\"evening\",\"title\":\"Evening\",\"mantras\":[{\"id\":\"beginner-om\",\"difficulty\":\"Beginner\",\"beads\":9,\"malas\":2},"
			+ "{\"id\":\"recorded-1\",\"difficulty\":\"Custom\",\"beads\":1,\"malas\":1},{\"id\":\"advanced-gayatri\",\"difficulty\":\"Advanced\",\"beads\":3,\"malas\":1}]}]}";
		// prefs is serialised once more, so it reaches the server as a JSON string, not an object.
		TestServer.Post ("/api/set_preferences", "{\"session_id\":\"" + session + "\",\"app\":\"universal_meditation\",\"prefs\":" + JsonSerializer.Serialize (prefs) + "}");
		NewEvent ();
		DateTime start = DateTime.Today.AddDays (1).AddHours (10).AddMinutes (30);
		PickDayAndTime (start);
		Assert.Equal ("AddTitleDescriptionState", Top);
		Assert.False (Enabled ("Next"));						//no title yet
		Type ("Title", "Evening calm");
		Type ("Description", "Two mantras");
		Assert.True (Enabled ("Next"));
		Click ("Next", "SelectSessionState");
		TestServer.Run (() => Showing ("[Om]"));				//the Beginner mantras first
		Assert.False (Enabled ("Next"));						//none checked
		AppStateManager.Instance.PopState ();					//out and in again, no level picked: the list is built again
		Click ("Next", "SelectSessionState");
		TestServer.Run (() => Showing ("[Om]"));
		TestServer.Click ("Custom", () => Showing ("[Evening]"));
		TestServer.Click ("Evening");
		Click ("Next", "MakePublicPrivateState");
		TestServer.Click ("Private");
		Click ("Next", "InviteIndividualsState");
		AddInvitee ("Bob", "bob@example.com");
		TestServer.Click ("Next", () => Showing ("[VerifyOk]"));
		Assert.Contains ("DatePeopleInvited: \"10:30am " + start.ToString ("MMMM d, yyyy", CultureInfo.InvariantCulture) + " - 1 invited\"", Display.Show ());
		Wait (0.6f);
		Click ("VerifyOk", "MyEventsState");
		ToMyEventsWeekOf (start);
		TestServer.Run (() => Showing ("[Evening calm]"));		//in My Events

		JsonElement party = Assert.Single (Invitations ("bob@example.com", "bob123").EnumerateArray (), p => p.GetProperty ("name").GetString () == "Evening calm");
		// The id the app kept for the party it created must be the one bob was invited to.
		Assert.Equal (PersistenceManager.Instance.TempPartyID.ToString (), party.GetProperty ("id").GetString ());
		Assert.Equal ("Two mantras", party.GetProperty ("description").GetString ());
		// start_time is stored in UTC as "yyyy-MM-dd HH:mm:ss", so tomorrow at 10:30 local time is
		// compared after conversion.
		Assert.Equal (start.ToUniversalTime ().ToString ("yyyy-MM-dd HH:mm:ss"), party.GetProperty ("start_time").GetString ());
		Assert.Equal ("false", party.GetProperty ("public").GetString ());
		Assert.Equal ("4", party.GetProperty ("difficulty").GetString ());	//Custom
		Assert.Equal ("60", party.GetProperty ("duration").GetString ());	//2 s x 9 x 2 + 8 s x 3 x 1
		Assert.Equal ("101", party.GetProperty ("created_by_user_id").GetString ());
		// The agenda numbers the mantras from 0 as object keys and adds each title and
		// clip_length. It leaves recorded-1 out, which matches the 60 s above.
		Assert.Equal ("{\"session_mantras\":{"
			+ "\"0\":{\"id\":\"beginner-om\",\"difficulty\":\"Beginner\",\"title\":\"Om\",\"beads\":9,\"malas\":2,\"clip_length\":2},"
			+ "\"1\":{\"id\":\"advanced-gayatri\",\"difficulty\":\"Advanced\",\"title\":\"Gayatri\",\"beads\":3,\"malas\":1,\"clip_length\":8}}}", party.GetProperty ("agenda").GetString ());
	}

	[Fact]
	public void ManageInviteAddsInviteesToAnExistingParty ()
	{
		DateTime start = DateTime.Now.AddHours (1);
		// The party is made through the API, starting an hour ahead in UTC, and its id comes back
		// in party. Bob is invited to it before the screen opens.
		int id = Api ("alice@example.com", "alice123", "partyCreate", ",\"name\":\"Shared\",\"start_time\":\"" + start.ToUniversalTime ().ToString ("yyyy-MM-dd HH:mm:ss") + "\",\"public\":\"false\"").GetProperty ("party").GetInt32 ();
		Api ("alice@example.com", "alice123", "rsvpCreate", ",\"party\":\"" + id + "\",\"email\":\"bob@example.com\"");
		ManageInvite ("Shared", start);
		TestServer.Run (() => Showing ("Bob (bob@example.com)"));
		// Bob was invited on the server before the list loaded, so his row has no Delete. Carol,
		// only added here, can still be removed.
		Assert.False (Display.Find ("bob@example.com", 1).transform.Find ("Delete").gameObject.activeSelf);
		AddInvitee ("Carol", "carol@example.com");
		Assert.True (Display.Find ("carol@example.com", 1).transform.Find ("Delete").gameObject.activeSelf);
		// Invite on ManageInviteState sends the new invitees and goes back to ManageEventState.
		// The half second passes before the API is read.
		Click ("Invite", "ManageEventState");
		Wait (0.5f);
		Assert.Contains (Invitations ("carol@example.com", "carol123").EnumerateArray (), p => p.GetProperty ("id").GetString () == id.ToString ());
		Assert.Equal (3, Api ("alice@example.com", "alice123", "userListForParty", ",\"party\":\"" + id + "\"").GetArrayLength ());
		Click ("Invite", "ManageInviteState");					//again: Carol is a guest now, not to be deleted or invited again
		TestServer.Run (() => Showing ("Carol (carol@example.com)"));
		Assert.False (Display.Find ("carol@example.com", 1).transform.Find ("Delete").gameObject.activeSelf);
	}

	[Fact]
	public void ManageInviteTakesAnEmailInCapitalsOnceAndDeletesIt ()
	{
		DateTime start = DateTime.Now.AddHours (2);						//an hour of its own in My Events
		Api ("alice@example.com", "alice123", "partyCreate", ",\"name\":\"Capitals\",\"start_time\":\"" + start.ToUniversalTime ().ToString ("yyyy-MM-dd HH:mm:ss") + "\",\"public\":\"false\"");
		ManageInvite ("Capitals", start);
		AddInvitee ("Carol", "Carol@Example.com");
		AddInvitee ("Nora", "nosub@example.com");				//the list is loaded again
		// Carol's address, typed with capitals, is stored in lower case, and alice's own address
		// comes first in this list.
		Assert.Equal (new[] { "alice@example.com", "carol@example.com", "nosub@example.com" }, PersistenceManager.Instance.IndividualEmails);
		// Delete is found under Carol's row by her address as typed. The row is gone before Invite
		// is clicked, so she never gets the invitation.
		Display.Click (Display.Find ("Carol@Example.com", 1).transform.Find ("Delete").gameObject);
		TestServer.Run (() => !Showing ("Carol@Example.com"));
		Click ("Invite", "ManageEventState");
		Wait (0.5f);
		Assert.DoesNotContain (Invitations ("carol@example.com", "carol123").EnumerateArray (), p => p.GetProperty ("name").GetString () == "Capitals");
	}

	[Fact]
	public void InviteesMustBeRegisteredOthersAndNew ()
	{
		TestServer.LogIn ("alice@example.com", "alice123");
		// Pushing the invite screen straight onto the stack skips the date, title and session
		// steps.
		AppStateManager.Instance.PushState (Scene.Invite.gameObject);
		AddInvitee ("Me", "alice@example.com");
		Assert.Equal ("You can not invite yourself.\nYou're already planning on going!", PopUpManager.Instance.ErrorLabel.text);
		TestServer.Click ("OK");
		TestServer.Click ("CancelAddOverlay");
		Wait (1.1f);
		AddInvitee ("Nobody", "nobody@example.com");
		Assert.Equal ("That user is not a registered user \n with Useful Health Tools.", PopUpManager.Instance.ErrorLabel.text);
		TestServer.Click ("OK");
		TestServer.Click ("CancelAddOverlay");
		Wait (1.1f);
		AddInvitee ("Bob", "bob@example.com");
		AddInvitee ("Carol", "carol@example.com");
		// This address differs from Bob's only in case, and it is still refused as already
		// invited.
		AddInvitee ("Bobby", "BOB@example.com");
		Assert.Equal ("That user has already been invited.", PopUpManager.Instance.ErrorLabel.text);
		TestServer.Click ("OK");
		TestServer.Click ("CancelAddOverlay");
		Wait (1.1f);
		TestServer.Click ("Delete", () => !Showing ("bob@example.com"));
		// With Bob deleted, only Carol is left. No address of alice's is in the list here.
		Assert.Equal (new[] { "carol@example.com" }, PersistenceManager.Instance.IndividualEmails);
		Assert.True (Showing ("Carol (carol@example.com)"));
		AppStateManager.Instance.PopState ();						//out and in again: one row each
		AppStateManager.Instance.PushState (Scene.Invite.gameObject);
		Wait (0.6f);
		Assert.Single (Display.Show ().Split ('\n'), line => line.Contains ("Carol (carol@example.com)"));
	}

	[Fact]
	public void WeeksPastDaysAndAStartTooCloseToNow ()
	{
		NewEvent ();
		string week = Scene.SelectDate.WeekLabel.text;
		DateTime today = DateTime.Today;
		foreach (GameObject day in Scene.SelectDate.ConstDaysOfTheWeek)
		{
			DateButton date = day.GetComponent<DateButton> ();
			// Each day of the current week is clickable only from today on; past days have their
			// collider off.
			Assert.Equal (new DateTime (date.Year, date.Month, date.Day) >= today, day.GetComponent<BoxCollider> ().enabled);
		}
		TestServer.Click ("RightArrow");
		Assert.NotEqual (week, Scene.SelectDate.WeekLabel.text);
		// In the next week, only the days up to a week from today stay open. With today a
		// Wednesday (3), that is Sunday to Wednesday, 4 days.
		Assert.Equal ((int) today.DayOfWeek + 1, Scene.SelectDate.ConstDaysOfTheWeek.FindAll (d => d.GetComponent<BoxCollider> ().enabled).Count);
		TestServer.Click ("LeftArrow");
		Assert.Equal (week, Scene.SelectDate.WeekLabel.text);

		DateTime now = DateTime.Now;
		// The picked time is six minutes ahead, too close to pass. 14:20 gives 14:26, and 14:57
		// gives 15:03 because 63 minutes roll into the next hour. 23:57 is held at 23:59 so it
		// stays in the same day.
		PickDayAndTime (now.Date.AddHours (now.Hour).AddMinutes (now.Minute > 54 && now.Hour < 23 ? now.Minute + 6 : Math.Min (now.Minute + 6, 59)));	//near an hour's end: the next hour
		Assert.True (Showing ("Error: \"Start time must be more than six | minutes after current time.\""));
		Assert.Equal ("SelectTimeState", Top);
	}

	[Fact]
	public void AWeekIsNamedByItsSunday ()
	{
		NewEvent ();
		Func<int, DateButton> day = i => Scene.SelectDate.ConstDaysOfTheWeek[i].GetComponent<DateButton> ();
		while (day (0).Month == day (6).Month) TestServer.Click ("RightArrow");	//to a week across two months
		Assert.Equal ("Week of " + new DateTime (day (0).Year, day (0).Month, day (0).Day).ToString ("MMMM d, yyyy", CultureInfo.InvariantCulture), Scene.SelectDate.WeekLabel.text);
	}
}
