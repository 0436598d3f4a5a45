// Replacement for the party API (part of the server replacement, see Program.cs): POST /api with
// {"method": NAME, "session_id": ..., arguments as strings}; answers {"status": "ok"|"error", "code", "message", "response"}.
// Parties and RSVPs go out as the string dictionaries that Party(Dictionary<string,string>) and Rsvp(...) read;
// single numbers as {"party": n}, {"rsvp": n}, {"count": n}, {"location": n}. All times are UTC, "yyyy-MM-dd HH:mm:ss".
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;

namespace ApiServer;

public class Party
{
    public int Id, Difficulty, Duration, CreatedBy;   // Duration in seconds, as the client divides it by 60 for minutes
    public string Name = "", Description = "", Agenda = "", Product = "";
    public DateTime Start;   // UTC
    public bool Public;
}

public class Rsvp
{
    public int Id, UserId, PartyId, Accepted, Location;   // Accepted: 1 accepted, 0 invited
    public bool Arrived, Host;
}

public class ApiError : Exception
{
    public readonly int Code;
    public ApiError(int code, string message) : base(message) { Code = code; }
}

public static class PartyApi
{
    class Call
    {
        public Store Store = null!;
        public JsonObject Args = null!;
        public Account User = null!;
        public string BaseUrl = "";
        public string? Opt(string key) { var v = Json.Str(Args, key); return string.IsNullOrWhiteSpace(v) ? null : v.Trim(); }
        public string Req(string key) => Opt(key) ?? throw new ApiError(400, "Missing argument: " + key);
        public int Int(string key) => ParseInt(key, Req(key));
        public int? OptInt(string key) => Opt(key) is { } v ? ParseInt(key, v) : null;
        public DateTime Time(string key) => Dates.Parse(Req(key), true) ?? throw new ApiError(400, $"Bad date in {key}: {Opt(key)}");
        public DateTime? OptTime(string key) => Opt(key) == null ? null : Time(key);
        static int ParseInt(string key, string v) =>
            int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : throw new ApiError(400, $"Bad number in {key}: {v}");
    }

    static readonly Dictionary<string, Func<Call, JsonNode?>> Methods = new()
    {
        ["serverTime"] = c => new JsonObject { ["time"] = Dates.Show(DateTime.UtcNow) },
        ["partyListPublic"] = c => List(c, PublicInRange(c, c.OptTime("range_start"), c.OptTime("range_end"))),
        ["partyListPublicWithProductAndDifficulty"] = c => List(c, PublicInRange(c, c.Time("range_start"), c.Time("range_end"))),
        ["partyListFeatured"] = c => List(c, c.Store.Parties
            .Where(p => p.Public && p.Start.AddSeconds(p.Duration) > DateTime.UtcNow && Matches(c, p))
            .OrderBy(p => p.Start).Take(10)),
        ["partyInfo"] = c => PartyJson(c.Store, Visible(c, FindParty(c))),
        ["partyCreate"] = PartyCreate,
        ["partyJoin"] = PartyJoin,
        ["partyAndRSVPPublicCountWithProductAndDifficulty"] = CountPerDay,
        ["partyLocationInfo"] = c =>
        {
            var p = Visible(c, FindParty(c));
            return new JsonArray(c.Store.Rsvps.Where(r => r.PartyId == p.Id && r.Arrived).Select(r => (JsonNode)new JsonObject
            {
                ["user_id"] = r.UserId, ["first_name"] = c.Store.AccountById(r.UserId)?.FirstName ?? "", ["location"] = r.Location,
            }).ToArray());
        },
        ["rsvpList"] = c => RsvpList(c, c.Store.Rsvps.Where(r => r.UserId == c.User.Id && Status(c, r))),
        ["rsvpListParty"] = c => PartyRsvps(c),
        ["userListForParty"] = c => PartyRsvps(c),
        ["rsvpCreate"] = RsvpCreate,
        ["rsvpRespond"] = RsvpRespond,
        ["rsvpCount"] = RsvpCount,
        ["rsvpForParty"] = c => new JsonObject { ["rsvp"] = (MyRsvp(c, FindParty(c)) ?? throw new ApiError(404, "You have no RSVP for this party.")).Id },
        ["rsvpArrive"] = RsvpArrive,
        ["userParties"] = c =>
        {
            DateTime from = c.Time("range_start"), to = c.Time("range_end");
            var mine = c.Store.Rsvps.Where(r => r.UserId == c.User.Id && Status(c, r)).Select(r => r.PartyId).ToHashSet();
            return List(c, c.Store.Parties.Where(p => mine.Contains(p.Id) && p.Start >= from && p.Start <= to && Matches(c, p)));
        },
        ["userIsValid"] = c => c.Store.FindAccount(c.Req("email")) != null ? 1 : 0,
        ["uploadData"] = c =>
        {
            var data = c.Req("data");
            byte[] bytes;
            try { bytes = c.Opt("encoding") == "base64" ? Convert.FromBase64String(data) : Encoding.UTF8.GetBytes(data); }
            catch (FormatException) { throw new ApiError(400, "Bad base64 in data"); }
            var f = c.Store.AddFile(c.Opt("name") ?? "", c.Opt("content_type") ?? "application/octet-stream", bytes);
            if (f.Name == "") f.Name = "file" + f.Id;
            return new JsonObject { ["dataUrl"] = FileUrl(c, f.Id) };
        },
        ["fileUrlFromId"] = c => new JsonObject { ["dataUrl"] = FileUrl(c, c.Int("id")) },
        ["localFileUrlFromId"] = c => new JsonObject { ["dataUrl"] = FileUrl(c, c.Int("id")) },
    };

