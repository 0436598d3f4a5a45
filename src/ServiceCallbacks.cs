/*
 * Declares delegate types for service calls and their results. Every delegate except MethodCall
 * ends with an ExceptionWithCode error parameter, and each result delegate also carries an object
 * tag before it. MethodCall takes a Translator along with a tag and a transientCallback, and
 * Translator's signature takes a string response with that same tag and transientCallback.
 */
using System;
using System.Collections.Generic;

public delegate void FileURLFromIdDescriptorCallback (string url, object tag, ExceptionWithCode error);

public delegate void LocalURLFromIdDescriptorCallback (string url, object tag, ExceptionWithCode error);

/// <summary>
/// The argument dictionary maps string keys to string values. transientCallback is typed as object,
/// so its concrete delegate type is not enforced here.
/// </summary>
public delegate void MethodCall (string method, Dictionary<string, string> args, object tag, Translator translate, object transientCallback, bool skipCache);

/// <summary>
/// Counts arrive as a string-keyed dictionary of untyped objects, so a receiver must cast each
/// value.
/// </summary>
public delegate void PartyAndRSVPPublicCountWithProductAndDifficultyCallback (Dictionary<string, object> Count, object tag, ExceptionWithCode error);

public delegate void PartyCreateCallback (int id, object tag, ExceptionWithCode error);

public delegate void PartyInfoCallback (Party party, object tag, ExceptionWithCode error);

public delegate void PartyJoinCallback (int rsvpID, object tag, ExceptionWithCode error);

/// <summary>
/// These three party-list delegates have identical signatures, but C# still treats them as distinct
/// types that cannot be assigned to one another.
/// </summary>
public delegate void PartyListFeaturedCallback (List<Party> parties, object tag, ExceptionWithCode error);

public delegate void PartyListPublicCallback (List<Party> parties, object tag, ExceptionWithCode error);

public delegate void PartyListPublicWithProductAndDifficultyCallback (List<Party> parties, object tag, ExceptionWithCode error);

/// <summary>
/// Locations arrive as an untyped System.Array, not as a typed List.
/// </summary>
public delegate void PartyLocationInfoCallback (Array newLocations, object tag, ExceptionWithCode error);

public delegate void RSVPArriveCallback (int count, object tag, ExceptionWithCode error);

public delegate void RsvpCountCallback (int count, object tag, ExceptionWithCode error);

public delegate void RsvpCreateCallback (int id, object tag, ExceptionWithCode error);

public delegate void RsvpForPartyCallback (int id, object tag, ExceptionWithCode error);

public delegate void RsvpListCallback (List<Rsvp> rsvps, object tag, ExceptionWithCode error);

public delegate void RsvpListPartyCallback (List<Rsvp> rsvps, object tag, ExceptionWithCode error);

public delegate void RsvpRespondCallback (int rsvpID, object tag, ExceptionWithCode error);

public delegate void ServerTimeCallback (Dictionary<string, object> newTimes, object tag, ExceptionWithCode error);

public delegate void Translator (string response, object tag, object transientCallback, ExceptionWithCode error);

public delegate void UploadDataCallback (string url, object tag, ExceptionWithCode error);

/// <summary>
/// isValid is an int, not a bool.
/// </summary>
public delegate void UserIsValidCallback (int isValid, object tag, ExceptionWithCode error);

public delegate void UserListForPartiesCallback (List<Rsvp> rsvps, object tag, ExceptionWithCode error);

public delegate void UserPartiesCallback (List<Party> parties, object tag, ExceptionWithCode error);
