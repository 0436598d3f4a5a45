/*
 * Unity component exposing two public UILabel fields, assignable in the Inspector.
 */
using UnityEngine;

public class AddOverlayData : MonoBehaviour {

	public UILabel Name;
	public UILabel Email;
}
