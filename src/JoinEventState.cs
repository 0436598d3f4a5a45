/*
 * Drives the screen for reviewing and joining one party, with its data read from
 * PersistenceManager.Instance.TempNote when Activate calls Initialize. The RSVP button opens a
 * verify overlay, and VerifyOk starts ProcessJoin, which requests the user's parties for that day;
 * the reply is broadcast back to checkParties, which rejects duplicates and time overlaps. After
 * that, the join goes one of three ways: straight through PartyJoin, through an RSVP lookup
 * followed by RsvpRespond, or, for custom mantras, through PartyInfo's downloads, which Update
 * polls until VerifyMantras checks the files. The overlay flags are shared with OnComplete, so
 * VerifyOverlay must run before checkParties reads PartyContainsCustomMantra.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class JoinEventState : MonoBehaviour, IStateControl {
	/*============== Properties and References ===================*/
	public GameObject MyEvents;				//Reference to this State
	public UILabel Title;					//Session Title
	public GameObject Icon;					//Icon for this session
	public UILabel thisTime;				//Time Session will start
	public UILabel numOfParticipants;		//Number of participants currently associated with the session
	public UILabel Description;				//Description for Session
	public UILabel PartyMessage;			//Session Invitation Message
	public GameObject VerifyOverlayView;	//Instance of the Verification Overlay
	
	/// <summary>
	/// Holds whichever overlay is on screen; both the verify and the confirm branches of OnComplete
	/// destroy this same object.
	/// </summary>
	GameObject thisOverlay;					//Reference to Instantiated prefab
	ApiAdapter adapter;						//Reference to the API object: used for performing API calls
	GameObject thisIcon;					//Reference to instantiated Icon
	Rsvp selectedRSVP;						//Rsvp
	
	/// <summary>
	/// These pairs of flags tell OnComplete which overlay just finished animating and whether it
	/// should be destroyed or left open.
	/// </summary>
	private bool ScaleVerifyOverlay = false;
	private bool RemoveVerifyOverlay = false;
	/// <summary>
	/// While false, a new overlay cannot open and the current one cannot close; it turns true in
	/// Initialize and again when each animation completes.
	/// </summary>
	private bool OverlayReady = false;
	bool PartyContainsCustomMantra = false;
	private Note currentParty;
	
	private int RsvpID = 0;
	private string errorMessage = "";
	
	private Party party;
	public List<GameObject> Mantras = new List<GameObject>();
	/// <summary>
	/// Seconds between download polls in Update; after the fifth poll the state gives up, which is
	/// roughly 12 seconds when the counter starts at zero.
	/// </summary>
	private float DownloadTimer = 3;
	/// <summary>
	/// Seconds between PrepareLocations refreshes in Update.
	/// </summary>
	private float locationTimer = 10;
	bool HasCustomMantra = false;

	public GameObject ConfirmOverlayView;
	private bool ScaleConfirmOverlay = false;
	private bool RemoveConfirmOverlay = false;
	
	public GameObject EarthMap;
	bool DownloadingCustomMantras = false;
	float DownloadCounter = 0;
	int TimeOutCheck = 0;
	float locationCounter = 0;
	
	/* ---------------INITIALIZATION METHODS--------------- */
	//Get a reference of the ApiAdapter
	void Awake()
	{
		adapter = PersistenceManager.Instance.adapter;
	}

	//Initialize variables and load data for Session based on passed in information
	private void Initialize()
	{
		LocationManager.Instance.StopLocationGrab = false;
		LocationManager.Instance.ClearPoints();
		// Arms the RSVP button; without this, VerifyOverlay would do nothing on the first visit.
		OverlayReady = true;
		currentParty = PersistenceManager.Instance.TempNote;
		Title.text = currentParty.Title;
		Icon = PersistenceManager.Instance.GetIcon(currentParty.Difficulty, currentParty.Visibility);
		// Removes the icon from an earlier activation so that reactivating does not stack copies.
		Destroy(thisIcon);
		thisIcon = Instantiate(Icon) as GameObject;
		thisIcon.transform.parent = gameObject.transform;
		thisIcon.transform.localScale = Icon.transform.localScale;
		thisIcon.transform.localPosition = new Vector3(-398f, 379.723f, 0f);
		numOfParticipants.text = currentParty.numAttending + " Participants";
		
		string MinWF = currentParty.Minute.ToString();
		// Zero-pads the minute: 5 becomes "05", and 30 stays "30".
		if(currentParty.Minute < 10){
			MinWF = "0" + currentParty.Minute;
		}else{
			MinWF = currentParty.Minute.ToString();
		}
		
		string month = PersistenceManager.Instance.GetMonth(currentParty.Month);
		int hoursTwelve = PersistenceManager.Instance.ConvertHourToTwelve(currentParty.Hour);
		
		// For example, if GetMonth gives "March" and ConvertHourToTwelve turns 14 into 2, with Day
		// 7, Minute 5, TT "PM" and Duration 30, this shows "March 7, 2:05pm  30(Min)".
		thisTime.text = month + " " + currentParty.Day + ", " + hoursTwelve + ":" + MinWF + currentParty.TT.ToLower() + "  " + currentParty.Duration + "(Min)" ;
		Description.text = currentParty.Description;
	}
	
	//Button delegate method: called from UIEventListener on OnPress for each button
	private void OnButtonPressed(GameObject thisButton)
	{		
		// Dispatches on the pressed GameObject's name, so button objects must carry exactly these
		// names.
		switch(thisButton.name){
			case "Exit":
				LocationManager.Instance.StopLocationGrab = true;
				LocationManager.Instance.ClearPoints();
				PersistenceManager.Instance.PopOutOfSeeAndDo();
			break;
			
			case "ConfirmOk":
				ScaleConfirmOverlay = true;
				RemoveConfirmOverlay = true;
				RemoveOverlay();
			break;
			
			case "Back":
				LocationManager.Instance.StopLocationGrab = true;
				LocationManager.Instance.ClearPoints();
				AppStateManager.Instance.PopState();
			break;
			
			case "RSVP":
				VerifyOverlay();
			break;
			
			case "VerifyCancel":
				ScaleVerifyOverlay = true;
				RemoveVerifyOverlay = true;
				RemoveOverlay();	
			break;
			
			// The closing animation and the join start together; int.Parse throws if PartyID is
			// not numeric.
			case "VerifyOk":
				ScaleVerifyOverlay = true;
				RemoveVerifyOverlay = true;
				RemoveOverlay();	
				ProcessJoin(int.Parse(PersistenceManager.Instance.TempNote.PartyID));
			break;
		}
	}
	
	/// <summary>
	/// Runs after the RSVP response succeeds. StopAllCoroutines cancels pending work such as
	/// VerifyMantras before DelayPush is started, and that coroutine pushes MyEvents one second
	/// after the navigation reset.
	/// </summary>
	private void ConfirmOk()
	{
		PopUpManager.Instance.Success();
		LocationManager.Instance.StopLocationGrab = true;
		LocationManager.Instance.ClearPoints();
		StopAllCoroutines();
		
		if(PersistenceManager.Instance.FeatureEventSelected){
			AppStateManager.Instance.PopToRoot();
			AppStateManager.Instance.PushState(MyEvents);
		}else{
			PersistenceManager.Instance.PopToRoot();
		}
		
		StartCoroutine(DelayPush(1f));
		
		// The invitation count drops only when the join came from an invitation rather than from
		// find-an-event.
		if(!PersistenceManager.Instance.FromFindAnEvent){
			APIManager.Instance.Invitations--;
		}
	}
	
	IEnumerator DelayPush(float time)
	{
		yield return new WaitForSeconds(time);
		AppStateManager.Instance.PushState(MyEvents);
	}
	
	/* ---------------END INITIALIZATION METHODS--------------- */	
	
	/* ---------------VERIFICATION METHODS--------------- */	
	//Add Verification Overlay to the scene for prompting the user as to whether they really want what they chose to do
	private void VerifyOverlay()
	{
		// Ignored while another overlay is open or animating, so repeated RSVP presses create only
		// one overlay.
		if(OverlayReady)
		{
			Note thisParty = PersistenceManager.Instance.TempNote;
			// Stored for checkParties, which chooses the custom-mantra download path from it.
			PartyContainsCustomMantra = PersistenceManager.Instance.CheckForCustomMantra(thisParty.Agenda);
			
			ScaleVerifyOverlay = true;
			OverlayReady = false;
			thisOverlay = Instantiate(VerifyOverlayView) as GameObject;
			thisOverlay.transform.parent = gameObject.transform;
			thisOverlay.transform.localPosition = new Vector3(0f, 0f, -15f);
			// The overlay starts almost invisible and is scaled up over half a second; OnComplete
			// then leaves it open.
			thisOverlay.transform.localScale = new Vector3(.001f, .001f, .001f); 
			UtilitiesManager.Instance.ScaleTo(thisOverlay, true, .001f, 1f, this.gameObject, 0.5f);
			VerifyOverlayData thisOverlayData = thisOverlay.GetComponent<VerifyOverlayData>();
			// The DateTime constructor throws if the note's date fields are out of range.
			DateTime PartyTime = new DateTime(thisParty.Year, thisParty.Month, thisParty.Day, thisParty.Hour, thisParty.Minute, 0);
			string month = PersistenceManager.Instance.GetMonth(thisParty.Month);
			string MinWF = "00";
			if(PartyTime.Minute < 10){
				MinWF = "0" + PartyTime.Minute;
			}else{
				MinWF = PartyTime.Minute.ToString();
			}
			int hoursTwelve = PersistenceManager.Instance.ConvertHourToTwelve(thisParty.Hour);
			thisOverlayData.SessionTitle.text = "You're joining the Party \"" + thisParty.Title + "\" at " + hoursTwelve + ":" + MinWF + thisParty.TT.ToLower() + ", " + month + " " + thisParty.Day + ", " + thisParty.Year;
		}
	}
	
	//Remove Verification Overlay from the stage
	private void RemoveOverlay()
	{
		// If Cancel or Ok is pressed while the overlay is still opening, this does nothing; the
		// flags already set make the opening animation's OnComplete destroy the overlay.
		if(OverlayReady)
		{
			OverlayReady = false;
			UtilitiesManager.Instance.ScaleTo(thisOverlay, false, .001f, 1f, this.gameObject, 0.5f);
		}
	}
	
	//Method called when any event is called on the UtilitiesManager, scale to and scale from
	private void OnComplete()
	{
		// Opening sets only the Scale flag, so completion re-arms OverlayReady and keeps the
		// overlay. Closing sets both flags, so completion destroys it.
		if(ScaleVerifyOverlay){
			ScaleVerifyOverlay = false;
			if(RemoveVerifyOverlay)
			{
				RemoveVerifyOverlay = false;
				Destroy(thisOverlay);
				OverlayReady = true;
			}else{
				OverlayReady = true;
			}
		}
		
		if(ScaleConfirmOverlay)
		{
			ScaleConfirmOverlay = false;
			if(RemoveConfirmOverlay)
			{
				RemoveConfirmOverlay = false;
				Destroy(thisOverlay);
				OverlayReady = true;
			}else{
				OverlayReady = true;
			}
		}
	}
	/* ---------------END VERIFICATION METHODS--------------- */	
	
	/* ----------Party Verification methods----------- */
	public void VerifyIfPartyOverlaps(bool party, bool sortParty, bool invitationParty, GameObject target, DateTime Range_Start, DateTime Range_End, int Status, bool SkipCache)
	{
		// The range is sent in UTC, and ToString formats it with the current culture.
		DateTime StartTime = Range_Start.ToUniversalTime();
		DateTime EndTime = Range_End.ToUniversalTime();
		Debug.Log(StartTime);
		Debug.Log(EndTime);
		Dictionary<string,string> args = new Dictionary<string,string>();

		args.Add( "product", "mantra");
		args.Add( "range_start", StartTime.ToString());
		args.Add( "range_end", EndTime.ToString());
		args.Add( "status", Status.ToString());
		
		// On success, checkParties is broadcast to target and its children; DontRequireReceiver
		// avoids an error if none of them handle it.
		UserPartiesCallback callback = delegate( List<Party> parties, object tag, ExceptionWithCode error ) {			
			if ( error != null ) 
			{
				PopUpManager.Instance.CreateErrorOverlay("*Error* unable to join Party.");
				return;
			}
			
			if(target != null)
			{
				target.BroadcastMessage("checkParties",parties, SendMessageOptions.DontRequireReceiver);
			}
			
			return;
		};
		
    	adapter.userParties.Call(args, null, callback, SkipCache);
	}
	
	/// <summary>
	/// Reached only through the BroadcastMessage in VerifyIfPartyOverlaps.
	/// </summary>
	private void checkParties(List<Party> newParties)
	{
		DateTime currentPartyStartTime = new DateTime(this.currentParty.Year, this.currentParty.Month, this.currentParty.Day, this.currentParty.Hour, this.currentParty.Minute, this.currentParty.Second, 0);
		if(newParties.Count > 0){
			DateTime today = DateTime.Now;
			for(int i = 0; i<newParties.Count; i++){
				Debug.Log(newParties[i].Name);
				if(newParties[i].Id == Convert.ToInt32(currentParty.ID)){
					PopUpManager.Instance.CreateErrorOverlay("You have already joined this party.");
					return;
				}
				// The other party's Duration is divided by 60 so that it can be used as minutes
				// with AddMinutes; for example, 5400 gives 90.
				Double duration = newParties[i].Duration/60;
				Double currentPartyDuration = currentParty.Duration;
				// Only parties starting from now onward are tested for overlap.
				if(newParties[i].StartTime >= today){
					// The blocked window runs from 15 minutes before the other party's start to
					// its end. A conflict is found when this party starts inside that window, ends
					// inside it, or encloses it. For example, another party at 18:00 for 60
					// minutes blocks 17:45 to 19:00, so a 30-minute party at 17:20 ends at 17:50
					// and is rejected.
					if((currentPartyStartTime >= newParties[i].StartTime.AddMinutes(-15) && currentPartyStartTime <= newParties[i].StartTime.AddMinutes(duration)) || (currentPartyStartTime.AddMinutes(currentPartyDuration) >= newParties[i].StartTime.AddMinutes(-15) && currentPartyStartTime.AddMinutes(currentPartyDuration) <= newParties[i].StartTime.AddMinutes(duration)) || (currentPartyStartTime <= newParties[i].StartTime.AddMinutes(-15) && currentPartyStartTime.AddMinutes(currentPartyDuration) >= newParties[i].StartTime.AddMinutes(duration))){
						PopUpManager.Instance.CreateErrorOverlay("The party can not be joined. \nParty duration overlaps another party.");
						return;
					}
				}
			}
		}
		
		// Reached only when no duplicate or overlap was found.
		int partyID = Convert.ToInt32(PersistenceManager.Instance.TempNote.PartyID);
		if(!PartyContainsCustomMantra){
			if(PersistenceManager.Instance.FromFindAnEvent){
				PersistenceManager.Instance.PartyJoin(partyID, this.gameObject);
			}else{
				PopUpManager.Instance.EditStatus("Notifying Host");
				GetRsvpID(partyID);
			}
		}else{
			APIManager.Instance.GetPartyInfo(partyID, this.gameObject, "Unable to retrieve Party Info.");
		}
	}
	/* ----------end Party Verification methods----------- */
	
	/* -----------Join Process Methods---------- */
	public void ProcessJoin(int partyID)
	{
		PopUpManager.Instance.CreateStatusOverlay("Getting Party Information");
		Note currentParty = PersistenceManager.Instance.TempNote;
		// The fetch range runs from the party's hour, with minutes dropped, to the end of that
		// same day.
		DateTime today = new DateTime(currentParty.Year, currentParty.Month, currentParty.Day, currentParty.Hour, 0, 0, 0);
		DateTime endOfDay = new DateTime(currentParty.Year, currentParty.Month, currentParty.Day, 23, 59, 59, 59);
		DateTime partyTime = new DateTime(currentParty.Year, currentParty.Month, currentParty.Day, currentParty.Hour, currentParty.Minute, currentParty.Second, 0);

		// For example, a 10:00 party checked at 9:59:30 is 0.5 minutes away and is refused.
		if((partyTime - DateTime.Now).TotalMinutes < 1){
			PopUpManager.Instance.RemoveStatus();
			PopUpManager.Instance.CreateErrorOverlay("Unable to join that close to the start time.");
		}else{
			// Status 1 and SkipCache true are passed through to the userParties call.
			VerifyIfPartyOverlaps(true, false, false, this.gameObject, today, endOfDay, 1, true);
		}
	}
	
	/// <summary>
	/// Update waits until filesDownloaded equals Mantras.Count. Mantras that need no download are
	/// counted here straight away, so each started download must raise the count elsewhere for the
	/// wait to finish.
	/// </summary>
	public void PartyInfo(Party newParty)
	{
		party = newParty;
		Debug.Log(party.Agenda);
		Mantras = PersistenceManager.Instance.GetMantrasFromAgenda(party.Agenda);
		
		PersistenceManager.Instance.filesDownloaded = 0;
		DownloadingCustomMantras = true;
		TimeOutCheck = 0;
		PopUpManager.Instance.EditStatus("Downloading Party Mantras");
		for(int i=0; i<Mantras.Count; i++)
		{
			Definition thisDef = Mantras[i].GetComponent<Definition>();
			// An empty difficulty is downloaded like a custom one.
			if(thisDef.Difficulty == "Custom" || thisDef.Difficulty == string.Empty)
			{
				StartCoroutine(PersistenceManager.Instance.DownloadCustomFile(party.Agenda, thisDef.CustomURL, thisDef.ID));
			}else{
				PersistenceManager.Instance.filesDownloaded++;
			}
		}
	}
	
	IEnumerator VerifyMantras(float time)
	{
		yield return new WaitForSeconds(time);
		bool MantrasVerified = false;
		// Only mantras whose difficulty contains "Custom" are file-checked; if there are none,
		// MantrasVerified stays false and the error overlay is shown.
		for(int i=0; i<Mantras.Count; i++)
		{
			if(Mantras[i].GetComponent<Definition>().Difficulty.Contains("Custom"))
			{
				char[] delimiters = "/".ToCharArray();
				string[] tempUrl = Mantras[i].GetComponent<Definition>().CustomURL.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
				string newID = Mantras[i].GetComponent<Definition>().ID;
				// Files are expected at persistentDataPath/RecordedAudio/ followed by the ID, with
				// ".wav" added if the ID lacks it.
				if(!newID.Contains(".wav"))
				     newID = newID + ".wav";
				string fileName = Application.persistentDataPath + "/RecordedAudio/" + newID;
				
				if(!System.IO.File.Exists(fileName))
				{
					MantrasVerified = false;
					break;
				}else{
					MantrasVerified = true;
				}
			}
		}
		if(MantrasVerified)
		{
			if(PersistenceManager.Instance.FromFindAnEvent){
				PersistenceManager.Instance.PartyJoin(int.Parse(currentParty.PartyID), this.gameObject);
			}else{
				PopUpManager.Instance.EditStatus("Notifying Host");
				GetRsvpID(int.Parse(currentParty.PartyID));
			}
		}else{
			PopUpManager.Instance.CreateErrorOverlay("Party Mantras not present");
		}
	}
	
	/// <summary>
	/// Entry point for callers that already have the RSVP id; it skips the lookup in GetRsvpID.
	/// </summary>
	public void SetRSVP(int id)
	{
		RsvpID = id;
		RsvpRespond();
	}

	/// <summary>
	/// Retries the RSVP lookup for the given party.
	/// </summary>
	public void ErrorRSVP(int PartyID)
	{
		GetRsvpID(PartyID);
	}
	
	private void ErrorGettingRSVP()
	{
		PopUpManager.Instance.CreateErrorOverlay("Party Join error");
		LocationManager.Instance.StopLocationGrab = true;
		LocationManager.Instance.ClearPoints();
		if(PersistenceManager.Instance.FeatureEventSelected){
			AppStateManager.Instance.PopToRoot();
			AppStateManager.Instance.PushState(MyEvents);
		}else{
			PersistenceManager.Instance.PopToRoot();
		}
	}
	
	//<See Also: RsvpID Returns as SetRSVP(int)>
	// method takes a party_ID and pulls the rsvp_ID
	//input party_ID
    //outputs exception info if issues
    //returns rsvp_Id
    public void GetRsvpID(int partyID)
    {
        Dictionary<string,string> args = new Dictionary<string,string>();
        args.Add( "party", partyID.ToString() );
        RsvpForPartyCallback callback = delegate( int rsvpID, object tag, ExceptionWithCode error ) {			
			if ( error != null ) {
				Debug.Log(error.Code + ": " + error.Message);
				ErrorGettingRSVP();
				return;
			}
			RsvpID = rsvpID;
			RsvpRespond();
			return;
		};
		
    	adapter.rsvpForParty.Call(args, null, callback);
    }

	// method sets the user RSVP status
	//input Rsvp_ID and rsvp value
    //outputs exception info if issues
    public void RsvpRespond()
    {
        Dictionary<string,string> args = new Dictionary<string,string>();
        args.Add( "rsvp", RsvpID.ToString() );
        // A response of "1" records attendance; ManageEventState sends -1 to leave.
        args.Add( "response", "1" );
		PopUpManager.Instance.EditStatus("Confirming Attendance");
        RsvpRespondCallback callback = delegate( int rsvpID, object Tag, ExceptionWithCode error ) {
			if ( error != null ) {
				Debug.Log( error.Message );
				PopUpManager.Instance.CreateErrorOverlay("*Error* unable to join Party.");
				return;
			}
			ConfirmOk();
			return;
		};
		
    	adapter.rsvpRespond.Call(args, null, callback);
    }
	/* -----------End Join Process Methods---------- */
	
	public void Activate ()
	{
		Initialize();
	}
	
	public void Deactivate ()
	{
	}
	
	public void CompletedTransition()
	{
		if(PersistenceManager.Instance.FeatureEventSelected){
			AppStateManager.Instance.SeeAndDoBack.SetActive(true);
		}
	}
	
	public void SeeAndDoPush()
	{
	}
	
	void Update(){
		// Refreshes party locations on the EarthMap every locationTimer seconds, with the first
		// refresh on the first frame.
		if(currentParty.PartyID != null){
			if(locationCounter > 0){
				locationCounter -=1 * Time.deltaTime;
			}else
			{
				locationCounter = locationTimer;
				LocationManager.Instance.PrepareLocations(int.Parse(currentParty.PartyID), EarthMap, this.gameObject);
			}
		}
	
		if(DownloadingCustomMantras){
			if(DownloadCounter > 0){
				DownloadCounter -= 1 * Time.deltaTime;
			}else{
				DownloadCounter = DownloadTimer;
				TimeOutCheck ++;
				
				// The timeout is checked before completion, so on the fifth poll both can fire in
				// the same frame.
				if(TimeOutCheck >=5)
				{
					DownloadingCustomMantras = false;
					AppStateManager.Instance.PopState();
				}
				
				if(PersistenceManager.Instance.filesDownloaded == Mantras.Count){
					PopUpManager.Instance.EditStatus("Verifying Mantras");
					DownloadingCustomMantras = false;
					StartCoroutine(VerifyMantras(2f));
				}
			}
		}
	}
}
