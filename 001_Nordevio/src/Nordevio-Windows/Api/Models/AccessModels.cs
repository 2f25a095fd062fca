using System.Text.Json.Serialization;
using ApiModels;

namespace App.Models;

public sealed class AccessRequest
{
    [JsonPropertyName("type")]
    public string Type { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("createdAt")]
    public DateTimeOffset CreatedAt { get; set; }
}

public sealed class AccountsResult
{
    [JsonPropertyName("accounts")]
    public List<LinkedAccount> Accounts { get; set; } = new();
}

public sealed class BlockerSettings
{
    [JsonPropertyName("domains")]
    public List<string> Domains { get; set; } = new();
}

public sealed class ConnectionTokenResponse
{
    [JsonPropertyName("token")]
    public string Token { get; set; } = string.Empty;

    [JsonPropertyName("expiresInSeconds")]
    public int ExpiresInSeconds { get; set; }

    [JsonPropertyName("isp")]
    public IpInfo? Isp { get; set; }
}

public sealed class LookupResult
{
}
