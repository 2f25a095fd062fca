using System.Text.Json.Serialization;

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
