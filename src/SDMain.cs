/*
 * Drives a home screen carousel of featured events. It polls for invitations on a timer, asks
 * APIManager for features, and builds a row of buttons from the returned parties, sorted by start
 * time. Each LateUpdate it casts rays from three marker objects to find which button sits at the
 * center and on either side, then sets their depth and scale. A tap on the centered button opens
 * that event, and a tap elsewhere pushes another state or scrolls the grid toward the tapped
 * button. SuspendState, set by Activate and Deactivate, gates the frame loops, and a failed fetch
 * is retried under a ten-second timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SDMain : MonoBehaviour, IPartyControl, IStateControl, ITimeOutControl
{
	public GameObject AttendEvent;

	public GameObject FindEvent;

	public GameObject MyEvent;

	public GameObject Info;

	public GameObject CenterFeature;

	public GameObject LeftFeature;

	public GameObject RightFeature;

	public GameObject Center;

	public GameObject InfoButton;

	public GameObject Short_Blank;

	public GameObject Long_Blank;

	public UICenterOnChild UICenterOnChild;

	public GameObject Badge;

	public UILabel Invitations;

	public GameObject UIGrid;

	public GameObject FeaturedPrefab;

	public GameObject ThisUIGrid;

	public GameObject Placeholder;

	/// <summary>
	/// Built in order: one leading blank, one button per sorted party, one trailing blank, so index
	/// 1 is the earliest party.
	/// </summary>
	public List<GameObject> FeatureButtons = new List<GameObject>();

	private GameObject CurrentFeature;

	private GameObject PreviousFeature;

	private GameObject TransitionFeature;

	private GameObject TargetFeature;

	private GameObject offSetFeatureLeft;

	private GameObject offSetFeatureRight;

	/// <summary>
	/// While true, CheckSensor will not adopt a new center. Only OnComplete clears it.
	/// </summary>
	private bool Transitioning;

	/// <summary>
	/// Seconds between invitation requests. InviteTimer counts down toward zero and is reset to
	/// this value.
	/// </summary>
	private float InviteCounter = 10f;

	private float InviteTimer;

	private bool TransitionToTarget;

	private bool TransitionLeft;

	private bool TransitionRight;

	private bool SuspendState;

	/// <summary>
	/// Starts true, so CheckSensor runs every unsuspended LateUpdate even before any buttons exist.
	/// </summary>
	private bool FeaturesReady = true;

	private int NumOfButtons;

	private int ButtonCounter;

	private GameObject CustomButton;

	private GameObject SelectedButton;

	private ITimeOutControl timeOutControl;

	private GameObject TimeOutTarget;

	private List<Party> Parties = new List<Party>();

	private List<Party> SortedParties = new List<Party>();

	/// <summary>
	/// InviteTimer starts at 0, so the first unsuspended frame requests invitations at once. After
	/// that a request goes out about every 10 seconds.
	/// </summary>
	private void Update()
	{
		if (!this.SuspendState)
		{
			if (this.InviteTimer > 0f)
			{
				this.InviteTimer -= 1f * Time.deltaTime;
			}
			else
			{
				this.InviteTimer = this.InviteCounter;
				this.GetInvitations();
			}
		}
	}

	/// <summary>
	/// Records whatever Feature-tagged collider lies straight ahead of the center marker as
	/// current, without changing tags, depth or scale.
	/// </summary>
	private void SetFeature()
	{
		if (this.SuspendState)
		{
			return;
		}
		RaycastHit raycastHit;
		Ray ray = new Ray(this.CenterFeature.transform.position, this.CenterFeature.transform.forward);
		if (Physics.Raycast(ray, out raycastHit) && raycastHit.collider.tag.Contains("Feature"))
		{
			UnityEngine.Debug.Log("found feature");
			this.CurrentFeature = raycastHit.collider.gameObject;
		}
	}

	private void MoveFeatureToCenter(GameObject newFeatureToCenter)
	{
	}

	private void CheckSensor()
	{
		if (this.SuspendState)
		{
			return;
		}
		if (!this.UICenterOnChild.enabled)
		{
			this.UICenterOnChild.enabled = true;
		}
		RaycastHit raycastHit;
		Ray ray = new Ray(this.CenterFeature.transform.position, this.CenterFeature.transform.forward);
		// The Feature_Center tag still contains "Feature", so the current center is hit too. The
		// inequality check is what stops it from being re-adopted every frame.
		if (Physics.Raycast(ray, out raycastHit) && raycastHit.collider.tag.Contains("Feature") && raycastHit.collider.gameObject != this.CurrentFeature && !this.Transitioning)
		{
			this.Transitioning = true;
			this.TransitionFeature = raycastHit.collider.gameObject;
			// z -7 puts the new center in front. The old center goes back to -1, and neighbours
			// and all other buttons to -0.7.
			this.TransitionFeature.transform.localPosition = new Vector3(this.TransitionFeature.transform.localPosition.x, this.TransitionFeature.transform.localPosition.y, -7f);
			// OnButtonPressed reads this tag to open the event. The old center is retagged
			// Feature, so a later tap on it falls through to the name switch instead.
			this.TransitionFeature.tag = "Feature_Center";
			UtilitiesManager.Instance.ScaleTo(this.TransitionFeature, true, 0.725f, 1f, base.gameObject, 0.2f);
			if (this.CurrentFeature != null)
			{
				UtilitiesManager.Instance.ScaleTo(this.CurrentFeature, false, 0.725f, 1f, null, 0.2f);
				this.CurrentFeature.tag = "Feature";
				this.CurrentFeature.collider.enabled = true;
				this.CurrentFeature.transform.localPosition = new Vector3(this.CurrentFeature.transform.localPosition.x, this.CurrentFeature.transform.localPosition.y, -1f);
			}
			this.CurrentFeature = this.TransitionFeature;
		}
		// The side rays only set depth. offSetFeatureLeft and offSetFeatureRight keep their last
		// hit when a ray misses.
		ray = new Ray(this.LeftFeature.transform.position, this.LeftFeature.transform.forward);
		if (Physics.Raycast(ray, out raycastHit) && raycastHit.collider.tag.Contains("Feature"))
		{
			this.offSetFeatureLeft = raycastHit.collider.gameObject;
			this.offSetFeatureLeft.transform.localPosition = new Vector3(this.offSetFeatureLeft.transform.localPosition.x, this.offSetFeatureLeft.transform.localPosition.y, -0.7f);
		}
		ray = new Ray(this.RightFeature.transform.position, this.RightFeature.transform.forward);
		if (Physics.Raycast(ray, out raycastHit) && raycastHit.collider.tag.Contains("Feature"))
		{
			this.offSetFeatureRight = raycastHit.collider.gameObject;
			this.offSetFeatureRight.transform.localPosition = new Vector3(this.offSetFeatureRight.transform.localPosition.x, this.offSetFeatureRight.transform.localPosition.y, -0.7f);
		}
		this.AdjustLocationOfFeatures();
	}

	/// <summary>
	/// Every button except the center and the two side buttons is pushed to z -0.7.
	/// </summary>
	private void AdjustLocationOfFeatures()
	{
		for (int i = 0; i < this.FeatureButtons.Count; i++)
		{
			if (this.FeatureButtons[i] != this.offSetFeatureLeft && this.FeatureButtons[i] != this.offSetFeatureRight && this.FeatureButtons[i] != this.CurrentFeature)
			{
				this.FeatureButtons[i].transform.localPosition = new Vector3(this.FeatureButtons[i].transform.localPosition.x, this.FeatureButtons[i].transform.localPosition.y, -0.7f);
			}
		}
	}

	private void GetInvitations()
	{
		APIManager.Instance.GetInvitations(base.gameObject);
	}

	/// <summary>
	/// Shows the badge with the count when the count is positive, and hides it otherwise.
	/// </summary>
	private void SetStateVaribles()
	{
		string text = APIManager.Instance.Invitations.ToString();
		if (APIManager.Instance.Invitations > 0)
		{
			if (text == string.Empty)
			{
				this.Badge.SetActive(false);
				this.Invitations.text = string.Empty;
				APIManager.Instance.Invitations = 0;
			}
			else
			{
				this.Badge.SetActive(true);
				this.Invitations.text = text;
			}
		}
		else
		{
			this.Badge.SetActive(false);
		}
	}

	private void OnButtonPressed(GameObject thisButton)
	{
		// The tag check runs before the name switch, so a centered button opens its event whatever
		// its name. TempNote is taken before the buttons are destroyed.
		if (thisButton.tag == "Feature_Center")
		{
			PersistenceManager.Instance.FeatureEventSelected = true;
			PersistenceManager.Instance.TempNote = thisButton.transform.GetComponent<Note>();
			this.ClearFeatureButtons();
			AppStateManager.Instance.PushState(this.AttendEvent);
			PersistenceManager.Instance.FromFindAnEvent = true;
			return;
		}
		switch (thisButton.name)
		{
		case "Exit":
			this.InfoButton.SetActive(false);
			AppStateManager.Instance.ReturnToMantra();
			break;
		case "FindEvent":
			AppStateManager.Instance.PushState(this.FindEvent);
			PersistenceManager.Instance.FeatureEventSelected = false;
			break;
		case "MyEvents":
			AppStateManager.Instance.PushState(this.MyEvent);
			break;
		case "InfoButton":
			AppStateManager.Instance.PushState(this.Info);
			break;
		case "Event":
			this.TweenToFeature(thisButton);
			break;
		}
	}

	/// <summary>
	/// Only records the target. LateUpdate then scrolls the grid a fixed step per frame.
	/// </summary>
	private void TweenToFeature(GameObject thisFeature)
	{
		this.TargetFeature = thisFeature;
		this.TransitionToTarget = true;
	}

	private void LateUpdate()
	{
		if (this.SuspendState)
		{
			return;
		}
		if (this.FeaturesReady)
		{
			this.CheckSensor();
		}
		if (this.TransitionToTarget)
		{
			// The direction is chosen once per scroll. For example, a target at world x 0.3 sets
			// TransitionLeft, and the grid then moves -25 local units each frame until the
			// target's world x is 0 or less.
			if (!this.TransitionLeft && !this.TransitionRight)
			{
				if (this.TargetFeature.transform.position.x > 0f)
				{
					this.TransitionLeft = true;
				}
				else
				{
					this.TransitionRight = true;
				}
			}
			if (this.TransitionLeft)
			{
				if (this.TargetFeature.transform.position.x > 0f)
				{
					this.UIGrid.transform.localPosition += new Vector3(-25f, 0f, 0f);
					return;
				}
				this.TransitionLeft = false;
				this.TransitionToTarget = false;
				return;
			}
			if (this.TransitionRight)
			{
				if (this.TargetFeature.transform.position.x < 0f)
				{
					// Subtracting (-25, 0, 0) adds 25 to x, which moves the grid right.
					this.UIGrid.transform.localPosition -= new Vector3(-25f, 0f, 0f);
					return;
				}
				this.TransitionRight = false;
				this.TransitionToTarget = false;
			}
		}
	}

	private void OnComplete()
	{
		this.Transitioning = false;
	}

	public void Activate()
	{
		this.SuspendState = false;
		this.Initialize();
	}

	public void CompletedTransition()
	{
	}

	public void SeeAndDoPush()
	{
	}

	/// <summary>
	/// The info button is hidden now and shown 0.5 s later by DelayInit, unless Deactivate stops
	/// the coroutine first. The badge is only hidden here, never shown.
	/// </summary>
	private void Initialize()
	{
		PersistenceManager.Instance.ActivateExitButton();
		this.SuspendState = false;
		this.InfoButton.SetActive(false);
		AppStateManager.Instance.SeeAndDoBack.SetActive(false);
		if (APIManager.Instance.Invitations < 1)
		{
			this.Badge.SetActive(false);
		}
		base.StartCoroutine(this.DelayInit(0.5f));
		this.GetFeatures();
		AppStateManager.Instance.SeeAndDoBack.SetActive(false);
	}

	private void GetFeatures()
	{
		APIManager.Instance.GetFeatures(base.gameObject);
	}

	public void Deactivate()
	{
		UnityEngine.Debug.Log("STOP ALL COROUTINES");
		this.SuspendState = true;
		// Stopping every coroutine also cancels any pending DelayInit, Reconnect or TimeOut.
		base.StopAllCoroutines();
	}

	private IEnumerator DelayInit(float time)
	{
		yield return new WaitForSeconds(time);
		this.InfoButton.SetActive(true);
	}

	private void ProcessFeatures()
	{
		this.BuildButtons();
	}

	private void ClearFeatureButtons()
	{
		for (int i = 0; i < this.FeatureButtons.Count; i++)
		{
			UnityEngine.Object.Destroy(this.FeatureButtons[i]);
		}
		this.FeatureButtons.Clear();
	}

	/// <summary>
	/// Positions come from Placeholder's world x (P) and NumOfButtons, which is Count - 1 before
	/// each placement. The leading blank sits at P + 680. With three parties, the parties sit at P
	/// + 260, P and P - 260, and the trailing blank at P - 340 × 2 = P - 680.
	/// </summary>
	private void BuildButtons()
	{
		this.ClearFeatureButtons();
		this.NumOfButtons = 0;
		this.ThisUIGrid.transform.parent.GetComponent<UIDraggablePanel>().enabled = true;
		this.ButtonCounter = 0;
		string amPm = "am";
		GameObject blank = this.Short_Blank;
		GameObject button = UnityEngine.Object.Instantiate(blank) as GameObject;
		button.transform.parent = this.ThisUIGrid.transform;
		button.transform.localScale = blank.transform.localScale;
		float x = this.Placeholder.transform.position.x + 680f;
		button.transform.localPosition = new Vector3(x, 0f, 0f);
		this.FeatureButtons.Add(button);
		this.NumOfButtons = this.FeatureButtons.Count - 1;
		this.ButtonCounter++;
		for (int i = 0; i < this.SortedParties.Count; i++)
		{
			Party party = this.SortedParties[i];
			DateTime startTime = party.StartTime;
			// "tt" yields the AM/PM designator of the current culture, lowercased here.
			amPm = startTime.ToString("tt").ToLower();
			button = UnityEngine.Object.Instantiate(this.FeaturedPrefab) as GameObject;
			button.transform.parent = this.ThisUIGrid.transform;
			button.transform.localScale = this.Placeholder.transform.localScale;
			x = this.Placeholder.transform.position.x - 260 * (this.NumOfButtons - 1);
			button.transform.localPosition = new Vector3(x, 0f, -1f);
			button.name = party.Name;
			this.FeatureButtons.Add(button);
			this.NumOfButtons = this.FeatureButtons.Count - 1;
			this.ButtonCounter++;
			Note note = button.GetComponent<Note>();
			note.ID = party.Id.ToString();
			note.Day = startTime.Day;
			note.DayOfWeek = startTime.DayOfWeek.ToString();
			note.Month = startTime.Month;
			note.Year = startTime.Year;
			note.numAttending = party.NumberParticipants;
			note.Difficulty = APIManager.Instance.GetDifficulty(party.Difficulty);
			note.Title = party.Name;
			note.Hour = startTime.Hour;
			note.Minute = startTime.Minute;
			note.Second = startTime.Second;
			note.Description = party.Description;
			note.TT = amPm;
			note.Visibility = party.Public ? "Public" : "Private";
			note.Duration = party.Duration / 60;
			note.PartyID = party.Id.ToString();
			note.Agenda = party.Agenda;
			note.thisTitle.text = party.Name;
		}
		button = UnityEngine.Object.Instantiate(blank) as GameObject;
		button.transform.parent = this.ThisUIGrid.transform;
		button.transform.localScale = blank.transform.localScale;
		x = this.Placeholder.transform.position.x - 340 * (this.NumOfButtons - 1);
		button.transform.localPosition = new Vector3(x, 0f, 0f);
		this.FeatureButtons.Add(button);
		this.NumOfButtons = this.FeatureButtons.Count - 1;
		this.ButtonCounter++;
		this.FeaturesReady = true;
		// With a single party, its button (index 1) is moved to x 0. It takes the trailing blank's
		// z of 0, and dragging is turned off.
		if (this.SortedParties.Count == 1)
		{
			UnityEngine.Debug.Log("only one feature, moving to center");
			this.FeatureButtons[1].transform.localPosition = new Vector3(0f, 0f, this.FeatureButtons[this.NumOfButtons].transform.localPosition.z);
			this.ThisUIGrid.transform.parent.GetComponent<UIDraggablePanel>().enabled = false;
		}
	}

	/// <summary>
	/// Stops the pending timeout by name, which works because ActivateTimeOut starts it by name.
	/// SortedParties is the same list object as newParties, so sorting also reorders the caller's
	/// list. An empty list leaves the existing buttons untouched.
	/// </summary>
	public void PartyReady(List<Party> newParties)
	{
		base.StopCoroutine("TimeOut");
		this.Parties = newParties;
		if (this.Parties.Count > 0)
		{
			this.SortedParties = newParties;
			// List.Sort is not stable, so parties with equal start times may come out in any
			// order.
			this.SortedParties.Sort((Party a, Party b) => a.StartTime.CompareTo(b.StartTime));
			this.ProcessFeatures();
		}
	}

	/// <summary>
	/// Arms a 10 s timeout aimed at this object and schedules a fresh feature request in 2 s.
	/// Stopping Reconnect first keeps only one retry pending.
	/// </summary>
	public void ErrorRetrievingParty()
	{
		if (this.SuspendState)
		{
			return;
		}
		this.ActivateTimeOut(base.gameObject, 10f);
		base.StopCoroutine("Reconnect");
		base.StartCoroutine("Reconnect", 2f);
	}

	private IEnumerator Reconnect(float time)
	{
		yield return new WaitForSeconds(time);
		APIManager.Instance.GetFeatures(base.gameObject);
	}

	/// <summary>
	/// Started by string so that PartyReady can stop it with StopCoroutine("TimeOut").
	/// </summary>
	public void ActivateTimeOut(GameObject callBackTarget, float Duration)
	{
		this.TimeOutTarget = callBackTarget;
		base.StartCoroutine("TimeOut", Duration);
	}

	/// <summary>
	/// Stops every coroutine, including any pending Reconnect and DelayInit, then shows the
	/// connection error overlay.
	/// </summary>
	public void DeactivateTimeOut()
	{
		UnityEngine.Debug.Log("STOP ALL COROUTINES");
		base.StopAllCoroutines();
		PopUpManager.Instance.CreateErrorOverlay("Unable to connect to server");
	}

	/// <summary>
	/// When the wait ends, it looks up ITimeOutControl on the stored target. In
	/// ErrorRetrievingParty that target is this object, so its own DeactivateTimeOut runs. A null
	/// target does nothing.
	/// </summary>
	private IEnumerator TimeOut(float time)
	{
		yield return new WaitForSeconds(time);
		if (this.TimeOutTarget != null)
		{
			this.timeOutControl = this.TimeOutTarget.GetComponent(typeof(ITimeOutControl)) as ITimeOutControl;
			this.timeOutControl.DeactivateTimeOut();
		}
	}
}