    public static JsonObject Handle(Store store, JsonObject? req, string baseUrl)
    {
        try
        {
            if (req == null) throw new ApiError(400, "The request is not a JSON object.");
            var c = new Call { Store = store, Args = req, BaseUrl = baseUrl };
            var method = c.Req("method");
            if (!Methods.TryGetValue(method, out var run)) throw new ApiError(501, "Unknown method: " + method);
            lock (store)
            {
                if (method != "serverTime")
                    c.User = store.UserOf(c.Opt("session_id")) ?? throw new ApiError(401, "Invalid or expired session.");
                return new JsonObject { ["status"] = "ok", ["code"] = 0, ["message"] = "", ["response"] = run(c) };
            }
        }
        catch (ApiError e)
        {
            return new JsonObject { ["status"] = "error", ["code"] = e.Code, ["message"] = e.Message, ["response"] = null };
        }
    }

    // ---- parties ----

    static JsonNode PartyCreate(Call c)
    {
        var p = new Party
        {
            Id = c.Store.NewId(), Name = c.Req("name"), Start = c.Time("start_time"), CreatedBy = c.User.Id,
            Description = Json.Str(c.Args, "description") ?? "", Agenda = Json.Str(c.Args, "agenda") ?? "",
            Product = c.Opt("product") ?? "mantra", Difficulty = c.OptInt("difficulty") ?? 0,
            Duration = c.OptInt("duration") ?? 0,
            Public = Bool(c.Opt("public") ?? "true"),
        };
        c.Store.Parties.Add(p);
        c.Store.Rsvps.Add(new Rsvp { Id = c.Store.NewId(), UserId = c.User.Id, PartyId = p.Id, Accepted = 1, Host = true });
        return new JsonObject { ["party"] = p.Id };
    }

    // Joins the caller to a party: an RSVP with accepted 0, which the client then accepts with rsvpRespond (an existing one is reused).
    static JsonNode PartyJoin(Call c)
    {
        var p = FindParty(c);
        var r = MyRsvp(c, p);
        if (r == null)
        {
            if (!p.Public && p.CreatedBy != c.User.Id) throw new ApiError(403, "This party is private.");
            r = new Rsvp { Id = c.Store.NewId(), UserId = c.User.Id, PartyId = p.Id };
            c.Store.Rsvps.Add(r);
        }
        return new JsonObject { ["rsvp"] = r.Id };
    }

