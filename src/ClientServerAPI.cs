/*
 * Sends JSON requests to a remote wellness service over HTTP POST with Unity's WWW and parses the
 * JSON replies with JsonFx into dictionaries. Each public request method starts a coroutine. That
 * coroutine waits for the reply, records the request name, a success flag and the error text in
 * fields, then calls the caller's success or error delegate. Login and session lookup cache the
 * reply in PlayerPrefs under "login_info" and extract the session id, email, organization name,
 * customizations and apps. Later requests send the stored session id, so one of those must succeed
 * first. Helper methods read features, preferences and log data back from these fields or from
 * PlayerPrefs and hand them to ServerEventController or PersistenceManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;

/// <summary>
/// Also implements ITimeOutControl, so ActivateTimeOut can be given this component's own gameObject
/// and the TimeOut coroutine can then call DeactivateTimeOut here.
/// </summary>
public class ClientServerAPI : MonoBehaviour, ITimeOutControl {

	const string baseURL = "https://www.wellnessapi.example";
	const string loginURL = "https://www.wellnessapi.example/api/login";
	const string logoutURL = "https://www.wellnessapi.example/api/logout.php";
	const string getPreferencesURL = "https://www.wellnessapi.example/api/get_preferences";
	const string setPreferencesURL = "https://www.wellnessapi.example/api/set_preferences";
	const string getLogURL = "https://www.wellnessapi.example/api/get_log";
	const string sendEventsURL = "https://www.wellnessapi.example/api/send_event";
	const string getSessionInfoURL = "https://www.wellnessapi.example/api/get_sessioninfo";

	/// <summary>
	/// Matched against each app's "name" when getInformationFromOrganization and
	/// getFeaturesFromCache search the organization's apps.
	/// </summary>
	const string app_name = "mantra";

	/// <summary>
	/// The callbacks carry no arguments; on failure the caller reads the error property for the
	/// message.
	/// </summary>
	public delegate void attemptReturnedError();
	public delegate void finishedRequest();

    public ServerEventController serverEventController;
    private ITimeOutControl timeOutControl;

	/// <summary>
	/// Written by every coroutine after its reply arrives; a newer request overwrites them, so
	/// callers should read them inside their callback.
	/// </summary>
	string lastRequest_;
	int lastRequestSuccess_;
	string error_;
	/// <summary>
	/// Sent in the body of logout and every universal_meditation request; it is unset until login,
	/// getSessInfo or setUpInformation assigns it.
	/// </summary>
	string session_id_;
	string last_login_;
	string email_;
	string orginizationName_;
	/// <summary>
	/// JSON text of the organization's first customization, or "{ }" when it has none;
	/// getInformationFromOrganization parses it.
	/// </summary>
	string customizationsInfo_;
	/// <summary>
	/// JSON array of the organization's apps, searched by app name in
	/// getInformationFromOrganization.
	/// </summary>
	string appsInfo_;

    /// <summary>
    /// JSON of the features of the app named core_yoga, or a default object with an empty
    /// symptom_details array and an empty survey_question; read by getMantraFeaturesFromServer.
    /// </summary>
    string appsInfo_Features_UniMed;

	string preferences_;
	/// <summary>
	/// JSON array of events from the last successful get_log reply; getExerciseCounts counts these.
	/// </summary>
	string logInformation_;

    private GameObject TimeOutTarget;

	public string lastRequest {
		get { return lastRequest_; } 
	}

	/// <summary>
	/// 1 after the last reply was a success, 0 after a network or server error.
	/// </summary>
	public int lastRequestSuccess {
		get { return lastRequestSuccess_; } 
	}

	public string error {
		get { return error_; } 
	}

	/// <summary>
	/// Returns at once; the outcome arrives later through success or error when loginCoroutine
	/// finishes.
	/// </summary>
	public void login(string email, string password, finishedRequest success, attemptReturnedError error) 
	{
		StartCoroutine(loginCoroutine(email, password, success, error));
	}

	/// <summary>
	/// Rebuilds the session fields from the reply cached in PlayerPrefs without any network call,
	/// so a login or getSessInfo must have cached a reply before.
	/// </summary>
	public void setUpInformation()
	{

		JsonReader jr = new JsonReader(PlayerPrefs.GetString("login_info"));
		Dictionary<string, object> data = jr.Deserialize<Dictionary<string, object>>();
		email_ = data["email"].ToString();
		PlayerPrefs.SetString("email",email_);
		session_id_ = data["session_id"].ToString();
		// Expected shape: an organization object holding a name, a customizations array and an
		// apps array, where each app is an object with a name.
		Dictionary<string, object> organization = (Dictionary<string, object>)data["organization"];
		System.Array appsArray = (System.Array)organization["apps"];
		orginizationName_ = organization["name"].ToString();
		System.Array customizationArray = (System.Array)organization["customizations"];
		// Only the first customization is kept; an empty array leaves "{ }" so later parsing still
		// gets an object.
		customizationsInfo_ = "{ }";
		if(customizationArray.Length > 0)
			customizationsInfo_ = JsonWriter.Serialize(customizationArray.GetValue(0));
		appsInfo_ = JsonWriter.Serialize(organization["apps"]);



		// Finds the index of the app named core_yoga. There is no break, so if several apps match,
		// the last one wins; -1 remains when none match.
		int yoga = -1;
		for (int i  = 0;i < appsArray.Length;i++) {
			Dictionary<string, object> application = (Dictionary<string, object>)appsArray.GetValue(i);
			if(application["name"].ToString() == "pranayama")
				continue;
			if(application["name"].ToString() == "core_yoga")
				yoga = i;
		}
		
		
		// With no core_yoga app an empty dictionary is used, which leads to the default features
		// in the else branch.
		Dictionary<string, object> yogaApplication = yoga < 0 ? new Dictionary<string, object>() : (Dictionary<string, object>)appsArray.GetValue(yoga);
		if(yogaApplication.ContainsKey("features")) 
		{
			appsInfo_Features_UniMed = JsonWriter.Serialize(yogaApplication["features"]);
			Debug.Log (appsInfo_Features_UniMed);
		}else{
            // The default object ensures that consumers always find the symptom_details and
            // survey_question keys.
            Dictionary<string, object> symptomsDict = new Dictionary<string, object>();
            symptomsDict["symptom_details"] = new List<object>().ToArray();
            symptomsDict["survey_question"] = new Dictionary<string, object>();
			appsInfo_Features_UniMed = JsonWriter.Serialize(symptomsDict);
		}
	}

	/// <summary>
	/// Looks up an existing session by id and, on success, refreshes the same state that
	/// setUpInformation fills.
	/// </summary>
	public void getSessInfo(string id,finishedRequest success, attemptReturnedError error)
	{
		StartCoroutine(getSessInfoCoroutine(id,success, error));	
	}

	IEnumerator getSessInfoCoroutine(string id, finishedRequest success, attemptReturnedError error)
	{
		// The id is placed into the JSON text unchanged, so it must not contain quotes or
		// backslashes.
		string postedJson =  "{ \"session_id\":\"" + id + "\"}";
		
		// ASCIIEncoding replaces every non-ASCII character with '?'.
		ASCIIEncoding encoding = new ASCIIEncoding();
		
		// Passing a body makes WWW send a POST.
		WWW interwebs = new WWW(getSessionInfoURL, encoding.GetBytes(postedJson));
		// Waits until the request completes; unlike login and uniMedGetData, this request has no
		// time limit.
		yield return interwebs;
		
		lastRequest_ = "get_sessioninfo";
		error_ = string.Empty;
		
		// handle errors.
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			// The session id is appended to the network error text.
			error_ = interwebs.error + " " + id;
			error();
		}
		else 
		{
            JsonReader data = new JsonReader(interwebs.text);
            Dictionary<string, object> responseDictionary = data.Deserialize<Dictionary<string, object>>();
		
			// The reply must contain an "error" key; a non-empty value means the server refused
			// the request.
			if (responseDictionary["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDictionary["error"].ToString();
				error();
			}
			else 
			{
				lastRequestSuccess_ = 1;
				
				// The raw reply text is cached so that setUpInformation and getFeaturesFromCache
				// can rebuild state later.
				PlayerPrefs.SetString("login_info",interwebs.text);
				
				session_id_ = responseDictionary["session_id"].ToString();
				email_ = responseDictionary["email"].ToString();
				PlayerPrefs.SetString("email",email_);
				
				Dictionary<string, object> organization = (Dictionary<string, object>)responseDictionary["organization"];
				orginizationName_ = organization["name"].ToString();
				System.Array customizationArray = (System.Array) organization["customizations"];
				customizationsInfo_ = "{ }";
				if(customizationArray.Length>0)
					customizationsInfo_ = JsonWriter.Serialize (customizationArray.GetValue(0));
				appsInfo_ = JsonWriter.Serialize(organization["apps"]);
				
				System.Array apps = (System.Array) organization["apps"];
				
				int yoga = -1;
				for (int i  = 0;i < apps.Length;i++) {
					Dictionary<string, object> currentApp = (Dictionary<string, object>)apps.GetValue(i);
					if((string)currentApp["name"].ToString() == "pranayama")
						continue;
					if((string)currentApp["name"].ToString() == "core_yoga")
						yoga = i;
				}
				
				
				// Without a core_yoga app the lookup counts as failed even though the server
				// reported success: the cached login info, email and password are cleared and
				// error is called.
				if(yoga >= 0)
				{
				Dictionary<string, object> yogaApp = (Dictionary<string, object>)apps.GetValue(yoga);
				// This default is the same JSON that setUpInformation builds by hand.
				appsInfo_Features_UniMed = yogaApp.ContainsKey("features") ? JsonWriter.Serialize (yogaApp["features"]) : "{\"symptom_details\":[],\"survey_question\":{}}";
				success();
				}
				else
				{
					lastRequestSuccess_ = 0;
					error_="You don't have a subscription for Pranayama.";
					
					PlayerPrefs.SetString("login_info","");
					PlayerPrefs.SetString("email","");
					PlayerPrefs.SetString("password","");
					
					error ();
				}
			} 
		}
		yield return 0;
	}

	IEnumerator loginCoroutine(string email, string password, finishedRequest success, attemptReturnedError error)
	{
		// Reuses a per-install GUID kept in PlayerPrefs; on the first run a new one is created and
		// stored.
		string uid = PlayerPrefs.GetString("mantra_instanceid", System.Guid.NewGuid().ToString());
		PlayerPrefs.SetString("mantra_instanceid", uid);

		// JsonWriter escapes quotes in the email and password, unlike the request bodies built by
		// string concatenation elsewhere in this class.
		string json =  JsonWriter.Serialize(new Dictionary<string, string> { { "install_guid", uid }, { "email", email }, { "password", password } });
		
		ASCIIEncoding encoding = new ASCIIEncoding();

        PopUpManager.Instance.CreateStatusOverlay("Logging in...");
		
		WWW interwebs = new WWW(loginURL, encoding.GetBytes(json));
        // Polls once per frame until the request finishes or the limit runs out. The limit is 10
        // seconds, or 8 when a cached login exists. For example, at 60 frames per second about 480
        // frames pass before an 8 second limit.
        float time = 0;
        float finalTime = 10;
        if(PlayerPrefs.GetString("login_info") != string.Empty)
        {
            finalTime = 8;
        }
        while ((time < finalTime) && !interwebs.isDone)
        {
            time += Time.deltaTime;
            yield return 1;
        }
		
		// A timeout counts when time reached finalTime minus 0.01. With finalTime 8, a request
		// that completes at 7.995 seconds is still reported as a failed connection.
		lastRequest_ = "login";
		error_ = string.Empty;
		
		// handle errors.
        if (interwebs.error != null || time >= (finalTime - 0.01f))
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";

			error();
		}
		else 
		{
            Dictionary<string, object> responseDictionary = JsonReader.Deserialize<Dictionary<string, object>>(interwebs.text);
            if (responseDictionary["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDictionary["error"].ToString();

				error();
			}
			else 
			{
				lastRequestSuccess_ = 1;
                // The parsed reply is serialized again before caching, so the stored text is
                // JsonWriter's output rather than the raw reply.
                PlayerPrefs.SetString("login_info", JsonWriter.Serialize(responseDictionary));
				
                Dictionary<string, object> organization = (Dictionary<string, object>)responseDictionary["organization"];
				
				System.Array apps = (System.Array) organization["apps"];
				
				// The password is kept in PlayerPrefs, where getPassword reads it.
				PlayerPrefs.SetString("password",password);
                email_ = responseDictionary["email"].ToString();
                PlayerPrefs.SetString("email",email_);
				
				session_id_ = responseDictionary["session_id"].ToString();
				// orginizationName_ and appsInfo_ are each assigned twice; the later assignments
				// below leave them holding the organization name and the apps JSON.
				orginizationName_ = JsonWriter.Serialize (organization);
				System.Array customizationArray = (System.Array)organization["customizations"];
				customizationsInfo_ = "{ }";
				if(customizationArray.Length>0)
					customizationsInfo_ = JsonWriter.Serialize (customizationArray.GetValue(0));
				appsInfo_ = JsonWriter.Serialize(apps);
				
				orginizationName_ = organization["name"].ToString();
				appsInfo_ = JsonWriter.Serialize(organization["apps"]);
				// Unlike getSessInfo, login succeeds without checking for a core_yoga app and
				// leaves appsInfo_Features_UniMed unchanged.
				success();
			} 
		}
		yield return 0;
	}

	/// <summary>
	/// Takes no callbacks; the result is only visible afterwards through lastRequestSuccess and
	/// error.
	/// </summary>
	public void logout() 
	{
		StartCoroutine(logoutCoroutine());
	}

	IEnumerator logoutCoroutine() 
	{

		// Uses the stored session id; nothing here clears that id or the cached login.
		string postedJson =  "{ \"session_id\":\"" + session_id_ + "\"}";

		WWW interwebs = new WWW(logoutURL, System.Text.Encoding.ASCII.GetBytes(postedJson));
		yield return interwebs;

		lastRequest_ = "logout";
		error_ = string.Empty;
		
		// handle errors.
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
			// On a network failure the coroutine ends without parsing a body.
			yield break;
		}
		
		JsonReader data = new JsonReader(interwebs.text);
		Dictionary<string, object> dict = data.Deserialize<Dictionary<string, object>>();

		if (dict["error"].ToString().Length > 0)
		{
			lastRequestSuccess_ = 0;
			error_ = dict["error"].ToString();
		}
		else 
		{
			lastRequestSuccess_ = 1;
		}
		yield return 0;
	}

	public void uniMedGetData(finishedRequest success, attemptReturnedError error) 
	{

		StartCoroutine(uniMedGetDataCoroutine(success, error));
	}

	IEnumerator uniMedGetDataCoroutine(finishedRequest success, attemptReturnedError error) 
	{
		// Requests preferences for the app key universal_meditation.
		string postedJson =  "{ \"session_id\":\"" + session_id_ + "\", \"app\":\"universal_meditation\"}";
		ASCIIEncoding encoding = new ASCIIEncoding();

        float timer = 0f;
		WWW interwebs = new WWW(getPreferencesURL, encoding.GetBytes(postedJson));
        // Polls for up to 10 seconds of summed frame time instead of yielding the WWW directly.
        while(!interwebs.isDone && (timer < 10))
        {
            timer += Time.deltaTime;
            yield return 1;
        }
		// The request fails when the 10 second limit is reached or when it finishes with an error.
		lastRequest_ = "get_preferences";
		error_ = string.Empty;
		
		// handle errors.
        if ((timer >= 10) || (interwebs.isDone && interwebs.error != null))
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
			
			error();
		}
		else 
		{
			JsonReader data = new JsonReader(interwebs.text);
			Dictionary<string, object> responseDict = data.Deserialize<Dictionary<string, object>>();
			
			if (responseDict["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDict["error"].ToString();
				
				error();
			}
			else 
			{
				// Preferences are cached per user under the email followed by "_prefs_mantra",
				// which is the key getPrefsFromCache reads.
				PlayerPrefs.SetString(email_+"_prefs_mantra",JsonWriter.Serialize(responseDict["prefs"]));
				lastRequestSuccess_ = 1;
				preferences_ = JsonWriter.Serialize(responseDict["prefs"]);
				// PersistenceManager receives the preferences only after cleanUpForJson has
				// removed their escapes and most quotes.
				PersistenceManager.Instance._Data = cleanUpForJson(preferences_);
				success();
				
			}
		
		}
		yield return 0;
	}

	public void uniMedSetData(string preferences, finishedRequest success, attemptReturnedError error) 
	{

		StartCoroutine(uniMedSetDataCoroutine(preferences, success, error));
	}

	IEnumerator uniMedSetDataCoroutine(string preferences, finishedRequest success, attemptReturnedError error) 
	{
		// The preferences are sent as a quoted JSON string value after
		// PersistenceManager.stringWithinAString transforms them.
		string postedJson =  "{ \"session_id\":\"" + session_id_ + "\", \"app\":\"universal_meditation\", \"prefs\":\"" + PersistenceManager.Instance.stringWithinAString(preferences) + "\"}"; //json return from preferences.
		ASCIIEncoding encoding = new ASCIIEncoding();
		
		WWW interwebs = new WWW(setPreferencesURL, encoding.GetBytes(postedJson));
		yield return interwebs;
		
		lastRequest_ = "set_preferences";
		error_ = string.Empty;
		
		// handle errors.
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
			
			error();
		}
		else 
		{
			JsonReader data = new JsonReader(interwebs.text);
			Dictionary<string, object> responseDictionary = data.Deserialize<Dictionary<string, object>>();
			
			if (responseDictionary["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDictionary["error"].ToString();

				error();
			}
			else 
			{
				lastRequestSuccess_ = 1;
				success();
			}
			
			
		}
		yield return 0;
	}

	//did not see what date format you wanted; defaulting to that quasi-IS08601.
	public void uniMedGetLog (System.DateTime startDate, System.DateTime endDate, finishedRequest success, attemptReturnedError error)
	{
        // Starts a 10 second timer before the request; the coroutine stops the timer once the
        // reply arrives.
        ActivateTimeOut(gameObject, 10f);
		StartCoroutine(uniMedGetLogCoroutine(startDate, endDate, success, error));
	}

	IEnumerator uniMedGetLogCoroutine(System.DateTime startDateTime, System.DateTime endDateTime, finishedRequest success, attemptReturnedError error)
	{
        // The range covers whole days, and the numbers are not zero-padded; for example, month 3
        // day 2 becomes "-3-2 00:00" in the start string and "-3-2 23:59" in the end string.
        string startDateString = startDateTime.Year + "-" + startDateTime.Month + "-" + startDateTime.Day + " 00:00";
        string endDateString = endDateTime.Year + "-" + endDateTime.Month + "-" + endDateTime.Day + " 23:59"; 
		
		string postedJson = "{ \"session_id\":\"" + session_id_ + "\", \"app\":\"universal_meditation\", \"start\":\"" + startDateString + "\", \"end\":\"" + endDateString + "\"}";
		ASCIIEncoding encoding = new ASCIIEncoding();
		
		WWW interwebs = new WWW(getLogURL, encoding.GetBytes(postedJson));
		
		yield return interwebs;
        // Stopping by name works because ActivateTimeOut started TimeOut with the string overload.
        // If the 10 seconds pass first, DeactivateTimeOut stops every coroutine, including this
        // one.
        StopCoroutine("TimeOut");
		lastRequest_ = "get_log";
		error_ = string.Empty;
		
		// handle errors.
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
			
			error();
		}
		else 
		{
			JsonReader data = new JsonReader(interwebs.text);
			Dictionary<string, object> responseDictionary = data.Deserialize<Dictionary<string, object>>();
			
			if (responseDictionary["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDictionary["error"].ToString();
				
				error();
			}
			else
			{
			lastRequestSuccess_ = 1;
			
			// The events are cached in PlayerPrefs and also kept in logInformation_ for
			// getExerciseCounts.
			PlayerPrefs.SetString("log_data",JsonWriter.Serialize (responseDictionary["events"]));
			logInformation_ = JsonWriter.Serialize (responseDictionary["events"]);
            // Unlike the preferences, the events JSON is passed to PersistenceManager without
            // cleanUpForJson.
            PersistenceManager.Instance._Data = logInformation_; 
			success();
			}
		}
	}

	public void uniMedSendEvents(string event_, string name_, finishedRequest success, attemptReturnedError error)
	{
		StartCoroutine(uniMedSendEventsCoroutine(event_, name_, success, error));
	}

	IEnumerator uniMedSendEventsCoroutine(string event_, string name_, finishedRequest success, attemptReturnedError error)
	{
        // event_ is placed into the body without quotes, so it must already be valid JSON text.
        string postedJson = "{ \"session_id\":\"" + session_id_ + "\", \"app\":\"universal_meditation\", \"data\":" + event_ + "}";
		ASCIIEncoding encoding = new ASCIIEncoding();
		WWW interwebs = new WWW(sendEventsURL, encoding.GetBytes(postedJson));
		yield return interwebs;
		
		lastRequest_ = "send_event";
		error_ = string.Empty;
		
		// handle errors.
		if (interwebs.error != null)
		{
			lastRequestSuccess_ = 0;
			error_ = "Could not connect to the server.";
			
			error();
		}
		else 
		{
			JsonReader data = new JsonReader(interwebs.text);
			Dictionary<string, object> responseDictionary = data.Deserialize<Dictionary<string, object>>();
			
			if (responseDictionary["error"].ToString().Length > 0)
			{
				lastRequestSuccess_ = 0;
				error_ = responseDictionary["error"].ToString();
				
				error();
			}
			else 
			{
				lastRequestSuccess_ = 1;
                // On success the status overlay shows "Success" and the temporary session and
                // party ids in PersistenceManager are cleared.
                PopUpManager.Instance.EditStatus("Success");
                PersistenceManager.Instance.TempSessionID = null;
                PersistenceManager.Instance.TempPartyID = 0;
				success();
			}
		}
		yield return 0;
	}
	
	/// <summary>
	/// Answers lookups from the cached organization data. subCategory selects the name or the
	/// customizations; otherwise infoWanted selects a field of the app whose name equals app_name.
	/// Most values are serialized JSON with one pair of surrounding quotes removed, so a stored
	/// string x comes back as x.
	/// </summary>
	public string getInformationFromOrganization(string subCategory, string infoWanted, bool lastMod) 
	{
			string lookWantedData = "";
			string returnData;
			if(subCategory=="name")
			{
				return orginizationName_;	
			}else if(subCategory=="customizations") {
		
					// lastMod chooses between the splash value stored under key S and its
					// last_modified time; any other infoWanted returns a fixed error text.
					if(infoWanted == "splash"&& !lastMod)
					{
						JsonReader data = new JsonReader(customizationsInfo_);
						Dictionary<string, object> customizations = data.Deserialize<Dictionary<string, object>>();
						if(customizations.ContainsKey("S")){
							lookWantedData = customizations["S"].ToString();
						}
					} else if(infoWanted == "splash" && lastMod) {
						JsonReader data = new JsonReader(customizationsInfo_);
						Dictionary<string, object> customizations = data.Deserialize<Dictionary<string, object>>();
						if(customizations.ContainsKey("last_modified"))
						{
							lookWantedData = customizations["last_modified"].ToString();
						}
					} else {
						return "getInformationFromOrganization error";
					}
			} else if(infoWanted == "sub_expires") {
						JsonReader data = new JsonReader(appsInfo_);
						System.Array ap = data.Deserialize<System.Array>();
			
						for (int i=0; i < ap.Length; i++)		
						{
							Dictionary<string, object> app = (Dictionary<string, object>)ap.GetValue(i);
							// There is no break, so the last app with a matching name decides the
							// result.
							if((string)app["name"].ToString() == app_name)
							{
								 lookWantedData = JsonWriter.Serialize(app[infoWanted]);
							}
						}			
			} else if(infoWanted=="pref_last_modified") {
                   JsonReader data = new JsonReader(appsInfo_);
                   System.Array ap = data.Deserialize<System.Array>();

                   for (int i = 0; i < ap.Length; i++)
                   {
                       Dictionary<string, object> appln = (Dictionary<string, object>)ap.GetValue(i);

                       if (appln["name"].ToString() == app_name)
                       {
                           // Stops at the first matching app; if that app lacks the key, the
                           // result stays empty.
                           if (appln.ContainsKey(infoWanted))
                               lookWantedData = appln[infoWanted].ToString();
                           break;
                       }
                   }
            } else if(infoWanted == "sub_created") {
            	JsonReader data = new JsonReader(appsInfo_);
						System.Array ap = data.Deserialize<System.Array>();
			
						for (int i=0; i < ap.Length; i++)		
						{
							Dictionary<string, object> app = (Dictionary<string, object>)ap.GetValue(i);
							if((string)app["name"].ToString() == app_name)
							{
								 lookWantedData = JsonWriter.Serialize(app[infoWanted]);
							}
			}
			} else if(infoWanted == "log_last_event") {
				               JsonReader data = new JsonReader(appsInfo_);
						System.Array ap = data.Deserialize<System.Array>();
			
						for (int i=0; i < ap.Length; i++)		
						{
							Dictionary<string, object> app = (Dictionary<string, object>)ap.GetValue(i);
							// Only matching apps that contain log_last_event are read.
							if(app["name"].ToString() == app_name && app.ContainsKey(infoWanted))
							{
								 lookWantedData = JsonWriter.Serialize(app[infoWanted]);
							}
			}
			} else {
						// Any other infoWanted is looked up inside the features object of the
						// matching app.
						JsonReader data = new JsonReader(appsInfo_);
						System.Array ap = data.Deserialize<System.Array>();
			
						for (int i=0; i < ap.Length; i++)		
						{
							Dictionary<string, object> app = (Dictionary<string, object>)ap.GetValue(i);
							if(app["name"].ToString() == app_name)
							{
								Dictionary<string, object> features = (Dictionary<string, object>)app["features"];
								 lookWantedData = JsonWriter.Serialize(features[infoWanted]);
							}
						}			
			}
			returnData = lookWantedData;
			// Removes the first and last characters only when the text starts with a quote; for
			// example, "\"x\"" becomes x.
			if(returnData.Length > 0) 
			if(returnData[0] == '\"')
			{
				returnData = returnData.Remove(0,1);
				returnData = returnData.Remove(returnData.Length-1);
			}
			return returnData;
	}
	
	public void getPrefsFromServer() 
	{
		// Reprocesses preferences_ in place with cleanUpForJson; no request is sent despite the
		// name.
		preferences_ = cleanUpForJson(preferences_);
	}
	
	public void getMantraFeaturesFromServer() {
		// Passes the core_yoga features JSON set by getSessInfo or setUpInformation to
		// ServerEventController.
		JsonReader jr = new JsonReader(appsInfo_Features_UniMed);
		serverEventController.applyThisFeature(jr);
	}
	
	public static string getUsername() {
		// Returns the email last stored by login, getSessInfo or setUpInformation, or an empty
		// string if none is stored.
		return PlayerPrefs.GetString ("email", "");
	}
	
	public static string getPassword() {
			//That isn't secure.
		return PlayerPrefs.GetString ("password", "");
	}
	
	//An empty key returns all features of the app; otherwise only the feature under that key.
	//DO NOT CALL THIS FOR PREFERENCES.
	public JsonReader getFeaturesFromCache(string key) 
	{		
			// Stays null when no login is cached, and when a key is given but the matching app has
			// no features.
			JsonReader appsInforFeaturesUni = null;
			Dictionary<string, object> allJson;
			Dictionary<string, object> organization;
			System.Array appsArray;
			if(PlayerPrefs.GetString("login_info") != "" && key=="")//Just get everything
			{
				JsonReader data = new JsonReader(PlayerPrefs.GetString("login_info"));
				allJson = data.Deserialize<Dictionary<string, object>>();
				organization = (Dictionary<string, object>)allJson["organization"];
				appsArray = (System.Array) organization["apps"];
	
				int appIndex = -1;
				for (int i=0; i < appsArray.Length; i++)
				{
					Dictionary<string, object> app = (Dictionary<string, object>)appsArray.GetValue(i);
					// Takes the first app named app_name, unlike the core_yoga search, which keeps
					// the last match.
					if(app["name"].ToString() == app_name)
					{
						appIndex = i;
						break;
					}
				}
				
				Dictionary<string, object> appMant = appIndex < 0 ? new Dictionary<string, object>() : (Dictionary<string, object>)appsArray.GetValue(appIndex);
				if(appMant.ContainsKey("features"))
				{
						appsInforFeaturesUni = new JsonReader(JsonWriter.Serialize(appMant["features"]));
				} else {
                    //make a fake JSON only containing symptom details and survey question.
                    Dictionary<string, object> symptomsDictionary = new Dictionary<string, object>();
                    symptomsDictionary["symptom_details"] = new List<object>().ToArray();
                    symptomsDictionary["survey_question"] = new Dictionary<string, object>();
                    appsInforFeaturesUni = new JsonReader(JsonWriter.Serialize(symptomsDictionary));
                }
			} else if(PlayerPrefs.GetString("login_info") != "" && key!="") {
					JsonReader data = new JsonReader(PlayerPrefs.GetString("login_info"));
					allJson = data.Deserialize<Dictionary<string, object>>();
					organization = (Dictionary<string, object>)allJson["organization"];
					appsArray = (System.Array) organization["apps"];
					
				int appIndex = -1;
				for (int i=0; i < appsArray.Length; i++)
				{
					Dictionary<string, object> app = (Dictionary<string, object>)appsArray.GetValue(i);
					if(app["name"].ToString() == app_name)
					{
						appIndex = i;
						break;
					}
				}
				
				Dictionary<string, object> appMant = appIndex < 0 ? new Dictionary<string, object>() : (Dictionary<string, object>)appsArray.GetValue(appIndex);
				if(appMant.ContainsKey("features"))
				{
						// With a key, only that feature's value is serialized; the features object
						// must contain that key.
						appsInforFeaturesUni = new JsonReader(JsonWriter.Serialize(((Dictionary<string, object>)appMant["features"])[key]));
				} 
			} 
			return appsInforFeaturesUni;
	}
	
	//returns prefs.
	
	public JsonReader getPrefsFromCache() {
				//from the email
				return new JsonReader(PlayerPrefs.GetString((email_+"_prefs_mantra")));		
	}
	//Called By Menu.
	public void loadFromCache() {
							//An empty key is passed on purpose. This gets the whole features. It doesn't come from the server.
					JsonReader appsInforFeaturesUni = getFeaturesFromCache(string.Empty);
			
							// Applies the full cached features without any request; the reader is
							// null when no login has been cached.
							serverEventController.applyThisFeature(appsInforFeaturesUni);
	}
	
	//GET EXERCISE COUNT FOR A USER
    public Dictionary<string, int> getExerciseCounts()
    {
        // Counts workoutDidEnd events per day in logInformation_, so uniMedGetLog must have
        // succeeded first. Keys take the form month/day/year without padding; for example, two
        // such events on day 5 of month 3 give one key with a count of 2.
        Dictionary<string, int> returnDictionary = new Dictionary<string, int>();
        JsonReader jr = new JsonReader(logInformation_);
        System.Array logEvents = jr.Deserialize<System.Array>();
        for (int i = 0; i < logEvents.Length; i++)
        {
            Dictionary<string, object> logEvent = (Dictionary<string, object>)logEvents.GetValue(i);
            if (logEvent["name"].ToString() == "workoutDidEnd")
            {
                // DateTime.Parse reads the timestamp using the current culture's rules.
                System.DateTime time = System.DateTime.Parse((string)logEvent["timestamp"]);
                string formattedTimeString = time.Month + "/" + time.Day + "/" + time.Year;
                if (returnDictionary.ContainsKey(formattedTimeString))
                {
                    returnDictionary[formattedTimeString]++;
                }
                else
                {
                    returnDictionary[formattedTimeString] = 1;
                }
            }
        }

        return returnDictionary;
    }

    private string cleanUpForJson(string jsonString)
    {
        // Removes backslash escapes and most quotes, one character at a time. Tracing "{\"a\":1}"
        // wrapped in quotes: the first and last quotes are dropped, each backslash before a quote
        // is dropped, and the inner quotes are kept, giving {"a":1}.
        string returnString = string.Empty;
        for (int i = 0; i < jsonString.Length; i++)
        {
            //if not an escape character or quote, append it.
            if (jsonString[i] != '\\' && jsonString[i] != '\"')
            {
                returnString += jsonString[i]; 
            }//if i is a backslash and the next character is neither a backslash nor a quote, append the backslash
            else if (jsonString[i] == '\\' && (i + 1) < jsonString.Length && jsonString[i + 1] != '\\' && jsonString[i + 1] != '\"')
            {
                returnString += jsonString[i]; 
            }
            else if (jsonString[i] == '\"' && i != 0 && i != (jsonString.Length - 1) && (i + 1) < jsonString.Length && 
                    jsonString[i + 1] != '[' && jsonString[i + 1] != '{' && jsonString[i - 1] != '}' && jsonString[i - 1] != ']')
            {
                //if the quote is after a } or a ], then get rid of the quote.
                if (((i - 2) >= 0 && jsonString[i - 2] != ']' && jsonString[i - 2] != '}') || (i - 1) == 0)
                {
                    returnString += jsonString[i];
                }
            }

        }
        return returnString;
    }

    public void ActivateTimeOut(GameObject callBackTarget, float Duration)
    {
        // The target is stored for the callback, and TimeOut is started by name so that
        // StopCoroutine("TimeOut") can cancel it.
        TimeOutTarget = callBackTarget;
        StartCoroutine("TimeOut", Duration); 
    }

    public void DeactivateTimeOut()
    {
         // Shows the log download error and stops every coroutine on this component, so any other
         // request still running ends without calling its callbacks.
         PopUpManager.Instance.CreateErrorOverlay("Unable to download Log Data"); //should only ever happen with the log data request.
         StopAllCoroutines();
    }

    IEnumerator TimeOut(float time)
    {
        yield return new WaitForSeconds(time);
        // After the wait, the target's ITimeOutControl component is asked to deactivate; clearing
        // TimeOutTarget to null would skip this call.
        if(TimeOutTarget != null)
        {
            timeOutControl = (TimeOutTarget.GetComponent(typeof(ITimeOutControl)) as ITimeOutControl);
            timeOutControl.DeactivateTimeOut();
        }
    }
}
