/*
 * Version data for an update check, read from JSON; versions stay strings, and Sha256 is nullable,
 * so null marks a reply with no hash key.
 */
using System.Text.Json.Serialization;

namespace ApiModels;

public sealed class UpdateInfo
{
    [JsonPropertyName("latestVersion")]
    public string LatestVersion { get; set; } = string.Empty;

    [JsonPropertyName("minimumVersion")]
    public string MinimumVersion { get; set; } = string.Empty;

    [JsonPropertyName("updateUrl")]
    public string UpdateUrl { get; set; } = string.Empty;

    [JsonPropertyName("releaseNotes")]
    public string ReleaseNotes { get; set; } = string.Empty;

    [JsonPropertyName("sha256")]
    public string? Sha256 { get; set; }
}
