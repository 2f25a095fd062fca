namespace Resources
{
  partial class StringTable
  {
    public static string pp()
    {
      return ("DE");
    }

    public static string pQ()
    {
      return ("Germany");
    }

    public static string pq()
    {
      return ("آلمان");
    }

    public static string pR()
    {
      return ("NL");
    }

    public static string pr()
    {
      return ("Netherlands");
    }

    public static string pS()
    {
      return ("هلند");
    }

    public static string ps()
    {
      return ("FR");
    }

    public static string pT()
    {
      return ("France");
    }

    public static string pt()
    {
      return ("فرانسه");
    }

    public static string pU()
    {
      return ("FI");
    }

    public static string pu()
    {
      return ("Finland");
    }

    public static string pV()
    {
      return ("فنلاند");
    }

    public static string EA()
    {
      return ("GB");
    }

    public static string pv()
    {
      return ("United Kingdom");
    }

    public static string pW()
    {
      return ("بریتانیا");
    }

    public static string pw()
    {
      return ("UK");
    }

    public static string pX()
    {
      return ("SE");
    }

    public static string px()
    {
      return ("Sweden");
    }

    public static string pY()
    {
      return ("سوئد");
    }

    public static string py()
    {
      return ("PL");
    }

    public static string pZ()
    {
      return ("Poland");
    }

    public static string pz()
    {
      return ("لهستان");
    }

    public static string QA()
    {
      return ("AT");
    }

    public static string Qa()
    {
      return ("Austria");
    }

    public static string QB()
    {
      return ("اتریش");
    }

    public static string Qb()
    {
      return ("IT");
    }

    public static string QC()
    {
      return ("Italy");
    }

    public static string Qc()
    {
      return ("ایتالیا");
    }

    public static string QD()
    {
      return ("ES");
    }

    public static string Qd()
    {
      return ("Spain");
    }

    public static string QE()
    {
      return ("اسپانیا");
    }

    public static string Qe()
    {
      return ("AE");
    }

    public static string QF()
    {
      return ("United Arab Emirates");
    }

    public static string Qf()
    {
      return ("امارات متحده عربی");
    }

    public static string QG()
    {
      return ("US");
    }

    public static string Qg()
    {
      return ("United States");
    }

    public static string QH()
    {
      return ("آمریکا");
    }

    public static string Qh()
    {
      return ("CA");
    }

    public static string QI()
    {
      return ("Canada");
    }

    public static string Qi()
    {
      return ("کانادا");
    }

    public static string QJ()
    {
      return ("AM");
    }

    public static string Qj()
    {
      return ("Armenia");
    }

    public static string QK()
    {
      return ("ارمنستان");
    }

    public static string Qk()
    {
      return ("TR");
    }

    public static string QL()
    {
      return ("ترکیه");
    }

    public static string Ql()
    {
      return ("Help");
    }

    public static string QM()
    {
      return ("Replay this tour");
    }

    public static string Qm()
    {
      return ("Press the ? button on any Plexa page to see its tour again.");
    }

    public static string QN()
    {
      return ("Welcome to Plexa");
    }

    public static string Qn()
    {
      return ("Plexa sends a game or app over up to 3 routes at once, so one bad route does not cause lag.");
    }

    public static string QO()
    {
      return ("Pick a game");
    }

    public static string Qo()
    {
      return ("Choose the game you want to route. Plexa finds its processes for you.");
    }

    public static string QP()
    {
      return ("Or pick an app");
    }

    public static string Qp()
    {
      return ("Browsers, launchers and other apps can get their own route too.");
    }

    public static string QQ()
    {
      return ("Search");
    }

    public static string Qq()
    {
      return ("Find it fast");
    }

    public static string QR()
    {
      return ("Type part of a name to filter the list.");
    }

    public static string Qr()
    {
      return ("Your routes");
    }

    public static string QS()
    {
      return ("Every game or app you set up is listed here with its exit and relays.");
    }

    public static string Qs()
    {
      return ("Pause");
    }

    public static string QT()
    {
      return ("Pause Plexa anytime");
    }

    public static string Qt()
    {
      return ("Pause stops all routes but keeps your setup. Resume to start them again.");
    }

    public static string QU()
    {
      return ("Set up a route");
    }

    public static string Qu()
    {
      return ("Choose how Plexa picks the exit and relays for this game or app.");
    }

    public static string QV()
    {
      return ("This route is saved");
    }

    public static string Qv()
    {
      return ("It shows the exit and relays in use. Remove it to start over.");
    }

    public static string QW()
    {
      return ("How it works");
    }

    public static string Qw()
    {
      return ("The path of your traffic");
    }

    public static string QX()
    {
      return ("Your PC sends traffic over the relays to the exit server, and from there to the game server.");
    }

    public static string Qx()
    {
      return ("Automatic");
    }

    public static string QY()
    {
      return ("Let Plexa choose");
    }

    public static string Qy()
    {
      return ("Plexa tests the exits and relays and picks the fastest ones for you.");
    }

    public static string QZ()
    {
      return ("Manual");
    }

    public static string Qz()
    {
      return ("Choose it yourself");
    }

    public static string qA()
    {
      return ("Pick the exit server and up to 3 relays by hand.");
    }

    public static string qa()
    {
      return ("Pick a country");
    }

    public static string qB()
    {
      return ("Plexa tests the exits of the country you choose.");
    }

    public static string qb()
    {
      return ("Choose a country");
    }

    public static string qC()
    {
      return ("Where your traffic leaves");
    }

    public static string qc()
    {
      return ("Pick a country close to the game server, or All countries to test every exit.");
    }

    public static string qD()
    {
      return ("country");
    }

    public static string qd()
    {
      return ("Test");
    }

    public static string qE()
    {
      return ("Test and compare");
    }

    public static string qe()
    {
      return ("Plexa measures ping, jitter and loss on every exit and relay. It takes a few seconds.");
    }

    public static string qF()
    {
      return ("country-test");
    }

    public static string qf()
    {
      return ("Test results");
    }

    public static string qG()
    {
      return ("The best routes Plexa found, and every route you can choose from.");
    }

    public static string qg()
    {
      return ("The fastest route");
    }

    public static string qH()
    {
      return ("This relay and exit had the lowest ping and jitter.");
    }

    public static string qh()
    {
      return ("Apply");
    }

    public static string qI()
    {
      return ("Use it with one click");
    }

    public static string qi()
    {
      return ("Saves the suggested route. With two good relays on the same exit, Plexa uses both.");
    }

    public static string qJ()
    {
      return ("All routes");
    }

    public static string qj()
    {
      return ("Or combine them yourself");
    }

    public static string qK()
    {
      return ("Tick up to 3 routes on the same exit. Routes that did not reply are hidden.");
    }

    public static string dC()
    {
      return ("manual-routes");
    }

    public static string qk()
    {
      return ("Use");
    }

    public static string qL()
    {
      return ("Save your pick");
    }

    public static string ql()
    {
      return ("Saves the routes you ticked for this game or app.");
    }

    public static string dc()
    {
      return ("use-selected");
    }

    public static string qM()
    {
      return ("Choose manually");
    }

    public static string qm()
    {
      return ("Pick the exit server and the relays your traffic takes.");
    }

    public static string qN()
    {
      return ("Full exits cannot be picked. The numbers show the users on each exit.");
    }

    public static string qn()
    {
      return ("exit");
    }

    public static string qO()
    {
      return ("Relays");
    }

    public static string qo()
    {
      return ("Relays carry your traffic");
    }

    public static string qP()
    {
      return ("Each relay is a separate path to the exit. Traffic goes over all of them at once.");
    }

    public static string qp()
    {
      return ("relays");
    }

    public static string qQ()
    {
      return ("Relay");
    }

    public static string qq()
    {
      return ("Pick a relay");
    }

    public static string qR()
    {
      return ("Choose a relay for each row. Its ping, jitter and loss show next to it.");
    }

    public static string qr()
    {
      return ("relay");
    }

    public static string qS()
    {
      return ("Add");
    }

    public static string qs()
    {
      return ("Add another relay");
    }

    public static string qT()
    {
      return ("Use up to 3 relays. Each one adds stability and uses more data.");
    }

    public static string qt()
    {
      return ("add-relay");
    }

    public static string qU()
    {
      return ("Measure again");
    }

    public static string qu()
    {
      return ("Measure the relays again after you change them.");
    }

    public static string qV()
    {
      return ("remeasure");
    }

    public static string df()
    {
      return ("Route map");
    }

    public static string qv()
    {
      return ("See your route");
    }

    public static string qW()
    {
      return ("Shows how your traffic travels over the relays to the exit.");
    }

    public static string qw()
    {
      return ("Shortcut");
    }

    public static string qX()
    {
      return ("Not sure? Let Plexa test all exits and pick the best route.");
    }

    public static string qx()
    {
      return ("auto-route");
    }

    public static string qY()
    {
      return ("Save the route");
    }

    public static string qy()
    {
      return ("Save to start using this exit and these relays for the game or app.");
    }

    public static string qZ()
    {
      return ("save-route");
    }

    public static string qz()
    {
      return ("Your routes");
    }

    public static string RA()
    {
      return ("See and manage the routes Plexa runs.");
    }

    public static string Ra()
    {
      return ("Plexa status");
    }

    public static string RB()
    {
      return ("Shows whether Plexa is on and how many routes are active.");
    }

    public static string Rb()
    {
      return ("targets");
    }

    public static string RC()
    {
      return ("Route");
    }

    public static string Rc()
    {
      return ("One card per game or app");
    }

    public static string RD()
    {
      return ("Each card shows the exit and relays of a route and whether it is connected.");
    }

    public static string Rd()
    {
      return ("target");
    }

    public static string RE()
    {
      return ("Stops every route at once. Your saved routes stay.");
    }

    public static string Re()
    {
      return ("Connection details");
    }

    public static string RF()
    {
      return ("A short tour of the connection details.");
    }

    public static string Rf()
    {
      return ("Quality");
    }

    public static string Eu()
    {
      return ("Connection quality");
    }

    public static string RG()
    {
      return ("Ping, jitter and loss of the route, updated every second.");
    }

    public static string EV()
    {
      return ("quality");
    }

    public static string Rg()
    {
      return ("Graph");
    }

    public static string RH()
    {
      return ("Live graph");
    }

    public static string Rh()
    {
      return ("Follow ping and loss over time to spot spikes.");
    }

    public static string Ez()
    {
      return ("graph");
    }

    public static string RI()
    {
      return ("Copy");
    }

    public static string Ri()
    {
      return ("Share the details");
    }

    public static string RJ()
    {
      return ("Copy the numbers to send them to support.");
    }

    public static string eA()
    {
      return ("copy");
    }

    public static string Rj()
    {
      return ("Traffic per app");
    }

    public static string RK()
    {
      return ("See how much data each game or app used.");
    }

    public static string Rl()
    {
      return ("engine.window_failed");
    }

    public static string RM()
    {
      return (" #");
    }

    public static string Rm()
    {
      return (" (full)");
    }

    public static string ek()
    {
      return ("Direct");
    }

    public static string Rn()
    {
      return ("+50% data");
    }

    public static string RN()
    {
      return ("Active");
    }

    public static string RO()
    {
      return ("Game");
    }

    public static string Ro()
    {
      return ("plexa.monitor_tick_failed");
    }

    public static string AutoRelayKey()
    {
      return ("Direct");
    }

    public static string RelayAvatarTitle()
    {
      return ("Relay");
    }

    public static string RelayAvatarCaption()
    {
      return ("Relay server");
    }

    public static string RelaySlowerLabel()
    {
      return ("Slower");
    }

    public static string RelayFastestLabel()
    {
      return ("Fastest");
    }

    public static string RelayMeasuringText()
    {
      return ("Measuring…");
    }

    public static string RelayCountSeparator()
    {
      return (" of ");
    }

    public static string RelayCountSuffix()
    {
      return (" relays");
    }

    public static string RemoveRelayTooltip()
    {
      return ("Remove this relay");
    }

    public static string RelayRowAnchorKey()
    {
      return ("relay");
    }

    public static string MeasuringRelaysText()
    {
      return ("Measuring relays…");
    }

    public static string RelaysMeasuredText()
    {
      return ("Relays measured.");
    }

    public static string RelayMeasureFailedText()
    {
      return ("Could not measure the relays. Try again.");
    }

    public static string StatusEllipsis()
    {
      return ("…");
    }

    public static string RelayLimitPrefix()
    {
      return ("No more relays can be added (at most ");
    }

    public static string ExitFullUsersPrefix()
    {
      return (" is full (");
    }

    public static string UsersSeparator()
    {
      return ("/");
    }

    public static string ExitFullSuffix()
    {
      return (" users). Choose another exit.");
    }

    public static string RouteSavedEvent()
    {
      return ("plexa.route_saved");
    }

    public static string KeyExitSeparator()
    {
      return (" exit=");
    }

    public static string ExitRelaysSeparator()
    {
      return (" relays=");
    }

    public static string RelaysSuffix()
    {
      return (" manual");
    }

    public static string RemoveTargetPrefix()
    {
      return ("Remove the saved route for ");
    }

    public static string LastRelayNotice()
    {
      return ("A route needs at least one relay.");
    }

    public static string ExitPageEditTitle()
    {
      return ("Edit route");
    }

    public static string ExitDetailsAnchor()
    {
      return ("auto-route");
    }

    public static string ExitLoadingText()
    {
      return ("Loading exit servers…");
    }

    public static string NoExitsText()
    {
      return ("No exit servers are available right now. Try again in a few minutes.");
    }

    public static string ExitPickerHint()
    {
      return ("Your traffic leaves the tunnel here. Pick an exit close to the game server.");
    }

    public static string ExitPickerAnchor()
    {
      return ("exit");
    }

    public static string RelayRouteTitle()
    {
      return ("Relays");
    }

    public static string RelayRouteHint()
    {
      return ("Your traffic reaches the exit over these relays at the same time. Use up to 3.");
    }

    public static string AddRelayText()
    {
      return ("Add relay");
    }

    public static string AddRelayGlyph()
    {
      return ("M11,5 H13 V11 H19 V13 H13 V19 H11 V13 H5 V11 H11 Z");
    }

    public static string ConnectRelaysText()
    {
      return ("Show route map");
    }

    public static string GetString6362()
    {
      return ("M6,4 A2,2 0 1 1 6,8 A2,2 0 1 1 6,4 Z M6,16 A2,2 0 1 1 6,20 A2,2 0 1 1 6,16 Z M18,10 A2,2 0 1 1 18,14 A2,2 0 1 1 18,10 Z M7,6.2 L16.5,11 L16.5,13 L7,17.8 L7,16 L14.6,12 L7,8 Z");
    }

    public static string RelayRowsAnchor()
    {
      return ("relays");
    }

    public static string AddRelayAnchor()
    {
      return ("add-relay");
    }

    public static string RefreshRelaysAnchor()
    {
      return ("remeasure");
    }

    public static string SaveExitText()
    {
      return ("Save route");
    }

    public static string GetString6363()
    {
      return ("M9,16.2 L4.8,12 L3.4,13.4 L9,19 L21,7 L19.6,5.6 Z");
    }

    public static string GetString6364()
    {
      return ("M19,6.41 L17.59,5 L12,10.59 L6.41,5 L5,6.41 L10.59,12 L5,17.59 L6.41,19 L12,13.41 L17.59,19 L19,17.59 L13.41,12 Z");
    }

    public static string SaveExitAnchor()
    {
      return ("save-route");
    }

    public static string PausedTitle()
    {
      return ("Plexa is paused");
    }

    public static string ConnectedTargetsTitle()
    {
      return ("Plexa is on");
    }

    public static string TargetsTitle()
    {
      return ("Plexa routes");
    }

    public static string TargetsPluralSuffix()
    {
      return ("s");
    }

    public static string PausedSubtitle()
    {
      return ("Your routes stay saved. Resume to turn them on again.");
    }

    public static string GetString6365()
    {
      return (" route");
    }

    public static string GetString6366()
    {
      return (" active · ");
    }

    public static string TargetsSubtitle()
    {
      return ("Each game or app gets its own exit and up to 3 relays.");
    }

    public static string StopAllText()
    {
      return ("Turn all off");
    }

    public static string TargetsHeaderAnchor()
    {
      return ("targets");
    }

    public static string NoTargetsTitle()
    {
      return ("No routes yet");
    }

    public static string NoTargetsHint()
    {
      return ("Pick a game or app on the Home page to set up its route.");
    }

    public static string PausedStatus()
    {
      return ("Paused");
    }

    public static string UnavailableStatus()
    {
      return ("Unavailable");
    }

    public static string IdleStatus()
    {
      return ("Off");
    }

    public static string TargetCardAnchor()
    {
      return ("target");
    }

    public static string Dz()
    {
      return ("Use selected routes");
    }

    public static string dA()
    {
      return (" relay");
    }

    public static string dB()
    {
      return ("RouteCheckBoxStyle");
    }

    public static string db()
    {
      return (" routes hidden (no reply)");
    }

    public static string dD()
    {
      return ("plexa.target_saved");
    }

    public static string de()
    {
      return ("measuring…");
    }

    public static string OnboardingSkipAllTooltip()
    {
      return ("Skip tour");
    }

    public static string OnboardingStepSeparator()
    {
      return (" / ");
    }

    public static string OnboardingFinishText()
    {
      return ("Done");
    }

    public static string OnboardingNextText()
    {
      return ("Next");
    }

    public static string ConnectionWindowOpenedLog()
    {
      return ("connection_window.opened");
    }

    public static string ConnectedLogLabel()
    {
      return ("connected=");
    }

    public static string DownloadModeLogLabel()
    {
      return (" download=");
    }

    public static string ConnectionWindowClosedLog()
    {
      return ("connection_window.closed");
    }

    public static string RestoreMainLogLabel()
    {
      return ("restore_main=");
    }

    public static string ClosedConnectedLogLabel()
    {
      return (" connected=");
    }

    public static string UiFontFamily()
    {
      return ("Segoe UI");
    }

    public static string TrayConnectedToServerText()
    {
      return ("Connected to ");
    }

    public static string DisconnectText()
    {
      return ("Disconnect");
    }

    public static string TrayDisconnectTooltip()
    {
      return ("\uE711");
    }

    public static string TrayHomeText()
    {
      return ("Home");
    }

    public static string TrayHomeTooltip()
    {
      return ("\uE80F");
    }

    public static string TrayDownloadText()
    {
      return ("Download");
    }

    public static string TrayDownloadTooltip()
    {
      return ("\uE896");
    }

    public static string DashboardConsoleText()
    {
      return ("Console");
    }

    public static string TrayConsoleTooltip()
    {
      return ("\uE7FC");
    }

    public static string DnsText()
    {
      return ("Smart DNS");
    }

    public static string TrayVlanText()
    {
      return ("LAN lobbies");
    }

    public static string TrayVlanTooltip()
    {
      return ("\uE716");
    }

    public static string TrayNetworkText()
    {
      return ("Network analyzer");
    }

    public static string TrayNetworkTooltip()
    {
      return ("\uE9D9");
    }

    public static string TrayPcBoostText()
    {
      return ("PC Boost");
    }

    public static string TrayPcBoostTooltip()
    {
      return ("\uE945");
    }

    public static string RewardsText()
    {
      return ("Rewards");
    }

    public static string TrayRewardsTooltip()
    {
      return ("\uE734");
    }

    public static string TraySettingsText()
    {
      return ("Settings");
    }

    public static string TraySettingsTooltip()
    {
      return ("\uE713");
    }

    public static string TrayAboutText()
    {
      return ("About");
    }

    public static string TrayOpenNordevio()
    {
      return ("Open Nordevio");
    }

    public static string TrayOpenTooltip()
    {
      return ("\uE8A7");
    }

    public static string TrayQuitLabel()
    {
      return ("Quit");
    }

    public static string TrayQuitTooltip()
    {
      return ("\uE7E8");
    }

    public static string FaFontFamily()
    {
      return ("Segoe MDL2 Assets");
    }

    public static string IranAppSearchPlaceholder()
    {
      return ("Enter a lobby code");
    }

    public static string IranAppNamesSearchPlaceholder()
    {
      return ("Search lobbies");
    }

    public static string BanSearchPlaceholder()
    {
      return ("Search banned players");
    }

    public static string dX()
    {
      return ("default");
    }

    public static string BgX()
    {
      return ("processes.scan_failed");
    }

    public static string Bgx()
    {
      return ("processes.resolved");
    }

    public static string Bgy()
    {
      return (" base=");
    }

    public static string BgZ()
    {
      return (" found=");
    }

    public static string Bgz()
    {
      return (" merged=");
    }

    public static string Bfm()
    {
      return (" names=[");
    }

    public static string BHA()
    {
      return ("plexa.proxy_stop_failed");
    }

    public static string BHa()
    {
      return ("plexa.pause_save_failed");
    }

    public static string BHb()
    {
      return ("plexa.paused");
    }

    public static string BHB()
    {
      return ("plexa.resumed");
    }

    public static string ExitPanelTitle()
    {
      return ("Find the best route");
    }

    public static string StepLoadExits()
    {
      return ("Load exit servers");
    }

    public static string StepFilterExits()
    {
      return ("Filter exits");
    }

    public static string StepTestExits()
    {
      return ("Test exits and relays");
    }

    public static string GetString6320()
    {
      return ("Preparing…");
    }

    public static string ResultsSectionTitle()
    {
      return ("Results");
    }

    public static string ApplyButtonLabel()
    {
      return ("Use results");
    }

    public static string CancelButtonLabel()
    {
      return ("Cancel");
    }

    public static string GetString6321()
    {
      return ("M19,6.41 L17.59,5 L12,10.59 L6.41,5 L5,6.41 L10.59,12 L5,17.59 L6.41,19 L12,13.41 L17.59,19 L19,17.59 L13.41,12 Z");
    }

    public static string GetString6322()
    {
      return (" exit servers found");
    }

    public static string NoExitsFound()
    {
      return ("No exit servers were found.");
    }

    public static string NoFreeExitsStep()
    {
      return ("All exits are full");
    }

    public static string NoFreeExitsStatus()
    {
      return ("Every exit here is full right now. Pick another country or try again later.");
    }

    public static string GetString6323()
    {
      return (" free exits, ");
    }

    public static string GetString6324()
    {
      return (" relays");
    }

    public static string GetString6325()
    {
      return (" free exits, ");
    }

    public static string FullExitsPrefix()
    {
      return (" · ");
    }

    public static string GetString6326()
    {
      return (" full");
    }

    public static string TestingExitsPrefix()
    {
      return ("Testing ");
    }

    public static string GetString6327()
    {
      return (" exits…");
    }

    public static string ReachableOfSeparator()
    {
      return (" of ");
    }

    public static string GetString6328()
    {
      return (" routes replied");
    }

    public static string CancelledWithResults()
    {
      return ("Test stopped. The routes measured so far are kept.");
    }

    public static string GetString6329()
    {
      return ("Test cancelled.");
    }

    public static string GetString6330()
    {
      return ("plexa.exit_test_failed");
    }

    public static string ExitLoadFailed()
    {
      return ("Could not load the exit servers. Check your connection and try again.");
    }

    public static string DefaultPathLabel()
    {
      return ("default");
    }

    public static string GetString6352()
    {
      return ("Item removed.");
    }

    public static string GetString6351()
    {
      return ("Item equipped.");
    }

    public static string GetString6353()
    {
      return ("item_not_owned");
    }

    public static string up()
    {
      return ("You do not own this item yet.");
    }

    public static string GetString6354()
    {
      return ("item_not_found");
    }

    public static string GetString6356()
    {
      return ("This item is no longer available.");
    }

    public static string GetString6355()
    {
      return ("item_not_equippable");
    }

    public static string ur()
    {
      return ("This item cannot be equipped.");
    }

    public static string us()
    {
      return ("Could not equip the item. Try again later.");
    }

    public static string GetString6357()
    {
      return ("cosmetics.equip_failed");
    }

    public static string aOT()
    {
      return ("Find the best route");
    }

    public static string aOt()
    {
      return ("Loading countries…");
    }

    public static string aOu()
    {
      return ("No exit servers are available right now. Try again in a few minutes.");
    }

    public static string aOX()
    {
      return ("Plexa tests every exit in the country you pick and keeps the fastest relays.");
    }

    public static string aOY()
    {
      return ("All countries");
    }

    public static string GetString6358()
    {
      return ("Test all ");
    }

    public static string GetString6359()
    {
      return ("1 exit");
    }

    public static string GetString6360()
    {
      return (" full");
    }

    public static string aOZ()
    {
      return ("Test exits");
    }

    public static string GetString6361()
    {
      return ("M8,5 L19,12 L8,19 Z");
    }

    public static string RouteCurvePathFormat()
    {
      return ("M {0},{1} Q {2},{1} {2},{3} Q {2},{5} {4},{5} L {6},{7}");
    }

    public static string RouteDiagramTitle()
    {
      return ("Route map");
    }

    public static string CloseIconGlyph()
    {
      return ("Close");
    }

    public static string RouteDiagramDescription()
    {
      return ("Your traffic goes out over every relay at once and meets again at the exit server. The first copy to arrive is used.");
    }

    public static string WarningIconGlyph()
    {
      return ("M1,21 H23 L12,2 Z M13,18 H11 V16 H13 Z M13,14 H11 V10 H13 Z");
    }

    public static string RouteDialogCaption()
    {
      return ("Third relay");
    }

    public static string RouteDialogTitle()
    {
      return ("Add a third relay?");
    }

    public static string RouteDialogDescription()
    {
      return ("Plexa sends every packet over each relay. A third relay adds stability but uses about 50% more data than two.");
    }

    public static string RouteStepFirst()
    {
      return ("Relay 1");
    }

    public static string RouteStepSecond()
    {
      return ("Relay 2");
    }

    public static string RouteStepThird()
    {
      return ("Relay 3");
    }

    public static string RouteSummaryTitle()
    {
      return ("Each relay carries a full copy");
    }

    public static string RouteSummaryDescription()
    {
      return ("Data use grows with every relay you add.");
    }

    public static string RouteRequiredBadge()
    {
      return ("×3");
    }

    public static string DeclineButtonText()
    {
      return ("Keep 2 relays");
    }

    public static string AcceptButtonText()
    {
      return ("Add relay 3");
    }

    public static string AcceptButtonIcon()
    {
      return ("M11,5 H13 V11 H19 V13 H13 V19 H11 V13 H5 V11 H11 Z");
    }

    public static string ApplicationIdPrefix()
    {
      return ("app:");
    }

    public static string SummaryRoutesPrefix()
    {
      return ("Routes: ");
    }

    public static string SummaryExitsSeparator()
    {
      return (" via ");
    }

    public static string TrafficEmptyText()
    {
      return ("No traffic yet.");
    }

    public static string BrowseButtonTextPart()
    {
      return ("BrowseButtonText");
    }

    public static string BrowseButtonLabel()
    {
      return ("Manage routes");
    }

    public static string GetString6367()
    {
      return ("plexa.route_lists_submit_failed");
    }

    public static string dn()
    {
      return ("app:");
    }

    public static string ca()
    {
      return ("plexa");
    }

    public static string GetString6368()
    {
      return ("plexa.route_connect_error");
    }

    public static string GetString6369()
    {
      return ("exit_full");
    }

    public static string GetString6370()
    {
      return ("plexa.route_connect_failed");
    }

    public static string GetString6371()
    {
      return ("plexa.route_connected");
    }

    public static string dd()
    {
      return (" exit=");
    }

    public static string dE()
    {
      return (" relays=");
    }

    public static string Bfw()
    {
      return (" active=");
    }

    public static string aOg()
    {
      return ("Steam");
    }

    public static string uu()
    {
      return ("Sign in first to link your Steam account.");
    }

    public static string GetString6372()
    {
      return ("https://steamcommunity.com/openid/");
    }

    public static string GetString6373()
    {
      return ("The Steam sign-in link is not valid.");
    }

    public static string uv()
    {
      return ("Steam sign-in opened in your browser. Finish it there.");
    }

    public static string oJ()
    {
      return ("Waiting for Steam sign-in…");
    }

    public static string GetString6374()
    {
      return ("steam.link_failed");
    }

    public static string uX()
    {
      return ("Could not open the Steam sign-in. Try again.");
    }

    public static string Fk()
    {
      return ("tunnel");
    }

    public static string BfJ()
    {
      return ("vlan");
    }

    public static string GetString6375()
    {
      return ("vlan.tunnel_start_failed");
    }

    public static string GetString6376()
    {
      return ("tunnel_start_failed");
    }

    public static string ada()
    {
      return ("Could not start the LAN tunnel. Try again.");
    }

    public static string Fu()
    {
      return ("invalid_capacity");
    }

    public static string FX()
    {
      return ("server_unavailable");
    }

    public static string GetString6377()
    {
      return ("vlan.connect_failed");
    }

    public static string aMI()
    {
      return ("Console routing is off.");
    }

    public static string GetString6378()
    {
      return ("plexa.route_disconnect_failed");
    }
  }
}
