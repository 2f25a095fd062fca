namespace PacketDivert;

/// <summary>The filters and the capture thread's name of WinDivertInterceptor.</summary>
internal static class WinDivert
{
    /// <summary>The routed processes' outbound UDP.</summary>
    public const string DivertFilter = "outbound and !loopback and udp";

    /// <summary>The routed processes' outbound UDP and TCP, for routes that carry whole IP packets.</summary>
    public const string DivertFilterOutbound = "outbound and !loopback and (udp or tcp)";

    /// <summary>Matches nothing: the handle only injects.</summary>
    public const string DivertKeepaliveFilter = "false";

    public const string MitigationWifiHandleGuardDebugString = "WinDivert capture";
}
