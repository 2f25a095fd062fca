/*
 * Token pair plus user id and trial flag, using the same accessToken, refreshToken and
 * trialAccount keys as the sign-in reply; UserId stays null when absent.
 */
using System.Text.Json.Serialization;

namespace ApiModels;

public sealed class SessionTokens
{
    [JsonPropertyName("accessToken")]
    public string AccessToken { get; set; } = string.Empty;

    [JsonPropertyName("refreshToken")]
    public string RefreshToken { get; set; } = string.Empty;

    [JsonPropertyName("userId")]
    public string? UserId { get; set; }

    [JsonPropertyName("trialAccount")]
    public bool TrialAccount { get; set; }
}
