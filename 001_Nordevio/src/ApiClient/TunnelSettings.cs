using System.Net;
using ApiModels;
using App.Applications;

namespace ApiClient
{
    /// <summary>
    /// Immutable per-session settings; records compare by value, so equal fields mean equal
    /// settings.
    /// </summary>
    public sealed record TunnelSettings
    (
        string TraceId,
        string Method,
        string ConsoleKind,
        bool ViaTcp,
        string RoutingProtocol,
        bool AutoReconnect,
        ConnectionConfig Connection,
        RouteEntry Server,
        string AdapterName,
        IPAddress AdapterIp,
        IPAddress AdapterMask,
        IPAddress Gateway,
        int AdapterIfIndex,
        int AdapterMtu,
        string TunnelAdapterName,
        IPAddress TunnelIp
    );

    /// <summary>
    /// Kind is a plain string.
    /// </summary>
    public sealed record AdapterInfo2
    (
        string Name,
        IPAddress Ip,
        IPAddress Mask,
        IPAddress Gateway,
        int IfIndex,
        int Mtu,
        string Kind
    );
}
