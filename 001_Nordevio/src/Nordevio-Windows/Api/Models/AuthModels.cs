/*
 * Data shapes that System.Text.Json fills from a sign-in reply: a token pair, a trial flag and a
 * nested profile. Strings start empty and User starts as a blank profile, so omitted keys leave no
 * nulls.
 */
using System.Text.Json.Serialization;

namespace ApiModels;

public sealed class AuthResponse
{
    [JsonPropertyName("accessToken")]
    public string AccessToken { get; set; } = string.Empty;

    [JsonPropertyName("refreshToken")]
    public string RefreshToken { get; set; } = string.Empty;

    [JsonPropertyName("user")]
    public UserProfile User { get; set; } = new();

    [JsonPropertyName("trialAccount")]
    public bool TrialAccount { get; set; }
}

public sealed class UserProfile
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("email")]
    public string Email { get; set; } = string.Empty;

    [JsonPropertyName("username")]
    public string Username { get; set; } = string.Empty;
}
