/*
 * Follows the same flow for localFileUrlFromId: reads dataUrl from the JSON reply and passes it,
 * with tag and error, to the transient callback and then to each registered one.
 */
using System.Collections.Generic;
using ExtensionMethods;
using JsonFx.Json;

public class LocalURLFromIdDescriptor : MethodDescriptor<LocalURLFromIdDescriptorCallback>
{

	public LocalURLFromIdDescriptor (MethodCall invoke) : base ("localFileUrlFromId", invoke)
	{
	}
	
	override protected void Translate (string response, object tag, object transientCallback, ExceptionWithCode error)
	{
		base.Translate (response, tag, transientCallback, error);
		// Left empty on error or when dataUrl is absent; the error object still reaches every
		// callback.
		string url = string.Empty;
		if (error == null)
		{
			Dictionary<string, object> results = JsonReader.Deserialize<Dictionary<string, object>> (response);
			if (results.ContainsKey ("dataUrl"))
			{
				url = results["dataUrl"].ToString ();
			}
		}
		if (transientCallback != null)
		{
			((LocalURLFromIdDescriptorCallback) transientCallback) (url, tag, error);
		}
		foreach (LocalURLFromIdDescriptorCallback callback in externalCallbacks)
		{
			callback (url, tag, error);
		}
	}
}
