/*
 * Tests ClientServerAPI's account calls through their public methods against the server
 * replacement, along with the remote message's buttons and the pixel texture. Call turns the
 * callback-based calls into a yes or no answer by running frames until either callback fires. The
 * tests check results through PlayerPrefs, PersistenceManager._Data,
 * ServerEventController.Features and, in one case, a private field read by reflection. Each test
 * starts the app, through StartApp or LogIn, before any call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using JsonFx.Json;
using UnityEngine;
using Xunit;

// The remaining parts: ClientServerAPI's account calls (no caller in the app: through their public methods against
// the server replacement), the remote message's buttons, the pixel texture.
public class OthersTests
{
	/// <summary>
	/// The property is read through LoginManager.Instance on every use, not kept in a field.
	/// </summary>
	static ClientServerAPI Api { get { return LoginManager.Instance.clientServerAPI; } }

	/// <summary>Runs a call with success and error callbacks until one of them comes; true on success.</summary>
	static bool Call (Action<ClientServerAPI.finishedRequest, ClientServerAPI.attemptReturnedError> call)
	{
		// Two flags are kept, so the wait ends on whichever callback comes first. The result is
		// true only if the success callback fired.
		bool succeeded = false, failed = false;
		call (() => succeeded = true, () => failed = true);
		TestServer.Run (() => succeeded || failed);
		return succeeded;
	}

	static void LogIn (string email, string password)
	{
		TestServer.StartApp ();
		// Login must succeed here, or the test fails at once.
		Assert.True (Call ((ok, error) => LoginManager.Instance.Login (email, password, ok, error)));
	}

	[Fact]
	public void GetSessInfoResumesASessionAndRefusesOneWithoutSubscription ()
	{
		TestServer.StartApp ();
		string session = TestServer.Session ("alice@example.com", "alice123");
		// On success, the email and the login info, which holds this session id, are stored in
		// PlayerPrefs.
		Assert.True (Call ((ok, error) => Api.getSessInfo (session, ok, error)));
		Assert.Equal ("alice@example.com", PlayerPrefs.GetString ("email"));
		Assert.Equal (session, JsonReader.Deserialize<Dictionary<string, object>> (PlayerPrefs.GetString ("login_info"))["session_id"]);
		session = TestServer.Session ("bob@example.com", "bob123");		//his core_yoga app has no features
		Assert.True (Call ((ok, error) => Api.getSessInfo (session, ok, error)));

		// The password is stored first, so that its removal on failure can be checked.
		PlayerPrefs.SetString ("password", "nosub123");
		session = TestServer.Session ("nosub@example.com", "nosub123");
		Assert.False (Call ((ok, error) => Api.getSessInfo (session, ok, error)));
		Assert.Equal ("You don't have a subscription for Pranayama.", Api.error);
		// The three values are joined, so one empty string proves that each of them was cleared.
		Assert.Equal ("", PlayerPrefs.GetString ("login_info") + PlayerPrefs.GetString ("email") + PlayerPrefs.GetString ("password"));

		// An unknown session id fails with the server's message.
		Assert.False (Call ((ok, error) => Api.getSessInfo ("no-such-session", ok, error)));
		Assert.Equal ("Invalid session.", Api.error);
	}

	[Fact]
	public void SetUpInformationReadsTheStoredLoginBack ()
	{
		TestServer.StartApp ();
		// The stored login is the raw JSON of a real login, which setUpInformation reads back into
		// the email and organization data.
		PlayerPrefs.SetString ("login_info", TestServer.Login ("carol@example.com", "carol123").GetRawText ());
		Api.setUpInformation ();
		Assert.Equal ("carol@example.com", PlayerPrefs.GetString ("email"));
		// The third argument false returns the entry's value, here the organization's name.
		Assert.Equal ("Sample Studio", Api.getInformationFromOrganization ("name", "", false));
		Assert.Equal ("https://www.wellnessapi.example/splash/sample_studio.png", Api.getInformationFromOrganization ("customizations", "splash", false));
		// uniMedGetData fits Call's delegate directly. It succeeds with the session read from the
		// stored login.
		Assert.True (Call (Api.uniMedGetData));		//with the stored session
	}

	[Fact]
	public void AStoredLoginWithoutTheAppsOrASplashDateReadsAsEmpty ()
	{
		TestServer.StartApp ();
		// This stored login has an empty apps list and a customizations entry keyed "S" instead of
		// "splash".
		PlayerPrefs.SetString ("login_info", "{\"email\":\"dan@example.com\",\"session_id\":\"s\",\"organization\":{\"name\":\"Studio\",\"customizations\":[{\"S\":\"splash.png\"}],\"apps\":[]}}");
		Api.setUpInformation ();
		Api.getMantraFeaturesFromServer ();
		// The features are filled from the server even though the stored login lists no apps.
		Assert.Equal (new[] { "symptom_details", "survey_question" }, Api.serverEventController.Features.Keys);
		// With true the method returns the entry's date, and here there is none, so the result is
		// empty.
		Assert.Equal ("", Api.getInformationFromOrganization ("customizations", "splash", true));
		// An empty name returns the whole features object. A name missing from it returns null.
		Assert.Equal (new[] { "symptom_details", "survey_question" }, Api.getFeaturesFromCache ("").Deserialize<Dictionary<string, object>> ().Keys);
		Assert.Null (Api.getFeaturesFromCache ("see_and_do"));
	}

	[Fact]
	public void LogoutEndsTheSession ()
	{
		LogIn ("bob@example.com", "bob123");
		Api.logout ();
		// The test waits for the logout request to finish, then checks that it succeeded.
		TestServer.Run (() => Api.lastRequest == "logout");
		Assert.Equal (1, Api.lastRequestSuccess);
		// The old session is no longer valid once logout has finished.
		Assert.False (Call (Api.uniMedGetData));
		Assert.Equal ("Invalid session.", Api.error);
	}

	[Fact]
	public void PreferencesAreSetReadAndCached ()
	{
		LogIn ("bob@example.com", "bob123");
		string prefs = "{\"volume\":3,\"voice\":\"female\"}";
		Assert.True (Call ((ok, error) => Api.uniMedSetData (prefs, ok, error)));
		Assert.True (Call (Api.uniMedGetData));
		// Reading the data back stores exactly the string that was set.
		Assert.Equal (prefs, PersistenceManager.Instance._Data);

		// The cache holds the preferences as a JSON-encoded string, so it must be deserialized as
		// a string to match.
		Assert.Equal (prefs, Api.getPrefsFromCache ().Deserialize<string> ());
		FieldInfo fromServer = typeof (ClientServerAPI).GetField ("preferences_", BindingFlags.NonPublic | BindingFlags.Instance);
		// Before refreshing, the private field holds the JSON-encoded form of the string, quotes
		// and escapes included.
		Assert.Equal (JsonWriter.Serialize (prefs), fromServer.GetValue (Api));
		Api.getPrefsFromServer ();
		// After getPrefsFromServer, the field holds the raw preferences text.
		Assert.Equal (prefs, fromServer.GetValue (Api));
	}

	[Fact]
	public void GetInformationFromOrganizationReadsTheLogin ()
	{
		LogIn ("carol@example.com", "carol123");
		Assert.Equal ("Sample Studio", Api.getInformationFromOrganization ("name", "", false));
		Assert.Equal ("https://www.wellnessapi.example/splash/sample_studio.png", Api.getInformationFromOrganization ("customizations", "splash", false));
		// With true, the same splash entry gives its date instead of its URL.
		Assert.Equal ("2024-03-01 00:00:00", Api.getInformationFromOrganization ("customizations", "splash", true));
		// A key missing from the organization data returns this fixed error text, not an empty
		// string.
		Assert.Equal ("getInformationFromOrganization error", Api.getInformationFromOrganization ("customizations", "logo", false));
		Assert.Equal ("2030-12-31 23:59:59", Api.getInformationFromOrganization ("apps", "sub_expires", false));
		Assert.Equal ("2024-03-01 00:00:00", Api.getInformationFromOrganization ("apps", "sub_created", false));
		Assert.Equal ("2024-03-01 00:00:00", Api.getInformationFromOrganization ("apps", "pref_last_modified", false));
		Assert.Equal ("", Api.getInformationFromOrganization ("apps", "log_last_event", false));
		// Feature values come back as strings, so false reads as "false".
		Assert.Equal ("false", Api.getInformationFromOrganization ("features", "custom_sessions", false));
	}

	[Fact]
	public void FeaturesFromTheCacheAndFromTheServerReachServerEventController ()
	{
		LogIn ("carol@example.com", "carol123");
		// The cached custom_sessions feature is false.
		Assert.False (Api.getFeaturesFromCache ("custom_sessions").Deserialize<bool> ());
		// loadFromCache fills the controller's features from the cached login: see_and_do (true)
		// and custom_sessions.
		Api.loadFromCache ();
		Dictionary<string, object> features = Api.serverEventController.Features;
		Assert.Equal (new[] { "see_and_do", "custom_sessions" }, features.Keys);
		Assert.Equal (true, features["see_and_do"]);

		Api.setUpInformation ();
		Api.getMantraFeaturesFromServer ();
		// Fetching from the server replaces the cached features with the server's two keys.
		Assert.Equal (new[] { "symptom_details", "survey_question" }, Api.serverEventController.Features.Keys);
	}

	[Fact]
	public void GetExerciseCountsCountsEndedWorkoutsPerDay ()
	{
		LogIn ("carol@example.com", "carol123");
		// The four events give two workout ends on 1 March, and one start and one end on 2 March.
		foreach (string ev in new[] { "workoutDidEnd 2019-03-01 08:00:00", "workoutDidEnd 2019-03-01 20:30:00", "workoutDidStart 2019-03-02 07:00:00", "workoutDidEnd 2019-03-02 07:20:00" })
		{
			// The string is split at the first space only, which keeps the timestamp's own space,
			// as in "2019-03-01 08:00:00".
			string[] parts = ev.Split (' ', 2);
			string data = "{\"name\":\"" + parts[0] + "\",\"timestamp\":\"" + parts[1] + "\"}";
			Assert.True (Call ((ok, error) => Api.uniMedSendEvents (data, parts[0], ok, error)));
		}
		// The description decodes from JSON as Felt "calm" \ slow, with quotes and a backslash.
		string note = "{\"name\":\"noteEdited\",\"timestamp\":\"2019-03-02 09:00:00\",\"data\":{\"description\":\"Felt \\\"calm\\\" \\\\ slow\"}}";
		Assert.True (Call ((ok, error) => Api.uniMedSendEvents (note, "noteEdited", ok, error)));
		Assert.True (Call ((ok, error) => Api.uniMedGetLog (new DateTime (2019, 3, 1), new DateTime (2019, 3, 2), ok, error)));
		// Only workoutDidEnd events are counted, per day, with M/d/yyyy keys: 2 on 3/1 and 1 on
		// 3/2. The start on 3/2 is left out.
		Assert.Equal (new Dictionary<string, int> { { "3/1/2019", 2 }, { "3/2/2019", 1 } }, Api.getExerciseCounts ());
		// The stored log keeps the escaped form: Felt \"calm\" \\ slow.
		Assert.Contains ("Felt \\\"calm\\\" \\\\ slow", PersistenceManager.Instance._Data);
	}

	[Fact]
	public void TheMessageOpensItsLinkAndCloses ()
	{
		TestServer.StartApp ();
		// Console output is captured for the click only. The finally block restores it even if the
		// click throws.
		TextWriter console = Console.Out, output = new StringWriter ();
		try { Console.SetOut (output); TestServer.Click ("Message"); }
		finally { Console.SetOut (console); }
		// The message's click shows up as an OpenURL line with its link.
		Assert.Equal ("OpenURL http://www.example.com/mantra-offer", output.ToString ().Trim ());
		TestServer.Click ("CloseMessage");
		Assert.Null (GameObject.Find ("Message"));
	}

	[Fact]
	public void PixelManagerDrawsADiagonalIntoTheSpritesMaterial ()
	{
		TestServer.StartApp ();
		PixelManager pixels = GameObject.Find ("PixelManager").GetComponent<PixelManager> ();
		pixels.Initialize ();
		Texture2D texture = pixels.thisSprite.material.mainTexture;
		Assert.Equal (1024, texture.width);
		// Pixel (300, 300) lies on the diagonal and is green. The pixel just above it, (300, 301),
		// stays gray.
		Assert.Equal (Color.green, texture.GetPixel (300, 300));
		Assert.Equal (Color.gray, texture.GetPixel (300, 301));
	}
}
