using System.Text.Json.Serialization;

namespace ApiModels;

public sealed class KeyPair
{
    [JsonPropertyName("privateKey")]
    public string PrivateKey { get; set; } = string.Empty;

    [JsonPropertyName("publicKey")]
    public string PublicKey { get; set; } = string.Empty;
}

public sealed class ConnectionConfig
{
    [JsonPropertyName("address")]
    public string Address { get; set; } = string.Empty;

    [JsonPropertyName("allowedIps")]
    public string AllowedIps { get; set; } = string.Empty;

    [JsonPropertyName("dns")]
    public string Dns { get; set; } = string.Empty;

    [JsonPropertyName("endpoint")]
    public string Endpoint { get; set; } = string.Empty;

    [JsonPropertyName("tcpEndpoint")]
    public string TcpEndpoint { get; set; } = string.Empty;

    [JsonPropertyName("mtu")]
    public int Mtu { get; set; }

    [JsonPropertyName("persistentKeepalive")]
    public int PersistentKeepalive { get; set; }

    [JsonPropertyName("serverPublicKey")]
    public string ServerPublicKey { get; set; } = string.Empty;
}

public sealed class SessionResponse
{
    [JsonPropertyName("sessionId")]
    public string SessionId { get; set; } = string.Empty;

    [JsonPropertyName("connection")]
    public ConnectionConfig Connection { get; set; } = new();
}
