// Stand-in for the remote message (ad) service's Unity components (not the service): a message that closes
// when its close button is tapped, and that opens its link when it is tapped. Nothing is fetched.
using UnityEngine;

public class RemoteMessagingManager : MonoBehaviour
{
	public GameObject message;

	public void closeAdTapped ()
	{
		if (message != null) message.SetActive (false);
	}
}

public class MessageResponder : MonoBehaviour
{
	public string link = string.Empty;

	public void tapped ()
	{
		Application.OpenURL (link);
	}
}
