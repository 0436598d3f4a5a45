using System.Collections.Generic;
using System.Globalization;
using JsonFx.Json;
using UnityEngine;

public class PersistenceManager : MonoBehaviour
{
	public static PersistenceManager Instance;

	public bool LoggedIn;

	private void Awake ()
	{
		Instance = this;
	}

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
}
