using System.Net;

namespace Tunnel;

internal sealed record SessionProfile(
    uint SessionId,
    byte[] Key,
    IReadOnlyList<IPEndPoint> Paths,
    bool Encrypt = false,
    int MaxPayload = 0,
    IReadOnlyList<bool>? DirectFlags = null);
