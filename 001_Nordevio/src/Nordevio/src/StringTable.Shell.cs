namespace Resources
{
  partial class StringTable
  {
    public static string BalanceNumberFormat()
    {
      return ("N0");
    }

    public static string CoinSuffix()
    {
      return (" سکه");
    }

    public static string MainLogCategory()
    {
      return ("servers");
    }

    public static string GetString6219()
    {
      return ("profile.balance_refresh_failed");
    }

    public static string EngineListKey()
    {
      return ("servers");
    }

    public static string GetString6220()
    {
      return ("catalog.servers_loaded");
    }

    public static string LoadedServersPrefix()
    {
      return ("count=");
    }

    public static string GetString6221()
    {
      return (" silent=");
    }

    public static string AccessLogCategory()
    {
      return ("auth");
    }

    public static string GetString6222()
    {
      return ("access.unauthorized_while_connected");
    }

    public static string RefreshInTextKey()
    {
      return ("Refresh in");
    }

    public static string SecondsSuffix()
    {
      return ("s");
    }

    public static string VlanLogCategory()
    {
      return ("vlan");
    }

    public static string GetString6223()
    {
      return ("vlan.lobbies_load_failed");
    }

    public static string GetString6224()
    {
      return ("Reinstall WireSock now? Any active connection will be closed while the installer runs.");
    }

    public static string WireSockReinstallTitle()
    {
      return ("Reinstall WireSock");
    }

    public static string ReinstallingStatusText()
    {
      return ("Reinstalling…");
    }

    public static string ReinstallingDetailText()
    {
      return ("Downloading and running the WireSock installer.");
    }

    public static string GetString6225()
    {
      return ("WireSock was installed. Restart Windows to finish the setup.");
    }

    public static string UnknownVersionText()
    {
      return ("unknown version");
    }

    public static string GetString6226()
    {
      return ("version ");
    }

    public static string GetString6227()
    {
      return ("WireSock was reinstalled successfully: ");
    }

    public static string InstallNotDetectedMessage()
    {
      return ("The installer finished, but WireSock was not detected. Try again or install it manually.");
    }

    public static string GetString6228()
    {
      return ("The WireSock installer failed (exit code ");
    }

    public static string ExitCodeSuffix()
    {
      return (").");
    }

    public static string ElevationDeclinedMessage()
    {
      return ("Administrator permission is needed to install WireSock.");
    }

    public static string GetString6229()
    {
      return ("session.ended");
    }

    public static string GetString6230()
    {
      return ("session.end_failed");
    }

    public static string ec()
    {
      return ("details");
    }

    public static string LoadCachedString1080()
    {
      return ("reward");
    }

    public static string gV()
    {
      return ("download");
    }

    public static string aSY()
    {
      return ("apps");
    }

    public static string LoadCachedString740()
    {
      return ("• ");
    }

    public static string aJF()
    {
      return ("Unknown");
    }

    public static string ajc()
    {
      return ("System DNS");
    }

    public static string LoadCachedString1063()
    {
      return ("title");
    }

    public static string LoadCachedString1064()
    {
      return ("theme");
    }

    public static string BFC()
    {
      return ("link_steam");
    }

    public static string Lv()
    {
      return ("steam");
    }

    public static string BFc()
    {
      return ("private");
    }

    public static string BFD()
    {
      return ("https://steamcommunity.com/my/edit/settings");
    }

    public static string BFd()
    {
      return ("steam.privacy_link_failed");
    }

    public static string ev()
    {
      return ("Download mode");
    }

    public static string Bvc()
    {
      return ("discord.presence_update_failed");
    }

    public static string BFi()
    {
      return ("Peak: ");
    }

    public static string eB()
    {
      return ("↓ ");
    }

    public static string eb()
    {
      return ("   ↑ ");
    }

    public static string BFJ()
    {
      return ("report.copy_failed");
    }

    public static string BvE()
    {
      return ("login.request_sent");
    }

    public static string Bve()
    {
      return ("login.response_received");
    }

    public static string BvF()
    {
      return ("login.session_applied");
    }

    public static string AppsCacheKey()
    {
      return ("apps");
    }

    public static string AppsLoadedText()
    {
      return ("catalog.apps_loaded");
    }

    public static string CountLabelText()
    {
      return ("count=");
    }

    public static string GamesLoadedText()
    {
      return ("catalog.games_loaded");
    }

    public static string CatalogLoadFailedText()
    {
      return ("catalog.load_failed");
    }

    public static string GamesStatusLabel()
    {
      return ("games=");
    }

    public static string SuccessStatusText()
    {
      return ("ok");
    }

    public static string ServersStatusLabel()
    {
      return (" apps=");
    }

    public static string CatalogUnavailableMessage()
    {
      return ("Could not load the list of games and apps. Check your connection and try again.");
    }

    public static string WarningTitle()
    {
      return ("Warning");
    }

    public static string CatalogErrorLogText()
    {
      return ("catalog.load_error");
    }

    public static string CatalogErrorMessage()
    {
      return ("Something went wrong while loading games and apps. Please try again.");
    }

    public static string NetworkLogCategory()
    {
      return ("servers");
    }

    public static string NetworkScoresErrorText()
    {
      return ("network.scores_load_failed");
    }

    public static string ServerUsersRefreshedText()
    {
      return ("servers.users_refreshed");
    }

    public static string ServerUsersErrorText()
    {
      return ("servers.users_refresh_failed");
    }

    public static string LoadCachedString742()
    {
      return ("Health report saved to:\n");
    }

    public static string LoadCachedString743()
    {
      return ("Health report");
    }

    public static string LoadCachedString745()
    {
      return ("health.report_failed");
    }

    public static string LoadCachedString746()
    {
      return ("Could not create the health report.");
    }

    public static string LoadCachedString747()
    {
      return ("Health report");
    }

    public static string LoadCachedString751()
    {
      return ("Site routing is off while the Plexa engine is selected.");
    }

    public static string SettingsLogSource()
    {
      return ("settings");
    }

    public static string SettingsSaveFailed()
    {
      return ("settings.save_failed");
    }

    public static string BanDateFormat()
    {
      return ("yyyy-MM-dd HH:mm");
    }

    public static string UnbanText()
    {
      return ("Unban");
    }

    public static string BanButtonStyleKey()
    {
      return ("VlanUnbanButtonStyle");
    }

    public static string LobbyCodeTag()
    {
      return ("code");
    }

    public static string DefaultTitle()
    {
      return ("hotspot");
    }

    public static string DefaultRegionText()
    {
      return ("auto");
    }

    public static string DefaultUpdateUrl()
    {
      return ("ping");
    }

    public static string RegionLabelText()
    {
      return ("internet");
    }

    public static string ProtocolLabelText()
    {
      return ("ICMP");
    }

    public static string PortLabelText()
    {
      return ("Gateway");
    }

    public static string DnsLabelText()
    {
      return ("Cloudflare");
    }

    public static string MtuLabelText()
    {
      return ("cloudflare");
    }

    public static string DefaultAppNameText()
    {
      return ("daily");
    }

    public static string LogSource()
    {
      return ("ui");
    }

    public static string WindowCreatedMessage()
    {
      return ("window.created");
    }

    public static string SidebarUserCardToolTip()
    {
      return ("Profile");
    }

    public static string ToolTipStyleKey()
    {
      return ("SidebarToolTipStyle");
    }

    public static string RegisterUrl()
    {
      return ("https://nordevio.example/register");
    }

    public static string ForgotPasswordUrl()
    {
      return ("https://nordevio.example/forgot-password");
    }

    public static string OpenLinkFailedMessage()
    {
      return ("Could not open the link. Please open it in your browser.");
    }

    public static string DiagnosticsDialogFailedMessage()
    {
      return ("diagnostics.dialog_failed");
    }

    public static string ServerStatusUrl()
    {
      return ("https://nordevio.example/status");
    }

    public static string ServerStatusLogSource()
    {
      return ("ui");
    }

    public static string ServerStatusOpenFailedMessage()
    {
      return ("status.open_failed");
    }

    public static string ReferralLinkMissingMessage()
    {
      return ("Your referral link is not available yet.");
    }

    public static string ReferralLinkCopiedMessage()
    {
      return ("Referral link copied.");
    }

    public static string ReferralLinkCopyFailedMessage()
    {
      return ("Could not copy the link. Please try again.");
    }

    public static string LoadCachedString1041()
    {
      return ("#7F9698");
    }

    public static string oK()
    {
      return ("#22D3EE");
    }

    public static string LoadCachedString998()
    {
      return ("دریافت شد");
    }

    public static string oL()
    {
      return ("دریافت");
    }

    public static string ok()
    {
      return ("در حال انجام");
    }

    public static string ol()
    {
      return ("از طریق ");
    }

    public static string ky()
    {
      return ("پیشرفت: ");
    }

    public static string LoadCachedString1002()
    {
      return (" / ");
    }

    public static string kZ()
    {
      return (" • جایزه: ");
    }

    public static string oM()
    {
      return ("any");
    }

    public static string oN()
    {
      return ("انجام حداقل ");
    }

    public static string on()
    {
      return (" مورد از موارد زیر:");
    }

    public static string om()
    {
      return ("انجام همه موارد زیر:");
    }

    public static string oO()
    {
      return ("• ");
    }

    public static string op()
    {
      return ("#0E1C20");
    }

    public static string oP()
    {
      return ("#10302A");
    }

    public static string oo()
    {
      return ("#0F2227");
    }

    public static string oQ()
    {
      return ("#34D399");
    }

    public static string LD()
    {
      return ("#1E3A40");
    }

    public static string oq()
    {
      return ("NavButtonForegroundBrush");
    }

    public static string oR()
    {
      return (".tmp");
    }

    public static string @or()
    {
      return ("*.log");
    }

    public static string oS()
    {
      return ("sessions");
    }

    public static string os()
    {
      return ("*.log");
    }

    public static string oT()
    {
      return ("sessions/");
    }

    public static string asv()
    {
      return ("auth");
    }

    public static string BfG()
    {
      return ("auth.device_register_started");
    }

    public static string Bfg()
    {
      return ("auth.device_registered");
    }

    public static string BfH()
    {
      return ("auth.session_saved");
    }

    public static string Bfh()
    {
      return ("auth.profile_loaded");
    }

    public static string BfI()
    {
      return ("auth.dashboard_ready");
    }

    public static string Bfi()
    {
      return ("auth.connection_token_failed");
    }

    public static string Bfj()
    {
      return ("vlan.lobby_status_failed");
    }

    public static string aij()
    {
      return ("Are you sure you want to disconnect?");
    }

    public static string dW()
    {
      return ("Disconnect");
    }

    public static string BHs()
    {
      return ("auth.refresh_rejected");
    }

    public static string BHT()
    {
      return ("auth.refresh_failed");
    }

    public static string BfB()
    {
      return ("Unknown adapter");
    }

    public static string aEU()
    {
      return ("Detecting provider…");
    }

    public static string BHt()
    {
      return ("ISP: ");
    }

    public static string aJj()
    {
      return ("Provider unavailable");
    }

    public static string BHU()
    {
      return ("catalog.apps_loaded");
    }

    public static string aVX()
    {
      return ("count=");
    }

    public static string BHu()
    {
      return ("startup.load_failed");
    }

    public static string BHV()
    {
      return ("accounts.load_failed");
    }

    public static string ain()
    {
      return ("You already sent a request in the last 24 hours.");
    }

    public static string BHv()
    {
      return ("requests.load_failed");
    }

    public static string aio()
    {
      return ("Could not load your requests.");
    }

    public static string BgU()
    {
      return ("vlan.bans_load_failed");
    }

    public static string ahR()
    {
      return ("Enter your username and password.");
    }

    public static string bubd()
    {
      return ("auth");
    }

    public static string bfwem()
    {
      return ("auth.login_fallback");
    }

    public static string Bgu()
    {
      return ("window.closed");
    }

    public static string ahn()
    {
      return ("Online");
    }

    public static string aho()
    {
      return ("Offline");
    }

    public static string ahp()
    {
      return ("Signing in…");
    }

    public static string og()
    {
      return ("ui");
    }
  }
}
