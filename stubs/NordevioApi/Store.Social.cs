// Stand-in for the Nordevio API server: coins, claims, shop, linked game accounts, LAN lobbies and game requests,
// kept in memory per user. Every purchase here is paid with coins; nothing is sold for money.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace NordevioApi;

public sealed partial class Store
{
    readonly List<Lobby> lobbies = new();
    int nextLobby;

    public sealed partial class User
    {
        public int Coins, Earned, Spent;
        public string? Equipped, SteamState;
        public readonly HashSet<string> Claims = new(), Owned = new();
        public readonly Dictionary<string, int> Metrics = new();
        public readonly List<object> Ledger = new(), Redemptions = new();
        public readonly List<(string Provider, string ExternalId, string DisplayName)> Links = new();
        public readonly Dictionary<string, (string RiotId, DateTimeOffset Expires)> Challenges = new();
        public readonly List<(string Type, string Name, DateTimeOffset CreatedAt)> Requests = new();
        public readonly List<(string Region, string Realm, string Name)> Wow = new();
        public (string Region, string Realm, string Name, DateTimeOffset Expires)? WowChallenge;
        public DateTimeOffset FocusChangedAt;
    }

    sealed class Lobby
    {
        public int Number;
        public string Id = Guid.NewGuid().ToString("N"), Code = NewCode(), GameId = "";
        public User Owner = null!;
        public int Capacity;
        public bool IsPublic;
        public readonly List<User> Members = new();
        public readonly Dictionary<User, DateTimeOffset> Bans = new();
    }

