using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ApiClient;
using App.Multimedia;
using PacketDivert;
using Resources;

namespace Tunnel;

/// <summary>
/// The Plexa engine: per target key, a relay grant from the API carried by a MultiPathSocket over the exit's paths,
/// fed by WinDivert with the target processes' UDP (games) or whole IP packets (apps, mode 1), and the answers
/// injected back to them.
/// </summary>
public static partial class TunnelManager
{
    private static readonly ConcurrentDictionary<string, PlexaRoute> _routes = new(StringComparer.OrdinalIgnoreCase);

    public static string LastExitName { get; private set; } = string.Empty;

    /// <summary>The API's error code of the last failed route connect ("exit_full" when the exit has no free slot).</summary>
    public static string? LastFailure { get; private set; }

    public static IReadOnlyList<string> LastPathNames { get; private set; } = Array.Empty<string>();

    public static string ActiveDriver => _routes.Values.Select(route => route.Driver.Name).FirstOrDefault() ?? string.Empty;

    public sealed class PathSample
    {
        public int Path { get; init; }
        public string Name { get; init; } = string.Empty;
        public double? Ms { get; init; }
        public double JitterMs { get; init; }
        public double Loss { get; init; }
        public int? ControlLatencyMs { get; init; }
        public bool Reachable => ControlLatencyMs.HasValue;
        public bool Ok => Ms.HasValue;
    }

    private sealed record PlexaRoute(uint SessionId, string ExitName, MultiPathSocket Socket, WinDivertInterceptor Driver, IReadOnlyList<IPEndPoint> Endpoints, IReadOnlyList<string> PathNames, RouteTraffic Traffic);

    /// <summary>Payload bytes a route carried back to its apps and out from them.</summary>
    private sealed class RouteTraffic
    {
        public long Received;
        public long Sent;
    }

    public static string ResolveTunnelMethod(AppSettings settings) => EndpointSelector.SelectMethod(settings.TunnelMethod);

    /// <summary>Routes <paramref name="processes"/> through an exit (the best measured one when none is given) under <paramref name="targetKey"/>.</summary>
    public static async Task<bool> ConnectAsync(ApiClient2 api, string token, AppSettings settings, IReadOnlyList<string> processes, string? exitId, CancellationToken cancellationToken, IReadOnlyList<string>? relayIds, string? targetKey, int mode, string? targetName)
    {
        string key = string.IsNullOrWhiteSpace(targetKey) ? StringTable.DefaultTargetKey() : targetKey;
        string method = ResolveTunnelMethod(settings);
        LastFailure = null;
        MultiPathSocket? socket = null;
        WinDivertInterceptor? driver = null;
        try
        {
            IReadOnlyList<ExitNode> exits = await RouteSelector.GetExitsAsync(api, token, cancellationToken);
            ExitNode? exit = exitId != null ? exits.FirstOrDefault(e => e.Id == exitId) : await PickExitAsync(api, token, exits, method, cancellationToken);
            if (exit == null || exit.Full)
            {
                LastFailure = exit == null ? "exit_not_found" : StringTable.GetString6369();
                return false;
            }

            var grant = await api.RequestPlexaGrantAsync(token, exit.Id, cancellationToken, relayIds is { Count: > 0 } ? relayIds : null, false, method, key, null);
            var endpoints = new List<IPEndPoint>();
            var names = new List<string>();
            foreach (var path in grant.Paths.OrderBy(p => p.Path))
            {
                var address = (await Dns.GetHostAddressesAsync(path.Host, cancellationToken)).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                if (address != null)
                {
                    endpoints.Add(new IPEndPoint(address, path.Port));
                    names.Add(path.Name);
                }
            }

            if (endpoints.Count == 0)
            {
                LastFailure = "no_paths";
                return false;
            }

            socket = new MultiPathSocket((uint)grant.SessionId, Convert.FromHexString(grant.Key), endpoints,
                EndpointSelector.PulseEnabled ? TimeSpan.FromSeconds(15) : null, grant.Encrypt, grant.MaxPayload);
            socket.Start();
            driver = new WinDivertInterceptor(Path.Combine(AppContext.BaseDirectory, "WinDivert.dll"));
            var traffic = new RouteTraffic();
            Capture(socket, driver, new ProcessPortFilter(processes), endpoints.Select(e => e.Address).ToList(), mode == 1, traffic);

            StopRoute(key);
            _routes[key] = new PlexaRoute((uint)grant.SessionId, exit.Name, socket, driver, endpoints, names, traffic);
            LastExitName = exit.Name;
            LastPathNames = names;
            FileLogger.LogWarning(StringTable.LoadCachedString744(), "route_connected", $"target={key} name={targetName} exit={exit.Id} paths={names.Count} method={method} apps={processes.Count}", null);
            return true;
        }
        catch (ApiException ex)
        {
            LastFailure = ex.ErrorCode;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            LastFailure = ex.GetType().Name;
        }

        driver?.Dispose();
        socket?.Dispose();
        FileLogger.LogWarning(StringTable.LoadCachedString744(), "route_failed", $"target={key} failure={LastFailure}", null);
        return false;
    }

    public static async Task StopAllAsync()
    {
        await StopAllAsync(null, null, false);
        await ForceStopAsync();
    }

