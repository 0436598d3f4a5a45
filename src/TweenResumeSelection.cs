/*
 * Slides this object sideways with iTween, flipping direction each call: -7, then +7 back. Each
 * completed move toggles Return.
 */
using UnityEngine;

public class TweenResumeSelection : MonoBehaviour {
	
	bool Return;
	float Amount = 7.0f;
	
	public void MoveBy () {
		
		Amount = -Amount;
		
		iTween.MoveBy (gameObject, iTween.Hash ("x", (Amount), "easeType", "easeInOutSine", "loopType", "none", "time", 0.3, "oncomplete", "OnComplete"));
	}
	
	void OnComplete () {

		if(Return) {
			Return = false;	
		}
		else {
			Return = true;
		}
	}
}
