/*
 * On the first drag only, sets AppliedForce and passes this bead's GameObject to MantraState's
 * OnDrag.
 */
using UnityEngine;

public class BeadBehavior : MonoBehaviour {
	public bool AppliedForce = false;
	public AudioClip BeadSound;
	public GameObject mantraState;
	
	void OnDrag () {
		
		if (!AppliedForce) {
			AppliedForce = true;
			mantraState.GetComponent<MantraState> ().OnDrag (this.gameObject);
		}
	}
	
}