    static string NewCode() => RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 6);
    static string Day => DateTimeOffset.UtcNow.ToString("yyyy-MM-dd");
    static string Week => DateTimeOffset.UtcNow.AddDays(-(((int)DateTimeOffset.UtcNow.DayOfWeek + 6) % 7)).ToString("yyyy-MM-dd");
    int Num(string key) => (int)Data[key]!;
    int Num(string key, string field) => (int)Data[key]![field]!;

    void Count(User u, string metric)
    {
        foreach (var key in new[] { metric, $"{metric}:{Day}", $"{metric}:{Week}" })
            u.Metrics[key] = u.Metrics.GetValueOrDefault(key) + 1;
    }

    void Credit(User u, int coins, string source)
    {
        u.Coins += coins;
        u.Earned += coins;
        u.Ledger.Add(new { id = u.Ledger.Count + 1, kind = "reward", description = source, amount = coins, source, createdAt = DateTimeOffset.UtcNow });
    }

    bool Debit(User u, int coins, string source)
    {
        if (u.Coins < coins)
            return false;
        u.Coins -= coins;
        u.Spent += coins;
        u.Ledger.Add(new { id = u.Ledger.Count + 1, kind = "purchase", description = source, amount = -coins, source = "purchase", createdAt = DateTimeOffset.UtcNow });
        return true;
    }

    static IResult Claimed(int coins, int totalClaims = 0) => Results.Json(new { coins, totalClaims });

    IEnumerable<(JsonNode Quest, string Period, int Progress)> Quests(User u) => Data["quests"]!.AsArray().Select(q =>
    {
        var period = (string?)q!["period"] == "daily" ? Day : Week;
        return (q, period, u.Metrics.GetValueOrDefault($"{q["metric"]}:{period}"));
    });

    public IResult Dashboard(User u) => Results.Json(new
    {
        clock = new { serverNow = DateTimeOffset.UtcNow, timezone = "UTC", resetHour = 0, nextDailyResetAt = DateTimeOffset.UtcNow.Date.AddDays(1), nextWeeklyResetAt = DateTime.Parse(Week).AddDays(7) },
        wallet = new { balance = u.Coins, lifetimeEarned = u.Earned, lifetimeSpent = u.Spent },
        daily = new { canClaim = !u.Claims.Contains("daily:" + Day), amount = Num("dailyReward") },
        dailyCombo = new { completed = DailyDone(u), required = Num("dailyCombo", "required"), rewardCoins = Num("dailyCombo", "rewardCoins"), ready = DailyDone(u) >= Num("dailyCombo", "required"), claimed = u.Claims.Contains("combo:" + Day) },
        weeklyChest = new { completed = u.Metrics.GetValueOrDefault("daily_claim:" + Week), required = Num("weeklyChest", "required"), rewardCoins = Num("weeklyChest", "rewardCoins"), ready = u.Metrics.GetValueOrDefault("daily_claim:" + Week) >= Num("weeklyChest", "required"), claimed = u.Claims.Contains("weekly:" + Week) },
        quests = Quests(u).Select(x => new
        {
            id = (string?)x.Quest["key"], key = (string?)x.Quest["key"], title = (string?)x.Quest["title"], titleEn = (string?)x.Quest["title"], period = (string?)x.Quest["period"], periodStart = x.Period,
            metric = (string?)x.Quest["metric"], progress = x.Progress, target = (int)x.Quest["target"]!, reward = (int)x.Quest["reward"]!,
            completed = x.Progress >= (int)x.Quest["target"]!, ready = x.Progress >= (int)x.Quest["target"]! && !u.Claims.Contains($"quest:{x.Quest["key"]}:{x.Period}"), claimed = u.Claims.Contains($"quest:{x.Quest["key"]}:{x.Period}")
        }),
        achievements = Data["achievements"]!.AsArray().Select(a => new
        {
            id = (string?)a!["key"], key = (string?)a["key"], title = (string?)a["title"], titleEn = (string?)a["title"], metric = (string?)a["metric"],
            completed = u.Metrics.GetValueOrDefault((string)a["metric"]!) >= (int)a["target"]!, unlocked = u.Metrics.GetValueOrDefault((string)a["metric"]!) >= (int)a["target"]!,
            ready = u.Metrics.GetValueOrDefault((string)a["metric"]!) >= (int)a["target"]! && !u.Claims.Contains("achievement:" + a["key"]), claimed = u.Claims.Contains("achievement:" + a["key"])
        }),
        seasons = new[] { Season(u) },
        leaderboard = Leaderboard(u),
        cosmetics = Data["cosmetics"]!.AsArray().Select(c => new { key = (string?)c!["key"], type = (string?)c["type"], title = (string?)c["title"], titleEn = (string?)c["title"], rarity = (string?)c["rarity"], equipped = u.Equipped == (string?)c["key"] }),
        inventory = u.Owned.Select(itemKey => new { itemKey, quantity = 1 }),
        shop = Data["shop"],
        activity = u.Ledger,
        transactions = u.Ledger,
        redemptions = u.Redemptions,
        gameAccounts = Accounts(u),
        wowCharacters = u.Wow.Select(WowCharacter),
        focusGame = new { options = Data["focusGames"], canChange = CanChangeFocus(u), reason = CanChangeFocus(u) ? null : "cooldown" }
    });

    // The season's tiers unlock by the coins the user earned; each unlocked tier is claimed once.
    object Season(User u)
    {
        var id = (string?)Data["season"]!["id"];
        var tiers = Data["season"]!["tiers"]!.AsArray().Select(t => new { tier = (int)t!["tier"]!, coinsRequired = (int)t["coinsRequired"]!, unlocked = u.Earned >= (int)t["coinsRequired"]!, claimed = u.Claims.Contains($"season:{id}:{t["tier"]}") }).ToList();
        return new
        {
            id, title = (string?)Data["season"]!["title"], titleEn = (string?)Data["season"]!["title"], coinsEarned = u.Earned,
            currentTier = tiers.Where(t => t.unlocked).Select(t => t.tier).DefaultIfEmpty(0).Max(), nextTierCoins = tiers.FirstOrDefault(t => !t.unlocked)?.coinsRequired ?? 0, tiers
        };
    }

    object Leaderboard(User u)
    {
        var ranked = users.Values.OrderByDescending(x => x.Earned).Select((x, i) => new { rank = i + 1, username = x.Username, coinsEarned = x.Earned, isMe = x == u }).ToList();
        return new { entries = ranked.Take(10), me = ranked.First(x => x.isMe) };
    }

    static bool CanChangeFocus(User u) => u.FocusChangedAt < DateTimeOffset.UtcNow.AddDays(-7);

    public IResult SetFocusGame(User u, JsonObject b)
    {
        var key = (string?)b["gameKey"];
        if (key is not null && !Data["focusGames"]!.AsArray().Any(g => (string?)g!["key"] == key))
            return Error(404, "game_not_found");
        if (!CanChangeFocus(u))
            return Error(409, "cooldown");
        u.FocusChangedAt = DateTimeOffset.UtcNow;
        return Ok();
    }

    int DailyDone(User u) => Quests(u).Count(x => (string?)x.Quest["period"] == "daily" && x.Progress >= (int)x.Quest["target"]!);

    public IResult Checkin(User u)
    {
        if (u.Claims.Add("checkin:" + Day))
            Count(u, "active_days");
        return Ok();
    }

    public IResult ClaimDaily(User u)
    {
        if (!u.Claims.Add("daily:" + Day))
            return Error(409, "already_claimed");
        Credit(u, Num("dailyReward"), "daily");
        Count(u, "daily_claim");
        return Claimed(Num("dailyReward"));
    }

    IResult ClaimQuests(User u, Func<JsonNode, string, bool> which)
    {
        var ready = Quests(u).Where(x => x.Progress >= (int)x.Quest["target"]! && which(x.Quest, x.Period) && !u.Claims.Contains($"quest:{x.Quest["key"]}:{x.Period}")).ToList();
        foreach (var (quest, period, _) in ready)
        {
            u.Claims.Add($"quest:{quest["key"]}:{period}");
            Credit(u, (int)quest["reward"]!, "quest");
            Count(u, "quests_claimed");
        }
        return Claimed(ready.Sum(x => (int)x.Quest["reward"]!), ready.Count);
    }

    // Claims every kind of reward the window counts as ready, each under its own claim's rule; each claim credits once.
    public IResult ClaimAll(User u)
    {
        int earned = u.Earned, credits = u.Ledger.Count;
        ClaimQuests(u, (_, _) => true);
        foreach (var a in Data["achievements"]!.AsArray())
            ClaimAchievement(u, new JsonObject { ["key"] = (string?)a!["key"] });
        ClaimCombo(u);
        WeeklyChest(u);
        foreach (var t in Data["season"]!["tiers"]!.AsArray())
            ClaimTier(u, (int)t!["tier"]!);
        return Claimed(u.Earned - earned, u.Ledger.Count - credits);
    }

    public IResult ClaimQuest(User u, JsonObject b)
    {
        var claimed = ClaimQuests(u, (q, period) => (string?)q["key"] == (string?)b["questKey"] && period == (string?)b["periodStart"]);
        return u.Claims.Contains($"quest:{b["questKey"]}:{b["periodStart"]}") ? claimed : Error(409, "quest_not_ready");
    }

    public IResult ClaimAchievement(User u, JsonObject b)
    {
        var a = Data["achievements"]!.AsArray().FirstOrDefault(x => (string?)x!["key"] == (string?)b["key"]);
        if (a is null)
            return Error(404, "achievement_not_found");
        if (u.Metrics.GetValueOrDefault((string)a["metric"]!) < (int)a["target"]! || !u.Claims.Add("achievement:" + a["key"]))
            return Error(409, "achievement_not_ready");
        Credit(u, (int)a["reward"]!, "achievement");
        Count(u, "achievements_claimed");
        return Claimed((int)a["reward"]!, 1);
    }

    public IResult ClaimCosmetic(User u, JsonObject b)
    {
        var c = Data["cosmetics"]!.AsArray().FirstOrDefault(x => (string?)x!["key"] == (string?)b["key"]);
        if (c is null)
            return Error(404, "item_not_found");
        if (u.Earned < (int)c["unlockCoins"]! || !u.Owned.Add((string)c["key"]!))
            return Error(409, "item_not_claimable");
        return Claimed(0, 1);
    }

    public IResult ClaimCombo(User u)
    {
        if (DailyDone(u) < Num("dailyCombo", "required") || !u.Claims.Add("combo:" + Day))
            return Error(409, "combo_not_ready");
        Credit(u, Num("dailyCombo", "rewardCoins"), "combo");
        return Claimed(Num("dailyCombo", "rewardCoins"), 1);
    }

    public IResult Purchase(User u, JsonObject b)
    {
        var item = Data["shop"]!.AsArray().FirstOrDefault(x => (string?)x!["id"] == (string?)b["itemId"]);
        if (item is null)
            return Error(404, "catalog_item_not_found");
        var recipient = (string?)b["recipientUsername"];
        if (recipient is not null && !users.ContainsKey(recipient))
            return Error(404, "recipient_not_found");
        var id = (string)item["id"]!;
        if ((string?)item["itemType"] == "cosmetic" && u.Owned.Contains(id))
            return Error(409, "item_ownership_conflict");
        if (!Debit(u, (int)item["priceCoins"]!, id))
            return Error(409, "insufficient_coins");
        (recipient is null ? u : users[recipient]).Owned.Add(id);
        Count(u, "shop_purchases");
        var redemption = new { itemName = (string?)item["name"], priceCoins = (int)item["priceCoins"]!, status = "delivered", digitalCode = (string?)item["itemType"] == "digital" ? NewCode() + "-" + NewCode() : null, recipientUsername = recipient, shippingSubmitted = false };
        u.Redemptions.Add(redemption);
        return Results.Json(redemption);
    }

    public IResult DailyChest(User u, JsonObject b)
    {
        if ((string?)b["chestId"] == (string?)Data["season"]!["id"])
            return ClaimTier(u, (int?)b["priceCoins"]);
        if ((string?)b["chestId"] != (string?)Data["dailyChest"]!["id"] || (int?)b["priceCoins"] != Num("dailyChest", "priceCoins"))
            return Error(404, "catalog_item_not_found");
        if (u.Claims.Contains("chest:" + Day))
            return Error(409, "chest_cooldown_not_elapsed");
        if (!Debit(u, Num("dailyChest", "priceCoins"), "daily-chest"))
            return Error(409, "insufficient_coins");
        u.Claims.Add("chest:" + Day);
        Credit(u, Num("dailyChest", "rewardCoins"), "chest");
        return Claimed(Num("dailyChest", "rewardCoins"), 1);
    }

    // The season tier's claim button sends the season's id and the tier through the daily chest call.
    IResult ClaimTier(User u, int? number)
    {
        var tier = Data["season"]!["tiers"]!.AsArray().FirstOrDefault(t => (int)t!["tier"]! == number);
        if (tier is null)
            return Error(404, "tier_not_found");
        if (u.Earned < (int)tier["coinsRequired"]!)
            return Error(409, "tier_locked");
        if (!u.Claims.Add($"season:{(string?)Data["season"]!["id"]}:{number}"))
            return Error(409, "already_claimed");
        Credit(u, (int)tier["rewardCoins"]!, "season");
        return Claimed((int)tier["rewardCoins"]!, 1);
    }

    public IResult WeeklyChest(User u)
    {
        if (u.Metrics.GetValueOrDefault("daily_claim:" + Week) < Num("weeklyChest", "required") || !u.Claims.Add("weekly:" + Week))
            return Error(409, "chest_cooldown_not_elapsed");
        Credit(u, Num("weeklyChest", "rewardCoins"), "chest");
        return Claimed(Num("weeklyChest", "rewardCoins"), 1);
    }

    public IResult Equip(User u, JsonObject b)
    {
        var id = (string?)b["itemId"];
        if (id is not null)
        {
            var item = Data["shop"]!.AsArray().Concat(Data["cosmetics"]!.AsArray()).FirstOrDefault(x => ((string?)x!["id"] ?? (string?)x["key"]) == id);
            if (item is null)
                return Error(404, "item_not_found");
            if (!u.Owned.Contains(id))
                return Error(409, "item_not_owned");
            if ((string?)item["itemType"] == "digital")
                return Error(400, "item_not_equippable");
        }
        u.Equipped = id;
        return Ok();
    }

    public object Accounts(User u) => u.Links.Select(l => new { provider = l.Provider, externalId = l.ExternalId, displayName = l.DisplayName, cs2Status = l.Provider == "steam" ? "public" : null });

    public IResult StartLink(User u, string provider, JsonObject b)
    {
        var riotId = ((string?)b["riotId"])?.Trim();
        if (riotId is null || !riotId.Contains('#'))
            return Error(400, "invalid_riot_id");
        if (provider == "league_of_legends" && !Data["lolPlatforms"]!.AsArray().Any(p => (string?)p == (string?)b["platform"]))
            return Error(400, "invalid_platform");
        if (users.Values.Any(x => x != u && x.Links.Any(l => l.Provider == provider && l.ExternalId == riotId.ToLowerInvariant())))
            return Error(409, "account_already_linked");
        var expires = DateTimeOffset.UtcNow.AddMinutes(10);
        u.Challenges[provider] = (riotId, expires);
        return Results.Json(new { displayName = riotId, iconId = RandomNumberGenerator.GetInt32(1, 29), expiresAt = expires });
    }

    public IResult VerifyLink(User u, string provider)
    {
        if (!u.Challenges.Remove(provider, out var challenge))
            return Error(404, "challenge_not_found");
        if (challenge.Expires < DateTimeOffset.UtcNow)
            return Error(410, "challenge_expired");
        u.Links.RemoveAll(l => l.Provider == provider);
        u.Links.Add((provider, challenge.RiotId.ToLowerInvariant(), challenge.RiotId));
        return Ok();
    }

    public IResult Unlink(User u, params string[] providers) => u.Links.RemoveAll(l => providers.Contains(l.Provider)) > 0 ? Ok() : Error(404, "account_not_found");

    static object WowCharacter((string Region, string Realm, string Name) c) => new
    {
        id = $"{c.Region}/{c.Realm}/{c.Name}".ToLowerInvariant(), displayName = $"{c.Name}-{c.Realm}", profileUrl = $"https://raider.io/characters/{c.Region}/{c.Realm}/{c.Name}"
    };

    public IResult StartWowLink(User u, JsonObject b)
    {
        var (region, realm, name) = (((string?)b["region"])?.ToLowerInvariant(), ((string?)b["realm"])?.Trim(), ((string?)b["name"])?.Trim());
        if (!Data["wowRegions"]!.AsArray().Any(r => (string?)r == region))
            return Error(400, "invalid_region");
        if (string.IsNullOrEmpty(realm) || string.IsNullOrEmpty(name))
            return Error(400, "invalid_character");
        if (u.Wow.Any(c => c.Region == region && c.Realm.Equals(realm, StringComparison.OrdinalIgnoreCase) && c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
            return Error(409, "character_already_saved");
        if (u.Wow.Count >= 5)
            return Error(409, "character_limit_reached");
        u.WowChallenge = (region!, realm, name, DateTimeOffset.UtcNow.AddMinutes(10));
        return Results.Json(WowCharacter((region!, realm, name)));
    }

    public IResult VerifyWowLink(User u)
    {
        if (u.WowChallenge is not { } challenge || challenge.Expires < DateTimeOffset.UtcNow)
            return Error(410, "wow_challenge_expired");
        u.WowChallenge = null;
        u.Wow.Add((challenge.Region, challenge.Realm, challenge.Name));
        return Results.Json(WowCharacter((challenge.Region, challenge.Realm, challenge.Name)));
    }

    public IResult RefreshWow(User u, JsonObject b) =>
        u.Wow.FirstOrDefault(c => $"{c.Name}-{c.Realm}" == (string?)b["name"]) is { Name: not null } c ? Results.Json(WowCharacter(c)) : Error(404, "account_not_found");

    public IResult SteamLink(HttpContext c, User u)
    {
        u.SteamState = NewToken(16);
        var back = $"{c.Request.Scheme}://{c.Request.Host}/api/v1/linked-accounts/steam/callback?state={u.SteamState}";
        return Results.Json(new { url = "https://steamcommunity.com/openid/login?openid.mode=checkid_setup&openid.return_to=" + Uri.EscapeDataString(back) });
    }

    // Where Steam's OpenID login sends the browser back: openid.claimed_id ends with the SteamID64.
    public IResult SteamCallback(string state, string claimedId)
    {
        lock (sync)
        {
            if (users.Values.FirstOrDefault(u => u.SteamState == state) is not { } user)
                return Error(404, "challenge_not_found");
            var steamId = claimedId[(claimedId.LastIndexOf('/') + 1)..];
            user.SteamState = null;
            user.Links.RemoveAll(l => l.Provider == "steam");
            user.Links.Add(("steam", steamId, steamId));
            return Ok();
        }
    }

    object Details(Lobby l) => new
    {
        id = l.Id, code = l.Code, ownerId = l.Owner.Id, gameId = l.GameId, capacity = l.Capacity, isPublic = l.IsPublic,
        members = l.Members.Select(m => new { memberId = m.Id, username = m.Username })
    };

    object Config(Lobby l, User u) => new
    {
        endpointHost = EdgeHost, endpointPort = 51821, serverPublicKey, address = $"10.77.{l.Number % 250}.{l.Members.IndexOf(u) + 2}/24",
        allowedIps = $"10.77.{l.Number % 250}.0/24", mtu = 1380, persistentKeepalive = 25
    };

    Lobby? LobbyOf(User u) => lobbies.FirstOrDefault(l => l.Members.Contains(u));

    void Leave(User u)
    {
        if (LobbyOf(u) is not { } lobby)
            return;
        lobby.Members.Remove(u);
        if (lobby.Owner == u)
            lobbies.Remove(lobby);
    }

    public IResult CreateLobby(User u, JsonObject b)
    {
        var gameId = (string?)b["lobbyId"];
        if (!Data["games"]!.AsArray().Any(g => (string?)g!["id"] == gameId))
            return Error(404, "server_unavailable");
        var capacity = (int?)b["capacity"] ?? 8;
        if (capacity is < 2 or > 16)
            return Error(400, "invalid_capacity");
        var key = (string?)b["publicKey"];
        if (key is not null && !IsPublicKey(key))
            return Error(400, "validation_failed");
        Leave(u);
        var lobby = new Lobby { Number = nextLobby++, GameId = gameId!, Owner = u, Capacity = capacity, IsPublic = (bool?)b["isPublic"] ?? false };
        lobby.Members.Add(u);
        lobbies.Add(lobby);
        Count(u, "lobbies_created");
        return Results.Json(new { lobby = Details(lobby), config = key is null ? null : Config(lobby, u) });
    }

    public IResult JoinLobby(User u, JsonObject b)
    {
        var code = (string?)b["code"];
        var lobby = lobbies.FirstOrDefault(l => code is not null ? l.Code.Equals(code, StringComparison.OrdinalIgnoreCase) : l.Id == (string?)b["lobbyId"]);
        if (lobby is null)
            return Error(404, "lobby_not_found");
        if (!IsPublicKey((string?)b["publicKey"]))
            return Error(400, "validation_failed");
        if (lobby.Bans.ContainsKey(u))
            return Error(403, "banned");
        if (!lobby.Members.Contains(u))
        {
            if (lobby.Members.Count >= lobby.Capacity)
                return Error(409, "lobby_full");
            Leave(u);
            lobby.Members.Add(u);
            Count(u, "lobbies_joined");
        }
        return Results.Json(new { lobby = Details(lobby), config = Config(lobby, u) });
    }

    public IResult FindLobby(JsonObject b) =>
        lobbies.FirstOrDefault(l => l.Id == (string?)b["lobbyId"]) is { } lobby ? Results.Json(new { lobby = Details(lobby) }) : Error(404, "lobby_not_found");

    public IResult EditLobby(User u, JsonObject b) =>
        LobbyOf(u) is { } lobby && lobby.Id == (string?)b["lobbyId"] ? Results.Json(new { lobby = Details(lobby) }) : Error(404, "lobby_not_found");

    public IResult Visibility(User u, JsonObject b) => OwnerAction(u, lobby =>
    {
        lobby.IsPublic = (bool?)b["isPublic"] ?? lobby.IsPublic;
        return Results.Json(new { lobby = Details(lobby) });
    });

    public IResult NewLobbyCode(User u) => OwnerAction(u, lobby =>
    {
        lobby.Code = NewCode();
        return Results.Json(new { lobby = Details(lobby) });
    });

    public IResult CurrentLobby(User u) => Results.Json(new { lobby = LobbyOf(u) is { } lobby ? Details(lobby) : null });

    public IResult LeaveLobby(User u)
    {
        if (LobbyOf(u) is null)
            return Error(404, "not_in_lobby");
        Leave(u);
        return Ok();
    }

    public IResult SearchLobbies(string? search)
    {
        lock (sync)
            return Results.Json(new
            {
                lobbies = lobbies.Where(l => l.IsPublic && (string.IsNullOrWhiteSpace(search) || l.GameId.Contains(search, StringComparison.OrdinalIgnoreCase) || l.Owner.Username.Contains(search, StringComparison.OrdinalIgnoreCase)))
                    .Select(l => new { id = l.Id, gameId = l.GameId, owner = l.Owner.Username, members = l.Members.Count, capacity = l.Capacity })
            });
    }

    public IResult LookupLobby(string id)
    {
        lock (sync)
            return lobbies.FirstOrDefault(l => l.Id == id || l.Code.Equals(id, StringComparison.OrdinalIgnoreCase)) is { } lobby ? Results.Json(Details(lobby)) : Error(404, "lobby_not_found");
    }

    IResult OwnerAction(User u, Func<Lobby, IResult> action) =>
        LobbyOf(u) is not { } lobby ? Error(404, "not_in_lobby") : lobby.Owner != u ? Error(403, "not_lobby_owner") : action(lobby);

    public IResult MemberAction(User u, JsonObject b, string action) => OwnerAction(u, lobby =>
    {
        if (lobby.Members.FirstOrDefault(m => m.Id == (string?)b["memberId"] && m != u) is not { } member)
            return Error(404, "member_not_found");
        if (action == "transfer")
            lobby.Owner = member;
        else
        {
            lobby.Members.Remove(member);
            if (action == "ban")
                lobby.Bans[member] = DateTimeOffset.UtcNow;
        }
        return Results.Json(new { lobby = Details(lobby) });
    });

    public IResult Bans(User u) => OwnerAction(u, lobby => Results.Json(new { bans = lobby.Bans.Select(x => new { userId = x.Key.Id, username = x.Key.Username, createdAt = x.Value }) }));

    public IResult Unban(User u, JsonObject b) => OwnerAction(u, lobby =>
        lobby.Bans.Keys.FirstOrDefault(x => x.Id == (string?)b["userId"]) is { } banned && lobby.Bans.Remove(banned) ? Ok() : Error(404, "member_not_found"));

    public IResult SubmitRequest(User u, JsonObject b)
    {
        var names = b["names"]?.AsArray().Select(n => (string?)n).OfType<string>().ToList() ?? [];
        if (names.Count == 0)
            return Error(400, "validation_failed");
        var createdAt = DateTimeOffset.UtcNow;
        u.Requests.AddRange(names.Select(name => ((string?)b["type"] ?? "auto", name, createdAt)));
        return Results.Json(new { createdAt }, statusCode: 201);
    }
}
