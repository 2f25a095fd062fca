using System.Collections.Generic;
using System.Text.Json.Serialization;
using Resources;

namespace ApiClient;

public sealed class ExitNode
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("country")]
    public string Country { get; set; } = string.Empty;

    [JsonPropertyName("countryCode")]
    public string CountryCode { get; set; } = string.Empty;

    [JsonPropertyName("allowDirect")]
    public bool AllowDirect { get; set; }

    [JsonPropertyName("currentUsers")]
    public int CurrentUsers { get; set; }

    [JsonPropertyName("maxUsers")]
    public int MaxUsers { get; set; }

    [JsonPropertyName("full")]
    public bool Full { get; set; }

    [JsonPropertyName("relays")]
    public List<RelayInfo> Relays { get; set; } = new();
}

public sealed class RelayInfo
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}

public sealed class RoutePath
{
    [JsonPropertyName("path")]
    public int Path { get; set; }

    [JsonPropertyName("host")]
    public string Host { get; set; } = string.Empty;

    [JsonPropertyName("port")]
    public int Port { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}

public sealed record ConnectionState(
    string ExitId,
    string ExitName,
    string ExitCountry,
    string RelayId,
    string RelayName,
    double? Ms,
    double JitterMs,
    double Loss)
{
    public string Quality => Loss > 0.03 ? StringTable.TextAt13059()
        : JitterMs <= 8 ? StringTable.TextAt13071()
        : JitterMs <= 15 ? StringTable.TextAt13067()
        : JitterMs <= 30 ? StringTable.TextAt13063()
        : StringTable.TextAt13059();
}

public sealed class PlexaConfig
{
    [JsonPropertyName("enabled")]
    public bool Enabled { get; set; }

    [JsonPropertyName("exits")]
    public List<ExitNode> Exits { get; set; } = new();
}

public sealed class MultipathGrant
{
    [JsonPropertyName("sessionId")]
    public long SessionId { get; set; }

    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("encrypt")]
    public bool Encrypt { get; set; }

    [JsonPropertyName("maxPayload")]
    public int MaxPayload { get; set; }

    [JsonPropertyName("paths")]
    public List<RoutePath> Paths { get; set; } = new();
}
