namespace Resources
{
  partial class StringTable
  {
    public static string BGJ()
    {
      return ("console.reconnect_started");
    }

    public static string BfV()
    {
      return ("failures=");
    }

    public static string aLB()
    {
      return ("Reconnecting…");
    }

    public static string akl()
    {
      return ("Stopping…");
    }

    public static string aMT()
    {
      return ("Disconnect the game tunnel before routing a console.");
    }

    public static string aip()
    {
      return ("Please sign in first.");
    }

    public static string aqO()
    {
      return ("Select a server first.");
    }

    public static string BGj()
    {
      return (" is under maintenance. Please choose another server.");
    }

    public static string BGK()
    {
      return ("Server maintenance");
    }

    public static string aMU()
    {
      return ("No wired network adapter was found for LAN mode. Connect this PC to your router with a network cable.");
    }

    public static string aMV()
    {
      return ("Windows Mobile Hotspot is off. Turn it on in Windows settings and try again.");
    }

    public static string akm()
    {
      return ("Connecting…");
    }

    public static string acn()
    {
      return ("Starting console routing…");
    }

    public static string BGk()
    {
      return ("console.connect_started");
    }

    public static string BGL()
    {
      return ("mode=");
    }

    public static string BCT()
    {
      return (" code=");
    }

    public static string BGl()
    {
      return ("console.mtu_override");
    }

    public static string BGM()
    {
      return ("mtu=");
    }

    public static string BGm()
    {
      return ("tcp");
    }

    public static string ahm()
    {
      return ("The connection test through the tunnel failed.");
    }

    public static string BGN()
    {
      return ("console.connected");
    }

    public static string BGn()
    {
      return (" method=");
    }

    public static string aVI()
    {
      return (" viaTcp=");
    }

    public static string BGO()
    {
      return (" protocol=");
    }

    public static string BGo()
    {
      return ("Routing through ");
    }

    public static string BGP()
    {
      return (")");
    }

    public static string BGp()
    {
      return ("console.connect_failed");
    }

    public static string BGQ()
    {
      return ("connect_failed");
    }

    public static string BGq()
    {
      return ("Could not start console routing: ");
    }

    public static string ahl()
    {
      return ("Stop routing your console?");
    }

    public static string BGR()
    {
      return ("The server");
    }

    public static string BGr()
    {
      return ("console.route_lost");
    }

    public static string BGD()
    {
      return ("code=");
    }

    public static string BGS()
    {
      return (" stopped responding, so console routing was turned off.");
    }

    public static string BGs()
    {
      return ("Connection lost");
    }

    public static string BGt()
    {
      return ("console.heartbeat_retry_failed");
    }

    public static string BGT()
    {
      return ("console.heartbeat_failed");
    }

    public static string StaleHandshakeMarker()
    {
      return ("no handshake");
    }

    public static string HandshakeAgePattern()
    {
      return ("last handshake (\\d+)s ago");
    }

    public static string TcpFallbackLogMessage()
    {
      return ("console.tcp_fallback");
    }

    public static string FailedProbesPrefix()
    {
      return ("failedProbes=");
    }

    public static string ConnectionLostLogMessage()
    {
      return ("console.connection_lost");
    }

    public static string ConnectionUnstableStatus()
    {
      return ("Connection unstable");
    }

    public static string UnstableQualityText()
    {
      return ("Unstable");
    }

    public static string ReconnectingStatus()
    {
      return ("Reconnecting…");
    }

    public static string ReconnectingQualityText()
    {
      return ("Reconnecting");
    }

    public static string ReconnectFailedFallback()
    {
      return ("The tunnel did not respond after reconnecting.");
    }

    public static string ReconnectedLogMessage()
    {
      return ("console.reconnected");
    }

    public static string ReconnectFailedLogMessage()
    {
      return ("console.reconnect_failed");
    }

    public static string ReconnectFailedMessage()
    {
      return ("Console routing could not be restored and was stopped.");
    }

    public static string StoppingTestText()
    {
      return ("Stopping…");
    }

    public static string TestingServersPrefix()
    {
      return ("Testing servers: ");
    }

    public static string TestingServerPrefix()
    {
      return ("Testing ");
    }

    public static string TestProgressSuffix()
    {
      return (")…");
    }

    public static string aDs()
    {
      return ("Refresh in");
    }

    public static string fk()
    {
      return ("kick");
    }

    public static string adu()
    {
      return ("Remove {0} from the lobby?");
    }

    public static string eY()
    {
      return ("Lobby");
    }

