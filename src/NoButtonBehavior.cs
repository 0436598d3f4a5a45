/*
 * The first click slides the resume panel; Clicked is never cleared, so later clicks do nothing.
 */
using UnityEngine;

public class NoButtonBehavior : MonoBehaviour {
	
	public GameObject ResumePanel;
	
	bool Clicked;
	
	void OnClick () {
		
		if (!Clicked) {
			Clicked = true;
			ResumePanel.GetComponent<TweenResumeSelection> ().MoveBy ();
		}
	}
}
