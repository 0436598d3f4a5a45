/*
 * Reads the new party's id from a partyCreate reply through PersistenceManager and passes it, with
 * tag and error, to the transient callback and then to each registered callback.
 */
using ExtensionMethods;
using JsonFx.Json;

public class PartyCreateDescriptor : MethodDescriptor<PartyCreateCallback>
{

	public PartyCreateDescriptor (MethodCall invoke) : base ("partyCreate", invoke)
	{
	}

	override protected void Translate (string response, object tag, object transientCallback, ExceptionWithCode error)
	{
		base.Translate (response, tag, transientCallback, error);
		// Callbacks receive 0 when an error is reported.
		int partyId = 0;
		if (error == null)
		{
            partyId = PersistenceManager.Instance.GetIntFromResponse(response, "party");
		}
		if (transientCallback != null)
		{
			((PartyCreateCallback) transientCallback) (partyId, tag, error);
		}
		foreach (PartyCreateCallback callback in externalCallbacks)
		{
			callback (partyId, tag, error);
		}
	}
}
