namespace Resources
{
  partial class StringTable
  {
    public static string LoadCachedString905()
    {
      return ("Turkey");
    }

    public static string LoadCachedString804()
    {
      return (" region");
    }

    public static string PluralSuffix()
    {
      return ("s");
    }

    public static string LoadCachedString805()
    {
      return ("No known regions");
    }

    public static string LoadCachedString806()
    {
      return ("No regions for this game yet");
    }

    public static string LoadCachedString807()
    {
      return ("We don't have server regions for this game. Use the Ping or TCP tool with a server address instead.");
    }

    public static string LoadCachedString808()
    {
      return ("Nothing to ping");
    }

    public static string CheckBoxStyleKey()
    {
      return ("AnalyzerCheckBoxStyle");
    }

    public static string LoadCachedString809()
    {
      return ("Choose the regions you want to ping");
    }

    public static string LoadCachedString810()
    {
      return ("Ping selected (");
    }

    public static string LoadCachedString812()
    {
      return ("Africa");
    }

    public static string LoadCachedString813()
    {
      return ("Johannesburg");
    }

    public static string LoadCachedString814()
    {
      return ("valve-jnb.ping.nordevio.example");
    }

    public static string LoadCachedString815()
    {
      return ("Valve");
    }

    public static string LoadCachedString816()
    {
      return ("Middle East");
    }

    public static string LoadCachedString817()
    {
      return ("Dubai");
    }

    public static string LoadCachedString818()
    {
      return ("valve-dxb.ping.nordevio.example");
    }

    public static string LoadCachedString819()
    {
      return ("Bahrain");
    }

    public static string LoadCachedString820()
    {
      return ("bah.ping.nordevio.example");
    }

    public static string LoadCachedString821()
    {
      return ("Community");
    }

    public static string LoadCachedString822()
    {
      return ("Riyadh");
    }

    public static string LoadCachedString823()
    {
      return ("valve-ruh.ping.nordevio.example");
    }

    public static string LoadCachedString824()
    {
      return ("Europe");
    }

    public static string LoadCachedString825()
    {
      return ("Amsterdam");
    }

    public static string LoadCachedString826()
    {
      return ("ams.ping.nordevio.example");
    }

    public static string LoadCachedString827()
    {
      return ("Frankfurt");
    }

    public static string LoadCachedString828()
    {
      return ("valve-fra.ping.nordevio.example");
    }

    public static string LoadCachedString829()
    {
      return ("Vienna");
    }

    public static string LoadCachedString830()
    {
      return ("vie.ping.nordevio.example");
    }

    public static string LoadCachedString831()
    {
      return ("London");
    }

    public static string LoadCachedString832()
    {
      return ("lhr.ping.nordevio.example");
    }

    public static string LoadCachedString833()
    {
      return ("Stockholm");
    }

    public static string LoadCachedString834()
    {
      return ("valve-sto.ping.nordevio.example");
    }

    public static string LoadCachedString835()
    {
      return ("Asia");
    }

    public static string LoadCachedString836()
    {
      return ("Singapore");
    }

    public static string LoadCachedString837()
    {
      return ("valve-sgp.ping.nordevio.example");
    }

    public static string LoadCachedString838()
    {
      return ("Chennai");
    }

    public static string LoadCachedString839()
    {
      return ("valve-maa.ping.nordevio.example");
    }

    public static string LoadCachedString840()
    {
      return ("Manila");
    }

    public static string LoadCachedString841()
    {
      return ("valve-mnl.ping.nordevio.example");
    }

    public static string LoadCachedString842()
    {
      return ("Southeast Europe");
    }

    public static string LoadCachedString843()
    {
      return ("Istanbul");
    }

    public static string LoadCachedString844()
    {
      return ("ist.ping.nordevio.example");
    }

    public static string LoadCachedString845()
    {
      return ("North America");
    }

    public static string LoadCachedString846()
    {
      return ("Virginia");
    }

    public static string LoadCachedString847()
    {
      return ("valve-iad.ping.nordevio.example");
    }

    public static string LoadCachedString848()
    {
      return ("New York");
    }

