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
	
	//The participants who arrived at the party (partyLocationInfo) as points on the map: a point each, named after its location, with the first name
	public void PrepareLocations (int partyID, GameObject earthMap, GameObject target) {
		Dictionary<string, string> args = new Dictionary<string, string>();
		args.Add("party", partyID.ToString());
		PersistenceManager.Instance.adapter.partyLocationInfo.Call(args, null, delegate(System.Array locations, object tag, ExceptionWithCode error) {
			if (error != null || StopLocationGrab) {
				return;
			}
			ClearPoints();
			foreach (Dictionary<string, object> location in locations) {
				GameObject point = new GameObject("Location " + location["location"]);
				point.transform.parent = earthMap.transform;
				UILabel name = point.AddComponent<UILabel>();
				name.text = location["first_name"].ToString();
				if (System.Convert.ToInt32(location["user_id"]) == PersistenceManager.Instance.adapter.UserId) {
					userLocPointCreated = true;
				}
				PulseList.Add(point);
			}
		}, true);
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
		foreach (GameObject point in PulseList) {
			Destroy(point);
		}
		PulseList.Clear();
	}
}
