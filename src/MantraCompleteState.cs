/*
 * Fills the completion overlay and logs the practice. Initialize reads the parent's MantraState,
 * or the party session in hand when SeeAndDoSessionReady is set, then totals beads and malas and
 * times the practice. It shows the summary and sends one workoutDidEnd event, whose answer closes
 * the status overlay through Sent or NotSent.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The completion overlay of a practice: what was practised, sent to the account's log as a "workoutDidEnd" event.
/// </summary>
public class MantraCompleteState : MonoBehaviour {
	
	public UILabel Title;
	public UILabel Summary;
	
	public void Initialize () {
		PersistenceManager persistence = PersistenceManager.Instance;
		// This object must be a child of the one carrying MantraState.
		MantraState mantra = transform.parent.GetComponent<MantraState> ();
		
		string title = mantra.MantraDef.Title;
		string difficulty = mantra.MantraDef.Difficulty;
		List<GameObject> mantras = new List<GameObject> { mantra.MantraDef.gameObject };
		
		if (persistence.SeeAndDoSessionReady) {
			title = persistence.TempParty.Name;
			difficulty = APIManager.Instance.GetDifficulty (persistence.TempParty.Difficulty);
			mantras = persistence.tempSessionMantras;
		}
		
		// Counts are summed per mantra, not multiplied: mantras of 108x1 and 27x4 give 135 beads
		// and 5 malas.
		int beads = 0;
		int malas = 0;
		foreach (GameObject def in mantras) {
			beads += def.GetComponent<Definition> ().MaxBeads;
			malas += def.GetComponent<Definition> ().MaxMalas;
		}
		// Elapsed seconds since "workoutStartTime" in PlayerPrefs; the key must be set before this
		// runs, or DateTime.Parse throws.
		int duration = (int)(DateTime.Now - DateTime.Parse (PlayerPrefs.GetString ("workoutStartTime"))).TotalSeconds;
		
		Title.text = title;
		// Minutes and zero-padded seconds: 125 seconds shows "2:05".
		Summary.text = difficulty + "\n" + malas + " Malas " + beads + " Beads\n" + duration / 60 + ":" + (duration % 60).ToString ("00");
		
		Dictionary<string, object> practice = new Dictionary<string, object> ();
		practice["title"] = title;
		practice["difficulty"] = difficulty;
		practice["beads"] = beads;
		practice["malas"] = malas;
		practice["duration"] = duration;
		// A party of 0 marks a solo practice, which GetNotesFromLog reads as a mantra note.
		practice["party"] = persistence.SeeAndDoSessionReady ? persistence.TempParty.Id : 0;
		Dictionary<string, object> workout = new Dictionary<string, object> ();
		workout["name"] = "workoutDidEnd";
		workout["timestamp"] = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
		workout["data"] = practice;
		
		// The overlay stays up until Sent or NotSent answers.
		PopUpManager.Instance.CreateStatusOverlay ("Saving to your log");
		LoginManager.Instance.clientServerAPI.uniMedSendEvents (JsonWriter.Serialize (workout), "workoutDidEnd", Sent, NotSent);
	}
	
	private void Sent () {
		PopUpManager.Instance.Success ();
	}
	
	private void NotSent () {
		PopUpManager.Instance.RemoveStatus ();
		PopUpManager.Instance.CreateErrorOverlay ("Unable to save the practice to your log.");
	}
	
	//Done: back to the list, or to the main menu after a party session
	private void OnButtonPressed (GameObject button) {
		// After a party session the party's mantras are removed before returning to the main menu
		// with no delay.
		if (PersistenceManager.Instance.SeeAndDoSessionReady) {
			APIManager.Instance.RemovePartyMantras ();
			PersistenceManager.Instance.PopToMain (0);
		}
		else {
			AppStateManager.Instance.PopState ();
		}
	}
}
