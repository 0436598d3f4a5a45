/*
 * Wraps the party server calls: each public method builds a dictionary of string arguments, calls
 * an endpoint of the ApiAdapter that PersistenceManager holds, and in the callback either sends a
 * named message to the GameObject that asked or updates shared state. Most replies use
 * SendMessageOptions.DontRequireReceiver, so a target without the handler is silently skipped.
 * Update polls every ten seconds for an accepted party about to start, but only once the user is
 * logged in and GetServerTime has stored the server clock offset. A party found that way fills
 * PersistenceManager's TempParty, tempSessionMantras and SeeAndDoSessionReady before a new mantra
 * state is pushed. RemovePartyMantras clears them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The party API calls as the states make them: each call goes through the ApiAdapter and ends in a message
/// (or an IPartyControl call) to the state that asked.
/// </summary>
public class APIManager : MonoBehaviour, ITimeOutControl
{
	/// <summary>
	/// Set in Awake, so it stays null until this component has woken.
	/// </summary>
	public static APIManager Instance;

	public int Invitations;						//The user's pending invitations in the coming week
	public bool PartyWaiting;					//While a login is under way (or a party session is pending)
	public bool ServerTimeOffsetReceived;

	private GameObject TimeOutTarget;

	private void Awake ()
	{
		Instance = this;
	}

	/// <summary>
	/// Read on every call rather than cached, so each call uses whatever adapter PersistenceManager
	/// holds at that moment.
	/// </summary>
	private ApiAdapter adapter
	{
		get { return PersistenceManager.Instance.adapter; }
	}

	/// <summary>
	/// Any value other than 1, 2 or 3 (0, negative, 4 and up) maps to "Custom".
	/// </summary>
	public string GetDifficulty (int difficulty)
	{
		switch (difficulty)
		{
		case 1: return "Beginner";
		case 2: return "Intermediate";
		case 3: return "Advanced";
		default: return "Custom";
		}
	}

	/* ---------------SERVER TIME AND INVITATIONS--------------- */
	public void GetServerTime ()
	{
		adapter.serverTime.Call (new Dictionary<string, string> (), null, delegate (Dictionary<string, object> times, object tag, ExceptionWithCode error) {
			// On an error or a reply without "time", nothing is stored and
			// ServerTimeOffsetReceived stays false, so Update never starts polling.
			if (error == null && times.ContainsKey ("time"))
			{
				// The parsed value is labelled UTC, and Offset is server minus local UTC: server
				// 12:00:05 against local 12:00:00 gives +5 seconds, which GetStartingParty later
				// adds to DateTime.Now.
				DateTime serverTime = DateTime.SpecifyKind (DateTime.Parse (times["time"].ToString ()), DateTimeKind.Utc);
				PersistenceManager.Instance.Offset = serverTime - DateTime.UtcNow;
				ServerTimeOffsetReceived = true;
			}
		}, true);
	}

	public void GetInvitations (GameObject target)
	{
		DateTime now = DateTime.Now;
		DateTime toDate = now.AddDays (7);
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("product", "mantra");
		args.Add ("range_start", now.ToUniversalTime ().ToString ());
		// The range ends at 23:59:59 local on the seventh day ahead: from Monday 15:00 it runs to
		// the next Monday 23:59:59, and both bounds are sent in UTC.
		args.Add ("range_end", new DateTime (toDate.Year, toDate.Month, toDate.Day, 23, 59, 59).ToUniversalTime ().ToString ());
		args.Add ("status", "0");
		adapter.userParties.Call (args, null, delegate (List<Party> parties, object tag, ExceptionWithCode error) {
			if (error == null)
			{
				// The count is stored before the target is told to refresh, so SetStateVaribles
				// can read Invitations directly.
				Invitations = parties.Count;
				target.SendMessage ("SetStateVaribles", SendMessageOptions.DontRequireReceiver);
			}
		}, true);
	}

	/* ---------------FINDING AND JOINING A PARTY--------------- */
	public void GetFeatures (GameObject target)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("product", "mantra");
		adapter.partyListFeatured.Call (args, null, delegate (List<Party> parties, object tag, ExceptionWithCode error) {
			PartiesTo (target, parties, error);
		}, true);
	}

	//The difficulty comes as a name ("Beginner") or as its number ("1")
	public void GetPublicParties (bool party, bool sortParty, bool invitationParty, GameObject target, DateTime rangeStart, DateTime rangeEnd, string difficulty, bool skipCache)
	{
		Dictionary<string, string> args = RangeArgs (rangeStart, rangeEnd);
		args.Add ("difficulty", DifficultyNumber (difficulty));
		adapter.partyListPublicWithProductAndDifficulty.Call (args, null, delegate (List<Party> parties, object tag, ExceptionWithCode error) {
			PartiesTo (target, parties, error);
		}, skipCache);
	}

	/// <summary>
	/// Makes one count request using only firstDay's UTC offset, so it suits a range with no
	/// daylight saving change in it.
	/// </summary>
	public void GetRSVPAndPartyCount (string difficulty, GameObject target, DateTime firstDay, DateTime lastDay)
	{
		GetCount (difficulty, target, firstDay, lastDay, delegate (Dictionary<string, object> count) {
			target.SendMessage ("SetCount", count, SendMessageOptions.DontRequireReceiver);
		});
	}

	//A week across a daylight saving change: the days before the change and the days from it are counted each with their own offset
	public void GetRSVPAndPartyCountDLS (string difficulty, GameObject target, DateTime firstDay, DateTime lastDay)
	{
		// Steps forward from the midnight after firstDay to the first midnight whose offset
		// differs from firstDay's, stopping at lastDay. If the clocks change Sunday 02:00, Sunday
		// 00:00 still has the old offset, so the split falls at Monday 00:00.
		DateTime change = firstDay.Date.AddDays (1);
		while (change < lastDay && UtcOffset (change) == UtcOffset (firstDay))
		{
			change = change.AddDays (1);
		}
		// The second request starts only after the first succeeds. If either fails, GetCount sends
		// ErrorRetrievingCount and SetCount never arrives. Keys in the later result overwrite the
		// same keys in the earlier one.
		GetCount (difficulty, target, firstDay, change.AddSeconds (-1), delegate (Dictionary<string, object> before) {
			GetCount (difficulty, target, change, lastDay, delegate (Dictionary<string, object> after) {
				foreach (KeyValuePair<string, object> day in after)
				{
					before[day.Key] = day.Value;
				}
				target.SendMessage ("SetCount", before, SendMessageOptions.DontRequireReceiver);
			});
		});
	}

	public void GetPartyInfo (int partyID, GameObject target, string errorText)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("party", partyID.ToString ());
		adapter.partyInfo.Call (args, null, delegate (Party party, object tag, ExceptionWithCode error) {
			// On failure the status popup is removed and the given error text is shown; the target
			// hears nothing.
			if (error != null)
			{
				PopUpManager.Instance.RemoveStatus ();
				PopUpManager.Instance.CreateErrorOverlay (errorText);
				return;
			}
			target.SendMessage ("PartyInfo", party, SendMessageOptions.DontRequireReceiver);
		}, true);
	}

	/// <summary>
	/// Both bounds are converted to UTC and formatted with DateTime's default ToString for the
	/// current culture.
	/// </summary>
	private Dictionary<string, string> RangeArgs (DateTime rangeStart, DateTime rangeEnd)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("product", "mantra");
		args.Add ("range_start", rangeStart.ToUniversalTime ().ToString ());
		args.Add ("range_end", rangeEnd.ToUniversalTime ().ToString ());
		return args;
	}

	private string DifficultyNumber (string difficulty)
	{
		int number;
		// A numeric string passes unchanged ("2" stays "2"); a name goes through
		// PersistenceManager.GetDifficulty and is sent as the text of its result.
		return int.TryParse (difficulty, out number) ? difficulty : PersistenceManager.Instance.GetDifficulty (difficulty).ToString ();
	}

	private int UtcOffset (DateTime localTime)
	{
		// Whole minutes: a local zone at UTC-5 gives -300.
		return (int) TimeZoneInfo.Local.GetUtcOffset (localTime).TotalMinutes;
	}

	//Counts per local day: {"YYYY-MM-DD": {"parties": n, "rsvps": n}}
	private void GetCount (string difficulty, GameObject target, DateTime firstDay, DateTime lastDay, Action<Dictionary<string, object>> counted)
	{
		Dictionary<string, string> args = RangeArgs (firstDay, lastDay);
		args.Add ("difficulty", DifficultyNumber (difficulty));
		// The server gets one offset per request, which is why the daylight saving variant splits
		// its range in two.
		args.Add ("utc_offset", UtcOffset (firstDay).ToString ());
		adapter.partyAndRSVPPublicCountWithProductAndDifficulty.Call (args, null, delegate (Dictionary<string, object> count, object tag, ExceptionWithCode error) {
			if (error != null)
			{
				target.SendMessage ("ErrorRetrievingCount", SendMessageOptions.DontRequireReceiver);
				return;
			}
			counted (count);
		}, true);
	}

	/// <summary>
	/// Shared by every list call: an error sends ErrorRetrievingParty, otherwise PartyReady carries
	/// the list.
	/// </summary>
	private void PartiesTo (GameObject target, List<Party> parties, ExceptionWithCode error)
	{
		if (error != null)
		{
			target.SendMessage ("ErrorRetrievingParty", SendMessageOptions.DontRequireReceiver);
			return;
		}
		target.SendMessage ("PartyReady", parties, SendMessageOptions.DontRequireReceiver);
	}

	/* ---------------MY PARTIES, INVITATIONS, LEAVING--------------- */
	//The user's parties in the range with that RSVP status: 1 accepted, 0 invited
	public void GetParties (bool party, bool sortParty, bool invitationParty, GameObject target, DateTime rangeStart, DateTime rangeEnd, int status, bool skipCache)
	{
		Dictionary<string, string> args = RangeArgs (rangeStart, rangeEnd);
		args.Add ("status", status.ToString ());
		adapter.userParties.Call (args, null, delegate (List<Party> parties, object tag, ExceptionWithCode error) {
			PartiesTo (target, parties, error);
		}, skipCache);
	}

	public void GetRsvpID (int partyID, GameObject target)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("party", partyID.ToString ());
		// The target gets either rsvpIDRetrieved with the id or failedToGetRSVPID with no
		// argument.
		adapter.rsvpForParty.Call (args, null, delegate (int rsvpID, object tag, ExceptionWithCode error) {
			if (error != null)
			{
				target.SendMessage ("failedToGetRSVPID", SendMessageOptions.DontRequireReceiver);
				return;
			}
			target.SendMessage ("rsvpIDRetrieved", rsvpID, SendMessageOptions.DontRequireReceiver);
		}, true);
	}

	//response 1 accepts, -1 leaves the party
	public void RsvpRespond (int rsvpID, int response, GameObject target, string errorText)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("rsvp", rsvpID.ToString ());
		args.Add ("response", response.ToString ());
		adapter.rsvpRespond.Call (args, null, delegate (int rsvp, object tag, ExceptionWithCode error) {
			// On an error the overlay is shown and RespondedError is sent; on success Responded
			// carries the id the server returned.
			if (error != null)
			{
				PopUpManager.Instance.CreateErrorOverlay (errorText);
				target.SendMessage ("RespondedError", SendMessageOptions.DontRequireReceiver);
				return;
			}
			target.SendMessage ("Responded", rsvp, SendMessageOptions.DontRequireReceiver);
		}, true);
	}

	/* ---------------CREATING A PARTY--------------- */
	public void VerifyUser (string email, GameObject target)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("email", email);
		// On an error nothing is sent and any running timeout is left to expire. ValidUser is sent
		// without DontRequireReceiver, so Unity reports an error if the target lacks it.
		adapter.userIsValid.Call (args, null, delegate (int valid, object tag, ExceptionWithCode error) {
			if (error == null)
			{
				DeactivateTimeOut ();
				target.SendMessage ("ValidUser", valid);
			}
		}, true);
	}

	public void GetListFromParty (string partyID, GameObject target)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("party", partyID);
		adapter.userListForParty.Call (args, null, delegate (List<Rsvp> rsvps, object tag, ExceptionWithCode error) {
			if (error == null)
			{
				// Also sent without DontRequireReceiver, so the target needs a SetInvitationList
				// handler.
				target.SendMessage ("SetInvitationList", rsvps);
			}
		}, true);
	}

	public void ActivateTimeOut (GameObject callBackTarget, float Duration)
	{
		TimeOutTarget = callBackTarget;
		// Started by name so that DeactivateTimeOut can stop it by the same name. Only one target
		// is stored, and a later call replaces it.
		StartCoroutine ("TimeOut", Duration);
	}

	public void DeactivateTimeOut ()
	{
		// Stops every TimeOut coroutine this behaviour started by name.
		StopCoroutine ("TimeOut");
	}

	private IEnumerator TimeOut (float time)
	{
		yield return new WaitForSeconds (time);
		if (TimeOutTarget != null)
		{
			(TimeOutTarget.GetComponent (typeof (ITimeOutControl)) as ITimeOutControl).DeactivateTimeOut ();
		}
	}

	/* ---------------THE PARTY SESSION--------------- */
	public GameObject Mantra;					//The mantra state prefab: a joined party's session plays in a new one
	private GameObject thisMantra;
	/// <summary>
	/// Starts at 0, so the first poll runs on the first frame on which Update's conditions hold.
	/// </summary>
	private float PartyTimer;

	//Every ten seconds, logged in and with no session pending: is one of the user's parties about to start?
	private void Update ()
	{
		if (PersistenceManager.Instance.LoggedIn && ServerTimeOffsetReceived && !PersistenceManager.Instance.SeeAndDoSessionReady)
		{
			PartyTimer -= Time.deltaTime;
			if (PartyTimer <= 0)
			{
				// Reset before the request, so the next poll waits ten seconds whether or not this
				// reply has arrived.
				PartyTimer = 10;
				GetStartingParty ();
			}
		}
	}

	//The user's accepted parties starting in the next half minute of server time
	private void GetStartingParty ()
	{
		// Estimates server time as local time plus the stored offset; status 1 asks only for
		// accepted parties in the next 30 seconds.
		DateTime now = DateTime.Now.Add (PersistenceManager.Instance.Offset);
		Dictionary<string, string> args = RangeArgs (now, now.AddSeconds (30));
		args.Add ("status", "1");
		adapter.userParties.Call (args, null, delegate (List<Party> parties, object tag, ExceptionWithCode error) {
			// SeeAndDoSessionReady is checked again in the callback, so a session begun while this
			// request was pending is not started twice. Only the first party listed is used.
			if (error == null && parties.Count > 0 && !PersistenceManager.Instance.SeeAndDoSessionReady)
			{
				StartPartySession (parties[0]);
			}
		}, true);
	}

	//The party's session: its mantras in a new mantra state, which counts down to the start and plays them
	private void StartPartySession (Party party)
	{
		// The shared PersistenceManager fields are filled before the new state is instantiated and
		// pushed. Setting SeeAndDoSessionReady stops the polling in Update until
		// RemovePartyMantras clears it.
		PersistenceManager.Instance.TempParty = party;
		PersistenceManager.Instance.currentPartyDate = party.StartTime;
		PersistenceManager.Instance.tempSessionMantras = PersistenceManager.Instance.GetMantrasFromAgenda (party.Agenda);
		PersistenceManager.Instance.SeeAndDoSessionReady = true;
		AudioManager.Instance.InitializeSchedule (party.Agenda);

		// Any earlier session state held here is destroyed, so this field tracks at most one.
		if (thisMantra != null)
		{
			Destroy (thisMantra);
		}
		thisMantra = Instantiate (Mantra) as GameObject;
		AppStateManager.Instance.PushState (thisMantra);
	}

	//The party session is over (left or ended)
	public void RemovePartyMantras ()
	{
		// Destroys each session mantra, replaces the list with an empty one and clears the flag,
		// which lets Update poll again.
		foreach (GameObject mantra in PersistenceManager.Instance.tempSessionMantras)
		{
			Destroy (mantra);
		}
		PersistenceManager.Instance.tempSessionMantras = new List<GameObject> ();
		PersistenceManager.Instance.SeeAndDoSessionReady = false;
	}

	//Leaving the party session failed: the session is dropped all the same
	public void apiAdapterError ()
	{
		RemovePartyMantras ();
		PopUpManager.Instance.CreateErrorOverlay ("Unable to connect to the server.");
	}
}
