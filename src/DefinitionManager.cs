using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mantra and session definitions, one GameObject with a Definition each, by level.
/// </summary>
public class DefinitionManager : MonoBehaviour {
	
	public static DefinitionManager Instance;
	
	public List<GameObject> BeginnerDefs = new List<GameObject>();
	public List<GameObject> IntermediateDefs = new List<GameObject>();
	public List<GameObject> AdvancedDefs = new List<GameObject>();
	public List<GameObject> SessionDefs = new List<GameObject>();
	
	void Awake () {
		Instance = this;
	}
	
	public Definition GetDefinition (string titleOrID, string difficulty, bool session) {
		// TODO(issue 7)
		return null;
	}
}
