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
	
	private List<AudioClip> schedule = new List<AudioClip>();	//The clip of each bead of the agenda, in order
	private bool continuous;									//Automatic: the next bead's clip follows once the mantra state has counted the last
	private bool paused;
	
	void Awake () {
		Instance = this;
	}
	
	void Update () {
		if (continuous && inProcess && !clipPlaying && !finished) {
			Play (1);
		}
	}
	
	//One clip for each bead of each mala of each mantra of the agenda (a mantra or a session of mantras)
	public void InitializeSchedule (string agenda) {
		ClearSchedulePlayer ();
		
		foreach (GameObject mantra in PersistenceManager.Instance.GetMantrasFromAgenda (agenda)) {
			Definition def = mantra.GetComponent<Definition> ();
			
			for (int i = 0; i < def.MaxBeads * def.MaxMalas; i++) {
				schedule.Add (def.Clip);
			}
			Destroy (mantra);
		}
	}
	
	//Plays the current bead's clip: mode 1 (automatic) goes on bead after bead, mode 0 (manual) plays the one
	public void Play (int mode) {
		continuous = mode == 1;
		inProcess = false;
		paused = false;
		finished = currentBead >= schedule.Count;
		
		if (!finished) {
			audioSource_Party.clip = schedule[currentBead];
			audioSource_Party.Play ();
			clipPlaying = true;
		}
	}
	
	public void Resume (int mode) {
		if (paused) {
			continuous = mode == 1;
			paused = false;
			audioSource_Party.UnPause ();
			clipPlaying = true;
		}
		else {
			Play (mode);
		}
	}
	
	public void Stop () {
		paused = audioSource_Party.isPlaying;
		audioSource_Party.Pause ();
		continuous = false;
	}
	
	public void GearShiftToContinuous () {
		continuous = true;
	}
	
	public void ClearSchedulePlayer () {
		audioSource_Party.Stop ();
		schedule.Clear ();
		currentBead = 0;
		clipPlaying = false;
		finished = false;
		inProcess = false;
		moveBead = false;
		continuous = false;
		paused = false;
	}
}
