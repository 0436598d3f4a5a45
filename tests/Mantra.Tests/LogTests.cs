/*
 * Each test posts its practices through send_event, logs the app in, opens the Log screen and
 * finds what it spawned by name with GameObject.Find. A practice shows as an icon named by its
 * title. The icon's parent is a day slot such as "TuesdaySpawn", and that slot's parent is the
 * FieldManager row for the hour; Row and TimeOf climb this chain. Labels are compared in English,
 * with month names from the invariant culture. Times are given as hours after midnight of Today or
 * of a Sunday: 15.33 is 15:19:48, shown as "3 pm".
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

// The practice log, driven like the player: practices are logged in the account API beforehand, as the mantra
// completion sends them ("workoutDidEnd" events), and each test uses its own hours so that they do not meet.
public class LogTests
{
	static readonly DateTime Today = DateTime.Today;
	/// <summary>
	/// The Sunday that starts this week: for a Thursday (4), four days back. Both values are fixed
	/// when the class is first used.
	/// </summary>
	static readonly DateTime Sunday = Today.AddDays (-(int) Today.DayOfWeek);

	static LogState Log { get { return Scene.Main.Log.GetComponent<LogState> (); } }

	static GameObject Seen (string name) { return GameObject.Find (name); }

	static void Practice (string email, string password, DateTime time, string title, string difficulty, int party = 0)
	{
		string session = TestServer.Session (email, password);
		string practice = "{\"name\":\"workoutDidEnd\",\"timestamp\":\"" + time.ToString ("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
			+ "\",\"data\":{\"title\":\"" + title + "\",\"difficulty\":\"" + difficulty + "\",\"beads\":108,\"malas\":2,\"position\":\"Sitting\",\"party\":" + party + "}}";
		string body = "{\"session_id\":\"" + session + "\",\"app\":\"universal_meditation\",\"data\":" + practice + "}";
		Assert.Equal ("", TestServer.Post ("/api/send_event", body).GetProperty ("error").GetString ());
	}

	static void OpenLog (string shown = null)
	{
		// The click waits until the screen change is over and the status overlay is gone. If a
		// title is given, it also waits for that icon to exist, so the log has loaded.
		TestServer.Click ("Log", () => !AppStateManager.Instance.Transitioning && !PopUpManager.Instance.StatusOverlay.activeSelf && (shown == null || Seen (shown) != null));
	}

	static Note NoteRow (string title) { return Log.NoteFieldButtons.Find (row => row.GetComponent<Note> ().thisTitle.text == title).GetComponent<Note> (); }

	static void EditNote (string title)
	{
		TestServer.Click (title, () => Seen ("EditNote(Clone)") != null);
		Display.Click (NoteRow (title).gameObject);
		// NoteInput(Clone) counts as open only once its scale has grown to at least 1; only then
		// is anything typed into it.
		TestServer.Run (() => Seen ("NoteInput(Clone)") != null && Seen ("NoteInput(Clone)").transform.localScale.x >= 1f);
	}

	static FieldManager Row (string icon) { return Seen (icon).transform.parent.parent.GetComponent<FieldManager> (); }

	static string TimeOf (string icon)
	{
		FieldManager row = Row (icon);
		// The row's label for a day is named like the slot with Time in place of Spawn, so
		// "TuesdaySpawn" reads "TuesdayTime".
		return row.DaysOfTheWeek.Find (time => time.name == Seen (icon).transform.parent.name.Replace ("Spawn", "Time")).GetComponent<UILabel> ().text;
	}

	static string Month (DateTime date) { return CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName (date.Month); }

	[Fact]
	public void TheWeekShowsEachPracticeAtItsDayAndHourAndTheArrowsChangeTheWeek ()
	{
		DateTime lastSunday = Sunday.AddDays (-7);
		Practice ("carol@example.com", "carol123", Today.AddHours (15.33), "Shanti", "Beginner");
		// A practice logged with party 7 comes from a See & Do session, which its Note below
		// reports as not a mantra note.
		Practice ("carol@example.com", "carol123", lastSunday.AddHours (7.17), "Aum", "Intermediate", 7);
		Practice ("carol@example.com", "carol123", lastSunday.AddDays (2).AddHours (7.5), "Ram", "Advanced");
		// Ram at 7:30 and Seven at 7:45 fall on the same day and hour, so they share one slot.
		Practice ("carol@example.com", "carol123", lastSunday.AddDays (2).AddHours (7.75), "Seven", "Guided");
		TestServer.LogIn ("carol@example.com", "carol123");
		OpenLog ("Shanti");

		Assert.Equal ("Week of " + Month (Sunday) + " " + Sunday.Day + ", " + Sunday.Year, Log.WeekLabel.text);
		Assert.Equal (Today.DayOfWeek + "Spawn", Seen ("Shanti").transform.parent.name);
		Assert.Equal ("3 pm", TimeOf ("Shanti"));

		TestServer.Click ("LeftArrow", () => Seen ("Ram") != null);
		Assert.Equal ("Week of " + Month (lastSunday) + " " + lastSunday.Day + ", " + lastSunday.Year, Log.WeekLabel.text);
		Assert.Null (Seen ("Shanti"));
		Assert.Same (Row ("Aum"), Row ("Ram"));					//one hour, one row
		Assert.Same (Row ("Ram"), Row ("Seven"));
		Assert.Equal ("SundaySpawn", Seen ("Aum").transform.parent.name);
		Assert.Same (Seen ("Ram").transform.parent, Seen ("Seven").transform.parent);
		Assert.Equal ("TuesdaySpawn", Seen ("Ram").transform.parent.name);
		Assert.Equal ("7 am", TimeOf ("Aum"));
		Assert.Equal ("7 am", TimeOf ("Ram"));
		Assert.False (Seen ("Aum").GetComponent<Note> ().MantraNote);	//a See & Do session
		Assert.True (Seen ("Ram").GetComponent<Note> ().MantraNote);

		TestServer.Click ("RightArrow", () => Seen ("Shanti") != null);
		Assert.Null (Seen ("Ram"));
	}

	[Fact]
	public void PracticesFallInRowsByHourWithTwelveAmAndPmApart ()
	{
		// Three weeks back and three days on: the Wednesday three LeftArrow clicks away.
		DateTime wednesday = Sunday.AddDays (-21 + 3);
		Practice ("carol@example.com", "carol123", wednesday.AddHours (13.08), "One", "Beginner");
		Practice ("carol@example.com", "carol123", wednesday.AddHours (12.5), "Noon", "Beginner");
		Practice ("carol@example.com", "carol123", wednesday.AddHours (10.08), "Morning", "Beginner");
		Practice ("carol@example.com", "carol123", wednesday.AddHours (0.25), "Night", "Beginner");
		Practice ("carol@example.com", "carol123", wednesday.AddHours (9.08), "NineAm", "Beginner");
		Practice ("carol@example.com", "carol123", wednesday.AddHours (21.08), "NinePm", "Beginner");
		TestServer.LogIn ("carol@example.com", "carol123");
		OpenLog ();
		TestServer.Click ("LeftArrow");
		TestServer.Click ("LeftArrow");
		TestServer.Click ("LeftArrow", () => Seen ("Night") != null);

		// Icons are listed in the order of the day, and each row is expected below the one before,
		// though the practices were posted out of order. 0.25 h gives 12 am and 12.5 h gives 12
		// pm, two separate rows with 10 am between them.
		string[] icons = { "Night", "NineAm", "Morning", "Noon", "One", "NinePm" };
		string[] times = { "12 am", "9 am", "10 am", "12 pm", "1 pm", "9 pm" };
		for (int i = 0; i < icons.Length; i++)
		{
			Assert.Equal ("WednesdaySpawn", Seen (icons[i]).transform.parent.name);
			Assert.Equal (times[i], TimeOf (icons[i]));
			if (i > 0) Assert.True (Log.FieldButtons.IndexOf (Row (icons[i - 1]).gameObject) < Log.FieldButtons.IndexOf (Row (icons[i]).gameObject));
		}
	}

	[Fact]
	public void TheMonthViewIsAGridOf42DaysAndItsArrowsChangeTheMonth ()
	{
		DateTime last = new DateTime (Today.Year, Today.Month, 1).AddMonths (-1);
		Practice ("carol@example.com", "carol123", last.AddDays (19).AddHours (18), "Soham", "Custom");
		// Four practices fall on the fifth day, at 6:00, 6:06, 6:12 and 6:18, so that day's cell
		// holds more than three.
		for (int i = 0; i < 4; i++) Practice ("carol@example.com", "carol123", last.AddDays (4).AddHours (6 + i * 0.1), "Many", "Beginner");
		TestServer.LogIn ("carol@example.com", "carol123");
		OpenLog ();
		// The toggle is clicked under the French culture, and its label is still expected in
		// English.
		TestServer.InCulture ("fr-FR", () => TestServer.Click ("ToggleMonthWeek", () => Seen ("LeftArrow") == null));	//a device in French
		Assert.Equal ("View Week Log", Log.ViewLabel.text);
		Assert.Null (Seen ("LeftArrow"));

		for (DateTime month = new DateTime (Today.Year, Today.Month, 1); month >= last; month = month.AddMonths (-1))
		{
			Assert.Equal (Month (month) + " " + month.Year, Log.MonthLabel.text);
			// The grid starts at the Sunday on or before the 1st. A month beginning on a Wednesday
			// (3) starts three days earlier, and those three cells are not white.
			DateTime start = month.AddDays (-(int) month.DayOfWeek);
			Assert.Equal (42, Log.Days.Count);
			for (int i = 0; i < 42; i++)
			{
				Assert.Equal (start.AddDays (i).Day.ToString (), Log.Days[i].GetComponent<UILabel> ().text);
				Assert.Equal (start.AddDays (i).Month == month.Month, Log.Days[i].GetComponent<UILabel> ().color == Color.white);
			}
			// Months are checked down to last month only, stepping back with the month arrow until
			// Soham, in last month, appears.
			if (month > last) TestServer.Click ("LogMonthLeftArrow", () => Seen ("Soham") != null);
		}

		int first = (int) last.DayOfWeek;
		// Cell first plus 19 is day 20 of last month, which holds Soham's icon.
		Assert.Same (Log.DayNumbers[first + 19].transform, Seen ("Soham").transform.parent);
		string fifth = Log.DayNumbers[first + 4].name;
		Assert.Equal ("4", Seen (fifth + "/" + fifth).GetComponent<UILabel> ().text);	//more than three: their number
		Assert.Null (Seen ("Many"));
	}

	[Fact]
	public void ANoteOfAWeekOfTwoMonthsListsItsOwnDayAndTheArrowsGoOnFromThatWeek ()
	{
		DateTime sunday = Sunday.AddDays (-7);
		while (sunday.Month == sunday.AddDays (6).Month) sunday = sunday.AddDays (-7);
		DateTime saturday = sunday.AddDays (6);
		Practice ("carol@example.com", "carol123", saturday.AddHours (4.25), "Split", "Beginner");
		// MonthAgo shares Split's day of the month, one month earlier, and must not show in
		// Split's note list.
		Practice ("carol@example.com", "carol123", saturday.AddMonths (-1).AddHours (4.5), "MonthAgo", "Beginner");
		TestServer.LogIn ("carol@example.com", "carol123");
		OpenLog ();
		for (int i = (Sunday - sunday).Days / 7; i > 0; i--) TestServer.Click ("LeftArrow");
		TestServer.Click ("Split", () => Seen ("EditNote(Clone)") != null);
		Assert.Contains (Log.NoteFieldButtons, row => row.GetComponent<Note> ().thisTitle.text == "Split");
		Assert.DoesNotContain (Log.NoteFieldButtons, row => row.GetComponent<Note> ().thisTitle.text == "MonthAgo");
		TestServer.Click ("NoteViewCancel", () => Seen ("NoteViewCancel") == null);
		TestServer.Click ("RightArrow");
		sunday = sunday.AddDays (7);
		// RightArrow after the note moves on from the week shown, not from the current one.
		Assert.Equal ("Week of " + Month (sunday) + " " + sunday.Day + ", " + sunday.Year, Log.WeekLabel.text);
	}

	[Fact]
	public void APracticeOpensItsNoteAndAnEditedDescriptionIsKeptAfterReopeningAndOnTheNextLoad ()
	{
		Practice ("carol@example.com", "carol123", Today.AddHours (17.67), "Edited", "Advanced");
		TestServer.LogIn ("carol@example.com", "carol123");
		OpenLog ("Edited");

		EditNote ("Edited");
		Assert.Equal (Month (Today) + " " + Today.Day + ", " + Today.Year, Log.NoteDate.text);
		// 17.67 h is 17:40:12, shown to the minute as 5:40 pm.
		Assert.Equal ("5:40 pm", NoteRow ("Edited").thisTime.text);
		// Difficulty, malas and beads come from Practice, which posts every practice with 2 malas
		// of 108 beads.
		Assert.Equal ("Advanced \n2 Malas 108 Beads", NoteRow ("Edited").DifficultyAndMalasBeads.text);
		Display.Type (Display.Find ("Description", 1), "Calm and steady");
		TestServer.Click ("LogNoteInputOk", () => Seen ("LogNoteInputOk") == null);
		TestServer.Click ("NoteViewCancel", () => Seen ("NoteViewCancel") == null);
		TestServer.Click ("Back", () => !AppStateManager.Instance.Transitioning);

		foreach (bool nextLoad in new[] { false, true })
		{
			if (nextLoad)
			{
				// The second pass restarts the app keeping its stored preferences and waits for
				// the automatic log-in. So the edited description must outlast a restart.
				TestServer.StartApp (keepPrefs: true);
				TestServer.Run (() => PersistenceManager.Instance.LoggedIn && !PopUpManager.Instance.StatusOverlay.activeSelf);
			}
			OpenLog ("Edited");
			EditNote ("Edited");
			Assert.Equal ("Calm and steady", Log.NoteDescription.text);
			Assert.Equal ("Sitting", NoteRow ("Edited").Position);
		}
	}

	[Fact]
	public void WithoutAConnectionTheLogShowsWhatWasStoredWithItsMessage ()
	{
		Practice ("bob@example.com", "bob123", Today.AddHours (20.17), "Stored", "Beginner");
		TestServer.LogIn ("bob@example.com", "bob123");
		// Opening the log once while connected stores the practice before the restart.
		OpenLog ("Stored");
		TestServer.StartApp (keepPrefs: true);
		TestServer.Run (() => PersistenceManager.Instance.LoggedIn && !PopUpManager.Instance.StatusOverlay.activeSelf);

		string server = Environment.GetEnvironmentVariable ("MANTRA_SERVER");
		// Port 9 on this machine is expected not to answer. The variable is set after the restart
		// and put back in finally, so later tests reach the server again.
		Environment.SetEnvironmentVariable ("MANTRA_SERVER", "http://127.0.0.1:9");
		try
		{
			OpenLog ("Stored");
		}
		finally
		{
			Environment.SetEnvironmentVariable ("MANTRA_SERVER", server);
		}
		Assert.True (PopUpManager.Instance.ErrorOverlay.activeSelf);
		Assert.Equal ("No connection found. Using locally stored log information.", PopUpManager.Instance.ErrorLabel.text);
		Assert.Equal ("8 pm", TimeOf ("Stored"));
		Assert.False (PersistenceManager.Instance.LoggedIn);
	}

	[Fact]
	public void ALogOpenedWhileLoggedOutLogsInAgainFirst ()
	{
		Practice ("bob@example.com", "bob123", Today.AddHours (21.5), "Again", "Beginner");
		TestServer.LogIn ("bob@example.com", "bob123");
		string session = PersistenceManager.Instance.adapter.SessionId;
		// Only the flag is cleared and the old session id stays. Opening the log must then log in
		// again with a new id, without an error.
		PersistenceManager.Instance.LoggedIn = false;
		OpenLog ("Again");
		Assert.True (PersistenceManager.Instance.LoggedIn);
		Assert.NotEqual (session, PersistenceManager.Instance.adapter.SessionId);
		Assert.False (PopUpManager.Instance.ErrorOverlay.activeSelf);
	}
}
