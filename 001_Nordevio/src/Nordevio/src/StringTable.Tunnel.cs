namespace Resources
{
  partial class StringTable
  {
    public static string BbK()
    {
      return ("Private key must be 32 bytes.");
    }

    public static string Bbk()
    {
      return ("privateKey");
    }

    public static string BbL()
    {
      return ("Peer public key must be 32 bytes.");
    }

    public static string Bbl()
    {
      return ("peerPublicKey");
    }

    public static string BbM()
    {
      return ("Preshared key must be 32 bytes.");
    }

    public static string Bbm()
    {
      return ("presharedKey");
    }

    public static string BbN()
    {
      return ("Only IPv4 endpoints are supported.");
    }

    public static string BSl()
    {
      return ("AllowedIp");
    }

    public static string BSM()
    {
      return ("Network = ");
    }

    public static string BSm()
    {
      return (", Cidr = ");
    }

    public static string Xc()
    {
      return ("drivers");
    }

    public static string Bbn()
    {
      return ("wireguard-nt");
    }

    public static string BbO()
    {
      return ("wireguard.dll");
    }

    public static string BSn()
    {
      return ("https://download.nordevio.example/wireguard-nt/wireguard.dll");
    }

    public static string BSO()
    {
      return ("wireguard_dll.install_failed");
    }

    public static string BSN()
    {
      return ("wireguard_dll.hash_mismatch");
    }

    public static string BSo()
    {
      return ("B1B85E072C45D81358BE29D94C599DC76652F912BE8C0F0A41E2D5D89A6461D3");
    }

    public static string BDs()
    {
      return ("multipath");
    }

    public static string BDT()
    {
      return ("duplicate");
    }

    public static string BVT()
    {
      return ("Connecting to the relay paths…");
    }

    public static string BVt()
    {
      return ("Measuring the relay paths…");
    }

    public static string Bnf()
    {
      return ("probe_failed");
    }

    public static string asw()
    {
      return ("driver");
    }

    public static string LoadString5320()
    {
      return (").");
    }

    public static string BDX()
    {
      return ("Between 1 and 8 remote endpoints are required.");
    }

    public static string BDZ()
    {
      return ("--tunnel-probe");
    }

    public static string BVa()
    {
      return ("Could not start the tunnel test process.");
    }

    public static string BVB()
    {
      return ("probe.timeout");
    }

    public static string BVb()
    {
      return ("tunnel test process did not finish within 60 s");
    }

    public static string BVC()
    {
      return ("The tunnel test timed out.");
    }

    public static string BVc()
    {
      return ("probe.failed");
    }

    public static string BVD()
    {
      return ("exitCode=0x");
    }

    public static string BTm()
    {
      return ("X8");
    }

    public static string BVd()
    {
      return ("The tunnel test failed (exit code 0x");
    }

    public static string BVE()
    {
      return ("probe.error");
    }

    public static string BVe()
    {
      return ("DnsReplyInfo");
    }

    public static string BVF()
    {
      return ("SrcPort = ");
    }

    public static string BVf()
    {
      return (", TxId = ");
    }

    public static string BeF()
    {
      return (", Name = ");
    }

    public static string BVG()
    {
      return (", Ihl = ");
    }

    public static string BCV()
    {
      return ("bin");
    }

    public static string BcH()
    {
      return ("wgbooster.dll");
    }

    public static string Bcg()
    {
      return ("WireSock Secure Connect");
    }

    public static string Btn()
    {
      return ("WireSock VPN Client");
    }

    public static string BtO()
    {
      return ("WireSock VPN Gateway");
    }

    public static string Bce()
    {
      return ("WireSock SDK and network adapter are installed.");
    }

    public static string BcF()
    {
      return ("WireSock SDK found, but its network adapter is missing.");
    }

    public static string Bcf()
    {
      return ("WireSock network adapter found, but the SDK is missing.");
    }

    public static string BcG()
    {
      return ("WireSock is not installed.");
    }

    public static string Bto()
    {
      return ("installer");
    }

    public static string BtP()
    {
      return ("WireSockSetup.exe");
    }

    public static string Bdo()
    {
      return (".partial");
    }

    public static string Btp()
    {
      return ("https://download.nordevio.example/wiresock/WireSockSetup.exe");
    }

    public static string BtQ()
    {
      return ("ABFEEBDC645DE36B95FABBED00C7FDB0BF4D0C68C5518608450619C61876D33E");
    }

    public static string Btq()
    {
      return ("The downloaded WireSock installer failed the integrity check.");
    }

    public static string BdY()
    {
      return ("runas");
    }

    public static string Bts()
    {
      return ("Could not start the WireSock installer.");
    }

    public static string BtR()
    {
      return ("remove-wiresock.ps1");
    }

    public static string Btr()
    {
      // same script as RemovalTasks.RemovalScript
      return ("\n$ErrorActionPreference = 'SilentlyContinue'\nGet-Process | Where-Object { $_.ProcessName -like '*wiresock*' -or $_.ProcessName -like '*wgbooster*' } | Stop-Process -Force\nGet-Service | Where-Object { $_.Name -like '*wiresock*' } | ForEach-Object {\n    Stop-Service $_.Name -Force\n}\n\n$keys = @(\n    'HKLM:\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\*',\n    'HKLM:\\SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\*'\n)\n$apps = Get-ItemProperty $keys | Where-Object { $_.DisplayName -like '*WireSock*' }\nforeach ($app in $apps) {\n    if ($app.PSChildName -match '^\\{[0-9A-Fa-f-]+\\}$' -and $app.WindowsInstaller -eq 1) {\n        Start-Process msiexec.exe -ArgumentList ('/x ' + $app.PSChildName + ' /qn /norestart') -Wait\n    }\n    elseif ($app.QuietUninstallString) {\n        Start-Process cmd.exe -ArgumentList ('/c ' + $app.QuietUninstallString) -Wait -WindowStyle Hidden\n    }\n    elseif ($app.UninstallString) {\n        Start-Process cmd.exe -ArgumentList ('/c ' + $app.UninstallString + ' /uninstall /quiet /norestart') -Wait -WindowStyle Hidden\n    }\n}\n\nGet-PnpDevice | Where-Object { $_.FriendlyName -like '*WireSock*' -or $_.InstanceId -like '*WIRESOCK*' } | ForEach-Object {\n    pnputil.exe /remove-device $_.InstanceId | Out-Null\n}\n\n$blocks = (pnputil.exe /enum-drivers | Out-String) -split '(\\r?\\n){2,}'\nforeach ($block in $blocks) {\n    if ($block -match '(?i)wiresock|ndisrd|wgnt' -and $block -match '(?i)(oem\\d+\\.inf)') {\n        pnputil.exe /delete-driver $Matches[1] /uninstall /force | Out-Null\n    }\n}\n");
    }

    public static string BdX()
    {
      return ("powershell.exe");
    }

    public static string BtS()
    {
      return ("-NoProfile -ExecutionPolicy Bypass -File \"");
    }

    public static string ExcludedProcessPrefix()
    {
      return ("Nordevio.exe, ");
    }

    public static string FallbackMarkerFileName()
    {
      return ("tunnel-fallback.marker");
    }

    public static string LoadCachedString798()
    {
      return ("O");
    }

    public static string ReasonLabel()
    {
      return ("reason=");
    }

    public static string LossLabel()
    {
      return (" loss=");
    }

    public static string FailuresLabel()
    {
      return ("failures=");
    }

    public static string RunningLabel()
    {
      return ("running=");
    }

    public static string NetworkLockLabel()
    {
      return ("networkLock=");
    }

    public static string TickLabel()
    {
      return ("tick=");
    }

    public static string TunnelStatusEvent()
    {
      return ("tunnel_status");
    }

    public static string AutoTransportMode()
    {
      return ("default");
    }

    public static string DefaultFallbackReason()
    {
      return ("udp_failed_recently");
    }

    public static string DriverUnavailableReason()
    {
      return ("wiresock_unavailable");
    }

    public static string UdpFailedReason()
    {
      return ("udp_connect_failed");
    }

    public static string UdpConnectFailedEvent()
    {
      return ("tunnel.udp_connect_failed");
    }

    public static string ErrorTypeLabel()
    {
      return (" error=");
    }

    public static string ConnectCancelledMessage()
    {
      return ("The connection was cancelled because the app is shutting down.");
    }

    public static string TcpTransportMode()
    {
      return ("tcp");
    }

    public static string TcpFallbackEvent()
    {
      return ("tunnel.tcp_fallback");
    }

    public static string TcpConnectFailedReason()
    {
      return ("tcp_connect_failed");
    }

    public static string SessionCategory()
    {
      return ("Session");
    }

    public static string ConnectRequestedEvent()
    {
      return ("connect_requested");
    }

    public static string GetString6476()
    {
      return ("uptimeMs=");
    }

    public static string LockCategory()
    {
      return ("Lock");
    }

    public static string LockWaitEvent()
    {
      return ("lock_wait");
    }

    public static string LockWaitDetail()
    {
      return ("waiting up to 5 s for the tunnel lock");
    }

    public static string LockBusyMessage()
    {
      return ("Another connection attempt is still running. Try again in a moment.");
    }

    public static string LockBusyDetail()
    {
      return ("tunnel lock still held after 5 s");
    }

    public static string LockBusyReason()
    {
      return ("lock_busy");
    }

    public static string CleanupStartedEvent()
    {
      return ("cleanup_started");
    }

    public static string NetworkLockResetEvent()
    {
      return ("network_lock_reset");
    }

    public static string NativeLogCategory()
    {
      return ("Native");
    }

    public static string DllResolvedEvent()
    {
      return ("dll_resolved");
    }

    public static string DllFileLabel()
    {
      return ("dll=");
    }

    public static string ArchitectureLabel()
    {
      return (" arch=");
    }

    public static string X64Label()
    {
      return ("x64");
    }

    public static string X86Label()
    {
      return ("x86");
    }

    public static string MissingServerKeyMessage()
    {
      return ("The server did not send its public key.");
    }

    public static string LoadString5392()
    {
      return ("NordevioProbeHelper.exe");
    }

    public static string AutoAppValue()
    {
      return ("*");
    }

    public static string RoutingCategory()
    {
      return ("Routing");
    }

    public static string RelayStartedEvent()
    {
      return ("relay_started");
    }

    public static string RelayedAppsLabel()
    {
      return ("relayed=[");
    }

    public static string SharedAppsLabel()
    {
      return ("] shared=[");
    }

    public static string ListSuffix()
    {
      return ("]");
    }

    public static string RelayUnavailableEvent()
    {
      return ("relay_unavailable");
    }

    public static string RelayUnavailableDetail()
    {
      return ("NAT relay did not start; split routes stay in the tunnel");
    }

    public static string NoAppsMessage()
    {
      return ("No applications were selected for the tunnel.");
    }

    public static string RoutingPlanEvent()
    {
      return ("routing_plan");
    }

    public static string AppCountLabel()
    {
      return ("apps=");
    }

    public static string RouteAllLabel()
    {
      return (" routeAll=");
    }

    public static string RouteCountLabel()
    {
      return (" routes=");
    }

    public static string MtuLabel()
    {
      return (" mtu=");
    }

    public static string DpiLabel()
    {
      return (" dpi=");
    }

    public static string EnabledText()
    {
      return ("on");
    }

    public static string DisabledText()
    {
      return ("off");
    }

    public static string AllowedIpCountLabel()
    {
      return (" allowedIps=");
    }

    public static string AppListEvent()
    {
      return ("app_list");
    }

    public static string AppListLabel()
    {
      return ("apps=[");
    }

    public static string ExcludedListLabel()
    {
      return ("] excluded=[");
    }

    public static string ConfigWrittenEvent()
    {
      return ("config_written");
    }

    public static string ConfigWrittenDetail()
    {
      return ("tunnel config written to the temp folder");
    }

    public static string HandleCreatedEvent()
    {
      return ("handle_created");
    }

    public static string HandleValidLabel()
    {
      return ("valid=");
    }

    public static string CreateTunnelCategory()
    {
      return ("CreateTunnel");
    }

    public static string CreateTunnelFailedEvent()
    {
      return ("create_failed");
    }

    public static string CreateTunnelFailedMessage()
    {
      return ("WireSock could not create the tunnel.");
    }

    public static string CreateTunnelSucceededEvent()
    {
      return ("created");
    }

    public static string StartTunnelCategory()
    {
      return ("StartTunnel");
    }

    public static string StartTunnelFailedEvent()
    {
      return ("start_failed");
    }

    public static string StartTunnelFailedMessage()
    {
      return ("WireSock could not start the tunnel.");
    }

    public static string StartTunnelSucceededEvent()
    {
      return ("started");
    }

    public static string TunnelWaitCategory()
    {
      return ("TunnelWait");
    }

    public static string TunnelActiveEvent()
    {
      return ("tunnel_active");
    }

    public static string TunnelTimeoutEvent()
    {
      return ("tunnel_timeout");
    }

    public static string ElapsedLabel()
    {
      return ("elapsedMs=");
    }

    public static string TunnelTimeoutMessage()
    {
      return ("The tunnel did not come up within 8 seconds.");
    }

    public static string ConnectedCategory()
    {
      return ("Connected");
    }

    public static string ConnectedEvent()
    {
      return ("connected");
    }

    public static string AdapterFoundLabel()
    {
      return ("adapter=");
    }

    public static string TrafficFoundLabel()
    {
      return (" traffic=");
    }

    public static string RunningStateLabel()
    {
      return (" running=");
    }

    public static string LineSeparator()
    {
      return (" | ");
    }

    public static string ConnectFailedCategory()
    {
      return ("ConnectFailed");
    }

    public static string OutputLineCountLabel()
    {
      return ("outputLines=");
    }

    public static string OutputTailLabel()
    {
      return (" tail=");
    }

    public static string DefaultProbeHost()
    {
      // echo address inside the tunnel network, not a public host: BuildProbeRoute needs an IPv4 literal
      return ("10.7.0.1");
    }

    public static string Ipv6HostSuffix()
    {
      return ("/128");
    }

    public static string Ipv4HostSuffix()
    {
      return ("/32");
    }

    public static string ProbeHeader()
    {
      return ("=== WireSock tunnel test ===");
    }

    public static string DllPathLabel()
    {
      return ("DLL: ");
    }

    public static string ProbeModeLine()
    {
      return ("Mode: temporary tunnel that routes only the probe host");
    }

    public static string ServerLabel()
    {
      return ("Server: ");
    }

    public static string ProbeDescriptionLine1()
    {
      return ("The test brings up a temporary WireSock tunnel to the server,");
    }

    public static string ProbeDescriptionLine2()
    {
      return ("sends 10 UDP echo packets to the probe host through it");
    }

    public static string ProbeDescriptionLine3()
    {
      return ("and times each reply.");
    }

    public static string ProbePortLabel()
    {
      return ("Probe port: ");
    }

    public static string ProbeDescriptionLine4()
    {
      return ("A reply counts only when it matches the sent payload byte for byte.");
    }

    public static string ProbeDescriptionLine5()
    {
      return ("The test stops early when the first 3 packets get no reply.");
    }

    public static string ProbeDescriptionLine6()
    {
      return ("Ping is the median round trip; jitter is the mean change between replies.");
    }

    public static string ProbeDescriptionLine7()
    {
      return ("Other traffic is not routed through the test tunnel.");
    }

    public static string ProbeConfigPrefix()
    {
      return ("probe");
    }

    public static string ConfigPathLabel()
    {
      return ("Config: ");
    }

    public static string HandleLabel()
    {
      return ("Handle: 0x");
    }

    public static string HandleFormat()
    {
      return ("X");
    }

    public static string NativeOutputLabel()
    {
      return ("Native output:");
    }

    public static string ProbeCreateFailedMessage()
    {
      return ("WireSock could not create the test tunnel.");
    }

    public static string ProbeTunnelCreatedLine()
    {
      return ("Tunnel created.");
    }

    public static string ProbeStartFailedMessage()
    {
      return ("WireSock could not start the test tunnel.");
    }

    public static string ProbeTunnelStartedLine()
    {
      return ("Tunnel started.");
    }

    public static string TunnelActiveLabel()
    {
      return ("Tunnel active: ");
    }

    public static string ProbeTunnelTimeoutMessage()
    {
      return ("The test tunnel did not come up within 8 seconds.");
    }

    public static string SamplesHeader()
    {
      return ("--- Samples ---");
    }

    public static string NoReplyAfterLabel()
    {
      return ("No reply after ");
    }

    public static string AttemptsAbortedSuffix()
    {
      return (" attempts; test stopped.");
    }

    public static string PayloadPrefix()
    {
      return ("nordevio-probe:");
    }

    public static string GuidFormat()
    {
      return ("N");
    }

    public static string SampleLabel()
    {
      return ("Sample ");
    }

    public static string MismatchSuffix()
    {
      return (": reply did not match");
    }

    public static string TimeoutSuffix()
    {
      return (": timeout");
    }

    public static string NoRepliesPrefix()
    {
      return ("No replies from ");
    }

    public static string NoRepliesSuffix()
    {
      return (" through the tunnel.");
    }

    public static string SummaryHeader()
    {
      return ("--- Summary ---");
    }

    public static string ReceivedLabel()
    {
      return ("Received: ");
    }

    public static string OfLabel()
    {
      return (" of ");
    }

    public static string MedianLabel()
    {
      return ("Median: ");
    }

    public static string JitterLabel()
    {
      return ("Jitter: ");
    }

    public static string LossPercentLabel()
    {
      return ("Loss: ");
    }

    public static string ResultLatencyLabel()
    {
      return ("Ping ");
    }

    public static string ResultJitterLabel()
    {
      return (" ms, jitter ");
    }

    public static string ResultLossLabel()
    {
      return (" ms, loss ");
    }

    public static string ResultSuffix()
    {
      return ("%");
    }

    public static string BadImageMessage()
    {
      return ("wgbooster.dll is not a valid 64-bit library.");
    }

    public static string DllNotFoundMessage()
    {
      return ("wgbooster.dll could not be loaded.");
    }

    public static string EntryPointMessage()
    {
      return ("wgbooster.dll lacks a required function; the WireSock SDK version does not match.");
    }

    public static string HelperLogSource()
    {
      return ("helper");
    }

    public static string HelperUnavailableEvent()
    {
      return ("helper.unavailable");
    }

    public static string HelperUnavailableDetail()
    {
      return ("probe helper is not running");
    }

    public static string HostPortSeparator()
    {
      return (":");
    }

    public static string HelperWriteFailedEvent()
    {
      return ("helper.write_failed");
    }

    public static string HelperReadFailedEvent()
    {
      return ("helper.read_failed");
    }

    public static string HelperClosedEvent()
    {
      return ("helper.closed");
    }

    public static string HelperExitedLabel()
    {
      return ("exited=");
    }

    public static string HelperUnexpectedReplyEvent()
    {
      return ("helper.unexpected_reply");
    }

    public static string ReplyLabel()
    {
      return ("reply=");
    }

    public static string HelperMissingEvent()
    {
      return ("helper.missing");
    }

    public static string HelperStartFailedEvent()
    {
      return ("helper.start_failed");
    }

    public static string HelperStartFailedDetail()
    {
      return ("process did not start");
    }

    public static string HelperStartedEvent()
    {
      return ("helper.started");
    }

    public static string ProcessIdLabel()
    {
      return ("pid=");
    }

    public static string HelperStartErrorEvent()
    {
      return ("helper.start_error");
    }

    public static string ShutdownRequestedEvent()
    {
      return ("shutdown.requested");
    }

    public static string ConnectInProgressLabel()
    {
      return ("connectInProgress=");
    }

    public static string ShutdownLockTimeoutEvent()
    {
      return ("shutdown.lock_timeout");
    }

    public static string TimeoutSecondsLabel()
    {
      return ("timeoutSeconds=");
    }

    public static string ShutdownCompletedEvent()
    {
      return ("shutdown.completed");
    }

    public static string NativeAdapterName()
    {
      return ("Nordevio");
    }

    public static string AlternateAdapterName()
    {
      return ("Wintun");
    }

    public static string DllMissingMessage()
    {
      return ("The WireSock SDK (wgbooster.dll) is not installed.");
    }

    public static string EndpointResolvedEvent()
    {
      return ("endpoint_resolved");
    }

    public static string AttemptLabel()
    {
      return ("attempt=");
    }

    public static string ElapsedMsLabel()
    {
      return (" elapsedMs=");
    }

    public static string EndpointCachedEvent()
    {
      return ("endpoint_cached");
    }

    public static string ResolveElapsedLabel()
    {
      return ("elapsedMs=");
    }

    public static string AttemptsLabel()
    {
      return (" attempts=");
    }

    public static string EndpointUnresolvedEvent()
    {
      return ("endpoint_unresolved");
    }

    public static string NoProbeRoute()
    {
      return ("10.7.0.1/32");
    }

    public static string ConfigFileExtension()
    {
      return (".conf");
    }

    public static string AllowedAppsKey()
    {
      return ("AllowedApps = ");
    }

    public static string DisallowedAppsKey()
    {
      return ("\nDisallowedApps = ");
    }

    public static string RouteAllSuffix()
    {
      return (", svchost.exe, OneDrive.exe");
    }

    public static string InterfaceHeader()
    {
      return ("[Interface]\nPrivateKey = ");
    }

    public static string AddressKey()
    {
      return ("\nAddress = ");
    }

    public static string MtuKey()
    {
      return ("\nMTU = ");
    }

    public static string DnsKey()
    {
      return ("\nDNS = ");
    }

    public static string DpiLine()
    {
      return ("Jc = 4\nJmin = 40\nJmax = 70\n");
    }

    public static string PeerPublicKeyKey()
    {
      return ("\n[Peer]\nPublicKey = ");
    }

    public static string AllowedIpsKey()
    {
      return ("\nAllowedIPs = ");
    }

    public static string EndpointKey()
    {
      return ("\nEndpoint = ");
    }

    public static string KeepaliveKey()
    {
      return ("\nPersistentKeepalive = ");
    }

    public static string CleanupCategory()
    {
      return ("Cleanup");
    }

    public static string CleanupRequestedEvent()
    {
      return ("cleanup_requested");
    }

    public static string KeepNetworkLockLabel()
    {
      return ("keepNetworkLock=");
    }

    public static string SessionClosedReason()
    {
      return ("closed");
    }

    public static string TunnelDroppedEvent()
    {
      return ("tunnel_dropped");
    }

    public static string ConfigDeletedEvent()
    {
      return ("config_deleted");
    }

    public static string ErrorHeader()
    {
      return ("--- Error ---");
    }

    public static string NativeOutputHeader()
    {
      return ("--- Native output ---");
    }

    public static string DriverErrorMarker1()
    {
      return ("wgbooster.dll");
    }

    public static string DriverErrorMarker2()
    {
      return ("HANDLE could not be created");
    }

    public static string DriverErrorMarker3()
    {
      return ("ndisrd");
    }

    public static string DriverErrorMarker4()
    {
      return ("Windows Packet Filter");
    }

    public static string DriverErrorMarker5()
    {
      return ("driver is not installed");
    }

    public static string aum()
    {
      return ("probe");
    }

    public static string BNU()
    {
      return ("mtu");
    }

    public static string BNm()
    {
      return ("label=");
    }

    public static string BNu()
    {
      return (" skipped=noProxy");
    }

    public static string BNV()
    {
      return ("mtu_failed");
    }

    public static string BNv()
    {
      return (" ok=[");
    }

    public static string atu()
    {
      return (",");
    }

    public static string BNW()
    {
      return ("] failed=[");
    }

    public static string aVu()
    {
      return ("]");
    }

    public static string BNw()
    {
      return ("google-1");
    }

    public static string BNX()
    {
      return ("stun.l.google.com");
    }

    public static string BNx()
    {
      return ("google-2");
    }

    public static string BNY()
    {
      return ("stun1.l.google.com");
    }

    public static string BNy()
    {
      return ("cloudflare");
    }

    public static string BNZ()
    {
      return ("stun.cloudflare.com");
    }

    public static string BNz()
    {
      return (": unresolved");
    }

    public static string BNO()
    {
      return (": rtt=");
    }

    public static string BnA()
    {
      return ("ms mapped=");
    }

    public static string BNp()
    {
      return (": socketError=");
    }

    public static string Bna()
    {
      return (": noResponse");
    }

    public static string BnB()
    {
      return ("nat=unknown");
    }

    public static string Bnb()
    {
      return ("nat=single");
    }

    public static string Bnc()
    {
      return ("nat=cone");
    }

    public static string BnC()
    {
      return ("nat=symmetric");
    }

    public static string LoadString5207()
    {
      return (" mappings=");
    }

    public static string BnD()
    {
      return (" localPort=");
    }

    public static string Bnd()
    {
      return ("stun");
    }

    public static string BnE()
    {
      return ("nat=error:");
    }

    public static string Bne()
    {
      return ("stun_failed");
    }

    public static string BnF()
    {
      return ("nordevio-latency:");
    }

    public static string aUV()
    {
      return ("latency");
    }

    public static string BnG()
    {
      return ("proxyError=");
    }

    public static string Bng()
    {
      return ("wsa");
    }

    public static string BgY()
    {
      return ("target=");
    }
  }
}
