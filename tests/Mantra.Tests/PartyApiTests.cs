/*
 * Runs ApiAdapter's descriptor calls against the server replacement, with real sessions. The
 * constructor builds a scene holding a logged-in PersistenceManager and the adapter, and steps the
 * engine once. As logs a user in and puts the session on the one shared adapter, so every call
 * after it runs as that user until the next As.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The party API client (ApiAdapter and its descriptors) against the server replacement.
public class PartyApiTests
{
	readonly ApiAdapter adapter;

	public PartyApiTests ()
	{
		string server = TestServer.Address;
		Engine.Reset ();
		var scene = new GameObject ("Scene");
		scene.AddComponent<PersistenceManager> ().LoggedIn = true;
		adapter = scene.AddComponent<ApiAdapter> ();
		Engine.Step (0f);
	}

	ApiAdapter As (string email, string password)
	{
		// The session id comes from the login response's session_id property.
		adapter.SessionId = TestServer.Login (email, password).GetProperty ("session_id").GetString ();
		return adapter;
	}

	[Fact]
	public void CreateFindInviteAcceptAndCount ()
	{
		// The party starts two days from now at 9:00 local time and is sent in UTC as "yyyy-MM-dd
		// HH:mm:ss".
		DateTime start = DateTime.Now.Date.AddDays (2).AddHours (9);
		int partyId = 0;
		As ("alice@example.com", "alice123").partyCreate.Call (new Dictionary<string, string> {
			{ "name", "Morning calm" }, { "description", "Breathe" }, { "start_time", start.ToUniversalTime ().ToString ("yyyy-MM-dd HH:mm:ss") },
			{ "duration", "600" }, { "public", "true" }, { "agenda", "{}" }, { "product", "mantra" }, { "difficulty", "2" } }, null,
			(id, tag, error) => partyId = id);
		TestServer.Run (() => partyId != 0);

		List<Party> found = null;
		// The search range covers the whole local day of the start, converted to UTC.
		adapter.partyListPublicWithProductAndDifficulty.Call (new Dictionary<string, string> {
			{ "range_start", start.Date.ToUniversalTime ().ToString () }, { "range_end", start.Date.AddDays (1).ToUniversalTime ().ToString () },
			{ "product", "mantra" }, { "difficulty", "2" } }, null, (parties, tag, error) => found = parties);
		TestServer.Run (() => found != null);
		Party party = Assert.Single (found, p => p.Id == partyId);
		// The start time comes back converted to local time and equals the time sent.
		Assert.Equal (start, party.StartTime);
		// A new party counts one participant.
		Assert.Equal (1, party.NumberParticipants);

		int invitation = 0;
		// The invitation is created with alice's session, since As was last called for her.
		adapter.rsvpCreate.Call (new Dictionary<string, string> { { "party", partyId.ToString () }, { "email", "bob@example.com" } }, null,
			(id, tag, error) => invitation = id);
		TestServer.Run (() => invitation != 0);

		int accepted = 0;
		// bob's session accepts, and the callback returns the id of the rsvp it answered.
		As ("bob@example.com", "bob123").rsvpRespond.Call (new Dictionary<string, string> { { "rsvp", invitation.ToString () }, { "response", "1" } }, null,
			(id, tag, error) => accepted = id);
		TestServer.Run (() => accepted != 0);
		Assert.Equal (invitation, accepted);

		Dictionary<string, object> counts = null;
		// The range ends one second before the next local midnight, so only the start's day is
		// counted.
		adapter.partyAndRSVPPublicCountWithProductAndDifficulty.Call (new Dictionary<string, string> {
			{ "range_start", start.Date.ToUniversalTime ().ToString () }, { "range_end", start.Date.AddDays (1).AddSeconds (-1).ToUniversalTime ().ToString () },
			{ "product", "mantra" }, { "difficulty", "2" } }, null, (count, tag, error) => counts = count);
		TestServer.Run (() => counts != null);
		// The counts are keyed by local date.
		var day = (Dictionary<string, object>) counts[start.ToString ("yyyy-MM-dd")];
		// At least one party, and two rsvps counting bob's, are required, because the day may hold
		// other data too.
		Assert.True ((int) day["parties"] >= 1);
		Assert.True ((int) day["rsvps"] >= 2);
	}

	[Fact]
	public void ABadSessionReachesTheCallbackAsAnError ()
	{
		// With a session the server doesn't know, the call must fail with a non-zero code and a
		// message.
		adapter.SessionId = "no such session";
		ExceptionWithCode failure = null;
		List<Party> parties = null;
		adapter.userParties.Call (new Dictionary<string, string> { { "range_start", "2026-01-01 00:00:00" }, { "range_end", "2026-01-02 00:00:00" }, { "status", "1" } },
			null, (list, tag, error) => { parties = list; failure = error; });
		TestServer.Run (() => failure != null);
		// Even on failure, the callback gets an empty list, not null.
		Assert.Empty (parties);
		Assert.NotEqual (0, failure.Code);
		Assert.False (string.IsNullOrEmpty (failure.Message));
	}
}
