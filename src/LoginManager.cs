using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Logs in through the account API with the stored e-mail and password, or with what is typed into the login form
/// (the Data component: its inputs and OK button report here), and hands the session on to the party API.
/// </summary>
public class LoginManager : MonoBehaviour
{
	public static LoginManager Instance;

	public ClientServerAPI clientServerAPI;
	public GameObject LoginForm;

	private void Awake ()
	{
		Instance = this;
	}

	public void CheckForLogin ()
	{
		if (ClientServerAPI.getUsername () != string.Empty && ClientServerAPI.getPassword () != string.Empty)
		{
			Login (ClientServerAPI.getUsername (), ClientServerAPI.getPassword (), LoggedIn, FailedToLogIn);
		}
		else
		{
			LoginForm.SetActive (true);
		}
	}

	public void Login (string email, string password, ClientServerAPI.finishedRequest success, ClientServerAPI.attemptReturnedError error)
	{
		PopUpManager.Instance.failedToLogin = false;
		APIManager.Instance.PartyWaiting = true;
		clientServerAPI.login (email, password, success, error);
	}

	public void loginFinished ()
	{
		Dictionary<string, object> login = JsonReader.Deserialize<Dictionary<string, object>> (PlayerPrefs.GetString ("login_info"));
		PersistenceManager.Instance.adapter.SessionId = login["session_id"].ToString ();
		PersistenceManager.Instance.adapter.UserId = int.Parse (login["user_id"].ToString ());
		PersistenceManager.Instance.LoggedIn = true;
		APIManager.Instance.PartyWaiting = false;
		APIManager.Instance.GetServerTime ();
		PopUpManager.Instance.RemoveStatus ();
	}

	//The login form's OK button
	private void OnButtonPressed (GameObject button)
	{
		Data form = LoginForm.GetComponent<Data> ();
		Login (form.Username.text, form.Password.text, LoggedIn, FailedToLogIn);
	}

	private void LoggedIn ()
	{
		LoginForm.SetActive (false);
		loginFinished ();
	}

	private void FailedToLogIn ()
	{
		PopUpManager.Instance.failedToLogin = true;
		PopUpManager.Instance.RemoveStatus ();
		PopUpManager.Instance.CreateErrorOverlay (clientServerAPI.error);
		LoginForm.SetActive (true);
	}
}
