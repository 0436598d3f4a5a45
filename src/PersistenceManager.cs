using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// What the states hand on to each other (the party, mantra and note in hand), the party API adapter,
/// and the helpers that turn the services' answers into the app's objects.
/// </summary>
public class PersistenceManager : MonoBehaviour
{
	public static PersistenceManager Instance;

	public ApiAdapter adapter;
	public GameObject ExitButton;
	public List<GameObject> Icons;				//Party icons, named after their difficulty and visibility
	public bool LoggedIn;
	public string _Data;

	//The party, mantra, session and note in hand
	public Note TempNote;
	public Note currentParty;
	public Party TempParty;
	public int TempPartyID;
	public string TempNoteID;
	public string TempSessionID;
	public string TempMantraID;
	public string TempMantraTitle;
	public string TempMantraDifficulty;
	public Definition TempDefinition;
	public DateTime currentPartyDate;
	public List<GameObject> tempSessionMantras = new List<GameObject> ();
	public bool SeeAndDoSessionReady;
	public int UserLocation;
	public TimeSpan Offset;

	//Finding a party
	public string TempDifficulty;
	public DateTime TempDateTime;
	public int TempStartHour;
	public int TempEndHour;
	public bool FromFindAnEvent;
	public bool FeatureEventSelected;
	public bool FromEventManager;
	public int filesDownloaded;

	//Creating a party
	public List<string> IndividualEmails = new List<string> ();
	public List<string> emailNames = new List<string> ();
	public bool mantraDataDirty = true;

	//The practice log
	public GameObject LogState;
	private GameObject logTarget;

	private GameObject Target;				//The state that creates the party (SetTarget)

	private void Awake ()
	{
		Instance = this;
	}

	/* ---------------STATES--------------- */
	public void PopOutOfSeeAndDo ()
	{
		AppStateManager.Instance.ReturnToMantra ();
	}

	public void PopToRoot ()
	{
		AppStateManager.Instance.PopToRoot ();
	}

	public void PopToMain (int delay)
	{
		StartCoroutine (DelayPopToMain (delay));
	}

	private IEnumerator DelayPopToMain (int delay)
	{
		yield return new WaitForSeconds (delay);
		AppStateManager.Instance.ReturnToMantra ();
	}

	public void ActivateExitButton ()
	{
		ExitButton.SetActive (true);
	}

	public void DeactivateExitButton ()
	{
		ExitButton.SetActive (false);
	}

	//The Exit button goes once the state pushed over See & Do has come in
	public void DelayDeactivateExitButton ()
	{
		StartCoroutine (DelayDeactivate ());
	}

	private IEnumerator DelayDeactivate ()
	{
		yield return new WaitForSeconds (AppStateManager.Instance.TransitionTime);
		DeactivateExitButton ();
	}

	/* ---------------SERVICE ANSWERS--------------- */
	public List<Party> GetPartiesFromResponse (string response)
	{
		List<Party> parties = new List<Party> ();
		foreach (object partyDef in JsonReader.Deserialize<System.Array> (response))
		{
			parties.Add (new Party (ValuesAsStrings (partyDef)));
		}
		return parties;
	}

	public Party GetPartyFromResponse (string response)
	{
		return new Party (ValuesAsStrings (JsonReader.Deserialize<Dictionary<string, object>> (response)));
	}

	public List<Rsvp> GetRSVPSFromResponse (string response)
	{
		List<Rsvp> rsvps = new List<Rsvp> ();
		foreach (object rsvpDef in JsonReader.Deserialize<System.Array> (response))
		{
			rsvps.Add (new Rsvp (ValuesAsStrings (rsvpDef)));
		}
		return rsvps;
	}

	public int GetIntFromResponse (string response, string key)
	{
		return int.Parse (JsonReader.Deserialize<Dictionary<string, object>> (response)[key].ToString ());
	}

	private Dictionary<string, string> ValuesAsStrings (object definition)
	{
		Dictionary<string, string> values = new Dictionary<string, string> ();
		foreach (KeyValuePair<string, object> kv in (Dictionary<string, object>) definition)
		{
			values[kv.Key] = System.Convert.ToString (kv.Value, CultureInfo.InvariantCulture);
		}
		return values;
	}

