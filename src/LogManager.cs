using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One object per month, named after it, holding its NoteManager and PartyList.
/// </summary>
public class LogManager : MonoBehaviour {
	
	public static LogManager Instance;
	
	public List<GameObject> Months;
	
	void Awake () {
		Instance = this;
	}
}
