using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ApiModels;

public sealed class SavedSelection
{
    [JsonPropertyName("targetKey")]
    public string TargetKey { get; set; } = string.Empty;

    [JsonPropertyName("targetName")]
    public string TargetName { get; set; } = string.Empty;

    [JsonPropertyName("exitId")]
    public string ExitId { get; set; } = string.Empty;

    [JsonPropertyName("exitName")]
    public string ExitName { get; set; } = string.Empty;

    [JsonPropertyName("relayIds")]
    public List<string> RelayIds { get; set; } = new();

    [JsonPropertyName("relayNames")]
    public List<string> RelayNames { get; set; } = new();

    [JsonPropertyName("auto")]
    public bool Auto { get; set; }
}
