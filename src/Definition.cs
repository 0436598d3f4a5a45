using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A mantra or a session of mantras: its beads and malas, its clip, and the check mark of its button.
/// </summary>
public class Definition : MonoBehaviour {
	
	public string ID;
	public string Title;
	public string Difficulty;	//Beginner, Intermediate, Advanced, Custom
	public int MaxBeads;
	public int MaxMalas;
	public int ManualOrAutomatic;
	public AudioClip Clip;
	public string Affirmation;
	public string CustomURL;
	public List<GameObject> Mantras = new List<GameObject>();
	public GameObject Check;
}
