using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Holds the features of the app that the account API's login data carries.
/// </summary>
public class ServerEventController : MonoBehaviour
{
	public Dictionary<string, object> Features = new Dictionary<string, object> ();

	public void applyThisFeature (JsonReader features)
	{
		if (features != null)
		{
			Features = features.Deserialize<Dictionary<string, object>> ();
		}
	}
}
