/*
 * Starts the app as the player does and checks the login form with a wrong and then a right
 * password, the automatic login on a second start, the web pages opened by the buttons, and how
 * the state stack hides and shows the screens below.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start: login, the main menu and help, as the player builds and runs them.
public class StartTests
{
	/// <summary>
	/// GameObject.Find returns only active objects, so this also tells whether the object is shown.
	/// </summary>
	static bool Active (string name) { return GameObject.Find (name) != null; }

	[Fact]
	public void LoginFormWrongPasswordRightPasswordAndASecondStart ()
	{
		TestServer.StartApp ();
		Assert.True (Active ("LoginForm"));
		Display.Type (Display.Find ("Email", 1), "alice@example.com");
		// Quotes and a backslash in the password must reach the server as a wrong password, not as
		// broken JSON.
		Display.Type (Display.Find ("Password", 1), "wrong \"pass\\word\"");
		TestServer.Click ("LogIn", () => Active ("ErrorOverlay"));
		Assert.Equal ("Invalid e-mail or password.", PopUpManager.Instance.ErrorLabel.text);
		Assert.False (PersistenceManager.Instance.LoggedIn);
		// Until the login succeeds, PartyWaiting stays true.
		Assert.True (APIManager.Instance.PartyWaiting);

		TestServer.Click ("OK");
		TestServer.Click ("Password");
		// Selects all, then deletes, letting 0.3 seconds run after each key.
		foreach (string keys in new[] { "LeftControl+A", "Backspace" })
		{
			Display.Key (keys);
			Program.Run (0.3f);
		}
		Display.Type (Display.Find ("Password", 1), "alice123");
		TestServer.Click ("LogIn", () => PersistenceManager.Instance.LoggedIn);
		Assert.False (Active ("LoginForm"));
		Assert.Equal (101, PersistenceManager.Instance.adapter.UserId);
		Assert.False (string.IsNullOrEmpty (PersistenceManager.Instance.adapter.SessionId));
		Assert.False (APIManager.Instance.PartyWaiting);

		// Keeps PlayerPrefs, so the app logs itself in without the form.
		TestServer.StartApp (keepPrefs: true);
		TestServer.Run (() => PersistenceManager.Instance.LoggedIn);
		Assert.False (Active ("LoginForm"));
		TestServer.Run (() => APIManager.Instance.ServerTimeOffsetReceived);
		// The server runs on the same machine, so the clock offset it gives is within five
		// seconds.
		Assert.True (Math.Abs (PersistenceManager.Instance.Offset.TotalSeconds) < 5);
	}

	[Fact]
	public void RegisterForgotPasswordAndHelpOpenTheirPages ()
	{
		TestServer.StartApp ();
		var output = new StringWriter ();
		TextWriter console = Console.Out;
		// Captures console output so the URLs the buttons open can be read back.
		Console.SetOut (output);
		try
		{
			TestServer.Click ("Register");
			TestServer.Click ("ForgotPassword");
			TestServer.Click ("Info", () => Active ("InfoState"));
			TestServer.Click ("WebLink");
		}
		finally
		{
			Console.SetOut (console);
		}
		// One OpenURL line for each button, in the order of the clicks.
		Assert.Equal (new[] {
			"OpenURL http://www.meditation-tools.example/meditation/signup",
			"OpenURL http://www.meditation-tools.example/login_help/meditation_app",
			"OpenURL http://www.meditation-help.example/meditation/help" }, output.ToString ().Trim ().Split (Environment.NewLine));
	}

	[Fact]
	public void TheStateStackSuspendsAndResumesTheStatesBelow ()
	{
		TestServer.StartApp ();
		GameObject buttons = Scene.Main.Buttons;
		AppStateManager.Instance.PushState (Scene.Main.Info);
		// Pushing a state deactivates the buttons of the state below.
		Assert.False (buttons.activeSelf);				//MainState.Deactivate
		Assert.True (Scene.Main.Info.activeSelf);
		AppStateManager.Instance.PopState ();
		Assert.True (buttons.activeSelf);				//MainState.Activate
		// Info stays active until the pop's transition is over.
		Assert.True (Scene.Main.Info.activeSelf);		//until its transition is over
		TestServer.Run (() => !AppStateManager.Instance.Transitioning);
		Assert.False (Scene.Main.Info.activeSelf);

		AppStateManager.Instance.PushState (Scene.Main.Info);
		AppStateManager.Instance.PushState (Scene.Main.Info);
		// Pops both pushed states at once, back to Main.
		PersistenceManager.Instance.PopToRoot ();
		TestServer.Run (() => !AppStateManager.Instance.Transitioning);
		Assert.True (buttons.activeSelf);
		Assert.False (Scene.Main.Info.activeSelf);
	}
}