    /// <summary>Stops every route; with <paramref name="report"/> each route's session is reported to the API first.</summary>
    public static async Task StopAllAsync(ApiClient2? api, string? token, bool report)
    {
        foreach (string key in _routes.Keys.ToList())
        {
            await DisconnectRouteAsync(api, token, key, report);
        }
    }

    public static async Task DisconnectRouteAsync(ApiClient2? api, string? token, string targetKey, bool report)
    {
        if (report && api != null && !string.IsNullOrWhiteSpace(token) && GetSessionId(targetKey) is uint sessionId)
        {
            try
            {
                await api.ReportSessionAsync(token, sessionId, null, default);
            }
            catch (Exception ex)
            {
                FileLogger.LogWarning(StringTable.LoadCachedString744(), "route_report_failed", ex.GetType().Name, null);
            }
        }

        StopRoute(targetKey);
    }

    /// <summary>Measures the paths of the route under <paramref name="targetKey"/> named in <paramref name="pathNames"/> (all when empty).</summary>
    public static async Task<List<PathSample>> ProbeRoutesAsync(IReadOnlyList<string> pathNames, int sampleCount, string targetKey)
    {
        if (!_routes.TryGetValue(targetKey, out var route))
        {
            return new List<PathSample>();
        }

        var stats = await route.Socket.ProbeAllPathsAsync(sampleCount, 30, 900);
        var control = await Task.WhenAll(stats.Select(stat => route.Socket.MeasureRttAsync(stat.Path, 900)));
        return stats
            .Select((stat, i) => new PathSample
            {
                Path = stat.Path,
                Name = route.PathNames[stat.Path],
                Ms = stat.AvgMs,
                JitterMs = stat.JitterMs,
                Loss = stat.Loss,
                ControlLatencyMs = control[i] is double ms ? (int)Math.Round(ms) : null
            })
            .Where(sample => pathNames.Count == 0 || pathNames.Contains(sample.Name, StringComparer.OrdinalIgnoreCase))
            .ToList();
    }

    public static IReadOnlyList<string> GetPathNames(string targetKey) => _routes.TryGetValue(targetKey, out var route) ? route.PathNames : Array.Empty<string>();

    public static IReadOnlyList<IPEndPoint> GetEndpoints(string targetKey) => _routes.TryGetValue(targetKey, out var route) ? route.Endpoints : Array.Empty<IPEndPoint>();

    public static (long Received, long Sent)? GetRouteTraffic(string targetKey) => _routes.TryGetValue(targetKey, out var route) ? (Interlocked.Read(ref route.Traffic.Received), Interlocked.Read(ref route.Traffic.Sent)) : null;

    public static uint? GetSessionId(string targetKey) => _routes.TryGetValue(targetKey, out var route) ? route.SessionId : null;

    private static async Task<ExitNode?> PickExitAsync(ApiClient2 api, string token, IReadOnlyList<ExitNode> exits, string method, CancellationToken cancellationToken)
    {
        var measured = await Task.WhenAll(exits.Where(e => !e.Full).Select(e => RouteSelector.ProbeRelayAsync(api, token, e, 4, method, cancellationToken)));
        var best = RouteSelector.OrderByQuality(measured.SelectMany(states => states)).FirstOrDefault(state => state.Ms.HasValue);
        return best != null ? exits.First(e => e.Id == best.ExitId) : null;
    }

    private static void Capture(MultiPathSocket socket, WinDivertInterceptor driver, ProcessPortFilter processes, IReadOnlyCollection<IPAddress> relays, bool wholePackets, RouteTraffic traffic)
    {
        if (wholePackets)
        {
            socket.IpReceived += (packet, _) => { Interlocked.Add(ref traffic.Received, packet.Length); driver.InjectPacket(packet); };
            driver.Start(_ => false, socket.LocalPorts, relays,
                packet => processes.IsTargetPort(packet.SrcPort, packet.Protocol == 6) && socket.SendData(packet.Packet) && Interlocked.Add(ref traffic.Sent, packet.Packet.Length) > 0);
            return;
        }

        // An answer names only its remote end: the flow that last sent there is the one it goes back to.
        var flows = new ConcurrentDictionary<(IPAddress, ushort), (IPAddress, ushort)>();
        socket.PacketReceived += (remote, remotePort, payload, _) =>
        {
            if (flows.TryGetValue((remote, remotePort), out var local))
            {
                Interlocked.Add(ref traffic.Received, payload.Length);
                driver.InjectResponse(remote, remotePort, local.Item1, local.Item2, payload);
            }
        };
        driver.Start(packet =>
        {
            if (!processes.IsTargetPort(packet.SrcPort))
            {
                return false;
            }

            flows[(packet.DstIp, packet.DstPort)] = (packet.SrcIp, packet.SrcPort);
            socket.SendIp(packet.DstIp, packet.DstPort, packet.Payload);
            Interlocked.Add(ref traffic.Sent, packet.Payload.Length);
            return true;
        }, socket.LocalPorts, relays);
    }

    private static void StopRoute(string targetKey)
    {
        if (_routes.TryRemove(targetKey, out var route))
        {
            route.Driver.Dispose();
            route.Socket.Dispose();
        }
    }
}
