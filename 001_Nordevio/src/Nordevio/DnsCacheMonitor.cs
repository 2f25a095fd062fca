using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.Diagnostics.Tracing;
using Microsoft.Diagnostics.Tracing.Parsers;
using Microsoft.Diagnostics.Tracing.Session;

namespace Tunnel;

/// <summary>
/// Learns which host names tunneled processes resolve, from the system DNS client's ETW
/// events, and pairs the tunnel's outbound DNS queries with their replies. Hosts whose
/// queries keep going unanswered are held back for a short while. The learned host names
/// are persisted so they survive a restart.
/// </summary>
internal sealed class DnsCacheMonitor : IDisposable
{
    private const string SessionName = "NordevioSolvotecDns";
    private const int MaxKnownHosts = 4000;

    public static readonly IPAddress ResolverAddress = IPAddress.Parse("10.53.0.1");
    private static readonly Guid DnsClientProviderGuid = new("{1c95126e-7eea-49a9-a3fe-a378b03ddb4d}");

    private readonly Func<uint, string?> _routeOfPid;
    private readonly Action<string> _onError;
    private readonly string _store;

    private TraceEventSession? _session;
    private System.Threading.Timer? _saveTimer;
    private long _lastMatchTicks;
    private long _lastSweepTicks;
    private volatile bool _hasNew;
    private volatile bool _stopped;

    public long OutboundCount;
    public long InboundCount;
    public long MatchCount;
    public long FlushCount;
    private long _eventCount;

    [DllImport("dnsapi.dll", EntryPoint = "DnsFlushResolverCache")]
    private static extern bool DnsFlushResolverCache();

    // host name -> last time it was seen resolved (Environment.TickCount64; 0 when loaded from disk)
    private readonly ConcurrentDictionary<string, long> _learned = new(StringComparer.OrdinalIgnoreCase);
    // host name -> time a lookup for it was noted, waiting for the DNS client to complete it
    private readonly ConcurrentDictionary<string, long> _pendingLookups = new(StringComparer.OrdinalIgnoreCase);
    // host name -> route of the process that resolved it
    private readonly ConcurrentDictionary<string, string> _resolvedPaths = new(StringComparer.OrdinalIgnoreCase);
    // txid + remote port -> relay, send time and key of the query in flight
    private readonly ConcurrentDictionary<(ushort Txid, ushort RemoteNbo), (IPAddress Relay, long Stamp, string Host)> _inflight = new();
    private readonly ConcurrentDictionary<string, HostState> _hosts = new();

