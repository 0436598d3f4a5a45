/*
 * Sends named requests to a single JSON-over-HTTP API and hands each result to a per-method
 * descriptor for parsing. Each public property creates its descriptor on first access, stores it
 * in the methods dictionary and gives it a MethodCall delegate bound to StartCall. StartCall runs
 * the call coroutine, which adds the method name and SessionId to the arguments and answers from
 * the cache when it can. Otherwise it posts the arguments as JSON, unwraps the status and response
 * fields, caches successful responses and then invokes the descriptor's Translator. Start must run
 * before any property is read, since it creates the dictionary and the cache.
 */
using System.Collections.Generic;
using System.Collections;
using System.Text;
using ExtensionMethods;
using JsonFx.Json;
using UnityEngine;

public class ApiAdapter : MonoBehaviour
{
	/// <summary>
	/// Every method is posted to this one endpoint; the method name travels in the request body,
	/// not in the path.
	/// </summary>
	private const string ApiEndpoint = "https://api-host.example/api";

	/// <summary>
	/// Values are typed as object so one dictionary can hold every descriptor type; each property
	/// casts its own entry back.
	/// </summary>
	private Dictionary<string, object> methods;
	/// <summary>
	/// Holds raw response strings keyed by the cache code of the complete request arguments; only
	/// responses whose status was ok are stored.
	/// </summary>
	private CacheManager cache;
	
	/**
	 * Standard Unity MonoBehavior Start Method
	 */
	private void Start ()
	{
		SessionId = null;
		cache = new CacheManager ();

		// Every key is seeded with null because the getters read through the indexer, which throws
		// KeyNotFoundException for a missing key; a new descriptor property needs its key added to
		// this list.
		methods = new Dictionary<string, object> ();
		methods["partyListPublic"] = null;
		methods["partyListPublicWithProductAndDifficulty"] = null;
		methods["rsvpList"] = null;
		methods["partyInfo"] = null;
		methods["rsvpListParty"] = null;
		methods ["partyCreate"] = null;
		methods ["rsvpCreate"] = null;
		methods ["rsvpRespond"] = null;
		methods ["rsvpCount"] = null;
		methods ["userParties"] = null;
		methods ["rsvpForParty"] = null;
		methods ["userListForParty"] = null;
		methods ["userIsValid"] = null;
		methods["partyAndRSVPPublicCountWithProductAndDifficulty"] = null;
		methods ["partyJoin"] = null;
		methods ["server_time"] = null;
		methods ["rsvpArrive"] = null;
		methods ["partyLocationInfo"] = null;
		methods ["uploadData"] = null;
		methods["partyListFeatured"] = null;
		methods["fileUrlFromId"] = null;
		methods["localFileUrlFromId"] = null;
	}
	
	/// <summary>
	/// Copied into each request as session_id; Start sets it to null, so calls made before it is
	/// assigned send a null session.
	/// </summary>
	public string SessionId { get; set; }
	
	public int UserId { get; set; }
	
	public PartyListPublicDescriptor partyListPublic
	{
		get
		{
			if (methods["partyListPublic"] == null)
			{
				// Created once and then reused, so callbacks registered on the descriptor persist
				// across calls.
				methods["partyListPublic"] = new PartyListPublicDescriptor (new MethodCall (StartCall));
			}
			return (PartyListPublicDescriptor) methods["partyListPublic"];
		}
	}
	
	public PartyListPublicWithProductAndDifficultyDescriptor partyListPublicWithProductAndDifficulty
	{
		get
		{
			if (methods["partyListPublicWithProductAndDifficulty"] == null)
			{
				methods["partyListPublicWithProductAndDifficulty"] = new PartyListPublicWithProductAndDifficultyDescriptor (new MethodCall (StartCall));
			}
			return (PartyListPublicWithProductAndDifficultyDescriptor) methods["partyListPublicWithProductAndDifficulty"];
		}
	}

	public RsvpListDescriptor rsvpList
	{
		get
		{
			if (methods["rsvpList"] == null)
			{
				methods["rsvpList"] = new RsvpListDescriptor (new MethodCall (StartCall));
			}
			return (RsvpListDescriptor) methods["rsvpList"];
		}
	}
	
	public PartyInfoDescriptor partyInfo
	{
		get
		{
			if (methods["partyInfo"] == null)
			{
				methods["partyInfo"] = new PartyInfoDescriptor (new MethodCall (StartCall));
			}
			return (PartyInfoDescriptor) methods["partyInfo"];
		}
	}
	
	public RsvpListPartyDescriptor rsvpListParty
	{
		get
		{
			if (methods["rsvpListParty"] == null)
			{
				methods["rsvpListParty"] = new RsvpListPartyDescriptor (new MethodCall (StartCall));
			}
			return (RsvpListPartyDescriptor) methods["rsvpListParty"];
		}
	}
	
