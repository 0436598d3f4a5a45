using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The masks of a list row, shown or hidden together.
/// </summary>
public class ManageMasks : MonoBehaviour {
	
	public List<GameObject> Masks;
	
	public void ActivateMasks () {
		foreach (GameObject mask in Masks) {
			mask.SetActive(true);
		}
	}
	
	public void DeactivateMasks () {
		foreach (GameObject mask in Masks) {
			mask.SetActive(false);
		}
	}
}
