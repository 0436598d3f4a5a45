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

	public List<GameObject> FeatureButtons = new List<GameObject>();

	private GameObject CurrentFeature;

	private GameObject PreviousFeature;

	private GameObject TransitionFeature;

	private GameObject TargetFeature;

	private GameObject offSetFeature1;

	private GameObject offSetFeature2;

	private bool Transitioning;

	private float InviteCounter = 10f;

	private float InviteTimer;

	private bool TransitionToTarget;

	private bool TransitionLeft;

	private bool TransitionRight;

	private bool SuspendState;

	private bool FeaturesReady = true;

	private int NumOfButtons;

	private int ButtonCounter;

	private GameObject CustomButton;

	private GameObject SelectedButton;

	private ITimeOutControl timeOutControl;

	private GameObject TimeOutTarget;

	private List<Party> Parties = new List<Party>();

	private List<Party> SortedParties = new List<Party>();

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
		if (Physics.Raycast(ray, out raycastHit) && raycastHit.collider.tag.Contains("Feature") && raycastHit.collider.gameObject != this.CurrentFeature && !this.Transitioning)
		{
			this.Transitioning = true;
			this.TransitionFeature = raycastHit.collider.gameObject;
			this.TransitionFeature.transform.localPosition = new Vector3(this.TransitionFeature.transform.localPosition.x, this.TransitionFeature.transform.localPosition.y, -7f);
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
		ray = new Ray(this.LeftFeature.transform.position, this.LeftFeature.transform.forward);
		if (Physics.Raycast(ray, out raycastHit) && raycastHit.collider.tag.Contains("Feature"))
		{
			this.offSetFeature1 = raycastHit.collider.gameObject;
			this.offSetFeature1.transform.localPosition = new Vector3(this.offSetFeature1.transform.localPosition.x, this.offSetFeature1.transform.localPosition.y, -0.7f);
		}
		ray = new Ray(this.RightFeature.transform.position, this.RightFeature.transform.forward);
		if (Physics.Raycast(ray, out raycastHit) && raycastHit.collider.tag.Contains("Feature"))
		{
			this.offSetFeature2 = raycastHit.collider.gameObject;
			this.offSetFeature2.transform.localPosition = new Vector3(this.offSetFeature2.transform.localPosition.x, this.offSetFeature2.transform.localPosition.y, -0.7f);
		}
		this.AdjustLocationOfFeatures();
	}

	private void AdjustLocationOfFeatures()
	{
		for (int i = 0; i < this.FeatureButtons.Count; i++)
		{
			if (this.FeatureButtons[i] != this.offSetFeature1 && this.FeatureButtons[i] != this.offSetFeature2 && this.FeatureButtons[i] != this.CurrentFeature)
			{
				this.FeatureButtons[i].transform.localPosition = new Vector3(this.FeatureButtons[i].transform.localPosition.x, this.FeatureButtons[i].transform.localPosition.y, -0.7f);
			}
		}
	}

	private void GetInvitations()
	{
		APIManager.Instance.GetInvitations(base.gameObject);
	}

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
		string tag;
		if ((tag = thisButton.tag) != null && tag == "Feature_Center")
		{
			PersistenceManager.Instance.FeatureEventSelected = true;
			PersistenceManager.Instance.TempNote = thisButton.transform.GetComponent<Note>();
			this.ClearFeatureButtons();
			AppStateManager.Instance.PushState(this.AttendEvent);
			PersistenceManager.Instance.FromFindAnEvent = true;
			return;
		}
		string name;
		switch (name = thisButton.name)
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

	private void BuildButtons()
	{
		this.ClearFeatureButtons();
		this.NumOfButtons = 0;
		this.ThisUIGrid.transform.parent.GetComponent<UIDraggablePanel>().enabled = true;
		this.ButtonCounter = 0;
		string str = "am";
		GameObject gameObject = null;
		gameObject = this.Short_Blank;
		float num = 0f;
		GameObject gameObject2 = UnityEngine.Object.Instantiate(gameObject) as GameObject;
		gameObject2.transform.parent = this.ThisUIGrid.transform;
		gameObject2.transform.localScale = gameObject.transform.localScale;
		num = this.Placeholder.transform.position.x - -680f;
		gameObject2.transform.localPosition = Vector3.zero;
		gameObject2.transform.localPosition = new Vector3(num, 0f, 0f);
		this.FeatureButtons.Add(gameObject2);
		this.NumOfButtons = this.FeatureButtons.Count - 1;
		this.ButtonCounter++;
		for (int i = 0; i < this.SortedParties.Count; i++)
		{
			Party party = this.SortedParties[i];
			DateTime startTime = party.StartTime;
			str = startTime.ToString("tt").ToLower();
			gameObject2 = (UnityEngine.Object.Instantiate(this.FeaturedPrefab) as GameObject);
			gameObject2.transform.parent = this.ThisUIGrid.transform;
			gameObject2.transform.localScale = this.Placeholder.transform.localScale;
			gameObject2.transform.localPosition = Vector3.zero;
			num = this.Placeholder.transform.position.x - (float)(260 * (this.NumOfButtons - 1));
			gameObject2.transform.localPosition = new Vector3(num, 0f, -1f);
			gameObject2.name = party.Name;
			this.FeatureButtons.Add(gameObject2);
			this.NumOfButtons = this.FeatureButtons.Count - 1;
			this.ButtonCounter++;
			Note component = gameObject2.GetComponent<Note>();
			component.ID = party.Id.ToString();
			component.Day = startTime.Day;
			component.DayOfWeek = startTime.DayOfWeek.ToString();
			component.Month = startTime.Month;
			component.Year = startTime.Year;
			component.numAttending = party.NumberParticipants;
			string difficulty = APIManager.Instance.GetDifficulty(party.Difficulty);
			component.Difficulty = difficulty;
			component.Title = party.Name;
			component.Hour = startTime.Hour;
			component.Minute = startTime.Minute;
			component.Second = startTime.Second;
			component.Description = party.Description;
			component.TT = str;
			string visibility = string.Empty;
			if (party.Public)
			{
				visibility = "Public";
			}
			else
			{
				visibility = "Private";
			}
			component.Visibility = visibility;
			int duration = party.Duration / 60;
			component.Duration = duration;
			component.PartyID = party.Id.ToString();
			component.Agenda = party.Agenda;
			component.thisTitle.text = party.Name;
		}
		gameObject = null;
		gameObject = this.Short_Blank;
		gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
		gameObject2.transform.parent = this.ThisUIGrid.transform;
		gameObject2.transform.localScale = gameObject.transform.localScale;
		num = this.Placeholder.transform.position.x - (float)(340 * (this.NumOfButtons - 1));
		gameObject2.transform.localPosition = Vector3.zero;
		gameObject2.transform.localPosition = new Vector3(num, 0f, 0f);
		this.FeatureButtons.Add(gameObject2);
		this.NumOfButtons = this.FeatureButtons.Count - 1;
		this.ButtonCounter++;
		this.FeaturesReady = true;
		if (this.SortedParties.Count == 1)
		{
			UnityEngine.Debug.Log("only one feature, moving to center");
			this.FeatureButtons[1].transform.localPosition = new Vector3(0f, 0f, this.FeatureButtons[this.NumOfButtons].transform.localPosition.z);
			this.ThisUIGrid.transform.parent.GetComponent<UIDraggablePanel>().enabled = false;
		}
	}

	public void PartyReady(List<Party> newParties)
	{
		base.StopCoroutine("TimeOut");
		this.Parties = newParties;
		if (this.Parties.Count > 0)
		{
			this.SortedParties = newParties;
			this.SortedParties.Sort((Party a, Party b) => a.StartTime.CompareTo(b.StartTime));
			this.ProcessFeatures();
		}
	}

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

	public void ActivateTimeOut(GameObject callBackTarget, float Duration)
	{
		this.TimeOutTarget = callBackTarget;
		base.StartCoroutine("TimeOut", Duration);
	}

	public void DeactivateTimeOut()
	{
		UnityEngine.Debug.Log("STOP ALL COROUTINES");
		base.StopAllCoroutines();
		PopUpManager.Instance.CreateErrorOverlay("Unable to connect to server");
	}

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
