// Replacement for the two HTTP services of the Mantra app, written from the client's calls:
// the party API (ApiAdapter and the *Descriptor classes: POST /api, the method named in the body; see PartyApi.cs)
// and the account API (ClientServerAPI: POST /api/login, /api/logout.php, /api/get_preferences, /api/set_preferences,
// /api/get_log, /api/send_event, /api/get_sessioninfo). Everything is kept in memory, starting from a file of accounts.
// Run: dotnet run --project stubs/ApiServer -- --port 5080 [--data PATH]   (listens on 127.0.0.1 only; --port 0 picks a free port)
// The app reaches it with MANTRA_SERVER=http://127.0.0.1:5080.
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace ApiServer;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 5080;
        string data = Path.Combine(AppContext.BaseDirectory, "accounts.json");
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (args[i] == "--data") data = Path.GetFullPath(args[++i]);
        }
        if (!File.Exists(data)) { Console.Error.WriteLine("ApiServer: no data file " + data); return 1; }
        var store = Store.Load(data);

        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();

        app.MapPost("/api", async ctx => await Reply(ctx, PartyApi.Handle(store, await ReadJson(ctx.Request), BaseUrl(ctx))));
        app.MapPost("/api/{name}", async ctx =>
        {
            var name = (string)ctx.Request.RouteValues["name"]!;
            await Reply(ctx, AccountApi.Handle(store, name, await ReadJson(ctx.Request)));
        });
        app.MapGet("/files/{id:int}", (int id) =>
        {
            var f = store.GetFile(id);
            return f == null ? Results.NotFound() : Results.Bytes(f.Data, f.ContentType, f.Name);
        });

        app.Start();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        Console.WriteLine($"ApiServer listening on {address} ({store.AccountCount} accounts from {data})");
        app.WaitForShutdown();
        return 0;
    }

    static string BaseUrl(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}";

    static Task Reply(HttpContext ctx, JsonNode answer)
    {
        ctx.Response.ContentType = "application/json";
        return ctx.Response.WriteAsync(answer.ToJsonString(Json.Output));
    }

    // The client posts raw JSON (ASCII or UTF-8).
    static async Task<JsonObject?> ReadJson(HttpRequest request)
    {
        using var ms = new MemoryStream();
        await request.Body.CopyToAsync(ms);
        var text = Encoding.UTF8.GetString(ms.ToArray());
        return Json.Parse(text) as JsonObject;
    }
}

public static class Json
{
    public static readonly JsonSerializerOptions Output = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonDocumentOptions Lenient = new() { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

    public static JsonNode? Parse(string text)
    {
        try { return JsonNode.Parse(text, null, Lenient); } catch (JsonException) { return null; }
    }

    // A value as the client sees it: every scalar as its text; absent or null as null.
    public static string? Str(JsonObject? o, string key)
    {
        if (o == null || !o.TryGetPropertyValue(key, out var n) || n == null) return null;
        if (n is JsonValue v)
        {
            if (v.TryGetValue<string>(out var s)) return s;
            if (v.GetValueKind() is JsonValueKind.True or JsonValueKind.False) return v.GetValue<bool>() ? "true" : "false";
            return v.ToJsonString();
        }
        return n.ToJsonString();
    }
}

// Dates: the party API's times are UTC; the account API's log times are taken as written (the client's local time).
public static class Dates
{
    public const string Format = "yyyy-MM-dd HH:mm:ss";
    static readonly string[] IsoLike = { "yyyy-M-d H:mm:ss", "yyyy-M-d H:mm" };

    // Accepts "yyyy-MM-dd HH:mm:ss" (also unpadded and without seconds, as get_log's "yyyy-M-d 23:59")
    // and DateTime.ToString() output of the current, invariant ("MM/dd/yyyy HH:mm:ss") and en-US ("M/d/yyyy h:mm:ss tt") cultures.
    // utc: the text is UTC and the result is UTC; else the text is kept as written.
    public static DateTime? Parse(string? s, bool utc)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        s = s.Trim();
        var style = utc ? DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal : DateTimeStyles.AllowWhiteSpaces;
        if (DateTime.TryParseExact(s, IsoLike, CultureInfo.InvariantCulture, style, out var r)) return r;
        foreach (var c in new[] { CultureInfo.CurrentCulture, CultureInfo.InvariantCulture, CultureInfo.GetCultureInfo("en-US") })
            if (DateTime.TryParse(s, c, style, out r)) return r;
        return null;
    }

    public static string Show(DateTime d) => d.ToString(Format, CultureInfo.InvariantCulture);
}

public class Account
{
    public int Id;
    public string Email = "", Password = "", FirstName = "", LastName = "";
    public JsonObject Organization = new();
    public readonly Dictionary<string, string> Prefs = new();   // app -> preferences text as set
}

public class LogEvent { public int Id, UserId; public string App = ""; public JsonObject Data = new(); public DateTime? Time; }

public class StoredFile { public int Id; public string Name = "", ContentType = "application/octet-stream"; public byte[] Data = Array.Empty<byte>(); }

