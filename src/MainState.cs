/*
 * Drives the main menu screen. Button presses are matched by GameObject name and either open a web
 * page or push another screen onto AppStateManager, but only while no party is waiting; otherwise
 * an error overlay is shown. Activate and Deactivate show or hide the buttons and clear or set
 * SuspendState. While SuspendState is clear, Update polls for invitations every ten seconds once
 * the server time offset is known. SetStateVaribles shows the badge and count when invitations
 * exist.
 */
using UnityEngine;

public class MainState : MonoBehaviour, IStateControl {
	#region INSPECTOR MEMBER VARIABLES
	public GameObject MantraSelect;
	public GameObject GuidedMeditation;
	public GameObject Log;
	public GameObject Settings;
	public GameObject Info;
	public GameObject Buttons;
	#endregion
	#region PRIVATE MEMBER VARIABLES
	//=====================
    private float InviteCounter = 10.0f;
    /// <summary>
    /// Starts at zero, so the first eligible Update frame polls at once and then resets the
    /// countdown to InviteCounter.
    /// </summary>
    private float InviteTimer;
	//=====================
	public GameObject Badge;
	public UILabel Invitations;
	//=====================
	private bool SuspendState;
	#endregion
	#region EVENT MANAGEMENT
	//=====================
	private void OnButtonPressed (GameObject thisButton) {
        
		// While a party is waiting, the error text tells the user whether login failed or is still
		// running.
		if (!APIManager.Instance.PartyWaiting) {
			// A button name that matches no case does nothing.
			switch (thisButton.name) {
			case "Register":
				Application.OpenURL("http://www.meditation-tools.example/meditation/signup");
				break;
			case "ForgotPassword":
				Application.OpenURL("http://www.meditation-tools.example/login_help/meditation_app");
				break;
			case "Guided":
				AppStateManager.Instance.PushState(GuidedMeditation);
				break;
			case "Info":
				AppStateManager.Instance.PushState(Info);
				break;
			case "Mantra":
				PopUpManager.Instance.CreateStatusOverlay(string.Empty);
				AppStateManager.Instance.PushState(MantraSelect);
				break;
			case "Log":
				AppStateManager.Instance.PushState(Log);
				break;
			case "Settings":
				AppStateManager.Instance.PushState(Settings);
				break;
			case "SeeAndDo":
				CheckSeeAndDo();
				break;
			}
		}
			
		else if (PopUpManager.Instance.failedToLogin) {
			PopUpManager.Instance.CreateErrorOverlay ("Unable to connect to the server.");
		}
		
		else {
			PopUpManager.Instance.CreateErrorOverlay ("Still attempting to log in.");
		}
    }
	
	public void closeAdTapped () {
		GameObject.Find("RemoteMessaging").GetComponent<RemoteMessagingManager>().closeAdTapped();
	}
	
	public void adTapped () {
		GameObject.Find("Message").GetComponent<MessageResponder>().tapped();
	}
	
	/// <summary>
	/// When logged out, shows a reconnect overlay and retries login with the stored username and
	/// password; the result continues in reconnected or failedToReconnect.
	/// </summary>
	private void CheckSeeAndDo () {
		if (PersistenceManager.Instance.LoggedIn) {
            AppStateManager.Instance.InitializeSeeAndDo();
        }
		else {
			PopUpManager.Instance.CreateReconnectOverlay("Attempting to reconnect...");
			LoginManager.Instance.Login(ClientServerAPI.getUsername(), ClientServerAPI.getPassword(), new ClientServerAPI.finishedRequest(reconnected), new ClientServerAPI.attemptReturnedError(failedToReconnect));
		}
	}
	
	/// <summary>
	/// Sets LoggedIn before opening See &amp; Do, so later presses take the direct path in
	/// CheckSeeAndDo.
	/// </summary>
	private void reconnected () {
		LoginManager.Instance.loginFinished();
		PersistenceManager.Instance.LoggedIn = true;
		AppStateManager.Instance.InitializeSeeAndDo();
	}
	
	private void failedToReconnect () {
		// Clears the status overlay first, so the error overlay is shown without it.
		PopUpManager.Instance.RemoveStatus();
		PopUpManager.Instance.CreateErrorOverlay ("An internet connection is required to access the See & Do feature.");
	}
	#endregion
	#region IOMANAGER INTERFACE
	//=====================
	//=====================
	public void Activate () {
		Initialize ();
		Buttons.SetActive(true);
	}
	
	public void SeeAndDoPush () {
	}
	
	public void CompletedTransition () {
	}
	#endregion
	#region INITIALIZATION
	private void Initialize () {
		SuspendState = false;
		
		// The badge stays hidden until SetStateVaribles sees a count above zero.
		if (APIManager.Instance.Invitations < 1) {
			Badge.SetActive (false);
		}
	}
	
	private void Login () {
		if ( string.IsNullOrEmpty(PersistenceManager.Instance.adapter.SessionId) ) {
			LoginManager.Instance.CheckForLogin();
		}
	}
	#endregion
	
	public void Deactivate () {
		// Stops the invitation countdown in Update while this screen is inactive.
		SuspendState = true;
		Buttons.SetActive (false);
	}
	void Update () {
		if (!SuspendState && APIManager.Instance.ServerTimeOffsetReceived) {
			if (InviteTimer > 0.0f) {
				// Counts down by elapsed seconds; at 60 frames per second each frame takes about
				// 0.0167, so ten seconds take about 600 frames.
				InviteTimer -= (1.0f * Time.deltaTime);
			}
			else {
				// The timer resets even when logged out, so a logged-out user is rechecked only
				// every ten seconds.
				InviteTimer = InviteCounter;
				//Log to server and get invitations.
				if (PersistenceManager.Instance.LoggedIn) {
					GetInvitations (); 
				}
				else {
					
				}
				
			}
		}
	}
	
	void GetInvitations () {
		APIManager.Instance.GetInvitations (base.gameObject);
	}
	
	void SetStateVaribles () {
		string invite = APIManager.Instance.Invitations.ToString ();
		// A count of zero or less leaves the badge and label as they were.
		if (APIManager.Instance.Invitations > 0) {
			Badge.SetActive (true);
			Invitations.text = invite;
		}
	}
}
