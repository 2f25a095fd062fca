/*
 * Device replies bound to snake_case JSON keys through explicit attributes; a status reply wraps
 * one device record.
 */
using System.Text.Json.Serialization;

namespace ApiModels;

public sealed class DeviceInfo
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("device_id")]
    public string DeviceId { get; set; } = string.Empty;

    [JsonPropertyName("device_name")]
    public string? DeviceName { get; set; }

    [JsonPropertyName("is_active")]
    public bool IsActive { get; set; }
}

public sealed class DeviceStatusResponse
{
    [JsonPropertyName("status")]
    public string Status { get; set; } = string.Empty;

    /// <summary>
    /// Starts as an empty DeviceInfo, so a reply lacking the device key still yields an object to
    /// read.
    /// </summary>
    [JsonPropertyName("device")]
    public DeviceInfo Device { get; set; } = new();
}
