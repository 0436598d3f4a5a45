using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays an agenda's mantra clips one bead at a time.
/// </summary>
public class AudioManager : MonoBehaviour {
	
	public static AudioManager Instance;
	
	public AudioSource audioSource_Party;
	public List<GameObject> playingSounds = new List<GameObject>();
	public int currentBead;
	public bool clipPlaying;
	public bool finished;
	public bool inProcess;
	public bool moveBead;
	
	void Awake () {
		Instance = this;
	}
	
	// TODO(issue 8)
	public void InitializeSchedule (string agenda) {
	}
	
	public void Play (int mode) {
	}
	
	public void Resume (int mode) {
	}
	
	public void Stop () {
	}
	
	public void GearShiftToContinuous () {
	}
	
	public void ClearSchedulePlayer () {
	}
}