    // {"YYYY-MM-DD": {"parties": n, "rsvps": n}} for every local day of the range (public parties of the product and
    // difficulty; rsvps = accepted RSVPs of those parties). Local: the server's time zone, or "utc_offset" minutes if given.
    static JsonNode CountPerDay(Call c)
    {
        DateTime from = c.Time("range_start"), to = c.Time("range_end");
        var offset = c.OptInt("utc_offset");
        DateTime Local(DateTime utc) => offset is int m ? utc.AddMinutes(m) : TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.Local);
        string Key(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        var result = new JsonObject();
        for (var d = Local(from).Date; d <= Local(to).Date; d = d.AddDays(1))
            result[Key(d)] = new JsonObject { ["parties"] = 0, ["rsvps"] = 0 };
        foreach (var p in PublicInRange(c, from, to))
        {
            var key = Key(Local(p.Start));
            var day = result[key] as JsonObject ?? (JsonObject)(result[key] = new JsonObject { ["parties"] = 0, ["rsvps"] = 0 })!;
            day["parties"] = (int)day["parties"]! + 1;
            day["rsvps"] = (int)day["rsvps"]! + Participants(c.Store, p);
        }
        return result;
    }

    static IEnumerable<Party> PublicInRange(Call c, DateTime? from, DateTime? to) => c.Store.Parties
        .Where(p => p.Public && (from == null || p.Start >= from) && (to == null || p.Start <= to) && Matches(c, p));

    // Optional filters: product (by name) and difficulty (a number: Beginner 1 / Intermediate 2 / Advanced 3 / Custom 4).
    static bool Matches(Call c, Party p)
    {
        var product = c.Opt("product");
        if (product != null && !string.Equals(product, p.Product, StringComparison.OrdinalIgnoreCase)) return false;
        return c.OptInt("difficulty") is not int want || p.Difficulty == want;
    }

    static JsonArray List(Call c, IEnumerable<Party> parties) =>
        new(parties.OrderBy(p => p.Start).ThenBy(p => p.Id).Select(p => (JsonNode)PartyJson(c.Store, p)).ToArray());

    static JsonObject PartyJson(Store s, Party p) => new()
    {
        ["id"] = S(p.Id), ["name"] = p.Name, ["description"] = p.Description, ["difficulty"] = S(p.Difficulty),
        ["duration"] = S(p.Duration), ["start_time"] = Dates.Show(p.Start), ["capacity"] = "0",
        ["public"] = p.Public ? "true" : "false", ["agenda"] = p.Agenda, ["product"] = p.Product,
        ["created_by_user_id"] = S(p.CreatedBy), ["number_participants"] = S(Participants(s, p)),
    };

    static int Participants(Store s, Party p) => s.Rsvps.Count(r => r.PartyId == p.Id && r.Accepted == 1);

    static Party FindParty(Call c)
    {
        var id = c.Int("party");
        return c.Store.Parties.FirstOrDefault(p => p.Id == id) ?? throw new ApiError(404, $"No party {id}.");
    }

    // A private party is seen only by its creator and the people with an RSVP for it.
    static Party Visible(Call c, Party p) =>
        p.Public || p.CreatedBy == c.User.Id || MyRsvp(c, p) != null ? p : throw new ApiError(403, "This party is private.");

    // ---- RSVPs ----

    static Rsvp? MyRsvp(Call c, Party p) => c.Store.Rsvps.FirstOrDefault(r => r.PartyId == p.Id && r.UserId == c.User.Id);

    static Rsvp FindRsvp(Call c)
    {
        var id = c.Int("rsvp");
        return c.Store.Rsvps.FirstOrDefault(r => r.Id == id) ?? throw new ApiError(404, $"No RSVP {id}.");
    }

    // Optional "status" filter: the RSVP's accepted value (1 accepted, 0 invited).
    static bool Status(Call c, Rsvp r) => c.OptInt("status") is not int s || r.Accepted == s;

