/*
 * Holds a Glow GameObject reference assigned in the Inspector.
 */
using UnityEngine;

public class GlowScript : MonoBehaviour {
	
	public GameObject Glow;
}
