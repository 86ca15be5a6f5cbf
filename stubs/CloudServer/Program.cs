// Stand-in for the vendor's sign-in service and data service, used for local runs and tests.
// It serves the paths of IAuthApi and IDataApi from a JSON data file and keeps uploads in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace CloudServer;

public static class Program
{
    const string UtcFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
    static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly object Lock = new();
    static readonly Dictionary<string, Session> Sessions = new();
    static readonly List<StoredObs> Store = new();
    static int _nextObsId = 1;
    static DataFile _data;
    static int _port;

    public static async Task<int> Main(string[] args)
    {
        if (args.Length != 2 || !int.TryParse(args[0], out _port))
        {
            Console.Error.WriteLine("usage: dotnet CloudServer.dll <port> <dataFile>");
            return 2;
        }
        try { _data = DataFile.Load(args[1]); }
        catch (Exception e)
        {
            Console.Error.WriteLine("cannot read data file " + args[1] + ": " + e.Message);
            return 2;
        }
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{_port}/");
        try { listener.Start(); }
        catch (Exception e)
        {
            Console.Error.WriteLine("cannot listen on 127.0.0.1:" + _port + ": " + e.Message);
            return 1;
        }
        Console.Out.WriteLine($"CloudServer listening on 127.0.0.1:{_port}");
        Console.Out.Flush();
        while (true)
        {
            var ctx = await listener.GetContextAsync();
            _ = Task.Run(() => Handle(ctx));
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        int status;
        JsonNode body;
        try { (status, body) = Route(ctx.Request); }
        catch (Exception e) { (status, body) = (500, Envelope(500, "Internal error: " + e.Message)); }
        try
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToJsonString(JsonOut));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
        catch (Exception) { /* client went away */ }
    }

    static (int, JsonNode) Route(HttpListenerRequest req)
    {
        var seg = req.Url.AbsolutePath.Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries);
        var method = req.HttpMethod.ToUpperInvariant();
        string path = string.Join("/", seg);

        if (method == "POST" && path == "oauth2/token") return Login(ReadBody(req));

        // Data paths: v1/units, v1/obs, v1/obs/simple, v1/users/{userId}/(bgm-properties|unit-properties|obs)
        string kind = null;
        int pathUserId = 0;
        if (seg.Length >= 2 && seg[0] == "v1")
        {
            if (method == "GET" && path == "v1/units") kind = "units";
            else if (method == "POST" && path == "v1/obs") kind = "full";
            else if (method == "POST" && path == "v1/obs/simple") kind = "simple";
            else if (method == "GET" && seg.Length == 4 && seg[1] == "users" && int.TryParse(seg[2], out pathUserId)
                     && (seg[3] == "bgm-properties" || seg[3] == "unit-properties" || seg[3] == "obs"))
                kind = seg[3];
        }
        if (kind == null) return (404, Envelope(404, "Not found: " + method + " /" + path));

        var (authStatus, user) = Authenticate(req.Headers["Authorization"]);
        if (user == null)
            return (authStatus, Envelope(authStatus, authStatus == 424 ? "Token expired, please sign in again" : "Unauthorized"));
        if (seg[1] == "users" && pathUserId != user.UserId)
            return (403, Envelope(403, "Forbidden: user " + pathUserId + " does not belong to this token"));

