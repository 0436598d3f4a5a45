/*
 * Passes the raw partyAndRSVPPublicCountWithProductAndDifficulty reply, deserialized into a
 * string-keyed dictionary, to the transient callback and then to each registered callback, without
 * picking out any fields.
 */
using System.Collections.Generic;
using ExtensionMethods;
using JsonFx.Json;

public class PartyAndRSVPPublicCountWithProductAndDifficultyDescriptor : MethodDescriptor<PartyAndRSVPPublicCountWithProductAndDifficultyCallback>
{

	public PartyAndRSVPPublicCountWithProductAndDifficultyDescriptor (MethodCall invoke) : base ("partyAndRSVPPublicCountWithProductAndDifficulty", invoke)
	{
	}
	
	override protected void Translate (string response, object tag, object transientCallback, ExceptionWithCode error)
	{
		base.Translate (response, tag, transientCallback, error);
		// Stays null when an error is reported, so callbacks have to check error before reading
		// results.
		Dictionary<string, object> results = null;
		if (error == null)
		{
			var reader = new JsonReader (response);
			results = reader.Deserialize <Dictionary<string, object>>();
		}
		if (transientCallback != null)
		{
			((PartyAndRSVPPublicCountWithProductAndDifficultyCallback) transientCallback) (results, tag, error);
		}
		// External callbacks run in registration order, after the transient one.
		foreach (PartyAndRSVPPublicCountWithProductAndDifficultyCallback callback in externalCallbacks)
		{
			callback (results, tag, error);
		}
	}
}
