using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The party participants' locations as points on the EarthMap object.
/// </summary>
public class LocationManager : MonoBehaviour {
	
	public static LocationManager Instance;
	
	public bool StopLocationGrab;
	public bool userLocPointCreated;
	public List<GameObject> PulseList = new List<GameObject>();
	
	void Awake () {
		Instance = this;
	}
	
	public void PrepareLocations (int partyID, GameObject earthMap, GameObject target) {
		// TODO(issue 6)
	}
	
	//The party session: this user arrives (at the location kept from an earlier arrival; 0: the server gives one), then the points
	public void PrepareLocations (Party party, GameObject earthMap, GameObject target, int userLocation) {
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("party", party.Id.ToString ());
		args.Add ("location", userLocation.ToString ());
		PersistenceManager.Instance.adapter.rsvpArrive.Call (args, null, delegate (int location, object tag, ExceptionWithCode error) {
			if (error == null) {
				PersistenceManager.Instance.UserLocation = location;
				PrepareLocations (party.Id, earthMap, target);
			}
		}, true);
	}
	
	public void ClearPoints () {
		// TODO(issue 6)
	}
}
