using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine;

// Starts the server replacement (stubs/ApiServer) once on a free loopback port, points MANTRA_SERVER at it and
// keeps PlayerPrefs in a fresh folder; Run steps the engine's frames until a condition holds.
public static class TestServer
{
	/// <summary>
	/// One server per test run, started on the first read of Address. Start also sets MANTRA_SERVER
	/// and MANTRA_DATA, so read Address before building a scene.
	/// </summary>
	static readonly Lazy<string> address = new Lazy<string> (Start);

	public static string Address { get { return address.Value; } }

	static string Start ()
	{
		string root = AppContext.BaseDirectory;
		while (!File.Exists (Path.Combine (root, "Mantra.sln"))) root = Path.GetDirectoryName (root);
		// Takes the first ApiServer.dll found under any bin subfolder.
		string dll = Directory.GetFiles (Path.Combine (root, "stubs/ApiServer/bin"), "ApiServer.dll", SearchOption.AllDirectories)[0];
		// Port 0 lets the server choose a free port. The quotes keep a path with spaces whole.
		var process = Process.Start (new ProcessStartInfo ("dotnet", "\"" + dll + "\" --port 0") { RedirectStandardOutput = true });
		AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill ();
		string line = process.StandardOutput.ReadLine ();
		// Blocks until the first line. Its fourth space-separated word is the URL.
		string url = line.Split (' ')[3];
		Environment.SetEnvironmentVariable ("MANTRA_SERVER", url);
		// A fresh temp folder for each run keeps PlayerPrefs from earlier runs out.
		Environment.SetEnvironmentVariable ("MANTRA_DATA", Directory.CreateTempSubdirectory ("mantra").FullName);
		return url;
	}

	/// <summary>Posts the JSON to the server replacement; its answer.</summary>
	public static JsonElement Post (string path, string body)
	{
		string text = new HttpClient ().PostAsync (Address + path, new StringContent (body, Encoding.UTF8)).Result.Content.ReadAsStringAsync ().Result;
		return JsonDocument.Parse (text).RootElement;
	}

	/// <summary>A session of that account, from the account API's login.</summary>
	public static JsonElement Login (string email, string password)
	{
		// The JSON is built by concatenation, so email and password must hold no quotes or
		// backslashes.
		return Post ("/api/login", "{\"email\":\"" + email + "\",\"password\":\"" + password + "\",\"install_guid\":\"test\"}");
	}

	public static string Session (string email, string password) { return Login (email, password).GetProperty ("session_id").GetString (); }

	/// <summary>The app started and logged in through its form (again after OK where the login timed out on a busy machine).</summary>
	public static void LogIn (string email, string password)
	{
		StartApp ();
		Display.Type (Display.Find ("Email", 1), email);
		Display.Type (Display.Find ("Password", 1), password);
		// Up to three tries. An error overlay from a timed-out try is closed with OK first. After
		// three failures the assert fails.
		for (int attempt = 0; !PersistenceManager.Instance.LoggedIn && attempt < 3; attempt++)
		{
			if (PopUpManager.Instance.ErrorOverlay.activeSelf) Click ("OK");
			Click ("LogIn", () => PersistenceManager.Instance.LoggedIn || PopUpManager.Instance.ErrorOverlay.activeSelf);
		}
		Xunit.Assert.True (PersistenceManager.Instance.LoggedIn);
	}

	/// <summary>Starts the app as the player does, with empty PlayerPrefs unless kept, and lets its first frames run.</summary>
	public static void StartApp (bool keepPrefs = false)
	{
		string server = Address;
		Engine.Reset ();
		if (!keepPrefs) PlayerPrefs.DeleteAll ();
		Scene.Build ();
		// The first three frames run before anyone clicks.
		Run (() => Time.frameCount > 3);
	}

	/// <summary>Clicks the object as the player's `click` does, and lets the frames run until the condition holds.</summary>
	public static void Click (string name, Func<bool> done = null)
	{
		Display.Click (Display.Find (name, 1));
		int frame = Time.frameCount;
		// At least three frames pass, even with no condition.
		Run (() => Time.frameCount > frame + 2 && (done == null || done ()));
	}

	/// <summary>Runs the steps as on a device set to that culture.</summary>
	public static void InCulture (string name, Action steps)
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo (name);
		try { steps (); }
		finally { CultureInfo.CurrentCulture = culture; }
	}

	/// <summary>
	/// The timeout is wall-clock time, not game time. Each frame advances 1/30 s of game time, and
	/// the 5 ms sleep gives the server and network time to work. Throws TimeoutException when the
	/// time runs out.
	/// </summary>
	public static void Run (Func<bool> done, float seconds = 10f)
	{
		var clock = Stopwatch.StartNew ();
		while (!done ())
		{
			if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException ();
			Engine.Step (1f / 30f);
			System.Threading.Thread.Sleep (5);
		}
	}
}
