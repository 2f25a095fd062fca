namespace PacketDivert;

/// <summary>Filtri WinDivert dell'intercettatore (livello rete).</summary>
internal static class WinDivert
{
    public const string DivertFilter = "outbound and !loopback and udp";
    public const string DivertFilterOutbound = "outbound and !loopback and (udp or tcp)";
    // handle usato solo per iniettare: non cattura nulla
    public const string DivertKeepaliveFilter = "false";
    public const string MitigationWifiHandleGuardDebugString = "WinDivert capture";
}