	//A string escaped to stand inside a JSON string
	public string stringWithinAString (string text)
	{
		StringBuilder escaped = new StringBuilder ();
		foreach (char c in text)
		{
			switch (c)
			{
			case '\\': escaped.Append ("\\\\"); break;
			case '"': escaped.Append ("\\\""); break;
			case '\n': escaped.Append ("\\n"); break;
			case '\r': escaped.Append ("\\r"); break;
			case '\t': escaped.Append ("\\t"); break;
			default: escaped.Append (c); break;
			}
		}
		return escaped.ToString ();
	}

	/* ---------------NAMES AND NUMBERS--------------- */
	public string GetMonth (int month)
	{
		return CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName (month);
	}

	public int ConvertHourToTwelve (int hour)
	{
		return hour % 12 == 0 ? 12 : hour % 12;
	}

	public int GetDifficulty (string difficulty)
	{
		switch (difficulty)
		{
		case "Beginner": return 1;
		case "Intermediate": return 2;
		case "Advanced": return 3;
		default: return 4;
		}
	}

	public string GetDifficultyName (int difficulty)
	{
		return APIManager.Instance.GetDifficulty (difficulty);
	}

	public string GetVisibility (bool isPublic)
	{
		return isPublic ? "Public" : "Private";
	}

	public GameObject GetIcon (string difficulty, string visibility)
	{
		return Icons.Find (icon => icon.name.Contains (difficulty) && icon.name.Contains (visibility));
	}

	/* ---------------FINDING AND JOINING A PARTY--------------- */
	public bool CheckForCustomMantra (string agenda)
	{
		return AgendaMantras (agenda).Exists (mantra => mantra["difficulty"].ToString () == "Custom");
	}

	//A Definition for each mantra of the party's agenda; a custom one carries the address of its recording
	public List<GameObject> GetMantrasFromAgenda (string agenda)
	{
		List<GameObject> mantras = new List<GameObject> ();
		foreach (Dictionary<string, object> mantra in AgendaMantras (agenda))
		{
			Definition definition = new GameObject (mantra["title"].ToString ()).AddComponent<Definition> ();
			definition.transform.parent = transform;
			definition.ID = mantra["id"].ToString ();
			definition.Title = mantra["title"].ToString ();
			definition.Difficulty = mantra["difficulty"].ToString ();
			definition.MaxBeads = System.Convert.ToInt32 (mantra["beads"]);
			definition.MaxMalas = System.Convert.ToInt32 (mantra["malas"]);
			definition.CustomURL = mantra.ContainsKey ("url") ? mantra["url"].ToString () : string.Empty;
			Definition builtIn = DefinitionManager.Instance.GetDefinition (definition.ID, definition.Difficulty, false);
			float clipLength = mantra.ContainsKey ("clip_length") ? System.Convert.ToSingle (mantra["clip_length"]) : 0f;
			definition.Clip = builtIn != null ? builtIn.Clip : AudioClip.Create (definition.Title, (int) (clipLength * 44100), 1, 44100, false);
			mantras.Add (definition.gameObject);
		}
		return mantras;
	}

	//The recording of a custom mantra, kept as RecordedAudio/<id>.wav; counted in filesDownloaded even when it fails
	public IEnumerator DownloadCustomFile (string agenda, string url, string id)
	{
		WWW download = new WWW (url);
		yield return download;
		if (download.error == null)
		{
			string folder = Application.persistentDataPath + "/RecordedAudio/";
			System.IO.Directory.CreateDirectory (folder);
			System.IO.File.WriteAllBytes (folder + (id.Contains (".wav") ? id : id + ".wav"), download.bytes);
		}
		filesDownloaded++;
	}