    private DnsCacheMonitor(Func<uint, string?> routeOfPid, Action<string> onError)
    {
        _routeOfPid = routeOfPid;
        _onError = onError;
        _store = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            BrandSystem.Name, SystemPersist.Name);
    }

    private HostState GetHostState(string host)
        => _hosts.GetOrAdd(host, static _ => new HostState());

    public static DnsCacheMonitor? Start2(Func<uint, string?> routeOfPid, Action<string> onError)
    {
        var monitor = new DnsCacheMonitor(routeOfPid, onError);
        monitor.Load();

        try
        {
            try { TraceEventSession.GetActiveSession(SessionName)?.Stop(noThrow: false); } catch { }
            var session = new TraceEventSession(SessionName, TraceEventSessionOptions.Create)
            {
                StopOnDispose = true,
            };
            session.EnableProvider(
                DnsClientProviderGuid,
                TraceEventLevel.Informational,
                ulong.MaxValue);
            new RegisteredTraceEventParser(session.Source).All += monitor.OnTraceEvent;
            monitor._session = session;
            new Thread(() =>
            {
                try { session.Source.Process(); }
                catch (Exception ex) { onError("DNS ETW processing: " + ex.GetType().Name); }
            })
            { IsBackground = true, Name = SessionName }
            .Start();

            monitor._saveTimer = new System.Threading.Timer(_ => monitor.SaveKnownNames(), null, TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(60));

            onError($"DNS learner ETW session running, hosts loaded: {monitor._learned.Count}");
            if (TryFlushResolverCache())
            {
                Interlocked.Increment(ref monitor.FlushCount);
                onError("DNS resolver cache flushed");
            }
            return monitor;
        }
        catch (Exception ex)
        {
            onError("DNS learner not started: " + ex.GetType().Name);
            monitor.Dispose();
            return null;
        }
    }

    public bool IsHostBlocked(string host)
        => Environment.TickCount64 < Interlocked.Read(ref GetHostState(host).BlockedUntilTicks);

    public string? GetResolvedPath(string host)
    {
        if (!_resolvedPaths.TryGetValue(host, out var path)) return null;
        return path;
    }

    public bool IsKnownAndFresh(string host)
    {
        if (_learned.ContainsKey(host))
        {
            var path = GetResolvedPath(host);
            return path == null || !IsHostBlocked(host);
        }
        return false;
    }

    public void RecordResolution(string host, string path)
    {
        _resolvedPaths[host] = path;
        if (_learned.TryAdd(host, Environment.TickCount64))
        {
            _hasNew = true;
            return;
        }
        _learned[host] = Environment.TickCount64;
    }

    public void NoteLookup(string host)
    {
        long now = Environment.TickCount64;
        _pendingLookups[host] = now;
        if (now - Interlocked.Read(ref _lastSweepTicks) > 30000)
        {
            Interlocked.Exchange(ref _lastSweepTicks, now);
            foreach (var pending in _pendingLookups)
            {
                if (now - pending.Value > 30000)
                    _pendingLookups.TryRemove(pending.Key, out _);
            }
            foreach (var query in _inflight)
            {
                if (now - query.Value.Stamp > 15000)
                    _inflight.TryRemove(query.Key, out _);
            }
        }
    }

    public void RecordOutboundQuery(ushort txid, ushort remotePortNbo, IPAddress relay, string host)
    {
        long now = Environment.TickCount64;
        var state = GetHostState(host);
        _inflight[(txid, remotePortNbo)] = (relay, now, host);
        state.QueryTimes.Enqueue(now);
        Interlocked.Increment(ref OutboundCount);
        DropExpired(state.QueryTimes, now);
        long[] recent = state.QueryTimes.Where(t => t >= now - 60000).ToArray();
        if (recent.Length >= 8 && CountSince(state.ReplyTimes, now - 60000) == 0 && now - recent.Min() >= 25000)
        {
            Interlocked.Exchange(ref state.BlockedUntilTicks, now + 30000);
            _onError("DNS queries for " + host + " get no replies; held back for 30s");
        }
    }

    public bool TryMatchResponse(byte[] packet)
    {
        if (!UdpDnsPacket.TryParseUdpReply(packet, out ushort remotePortNbo, out ushort txid, out IPAddress source)
            || !source.Equals(ResolverAddress))
            return false;
        if (!_inflight.TryRemove((txid, remotePortNbo), out var query)) return false;

        UdpDnsPacket.SetIpv4Destination(packet, query.Relay);
        long now = Environment.TickCount64;
        var state = GetHostState(query.Host);
        state.ReplyTimes.Enqueue(now);
        DropExpired(state.ReplyTimes, now);
        Interlocked.Increment(ref InboundCount);
        Interlocked.Exchange(ref state.BlockedUntilTicks, 0);
        return true;
    }

    private void OnTraceEvent(TraceEvent data)
    {
        if (_stopped || data.ProviderGuid != DnsClientProviderGuid) return;
        try
        {
            if (Interlocked.Increment(ref _eventCount) == 1)
            {
                _onError($"DNS ETW first event: id={(int)data.ID}, payload=[{string.Join(", ", data.PayloadNames ?? Array.Empty<string>())}]");
            }
            if (data.PayloadNames == null || Array.IndexOf(data.PayloadNames, "QueryName") < 0) return;

            var route = _routeOfPid((uint)data.ProcessID);
            if (route == null) return;

            var host = (data.PayloadByName("QueryName") as string)?.Trim().TrimEnd('.').ToLowerInvariant();
            if (string.IsNullOrEmpty(host) || host.Length > 253) return;

            long now = Environment.TickCount64;
            bool isNew = !_learned.ContainsKey(host);
            _learned[host] = now;
            _resolvedPaths[host] = route;
            if (isNew) _hasNew = true;

            if (_pendingLookups.TryRemove(host, out long noted) && now - noted < 15000
                && now - Interlocked.Read(ref _lastMatchTicks) > 10000)
            {
                Interlocked.Exchange(ref _lastMatchTicks, now);
                Interlocked.Increment(ref MatchCount);
                if (TryFlushResolverCache())
                    Interlocked.Increment(ref FlushCount);
            }
        }
        catch { }
    }

    private static bool TryFlushResolverCache()
    {
        try { return DnsFlushResolverCache(); }
        catch { return false; }
    }

    private static void DropExpired(ConcurrentQueue<long> times, long now)
    {
        while (times.TryPeek(out long oldest) && now - oldest > 60000)
            times.TryDequeue(out _);
    }

    private static int CountSince(ConcurrentQueue<long> times, long since)
        => times.Count(t => t >= since);

    private void Load()
    {
        try
        {
            if (!File.Exists(_store)) return;
            var hosts = JsonSerializer.Deserialize<List<string>>(File.ReadAllText(_store)) ?? new List<string>();
            foreach (var host in hosts.Take(MaxKnownHosts))
            {
                if (!string.IsNullOrWhiteSpace(host))
                    _learned[host.Trim().ToLowerInvariant()] = 0;
            }
        }
        catch { }
    }

    public void SaveKnownNames()
    {
        if (!_hasNew) return;
        try
        {
            _hasNew = false;
            var hosts = _learned
                .OrderByDescending(p => p.Value)
                .Take(MaxKnownHosts)
                .Select(p => p.Key)
                .ToList();
            Directory.CreateDirectory(Path.GetDirectoryName(_store)!);
            var tmp = _store + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(hosts));
            File.Move(tmp, _store, true);
        }
        catch { }
    }

    public string GetStatusReport()
    {
        var held = string.Join(", ", _hosts.Where(p => IsHostBlocked(p.Key)).Select(p => p.Key));
        return $"DNS learner: events={Interlocked.Read(ref _eventCount)}, known={_learned.Count}, " +
               $"out={Interlocked.Read(ref OutboundCount)}, in={Interlocked.Read(ref InboundCount)}, " +
               $"matched={Interlocked.Read(ref MatchCount)}, flushed={Interlocked.Read(ref FlushCount)}, held=[{held}]";
    }

    public void Dispose()
    {
        _stopped = true;
        try { _saveTimer?.Dispose(); } catch { }
        SaveKnownNames();
        try { _session?.Dispose(); } catch { }
        _session = null;
    }

    private sealed class HostState
    {
        public long BlockedUntilTicks;
        public readonly ConcurrentQueue<long> QueryTimes = new();
        public readonly ConcurrentQueue<long> ReplyTimes = new();
    }
}