        switch (kind)
        {
            case "units": return Ok(_data.Units.DeepClone());
            case "bgm-properties": return Ok(user.Periods.DeepClone());
            case "unit-properties": return Ok(user.UserUnits.DeepClone());
            case "obs": return GetRecords(user, req.QueryString);
            default: return Upload(user, kind == "simple", ReadBody(req), req.Headers["Accept-TimeZone"]);
        }
    }

    // ---- sign-in ----

    static (int, JsonNode) Login(string form)
    {
        var f = HttpUtility.ParseQueryString(form ?? "");
        var user = _data.Users.FirstOrDefault(u => string.Equals(u.Username, f["username"], StringComparison.OrdinalIgnoreCase));
        if (f["grant_type"] != "password")
            return (400, new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Unsupported grant type: only password is accepted" });
        if (user == null || user.Password != f["password"])
            return (400, new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Bad credentials" });

        var token = NewToken();
        var now = DateTime.UtcNow;
        double iat = (now - DateTime.UnixEpoch).TotalSeconds;
        lock (Lock) Sessions[token] = new Session(user, now, user.ExpiresIn);
        return (200, new JsonObject
        {
            ["sub"] = user.Username,
            ["clientId"] = "meter-upload",
            ["iss"] = $"http://127.0.0.1:{_port}",
            ["token_type"] = "Bearer",
            ["authorities"] = new JsonArray("ROLE_User"),
            ["access_token"] = token,
            ["refresh_token"] = NewToken(),
            ["aud"] = new JsonArray("meter-upload"),
            ["license"] = "https://portal.example",
            ["nbf"] = iat,
            ["user_id"] = user.UserId,
            ["exp"] = iat + user.ExpiresIn,
            ["expires_in"] = user.ExpiresIn,
            ["iat"] = iat,
            ["username"] = user.Username,
        });
    }

    static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();

    // Returns the token's user, or the status to answer with: 401 missing/unknown, 424 expired.
    static (int, User) Authenticate(string header)
    {
        const string prefix = "Bearer ";
        if (header == null || !header.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return (401, null);
        Session s;
        lock (Lock) Sessions.TryGetValue(header.Substring(prefix.Length).Trim(), out s);
        if (s == null) return (401, null);
        if ((DateTime.UtcNow - s.IssuedAt).TotalSeconds > s.ExpiresIn) return (424, null);
        return (200, s.User);
    }

    // ---- uploads ----

    static (int, JsonNode) Upload(User user, bool simple, string text, string timeZoneId)
    {
        var parsed = new List<StoredObs>();
        try
        {
            var root = JsonNode.Parse(text).AsObject();
            var list = (simple ? root["obsList"] : root["obs"]).AsArray();
            var zone = FindZone(timeZoneId);
            foreach (var item in list)
            {
                var o = new StoredObs
                {
                    UserId = user.UserId,
                    Meter = (string)item["meter"],
                    Value = item["value"]?.ToString(),
                    Time = ParseUtc((string)item["obsDatetime"]),
                };
                if (simple)
                {
                    var local = TimeZoneInfo.ConvertTimeFromUtc(o.Time, zone);
                    var period = FindPeriod(user.Periods, local.TimeOfDay);
                    if (period == null) return Ok(null, 409, "User " + user.UserId + " has no periods");
                    o.ConceptId = (int)period["concept"]["conceptId"];
                    o.UnitId = (int)period["unit"]["conceptId"];
                    o.UnitName = (string)period["unit"]["name"];
                }
                else
                {
                    o.ConceptId = (int)item["conceptId"];
                    o.UnitId = (int)item["unitId"];
                    o.UnitName = _data.Units.FirstOrDefault(u => (int)u["conceptId"] == o.UnitId)?["name"]?.GetValue<string>();
                }
                parsed.Add(o);
            }
        }
        catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is NullReferenceException
                                  || e is FormatException || e is ArgumentNullException)
        {
            return Ok(null, 400, "Bad request body: " + e.Message);
        }

        lock (Lock)
        {
            foreach (var o in parsed)
            {
                int i = Store.FindIndex(s => s.UserId == o.UserId && s.Meter == o.Meter && s.Time == o.Time);
                if (i >= 0) { o.ObsId = Store[i].ObsId; Store[i] = o; }
                else { o.ObsId = _nextObsId++; Store.Add(o); }
            }
        }
        return Ok(null);
    }

    static TimeZoneInfo FindZone(string id)
    {
        if (string.IsNullOrWhiteSpace(id)) return TimeZoneInfo.Utc;
        try { return TimeZoneInfo.FindSystemTimeZoneById(id.Trim()); }
        catch (Exception) { return TimeZoneInfo.Utc; }
    }

    // Same rule as the client's ServerDataService.GetTestPeriod: conceptId 1009 is the all-day
    // default; otherwise the first period with start < t <= end (wrapping past midnight when end < start).
    static JsonNode FindPeriod(JsonArray periods, TimeSpan t)
    {
        if (periods.Count == 0) return null;
        int defaultIndex = 0;
        for (int i = 0; i < periods.Count; i++)
        {
            var p = periods[i];
            if ((int)p["concept"]["conceptId"] == 1009) { defaultIndex = i; continue; }
            var start = ParseHm((string)p["startTime"]);
            var end = ParseHm((string)p["endTime"]);
            bool hit = end < start ? (start < t || end >= t) : (start < t && end >= t);
            if (hit) return p;
        }
        return periods[defaultIndex];
    }

    // "HH:mm", allowing "24:00".
    static TimeSpan ParseHm(string s)
    {
        var parts = s.Split(':');
        return new TimeSpan(int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture), 0);
    }

    static DateTime ParseUtc(string s) =>
        DateTime.ParseExact(s, UtcFormat, CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

    // ---- records ----

    static (int, JsonNode) GetRecords(User user, System.Collections.Specialized.NameValueCollection q)
    {
        int conceptId;
        DateTime begin, end;
        try
        {
            conceptId = int.Parse(q["conceptId"], CultureInfo.InvariantCulture);
            begin = ParseUtc(q["beginTime"]);
            end = ParseUtc(q["endTime"]);
        }
        catch (Exception e) when (e is FormatException || e is ArgumentNullException || e is OverflowException)
        {
            return Ok(null, 400, "Bad query: conceptId, beginTime and endTime (" + UtcFormat + ") are required");
        }
        List<StoredObs> hits;
        lock (Lock)
            hits = Store.Where(o => o.UserId == user.UserId && o.ConceptId == conceptId && o.Time >= begin && o.Time <= end)
                        .OrderBy(o => o.Time).ToList();
        var concept = user.Periods.FirstOrDefault(p => (int)p["concept"]["conceptId"] == conceptId)?["concept"];
        var result = new JsonArray();
        foreach (var o in hits)
        {
            float.TryParse(o.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var numeric);
            result.Add(new JsonObject
            {
                ["obsId"] = o.ObsId,
                ["conceptId"] = o.ConceptId,
                ["concept"] = concept?.DeepClone(),
                ["personId"] = user.PersonId,
                ["obsValue"] = o.Value,
                ["valueNumeric"] = numeric,
                ["unit"] = o.UnitName,
                ["unitId"] = o.UnitId,
                ["meter"] = o.Meter,
                ["obsDatetime"] = o.Time.ToString(UtcFormat, CultureInfo.InvariantCulture),
                ["orderConceptId"] = null,
                ["orderId"] = null,
            });
        }
        return Ok(result);
    }

    // ---- helpers ----

    static (int, JsonNode) Ok(JsonNode data, int code = 0, string msg = "success")
    {
        var env = Envelope(code, msg);
        env["data"] = data;
        return (200, env);
    }

    static JsonObject Envelope(int code, string msg) => new() { ["code"] = code, ["msg"] = msg };

    static string ReadBody(HttpListenerRequest req)
    {
        if (!req.HasEntityBody) return "";
        using var reader = new StreamReader(req.InputStream, req.ContentEncoding ?? Encoding.UTF8);
        return reader.ReadToEnd();
    }
}

record Session(User User, DateTime IssuedAt, int ExpiresIn);

class StoredObs
{
    public int ObsId, UserId, ConceptId, UnitId;
    public string Meter, Value, UnitName;
    public DateTime Time;
}
