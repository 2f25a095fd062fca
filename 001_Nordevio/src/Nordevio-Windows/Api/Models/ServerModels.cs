using System.Text.Json.Serialization;
using ApiModels;

namespace App.Models;

public sealed class ServerDetails
{
}

public sealed class ServerRegion
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("region")]
    public string Region { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}

public sealed class ConnectionSettings
{
    [JsonPropertyName("trafficLimitMbps")]
    public double TrafficLimitMbps { get; set; }
}

public sealed class NetworkScores
{
    [JsonPropertyName("isp")]
    public IpInfo? Isp { get; set; }

    [JsonPropertyName("servers")]
    public List<ServerScore> Servers { get; set; } = new();
}

public sealed class ServerScore
{
    [JsonPropertyName("serverId")]
    public string ServerId { get; set; } = string.Empty;

    [JsonPropertyName("score")]
    public int? Score { get; set; }

    [JsonPropertyName("samples")]
    public int Samples { get; set; }

    [JsonPropertyName("networkSpecific")]
    public bool NetworkSpecific { get; set; }

    [JsonPropertyName("stability")]
    public int? Stability { get; set; }

    [JsonPropertyName("averageLatencyMs")]
    public double? AverageLatencyMs { get; set; }

    [JsonPropertyName("averageJitterMs")]
    public double? AverageJitterMs { get; set; }

    [JsonPropertyName("packetLossPercent")]
    public double? PacketLossPercent { get; set; }
}

public sealed class ReportReceipt
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;
}
