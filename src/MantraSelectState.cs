/*
 * Lists the built-in mantras the first time it activates: one button per Beginner, Intermediate
 * and Advanced definition, each kept by ID. A press on a mantra button stores the pick in
 * PersistenceManager and pushes a fresh mantra state, while Back pops this state.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The built-in mantras, one button each (named after the mantra's ID); a pick opens the practice in a new mantra state.
/// </summary>
public class MantraSelectState : MonoBehaviour, IStateControl {
	
	public GameObject Mantra;				//The mantra state prefab
	public GameObject MantraButton;			//The list button prefab: a UIButtonMessage and a UILabel
	public GameObject ThisUIGrid;
	
	/// <summary>
	/// Keyed by ID, which is also the button's name, so OnButtonPressed finds the definition from
	/// the pressed button.
	/// </summary>
	private Dictionary<string, Definition> Mantras = new Dictionary<string, Definition> ();
	private GameObject thisMantra;
	
	private void Initialize () {
		PopUpManager.Instance.RemoveStatus ();
		
		// Buttons are built once; later activations reuse them. A repeated ID makes two buttons
		// that both map to the later definition.
		if (Mantras.Count == 0) {
			DefinitionManager defs = DefinitionManager.Instance;
			
			foreach (List<GameObject> list in new List<GameObject>[] { defs.BeginnerDefs, defs.IntermediateDefs, defs.AdvancedDefs }) {
				foreach (GameObject defObject in list) {
					Definition def = defObject.GetComponent<Definition> ();
					GameObject button = Instantiate (MantraButton) as GameObject;
					button.name = def.ID;
					button.transform.parent = ThisUIGrid.transform;
					// Presses come back here as OnButtonPressed.
					button.GetComponent<UIButtonMessage> ().target = gameObject;
					button.GetComponent<UILabel> ().text = def.Title + " - " + def.Difficulty + ", " + def.MaxMalas + " x " + def.MaxBeads + " beads";
					Mantras[def.ID] = def;
				}
			}
		}
	}
	
	private void OnButtonPressed (GameObject thisButton) {
		if (thisButton.name == "Back") {
			AppStateManager.Instance.PopState ();
		}
		else {
			Definition def = Mantras[thisButton.name];
			PersistenceManager.Instance.TempMantraID = def.ID;
			PersistenceManager.Instance.TempMantraTitle = def.Title;
			PersistenceManager.Instance.TempMantraDifficulty = def.Difficulty;
			
			// Only one practice state exists at a time; the previous one is destroyed first.
			if (thisMantra != null) {
				Destroy (thisMantra);
			}
			thisMantra = Instantiate (Mantra) as GameObject;
			AppStateManager.Instance.PushState (thisMantra);
		}
	}
	
	/// <summary>
	/// Of the IStateControl hooks, only Activate does any work.
	/// </summary>
	public void Activate () {
		Initialize ();
	}
	
	public void Deactivate () {
	}
	
	public void CompletedTransition () {
	}
	
	public void SeeAndDoPush () {
	}
}
