/*
 * Lists usable exits, measures the relay paths of one exit, and ranks the measurements.
 * GetExitsAsync supplies the exits that ProbeRelayAsync takes one at a time. ProbeRelayAsync
 * requests a session grant, resolves each path to an IPv4 endpoint and opens one multi-path socket
 * over them. It waits for the paths to answer, then collects per-path statistics as
 * ConnectionState rows that OrderByQuality can sort.
 */
using ApiClient;
using Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Tunnel;

public static class RouteSelector
{
    /// <summary>
    /// Returns 4 or 16 for the two recognised modes; any other string, null included, gives 8.
    /// </summary>
    public static int MapModeToCode(string mode) => mode == StringTable.BDs() ? 4 : mode == StringTable.BDT() ? 16 : 8;

    public static async Task<IReadOnlyList<ExitNode>> GetExitsAsync(ApiClient2 client, string token,
        CancellationToken cancellationToken)
    {
        var config = await client.GetPlexaExitsAsync(token, cancellationToken);
        // A disabled config yields an empty list, and exits with no relays are dropped.
        return config.Enabled ? config.Exits.Where(exit => exit.Relays.Count > 0).ToList() : new List<ExitNode>();
    }

    public static async Task<List<ConnectionState>> ProbeRelayAsync(ApiClient2 client, string token,
        ExitNode exit, int sampleCount, string tag, CancellationToken cancellationToken,
        Action<string>? stage = null, IReadOnlyList<string>? entries = null)
    {
        var results = new List<ConnectionState>();
        MultiPathSocket? socket = null;
        try
        {
            try
            {
                var session = await client.RequestPlexaGrantAsync(token, exit.Id, cancellationToken,
                    entries != null && entries.Count > 0 ? entries : null, true, tag, exit.Id, null);
                var endpoints = new List<System.Net.IPEndPoint>();
                var paths = new List<RoutePath>();
                // Paths are sorted so endpoint index i and paths[i] describe the same path; a path
                // with no IPv4 address is left out of both lists.
                foreach (var path in session.Paths.OrderBy(p => p.Path))
                {
                    var address = (await System.Net.Dns.GetHostAddressesAsync(path.Host, cancellationToken))
                        .FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
                    if (address != null)
                    {
                        endpoints.Add(new System.Net.IPEndPoint(address, path.Port));
                        paths.Add(path);
                    }
                }
                // With nothing resolvable, no socket is created and the result is empty.
                if (endpoints.Count == 0) return results;
                socket = new MultiPathSocket((uint)session.SessionId, Convert.FromHexString(session.Key), endpoints,
                    TimeSpan.FromSeconds(60), session.Encrypt, session.MaxPayload);
                socket.Start();
                stage?.Invoke(StringTable.BVT());
                var deadline = DateTime.UtcNow.AddSeconds(30);
                var reachable = new bool[endpoints.Count];
                var activeSocket = socket;
                // Reachable paths are not measured again. The loop ends when every path has
                // answered or after 30 seconds, and probing goes ahead either way.
                while (DateTime.UtcNow < deadline)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var rtts = await Task.WhenAll(Enumerable.Range(0, endpoints.Count)
                        .Select(i => reachable[i] ? Task.FromResult<double?>(1) : activeSocket.MeasureRttAsync(i, 600)));
                    for (int i = 0; i < rtts.Length; i++) if (rtts[i] != null) reachable[i] = true;
                    if (reachable.All(r => r)) break;
                    await Task.Delay(250, cancellationToken);
                }
                stage?.Invoke(StringTable.BVt());
                var stats = await socket.ProbeAllPathsAsync(sampleCount, 30, 900).WaitAsync(cancellationToken);
                foreach (var stat in stats)
                {
                    // The stat's path index refers to the filtered paths list; out-of-range
                    // indexes are skipped.
                    if (stat.Path >= 0 && stat.Path < paths.Count)
                    {
                        var path = paths[stat.Path];
                        results.Add(new ConnectionState(exit.Id, exit.Name, exit.Country, path.Name, path.Name,
                            stat.AvgMs, stat.JitterMs, stat.Loss));
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any failure other than cancellation is logged with the exit name and exception
                // type. The method then returns the rows collected so far.
                FileLogger.LogWarning(StringTable.TextAt13032(), StringTable.Bnf(),
                    exit.Name + StringTable.TextAt13138() + ex.GetType().Name, null);
            }
        }
        finally
        {
            try
            {
                // Dispose errors are swallowed so they cannot replace the result or a pending
                // cancellation.
                socket?.Dispose();
            }
            catch
            {
            }
        }
        return results;
    }

    /// <summary>
    /// Rows with a latency and loss below 0.5 come first. For example, 90 ms at 0.1 loss sorts
    /// before 40 ms at 0.6 loss. Ties are broken by latency, with a missing latency sorting last,
    /// then by jitter.
    /// </summary>
    public static IEnumerable<ConnectionState> OrderByQuality(IEnumerable<ConnectionState> states) =>
        states.OrderBy(s => s.Ms.HasValue && !(s.Loss >= 0.5) ? 0 : 1)
         .ThenBy(s => s.Ms ?? double.MaxValue).ThenBy(s => s.JitterMs);
}
