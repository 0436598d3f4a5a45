/*
 * Runs a bead-counting mantra screen in which beads wait in a row on the right and move to a row
 * on the left as each one is counted, while AudioManager plays the scheduled clips. Activate calls
 * Initialize, which reads PersistenceManager state to choose one of three paths: a single mantra,
 * a stored session, or a live event with a map and a countdown. It then fills the counters and
 * bead row through PrepareNextMantra or PrepareNextMantraInSession. Each frame, Update polls
 * AudioManager flags: in automatic mode it counts and sends beads, and in manual mode it unlocks
 * the front bead so OnDrag can count a swipe. Bead motion is done by coroutines that move
 * positions one step and then restart themselves. When a session runs out of mantras, DelayFinish
 * sets Transition and Complete, and Update builds the completion screen once, guarded by
 * HaltState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;

public class MantraState : MonoBehaviour, IStateControl
{	
	/// <summary>
	/// The enum order matters: PrepareNextMantra casts the definition's ManualOrAutomatic integer
	/// to this type, so 0 is manual and 1 is automatic. Play passes the matching index to
	/// AudioManager.
	/// </summary>
	public enum MAState {MANUAL, AUTOMATIC};
	
	#region PUBLIC VARIABLES
	
	public GameObject SpawnLoc;
	public GameObject BeadPrefab1;
	public GameObject BeadPrefab2;
	public GameObject BeadPrefab3;
	public GameObject BeadPrefab4;
	public GameObject ParentHolder;
	public GameObject SwipeParent;
	
	public GameObject InitialBeadCollider;
	
	public GameObject Resume;
	public GameObject Pause;
	public GameObject Stop;
	
	public GameObject ButtonPanel;
	
	/// <summary>
	/// Counted beads, oldest first. AutoDragBead targets LeftShiftLocs entries 1 to 4 and
	/// ShiftLeftAndDestroyBeads targets entry 0, so LeftShiftLocs needs at least five entries.
	/// </summary>
	public List<GameObject> LeftBeads;
	public List<GameObject> LeftShiftLocs;
	/// <summary>
	/// Beads still to be counted; index 0 is the next bead sent. ShiftRightBeads places up to five
	/// of them on RightShiftLocs entries 0 to 4.
	/// </summary>
	public List<GameObject> RightBeads;
	public List<GameObject> RightShiftLocs;
	/// <summary>
	/// Seconds that delayBeadMove waits before checking whether the mala has rolled over in
	/// automatic mode.
	/// </summary>
	public float delayPlayAmount = .1f;
	public float delayPlayOffset = .6f;
	
	/// <summary>
	/// Once true and not yet handled, Update destroys the beads and shows the MantraComplete
	/// screen. DelayFinish sets it when a session has no mantras left.
	/// </summary>
	public bool Transition;
	/// <summary>
	/// Index into sessionMantras. It goes up when the last bead of the last mala is counted, in
	/// Update's automatic path or in OnDrag.
	/// </summary>
	public int MantraCounter = 0;
	
	#endregion
	
	#region PRIVATE VARIABLES

	/// <summary>
	/// Fraction passed to Vector3.Lerp on each ShiftRightBeads step, so one lerp closes half of the
	/// remaining gap.
	/// </summary>
	private float RightShiftSpeed = .5f;
	
	private AudioSource currentClip;
	private List<GameObject> sessionMantras = new List<GameObject>();
	
	/// <summary>
	/// CanResume and CanPause gate the Resume and Pause buttons. Play and Pause_Click each clear
	/// both flags, and the delayResume and delayPause coroutines set them again later.
	/// </summary>
	private bool CanResume = true;
	private bool CanPause = true;
	private bool mantraPaused = false;
	/// <summary>
	/// Makes sure the completion screen in Update is built only once.
	/// </summary>
	private bool HaltState = false;
	
	/// <summary>
	/// Schedule JSON handed to AudioManager.InitializeSchedule. StopMantra hands it in again to
	/// rebuild the schedule after a stop.
	/// </summary>
	private string Agenda = string.Empty;
	
	private GameObject clipToRemove;
	private GameObject currentBead;
	
	private float beadCounter;
	
	/// <summary>
	/// Set when the mode is switched while a clip is still playing. Once that clip ends in
	/// automatic mode, Update clears the flag, switches audio to continuous and plays.
	/// </summary>
	private bool GearTriggeredMidMantra = false;
	private bool Complete = false;
	
	private MAState currentMAState;
	
	#endregion
	
	#region PUBLIC AUDIO DELAY VARS
	
	[HideInInspector]
	public bool ReadyToLerp = true;
	
	#endregion
		
	/// <summary>
	/// The setter keeps the SettingState label in step with the mode. Play reads the private field
	/// directly, which does not touch the label.
	/// </summary>
	public MAState CurrentMAState
	{
		get
		{
			return currentMAState;
		}
		
		set
		{
			currentMAState = value;
			
			if(currentMAState == MAState.MANUAL)
			{
				SettingState.text = "Manual";
			}
			else if(currentMAState == MAState.AUTOMATIC)
			{
				SettingState.text = "Automatic";
			}
		}
	}
	
	#region MANTRA CONTROLS
	
	public GameObject LerpTitle;
	public GameObject LerpTitleLabel;
	public GameObject LerpFlame;
	public GameObject RotatePoint;
	
	public GameObject TitleLoc;
	public GameObject FlameLocUp;
	public GameObject FlameLocDown;
	public GameObject TitleLocUp;
	public GameObject TitleLocDownSeeNDo;
	public GameObject TitleLocDown;
	public GameObject HighLerpOffset;
	public GameObject LowLerpOffset;
	
	public AudioSource thisAudioSource;
	
	public UILabel Affirmative;
	
	[HideInInspector]
	public bool MoveTitle = false;
	[HideInInspector]
	public bool MoveFlame = false;
	
	public bool TweenFlameAndTitle = false;
	private bool ReverseTitle = false;
	private bool ReverseFlame = false;
	public GameObject FlameGlow;
	
	public float FlameWait = 1.8f;
	
	#endregion	
	
	#region PAUSE CONTROLS
	
	private float angle = 0f;
	
	[HideInInspector]
	public bool PlayingSession = false;
	[HideInInspector]
	public bool MantraStopped = false;
	[HideInInspector]
	public Definition MantraDef;
	[HideInInspector]
	public bool Stopped = true;

	#endregion	

	#region MANTRA INFORMATION

	public UILabel Title;
	public UILabel MaxBeads;
	public UILabel MaxMalas;
	public UILabel CurrentBeads;
	public UILabel CurrentMala;
	public UILabel SettingState;
	public UILabel MantraPaused;
	
	/// <summary>
	/// CurrentBeadCount counts beads in the current mala and CurrentMalaCount counts completed
	/// malas. The Min values are used only for the first label text.
	/// </summary>
	public int CurrentBeadCount;
	public int CurrentMalaCount;
	public int MinBeadCount;
	public int MinMalaCount;
	public int MaxBeadCount;
	public int MaxMalaCount;
	
	[HideInInspector]
	public int NumberOfLeftBeads;
	
	private string newTitle = "empty";
	public string Difficulty = "empty";
	
	#endregion
	
	public GameObject MantraComplete;
	private GameObject thisMantraComplete;
	
	public GameObject MAButton;
	public GameObject BackButton;
	
	public GameObject EarthMap;

	/// <summary>
	/// CountingDown drives the live-event countdown in Update. Initialized makes sure it is started
	/// only once per activation.
	/// </summary>
	private bool CountingDown;
	private bool Initialized;

	public GameObject CountDownObject;
	public UILabel CountDownLabel;
	
	private Party currentParty;
	private DateTime currentPartyDate;
	private TimeSpan DiffDate;
	private DateTime currentDate;
	private DateTime adjustedDate;
	
	/// <summary>
	/// Steps run in a fixed order. The live-event block nulls TempMantraID and TempSessionID, so
	/// the single-mantra and session blocks after it are skipped for live events. After the data is
	/// loaded, the right prepare method fills the counters and beads, and then the raised title
	/// position is adjusted to the title's length.
	/// </summary>
	private void Initialize()
	{
		// Saves the start time as a string in the current culture's DateTime format.
		PlayerPrefs.SetString("workoutStartTime", DateTime.Now.ToString());
		
		// The title collider stays off until MoveFlameAndTitle raises the title.
		LerpTitle.GetComponent<BoxCollider>().enabled = false;
		
		currentClip = thisAudioSource;
		
		Stopped = true;
		
		// Points any beads already in RightBeads back at this object before the row is rebuilt.
		SetRightBeads();		
		
		if(PersistenceManager.Instance.SeeAndDoSessionReady)
		{
			PopUpManager.Instance.ErrorOverlayReady = false;
			
			EarthMap.SetActive(true);

			LocationManager.Instance.PulseList.Clear();
			LocationManager.Instance.userLocPointCreated = false;
			
			if (PersistenceManager.Instance.UserLocation != 0) {
				LocationManager.Instance.PrepareLocations(PersistenceManager.Instance.TempParty, EarthMap, this.gameObject, PersistenceManager.Instance.UserLocation);
			}
			else {
				LocationManager.Instance.PrepareLocations(PersistenceManager.Instance.TempParty, EarthMap, this.gameObject, 0);
			}

			// Live events always run in automatic mode, with only the Stop button shown, centred
			// at x 0.
			CurrentMAState = MAState.AUTOMATIC;
			MAButton.SetActive(false);
			BackButton.SetActive(false);
			Resume.SetActive(false);
			Pause.SetActive(false);
			Stop.SetActive(true);
			Stop.transform.localPosition = new Vector3(0, Stop.transform.localPosition.y, Stop.transform.localPosition.z);
			
			sessionMantras = PersistenceManager.Instance.tempSessionMantras;
			
			// Nulling these IDs is what keeps the two branches below from running during a live
			// event.
			PersistenceManager.Instance.TempMantraID = null;
			PersistenceManager.Instance.TempSessionID = null;
			
			PlayingSession = true;

			currentPartyDate = PersistenceManager.Instance.currentPartyDate;
			
			PersistenceManager.Instance.DelayDeactivateExitButton();
		}
		
		if (PersistenceManager.Instance.TempMantraID != null)
		{
			CountDownObject.gameObject.SetActive(false);
			
			Difficulty = PersistenceManager.Instance.TempMantraDifficulty;
			newTitle = PersistenceManager.Instance.TempMantraTitle;
			
			string tempMantraID = PersistenceManager.Instance.TempMantraID;
			
			// The JSON source is chosen with Contains, while the definition lookup below uses
			// exact equality with "Custom".
			if (Difficulty.Contains("Custom"))
			{
				Agenda = PersistenceManager.Instance.GetCustomJSON( tempMantraID, "mantra" );
			}
			else
			{
				Agenda = PersistenceManager.Instance.GetSessionJSON(tempMantraID);
			}
			
			AudioManager.Instance.InitializeSchedule(Agenda);
			
			
			if(Difficulty == "Custom")
			{
				MantraDef = DefinitionManager.Instance.GetDefinition (PersistenceManager.Instance.TempMantraID, Difficulty, false);
				
				MaxBeads.text = MantraDef.MaxBeads.ToString();
				MaxBeadCount = MantraDef.MaxBeads;
				MaxMalas.text = MantraDef.MaxMalas.ToString();
				MaxMalaCount = MantraDef.MaxMalas;
			}
			else
			{
				MantraDef = DefinitionManager.Instance.GetDefinition(newTitle, Difficulty, false);
				MaxBeads.text = MantraDef.MaxBeads.ToString();
				MaxBeadCount = MantraDef.MaxBeads;
				MaxMalas.text = MantraDef.MaxMalas.ToString();
				MaxMalaCount = MantraDef.MaxMalas;
			}
		}
		
		if(PersistenceManager.Instance.TempSessionID != null)
		{
			PlayingSession = true;

			CountDownObject.gameObject.SetActive(false);
			
			string tempSessionID = PersistenceManager.Instance.TempSessionID;
			
			Difficulty = PersistenceManager.Instance.TempMantraDifficulty;
			
			Agenda = PersistenceManager.Instance.GetCustomJSON( tempSessionID, "session" );
			
			AudioManager.Instance.InitializeSchedule(Agenda);
			
			// Scans every session definition, and the last one with a matching ID wins. If none
			// matches, sessionMantras keeps its earlier value.
			for(int i = 0; i < DefinitionManager.Instance.SessionDefs.Count; i++)
			{
				Definition thisDef = DefinitionManager.Instance.SessionDefs[i].GetComponent<Definition>();
				
				if(thisDef.ID == tempSessionID)
				{
					sessionMantras = thisDef.Mantras;
				}
			}
		}

		// Outside live events the screen opens paused, showing Resume, and waits for the user.
		if(!PersistenceManager.Instance.SeeAndDoSessionReady)
		{
			Resume.SetActive(true);
			Pause.SetActive(false);
		}

		if(!PlayingSession)
		{
			PrepareNextMantra ();
		}
		else 
		{
			// Session play always starts at the first mantra in the list.
			MantraCounter = 0;
			PrepareNextMantraInSession();
		}
		
		// A title longer than 12 characters puts TitleLocUp at x 281.282; a shorter one puts it at
		// x 420.
		if(LerpTitleLabel.GetComponent<UILabel>().text.Length > 12)
		{
			TitleLocUp.transform.localPosition = new Vector3(281.282f, TitleLocUp.transform.localPosition.y, TitleLocUp.transform.localPosition.z);
		}
		else
		{
			TitleLocUp.transform.localPosition = new Vector3(420, TitleLocUp.transform.localPosition.y, TitleLocUp.transform.localPosition.z);
		}
		
		if(PersistenceManager.Instance.SeeAndDoSessionReady)
		{
			LerpTitle.transform.localPosition = new Vector3(LerpTitle.transform.localPosition.x, 385, LerpTitle.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// Unity passes true when the app goes to the background; the return to the foreground (false)
	/// is ignored. Normal play pauses, while a live event goes straight to Confirmed to leave
	/// without a confirmation popup.
	/// </summary>
	private void OnApplicationPause(bool left) 
	{
		if(!left)
		{
			return;
		}
		
		if( !PersistenceManager.Instance.SeeAndDoSessionReady )
		{
			Pause_Click();	
		}
		else
		{
			Confirmed();
		}
	}
	
	#region MANTRA AUTO PLAY
	
	/// <summary>
	/// Takes the front right bead, moves it into LeftBeads, disables its button colour and starts
	/// its slide. RightBeads must not be empty. For MaxBeadCount 108: five beads are spawned, the
	/// first send leaves four, sends 2 to 104 each remove one bead and create one, and sends 105 to
	/// 108 drain the last four, so 108 beads are used in all.
	/// </summary>
	private void AutoSendBead()
	{
		MantraStopped = false;
		
		currentBead = RightBeads[0];
		RemoveRightBead(RightBeads[0]);
			
		LeftBeads.Add (currentBead);
		currentBead.name = "LeftBead";
		currentBead.GetComponent<UIButtonColor>().enabled = false;
		
		if( MaxBeadCount > 5 && LeftBeads.Count > 1 )
		{
			CreateBead();
		}
		
		StartCoroutine(AutoDragBead(currentBead)); 
		
		UpdateCurrentBeadLabel ();
	}
	
	/// <summary>
	/// Every 0.01 s it moves the bead up to deltaTime*800 units toward a slot picked by the
	/// left-row count (1, 2 or 3 beads give slots 1 to 3; four or more give slot 4), and restarts
	/// until the x positions match. In manual mode this is also where a full mala rolls over. In
	/// automatic mode, delayBeadMove does the counter reset and respawn.
	/// </summary>
	private IEnumerator AutoDragBead(GameObject thisBead)
	{
		yield return new WaitForSeconds(.01f);
		
		if(thisBead != null)
		{
			Vector3 targetLoc = Vector3.zero;
			
			if(LeftBeads.Count < 4)
			{
				if(LeftBeads.Count == 1)
				{
					targetLoc = LeftShiftLocs[1].transform.position;
				}
				else if(LeftBeads.Count == 2)
				{
					targetLoc = LeftShiftLocs[2].transform.position;
				}
				else if(LeftBeads.Count == 3)
				{
					targetLoc = LeftShiftLocs[3].transform.position;
				}
			}
			else
			{
				targetLoc = LeftShiftLocs[4].transform.position;
			}
			
			float speed = Time.deltaTime * 800;
			
			thisBead.transform.position = Vector3.MoveTowards(thisBead.transform.position, targetLoc, speed);
			
			// Only the x axis is compared, so a bead counts as arrived even if y or z still differ
			// slightly.
			if(Mathf.Approximately(thisBead.transform.position.x, targetLoc.x))
			{
				if(LeftBeads.Count > 3)
				{
					StartCoroutine(ShiftLeftBeads());
				}
				
				if(CurrentMAState == MAState.AUTOMATIC)
				{
					if(CurrentBeadCount >= MaxBeadCount)
					{
						StartCoroutine(ShiftLeftAndDestroyBeads());
					}
				}
				
				else if(CurrentBeadCount >= MaxBeadCount)
				{
					// Manual rollover: reset the bead count, sweep the left row away, spawn a
					// fresh right row, and move to the next session mantra once the last mala is
					// done.
					CurrentBeadCount = 0;
					StartCoroutine(ShiftLeftAndDestroyBeads());
					ClearAndPrepareRightBeads();
					
					UpdateCurrentBeadLabel();
					
					if(CurrentMalaCount >= MaxMalaCount)
					{
						PrepareNextMantraInSession();
					}
				}
			}
			else
			{
				StartCoroutine(AutoDragBead(thisBead)); 
			}
		}
	}
	
	/// <summary>
	/// On each step, every left bead moves toward slot i+1 when there are fewer than four beads and
	/// toward slot i otherwise, so with four beads the row slides one slot left. Afterwards
	/// targetLoc holds the last bead's target, and the first bead is destroyed and removed once its
	/// x is at least 50 units from that target. Until then another step starts.
	/// </summary>
	private IEnumerator ShiftLeftBeads()
	{
		yield return new WaitForSeconds(.01f);
		
		if(LeftBeads.Count > 0)
		{
			Vector3 targetLoc = Vector3.zero;

			for( int i=0; i<LeftBeads.Count; i++ )
			{
				if(LeftBeads.Count < 4)
				{
					targetLoc = LeftShiftLocs[i+1].transform.position;
				}
				else
				{
					targetLoc = LeftShiftLocs[i].transform.position;
				}
				
				float speed = Time.deltaTime * 350;

				LeftBeads[i].transform.position = Vector3.MoveTowards(LeftBeads[i].transform.position, targetLoc, speed);
			}
			
			Vector3 FromLoc = new Vector3(LeftBeads[0].transform.position.x, 0, 0);
			Vector3 ToLoc = new Vector3(targetLoc.x, 0, 0);
			
			float Distance = Vector3.Distance(FromLoc, ToLoc);
			
			if(Distance >= 50)
			{
				Destroy( LeftBeads[0] );
				LeftBeads.RemoveAt(0 );
				
				StopCoroutine("ShiftLeftBeads");
			}
			else
			{
				StartCoroutine("ShiftLeftBeads");
			}
		}
	}
	
	/// <summary>
	/// Waits 0.01 s plus Offset, then lerps up to five beads so that index 0 heads for the highest
	/// slot in use and the fifth bead for slot 0. The outer for loop repeats the same branch once
	/// per bead, so a step with four beads applies the half-way lerp four times and closes 15/16 of
	/// the gap.
	/// </summary>
	private IEnumerator ShiftRightBeads(float Offset)
	{
		yield return new WaitForSeconds(.01f + Offset);
		
		if(RightBeads.Count > 0)
		{
			for( int i=0; i<RightBeads.Count; i++ )
			{
				if(RightBeads.Count == 1)
				{
					if(RightBeads[0] != null)
					{
						RightBeads[0].transform.position = Vector3.Lerp(RightBeads[0].transform.position, 
																	RightShiftLocs[0].transform.position, 
																	RightShiftSpeed);
					}
				}
				else if(RightBeads.Count == 2)
				{
					if(RightBeads[0] != null && RightBeads[1] != null)
					{
						RightBeads[0].transform.position = Vector3.Lerp(RightBeads[0].transform.position, 
																	RightShiftLocs[1].transform.position, 
																	RightShiftSpeed);
				
						RightBeads[1].transform.position = Vector3.Lerp(RightBeads[1].transform.position, 
																	RightShiftLocs[0].transform.position, 
																	RightShiftSpeed);
					}
				}	
				else if(RightBeads.Count == 3)
				{
					if(RightBeads[0] != null && RightBeads[1] != null && RightBeads[2] != null)
					{
						RightBeads[0].transform.position = Vector3.Lerp(RightBeads[0].transform.position, 
																	RightShiftLocs[2].transform.position, 
																	RightShiftSpeed);
				
						RightBeads[1].transform.position = Vector3.Lerp(RightBeads[1].transform.position, 
																	RightShiftLocs[1].transform.position, 
																	RightShiftSpeed);
				
						RightBeads[2].transform.position = Vector3.Lerp(RightBeads[2].transform.position, 
																	RightShiftLocs[0].transform.position, 
																	RightShiftSpeed);
					}
				}
				else if(RightBeads.Count == 4)
				{
					if(RightBeads[0] != null && RightBeads[1] != null && RightBeads[2] != null && RightBeads[3] != null)
					{
						RightBeads[0].transform.position = Vector3.Lerp(RightBeads[0].transform.position, 
																	RightShiftLocs[3].transform.position, 
																	RightShiftSpeed);
				
						RightBeads[1].transform.position = Vector3.Lerp(RightBeads[1].transform.position, 
																	RightShiftLocs[2].transform.position, 
																	RightShiftSpeed);
				
						RightBeads[2].transform.position = Vector3.Lerp(RightBeads[2].transform.position, 
																	RightShiftLocs[1].transform.position, 
																	RightShiftSpeed);
						
						RightBeads[3].transform.position = Vector3.Lerp(RightBeads[3].transform.position, 
																	RightShiftLocs[0].transform.position, 
																	RightShiftSpeed);
					}
				}
				else if(RightBeads.Count > 4)
				{
					if(RightBeads[0] != null && RightBeads[1] != null && RightBeads[2] != null && RightBeads[3] != null && RightBeads[4] != null)
					{	
						RightBeads[0].transform.position = Vector3.Lerp(RightBeads[0].transform.position, 
																	RightShiftLocs[4].transform.position, 
																	RightShiftSpeed);
				
						RightBeads[1].transform.position = Vector3.Lerp(RightBeads[1].transform.position, 
																	RightShiftLocs[3].transform.position, 
																	RightShiftSpeed);

						RightBeads[2].transform.position = Vector3.Lerp(RightBeads[2].transform.position, 
																	RightShiftLocs[2].transform.position, 
																	RightShiftSpeed);
				
						RightBeads[3].transform.position = Vector3.Lerp(RightBeads[3].transform.position, 
																	RightShiftLocs[1].transform.position, 
																	RightShiftSpeed);
						
						RightBeads[4].transform.position = Vector3.Lerp(RightBeads[4].transform.position, 
																	RightShiftLocs[0].transform.position, 
																	RightShiftSpeed);						
					}
				}
			}
			
			// Steps stop once the last bead in the list is within 0.006 units of slot 0 on x. A
			// null last bead also ends the chain.
			int Count = RightBeads.Count -1;
			
			if(RightBeads[Count] != null)
			{
				Vector3 FromLoc = new Vector3(RightBeads[Count].transform.position.x, 0, 0);
				Vector3 ToLoc = new Vector3(RightShiftLocs[0].transform.position.x, 0, 0);
				
				float Distance = Vector3.Distance(FromLoc, ToLoc);
				
				if(Distance <= 0.006f)
				{
					yield break;	
				}
				else
				{
					StartCoroutine("ShiftRightBeads", 0);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Moves every left bead toward slot 0 at deltaTime*350 per step. When the last bead is within
	/// 0.21 units of that slot on x, the whole row is destroyed.
	/// </summary>
	private IEnumerator ShiftLeftAndDestroyBeads()
	{
		yield return new WaitForSeconds(.01f);
		
		if(LeftBeads.Count > 0)
		{
			Vector3 targetLoc = Vector3.zero;
			
			int Count = LeftBeads.Count -1;
			
			float speed = Time.deltaTime * 350;
	
			for( int i=0; i<LeftBeads.Count; i++ )
			{
				LeftBeads[i].transform.position = Vector3.MoveTowards(LeftBeads[i].transform.position, LeftShiftLocs[0].transform.position, speed);
				
				targetLoc = LeftShiftLocs[0].transform.position;
			}
			
			Vector3 FromLoc = new Vector3(LeftBeads[Count].transform.position.x, 0, 0);
			Vector3 ToLoc = new Vector3(targetLoc.x, 0, 0);
			
			float Distance = Vector3.Distance(FromLoc, ToLoc);
			
			if(Distance <= 0.21f)
			{
				ClearLeftBeads();
			}
			else
			{
				StartCoroutine("ShiftLeftAndDestroyBeads");
			}
		}
	}
	#endregion
	
	/// <summary>
	/// The Reverse flags choose the direction. When they are false, the flame moves down and scales
	/// and the title moves up and becomes tappable; when true, both move back. OnComplete is what
	/// flips the flags, so the direction alternates only if it runs between calls.
	/// </summary>
	private void MoveFlameAndTitle()
	{
		if(!ReverseFlame)
		{
			UtilitiesManager.Instance.MoveTo(LerpFlame, null,
										FlameLocDown.transform, 0.5f);
			
			UtilitiesManager.Instance.ScaleTo(LerpFlame, true, 
										1f, 6.6f, this.gameObject, 0.5f);
		}
		else
		{
			UtilitiesManager.Instance.MoveTo(LerpFlame, null,
										FlameLocUp.transform, 0.5f);
			
			UtilitiesManager.Instance.ScaleTo(LerpFlame, false, 
										1f, 6.6f, this.gameObject, 0.5f);
		}
		
		if(!ReverseTitle)
		{
			LerpTitle.GetComponent<BoxCollider>().enabled = true;
			
			UtilitiesManager.Instance.MoveTo(LerpTitle, null,
										TitleLocUp.transform, 0.5f);
			
			UtilitiesManager.Instance.ScaleTo(LerpTitle, false,
										0.5f, 1, this.gameObject, 0.5f);
		}
		else
		{
			LerpTitle.GetComponent<BoxCollider>().enabled = false;
			
			// Live events use their own lowered title position.
			if(!PersistenceManager.Instance.SeeAndDoSessionReady)
			{
				UtilitiesManager.Instance.MoveTo(LerpTitle, null,
										TitleLocDown.transform, 0.5f);
			}
			else
			{
				UtilitiesManager.Instance.MoveTo(LerpTitle, null,
										TitleLocDownSeeNDo.transform, 0.5f);
			}
			
			UtilitiesManager.Instance.ScaleTo(LerpTitle, true,
										.5f, 1, this.gameObject, 0.5f);
		}
	}
	
	/// <summary>
	/// Handles each pending move once. The flame's collider is turned off after it moves down and
	/// back on after it moves up, each direction flag is flipped, and ReadyToLerp allows the next
	/// swap.
	/// </summary>
	private void OnComplete()
	{
		if(MoveFlame)
		{
			MoveFlame = false;
			
			if(!ReverseFlame)
			{
				LerpFlame.GetComponent<BoxCollider>().enabled = false;
			}
			else
			{
				LerpFlame.GetComponent<BoxCollider>().enabled = true;
			}
				
			ReverseFlame = !ReverseFlame;
			
			ReadyToLerp = true;
		}
			
		if(MoveTitle)
		{
			MoveTitle = false;
				
			ReverseTitle = !ReverseTitle;
			
			ReadyToLerp = true;
		}
	}
	
	/// <summary>
	/// The order matters: a moveBead flag set by the clip-end block further down is handled at the
	/// top of the next frame. The up arrow key runs the same path as the app going to the
	/// background.
	/// </summary>
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.UpArrow))
		{
			OnApplicationPause(true);
		}

		if(AudioManager.Instance.moveBead)
		{
			AudioManager.Instance.moveBead = false;

			// Unlocks the front bead for swiping by enabling its behaviour, button colour and
			// collider, and reparenting it under SwipeParent. RightBeads must not be empty here.
			RightBeads[0].GetComponent<BeadBehavior>().enabled = true;
			
			RightBeads[0].transform.parent = SwipeParent.transform;
			RightBeads[0].GetComponent<UIButtonColor>().enabled = true;
			RightBeads[0].GetComponent<BoxCollider>().enabled = true;
			
			if(CurrentMAState == MAState.AUTOMATIC)
			{
				// Example with MaxBeadCount 3 and MaxMalaCount 2: the third bead raises the mala
				// count to 1. The sixth raises it to 2 and advances MantraCounter. delayBeadMove
				// later resets the bead count and prepares the next mantra.
				CurrentBeadCount++;
				
				if(CurrentBeadCount >= MaxBeadCount)
				{
					CurrentMalaCount++;
					
					if(CurrentMalaCount >= MaxMalaCount)
					{
						MantraCounter++;
					}
				}
				
				if(CurrentMalaCount >= MaxMalaCount)
				{
					StartCoroutine(delayBeadMove(delayPlayAmount));
				}
				else
				{
					StartCoroutine(delayBeadMove(delayPlayAmount));
				}
				
				AutoSendBead();
			}
		}
		
		// COUNTDOWN TIMERS
		if(CountingDown)
		{
			// The party start is compared with local time shifted by the server offset kept in
			// PersistenceManager.
			currentDate = DateTime.Now;
			
			adjustedDate = currentDate.AddMilliseconds(PersistenceManager.Instance.Offset.TotalMilliseconds);
			
			TimeSpan DiffDate = currentPartyDate.Subtract(adjustedDate);
			
			if(DiffDate.TotalSeconds > 0)
			{
				CountDownLabel.text = ((int)DiffDate.TotalSeconds).ToString();
				
				// With less than one second left the whole-second cast gives 0, so the label hides
				// just before the countdown ends.
				if(int.Parse(CountDownLabel.text) == 0)
				{
					CountDownLabel.gameObject.SetActive(false);
				}
			}
			else
			{
				CountDownObject.gameObject.SetActive(false);
				
				CountingDown = false;
				
				// When the countdown ends, audio starts in automatic mode (index 1).
				AudioManager.Instance.Play(1);
			}
		}
		
		// A clip has ended when AudioManager still flags it as playing but the party source is
		// silent, the schedule is not finished and the mantra is not paused.
		if(AudioManager.Instance.clipPlaying && 
	           !AudioManager.Instance.audioSource_Party.isPlaying && 
		       !AudioManager.Instance.finished &&
		       !mantraPaused)
		{
			AudioManager.Instance.clipPlaying = false;
			
			MantraStopped = true;
			
			AudioManager.Instance.currentBead++;
			AudioManager.Instance.inProcess = true;
			
			if(CurrentMAState == MAState.AUTOMATIC) 
			{ 
				AudioManager.Instance.moveBead = true;
				
				if(CurrentBeadCount >= MaxBeadCount)
				{
					// When both limits are reached, the counters reset and AudioManager.finished
					// is set, which keeps this block from running again.
					if(CurrentMalaCount >= MaxMalaCount)
					{
						CurrentMalaCount = 0;
						CurrentBeadCount = 0;
						AudioManager.Instance.finished = true;
						return;						
					}
					else
					{
						CurrentBeadCount = 0;
						AudioManager.Instance.moveBead = true;
					}
				}
				
				if(GearTriggeredMidMantra)
				{
					GearTriggeredMidMantra = false;
					AudioManager.Instance.GearShiftToContinuous();
					AudioManager.Instance.Play(1);	
				}
			} 
			else
			{
				// In manual mode audio stops after each clip and the front bead is unlocked so the
				// next swipe can count it.
				AudioManager.Instance.Stop();
				
				RightBeads[0].GetComponent<BeadBehavior>().enabled = true;
				
				RightBeads[0].transform.parent = SwipeParent.transform;
				RightBeads[0].GetComponent<UIButtonColor>().enabled = true;
				RightBeads[0].GetComponent<BoxCollider>().enabled = true;
			}
		}
		
		if(!PlayingSession)
		{
			// HaltState makes this run once. It stops audio and location tracking, destroys both
			// bead rows and shows MantraComplete, scaled up from 0.001.
			if(Transition && !HaltState)
			{
				HaltState = true;
				
				if(currentClip != null)
				{
					currentClip.Stop ();
				}
				
				ClearLeftBeads ();
				
				for( int i=0; i<RightBeads.Count; i++ )
				{
					Destroy( RightBeads[i] );	
				}
				
				AudioManager.Instance.ClearSchedulePlayer();
				
				LocationManager.Instance.StopLocationGrab = true;
				LocationManager.Instance.ClearPoints();
				
				thisMantraComplete = Instantiate(MantraComplete) as GameObject;
				
				thisMantraComplete.transform.parent = this.gameObject.transform;
				thisMantraComplete.transform.localPosition = new Vector3(0, 7.621f, -50f);
				thisMantraComplete.transform.localScale = new Vector3(.001f, .001f, .001f);
				
				AppStateManager.Instance.Target = thisMantraComplete; 
				
				thisMantraComplete.GetComponent<MantraCompleteState>().Initialize();
				
				ButtonPanel.SetActive(false);
				
				UtilitiesManager.Instance.ScaleTo(thisMantraComplete, true, 0.001f, 1, null, 0.5f);
			}
		}
		else
		{
			// The session branch also needs Complete. It sets PlayingSession to false, so later
			// frames take the branch above, where HaltState still blocks a repeat.
			if(PlayingSession && Transition && !HaltState && Complete)
			{
				HaltState = true;
			
				MantraCounter = 0;
				
				Resume.SetActive(true);
				Pause.SetActive(false);
				
				ClearLeftBeads ();
				
				for( int i=0; i<RightBeads.Count; i++ )
				{
					Destroy( RightBeads[i] );	
				}
				
				AudioManager.Instance.ClearSchedulePlayer();
				
				thisMantraComplete = Instantiate(MantraComplete) as GameObject;
				
				thisMantraComplete.transform.parent = this.gameObject.transform;
				thisMantraComplete.transform.localPosition = new Vector3(0, 7.621f, -50f);
				thisMantraComplete.transform.localScale = new Vector3(.001f, .001f, .001f);
				
				AppStateManager.Instance.Target = thisMantraComplete; 
				
				thisMantraComplete.GetComponent<MantraCompleteState>().Initialize();
				
				ButtonPanel.SetActive(false);
				
				UtilitiesManager.Instance.ScaleTo(thisMantraComplete, true, 0.001f, 1, null, 0.5f);
				
				PlayingSession = false;
			}
		}
	}
	
	/// <summary>
	/// When MantraCounter is past the last index, finishing starts after one second; an empty list
	/// finishes at once because 0 &gt; -1. Otherwise it loads that mantra's definition, shares it
	/// through PersistenceManager.TempDefinition, copies the limits and title, and prepares the
	/// beads.
	/// </summary>
	public void PrepareNextMantraInSession()
	{
		if(MantraCounter > sessionMantras.Count - 1)
		{
			StartCoroutine(DelayFinish(1.0f));			
		}
		else
		{
			MantraDef = sessionMantras[MantraCounter].GetComponent<Definition>();
			
			PersistenceManager.Instance.TempDefinition = MantraDef;
			
			MaxBeads.text = MantraDef.MaxBeads.ToString();
			MaxBeadCount = MantraDef.MaxBeads;
			MaxMalas.text = MantraDef.MaxMalas.ToString();
			MaxMalaCount = MantraDef.MaxMalas;

			newTitle = MantraDef.Title;
			Difficulty = MantraDef.Difficulty;
			
			PrepareNextMantra();
		}
	}
	
	/// <summary>
	/// MantraDef must already be set. It resets the counts and labels, builds a new right row,
	/// unpauses, and starts the live-event countdown the first time. The first mala label is 1 +
	/// MinMalaCount capped at MaxMalaCount, so Min 0 and Max 1 show 1.
	/// </summary>
	public void PrepareNextMantra()
	{
		Title.text = newTitle;
		
		CurrentBeads.text = MinBeadCount.ToString();
		
		int malaCount = 1 + MinMalaCount;
		
		if(malaCount > MaxMalaCount)
		{
			malaCount = MaxMalaCount;
		}
		
		CurrentMala.text = malaCount.ToString();

		CurrentBeadCount = 0;
		CurrentMalaCount = 0;
		
		Affirmative.text = MantraDef.Affirmation;
		
		ClearAndPrepareRightBeads();

		// Only the first mantra outside a live event takes its mode from the definition. Later
		// mantras keep whatever mode the user has chosen with Gear.
		if( !PersistenceManager.Instance.SeeAndDoSessionReady && MantraCounter < 1)
		{
			CurrentMAState = (MAState)MantraDef.ManualOrAutomatic;
		}
		
		mantraPaused = false;
		
		if( PersistenceManager.Instance.SeeAndDoSessionReady && !Initialized )
		{
			Initialized = true;
			CountingDown = true;
		}
		
		UpdateCurrentBeadLabel();
	}
	
	public void ClearLeftBeads()
	{
		for(int i = 0; i < LeftBeads.Count; i++)
		{
			Destroy(LeftBeads[i]);
		}
		
		LeftBeads.Clear();
	}
	
	/// <summary>
	/// Destroys the old right row and spawns at most five beads (fewer if MaxBeadCount is smaller,
	/// none if it is 0). The beads stay locked until Update or Gear releases the front one, and
	/// they slide into place after 0.5 s.
	/// </summary>
	public void ClearAndPrepareRightBeads()
	{
		for(int i = 0; i < RightBeads.Count; i++)
		{
			Destroy(RightBeads[i]);
		}
		
		RightBeads.Clear ();
		
		for(int i = 0; i < MaxBeadCount; i++)
		{
			if(i < 5)
			{
				GameObject selectedBead = null; 
				
				// Integer Random.Range excludes its upper bound, so this gives 1 to 4 and every
				// case below assigns a prefab.
				int randInt = UnityEngine.Random.Range(1,5);
				
				switch(randInt)
				{
					case 1:
						selectedBead = BeadPrefab1;
					break;
					
					case 2:
						selectedBead = BeadPrefab2;
					break;

					case 3:
						selectedBead = BeadPrefab3;
					break;
					
					case 4:
						selectedBead = BeadPrefab4;
					break;
				}
				
				GameObject newBead = Instantiate(selectedBead) as GameObject;
				
				newBead.transform.parent = ParentHolder.transform;
				newBead.transform.position = SpawnLoc.transform.position;
				newBead.transform.localScale = new Vector3(64, 64, 1);
				newBead.name = "RightBead";
				
				BeadBehavior thisBead = newBead.GetComponent<BeadBehavior>();
						
				thisBead.mantraState = this.gameObject;
				thisBead.enabled = false;
				newBead.GetComponent<UIButtonColor>().enabled = false;
				newBead.GetComponent<BoxCollider>().enabled = false;
						
				RightBeads.Add(newBead);
			}
		}
		
		StartCoroutine(DelayRightShift(0.5f));
	}
	
	private IEnumerator DelayRightShift(float time)
	{
		yield return new WaitForSeconds(time);
		
		StartCoroutine("ShiftRightBeads", 0);
	}
	
	/// <summary>
	/// Zeroes the counters, including MantraCounter, so a session restarts from its first mantra.
	/// It also stops audio, rebuilds the right row and turns InitialBeadCollider back on. The left
	/// row is not cleared here; StopMantra clears it first.
	/// </summary>
	public void ResetState()
	{
		CurrentBeads.text = MinBeadCount.ToString();
		
		CurrentBeadCount = 0;
		CurrentMalaCount = 0;
		NumberOfLeftBeads = 0;
		MantraCounter = 0;
		
		AudioManager.Instance.Stop();
		
		ClearAndPrepareRightBeads();
		
		InitialBeadCollider.GetComponent<BoxCollider>().enabled = true;
	}
	
	public void ResetSession()
	{
		if(PlayingSession)
		{
			MantraCounter = 0;
		}
	}
	
	/// <summary>
	/// Destroys every object AudioManager lists in playingSounds, then empties the list.
	/// </summary>
	public void ClearAudio()
	{
		for(int i = 0; i < AudioManager.Instance.playingSounds.Count; i++)
		{
			Destroy(AudioManager.Instance.playingSounds[i]);
		}
		
		AudioManager.Instance.playingSounds.Clear();
	}
	
	private IEnumerator DelayMantra(float time)
	{
		yield return new WaitForSeconds(time);
	}
	
	/// <summary>
	/// The mala label is 1-based and capped, so with MaxMalaCount 3 and three malas done it shows 3
	/// rather than 4.
	/// </summary>
	public void UpdateCurrentBeadLabel()
	{
		CurrentBeads.text = CurrentBeadCount.ToString();
		
		int malaCount = CurrentMalaCount + 1;

		if(malaCount > MaxMalaCount)
		{
			malaCount = MaxMalaCount;
		}
		
		CurrentMala.text = malaCount.ToString();
	}
	
	public void RemoveRightBead(GameObject swipedBead)
	{
		RightBeads.Remove(swipedBead);
	}
	
	/// <summary>
	/// Adds one random bead only while CurrentBeadCount is below MaxBeadCount - 3, then restarts
	/// the right-row slide so the new bead moves in.
	/// </summary>
	public void CreateBead()
	{
		if(CurrentBeadCount < MaxBeadCount - 3)
		{
			GameObject selectedBead = null; 
				
			int randInt = UnityEngine.Random.Range(1,5);
			
			switch(randInt)
			{
				case 1:
					selectedBead = BeadPrefab1;
				break;
				
				case 2:
					selectedBead = BeadPrefab2;
				break;

				case 3:
					selectedBead = BeadPrefab3;
				break;
				
				case 4:
					selectedBead = BeadPrefab4;
				break;
			}
				
			GameObject newBead = Instantiate(selectedBead) as GameObject;
			
			newBead.transform.parent = ParentHolder.transform;
			newBead.transform.position = SpawnLoc.transform.position;
			newBead.transform.localScale = new Vector3(64, 64, 1);
			newBead.name = "RightBead";
			
			BeadBehavior thisBead = newBead.GetComponent<BeadBehavior>();
					
			thisBead.mantraState = this.gameObject;
			thisBead.enabled = false;
			newBead.GetComponent<UIButtonColor>().enabled = false;
			newBead.GetComponent<BoxCollider>().enabled = false;

			RightBeads.Add(newBead);

			StartCoroutine("ShiftRightBeads", 0);
		}
	}
	
	public void SetRightBeads()
	{
		for(int i = 0; i < RightBeads.Count; i++)
		{
			BeadBehavior thisBead = RightBeads[i].GetComponent<BeadBehavior>();
			thisBead.mantraState = this.gameObject;
		}
	}
	
	/// <summary>
	/// Dispatches on the pressed GameObject's name. Flame and Title both swap the two.
	/// </summary>
	public void OnButtonPressed(GameObject thisButton)
	{	
		switch(thisButton.name)
		{
			case "Back":
				// Setting mantraPaused before the schedule is cleared keeps Update's clip-end
				// check from reacting to the stopped audio.
				mantraPaused = true;
				
				AudioManager.Instance.ClearSchedulePlayer();
				
				Back();
			break;
			
			case "Gear":
				Gear();
			break;
			
			case "Pause":
				Pause_Click();
			break;
			
			case "Resume":
				Play();
			break;

			case "Stop":
				StopMantra();
			break;
			
			case "Flame":
				SwapFlameAndTitle();
				break;
			
			case "Title":
				SwapFlameAndTitle();
				break;
		}
	}
	
	/// <summary>
	/// Marks the screen stopped, restores the Pause and Resume buttons, and pops the app state. It
	/// ends session play, and for a single custom mantra it clears TempSessionID.
	/// </summary>
	private void Back()
	{
		Stopped = true;
		
		Pause.SetActive(true);
		Resume.SetActive(false);
		
		if(PlayingSession)
		{
			PlayingSession = false;
		}
		else
		{
			if(Difficulty == "Custom")
			{
				PersistenceManager.Instance.TempSessionID = null;
			}
		}
		
		AppStateManager.Instance.PopState();
	}
	
	/// <summary>
	/// Switching to manual cancels the current bead's applied force. Switching to automatic while
	/// running, between clips and before the last bead of the mala restarts continuous audio at
	/// once. With MaxBeadCount 108 and 107 counted, 107 &lt; 107 fails, so no restart happens. If a
	/// clip is still playing, the flag lets Update handle the switch when the clip ends.
	/// </summary>
	private void Gear()
	{
		if(CurrentMAState == MAState.AUTOMATIC)
		{
			CurrentMAState = MAState.MANUAL;
			
			if(currentBead != null)
			{
				currentBead.GetComponent<BeadBehavior>().AppliedForce = false;
			}
			
			if(!MantraStopped)
			{
				GearTriggeredMidMantra = true;
			}
		}
		else
		{
			if(!MantraStopped)
			{
				GearTriggeredMidMantra = true;
			}
			
			if(!mantraPaused && !Stopped && CurrentMAState != MAState.AUTOMATIC && CurrentBeadCount < MaxBeadCount-1 && MantraStopped)
			{
				if(GearTriggeredMidMantra)
				{
					GearTriggeredMidMantra = false;
				}
				
				AudioManager.Instance.moveBead = true;
				AudioManager.Instance.GearShiftToContinuous();
				AudioManager.Instance.Play(1);
			}
			
			CurrentMAState = MAState.AUTOMATIC;
			
			if(currentBead != null)
			{
				currentBead.GetComponent<BeadBehavior>().AppliedForce = false;
			}
		}
	}
	
	/// <summary>
	/// Works only while CanPause is true, and Play's delayPause is what sets it again. On the first
	/// press it swaps the buttons, marks the mantra paused and stopped, and stops audio.
	/// delayResume with 0 s re-enables Resume on a later frame.
	/// </summary>
	private void Pause_Click()
	{
		if(CanPause)
		{		
			CanPause = false;
			CanResume = false;
			
			MantraPaused.gameObject.SetActive(true);
			Stop.SetActive(true);	
			
			Resume.transform.localPosition = new Vector3(71.19995f, Resume.transform.localPosition.y, Resume.transform.localPosition.z);
			
			if(!mantraPaused)
			{
				Resume.SetActive(true);
				Pause.SetActive(false);
				
				mantraPaused = true;
				MantraStopped = true;
				AudioManager.Instance.clipPlaying = false;
				AudioManager.Instance.Stop();
				
				StartCoroutine(delayResume(0f));
			}
		}
	}
	
	private IEnumerator delayResume(float time)
	{
		yield return new WaitForSeconds(time);

		CanResume = true;
	}
	
	private IEnumerator delayPause(float time)
	{
		yield return new WaitForSeconds(time);

		mantraPaused = false;
		CanPause = true;
	}
	
	/// <summary>
	/// Works only while CanResume is true. Automatic mode uses audio index 1 and manual uses 0; a
	/// paused mantra resumes, otherwise playback starts. mantraPaused stays set until delayPause
	/// clears it a second later, so swipes and clip-end detection are still blocked during that
	/// second.
	/// </summary>
	private void Play()
	{
		if(CanResume)
		{
			CanResume = false;
			
			CanPause = false;
			StartCoroutine( delayPause(1.0f) );
			
			Stopped = false;
			Stop.SetActive(true);
			MantraPaused.gameObject.SetActive(false);
			
			if(currentMAState == MAState.AUTOMATIC)
			{
				if(mantraPaused)
				{
					AudioManager.Instance.Resume(1);
				}
				else
				{
					AudioManager.Instance.Play(1);
				}
			}
			else
			{
				if(mantraPaused)
				{
					AudioManager.Instance.Resume(0);
				}
				else
				{
					AudioManager.Instance.Play(0);
				}
			}
			
			MantraStopped = false;
			
			if(!PersistenceManager.Instance.SeeAndDoSessionReady)
			{
				Resume.SetActive(false);
				Pause.SetActive(true);
			}
			else
			{
				// Live events keep Resume visible and move it to x 41.05598 instead of swapping
				// the buttons.
				Resume.transform.localPosition = new Vector3(41.05598f, Resume.transform.localPosition.y, Resume.transform.localPosition.z);
			}
		}
	}
	
	// STOP FUNCTION
	private void StopMantra()
	{
		// Outside live events it fully resets: both bead rows, the counters and the audio schedule
		// rebuilt from Agenda, and sessions prepare their first mantra again. Only Resume is left
		// showing, centred at x 0. Live events ask for confirmation instead.
		if(!PersistenceManager.Instance.SeeAndDoSessionReady)
		{
			CanResume = true;
			
			Stopped = true;
			mantraPaused = false;
				
			MantraStopped = true;
				
			ClearLeftBeads();
			ResetState();
			
			AudioManager.Instance.InitializeSchedule(Agenda);
			
			if(PlayingSession)
			{
				PrepareNextMantraInSession();
			}
				
			Stop.SetActive(false);
			Resume.transform.localPosition = new Vector3(0, Resume.transform.localPosition.y, Resume.transform.localPosition.z);
			Resume.SetActive(true);
			Pause.SetActive(false);
		} 
		else 
		{
			PopUpManager.Instance.CreateConfirmOverlay(this.gameObject, "Are you sure you want to leave\n this event?");
		}
	}
	
	/// <summary>
	/// Runs only when ReadyToLerp allows it. It marks both items as moving, starts the animation
	/// and toggles whether the affirmation label is shown.
	/// </summary>
	private void SwapFlameAndTitle()
	{
		if(ReadyToLerp)		
		{
			ReadyToLerp = false;
			
			MoveFlame = true;
			MoveTitle = true;
			
			MoveFlameAndTitle();
			
			Affirmative.enabled = !Affirmative.enabled;
		}
	}
	
	/// <summary>
	/// Leaving a live event: it stops location tracking and asks APIManager for the RSVP ID of the
	/// current party, with this object as the callback target.
	/// </summary>
	public void Confirmed()
	{
		PopUpManager.Instance.ErrorOverlayReady = true;
		
		LocationManager.Instance.StopLocationGrab = true;
		LocationManager.Instance.ClearPoints();
		
		currentParty = PersistenceManager.Instance.TempParty;
		
		APIManager.Instance.GetRsvpID(currentParty.Id, this.gameObject);
	}
	
	private void failedToGetRSVPID() 
	{
		RespondedError();
	}
	
	public void rsvpIDRetrieved(int rsvpID) 
	{
		// Answers the RSVP with the value -1, passing this object and the error text to show if
		// the call fails.
		APIManager.Instance.RsvpRespond(rsvpID, -1, this.gameObject, "*Error* Unable to Leave");
	}
	
	public void RespondedError()
	{
		APIManager.Instance.PartyWaiting = false;
		
		StartCoroutine("popToMainThenError");
	}
	
	/// <summary>
	/// Pops back to the main screen, then polls every 0.05 s until AppStateManager reports a
	/// transition, and only then shows the API error.
	/// </summary>
	private IEnumerator popToMainThenError()
	{
		PersistenceManager.Instance.PopToMain(2);
	
		while(!(AppStateManager.Instance.Transitioning || AppStateManager.Instance.TransitioningToMantra))
		{
			yield return new WaitForSeconds(0.05f);
		}
		
		APIManager.Instance.apiAdapterError();
	}
	
	/// <summary>
	/// Removes the party's mantras, shows or hides the live-event back and exit buttons depending
	/// on whether a mantra screen is active, destroys playing sounds, resets location tracking and
	/// pops back to the main screen.
	/// </summary>
	public void Responded()
	{
		APIManager.Instance.RemovePartyMantras();

		if(!AppStateManager.Instance.MantraActive)
		{
			AppStateManager.Instance.SeeAndDoBack.SetActive(true);
			PersistenceManager.Instance.ActivateExitButton();
		}
		else 
		{
			AppStateManager.Instance.SeeAndDoBack.SetActive(false);
			PersistenceManager.Instance.DeactivateExitButton();
		}
		
		ClearAudio();
		
		LocationManager.Instance.StopLocationGrab = false;
		LocationManager.Instance.ClearPoints();
		
		PersistenceManager.Instance.PopToMain(2);

		PopUpManager.Instance.ErrorOverlayReady = true;
	}
	
	/// <summary>
	/// Counts a manual swipe only when the mantra is unpaused, started, in manual mode, below
	/// MaxBeadCount and between clips. Any other swipe has its applied force cancelled so the bead
	/// is not sent. On the 108th swipe of a 108-bead mala the mala count goes up, and AutoDragBead
	/// resets the bead count when the bead lands.
	/// </summary>
	public void OnDrag(GameObject thisBead)
	{
		currentBead = thisBead;
		
		if(!mantraPaused && !Stopped && CurrentMAState != MAState.AUTOMATIC && CurrentBeadCount < MaxBeadCount  && MantraStopped)
		{
			CurrentBeadCount++;
			
			if(CurrentBeadCount >= MaxBeadCount)
			{
				CurrentMalaCount++;
				
				if(CurrentMalaCount >= MaxMalaCount)
				{
					MantraCounter++;
				}
			}
			
			AutoSendBead();
						
			AudioManager.Instance.Play(0);
		}
		else
		{
			thisBead.GetComponent<BeadBehavior>().AppliedForce = false;
		}
	}
	
	/// <summary>
	/// The state-control entry point for this screen; all setup happens in Initialize.
	/// </summary>
	public void Activate() { 
		
		Initialize();
		
	}
	
	public void Deactivate() {}
	
	public void CompletedTransition() {}

	public void SeeAndDoPush () {}
	
	/// <summary>
	/// Setting both flags lets Update's session branch build the completion screen.
	/// </summary>
	private IEnumerator DelayFinish(float time)
	{
		yield return new WaitForSeconds(time);
		
		Transition = true;
		
		Complete = true;
	}
	
	/// <summary>
	/// The automatic-mode rollover, run after delayPlayAmount so the last bead's slide has started:
	/// it resets the bead count, sweeps the left row, respawns the right row and moves to the next
	/// session mantra after the last mala.
	/// </summary>
	private IEnumerator delayBeadMove(float time)
	{
		yield return new WaitForSeconds(time);
		
		if(CurrentBeadCount >= MaxBeadCount)
		{
			CurrentBeadCount = 0;
			StartCoroutine(ShiftLeftAndDestroyBeads());
			ClearAndPrepareRightBeads();
					
			UpdateCurrentBeadLabel();
					
			if(CurrentMalaCount >= MaxMalaCount)
			{
				PrepareNextMantraInSession();
			}
		}
	}

	/// <summary>
	/// Same as PrepareNextMantra, except that it never takes the mode from the definition.
	/// </summary>
	public void PrepareSeeNDoMantra()
	{
		Title.text = newTitle;
		
		CurrentBeads.text = MinBeadCount.ToString();
		
		int malaCount = 1 + MinMalaCount;
		
		if(malaCount > MaxMalaCount)
		{
			malaCount = MaxMalaCount;
		}
		
		CurrentMala.text = malaCount.ToString();

		CurrentBeadCount = 0;
		CurrentMalaCount = 0;
		
		Affirmative.text = MantraDef.Affirmation;
		
		ClearAndPrepareRightBeads();

		mantraPaused = false;
		
		if( PersistenceManager.Instance.SeeAndDoSessionReady && !Initialized )
		{
			Initialized = true;
			CountingDown = true;
		}
		
		UpdateCurrentBeadLabel();
	}
}