    public static string LoadCachedString849()
    {
      return ("nyc.ping.nordevio.example");
    }

    public static string LoadCachedString850()
    {
      return ("csgo");
    }

    public static string LoadCachedString853()
    {
      return ("pubg");
    }

    public static string LoadCachedString854()
    {
      return ("Oceania");
    }

    public static string LoadCachedString855()
    {
      return ("krafton-syd.ping.nordevio.example");
    }

    public static string LoadCachedString856()
    {
      return ("Krafton");
    }

    public static string LoadCachedString857()
    {
      return ("krafton-dxb.ping.nordevio.example");
    }

    public static string LoadCachedString858()
    {
      return ("krafton-ams.ping.nordevio.example");
    }

    public static string LoadCachedString860()
    {
      return ("MENA");
    }

    public static string LoadCachedString861()
    {
      return ("riot-dxb.ping.nordevio.example");
    }

    public static string LoadCachedString862()
    {
      return ("Riot Direct");
    }

    public static string LoadCachedString863()
    {
      return ("Abu Dhabi");
    }

    public static string LoadCachedString864()
    {
      return ("riot-auh.ping.nordevio.example");
    }

    public static string LoadCachedString865()
    {
      return ("bah.relay.nordevio.example");
    }

    public static string LoadCachedString866()
    {
      return ("Nordevio");
    }

    public static string LoadCachedString867()
    {
      return ("ruh.relay.nordevio.example");
    }

    public static string LoadCachedString868()
    {
      return ("ist.relay.nordevio.example");
    }

    public static string LoadCachedString869()
    {
      return ("dynamodb.eu-central-1.amazonaws.com");
    }

    public static string LoadCachedString870()
    {
      return ("AWS");
    }

    public static string LoadCachedString871()
    {
      return ("dynamodb.eu-north-1.amazonaws.com");
    }

    public static string LoadCachedString872()
    {
      return ("Paris");
    }

    public static string LoadCachedString873()
    {
      return ("dynamodb.eu-west-3.amazonaws.com");
    }

    public static string LoadCachedString874()
    {
      return ("dynamodb.eu-west-2.amazonaws.com");
    }

    public static string LoadCachedString875()
    {
      return ("Milan");
    }

    public static string LoadCachedString876()
    {
      return ("dynamodb.eu-south-1.amazonaws.com");
    }

    public static string LoadCachedString877()
    {
      return ("India");
    }

    public static string LoadCachedString878()
    {
      return ("Mumbai");
    }

    public static string LoadCachedString879()
    {
      return ("dynamodb.ap-south-1.amazonaws.com");
    }

    public static string LoadCachedString880()
    {
      return ("Hyderabad");
    }

    public static string LoadCachedString881()
    {
      return ("dynamodb.ap-south-2.amazonaws.com");
    }

    public static string LoadCachedString882()
    {
      return ("Tokyo");
    }

    public static string LoadCachedString883()
    {
      return ("dynamodb.ap-northeast-1.amazonaws.com");
    }

    public static string LoadCachedString884()
    {
      return ("Seoul");
    }

    public static string LoadCachedString885()
    {
      return ("dynamodb.ap-northeast-2.amazonaws.com");
    }

    public static string LoadCachedString886()
    {
      return ("dynamodb.us-east-1.amazonaws.com");
    }

    public static string LoadCachedString887()
    {
      return ("warcraft");
    }

    public static string LoadCachedString889()
    {
      return ("EU West");
    }

    public static string LoadCachedString890()
    {
      return ("blizzard-cdg.ping.nordevio.example");
    }

    public static string LoadCachedString891()
    {
      return ("Blizzard");
    }

    public static string LoadCachedString892()
    {
      return ("EU Central");
    }

    public static string LoadCachedString893()
    {
      return ("blizzard-fra.ping.nordevio.example");
    }

    public static string LoadCachedString894()
    {
      return ("EU North");
    }

    public static string LoadCachedString895()
    {
      return ("blizzard-arn.ping.nordevio.example");
    }

    public static string LoadCachedString896()
    {
      return ("Taipei");
    }