    public static string fi()
    {
      return ("ban");
    }

    public static string adv()
    {
      return ("Ban {0} from the lobby? They will not be able to join again.");
    }

    public static string adt()
    {
      return ("Make {0} the owner of the lobby?");
    }

    public static string GetString6460()
    {
      return ("vlan.member_action_failed");
    }

    public static string adK()
    {
      return ("Create a new join code for this lobby? The old code will stop working.");
    }

    public static string GetString6461()
    {
      return ("vlan.unban_failed");
    }

    public static string GetString6475()
    {
      return ("startup.waiting_for_network");
    }

    public static string GetString6477()
    {
      return (" delayMs=");
    }

    public static string aiH()
    {
      return ("Waiting for Windows to finish starting…");
    }

    public static string fg()
    {
      return ("Something went wrong. Please try again.");
    }

    public static string ConnectStartText()
    {
      return ("Starting the Plexa engine…");
    }

    public static string ConnectFailedLogText()
    {
      return ("plexa.connect_failed");
    }

    public static string ConnectRoutesText()
    {
      return ("Measuring routes…");
    }

    public static string ConnectedExitPrefix()
    {
      return ("Exit: ");
    }

    public static string ConnectedRouteSeparator()
    {
      return (" · ");
    }

    public static string ConnectDoneText()
    {
      return ("Connected");
    }

    public static string ConnectedLogText()
    {
      return ("plexa.connected");
    }

    public static string GetString6441()
    {
      return ("driver=");
    }

    public static string RouteCountSeparator()
    {
      return (" paths=");
    }

    public static string GetString6440()
    {
      return ("plexa.connect_aborted");
    }

    public static string SettingsLogCategory()
    {
      return ("settings");
    }

    public static string GetString6442()
    {
      return ("settings.tunnel_method_changed");
    }

    public static string HotspotUnavailableText()
    {
      return ("Mobile hotspot is off");
    }

    public static string NoDeviceTitleText()
    {
      return ("No console connected");
    }

    public static string NoDeviceDetailText()
    {
      return ("Turn on Windows Mobile Hotspot, then connect your console to its Wi-Fi.");
    }

    public static string HotspotOffStatusText()
    {
      return ("Hotspot turned off");
    }

    public static string GetString6443()
    {
      return ("Hotspot is on (");
    }

    public static string WaitingDeviceTitleText()
    {
      return ("Waiting for your console");
    }

    public static string WaitingDeviceDetailText()
    {
      return ("Connect your console to the hotspot Wi-Fi network.");
    }

    public static string GetString6445()
    {
      return ("1 device connected");
    }

    public static string GetString6444()
    {
      return (" devices connected");
    }

    public static string GetString6446()
    {
      return (" on the hotspot");
    }

    public static string GetString6447()
    {
      return ("Console left the hotspot");
    }

    public static string DeviceLostQualityText()
    {
      return ("No device");
    }

    public static string GetString6448()
    {
      return ("console.hotspot_refresh_failed");
    }

    public static string NoLanAdapterText()
    {
      return ("No wired network adapter found");
    }

    public static string NoLanDeviceTitleText()
    {
      return ("No network cable");
    }

    public static string NoLanDeviceDetailText()
    {
      return ("Connect this PC and your console to the same router with network cables.");
    }

    public static string GetString6449()
    {
      return (" (");
    }

    public static string GetString6450()
    {
      return (", gateway ");
    }

    public static string LanAdapterSuffix()
    {
      return (")");
    }

    public static string NoLanAddressTitleText()
    {
      return ("No free address");
    }

    public static string NoLanAddressDetailText()
    {
      return ("Could not find a free IP address for the console on this network.");
    }

    public static string GetString6453()
    {
      return ("Set the console IP address to ");
    }

    public static string GetString6454()
    {
      return (". A cable is plugged into \"");
    }

    public static string GetString6455()
    {
      return ("\", but routing uses \"");
    }

    public static string GetString6456()
    {
      return ("\". Connect the console to the same network as this adapter.");
    }

    public static string GetString6457()
    {
      return ("Set the console IP address to ");
    }

    public static string GetString6458()
    {
      return (", with this PC as gateway, then test the connection on the console.");
    }

    public static string LanDeviceReadyTitleText()
    {
      return ("Console reachable");
    }

    public static string GetString6451()
    {
      return ("The console at ");
    }

    public static string GetString6452()
    {
      return (" is reachable. You can start routing.");
    }

    public static string GetString6459()
    {
      return ("console.lan_refresh_failed");
    }
  }
}
