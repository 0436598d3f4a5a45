using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The parties of a month, as Note objects.
/// </summary>
public class PartyList : MonoBehaviour {
	
	public List<GameObject> Parties = new List<GameObject>();
}
