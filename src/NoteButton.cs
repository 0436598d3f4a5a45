/*
 * Holds the data for one note entry, such as its date, time, difficulty, title, bead and mala
 * counts, visibility and session IDs, together with the labels and icons that display it.
 */
using UnityEngine;

public class NoteButton : MonoBehaviour {
	
	public string ID;
	public string PartyID;
	public int Day;
	public string DayOfWeek;
	public int Month;
	public int Year;
	public string Difficulty;	//Beginner, Intermediate, Advanced
	public string Title;

	public int Hour;
	public int Minute;
	public int Second;
	public string Description;
	public string Position;
	public string Attentiveness;
	public string TT;
	public int Beads;	//Number
	public int Malas;	//Number
	public float ClipLength;
	public UILabel thisTime;
	public UILabel thisTitle;
	public UILabel DifficultyAndMalasBeads;
	public GameObject DifficultyIcon;
	public GameObject NoteIcon;
	public GameObject PositionIcon;
	public GameObject BeginnerDotIcon;
	public GameObject IntermediateDotIcon;
	public GameObject AdvancedDotIcon;
	public string Visibility;
	public string Organization;
	public float Duration;
	public string MantraID;
	public string SessionID;
	public string Agenda;
	public int createdBy;
	public bool NotePosted;
	
	/// <summary>
	/// Hides all three difficulty dot icons together, so afterwards at most the dots enabled by
	/// other code are visible.
	/// </summary>
	public void TurnOffIcons () {
		BeginnerDotIcon.SetActive(false);
		IntermediateDotIcon.SetActive(false);
		AdvancedDotIcon.SetActive(false);
		
	}
}
