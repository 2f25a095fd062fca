using System.Text.Json.Serialization;
using ApiClient;
using ApiModels;
using App.Applications;

namespace App.Models;

public sealed class ApplicationList
{
    [JsonPropertyName("applications")]
    public List<Application2> Applications { get; set; } = new();
}

public sealed class ImageList
{
    [JsonPropertyName("images")]
    public List<ImagePayload> Images { get; set; } = new();
}

public sealed class AccessRequestList
{
    [JsonPropertyName("requests")]
    public List<AccessRequest> Requests { get; set; } = new();
}

public sealed class EndpointList
{
    [JsonPropertyName("endpoints")]
    public List<HostGroup> Endpoints { get; set; } = new();
}

public sealed class GameListResponse
{
    [JsonPropertyName("games")]
    public List<GameInfo> Games { get; set; } = new();
}

public sealed class NotificationList
{
    [JsonPropertyName("notifications")]
    public List<Notification> Notifications { get; set; } = new();
}

public sealed class LobbyList
{
    [JsonPropertyName("lobbies")]
    public List<LobbySummary> Lobbies { get; set; } = new();
}

public sealed class LobbyResponse
{
    [JsonPropertyName("lobby")]
    public LobbyDetails Lobby { get; set; } = new();
}

public sealed class ServerList
{
    [JsonPropertyName("games")]
    public List<RouteEntry> Games { get; set; } = new();
}
