// Stand-in for the Nordevio API server: its accounts, tokens, sessions and lists, kept in memory; each answer is
// computed from the request and what is stored. Subscriptions answer unpaid until the admin call (AdminKey) sets one.
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace NordevioApi;

public sealed partial class Store
{
    public readonly JsonObject Data;
    public readonly string EdgeHost;
    readonly string? adminKey;
    readonly TimeSpan accessLifetime;
    readonly string serverPublicKey;
    readonly object sync = new();
    readonly Dictionary<string, User> users = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, (User User, DateTimeOffset Expires)> accessTokens = new(), refreshTokens = new();
    readonly Dictionary<string, Session> sessions = new();
    readonly Dictionary<uint, User> grants = new();
    readonly Dictionary<string, (User User, JsonObject Report)> reports = new();
    readonly List<JsonObject> telemetry = new();
    int nextAddress;

    public Store(IConfiguration config)
    {
        using var stream = typeof(Store).Assembly.GetManifestResourceStream("data.json")!;
        Data = JsonNode.Parse(stream)!.AsObject();
        EdgeHost = config["EdgeHost"] ?? "127.0.0.1";
        adminKey = config["AdminKey"];
        accessLifetime = TimeSpan.FromSeconds(config.GetValue("AccessTokenSeconds", 3600));
        serverPublicKey = Convert.ToBase64String(new X25519PrivateKeyParameters(new SecureRandom()).GeneratePublicKey().GetEncoded());
    }

    public sealed partial class User
    {
        public string Id = Guid.NewGuid().ToString("N"), Username = "", Email = "", ReferralCode = NewToken(6);
        public string? ReferredBy;
        public byte[] Salt = RandomNumberGenerator.GetBytes(16), Hash = [];
        public DateTimeOffset PaidUntil;
        public readonly Dictionary<string, string> Devices = new();
        public bool Paid => PaidUntil > DateTimeOffset.UtcNow;
    }

    sealed class Session(User user, string serverId, string address)
    {
        public readonly User User = user;
        public readonly string ServerId = serverId, Address = address;
    }

