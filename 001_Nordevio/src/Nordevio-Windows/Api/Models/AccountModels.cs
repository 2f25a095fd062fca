using System.Text.Json.Serialization;

namespace App.Models;

public sealed class LinkedAccount
{
    [JsonPropertyName("provider")]
    public string Provider { get; set; } = string.Empty;

    [JsonPropertyName("externalId")]
    public string ExternalId { get; set; } = string.Empty;

    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    [JsonPropertyName("cs2Status")]
    public string? Cs2Status { get; set; }
}

public sealed class WowCharacter
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    [JsonPropertyName("itemLevel")]
    public int? ItemLevel { get; set; }

    [JsonPropertyName("mythicPlusScore")]
    public double? MythicPlusScore { get; set; }

    [JsonPropertyName("profileUrl")]
    public string? ProfileUrl { get; set; }
}

public sealed class LinkChallenge
{
    [JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = string.Empty;

    [JsonPropertyName("iconId")]
    public int IconId { get; set; }

    [JsonPropertyName("expiresAt")]
    public DateTimeOffset? ExpiresAt { get; set; }
}

public sealed class SteamLink
{
    [JsonPropertyName("url")]
    public string Url { get; set; } = string.Empty;
}