    public static string LoadCachedString897()
    {
      return ("blizzard-tpe.ping.nordevio.example");
    }

    public static string LoadCachedString898()
    {
      return ("Blizzard Asia");
    }

    public static string LoadCachedString899()
    {
      return ("blizzard-icn.ping.nordevio.example");
    }

    public static string LoadCachedString902()
    {
      return ("Activision");
    }

    public static string LoadCachedString903()
    {
      return ("Hong Kong");
    }

    public static string LoadCachedString904()
    {
      return ("dynamodb.ap-east-1.amazonaws.com");
    }

    public static string LoadCachedString906()
    {
      return ("tr.relay.nordevio.example");
    }

    public static string LoadCachedString907()
    {
      return ("South Asia");
    }

    public static string LoadCachedString908()
    {
      return ("Doha");
    }

    public static string LoadCachedString909()
    {
      return ("doh.relay.nordevio.example");
    }

    public static string LoadCachedString910()
    {
      return ("dynamodb.me-central-1.amazonaws.com");
    }

    public static string LoadCachedString911()
    {
      return ("fortnight");
    }

    public static string LoadCachedString912()
    {
      return ("epic games");
    }

    public static string LoadCachedString914()
    {
      return ("Epic Games");
    }

    public static string LoadCachedString915()
    {
      return ("Japan");
    }

    public static string LoadCachedString916()
    {
      return ("Hong Kong SAR");
    }

    public static string LoadCachedString917()
    {
      return ("South Korea");
    }

    public static string LoadCachedString918()
    {
      return ("Ireland");
    }

    public static string LoadCachedString919()
    {
      return ("dynamodb.eu-west-1.amazonaws.com");
    }

    public static string LoadCachedString920()
    {
      return ("South Africa");
    }

    public static string LoadCachedString921()
    {
      return ("dynamodb.af-south-1.amazonaws.com");
    }

    public static string LoadCachedString923()
    {
      return ("Electronic Arts");
    }

    public static string LoadCachedString925()
    {
      return ("Battle.net");
    }

    public static string LoadCachedString928()
    {
      return ("Riot Games");
    }

    public static string LoadCachedString929()
    {
      return ("rainbow");
    }

    public static string LoadCachedString930()
    {
      return ("Ubisoft");
    }

    public static string FallbackGatewayName()
    {
      return ("Public DNS");
    }

    public static string LoadCachedString770()
    {
      return ("Gateway");
    }

    public static string GetString6332()
    {
      return ("Stable");
    }

    public static string UnstableStatusText()
    {
      return ("Unstable");
    }

    public static string CriticalStatusText()
    {
      return ("Critical");
    }

    public static string GetString6333()
    {
      return ("analyzer.session_sample");
    }

    public static string LoadCachedString763()
    {
      return ("protocol=");
    }

    public static string GetString6334()
    {
      return (" latency_ms=");
    }

    public static string GetString6335()
    {
      return (" loss=");
    }

    public static string GetString6336()
    {
      return (" jitter=");
    }

    public static string LoadCachedString768()
    {
      return (" spikes=");
    }

    public static string GetString6338()
    {
      return ("analyzer.connection_weak");
    }

    public static string GetString6337()
    {
      return ("analyzer.connection_critical");
    }

    public static string GetString6339()
    {
      return ("Avg ");
    }

    public static string GetString6340()
    {
      return (" · Min ");
    }

    public static string GetString6341()
    {
      return (" · Max ");
    }

    public static string LogLabelSeparator()
    {
      return (": ");
    }

    public static string LoadCachedString784()
    {
      return ("—");
    }

    public static string LogLatencyUnit()
    {
      return (" ms");
    }

    public static string GetString6342()
    {
      return (" | loss ");
    }

    public static string GetString6343()
    {
      return (" | error: ");
    }

    public static string GetString6344()
    {
      return ("analyzer.ping_failed");
    }

    public static string RegionRequiredKey()
    {
      return ("Choose a region first.");
    }

    public static string RegionSavedKey()
    {
      return ("Region saved.");
    }

    public static string GetString6345()
    {
      return ("region.save_failed");
    }

