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
	
	public void PrepareLocations (Party party, GameObject earthMap, GameObject target, int userLocation) {
		// TODO(issue 8)
	}
	
	public void ClearPoints () {
		// TODO(issue 6)
	}
}
