/*
 * Holds Inspector references to a note grid, a placeholder and a date label.
 */
using UnityEngine;

public class NoteViewManager : MonoBehaviour {
	
	public GameObject NoteUIGrid;
	public GameObject Placeholder;
	public UILabel NoteDate;
}