    static string NewToken(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

    static byte[] HashPassword(string password, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32);

    public static IResult Ok() => Results.Json(new { ok = true });

    public static IResult Error(int status, string code) => Results.Json(new { error = code }, statusCode: status);

    public IResult With(HttpContext c, Func<User, IResult> handler)
    {
        var header = c.Request.Headers.Authorization.ToString();
        lock (sync)
        {
            if (!header.StartsWith("Bearer ") || !accessTokens.TryGetValue(header[7..], out var grant) || grant.Expires < DateTimeOffset.UtcNow)
                return Error(401, "unauthorized");
            return handler(grant.User);
        }
    }

    object IssueTokens(User user)
    {
        var access = NewToken(32);
        var refresh = NewToken(32);
        accessTokens[access] = (user, DateTimeOffset.UtcNow + accessLifetime);
        refreshTokens[refresh] = (user, DateTimeOffset.UtcNow.AddDays(30));
        return new { accessToken = access, refreshToken = refresh, userId = user.Id, user = new { id = user.Id, email = user.Email, username = user.Username }, trialAccount = false };
    }

    public IResult Register(Body b)
    {
        if (b.Username is not { Length: >= 3 and <= 32 } || b.Email?.Contains('@') != true || b.Password is not { Length: >= 8 })
            return Error(400, "validation_failed");
        lock (sync)
        {
            if (users.ContainsKey(b.Username) || users.Values.Any(u => u.Email.Equals(b.Email, StringComparison.OrdinalIgnoreCase)))
                return Error(409, "account_already_exists");
            var user = new User { Username = b.Username, Email = b.Email, ReferredBy = users.Values.FirstOrDefault(u => u.ReferralCode == b.ReferralCode)?.Id };
            user.Hash = HashPassword(b.Password, user.Salt);
            users[user.Username] = user;
            return Results.Json(IssueTokens(user), statusCode: 201);
        }
    }

    public IResult Login(Body b)
    {
        lock (sync)
        {
            var user = users.Values.FirstOrDefault(u => u.Username.Equals(b.Username, StringComparison.OrdinalIgnoreCase) || u.Email.Equals(b.Username, StringComparison.OrdinalIgnoreCase));
            if (user is null || b.Password is null || !CryptographicOperations.FixedTimeEquals(user.Hash, HashPassword(b.Password, user.Salt)))
                return Error(401, "invalid_credentials");
            return Results.Json(IssueTokens(user));
        }
    }

    public IResult Refresh(Body b)
    {
        lock (sync)
        {
            if (b.RefreshToken is null || !refreshTokens.Remove(b.RefreshToken, out var grant) || grant.Expires < DateTimeOffset.UtcNow)
                return Error(401, "invalid_token");
            return Results.Json(IssueTokens(grant.User));
        }
    }

    public IResult RegisterDevice(User u, Body b)
    {
        if (string.IsNullOrWhiteSpace(b.DeviceId))
            return Error(400, "validation_failed");
        var known = u.Devices.ContainsKey(b.DeviceId);
        u.Devices[b.DeviceId] = b.DeviceName ?? "";
        return Results.Json(new { status = known ? "active" : "registered", device = new { id = b.DeviceId, device_id = b.DeviceId, device_name = b.DeviceName, is_active = true } });
    }

    public IResult Access(User u) => Results.Json(u.Paid
        ? new { active = true, expiresAt = (DateTimeOffset?)u.PaidUntil, remainingSeconds = (long)(u.PaidUntil - DateTimeOffset.UtcNow).TotalSeconds, canConnect = true, plan = new { code = "pro", title = "Pro", isFree = false, downloadEnabled = true }, allowed = true, reason = (string?)null }
        : new { active = false, expiresAt = (DateTimeOffset?)null, remainingSeconds = 0L, canConnect = false, plan = new { code = "free", title = "Free", isFree = true, downloadEnabled = false }, allowed = false, reason = (string?)"subscription_required" });

    public IResult SetRegion(User u, Body b)
    {
        if (b.Mode is null || b.Mode == "relay" && !Servers().Any(r => (string?)r["id"] == b.Region && (string?)r["serverMode"] != "download"))
            return Error(400, "invalid_region");
        return Ok();
    }

    public List<JsonObject> Servers() => Data["servers"]!.AsArray().Select(n =>
    {
        var server = n!.DeepClone().AsObject();
        var users = sessions.Values.Count(x => x.ServerId == (string?)server["id"]);
        server["entryHost"] = EdgeHost;
        server["probeHost"] = EdgeHost;
        server["entryPort"] = 51820;
        server["probePort"] = 29999;
        server["currentUsers"] = users;
        server["isFull"] = users >= (int)server["maxUsers"]!;
        return server;
    }).ToList();

    public IResult Scores(string gameId, string? token)
    {
        var samples = telemetry.Where(t => (string?)t["sessionId"] == gameId).ToList();
        var servers = samples.GroupBy(t => (string?)t["connectionId"] ?? "").Select(g =>
        {
            var own = g.Where(t => !string.IsNullOrEmpty(token) && (string?)t["serverSelectionHash"] == token).ToList();
            var used = own.Count > 0 ? own : g.ToList();
            double Avg(string key) => used.Average(t => (double?)t[key] ?? 0);
            var (ms, jitter, loss) = (Avg("averageMs"), Avg("jitterMs"), Avg("packetLossPercent"));
            return new
            {
                serverId = g.Key, score = (int)Math.Clamp(100 - ms / 3 - jitter * 2 - loss * 10, 0, 100), samples = used.Count, networkSpecific = own.Count > 0,
                stability = (int)Math.Clamp(100 - jitter * 3 - loss * 20, 0, 100), averageLatencyMs = ms, averageJitterMs = jitter, packetLossPercent = loss
            };
        });
        return Results.Json(new { isp = new { name = Data["isp"] }, servers });
    }

    public IResult ConnectionToken(User u) => Results.Json(new { token = NewToken(16), expiresInSeconds = 900, isp = new { name = Data["isp"] } });

    public IResult Images(string category, string ids) => Results.Json(new
    {
        images = ids.Split(',').Select(id => Data["images"]?[category]?[id]).OfType<JsonNode>().Select(n => new { imageBase64 = (string?)n, imageMimeType = "image/png" })
    });

    public IResult Referrals(User u)
    {
        var referred = users.Values.Where(x => x.ReferredBy == u.Id).ToList();
        var rewarded = referred.Count(x => x.Paid);
        return Results.Json(new
        {
            code = u.ReferralCode, link = "https://nordevio.example/r/" + u.ReferralCode, rewardDays = 7,
            registeredCount = referred.Count, rewardedCount = rewarded, pendingCount = referred.Count - rewarded, earnedDays = rewarded * 7
        });
    }

    public IResult CreateSession(User u, Body b)
    {
        if (!u.Paid)
            return Error(403, "subscription_required");
        if (Servers().FirstOrDefault(s => (string?)s["id"] == b.ServerId) is not { } server)
            return Error(404, "server_not_found");
        if (!IsPublicKey(b.PublicKey))
            return Error(400, "validation_failed");
        if (b.ReplaceExisting)
            foreach (var old in sessions.Where(s => s.Value.User == u).Select(s => s.Key).ToList())
                sessions.Remove(old);
        if (sessions.Values.Count(s => s.ServerId == b.ServerId) >= (int)server["maxUsers"]!)
            return Error(409, "server_full");
        var n = nextAddress++;
        var session = new Session(u, b.ServerId!, $"10.66.{n / 250}.{n % 250 + 2}/32");
        var id = Guid.NewGuid().ToString("N");
        sessions[id] = session;
        return Results.Json(new
        {
            sessionId = id,
            connection = new
            {
                address = session.Address, allowedIps = "0.0.0.0/0", dns = "10.66.0.1", endpoint = $"{EdgeHost}:51820", tcpEndpoint = $"{EdgeHost}:443",
                mtu = 1420, persistentKeepalive = 25, serverPublicKey
            }
        });
    }

    static bool IsPublicKey(string? key)
    {
        var bytes = new byte[32];
        return key is not null && Convert.TryFromBase64String(key, bytes, out var length) && length == 32;
    }

    public IResult Heartbeat(User u, Body b)
    {
        if (b.SessionId is null || !sessions.TryGetValue(b.SessionId, out var session) || session.User != u)
            return Error(404, "session_not_found");
        return Ok();
    }

    public IResult EndSession(User u, Body b) =>
        b.SessionId is not null && sessions.TryGetValue(b.SessionId, out var session) && session.User == u && sessions.Remove(b.SessionId) ? Ok() : Error(404, "session_not_found");

    public IResult Exits(User u) => Results.Json(new
    {
        enabled = u.Paid,
        exits = Data["exits"]!.AsArray().Select(e => new
        {
            id = (string?)e!["id"], name = (string?)e["name"], country = (string?)e["country"], countryCode = (string?)e["countryCode"],
            allowDirect = (bool)e["allowDirect"]!, currentUsers = 0, maxUsers = (int)e["maxUsers"]!, full = false,
            relays = e["relays"]!.AsArray().Select(r => new { name = (string?)r })
        })
    });

    public IResult Grant(User u, Body b)
    {
        if (!u.Paid)
            return Error(403, "subscription_required");
        if (Data["exits"]!.AsArray().FirstOrDefault(e => (string?)e!["id"] == b.ExitId) is not { } exit)
            return Error(404, "exit_not_found");
        var known = exit["relays"]!.AsArray().Select(r => (string)r!).ToList();
        if ((bool)exit["allowDirect"]!)
            known.Add("Direct");
        var relays = b.RelayIds ?? known;
        if (relays.Any(r => !known.Contains(r, StringComparer.OrdinalIgnoreCase)))
            return Error(400, "relay_not_found");
        var id = BitConverter.ToUInt32(RandomNumberGenerator.GetBytes(4));
        grants[id] = u;
        return Results.Json(new
        {
            sessionId = id, key = NewToken(32), encrypt = true, maxPayload = 1200,
            paths = relays.Select((r, i) => new { path = i, host = EdgeHost, port = 40000 + i, name = r })
        });
    }

    public IResult PlexaReport(User u, JsonObject b) =>
        b["sessionId"] is JsonValue v && v.TryGetValue(out uint id) && grants.TryGetValue(id, out var owner) && owner == u ? Ok() : Error(404, "session_not_found");

    public IResult Telemetry(JsonObject b)
    {
        telemetry.Add(b);
        return Ok();
    }

    public IResult Report(User u, JsonObject b)
    {
        if ((string?)b["action"] != "session_report")
            return Error(400, "validation_failed");
        var id = Guid.NewGuid().ToString("N");
        reports[id] = (u, b);
        return Results.Json(new { id });
    }

    public IResult Rate(User u, Body b)
    {
        if (b.ReportId is null || !reports.TryGetValue(b.ReportId, out var report) || report.User != u)
            return Error(404, "report_not_found");
        if (b.Rating is < 1 or > 5)
            return Error(400, "validation_failed");
        report.Report["rating"] = b.Rating;
        return Ok();
    }

    public IResult SetPaid(HttpContext c, string username, int days)
    {
        if (string.IsNullOrEmpty(adminKey) || c.Request.Headers["X-Admin-Key"] != adminKey)
            return Results.NotFound();
        lock (sync)
        {
            if (!users.TryGetValue(username, out var user))
                return Error(404, "account_not_found");
            user.PaidUntil = DateTimeOffset.UtcNow.AddDays(days);
            return Ok();
        }
    }
}
