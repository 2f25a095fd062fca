using System.Text.Json.Serialization;

namespace App.Models;

public sealed class LobbySummary
{
}

public sealed class LobbyDetails
{
    [JsonPropertyName("code")]
    public string Code { get; set; } = string.Empty;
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