    static JsonArray RsvpList(Call c, IEnumerable<Rsvp> rsvps) => new(rsvps.OrderBy(r => r.Id).Select(r =>
    {
        var a = c.Store.AccountById(r.UserId);
        return (JsonNode)new JsonObject
        {
            ["id"] = S(r.Id), ["user_id"] = S(r.UserId), ["party_id"] = S(r.PartyId), ["session_server"] = "",
            ["accepted"] = S(r.Accepted), ["arrived"] = r.Arrived ? "1" : "0", ["host"] = r.Host ? "1" : "0",
            ["first_name"] = a?.FirstName ?? "", ["last_name"] = a?.LastName ?? "", ["email"] = a?.Email ?? "",
        };
    }).ToArray());

    static JsonArray PartyRsvps(Call c)
    {
        var p = Visible(c, FindParty(c));
        return RsvpList(c, c.Store.Rsvps.Where(r => r.PartyId == p.Id && Status(c, r)));
    }

    // Invites the user with that e-mail (accepted 0); the creator or an accepted participant may invite.
    static JsonNode RsvpCreate(Call c)
    {
        var p = FindParty(c);
        var mine = MyRsvp(c, p);
        if (p.CreatedBy != c.User.Id && mine?.Accepted != 1) throw new ApiError(403, "Only the party's members may invite.");
        var invitee = c.Store.FindAccount(c.Req("email")) ?? throw new ApiError(404, "No user with the e-mail " + c.Opt("email") + ".");
        var r = c.Store.Rsvps.FirstOrDefault(x => x.PartyId == p.Id && x.UserId == invitee.Id);
        if (r == null)
        {
            r = new Rsvp { Id = c.Store.NewId(), UserId = invitee.Id, PartyId = p.Id };
            c.Store.Rsvps.Add(r);
        }
        return new JsonObject { ["rsvp"] = r.Id };
    }

    // response 1 accepts, -1 leaves or declines (the RSVP is removed). Only its owner answers.
    static JsonNode RsvpRespond(Call c)
    {
        var r = FindRsvp(c);
        if (r.UserId != c.User.Id) throw new ApiError(403, "This RSVP belongs to someone else.");
        switch (c.Int("response"))
        {
            case 1: r.Accepted = 1; break;
            case -1: c.Store.Rsvps.Remove(r); break;
            default: throw new ApiError(400, "response must be 1 or -1.");
        }
        return new JsonObject { ["rsvp"] = r.Id };
    }

    // With "party": that party's RSVPs; else the caller's. Optional "status" and, for the caller's, range_start/range_end of the party's start.
    static JsonNode RsvpCount(Call c)
    {
        IEnumerable<Rsvp> rsvps;
        if (c.Opt("party") != null)
        {
            var p = Visible(c, FindParty(c));
            rsvps = c.Store.Rsvps.Where(r => r.PartyId == p.Id);
        }
        else
        {
            DateTime? from = c.OptTime("range_start"), to = c.OptTime("range_end");
            rsvps = c.Store.Rsvps.Where(r => r.UserId == c.User.Id && c.Store.Parties.Any(p =>
                p.Id == r.PartyId && (from == null || p.Start >= from) && (to == null || p.Start <= to)));
        }
        return new JsonObject { ["count"] = rsvps.Count(r => Status(c, r)) };
    }

    // Marks the caller's arrival at the party; "location" unless 0, else the arrival order.
    static JsonNode RsvpArrive(Call c)
    {
        var r = MyRsvp(c, FindParty(c)) ?? throw new ApiError(404, "You have no RSVP for this party.");
        var loc = c.Int("location");
        if (loc != 0) r.Location = loc;
        else if (r.Location == 0) r.Location = c.Store.Rsvps.Count(x => x.PartyId == r.PartyId && x.Arrived) + 1;
        r.Arrived = true;
        return new JsonObject { ["location"] = r.Location };
    }

    // ---- helpers ----

    static string FileUrl(Call c, int id) =>
        c.Store.GetFile(id) != null ? $"{c.BaseUrl}/files/{id}" : throw new ApiError(404, $"No file {id}.");

    static bool Bool(string v) => v.ToLowerInvariant() switch
    {
        "true" => true,
        "false" => false,
        _ => throw new ApiError(400, "Bad value in public: " + v),
    };

    static string S(int i) => i.ToString(CultureInfo.InvariantCulture);
}
