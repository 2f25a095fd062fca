using System.Text.Json.Serialization;

namespace ApiModels;

public sealed class IpInfo
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
}
