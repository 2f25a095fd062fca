/*
 * Describes one server read from JSON; ToString returns the display label, so a control showing
 * the object without a template prints that label.
 */
using System.Text.Json.Serialization;

namespace ApiModels;

public sealed class ServerInfo
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("location")]
    public string Location { get; set; } = string.Empty;

    [JsonPropertyName("host")]
    public string Host { get; set; } = string.Empty;

    [JsonPropertyName("port")]
    public int? Port { get; set; }

    [JsonPropertyName("provider")]
    public string? Provider { get; set; }

    /// <summary>
    /// A null, empty or whitespace Name falls back to Location; JsonIgnore keeps this computed
    /// label out of serialized JSON.
    /// </summary>
    [JsonIgnore]
    public string DisplayName => string.IsNullOrWhiteSpace(Name)
        ? Location
        : Name;

    public override string ToString() => DisplayName;
}