	public PartyCreateDescriptor partyCreate
	{
		get
		{
			if (methods["partyCreate"] == null)
			{
				methods["partyCreate"] = new PartyCreateDescriptor (new MethodCall (StartCall));
			}
			return (PartyCreateDescriptor) methods["partyCreate"];
		}
	}
	
	public RsvpCreateDescriptor rsvpCreate
	{
		get
		{
			if (methods["rsvpCreate"] == null)
			{
				methods["rsvpCreate"] = new RsvpCreateDescriptor (new MethodCall (StartCall));
			}
			return (RsvpCreateDescriptor) methods["rsvpCreate"];
		}
	}
	
	public RsvpRespondDescriptor rsvpRespond
	{
		get
		{
			if (methods["rsvpRespond"] == null)
			{
				methods["rsvpRespond"] = new RsvpRespondDescriptor (new MethodCall (StartCall));
			}
			return (RsvpRespondDescriptor) methods["rsvpRespond"];
		}
	}
	
	public RsvpCountDescriptor rsvpCount
	{
		get
		{
			if (methods != null && methods["rsvpCount"] == null)
			{
				methods["rsvpCount"] = new RsvpCountDescriptor (new MethodCall (StartCall));
			}
			return (RsvpCountDescriptor) methods["rsvpCount"];
		}
	}
	
	public UserPartiesDescriptor userParties
	{
		get
		{
			if (methods != null && methods.ContainsKey("userParties") && methods["userParties"] == null)
			{
				methods["userParties"] = new UserPartiesDescriptor (new MethodCall (StartCall));
			}
			return (UserPartiesDescriptor) methods["userParties"];
		}
	}
	
	public RsvpForPartyDescriptor rsvpForParty
	{
		get
		{
			if (methods["rsvpForParty"] == null)
			{
				methods["rsvpForParty"] = new RsvpForPartyDescriptor (new MethodCall (StartCall));
			}
			return (RsvpForPartyDescriptor) methods["rsvpForParty"];
		}
	}
	
	public UserListForPartiesDescriptor userListForParty
	{
		get
		{
			if (methods["userListForParty"] == null)
			{
				methods["userListForParty"] = new UserListForPartiesDescriptor (new MethodCall (StartCall));
			}
			return (UserListForPartiesDescriptor) methods["userListForParty"];
		}
	}

	public UserIsValidDescriptor userIsValid
	{
		get
		{
			if (methods["userIsValid"] == null)
			{
				methods["userIsValid"] = new UserIsValidDescriptor (new MethodCall (StartCall));
			}
			return (UserIsValidDescriptor) methods["userIsValid"];
		}
	}

	public PartyAndRSVPPublicCountWithProductAndDifficultyDescriptor partyAndRSVPPublicCountWithProductAndDifficulty
	{
		get
		{
			if (methods["partyAndRSVPPublicCountWithProductAndDifficulty"] == null)
			{
				methods["partyAndRSVPPublicCountWithProductAndDifficulty"] = new PartyAndRSVPPublicCountWithProductAndDifficultyDescriptor (new MethodCall (StartCall));
			}
			return (PartyAndRSVPPublicCountWithProductAndDifficultyDescriptor) methods["partyAndRSVPPublicCountWithProductAndDifficulty"];
		}
	}
	
	public LocalURLFromIdDescriptor localFileUrlFromId
	{
		get
		{
			if (methods["localFileUrlFromId"] == null)
			{
				methods["localFileUrlFromId"] = new LocalURLFromIdDescriptor (new MethodCall (StartCall));
			}
			return (LocalURLFromIdDescriptor) methods["localFileUrlFromId"];
		}
	}
	
	public FileURLFromIdDescriptor fileUrlFromId
	{
		get
		{
			if (methods["fileUrlFromId"] == null)
			{
				methods["fileUrlFromId"] = new FileURLFromIdDescriptor (new MethodCall (StartCall));
			}
			return (FileURLFromIdDescriptor) methods["fileUrlFromId"];
		}
	}
	
	public PartyJoinDescriptor partyJoin
	{
		get
		{
			if (methods["partyJoin"] == null)
			{
				methods["partyJoin"] = new PartyJoinDescriptor (new MethodCall (StartCall));
			}
			return (PartyJoinDescriptor) methods["partyJoin"];
		}
	}
	
	public ServerTimeDescriptor serverTime
	{
		get
		{
			// The key is server_time, not the property name; it must match the key seeded in
			// Start.
			if (methods["server_time"] == null)
			{
				methods["server_time"] = new ServerTimeDescriptor (new MethodCall (StartCall));
			}
			return (ServerTimeDescriptor) methods["server_time"];
		}
	}
	
	public RSVPArriveDescriptor rsvpArrive 
	{
		get
		{
			if (methods["rsvpArrive"] == null)
			{
				methods["rsvpArrive"] = new RSVPArriveDescriptor (new MethodCall (StartCall));
			}
			return (RSVPArriveDescriptor) methods["rsvpArrive"];
		}
	}