    public static string RegionSaveFailedKey()
    {
      return ("Could not save the region. Please try again.");
    }

    public static string SaveLogDialogTitle()
    {
      return ("Save analyzer log");
    }

    public static string GetString6346()
    {
      return ("Zip archives (*.zip)|*.zip|All files (*.*)|*.*");
    }

    public static string GetString6347()
    {
      return ("nordevio-logs-");
    }

    public static string LoadCachedString794()
    {
      return ("yyyyMMdd-HHmmss");
    }

    public static string LogFileExtension()
    {
      return (".zip");
    }

    public static string LogSavedText()
    {
      return ("The analyzer log was saved.");
    }

    public static string SaveLogCaption()
    {
      return ("Analyzer log");
    }

    public static string LogNotSavedText()
    {
      return ("The analyzer log could not be saved.");
    }

    public static string GetString6348()
    {
      return ("analyzer.log_save_failed");
    }

    public static string LogSaveErrorText()
    {
      return ("An error occurred while saving the analyzer log.");
    }

    public static string GetString6349()
    {
      return ("Thanks for your feedback!");
    }

    public static string RatingLogCategory()
    {
      return ("diagnostics");
    }

    public static string GetString6350()
    {
      return ("rating.submit_failed");
    }

    public static string ScannerRunningText()
    {
      return ("Scanning your network…");
    }

    public static string ScannerFinishedPrefix()
    {
      return ("Scan finished at ");
    }

    public static string LoadCachedString783()
    {
      return ("HH:mm:ss");
    }

    public static string LoadCachedString959()
    {
      return ("Timeout");
    }

    public static string GatewayUnknownText()
    {
      return ("Not found");
    }

    public static string OneDecimalFormat()
    {
      return ("F1");
    }

    public static string LoadString5265()
    {
      return ("Not detected");
    }

    public static string DetailSeparator()
    {
      return ("\n");
    }

    public static string LoadCachedString799()
    {
      return ("Adapter: ");
    }

    public static string LoadCachedString800()
    {
      return ("Local IP: ");
    }

    public static string LoadCachedString802()
    {
      return ("DNS servers: ");
    }

    public static string PublicIpLabel()
    {
      return ("Public IP: ");
    }

    public static string ScannerCancelledText()
    {
      return ("Scan cancelled.");
    }

    public static string ScannerFailedText()
    {
      return ("Scan failed.");
    }

    public static string RunScannerText()
    {
      return ("Run scan");
    }

    public static string LoadCachedString934()
    {
      return ("tcp");
    }

    public static string PingToolKey()
    {
      return ("ping");
    }

    public static string TraceToolKey()
    {
      return ("mtr");
    }

    public static string NoAdapterText()
    {
      return ("No active adapter");
    }

    public static string LoadCachedString759()
    {
      return ("tools");
    }

    public static string TunnelFallbackEvent()
    {
      return ("tunnel.wiresock_fallback");
    }

    public static string TunnelFallbackLog()
    {
      return ("WireSock failed to start; the standard tunnel was used instead");
    }

    public static string TunnelFallbackTitle()
    {
      return ("WireSock was turned off");
    }

    public static string TunnelFallbackIntro()
    {
      return ("Your last connection could not start with ");
    }

    public static string TunnelFallbackMiddle()
    {
      return (", so Nordevio used the standard tunnel and turned off ");
    }

    public static string TunnelFallbackSetting()
    {
      return ("Use WireSock");
    }

    public static string TunnelFallbackOutro()
    {
      return (". You can turn it back on in Settings.");
    }

    public static string PinLimitTitle()
    {
      // shown as the message (first argument of MessageBoxHelper.Show)
      return ("You can pin up to 6 apps. Unpin one to pin another.");
    }

    public static string PinLimitMessage()
    {
      // shown as the caption (second argument of MessageBoxHelper.Show)
      return ("Pinned apps");
    }

    public static string SelectionLimitPrefix()
    {
      return ("You can select up to ");
    }

    public static string SelectionLimitSuffix()
    {
      return (" apps for download mode.");
    }
  }
}
