/*
 * Turns a fileUrlFromId reply into a URL string and hands it, with tag and error, to the call's
 * transient callback first and then to each registered callback in order.
 */
using System.Collections.Generic;
using ExtensionMethods;
using JsonFx.Json;

public class FileURLFromIdDescriptor : MethodDescriptor<FileURLFromIdDescriptorCallback>
{

	public FileURLFromIdDescriptor (MethodCall invoke) : base ("fileUrlFromId", invoke)
	{
	}
	
	override protected void Translate (string response, object tag, object transientCallback, ExceptionWithCode error)
	{
		base.Translate (response, tag, transientCallback, error);
		// Stays empty when an error is reported or the reply lacks dataUrl, so callbacks get an
		// empty string rather than null in those cases.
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
			((FileURLFromIdDescriptorCallback) transientCallback) (url, tag, error);
		}
		foreach (FileURLFromIdDescriptorCallback callback in externalCallbacks)
		{
			callback (url, tag, error);
		}
	}
}
