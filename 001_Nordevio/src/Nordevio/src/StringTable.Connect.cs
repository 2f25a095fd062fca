namespace Resources
{
  partial class StringTable
  {
    public static string Gh()
    {
      return ("Apps");
    }

    public static string Rk()
    {
      return ("^(\\d{4}-\\d{2}-\\d{2} \\d{2}:\\d{2}:\\d{2}\\.\\d{3} [+-]\\d{2}:\\d{2})");
    }

    public static string dx()
    {
      return ("App");
    }

    public static string ClientVersion()
    {
      return ("2.0.0.0");
    }

    public static string ReportActionValue()
    {
      return ("session_report");
    }

    public static string SwitchStatusTitle()
    {
      return ("Switching server");
    }

    public static string GetString6420()
    {
      return ("Moving to ");
    }

    public static string SwitchStatusSuffix()
    {
      return ("…");
    }

    public static string MissingSessionMessage()
    {
      return ("The server did not return a session.");
    }

    public static string SwitchSucceededDetail()
    {
      return ("Switched to a better server.");
    }

    public static string GetString6421()
    {
      return ("tunnel.switch_succeeded");
    }

    public static string GetString6422()
    {
      return ("tunnel.switch_failed");
    }

    public static string SwitchFailedTitle()
    {
      return ("Switch failed");
    }

    public static string SwitchFailedDetail()
    {
      return ("Could not switch servers. Please connect again.");
    }

    public static string ConnectingProgressText()
    {
      return ("Connecting…");
    }

    public static string ConnectedBrowseText()
    {
      return ("Browse servers");
    }

    public static string GlobalServerMode()
    {
      return ("global");
    }

    public static string GlobalServerLabel()
    {
      return ("All traffic");
    }

    public static string TransportLabelAlternate()
    {
      return ("WireSock");
    }

    public static string TransportLabelTcpFallback()
    {
      return ("WireGuard (TCP)");
    }

    public static string TransportLabelPrimary()
    {
      return ("WireGuard (UDP)");
    }

    public static string ProfileNameNative()
    {
      return ("wireguard-nt");
    }

    public static string ProfileNameAlternate()
    {
      return ("wiresock");
    }

    public static string SessionStartLogText()
    {
      return ("Session started");
    }

    public static string HealthyStatusText()
    {
      return ("Healthy");
    }

    public static string SessionEndLogText()
    {
      return ("Session ended");
    }

    public static string SpeedUnitSuffix()
    {
      return (" Mbps");
    }

    public static string GameGroupKind()
    {
      return ("Game");
    }

    public static string LoadCachedString727()
    {
      return ("App");
    }

    public static string LoadCachedString728()
    {
      return ("traffic");
    }

    public static string LoadCachedString729()
    {
      return ("traffic.session_summary");
    }

    public static string LoadCachedString730()
    {
      return ("sources=");
    }

    public static string LoadCachedString731()
    {
      return (" receivedBytes=");
    }

    public static string LoadCachedString733()
    {
      return (" sentBytes=");
    }

    public static string NoTrafficSourcesText()
    {
      return ("No game or app is selected, so there is no traffic to show.");
    }

    public static string LoadCachedString734()
    {
      return ("Waiting for traffic…");
    }

    public static string pG()
    {
      return (" server=");
    }

    public static string GetString6478()
    {
      return ("servers.test_cancel_requested");
    }

    public static string GetString6479()
    {
      return ("running=");
    }

    public static string akf()
    {
      return ("Stopping tests…");
    }

    public static string GetString6480()
    {
      return ("Stopping tests");
    }

    public static string akg()
    {
      return ("Waiting for the server tests to finish…");
    }

    public static string uY()
    {
      return ("حساب Steam شما با موفقیت متصل شد.");
    }

    public static string GetString6481()
    {
      return ("steam.link_poll_failed");
    }

    public static string LoadCachedString744()
    {
      return ("tunnel");
    }

    public static string TestStoppingText()
    {
      return ("Stopping…");
    }

    public static string TestWhileConnectedText()
    {
      return ("Disconnect first to test the servers.");
    }

    public static string TestingCountPrefix()
    {
      return ("Testing servers: ");
    }

    public static string TestingPrefix()
    {
      return ("Testing ");
    }

    public static string CountSeparator()
    {
      return ("/");
    }

    public static string TestingSuffix()
    {
      return (")…");
    }

    public static string GetString6423()
    {
      return ("Test stopped: ");
    }

    public static string GetString6424()
    {
      return (" servers tested.");
    }

    public static string GetString6425()
    {
      return ("Done: ");
    }

    public static string GetString6426()
    {
      return (" servers tested. Best: ");
    }

    public static string TestServerWhileConnectedText()
    {
      return ("Disconnect first to test this server.");
    }

    public static string GetString6427()
    {
      return (" is under maintenance.");
    }

    public static string TestingEllipsis()
    {
      return ("…");
    }

    public static string GetString6430()
    {
      return ("Tested ");
    }

    public static string GetString6431()
    {
      return (", jitter ");
    }

    public static string GetString6432()
    {
      return (", loss ");
    }

    public static string GetString6428()
    {
      return ("Test failed for ");
    }

    public static string GetString6429()
    {
      return (". Try another server.");
    }

    public static string GetString6433()
    {
      return ("tunnel.restart_started");
    }

    public static string ServerIdPrefix()
    {
      return ("server=");
    }

    public static string NoneText()
    {
      return ("none");
    }

    public static string ReconnectingTitle()
    {
      return ("Reconnecting");
    }

    public static string ReconnectingDetail()
    {
      return ("Restoring the tunnel…");
    }

    public static string SessionMissingText()
    {
      return ("You are signed out or no server is selected.");
    }

    public static string SessionIdMissingText()
    {
      return ("The server did not return a session id.");
    }

    public static string ConnectedDetail()
    {
      return ("The tunnel was restored.");
    }

    public static string GetString6434()
    {
      return ("tunnel.restart_succeeded");
    }

    public static string GetString6435()
    {
      return ("tunnel.restart_failed");
    }

    public static string ServerCodePrefix()
    {
      return ("code=");
    }

    public static string LoadCachedString764()
    {
      return (" mode=");
    }

    public static string ReconnectFailedTitle()
    {
      return ("Reconnect failed");
    }

    public static string ReconnectFailedDetail()
    {
      return ("Could not restore the tunnel. Please connect again.");
    }

    public static string GetString6436()
    {
      return ("autoswitch.no_target");
    }

    public static string ReasonPrefix()
    {
      return ("reason=");
    }

    public static string CurrentServerPrefix()
    {
      return (" server=");
    }

    public static string GetString6437()
    {
      return ("autoswitch.switching");
    }

    public static string FromServerPrefix()
    {
      return (" from=");
    }

    public static string GetString6438()
    {
      return (" to=");
    }

    public static string GetString6439()
    {
      return ("autoswitch.failed");
    }

    public static string GetString6231()
    {
      return ("wiresock.install_started");
    }

    public static string GetString6232()
    {
      return ("source=connect");
    }

    public static string GetString6233()
    {
      return ("wiresock.install_finished");
    }

    public static string InstallExitCodeLabel()
    {
      return ("exitCode=");
    }

    public static string GetString6234()
    {
      return (" sdk=");
    }

    public static string GetString6235()
    {
      return (" adapter=");
    }

    public static string GetString6236()
    {
      return ("Restart required");
    }

    public static string GetString6237()
    {
      return ("WireSock was installed. Windows needs to restart to finish the setup. Restart now?");
    }

    public static string GetString6238()
    {
      return ("Restart now");
    }

    public static string GetString6239()
    {
      return ("Later");
    }

    public static string GetString6240()
    {
      return ("shutdown.exe");
    }

    public static string GetString6241()
    {
      return ("/r /t 5");
    }

    public static string GetString6242()
    {
      return ("WireSock installed");
    }

    public static string GetString6243()
    {
      return ("WireSock is ready. You can connect now.");
    }

    public static string GetString6244()
    {
      return ("Installation failed");
    }

    public static string GetString6245()
    {
      return ("The WireSock installer exited with code ");
    }

    public static string GetString6246()
    {
      return (".");
    }

    public static string GetString6247()
    {
      return (" Try again, or install WireSock manually.");
    }

    public static string GetString6248()
    {
      return ("Permission needed");
    }

    public static string GetString6249()
    {
      return ("Administrator permission is needed to install WireSock.");
    }

    public static string GetString6250()
    {
      return ("wiresock.install_failed");
    }

    public static string GetString6251()
    {
      return ("Installation failed");
    }

    public static string GetString6252()
    {
      return ("Could not install WireSock: ");
    }

    public static string GetString6254()
    {
      return ("connectedSeconds");
    }

    public static string GetString6255()
    {
      return ("failureCount");
    }

    public static string GetString6256()
    {
      return ("directPingMs");
    }

    public static string GetString6257()
    {
      return ("gatewayPingMs");
    }

    public static string ProfileNameKey()
    {
      return ("driver");
    }

    public static string ProfileEmailKey()
    {
      return ("protocol");
    }

    public static string GetString6258()
    {
      return ("earlyFailure");
    }

    public static string GetString6253()
    {
      return ("tunnel_stalled");
    }

    public static string TelemetryCategory()
    {
      return ("diagnostics");
    }

    public static string GetString6259()
    {
      return ("telemetry.stall_event_failed");
    }

    public static string ConfirmDisconnectText()
    {
      return ("You are connected. Disconnect and exit Nordevio?");
    }

    public static string ConfirmCancelConnectText()
    {
      return ("A connection is in progress. Cancel it and exit Nordevio?");
    }

    public static string ConfirmExitText()
    {
      return ("Exit Nordevio?");
    }

    public static string ExitTitle()
    {
      return ("Exit");
    }

    public static string GetString6260()
    {
      return ("Testing ");
    }

    public static string ServerProbeSuffix()
    {
      return ("…");
    }

    public static string PcBoostRestoredText()
    {
      return ("Windows defaults restored.");
    }

    public static string ErrorTitle()
    {
      return ("Error");
    }

    public static string da()
    {
      return ("s");
    }

    public static string pd()
    {
      return ("Switch server");
    }

    public static string pE()
    {
      return ("tunnel.exited_after_disconnect");
    }

    public static string pe()
    {
      return ("exitCode=");
    }

    public static string pf()
    {
      return (" autoReconnect=");
    }

    public static string pH()
    {
      return ("tunnel.exited_while_idle");
    }

    public static string ph()
    {
      return ("invalid_credentials");
    }

    public static string pL()
    {
      return ("Incorrect username or password.");
    }

    public static string pI()
    {
      return ("account_disabled");
    }

    public static string pl()
    {
      return ("This account is disabled.");
    }

    public static string pi()
    {
      return ("email_not_verified");
    }

    public static string pM()
    {
      return ("Please verify your email address first.");
    }

    public static string pJ()
    {
      return ("rate_limited");
    }

    public static string pm()
    {
      return ("Too many attempts. Please try again later.");
    }

    public static string pj()
    {
      return ("device_limit_reached");
    }

    public static string pN()
    {
      return ("Device limit reached. Sign out on another device first.");
    }

    public static string pK()
    {
      return ("subscription_required");
    }

    public static string pn()
    {
      return ("An active subscription is required.");
    }

    public static string pk()
    {
      return ("validation_failed");
    }

    public static string pO()
    {
      return ("Please check the information you entered.");
    }

    public static string po()
    {
      return ("Error: ");
    }

    public static string gq()
    {
      return ("Stopping…");
    }

    public static string gR()
    {
      return (" apps were not added. You can select up to ");
    }

    public static string gr()
    {
      return (" apps.");
    }

    public static string gS()
    {
      return ("Select up to 5 apps");
    }

    public static string gs()
    {
      return ("No active subscription");
    }

    public static string gT()
    {
      return ("Continue");
    }

    public static string gt()
    {
      return ("GameItemActionButton");
    }

    public static string TestRunningTag()
    {
      return ("running");
    }

    public static string StopTestText()
    {
      return ("Stop test");
    }

    public static string OfSeparator()
    {
      return (" of ");
    }

    public static string TestAllServersText()
    {
      return ("Test all servers");
    }

    public static string fz()
    {
      return ("UNKNOWN");
    }

    public static string GA()
    {
      return ("Could not load your subscription.");
    }

    public static string Ga()
    {
      return ("Unknown");
    }

    public static string GB()
    {
      return ("FREE");
    }

    public static string Gb()
    {
      return ("Resets on ");
    }

    public static string GC()
    {
      return ("yyyy-MM-dd");
    }

    public static string Gc()
    {
      return ("Free plan");
    }

    public static string GD()
    {
      return ("EXPIRED");
    }

    public static string Gd()
    {
      return ("No active subscription");
    }

    public static string GE()
    {
      return ("Not activated yet");
    }

    public static string Ge()
    {
      return ("Expired on ");
    }

    public static string GF()
    {
      return ("yyyy-MM-dd HH:mm");
    }

    public static string Gf()
    {
      return ("ACTIVE");
    }

    public static string GG()
    {
      return ("Expires on ");
    }

    public static string eF()
    {
      return ("0.00");
    }

    public static string Gg()
    {
      return (" used");
    }

    public static string GH()
    {
      return ("Traffic");
    }

    public static string @do()
    {
      return (" · ");
    }

    public static string GI()
    {
      return (" day");
    }

    public static string Gi()
    {
      return (" hour");
    }

    public static string GJ()
    {
      return (" left");
    }

    public static string Gj()
    {
      return (" minute");
    }

    public static string GK()
    {
      return ("adapterType");
    }

    public static string Gk()
    {
      return ("physicalLinkMbps");
    }

    public static string GL()
    {
      return ("receiveErrors");
    }

    public static string Gl()
    {
      return ("sendErrors");
    }

    public static string GM()
    {
      return ("receiveDiscards");
    }

    public static string Gm()
    {
      return ("sendDiscards");
    }

    public static string GN()
    {
      return ("gatewayRttMs");
    }

    public static string Gn()
    {
      return ("nordevioCpuPercent");
    }

    public static string Go()
    {
      return ("Unknown server");
    }

    public static string GQ()
    {
      return ("Great connection");
    }

    public static string Gp()
    {
      return ("Good connection");
    }

    public static string GP()
    {
      return ("Unstable connection");
    }

    public static string GS()
    {
      return ("Network details are not available for this session.");
    }

    public static string Gr()
    {
      return ("Network: unknown");
    }

    public static string Gq()
    {
      return ("Network: ");
    }

    public static string GR()
    {
      return (" (your ISP)");
    }

    public static string Gs()
    {
      return ("gateway_slow");
    }

    public static string GT()
    {
      return ("میانگین پینگ شما تا مودم (شبکهٔ خانگی) ");
    }

    public static string Gt()
    {
      return (" میلی\u200cثانیه بود؛ کندی از شبکهٔ داخلی یا وای\u200cفای شماست.");
    }

    public static string GU()
    {
      return ("در طول این جلسه ");
    }

    public static string Gu()
    {
      return (" درصد از بسته\u200cها از دست رفت.");
    }

    public static string GV()
    {
      return ("tunnel_unresponsive");
    }

    public static string Gv()
    {
      return ("تونل برای مدتی به درخواست\u200cها پاسخ نداد.");
    }

    public static string GW()
    {
      return ("entry_unstable");
    }

    public static string Gw()
    {
      return (" (");
    }

    public static string GX()
    {
      return (" درصد افت بسته)");
    }

    public static string Gx()
    {
      return ("ارتباط شما با سرور ورودی ناپایدار بود");
    }

    public static string GY()
    {
      return ("؛ این مشکل معمولاً از اینترنت یا اپراتور شماست.");
    }

    public static string Gy()
    {
      return ("entry_udp_loss");
    }

    public static string GZ()
    {
      return ("بخشی از بسته\u200cهای UDP در مسیر سرور ورودی از دست رفت (");
    }

    public static string Gz()
    {
      return (" درصد).");
    }

    public static string gA()
    {
      return ("high_jitter");
    }

    public static string ga()
    {
      return ("نوسان پینگ (جیتر) بسیار بالا بود: ");
    }

    public static string gB()
    {
      return (" میلی\u200cثانیه.");
    }

    public static string gb()
    {
      return ("اگر مشکل ادامه داشت، سرور دیگری را امتحان کنید یا با پشتیبانی تماس بگیرید.");
    }

    public static string gC()
    {
      return ("report.reasons_dialog_failed");
    }

    public static string GO()
    {
      return ("hh\\:mm\\:ss");
    }

    public static string GetString6312()
    {
      return ("Tunnel responding again");
    }

    public static string GetString6313()
    {
      return ("Tunnel not responding");
    }

    public static string GetString6314()
    {
      return ("tunnel.early_failure_restart");
    }

    public static string GapSecondsLabel()
    {
      return (" connectedSeconds=");
    }

    public static string GetString6315()
    {
      return ("packet_loss");
    }

    public static string GetString6316()
    {
      return ("monitor.adapter_counters_failed");
    }

    public static string FallbackStateLabel()
    {
      return ("fallback");
    }

    public static string OnlineStateLabel()
    {
      return ("online");
    }

    public static string GetString6317()
    {
      return ("timeout");
    }

    public static string TestingLabel()
    {
      return ("Testing…");
    }

    public static string TcpProtocolKey()
    {
      return ("tcp");
    }

    public static string AutoProtocolKey()
    {
      return ("default");
    }

    public static string GetString6318()
    {
      return ("probe.udp_failed_tcp_retry");
    }

    public static string GetString6319()
    {
      return (" tcpSuccess=");
    }

    public static string TestLabel()
    {
      return ("Test");
    }

    public static string LoadCachedString732()
    {
      return ("n/a");
    }
  }
}
