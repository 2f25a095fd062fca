namespace Resources
{
  partial class StringTable
  {
    public static string BFa()
    {
      return ("settings.save_failed");
    }

    public static string BFB()
    {
      return ("settings.save_fallback_failed");
    }

    public static string BFb()
    {
      return ("settings.write_failed");
    }

    public static string akq()
    {
      return ("The connection dropped unexpectedly.");
    }

    public static string pF()
    {
      return ("tunnel.exited_unexpectedly");
    }

    public static string RL()
    {
      return ("settings");
    }

    public static string LegacyDataFolder()
    {
      return ("Nordevio");
    }

    public static string LoadString5272()
    {
      return ("tweaks-backup.json");
    }

    public static string LoadString5269()
    {
      return ("recommended");
    }

    public static string GameConfigKeyPath()
    {
      return ("System\\GameConfigStore");
    }

    public static string FullscreenBehaviorValueName()
    {
      return ("GameDVR_FSEBehaviorMode");
    }

    public static string FullscreenHonorValueName()
    {
      return ("GameDVR_HonorUserFSEBehaviorMode");
    }

    public static string MouseKeyPath()
    {
      return ("Control Panel\\Mouse");
    }

    public static string MouseSpeedValueName()
    {
      return ("MouseSpeed");
    }

    public static string MouseThresholdValueName()
    {
      return ("MouseThreshold1");
    }

    public static string MouseThresholdData()
    {
      return ("0");
    }

    public static string TimerKeyPath()
    {
      return ("SYSTEM\\CurrentControlSet\\Control\\Session Manager\\kernel");
    }

    public static string TimerValueName()
    {
      return ("GlobalTimerResolutionRequests");
    }

    public static string GamesTaskKeyPath()
    {
      return ("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Multimedia\\SystemProfile\\Tasks\\Games");
    }

    public static string GpuPriorityValueName()
    {
      return ("GPU Priority");
    }

    public static string CpuPriorityValueName()
    {
      return ("Priority");
    }

    public static string ResponsivenessKeyPath()
    {
      return ("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Multimedia\\SystemProfile");
    }

    public static string ResponsivenessValueName()
    {
      return ("SystemResponsiveness");
    }

    public static string ThrottlingKeyPath()
    {
      return ("SYSTEM\\CurrentControlSet\\Control\\Power");
    }

    public static string ThrottlingValueName()
    {
      // the tweak writes 0 when on; EnergyEstimationEnabled=0 switches power throttling off (PowerThrottlingOff would need 1)
      return ("EnergyEstimationEnabled");
    }

    public static string GameCaptureKeyPath()
    {
      return ("Software\\Microsoft\\Windows\\CurrentVersion\\GameDVR");
    }

    public static string GameCaptureValueName()
    {
      return ("AppCaptureEnabled");
    }

    public static string GameCaptureStoreValueName()
    {
      return ("GameDVR_Enabled");
    }

    public static string PowerToolFile()
    {
      return ("powercfg.exe");
    }

    public static string PerformancePlanEnableArguments()
    {
      return ("/setacvalueindex scheme_current sub_processor PROCTHROTTLEMIN 100");
    }

    public static string PerformancePlanDisableArguments()
    {
      return ("/setacvalueindex scheme_current sub_processor PROCTHROTTLEMIN 5");
    }

    public static string PerformancePlanFollowUpArguments()
    {
      return ("/setactive scheme_current");
    }

    public static string BootToolFile()
    {
      return ("bcdedit.exe");
    }

    public static string DynamicTickEnableArguments()
    {
      return ("/set disabledynamictick yes");
    }

    public static string DynamicTickDisableArguments()
    {
      return ("/deletevalue disabledynamictick");
    }

    public static string PrimaryServiceName()
    {
      return ("SysMain");
    }

    public static string SecondaryServiceName()
    {
      return ("WSearch");
    }

    public static string SchemeActivateArguments()
    {
      return ("/setactive 8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c");
    }

    public static string SetActiveSchemePrefix()
    {
      return ("/setactive ");
    }

    public static string ServiceToolFile()
    {
      return ("sc.exe");
    }

    public static string ServiceConfigPrefix()
    {
      return ("config ");
    }

    public static string ServiceStartSeparator()
    {
      return (" start= ");
    }

    public static string ServiceDefaultStart()
    {
      return ("delayed-auto");
    }

    public static string ServiceStopPrefix()
    {
      return ("stop ");
    }

    public static string ServiceDisabledSuffix()
    {
      return (" start= disabled");
    }

    public static string ServiceStartPrefix()
    {
      return ("start ");
    }

    public static string LoadString5271()
    {
      return ("HKLM");
    }

    public static string LoadString5270()
    {
      return ("HKCU");
    }

    public static string KeySeparator()
    {
      return ("|");
    }

    public static string ActiveSchemeQueryArguments()
    {
      return ("/getactivescheme");
    }

    public static string SchemeIdPattern()
    {
      return ("[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}");
    }

    public static string LoadString5268()
    {
      return ("Games");
    }

    public static string BR()
    {
      return ("Signed out.");
    }

    public static string oU()
    {
      return ("WireSock is installed");
    }

    public static string ou()
    {
      return ("WireSock adapter is missing");
    }

    public static string oV()
    {
      return ("WireSock is not installed");
    }

    public static string ov()
    {
      return ("Checking WireSock…");
    }

    public static string oW()
    {
      return ("Looking for the WireSock SDK and its network adapter…");
    }

    public static string oY()
    {
      return ("Enabled");
    }

    public static string ow()
    {
      return ("Version 2.0.0");
    }

    public static string oX()
    {
      return ("windivert");
    }

    public static string ox()
    {
      return ("Disabled");
    }

    public static string PA()
    {
      return ("direct");
    }

    public static string Pc()
    {
      return ("Direct: connects straight to the game region for the lowest ping.");
    }

    public static string Pa()
    {
      return ("relay");
    }

    public static string PD()
    {
      return ("Relay: sends traffic through a Nordevio relay for a steadier route.");
    }

    public static string PB()
    {
      return ("multipath");
    }

    public static string Pd()
    {
      return ("Multipath: spreads packets over several relay paths to ride out congestion.");
    }

    public static string Pb()
    {
      return ("duplicate");
    }

    public static string PE()
    {
      return ("Duplicate: sends every packet over two paths to cut packet loss; uses more data.");
    }

    public static string PC()
    {
      return ("stealth");
    }

    public static string Pe()
    {
      return ("Stealth: disguises the tunnel on networks that block VPN traffic.");
    }

    public static string PF()
    {
      return ("Auto: picks the best method for your network.");
    }

    public static string Pf()
    {
      return ("#FFFFFF");
    }

    public static string PG()
    {
      return ("#000000");
    }

    public static string Pg()
    {
      return ("#FFFFFFFF");
    }

    public static string PH()
    {
      return ("#FF000000");
    }

    public static string Ph()
    {
      return ("AccentBrush");
    }

    public static string PI()
    {
      return ("AccentHoverBrush");
    }

    public static string Oo()
    {
      return ("Assets");
    }

    public static string Pj()
    {
      return ("Icons");
    }

    public static string PK()
    {
      return ("Nordevio.ico");
    }

    public static string Pk()
    {
      return ("No ");
    }

    public static string gv()
    {
      return ("UDP");
    }

    public static string PL()
    {
      return (" connection");
    }

    public static string Pl()
    {
      return ("udp_blocked");
    }

    public static string Pm()
    {
      return ("Your network is blocking ");
    }

    public static string PN()
    {
      return (" traffic to the server. Try another server or another network.");
    }

    public static string PM()
    {
      return ("udp_unstable");
    }

    public static string Pn()
    {
      return ("The connection keeps dropping. Open ");
    }

    public static string PO()
    {
      return ("Settings");
    }

    public static string Po()
    {
      return (" and, if ");
    }

    public static string PP()
    {
      return (" keeps failing, set ");
    }

    public static string Pp()
    {
      return ("Routing protocol");
    }

    public static string PQ()
    {
      return (" to ");
    }

    public static string gw()
    {
      return ("TCP");
    }

    public static string Pq()
    {
      return (".");
    }

    public static string PR()
    {
      return ("This server does not accept ");
    }

    public static string Pr()
    {
      return (" in its current mode. Pick another server.");
    }

    public static string PS()
    {
      return ("Could not reach the server over ");
    }

    public static string Ps()
    {
      return (". Check your internet connection or open ");
    }

    public static string PT()
    {
      return (" to change the connection options.");
    }

    public static string Pt()
    {
      return (" mode is on");
    }

    public static string PU()
    {
      return ("Your connection uses ");
    }

    public static string Pu()
    {
      return (" over TCP) instead of ");
    }

    public static string PV()
    {
      return (". Note that ");
    }

    public static string Pv()
    {
      return (" is usually faster than ");
    }

    public static string PW()
    {
      return (". Choose ");
    }

    public static string Pw()
    {
      return (" only when ");
    }

    public static string PX()
    {
      return (" cannot connect over UDP on your network.");
    }

    public static string Px()
    {
      return (" fallback is active");
    }

    public static string PY()
    {
      return ("Connected over ");
    }

    public static string Py()
    {
      return (" because this network blocked ");
    }

    public static string PZ()
    {
      return (". With ");
    }

    public static string Pz()
    {
      return ("Auto");
    }

    public static string pA()
    {
      return (" selected, Nordevio tries UDP first next time, because ");
    }

    public static string pa()
    {
      return (".");
    }

    public static string pB()
    {
      return (" because the server could not be reached over ");
    }

    public static string pb()
    {
      return (", so expect a slightly higher ping while on ");
    }

    public static string pC()
    {
      return (".");
    }

    public static string pc()
    {
      return ("“");
    }

    public static string pD()
    {
      return ("”");
    }

    public static string BHG()
    {
      return ("tunnel.wiresock_start_failed");
    }

    public static string BHg()
    {
      return ("asked the user to save the profiles");
    }

    public static string BHH()
    {
      return ("WireSock could not start");
    }

    public static string BHh()
    {
      return ("The ");
    }

    public static string BHI()
    {
      return (" tunnel could not start on this PC. Reinstall ");
    }

    public static string BHi()
    {
      return (" or switch to the ");
    }

    public static string BfF()
    {
      return ("WireGuard");
    }

    public static string BHJ()
    {
      return (" engine. In ");
    }

    public static string BHj()
    {
      return (", you can also set ");
    }

    public static string BHK()
    {
      return (" to ");
    }

    public static string BHk()
    {
      return ("Auto");
    }

    public static string BHL()
    {
      return (" and turn on ");
    }

    public static string BHl()
    {
      return ("Auto reconnect");
    }

    public static string BHM()
    {
      return (". Save your profiles now so nothing is lost?");
    }

    public static string BHm()
    {
      return ("Save profiles");
    }

    public static string aaG()
    {
      return ("Not now");
    }

    public static string BHN()
    {
      return ("Programs (*.exe)|*.exe");
    }

    public static string aqQ()
    {
      return ("Cleaning memory…");
    }

    public static string BHn()
    {
      return ("Trimmed ");
    }

    public static string BHO()
    {
      return (" processes and freed ");
    }

    public static string BHo()
    {
      return ("tunnel.stop_failed");
    }

    public static string BHP()
    {
      return ("route.refresh_error");
    }

    public static string BHQ()
    {
      return ("route.refresh_connected");
    }

    public static string BHp()
    {
      return ("route.refresh_not_connected");
    }

    public static string AutoSwitchModeIndirect()
    {
      return ("indirect");
    }

    public static string AutoSwitchModeSameCountry()
    {
      return ("country");
    }

    public static string AutoSwitchModeAny()
    {
      return ("any");
    }

    public static string DefaultTargetKey()
    {
      return ("default");
    }

    public static string GameTargetPrefix()
    {
      return ("game:");
    }

    public static string SessionReportFailed()
    {
      return ("session.report_failed");
    }

    public static string aBC()
    {
      return ("Disconnected");
    }

    public static string aeL()
    {
      return ("Not connected");
    }

    public static string Pi()
    {
      return ("ThemeAccentBrush");
    }

    public static string PJ()
    {
      return ("ThemeAccentHoverBrush");
    }

    public static string TweakBackupUnreadableText()
    {
      return ("No readable PC boost backup was found, so nothing was restored.");
    }

    public static string DnsBackupFileName()
    {
      return ("dns-backup.json");
    }

    public static string TcpipInterfacesKeyPath()
    {
      return ("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters\\Interfaces");
    }

    public static string NameServerValueName()
    {
      return ("NameServer");
    }

    public static string NetshFile()
    {
      return ("netsh.exe");
    }

    public static string DnsStaticArgumentsFormat()
    {
      return ("interface ipv4 set dnsservers name=\"{0}\" source=static address={1} register=primary validate=no");
    }

    public static string DnsAddArgumentsFormat()
    {
      return ("interface ipv4 add dnsservers name=\"{0}\" address={1} index={2} validate=no");
    }

    public static string DnsDhcpArgumentsFormat()
    {
      return ("interface ipv4 set dnsservers name=\"{0}\" source=dhcp");
    }

    public static string DnsApplyFailedEvent()
    {
      return ("dns.apply_failed");
    }

    public static string DnsRestoreFailedEvent()
    {
      return ("dns.restore_failed");
    }

    public static string Ipv6GuardFileName()
    {
      return ("ipv6-guard.json");
    }

    public static string Ipv6DisableScript()
    {
      return ("Get-NetAdapterBinding -ComponentID ms_tcpip6 | Where-Object Enabled | ForEach-Object { try { Disable-NetAdapterBinding -Name $_.Name -ComponentID ms_tcpip6 -ErrorAction Stop; $_.Name } catch { } }");
    }

    public static string Ipv6EnablePrefix()
    {
      return ("Enable-NetAdapterBinding -Name ");
    }

    public static string Ipv6EnableSuffix()
    {
      return (" -ComponentID ms_tcpip6 -ErrorAction Stop");
    }

    public static string EncodedCommandArguments()
    {
      return ("-NoProfile -NonInteractive -ExecutionPolicy Bypass -EncodedCommand ");
    }

    public static string Ipv6GuardFailedEvent()
    {
      return ("settings.ipv6_guard_failed");
    }
  }
}
