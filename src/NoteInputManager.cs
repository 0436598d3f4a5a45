/*
 * Exposes a Description label for assignment in the Inspector.
 */
using UnityEngine;

public class NoteInputManager : MonoBehaviour {
	
	public UILabel Description;
}
