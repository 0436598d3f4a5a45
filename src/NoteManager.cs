using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The logged practices of a month, as Note objects.
/// </summary>
public class NoteManager : MonoBehaviour {
	
	public List<GameObject> Notes = new List<GameObject>();
}