	//Joins a public party (partyJoin), then accepts the RSVP as the target's SetRSVP does; ErrorRSVP looks the RSVP up instead
	public void PartyJoin (int partyID, GameObject target)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("party", partyID.ToString ());
		adapter.partyJoin.Call (args, null, delegate (int rsvpID, object tag, ExceptionWithCode error) {
			if (error != null)
			{
				target.SendMessage ("ErrorRSVP", partyID, SendMessageOptions.DontRequireReceiver);
				return;
			}
			target.SendMessage ("SetRSVP", rsvpID, SendMessageOptions.DontRequireReceiver);
		}, true);
	}

	//The mantras of an agenda: one mantra, or a session with its "session_mantras"
	private List<Dictionary<string, object>> AgendaMantras (string agenda)
	{
		List<Dictionary<string, object>> mantras = new List<Dictionary<string, object>> ();
		if (string.IsNullOrEmpty (agenda))
		{
			return mantras;
		}
		Dictionary<string, object> definition = JsonReader.Deserialize<Dictionary<string, object>> (agenda);
		if (definition.ContainsKey ("session_mantras"))
		{
			foreach (KeyValuePair<string, object> mantra in (Dictionary<string, object>) definition["session_mantras"])
			{
				mantras.Add ((Dictionary<string, object>) mantra.Value);
			}
		}
		else if (definition.ContainsKey ("id"))
		{
			mantras.Add (definition);
		}
		return mantras;
	}

	/* ---------------CREATING A PARTY--------------- */
	public void SetTarget (GameObject target)
	{
		Target = target;
	}

	//Creates the party in hand (currentParty), invites IndividualEmails to it, then returns to My Events
	public void CreateDictionary ()
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("name", currentParty.Title);
		args.Add ("description", currentParty.Description);
		args.Add ("start_time", currentParty.Date.ToUniversalTime ().ToString ("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
		args.Add ("duration", GetAgendaDuration (currentParty.Agenda).ToString ());
		args.Add ("public", (currentParty.Visibility == "Public").ToString ().ToLower ());
		args.Add ("agenda", currentParty.Agenda);
		args.Add ("product", "mantra");
		args.Add ("difficulty", GetDifficulty (currentParty.Difficulty).ToString ());
		adapter.partyCreate.Call (args, null, delegate (int partyID, object tag, ExceptionWithCode error) {
			Target.GetComponent<InviteIndividualsState> ().DeactivateTimeOut ();
			if (error != null)
			{
				PopUpManager.Instance.RemoveStatus ();
				PopUpManager.Instance.CreateErrorOverlay (error.Message);
				return;
			}
			TempPartyID = partyID;
			foreach (string email in IndividualEmails)
			{
				CreateRSVP (email);
			}
			IndividualEmails.Clear ();
			emailNames.Clear ();
			PopUpManager.Instance.Success ();
			Target.SendMessage ("RemoveOverlay");
			AppStateManager.Instance.PopTo (Target.GetComponent<InviteIndividualsState> ().MyEvents);
		}, true);
	}

	//The session's length in seconds: each mantra's clip for its beads and malas
	private int GetAgendaDuration (string agenda)
	{
		float seconds = 0f;
		foreach (Dictionary<string, object> m in AgendaMantras (agenda))
		{
			seconds += System.Convert.ToSingle (m["clip_length"]) * System.Convert.ToInt32 (m["beads"]) * System.Convert.ToInt32 (m["malas"]);
		}
		return (int) Math.Ceiling (seconds);
	}

	//An invitation to the party in hand (TempPartyID) for that e-mail
	public void CreateRSVP (string email)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("party", TempPartyID.ToString ());
		args.Add ("email", email);
		adapter.rsvpCreate.Call (args, null, delegate (int rsvpID, object tag, ExceptionWithCode error) {
			if (error != null)
			{
				PopUpManager.Instance.CreateErrorOverlay (error.Message);
			}
		}, true);
	}

	//The agenda of a mantra or of a session of mantras, as the party views read it
	public string GetSessionJSON (string id)
	{
		DefinitionManager defs = DefinitionManager.Instance;
		foreach (List<GameObject> list in new List<GameObject>[] { defs.BeginnerDefs, defs.IntermediateDefs, defs.AdvancedDefs, defs.SessionDefs })
		{
			foreach (GameObject defObject in list)
			{
				Definition def = defObject.GetComponent<Definition> ();
				if (def.ID != id)
				{
					continue;
				}
				if (def.Mantras.Count == 0)
				{
					return JsonWriter.Serialize (GetMantraDictionary (def));
				}
				Dictionary<string, object> mantras = new Dictionary<string, object> ();
				for (int i = 0; i < def.Mantras.Count; i++)
				{
					mantras[i.ToString ()] = GetMantraDictionary (def.Mantras[i].GetComponent<Definition> ());
				}
				Dictionary<string, object> session = new Dictionary<string, object> ();
				session["session_mantras"] = mantras;
				return JsonWriter.Serialize (session);
			}
		}
		return string.Empty;
	}

	private Dictionary<string, object> GetMantraDictionary (Definition def)
	{
		Dictionary<string, object> mantra = new Dictionary<string, object> ();
		mantra["id"] = def.ID;
		mantra["difficulty"] = def.Difficulty;
		mantra["title"] = def.Title;
		mantra["beads"] = def.MaxBeads;
		mantra["malas"] = def.MaxMalas;
		mantra["clip_length"] = def.Clip != null ? def.Clip.length : 0f;
		return mantra;
	}

	//The account API's preferences, handed to the target as RetrievedData (or FailedToRetrieveData)
	public void GetMantraData (GameObject target)
	{
		LoginManager.Instance.clientServerAPI.uniMedGetData (delegate {
			target.SendMessage ("RetrievedData", _Data);
		}, delegate {
			target.SendMessage ("FailedToRetrieveData");
		});
	}

	//The custom sessions of the preferences into DefinitionManager.SessionDefs, then gotMantras on the target:
	//{"sessions": [{"id", "title", "mantras": [{"id", "difficulty", "beads", "malas"} of a built-in mantra]}]}
	public IEnumerator GetMantrasFromData (string data, GameObject target)
	{
		DefinitionManager defs = DefinitionManager.Instance;
		foreach (GameObject session in defs.SessionDefs)
		{
			Destroy (session);
		}
		defs.SessionDefs.Clear ();
		Dictionary<string, object> prefs = string.IsNullOrEmpty (data) ? new Dictionary<string, object> () : JsonReader.Deserialize<Dictionary<string, object>> (data);
		if (prefs.ContainsKey ("sessions"))
		{
			foreach (Dictionary<string, object> session in (System.Array) prefs["sessions"])
			{
				GameObject sessionObject = new GameObject (session["title"].ToString ());
				sessionObject.transform.parent = defs.transform;
				Definition sessionDef = sessionObject.AddComponent<Definition> ();
				sessionDef.ID = session["id"].ToString ();
				sessionDef.Title = sessionObject.name;
				sessionDef.Difficulty = "Custom";
				foreach (Dictionary<string, object> mantra in (System.Array) session["mantras"])
				{
					Definition builtIn = defs.GetDefinition (mantra["id"].ToString (), mantra["difficulty"].ToString (), false);
					if (builtIn == null)
					{
						continue;				//A mantra of another app
					}
					Definition def = (Instantiate (builtIn.gameObject) as GameObject).GetComponent<Definition> ();
					def.name = builtIn.name;
					def.transform.parent = sessionObject.transform;
					def.MaxBeads = System.Convert.ToInt32 (mantra["beads"]);
					def.MaxMalas = System.Convert.ToInt32 (mantra["malas"]);
					sessionDef.Mantras.Add (def.gameObject);
				}
				defs.SessionDefs.Add (sessionObject);
			}
		}
		target.SendMessage ("gotMantras");
		yield break;
	}

	/* ---------------MANTRA PRACTICE--------------- */
	//The agenda of a custom mantra or session: the same JSON as the built-in ones'
	public string GetCustomJSON (string id, string kind)
	{
		return GetSessionJSON (id);
	}

	/* ---------------THE PRACTICE LOG--------------- */
	//The log of the last twelve months, one month object each; the answer goes to the target's RetrievedData
	public void GetLogData (GameObject target)
	{
		logTarget = target;
		DateTime now = DateTime.Now;
		LoginManager.Instance.clientServerAPI.uniMedGetLog (new DateTime (now.Year, now.Month, 1).AddMonths (-11), now, LogRetrieved, LogNotRetrieved);
	}

	private void LogRetrieved ()
	{
		logTarget.SendMessage ("RetrievedData", _Data);
	}

	private void LogNotRetrieved ()
	{
		logTarget.SendMessage ("FailedToRetrieveData");
	}

	//Events: {"id", "name", "timestamp" (local time), "data"}. A "workoutDidEnd" is a practice (data: title, difficulty,
	//beads, malas, description, position, attentiveness, and party when it was a See & Do session); a "noteEdited"
	//(read after the practices) replaces the text of the practice whose id is its data's note.
	public void GetNotesFromLog (string log)
	{
		System.Array events = JsonReader.Deserialize<System.Array> (log);
		foreach (string name in new string[] { "workoutDidEnd", "noteEdited" })
		{
			foreach (object entry in events)
			{
				Dictionary<string, object> logEvent = (Dictionary<string, object>) entry;
				Dictionary<string, object> data = logEvent.ContainsKey ("data") ? (Dictionary<string, object>) logEvent["data"] : new Dictionary<string, object> ();
				if (logEvent["name"].ToString () != name)
				{
					continue;
				}
				if (name == "noteEdited")
				{
					Note edited = FindNote (LogText (data, "note"));
					if (edited != null)
					{
						SetNoteText (edited, data);
					}
					continue;
				}
				DateTime time = DateTime.Parse (logEvent["timestamp"].ToString ());
				GameObject month = LogManager.Instance.Months.Find (m => m.name.Contains (GetMonth (time.Month)));
				GameObject noteObject = new GameObject ("Note");
				noteObject.transform.parent = month.transform;
				Note note = noteObject.AddComponent<Note> ();
				note.ID = logEvent["id"].ToString ();
				note.Year = time.Year;
				note.Month = time.Month;
				note.Day = time.Day;
				note.DayOfWeek = time.DayOfWeek.ToString ();
				note.Hour = time.Hour;
				note.Minute = time.Minute;
				note.Second = time.Second;
				note.TT = time.Hour < 12 ? "am" : "pm";
				note.Title = LogText (data, "title");
				note.Difficulty = LogText (data, "difficulty");
				note.Beads = System.Convert.ToInt32 (data.ContainsKey ("beads") ? data["beads"] : 0);
				note.Malas = System.Convert.ToInt32 (data.ContainsKey ("malas") ? data["malas"] : 0);
				note.MantraNote = LogText (data, "party") == string.Empty || LogText (data, "party") == "0";
				SetNoteText (note, data);
				month.GetComponent<NoteManager> ().Notes.Add (noteObject);
			}
		}
	}

	//Stores the note's text back to the account log (a "noteEdited" event), and into the note at once
	public void EditNote (string id, string description, string position, string attentiveness)
	{
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data["note"] = id;
		data["description"] = description;
		data["position"] = position;
		data["attentiveness"] = attentiveness;
		SetNoteText (FindNote (id), data);
		Dictionary<string, object> edit = new Dictionary<string, object> ();
		edit["name"] = "noteEdited";
		edit["timestamp"] = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		edit["data"] = data;
		LoginManager.Instance.clientServerAPI.uniMedSendEvents (JsonWriter.Serialize (edit), "noteEdited", NoteEdited, NoteNotEdited);
	}

	private void NoteEdited ()
	{
	}

	private void NoteNotEdited ()
	{
		PopUpManager.Instance.CreateErrorOverlay (LoginManager.Instance.clientServerAPI.error);
	}

	private Note FindNote (string id)
	{
		foreach (GameObject month in LogManager.Instance.Months)
		{
			GameObject found = month.GetComponent<NoteManager> ().Notes.Find (n => n.GetComponent<Note> ().ID == id);
			if (found != null)
			{
				return found.GetComponent<Note> ();
			}
		}
		return null;
	}

	private void SetNoteText (Note note, Dictionary<string, object> data)
	{
		note.Description = LogText (data, "description");
		note.Position = LogText (data, "position");
		note.Attentiveness = LogText (data, "attentiveness");
	}

	private string LogText (Dictionary<string, object> data, string key)
	{
		return data.ContainsKey (key) && data[key] != null ? System.Convert.ToString (data[key], CultureInfo.InvariantCulture) : string.Empty;
	}
}
