using UnityEngine;

/// <summary>
/// Screen for a party the user is already in. The host gets Invite, everyone else gets Leave, and
/// neither is shown once the party date has passed.
/// </summary>
public class ManageEventState : MonoBehaviour, IStateControl {
	/*============== Properties and References ===================*/
	public GameObject Invite;				//Reference to Invite State
	public UILabel Title;					//Session Title
	public GameObject Icon;					//Icon for this session
	public UILabel thisTime;				//Time Session will start
	public UILabel numOfParticipants;		//Number of participants currently associated with the session
	public UILabel Description;				//Description for Session
	public GameObject InviteButton;			//Reference to Invite button
	public GameObject LeaveButton;			//Reference to Leave button
	public UISlicedSprite thisSprite;		//Used for setting the sprite
	public GameObject EarthMap;
	
	GameObject thisIcon;					//Reference to instantiated Icon
	bool isHost = false;					//Is the current User the Host? TRUE:FALSE
	
	float locationCounter = 0;
	float locationTimer = 10;
	
	//Party information fields
	public int NumOfParticipants = 1;		//Default to 1 | Usually set to how many RSVP Statuses there are in the array from RSVP_STATUS call
	private Note currentParty;
	
	
	//Other information
	public bool SetThisTexture;
	public bool ClearThisTexture;
	
    public int xCoord;
    public int yCoord;
	/* ---------------INITIALIZATION METHODS--------------- */
	//Initialize variables and load data for State based on passed in information
	private void Initialize()
	{
		// Resets location tracking so points from a previous party are not shown.
		LocationManager.Instance.ClearPoints();
		LocationManager.Instance.userLocPointCreated = false;
		LocationManager.Instance.StopLocationGrab = false;
		
		currentParty = PersistenceManager.Instance.TempNote;
		// int.Parse throws if PartyID is not numeric.
		PersistenceManager.Instance.TempPartyID = int.Parse(currentParty.PartyID);
		Title.text = currentParty.Title;
		Icon = PersistenceManager.Instance.GetIcon(currentParty.Difficulty, currentParty.Visibility);
		Destroy(thisIcon);
		thisIcon = Instantiate(Icon) as GameObject;
		thisIcon.transform.parent = gameObject.transform;
		thisIcon.transform.localScale = Icon.transform.localScale;
		thisIcon.transform.localPosition = new Vector3(-398f, 379.723f, 0f);
		numOfParticipants.text =  currentParty.numAttending + " Participants";
		int hoursTwelve = PersistenceManager.Instance.ConvertHourToTwelve(currentParty.Hour);
		
		string MinWF = currentParty.Minute.ToString();
		if(currentParty.Minute < 10){
			MinWF = "0" + currentParty.Minute;
		}else{
			MinWF = currentParty.Minute.ToString();
		}
		
		string month = PersistenceManager.Instance.GetMonth(currentParty.Month);
		thisTime.text = month + " " + currentParty.Day + ", " + hoursTwelve + ":" + MinWF + currentParty.TT.ToLower() + "  " + currentParty.Duration + "(Min)" ;
		Description.text = currentParty.Description;
		
		// Both buttons are hidden first so that exactly one is shown below.
		InviteButton.SetActive(false);
		LeaveButton.SetActive(false);
		if(PersistenceManager.Instance.adapter.UserId == currentParty.createdBy){
			InviteButton.SetActive(true);
		}else{
			LeaveButton.SetActive(true);
			// Leave takes Invite's position, so whichever button is shown sits in the same spot.
			LeaveButton.transform.localPosition = InviteButton.transform.localPosition;
		}
		
		System.DateTime Today = System.DateTime.Now;
		// A past date hides both buttons, overriding the host check above.
		if(currentParty.Date < Today){
			InviteButton.SetActive(false);
			LeaveButton.SetActive(false);
		}
	}
	/* ---------------END INITIALIZATION METHODS--------------- */
	
	/* ---------------BUTTON AND OTHER CLICK METHODS--------------- */
	//Button delegate method: called from UIEventListener on OnPress for each button
	private void OnButtonPressed(GameObject thisButton)
	{		
		switch(thisButton.name){
			case "Exit":
				LocationManager.Instance.ClearPoints();
				// Leaving this way also clears the feature-event flag, so later screens do not
				// take the feature-event path.
				PersistenceManager.Instance.FeatureEventSelected = false;
				PersistenceManager.Instance.PopOutOfSeeAndDo();
			break;
			
			case "Back":
				AppStateManager.Instance.PopState();
			break;
			
			case "Invite":
				PersistenceManager.Instance.FromEventManager = true;
				AppStateManager.Instance.PushState(Invite);
			break;
			
			case "Leave":
				PopUpConfirm();
			break;
		}
	}
	
	//PopUp to verify the leave request
	public void PopUpConfirm()
	{
		PopUpManager.Instance.CreateConfirmOverlay(this.gameObject , "Are you sure you want to leave\n this Party?");
	}
	
	//Process the leave request
	public void Confirmed()
	{
		// Leaving takes two calls: first look up the RSVP ID for this party, then respond to it.
		APIManager.Instance.GetRsvpID(int.Parse(currentParty.PartyID), this.gameObject);
	}
	
	public void rsvpIDRetrieved(int rsvpID)
	{
		// -1 withdraws the RSVP; JoinEventState sends 1 to join.
		APIManager.Instance.RsvpRespond(rsvpID, -1, this.gameObject, "*Error* Unable to Leave");
	}
	
	public void RespondedError()
	{
		// Error and success reset the same flags and pop, so the screen always closes after a
		// leave attempt.
		PersistenceManager.Instance.SeeAndDoSessionReady = false;
		APIManager.Instance.PartyWaiting = false;
		AppStateManager.Instance.PopState();
	}
	
	//Party response was handled successfully, remove this event from the appstate list
	public void Responded(int count)
	{
		PersistenceManager.Instance.SeeAndDoSessionReady = false;
		APIManager.Instance.PartyWaiting = false;
		AppStateManager.Instance.PopState();
	}
	/* ---------------END BUTTON AND OTHER CLICK METHODS--------------- */
	
	
	/* ---------------Various StateControl Methods--------------- */
	public void Activate ()
	{
		Initialize();
	}
	
	public void Deactivate ()
	{
	}
	
	public void CompletedTransition()
	{
	}
	
	public void SeeAndDoPush()
	{
		
	}
	
    void Update(){
		// The counter starts at 0, so locations load on the first frame and then every
		// locationTimer (10) seconds.
		if(currentParty.PartyID != null){
			if(locationCounter > 0){
				locationCounter -=1 * Time.deltaTime;
			}else
			{
				locationCounter = locationTimer;
				LocationManager.Instance.PrepareLocations(int.Parse(currentParty.PartyID), EarthMap, this.gameObject);
			}
		}		
    }
}
