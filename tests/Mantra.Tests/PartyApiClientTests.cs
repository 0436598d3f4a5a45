/*
 * Unit-tests the party API client's pieces without a network. These are CacheManager's lifetime
 * and capacity, the GetCacheCode extension, and the descriptors that turn responses into Party,
 * Rsvp and id results. Answer builds a MethodCall that hands a fixed response straight to a
 * descriptor's translator. The last test instead runs a real adapter call against a wrong
 * endpoint. Parallel runs are turned off for the whole assembly, because the tests share the
 * engine, its singletons and environment variables.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ExtensionMethods;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class PartyApiClientTests
{
	/// <summary>
	/// xUnit creates a new instance for each test, so every test starts from a reset engine with a
	/// fresh PersistenceManager.
	/// </summary>
	public PartyApiClientTests ()
	{
		Engine.Reset ();
		new GameObject ("Persistence").AddComponent<PersistenceManager> ();
	}

	[Fact]
	public void CacheEntryExpiresAfterItsLifetime ()
	{
		var cache = new CacheManager ();
		// The private lifetime is cut to 50 ms, so an 80 ms sleep is enough to expire the entry.
		typeof (CacheManager).GetField ("lifetime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue (cache, TimeSpan.FromMilliseconds (50));
		cache[1] = "one";
		Assert.Equal ("one", cache[1]);
		System.Threading.Thread.Sleep (80);
		Assert.Null (cache[1]);
		Assert.False (cache.Contains (1));
	}

	[Fact]
	public void CacheDropsTheOldestPastCapacity ()
	{
		var cache = new CacheManager ();
		// Eleven entries, each stored 2 ms apart, so that their ages differ. The oldest, entry 0,
		// is dropped, while entries 1 and 10 remain.
		for (int i = 0; i < 11; i++)
		{
			cache[i] = "entry " + i;
			System.Threading.Thread.Sleep (2);
		}
		Assert.Null (cache[0]);
		Assert.Equal ("entry 1", cache[1]);
		Assert.Equal ("entry 10", cache[10]);
	}

	[Fact]
	public void CacheCodeFollowsTheArguments ()
	{
		var a = new Dictionary<string, string> { { "method", "partyInfo" }, { "party", "4" } };
		var b = new Dictionary<string, string> { { "method", "partyInfo" }, { "party", "4" } };
		var c = new Dictionary<string, string> { { "method", "partyInfo" }, { "party", "5" } };
		// Two dictionaries with equal contents get the same code, and a different party id gives a
		// different one.
		Assert.Equal (a.GetCacheCode (), b.GetCacheCode ());
		Assert.NotEqual (a.GetCacheCode (), c.GetCacheCode ());
	}

	// A MethodCall that answers at once with the given response, as ApiAdapter.call hands it to the translator.
	static MethodCall Answer (string response, ExceptionWithCode error)
	{
		// The method name and arguments are ignored, and the translator runs at once with the
		// fixed response and error.
		return (method, args, tag, translate, transient, skipCache) => translate (response, tag, transient, error);
	}

	/// <summary>
	/// The start time is read as UTC and converted to local time, and the string "true" is read as
	/// a true Public value.
	/// </summary>
	const string PartyJson = "{\"id\":7,\"name\":\"Evening\",\"description\":\"Calm\",\"difficulty\":2,\"duration\":20,"
		+ "\"start_time\":\"2026-12-11 18:00:00\",\"capacity\":50,\"public\":\"true\",\"agenda\":\"{}\",\"product\":\"mantra\","
		+ "\"created_by_user_id\":3,\"number_participants\":4}";

	[Fact]
	public void DescriptorsTurnResponsesIntoPartiesRsvpsAndIdsForBothCallbacks ()
	{
		var parties = new PartyListPublicDescriptor (Answer ("[" + PartyJson + "]", null));
		List<Party> registered = null, transient = null;
		parties.RegisterCallback ((list, tag, error) => registered = list);
		parties.Call (new Dictionary<string, string> (), "tag", (list, tag, error) => transient = list);
		// The registered callback and the per-call callback both receive the very same list.
		Assert.Same (registered, transient);
		Party party = Assert.Single (registered);
		Assert.Equal (7, party.Id);
		Assert.Equal ("Evening", party.Name);
		Assert.True (party.Public);
		Assert.Equal ("mantra", party.Product.name);
		Assert.Equal (new DateTime (2026, 12, 11, 18, 0, 0, DateTimeKind.Utc).ToLocalTime (), party.StartTime);

		// The flags arrive in mixed forms: accepted as the number 1, arrived as "0" (false) and
		// host as "1" (true).
		var rsvps = new RsvpListPartyDescriptor (Answer ("[{\"id\":9,\"user_id\":2,\"party_id\":7,\"session_server\":\"\",\"accepted\":1,"
			+ "\"arrived\":\"0\",\"host\":\"1\",\"first_name\":\"Ann\",\"last_name\":\"Lee\",\"email\":\"ann@example.com\"}]", null));
		List<Rsvp> rsvpList = null;
		rsvps.Call (new Dictionary<string, string> (), null, (list, tag, error) => rsvpList = list);
		Rsvp rsvp = Assert.Single (rsvpList);
		Assert.True (rsvp.host);
		Assert.False (rsvp.arrived);
		Assert.Equal ("ann@example.com", rsvp.email);

		var create = new PartyCreateDescriptor (Answer ("{\"party\":12}", null));
		int created = 0;
		object seenTag = null;
		// The id is read from the "party" key (12), and the tag passes through unchanged.
		create.Call (new Dictionary<string, string> (), "mine", (id, tag, error) => { created = id; seenTag = tag; });
		Assert.Equal (12, created);
		Assert.Equal ("mine", seenTag);
	}

	[Fact]
	public void AnErrorPassesThroughWithoutParsing ()
	{
		var info = new PartyInfoDescriptor (Answer ("not json", new ExceptionWithCode (401, "Invalid session")));
		ExceptionWithCode received = null;
		Party party = new Party ();
		// The party starts non-null, so the null check below shows that the callback really set
		// it.
		info.Call (new Dictionary<string, string> (), null, (p, tag, error) => { party = p; received = error; });
		Assert.Null (party);
		Assert.Equal (401, received.Code);
		Assert.Equal ("Invalid session", received.Message);
	}

	[Fact]
	public void AnAnswerWithoutAStatusComesBackAsAnError ()
	{
		TestServer.StartApp ();
		string server = Environment.GetEnvironmentVariable ("MANTRA_SERVER");
		ExceptionWithCode received = null;
		try
		{
			// This endpoint answers with an error object and no status, so the callback must get
			// an error with code 0. The finally block restores the address.
			Environment.SetEnvironmentVariable ("MANTRA_SERVER", server + "/api");		//the account API answers: {"error": ...}
			PersistenceManager.Instance.adapter.partyInfo.Call (new Dictionary<string, string> { { "party", "1" } }, null, (p, tag, error) => received = error);
			TestServer.Run (() => received != null);
		}
		finally
		{
			Environment.SetEnvironmentVariable ("MANTRA_SERVER", server);
		}
		Assert.Equal (0, received.Code);
	}
}
