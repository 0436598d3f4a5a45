using UnityEngine;

/// <summary>
/// The completion overlay of a practice.
/// </summary>
public class MantraCompleteState : MonoBehaviour {
	
	public void Initialize () {
		// TODO(issue 8)
	}
}
