/*
 * Holds one route as read from JSON: plain backing-field properties carry the serialized data, and
 * JsonIgnore members hold measurements set from outside plus values computed from them for WPF
 * binding. Latency, jitter, loss and network-score results are turned into display texts, status
 * words, brushes and quality bars. Only the IsTesting setter and UpdateImage raise
 * PropertyChanged, so other assignments reach bound views only when they re-read the object. The
 * server image is decoded on first read and cached until UpdateImage clears it.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ApiClient;
using ApiModels;
using Nordevio.Infrastructure;

namespace App.Applications;

public sealed class RouteEntry : INotifyPropertyChanged, IRouteModel
{
    /// <summary>
    /// Raised with the names of derived properties, so bindings on those names refresh after the
    /// state they read changes.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    private bool isTesting;

    [JsonIgnore]
    public bool IsTesting
    {
        get => isTesting;
        set
        {
            // Returning on an unchanged value avoids raising notifications when nothing moved.
            if (isTesting == value)
            {
                return;
            }
            isTesting = value;
            // LatencyText shows an ellipsis while testing and the measured value afterwards, so
            // its binding must re-read on each toggle.
            PropertyChanged?.Invoke(this, new(nameof(LatencyText)));
            PropertyChanged?.Invoke(this, new(nameof(PingStatusBrush)));
        }
    }

    private string id = string.Empty;

    [JsonPropertyName("id")]
    public string Id { get => id; set => id = value; }

    private string code = string.Empty;

    [JsonPropertyName("code")]
    public string Code { get => code; set => code = value; }

    private string name = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get => name; set => name = value; }

    private string entryHost = string.Empty;

    [JsonPropertyName("entryHost")]
    public string EntryHost { get => entryHost; set => entryHost = value; }

    private int entryPort;

    [JsonPropertyName("entryPort")]
    public int EntryPort { get => entryPort; set => entryPort = value; }

    private string exitCountry = string.Empty;

    [JsonPropertyName("exitCountry")]
    public string ExitCountry { get => exitCountry; set => exitCountry = value; }

    private string exitCountryCode = string.Empty;

    [JsonPropertyName("exitCountryCode")]
    public string ExitCountryCode { get => exitCountryCode; set => exitCountryCode = value; }

    private string exitCity = string.Empty;

    [JsonPropertyName("exitCity")]
    public string ExitCity { get => exitCity; set => exitCity = value; }

    private string probeHost = string.Empty;

    [JsonPropertyName("probeHost")]
    public string ProbeHost { get => probeHost; set => probeHost = value; }

    private int? probePort;

    [JsonPropertyName("probePort")]
    public int? ProbePort { get => probePort; set => probePort = value; }

    private int sortOrder;

    [JsonPropertyName("sortOrder")]
    public int SortOrder { get => sortOrder; set => sortOrder = value; }

    /// <summary>
    /// A field missing from the JSON keeps this default, because the deserializer only calls
    /// setters for keys present.
    /// </summary>
    private string serverMode = NordevioLooseJson.DefaultServerMode;

    [JsonPropertyName("serverMode")]
    public string ServerMode { get => serverMode; set => serverMode = value; }

    private string routeType = NordevioLooseJson.DefaultRouteType;

    [JsonPropertyName("routeType")]
    public string RouteType { get => routeType; set => routeType = value; }

    [JsonIgnore]
    public bool IsDirectRoute => string.Equals(RouteType, NordevioLooseJson.DirectRouteType, System.StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Direct routes and routes typed "domain_fronting" both count, compared without regard to
    /// case.
    /// </summary>
    [JsonIgnore]
    public bool UsesDpiProtection => IsDirectRoute || string.Equals(RouteType, "domain_fronting", System.StringComparison.OrdinalIgnoreCase);

    [JsonIgnore]
    public double? DownloadSpeedMbps { get; set; }

    /// <summary>
    /// F1 rounds to one decimal, e.g. 12.34 becomes "12.3 Mbps", with the current culture's
    /// separator; no value shows a dash.
    /// </summary>
    [JsonIgnore]
    public string DownloadSpeedText => DownloadSpeedMbps is null ? "—" : $"{DownloadSpeedMbps:F1} Mbps";

    private int maxUsers;

    [JsonPropertyName("maxUsers")]
    public int MaxUsers { get => maxUsers; set => maxUsers = value; }

    private int currentUsers;

    [JsonPropertyName("currentUsers")]
    public int CurrentUsers { get => currentUsers; set => currentUsers = value; }

    private bool isFull;

    [JsonPropertyName("isFull")]
    public bool IsFull { get => isFull; set => isFull = value; }

    private bool isMaintenance;

    [JsonPropertyName("isMaintenance")]
    public bool IsMaintenance { get => isMaintenance; set => isMaintenance = value; }

    /// <summary>
    /// Maintenance and being full each block use on their own.
    /// </summary>
    [JsonIgnore]
    public bool IsAvailable => !IsMaintenance && !IsFull;

    [JsonIgnore]
    public bool HasIp => !string.IsNullOrWhiteSpace(EntryHost);

    private string groupId = string.Empty;

    [JsonPropertyName("groupId")]
    public string GroupId { get => groupId; set => groupId = value; }

    private string endpointName = string.Empty;

    [JsonPropertyName("endpointName")]
    public string EndpointName { get => endpointName; set => endpointName = value; }

    private int endpointOrder;

    [JsonPropertyName("endpointOrder")]
    public int EndpointOrder { get => endpointOrder; set => endpointOrder = value; }

    private string nodeKey = string.Empty;

    [JsonPropertyName("nodeKey")]
    public string NodeKey { get => nodeKey; set => nodeKey = value; }

    [JsonIgnore]
    public int? NetworkScore { get; set; }
    [JsonIgnore]
    public int NetworkSamples { get; set; }
    [JsonIgnore]
    public bool NetworkScoreIsIspSpecific { get; set; }
    [JsonIgnore]
    public int? NetworkStability { get; set; }
    [JsonIgnore]
    public double? NetworkAveragePingMs { get; set; }
    [JsonIgnore]
    public double? NetworkAverageJitterMs { get; set; }
    [JsonIgnore]
    public double? NetworkPacketLossPercent { get; set; }

    /// <summary>
    /// Fewer than three samples hides the score, e.g. score 82 from 5 ISP-specific samples reads
    /// "Network match: 82/100 · 5 checks".
    /// </summary>
    [JsonIgnore]
    public string NetworkIntelligenceText => NetworkScore is null || NetworkSamples < 3
        ? string.Empty
        : NetworkScoreIsIspSpecific
            ? $"Network match: {NetworkScore}/100 · {NetworkSamples} checks"
            : $"Network score: {NetworkScore}/100 · {NetworkSamples} checks";

    /// <summary>
    /// Uses the same test as the text above, so the element is visible exactly when that text is
    /// non-empty.
    /// </summary>
    [JsonIgnore]
    public Visibility NetworkIntelligenceVisibility => NetworkScore is null || NetworkSamples < 3
        ? Visibility.Collapsed
        : Visibility.Visible;

    /// <summary>
    /// A MaxUsers of zero or less prints only the count, e.g. 7 users with max 0 gives "7 users",
    /// with max 50 gives "7/50 users"; maintenance overrides both.
    /// </summary>
    [JsonIgnore]
    public string CapacityText => IsMaintenance
        ? "Maintenance"
        : MaxUsers <= 0 ? $"{CurrentUsers} users" : $"{CurrentUsers}/{MaxUsers} users";

    /// <summary>
    /// A new brush is built on each read; maintenance is checked before full, so a full route in
    /// maintenance gets the maintenance colour.
    /// </summary>
    [JsonIgnore]
    public Brush CapacityBrush => IsMaintenance
        ? new SolidColorBrush(Color.FromRgb(255, 190, 11))
        : IsFull ? new SolidColorBrush(Color.FromRgb(255, 77, 94)) : new SolidColorBrush(Color.FromRgb(73, 199, 177));

    [JsonIgnore]
    public long? LatencyMs { get; set; }

    /// <summary>
    /// A value measured over TCP gets a trailing question mark, e.g. 42 ms via TCP reads "42 ms?".
    /// </summary>
    [JsonIgnore]
    public string LatencyText => IsTesting ? "…" : LatencyMs is { } v ? $"{v} ms" + (TestedViaTcp ? "?" : "") : "—";

    [JsonIgnore]
    public bool TestedViaTcp { get; set; }

    [JsonIgnore]
    public string RouteText => $"{EntryHost}:{EntryPort} → {ExitCountry}" + (string.IsNullOrWhiteSpace(ExitCity) ? string.Empty : " · " + ExitCity);

    [JsonIgnore]
    public string ExitDisplayText => string.IsNullOrWhiteSpace(ExitCity)
        ? ExitCountry
        : ExitCountry + " · " + ExitCity;
    [JsonIgnore]
    public double? JitterMs { get; set; }
    [JsonIgnore]
    public double? PacketLossPercent { get; set; }
    [JsonIgnore]
    public bool IsBestRoute { get; set; }
    [JsonIgnore]
    public Visibility BestBadgeVisibility => IsBestRoute ? Visibility.Visible : Visibility.Collapsed;
    /// <summary>
    /// Requires positive latency, finite non-negative jitter and finite loss from 0 up to but not
    /// including 100; RouteScore relies on this before using the values.
    /// </summary>
    [JsonIgnore]
    public bool HasDeepTestResult => LatencyMs is > 0
        && JitterMs is { } jitter && jitter >= 0 && double.IsFinite(jitter)
        && PacketLossPercent is { } loss && loss >= 0 && loss < 100 && double.IsFinite(loss);
    /// <summary>
    /// Lower is better: 40 ms, 2.5 ms jitter and 0.4% loss give 40 + 10 + 100 = 150; routes without
    /// a full result get double.MaxValue and rank last in an ascending sort.
    /// </summary>
    [JsonIgnore]
    public double RouteScore => HasDeepTestResult ? LatencyMs!.Value + (JitterMs!.Value * 4) + (PacketLossPercent!.Value * 250) : double.MaxValue;
    /// <summary>
    /// The code is lower-cased for the file name, e.g. "DE" maps to /Assets/Flags/de.jpg.
    /// </summary>
    [JsonIgnore]
    public string FlagIconPath => !string.IsNullOrWhiteSpace(ExitCountryCode)
        ? $"/Assets/Flags/{ExitCountryCode.ToLowerInvariant()}.jpg"
        : string.Empty;
    [JsonIgnore]
    public string RouteQualityText
    {
        get
        {
            if (LatencyMs is null)
            {
                return "Not tested";
            }
            // Loss above 3% makes the route Poor whatever its jitter.
            if (PacketLossPercent is > 3)
            {
                return "Poor";
            }
            // Missing jitter counts as zero, so a route with only latency rates Excellent; e.g. 12
            // ms jitter rates Good, 31 ms Poor.
            var jitter = JitterMs ?? 0;
            return jitter <= 8 ? "Excellent" : jitter <= 15 ? "Good" : jitter <= 30 ? "Fair" : "Poor";
        }
    }
    [JsonIgnore]
    public string JitterText => JitterMs is null ? "—" : $"{JitterMs:F1} ms";
    [JsonIgnore]
    public string LossText => PacketLossPercent is null ? "—" : $"{PacketLossPercent:F1}%";
    /// <summary>
    /// Bounds are inclusive: 70 ms is Excellent and 71 ms is Good.
    /// </summary>
    [JsonIgnore]
    public string PingStatus => LatencyMs is null ? "—" : LatencyMs <= 70 ? "Excellent" : LatencyMs <= 90 ? "Good" : LatencyMs <= 130 ? "Fair" : "Poor";
    [JsonIgnore]
    public string JitterStatus => JitterMs is null ? "—" : JitterMs <= 5 ? "Excellent" : JitterMs <= 15 ? "Good" : JitterMs <= 30 ? "Fair" : "Poor";
    [JsonIgnore]
    public string LossStatus => PacketLossPercent is null ? "—" : PacketLossPercent <= 0.1 ? "Excellent" : PacketLossPercent <= 1 ? "Good" : PacketLossPercent <= 2.5 ? "Fair" : "Poor";
    /// <summary>
    /// Only the four status words get their own colour; a dash, "Not tested" or any other text
    /// falls to the last brush.
    /// </summary>
    private static System.Windows.Media.Brush StatusBrush(string value) => value switch
    {
        "Excellent" => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(50, 213, 116)),
        "Good" => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(111, 207, 99)),
        "Fair" => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 190, 11)),
        "Poor" => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(239, 83, 80)),
        _ => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(119, 113, 125))
    };
    [JsonIgnore]
    public System.Windows.Media.Brush PingStatusBrush => StatusBrush(PingStatus);
    [JsonIgnore]
    public System.Windows.Media.Brush JitterStatusBrush => StatusBrush(JitterStatus);
    [JsonIgnore]
    public System.Windows.Media.Brush LossStatusBrush => StatusBrush(LossStatus);
    [JsonIgnore]
    public System.Windows.Media.Brush RouteQualityBrush => StatusBrush(RouteQualityText);
    /// <summary>
    /// "Not tested" maps to zero bars.
    /// </summary>
    [JsonIgnore]
    public int RouteQualityBars => RouteQualityText switch
    {
        "Excellent" => 4,
        "Good" => 3,
        "Fair" => 2,
        "Poor" => 1,
        _ => 0
    };

    [JsonPropertyName("imageBase64")]
    public string? ImageBase64 { get; set; }

    [JsonPropertyName("imageMimeType")]
    public string? ImageMimeType { get; set; }

    private BitmapImage? serverImage;

    /// <summary>
    /// ??= stores the decoded image; if decoding yields null, the next read tries again.
    /// </summary>
    [JsonIgnore]
    public BitmapImage? ServerImage => serverImage ??= ImageResizer.DecodeImage(ImageBase64);

    [JsonPropertyName("hasImage")]
    public bool? HasImage { get; set; }

    [JsonPropertyName("imageHash")]
    public string? ImageHash { get; set; }
    [JsonIgnore]
    public string? BannerHash => null;

    /// <summary>
    /// True when the server reports an image but no image data has been loaded yet, so a caller
    /// knows to fetch it.
    /// </summary>
    [JsonIgnore]
    public bool NeedsImages => HasImage == true && string.IsNullOrEmpty(ImageBase64);

    /// <summary>
    /// An empty payload leaves the stored data in place, yet the cache is still cleared and the
    /// change raised, so the next ServerImage read decodes again from whatever data is held.
    /// </summary>
    public void UpdateImage(ImagePayload assets)
    {
        if (!string.IsNullOrEmpty(assets.ImageBase64))
        {
            ImageBase64 = assets.ImageBase64;
            ImageMimeType = assets.ImageMimeType;
        }
        serverImage = null;
        PropertyChanged?.Invoke(this, new(nameof(ServerImage)));
    }
}
