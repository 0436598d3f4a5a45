/*
 * Declares how an implementer is told that a list of parties is ready, or that retrieving it
 * failed.
 */
using System.Collections.Generic;

interface IPartyControl
{
	void PartyReady (List<Party> newParties);

	void ErrorRetrievingParty ();
}
