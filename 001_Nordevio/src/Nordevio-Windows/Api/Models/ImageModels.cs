using System.Text.Json.Serialization;

namespace ApiModels;

public sealed class ImagePayload
{
    [JsonPropertyName("imageBase64")]
    public string? ImageBase64 { get; set; }

    [JsonPropertyName("imageMimeType")]
    public string? ImageMimeType { get; set; }
}
