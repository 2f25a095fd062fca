namespace Resources
{
  partial class StringTable
  {
    public static string GetString6506()
    {
      return ("network.bound_connect_failed");
    }

    public static string Bvf()
    {
      return ("Content-Length");
    }

    public static string GetString6534()
    {
      return ("api/v1/applications");
    }

    public static string IdsSeparator()
    {
      return (",");
    }

    public static string GetString6535()
    {
      return ("api/v1/images/");
    }

    public static string GetString6536()
    {
      return ("?ids=");
    }

    public static string NamesToCheckValue()
    {
      return ("windows");
    }

    public static string GetString6537()
    {
      return ("api/v1/app/version?platform=");
    }

    public static string GetString6543()
    {
      return ("api/v1/game-requests");
    }

    public static string GetString6538()
    {
      return ("api/v1/blocklists");
    }

    public static string GetString6539()
    {
      return ("gzip");
    }

    public static string GetString6540()
    {
      return ("If-None-Match");
    }

    public static string GetString6541()
    {
      return ("api/v1/diagnostics/endpoints");
    }

    public static string GetString6542()
    {
      return ("api/v1/linked-accounts");
    }

    public static string KeyFileName()
    {
      return ("device.key");
    }

    public static string KeyEntropyText()
    {
      return ("Nordevio.RequestSigner.v1");
    }

    public static string KeyProtectionFailedMessage()
    {
      return ("The request signing key could not be protected for this Windows user.");
    }

    public static string SignerLogSource()
    {
      return ("security");
    }

    public static string KeyUnreadableEvent()
    {
      return ("signer.key_unreadable");
    }

    public static string KeyUnreadableDetail()
    {
      return ("stored signing key could not be decrypted; a new key will be created");
    }

    public static string KeyLoadFailedEvent()
    {
      return ("signer.key_load_failed");
    }

    public static string PathRoot()
    {
      return ("/");
    }

    public static string DeviceIdHeader()
    {
      return ("X-Nordevio-Device-Id");
    }

    public static string TimestampHeader()
    {
      return ("X-Nordevio-Timestamp");
    }

    public static string NonceHeader()
    {
      return ("X-Nordevio-Nonce");
    }

    public static string SignatureHeader()
    {
      return ("X-Nordevio-Signature");
    }

    public static string BlE()
    {
      return ("api/v1/lobbies?search=");
    }

    public static string Ble()
    {
      return ("api/v1/lobbies");
    }

    public static string BlF()
    {
      return ("api/v1/lobbies/find");
    }

    public static string Blf()
    {
      return ("lobbyId");
    }

    public static string BlG()
    {
      return ("api/v1/lobbies/create");
    }

    public static string Blg()
    {
      return ("api/v1/lobbies/edit");
    }

    public static string BlH()
    {
      return ("api/v1/lobbies/current");
    }

    public static string Blh()
    {
      return ("api/v1/lobbies/visibility");
    }

    public static string aSs()
    {
      return ("isPublic");
    }

    public static string BlI()
    {
      return ("api/v1/lobbies/lookup?id=");
    }

    public static string DnsCacheFileName()
    {
      return ("dns-cache.json");
    }

    public static string DnsLogCategory()
    {
      return ("dns");
    }

    public static string PersistedDnsLogEvent()
    {
      return ("dns.persisted_fallback");
    }

    public static string GetString6501()
    {
      return ("host=");
    }

    public static string PersistentDnsHost()
    {
      return ("nordevio.example");
    }

    public static string PersistentDnsHostSuffix()
    {
      return (".nordevio.example");
    }

    public static string GamesUrl()
    {
      return ("api/v1/games");
    }

    public static string AchievementsUrl()
    {
      return ("api/v1/achievements");
    }

    public static string IpInfoUrl()
    {
      return ("api/v1/network/ip");
    }

    public static string ConnectionTokenUrl()
    {
      return ("api/v1/connection-token");
    }

    public static string ServerDetailsUrl()
    {
      return ("api/v1/servers/");
    }

    public static string ExcludeServersQuery()
    {
      return ("?exclude=");
    }

    public static string NotificationsUrl()
    {
      return ("api/v1/notifications");
    }

    public static string ReferralInfoUrl()
    {
      return ("api/v1/referrals");
    }

    public static string AppSettingsUrl()
    {
      return ("api/v1/settings");
    }

    public static string ServerListUrl()
    {
      return ("api/v1/servers");
    }

    public static string ApiBaseUrl()
    {
      return ("https://api.nordevio.example/");
    }

    public static string ApiUrlVariable()
    {
      return ("NORDEVIO_API_URL");
    }

    public static string ApiMirrorHosts()
    {
      return ("api2.nordevio.example");
    }

    public static string BearerScheme()
    {
      return ("Bearer");
    }

    public static string StatusPath()
    {
      return ("api/v1/status");
    }

    public static string LoginPath()
    {
      return ("api/v1/auth/login");
    }

    public static string RefreshPath()
    {
      return ("api/v1/auth/refresh");
    }

    public static string DevicesPath()
    {
      return ("api/v1/devices");
    }

    public static string AccessPath()
    {
      return ("api/v1/subscription/status");
    }

    public static string ConnectionSettingsPath()
    {
      return ("api/v1/connection/settings");
    }

    public static string DnsRegionPath()
    {
      return ("api/v1/dns/region");
    }

    public static string NetworkScoresPath()
    {
      return ("api/v1/network/scores?gameId=");
    }

    public static string NetworkScoresTokenQuery()
    {
      return ("&token=");
    }

    public static string SessionPath()
    {
      return ("api/v1/session");
    }

    public static string SessionHeartbeatPath()
    {
      return ("api/v1/session/heartbeat");
    }

    public static string SessionEndPath()
    {
      return ("api/v1/session/end");
    }

    public static string PlexaExitsPath()
    {
      return ("api/v1/plexa/exits");
    }

    public static string PlexaGrantPath()
    {
      return ("api/v1/plexa/grant");
    }

    public static string PlexaReportPath()
    {
      return ("api/v1/plexa/report");
    }

    public static string EventsPath()
    {
      return ("api/v1/events");
    }

    public static string TelemetryPath()
    {
      return ("api/v1/telemetry");
    }

    public static string ReportsPath()
    {
      return ("api/v1/reports");
    }

    public static string RatingPath()
    {
      return ("api/v1/reports/rating");
    }

    public static string CheckinPath()
    {
      return ("api/v1/rewards/checkin");
    }

    public static string QuestClaimPath()
    {
      return ("api/v1/rewards/quest/claim");
    }

    public static string ClaimAllPath()
    {
      return ("api/v1/rewards/claim");
    }

    public static string DailyClaimPath()
    {
      return ("api/v1/rewards/daily/claim");
    }

    public static string AchievementClaimPath()
    {
      return ("api/v1/rewards/achievement/claim");
    }

    public static string CosmeticClaimPath()
    {
      return ("api/v1/rewards/cosmetic/claim");
    }

    public static string ComboClaimPath()
    {
      return ("api/v1/rewards/combo/claim");
    }

    public static string FocusGamePath()
    {
      return ("api/v1/rewards/focus-game");
    }

    public static string ShopPurchasePath()
    {
      return ("api/v1/shop/purchase");
    }

    public static string DailyChestPath()
    {
      return ("api/v1/shop/chest/daily");
    }

    public static string WeeklyChestPath()
    {
      return ("api/v1/shop/chest/weekly");
    }

    public static string EquipPath()
    {
      return ("api/v1/inventory/equip");
    }

    public static string RiotStartPath()
    {
      return ("api/v1/linked-accounts/riot/start");
    }

    public static string RiotVerifyPath()
    {
      return ("api/v1/linked-accounts/riot/verify");
    }

    public static string RiotUnlinkPath()
    {
      return ("api/v1/linked-accounts/riot/unlink");
    }

    public static string LolStartPath()
    {
      return ("api/v1/linked-accounts/lol/start");
    }

    public static string LolVerifyPath()
    {
      return ("api/v1/linked-accounts/lol/verify");
    }

    public static string SteamLinkPath()
    {
      return ("api/v1/linked-accounts/steam/link");
    }

    public static string SteamUnlinkPath()
    {
      return ("api/v1/linked-accounts/steam/unlink");
    }

    public static string WowStartPath()
    {
      return ("api/v1/linked-accounts/wow/start");
    }

    public static string WowVerifyPath()
    {
      return ("api/v1/linked-accounts/wow/verify");
    }

    public static string WowRefreshPath()
    {
      return ("api/v1/linked-accounts/wow/refresh");
    }

    public static string LobbyJoinPath()
    {
      return ("api/v1/lobbies/join");
    }

    public static string LobbyLeavePath()
    {
      return ("api/v1/lobbies/leave");
    }

    public static string LobbyBansPath()
    {
      return ("api/v1/lobbies/bans");
    }

    public static string LobbyCodePath()
    {
      return ("api/v1/lobbies/code");
    }

    public static string LobbyKickPath()
    {
      return ("api/v1/lobbies/kick");
    }

    public static string LobbyBanPath()
    {
      return ("api/v1/lobbies/ban");
    }

    public static string LobbyUnbanPath()
    {
      return ("api/v1/lobbies/unban");
    }

    public static string LobbyTransferPath()
    {
      return ("api/v1/lobbies/transfer");
    }
  }
}