	public PartyLocationInfoDescriptor partyLocationInfo 
	{
		get
		{
			if (methods["partyLocationInfo"] == null)
			{
				methods["partyLocationInfo"] = new PartyLocationInfoDescriptor (new MethodCall (StartCall));
			}
			return (PartyLocationInfoDescriptor) methods["partyLocationInfo"];
		}
	}

	public UploadDataDescriptor uploadData 
	{
		get
		{
			if (methods["uploadData"] == null)
			{
				methods["uploadData"] = new UploadDataDescriptor (new MethodCall (StartCall));
			}
			return (UploadDataDescriptor) methods["uploadData"];
		}
	}
	
	public PartyListFeaturedDescriptor partyListFeatured
	{
		get
		{
			if (methods["partyListFeatured"] == null)
			{
				methods["partyListFeatured"] = new PartyListFeaturedDescriptor (new MethodCall (StartCall));
			}
			return (PartyListFeaturedDescriptor) methods["partyListFeatured"];
		}
	}

	/// <summary>
	/// Connects the descriptors' MethodCall delegate to Unity's coroutine runner; call yields on a
	/// WWW request, so it has to be driven by StartCoroutine on this MonoBehaviour.
	/// </summary>
	private void StartCall (string method, Dictionary<string, string> args, object tag, Translator translate, object transientCallback, bool skipCache)
	{
		StartCoroutine (this.call (method, args, tag, translate, transientCallback, skipCache));
	}
	
	/**
	 * Perform HTTP call to the API
	 * This method is meant to be called internally by the method descriptors
	 * 
	 * method: name of the method to call
	 * args: array of key value pairs that map to arguments the method expects
	 *  To add an argument that has no value (e.g. a flag) just hand an empty string as the value.
	 * translate: delegate method to call when the returned data is ready to be parsed.
	 *  Signature: public delegate void Translator(string response, object tag, object transientCallback, ExceptionWithCode error);
	 * tag: this is useful for things that have pre-set delegates for their calls
	 */
	private IEnumerator call (string method, Dictionary<string, string> args, object tag, Translator translate, object transientCallback, bool skipCache)
	{
		// The caller's dictionary is changed in place: method and session_id overwrite any entries
		// of the same name and become part of the posted body.
		args["method"] = method;
		args["session_id"] = SessionId;
		// Computed only after both keys are written, so the code is taken from the request exactly
		// as it will be posted.
		int cacheCode = args.GetCacheCode ();
		if (skipCache)
		{
			// Forcing a refresh drops the old entry; a successful new response is stored again
			// further down.
			cache.Remove (cacheCode);
		}
		else
		{
			string cached = cache[cacheCode];
			if (cached != null)
			{
				// A hit calls the translator at once with no error and ends the coroutine without
				// any network request.
				translate (cached, tag, transientCallback, null);
				yield break;
			}
		}
	
		// The whole argument dictionary becomes one JSON object, encoded as UTF-8 bytes.
		var data = new System.Text.UTF8Encoding ().GetBytes (JsonWriter.Serialize(args));

		WWW request = new WWW(ApiEndpoint, data);

		yield return request;
		
		ApiResponse response = null;
		ExceptionWithCode error = null;
		if (request.error != null)
		{
			// Transport failures use code 0 and leave response null, so the translator receives a
			// null string.
			error = new ExceptionWithCode (0, request.error);
		}
		else
		{
			var reader = new JsonReader (request.text);
			Dictionary<string, object> dict;				
			try
			{
				// The body is parsed twice: once loosely for the status and the raw response
				// value, and once into ApiResponse for Code and Message; a missing status key
				// throws into the catch.
				dict = reader.Deserialize<Dictionary<string, object>> ();
				response = JsonReader.Deserialize<ApiResponse>(request.text);
				response.Status = dict["status"].ToString();
			}
			catch (System.Exception e)
			{
				// Any parse failure yields an ApiResponse whose Status stays null and Code stays
				// 0. The check below then turns it into an error carrying the exception message;
				// for example, a non-JSON body gives code 0 with the parser's message.
				dict = new Dictionary<string, object> ();
				response = new ApiResponse ();
				response.Message = e.Message;
			}

			object responseValue;
            if (dict.TryGetValue("response", out responseValue))
			{
				// The response value is serialized again so the translator gets just that subtree
				// as a JSON string, whatever its shape; without the key, Response keeps what
				// deserialization set.
				response.Response = JsonWriter.Serialize(responseValue);
			}

			// Anything other than the exact string ok becomes an error built from the server's
			// code and message.
			if (response.Status != "ok")
			{
				error = new ExceptionWithCode (response.Code, response.Message);
			}
			else
			{
				// Only successful responses are cached, so a failed call goes back to the network
				// next time.
				cache[cacheCode] = response.Response;
			}
		}
		
		// Each request path ends in one translator call: either the cache hit above or this one,
		// with the payload (possibly null) and any error.
		translate (response == null ? null : response.Response, tag, transientCallback, error);	
		yield return 0;
	}
}
