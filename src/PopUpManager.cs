using System.Collections;
using UnityEngine;

/// <summary>
/// The overlays: a status line (also the reconnect notice), an error with OK, and a question with Yes and No.
/// The overlays' buttons send OnButtonPressed here.
/// </summary>
public class PopUpManager : MonoBehaviour
{
	public static PopUpManager Instance;

	public GameObject StatusOverlay;
	public UILabel StatusLabel;
	public GameObject ErrorOverlay;
	public UILabel ErrorLabel;
	public GameObject ConfirmOverlay;
	public UILabel ConfirmLabel;

	public bool failedToLogin;
	public bool ErrorOverlayReady = true;		//False while errors must not interrupt (a party session)

	private GameObject ConfirmTarget;

	private void Awake ()
	{
		Instance = this;
	}

	public void CreateStatusOverlay (string text)
	{
		StopCoroutine ("DelayRemoveStatus");
		StatusLabel.text = text;
		StatusOverlay.SetActive (true);
	}

	public void CreateReconnectOverlay (string text)
	{
		CreateStatusOverlay (text);
	}

	public void EditStatus (string text)
	{
		StatusLabel.text = text;
	}

	public void RemoveStatus ()
	{
		StatusOverlay.SetActive (false);
	}

	public void Success ()
	{
		CreateStatusOverlay ("Success");
		StartCoroutine ("DelayRemoveStatus", 1f);
	}

	private IEnumerator DelayRemoveStatus (float time)
	{
		yield return new WaitForSeconds (time);
		RemoveStatus ();
	}

	public void CreateErrorOverlay (string text)
	{
		if (ErrorOverlayReady)
		{
			RemoveStatus ();
			ErrorLabel.text = text;
			ErrorOverlay.SetActive (true);
		}
	}

	public void CreateConfirmOverlay (GameObject target, string text)
	{
		ConfirmTarget = target;
		ConfirmLabel.text = text;
		ConfirmOverlay.SetActive (true);
	}

	private void OnButtonPressed (GameObject button)
	{
		switch (button.name)
		{
		case "OK":
			ErrorOverlay.SetActive (false);
			break;
		case "Yes":
			ConfirmOverlay.SetActive (false);
			ConfirmTarget.SendMessage ("Confirmed");
			break;
		case "No":
			ConfirmOverlay.SetActive (false);
			break;
		}
	}
}
