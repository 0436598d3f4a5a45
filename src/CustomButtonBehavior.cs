/*
 * A component holding one UILabel, Title, for other code.
 */
using UnityEngine;

public class CustomButtonBehavior : MonoBehaviour {
	
	public UILabel Title;
}
