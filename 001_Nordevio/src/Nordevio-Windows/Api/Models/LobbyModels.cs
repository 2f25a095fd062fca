using System.Text.Json.Serialization;

namespace App.Models;

public sealed class LobbySummary
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("gameId")]
    public string GameId { get; set; } = string.Empty;

    [JsonPropertyName("owner")]
    public string Owner { get; set; } = string.Empty;

    [JsonPropertyName("members")]
    public int Members { get; set; }

    [JsonPropertyName("capacity")]
    public int Capacity { get; set; }
}

public sealed class LobbyDetails
{
    [JsonPropertyName("code")]
    public string Code { get; set; } = string.Empty;

    [JsonPropertyName("members")]
    public List<LobbyMember> Members { get; set; } = new();

    [JsonPropertyName("ownerId")]
    public string OwnerId { get; set; } = string.Empty;

    [JsonPropertyName("gameId")]
    public string GameId { get; set; } = string.Empty;

    [JsonPropertyName("capacity")]
    public int Capacity { get; set; }

    [JsonPropertyName("isPublic")]
    public bool IsPublic { get; set; }
}

public sealed class LobbyMember
{
    [JsonPropertyName("memberId")]
    public string MemberId { get; set; } = string.Empty;

    [JsonPropertyName("username")]
    public string Username { get; set; } = string.Empty;
}

public sealed class BanListEntry
{
    [JsonPropertyName("userId")]
    public string UserId { get; set; } = string.Empty;

    [JsonPropertyName("username")]
    public string Username { get; set; } = string.Empty;

    [JsonPropertyName("createdAt")]
    public DateTimeOffset CreatedAt { get; set; }
}

public sealed class BanList
{
    [JsonPropertyName("bans")]
    public List<BanListEntry> Bans { get; set; } = new();
}

public sealed class ConnectResult
{
    [JsonPropertyName("config")]
    public LobbyConnection Config { get; set; } = new();

    [JsonPropertyName("lobby")]
    public LobbyDetails Lobby { get; set; } = new();
}

public sealed class LobbyConnection
{
    [JsonPropertyName("endpointHost")]
    public string EndpointHost { get; set; } = string.Empty;

    [JsonPropertyName("endpointPort")]
    public int EndpointPort { get; set; }

    [JsonPropertyName("serverPublicKey")]
    public string ServerPublicKey { get; set; } = string.Empty;

    [JsonPropertyName("address")]
    public string Address { get; set; } = string.Empty;

    [JsonPropertyName("allowedIps")]
    public string AllowedIps { get; set; } = string.Empty;

    [JsonPropertyName("mtu")]
    public int Mtu { get; set; }

    [JsonPropertyName("persistentKeepalive")]
    public int PersistentKeepalive { get; set; }
}