// The account API: each answer carries "error" ("" on success).
public static class AccountApi
{
    public static JsonObject Handle(Store store, string name, JsonObject? req)
    {
        if (req == null) return Error("Malformed request.");
        lock (store)
        {
            switch (name)
            {
                case "login":
                {
                    var a = store.FindAccount(Json.Str(req, "email"));
                    if (a == null || a.Password != Json.Str(req, "password")) return Error("Invalid e-mail or password.");
                    return SessionInfo(store.NewSession(a), a);
                }
                case "logout.php":
                    return store.EndSession(Json.Str(req, "session_id")) ? Ok() : Error("Invalid session.");
            }
            var sid = Json.Str(req, "session_id");
            var user = store.UserOf(sid);
            if (user == null) return Error("Invalid session.");
            var appName = Json.Str(req, "app") ?? "universal_meditation";
            switch (name)
            {
                case "get_sessioninfo":
                    return SessionInfo(sid!, user);
                case "get_preferences":
                {
                    var r = Ok();
                    r["prefs"] = user.Prefs.TryGetValue(appName, out var p) ? p : "{}";
                    return r;
                }
                case "set_preferences":
                {
                    var p = Json.Str(req, "prefs");
                    if (p == null) return Error("Missing prefs.");
                    user.Prefs[appName] = p;
                    return Ok();
                }
                case "send_event":
                {
                    // An object, as the client sends it.
                    var d = req["data"] as JsonObject;
                    if (d == null || Json.Str(d, "name") == null || Json.Str(d, "timestamp") == null)
                        return Error("The event needs a name and a timestamp.");
                    store.AddEvent(user, appName, (JsonObject)d.DeepClone());
                    return Ok();
                }
                case "get_log":
                {
                    var start = Dates.Parse(Json.Str(req, "start"), false);
                    var end = Dates.Parse(Json.Str(req, "end"), false)?.AddMinutes(1);   // "23:59" covers the whole minute
                    if (start == null || end == null) return Error("The log needs a start and an end.");
                    var r = Ok();
                    r["events"] = new JsonArray(store.Events(user, appName, start.Value, end.Value).Select(e => (JsonNode)e.Data.DeepClone()).ToArray());
                    return r;
                }
            }
            return Error("Unknown API: " + name);
        }
    }

    static JsonObject Ok() => new() { ["error"] = "" };
    static JsonObject Error(string message) => new() { ["error"] = message };

    static JsonObject SessionInfo(string sessionId, Account a) => new()
    {
        ["error"] = "",
        ["session_id"] = sessionId,
        ["email"] = a.Email,
        ["user_id"] = a.Id,
        ["organization"] = a.Organization.DeepClone(),
    };
}

// The in-memory store shared by both APIs (callers lock it). Sessions from login serve the party API too.
public class Store
{
    readonly List<Account> accounts = new();
    readonly Dictionary<string, Account> sessions = new();
    readonly List<LogEvent> events = new();
    readonly Dictionary<int, StoredFile> files = new();
    public readonly List<Party> Parties = new();
    public readonly List<Rsvp> Rsvps = new();
    int nextId = 1;

    public int NewId() => nextId++;
    public int AccountCount => accounts.Count;

    public static Store Load(string path)
    {
        var s = new Store();
        var root = Json.Parse(File.ReadAllText(path)) ?? throw new InvalidDataException("bad JSON in " + path);
        foreach (var n in root["accounts"]!.AsArray())
        {
            var o = n!.AsObject();
            s.accounts.Add(new Account
            {
                Id = int.Parse(Json.Str(o, "user_id")!, CultureInfo.InvariantCulture),
                Email = Json.Str(o, "email")!, Password = Json.Str(o, "password") ?? "",
                FirstName = Json.Str(o, "first_name") ?? "", LastName = Json.Str(o, "last_name") ?? "",
                Organization = (JsonObject)(o["organization"] ?? new JsonObject { ["name"] = "", ["customizations"] = new JsonArray(), ["apps"] = new JsonArray() }).DeepClone(),
            });
        }
        return s;
    }

    public Account? FindAccount(string? email) =>
        email == null ? null : accounts.FirstOrDefault(a => string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
    public Account? AccountById(int id) => accounts.FirstOrDefault(a => a.Id == id);

    public string NewSession(Account a)
    {
        var id = Guid.NewGuid().ToString("N");
        sessions[id] = a;
        return id;
    }
    public Account? UserOf(string? sessionId) => sessionId != null && sessions.TryGetValue(sessionId, out var a) ? a : null;
    public bool EndSession(string? sessionId) => sessionId != null && sessions.Remove(sessionId);

    public void AddEvent(Account user, string app, JsonObject data)
    {
        var e = new LogEvent { Id = NewId(), UserId = user.Id, App = app, Data = data, Time = Dates.Parse(Json.Str(data, "timestamp"), false) };
        data["id"] = e.Id;
        events.Add(e);
    }
    public IEnumerable<LogEvent> Events(Account user, string app, DateTime start, DateTime endExclusive) =>
        events.Where(e => e.UserId == user.Id && e.App == app && e.Time >= start && e.Time < endExclusive).OrderBy(e => e.Time);

    public StoredFile AddFile(string name, string type, byte[] data)
    {
        var f = new StoredFile { Id = NewId(), Name = name, ContentType = type, Data = data };
        files[f.Id] = f;
        return f;
    }
    public StoredFile? GetFile(int id) { lock (this) return files.GetValueOrDefault(id); }
}
