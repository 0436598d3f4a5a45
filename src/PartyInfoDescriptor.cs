/*
 * Converts a partyInfo reply into a Party through PersistenceManager and delivers it, with tag and
 * error, first to the transient callback and then to each registered one.
 */
using ExtensionMethods;
using JsonFx.Json;

public class PartyInfoDescriptor : MethodDescriptor<PartyInfoCallback>
{
	public PartyInfoDescriptor (MethodCall invoke) : base ("partyInfo", invoke)
	{
	}
	
	override protected void Translate (string response, object tag, object transientCallback, ExceptionWithCode error)
	{
		base.Translate (response, tag, transientCallback, error);
		// Null is delivered when an error is reported.
		Party party = null;
		if (error == null)
		{
            party = PersistenceManager.Instance.GetPartyFromResponse(response);
		}
		if (transientCallback != null)
		{
			((PartyInfoCallback) transientCallback) (party, tag, error);
		}
		foreach (PartyInfoCallback callback in externalCallbacks)
		{
			callback (party, tag, error);
		}
	}
}
