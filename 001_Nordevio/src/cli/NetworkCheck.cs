/*
 * Runs local diagnostics and reports each result as a CheckResult with an Ok flag and detail text,
 * or as a bool or probe outcome. The installation checks query installer and driver helpers and
 * stop at the first failing step. Latency probing expands host groups into per-host stat objects,
 * measures them in parallel over a fixed number of rounds, and passes the same changing list to an
 * optional progress callback after each round. The resolve, ping and UDP echo helpers turn their
 * own failures into null, and the round loops count a null as a lost packet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;
using Tunnel;

namespace ApiClient;

public static class NetworkCheck
{
    public const string AppVersion = "3.4.8.1";
    /// <summary>
    /// The first ProbeHostGroupsAsync overload runs this many ping rounds and the second runs
    /// PingRoundLimit UDP echo rounds.
    /// </summary>
    public const int LatencyRoundLimit = 25;
    public const int UdpEchoPort = 39999;
    public const int PingRoundLimit = 8;

    /// <summary>
    /// Checks run in a fixed order (SDK, adapter, version) and the first failure is returned. A
    /// blank installed version is shown with placeholder text rather than an empty gap.
    /// </summary>
    public static CheckResult CheckInstallation()
    {
        var rt = RemovalTasks.GetInstallStatus();
        if (!rt.SdkFound) return new CheckResult { Ok = false, Detail = StringTable.aWi() };
        if (!rt.AdapterFound) return new CheckResult { Ok = false, Detail = StringTable.aWJ() };
        if (!VersionMatches(rt.Version, StringTable.aWj()))
        {
            var shown = string.IsNullOrWhiteSpace(rt.Version) ? StringTable.aWK() : rt.Version;
            return new CheckResult { Ok = false, Detail = $"{StringTable.aWk()}{shown}{StringTable.aWL()}{StringTable.aWj()}{StringTable.aWl()}" };
        }
        return new CheckResult { Ok = true, Detail = $"{StringTable.aWM()}{rt.Version}{StringTable.aWm()}" };
    }

    /// <summary>
    /// A null RoutingProtocol never equals the stored value, so this returns true for it.
    /// </summary>
    public static bool HasCustomRouting(AppSettings rt) =>
        !string.Equals(rt.RoutingProtocol, StringTable.TextAt12774(), StringComparison.OrdinalIgnoreCase);

    public static async Task<CheckResult> CheckInstallationAsync()
    {
        try
        {
            var (present, signatureOk) = await DriverInstaller2.VerifyDriverFilesAsync();
            if (!present) return new CheckResult { Ok = false, Detail = StringTable.BOY() };
            if (!signatureOk) return new CheckResult { Ok = false, Detail = StringTable.BOy() };
            return new CheckResult { Ok = true, Detail = StringTable.BOZ() };
        }
        catch (Exception e) { return new CheckResult { Ok = false, Detail = StringTable.BOz() + e.GetType().Name }; }
    }

    public static async Task<CheckResult> CheckSdkStatusAsync()
    {
        if (!await DriverInstaller.VerifyDriverAsync()) return new CheckResult { Ok = false, Detail = StringTable.BOX() };
        return new CheckResult { Ok = true, Detail = StringTable.BOx() };
    }

    public static async Task<CheckResult> CheckAdapterStatusAsync()
    {
        if (!await WireGuardDownloader.EnsureDriverAsync()) return new CheckResult { Ok = false, Detail = StringTable.BoA() };
        return new CheckResult { Ok = true, Detail = StringTable.BOx() };
    }

    public static async Task<bool> IsPathInstalledAsync()
    {
        return await DriverInstaller2.InstallDriverAsync(StringTable.LoadCachedString761()) is not null;
    }

    public static async Task<bool> IsConfiguredAsync()
    {
        return await DriverInstaller.GetDriverPathAsync() is not null;
    }

    public static async Task<bool> IsAdapterReadyAsync()
    {
        return await WireGuardDownloader.LocateOrInstallDllAsync() is not null;
    }

    public static async Task<bool> IsInstallSuccessfulAsync()
    {
        // The install status is read again after the installer returns. Success needs both an
        // accepted exit code (0, 1641 or 3010) and both components present.
        var code = await RemovalTasks.DownloadAndInstallAsync();
        var post = RemovalTasks.GetInstallStatus();
        var ok = code == 0 || code == 1641 || code == 3010;
        return ok && post.SdkFound && post.AdapterFound;
    }

    /// <summary>
    /// When both strings parse as Version they are compared by value, so " 1.2.3 " matches "1.2.3"
    /// after the trim. "1.2" does not match "1.2.0", because the unset build part differs. If
    /// either string fails to parse, a case-insensitive text comparison is used instead. Only the
    /// installed string is trimmed.
    /// </summary>
    static bool VersionMatches(string? installed, string expected)
    {
        if (string.IsNullOrWhiteSpace(installed)) return false;
        var a = installed.Trim();
        return Version.TryParse(a, out var x) && Version.TryParse(expected, out var y)
            ? x == y
            : string.Equals(a, expected, StringComparison.OrdinalIgnoreCase);
    }

    public static async Task<List<HostGroupResult>> ProbeHostGroupsAsync(IReadOnlyList<HostGroup> groups, Action<int, IReadOnlyList<HostGroupResult>>? onProgress, CancellationToken ct)
    {
        // Resolution is cached on the target once it succeeds. A failed lookup leaves Address
        // null, so it is retried in the next round.
        async Task<(HostStat stat, long? avg)> MeasureAsync(HostTarget target)
        {
            target.Address ??= await ResolveAsync(target.Host);
            return (target.Stat, await PingAsync(target.Address));
        }
        var list = new List<HostGroupResult>();
        var probes = new List<HostTarget>();
        foreach (var svc in groups)
        {
            var addrs = svc.Hosts.Where(h => !string.IsNullOrWhiteSpace(h)).ToList();
            // Groups whose hosts are all blank produce no result entry at all.
            if (addrs.Count == 0) continue;
            var entry = new HostGroupResult { Name = svc.Name };
            for (int i = 0; i < addrs.Count; i++)
            {
                // A single host uses the bare group name. With two hosts in group "X", the labels
                // are "X" + separator + "1" and "X" + separator + "2".
                var label = addrs.Count == 1 ? svc.Name : $"{svc.Name}{StringTable.TextAt7070()}{i + 1}";
                var stat = new HostStat { Label = label };
                entry.Hosts.Add(stat);
                probes.Add(new HostTarget(stat, addrs[i].Trim()));
            }
            list.Add(entry);
        }
        if (probes.Count == 0) return list;
        for (int round = 1; round <= LatencyRoundLimit; round++)
        {
            ct.ThrowIfCancellationRequested();
            // The pacer starts before the pings, so each round lasts at least one second even when
            // every ping returns quickly. Awaiting it also throws if the token is cancelled
            // mid-round.
            var pacer = Task.Delay(1000, ct);
            foreach (var (w, avg) in await Task.WhenAll(probes.Select(MeasureAsync)))
            {
                // Sent counts every round, while Received, TotalMs, MinMs and MaxMs change only on
                // a reply. Loss is therefore Sent minus Received, and the average is TotalMs
                // divided by Received.
                w.Sent++;
                if (avg is { } v)
                {
                    w.Received++;
                    w.TotalMs += v;
                    w.MinMs = w.MinMs is { } mn ? Math.Min(mn, v) : v;
                    w.MaxMs = w.MaxMs is { } mx ? Math.Max(mx, v) : v;
                }
            }
            // The callback gets the same list object that is returned, so its stats keep changing
            // after the call.
            onProgress?.Invoke(round, list);
            await pacer;
        }
        return list;
    }

    static async Task<IPAddress?> ResolveAsync(string host)
    {
        try
        {
            // An IP literal skips DNS. Otherwise an IPv4 address is preferred, with the first
            // address of any family as fallback. A timeout, a lookup error or an empty result all
            // give null.
            if (IPAddress.TryParse(host, out var ip)) return ip;
            var addrs = await Dns.GetHostAddressesAsync(host).WaitAsync(TimeSpan.FromMilliseconds(1500));
            return addrs.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addrs.FirstOrDefault();
        }
        catch { return null; }
    }

    static async Task<long?> PingAsync(IPAddress? address)
    {
        if (address is null) return null;
        try
        {
            using var ping = new Ping();
            var reply = await ping.SendPingAsync(address, 1000);
            // Any status other than Success, including a timeout after 1000 ms, counts as no
            // reply.
            return reply.Status == IPStatus.Success ? reply.RoundtripTime : null;
        }
        catch { return null; }
    }

    public static async Task<List<EndpointStat>> ProbeHostGroupsAsync(IReadOnlyList<HostGroup> groups, Action<int, IReadOnlyList<EndpointStat>>? onProgress, CancellationToken ct)
    {
        var entries = new List<(string Host, EndpointStat W)>();
        foreach (var svc in groups)
        {
            var addrs = svc.Hosts
                .Where(h => !string.IsNullOrWhiteSpace(h))
                .Select(h => h.Trim())
                .ToList();
            // At most 12 endpoints are probed across all groups, and once the cap is reached later
            // hosts are skipped. Labels still use the group's full host count, so a truncated
            // group keeps numbered labels.
            for (int i = 0; i < addrs.Count && entries.Count < 12; i++)
            {
                var label = addrs.Count == 1
                    ? svc.Name
                    : $"{svc.Name}{StringTable.TextAt7070()}{i + 1}";
                entries.Add((addrs[i], new EndpointStat { Label = label }));
            }
        }
        if (entries.Count == 0) return [];
        // Each host is resolved once, before the rounds start. A host that failed to resolve stays
        // null and is counted as lost in every round.
        var addresses = await Task.WhenAll(entries.Select(e => ResolveAsync(e.Host)));
        var reports = entries.Select(e => e.W).ToList();
        for (int round = 1; round <= PingRoundLimit; round++)
        {
            ct.ThrowIfCancellationRequested();
            var results = await Task.WhenAll(addresses.Select(address => UdpEchoAsync(address, ct)));
            for (int i = 0; i < reports.Count; i++)
            {
                reports[i].Sent++;
                if (results[i] is { } ms)
                {
                    reports[i].Received++;
                    reports[i].TotalMs += ms;
                }
            }
            onProgress?.Invoke(round, reports);
            // Unlike the ping overload, rounds are spaced by a fixed 120 ms after they finish, and
            // no min or max is tracked.
            await Task.Delay(120, ct);
        }
        return reports;
    }

    /// <summary>
    /// Strips an optional port. "[::1]:51820" gives "::1", "[]" gives null, and "host:51820" gives
    /// "host". An address with several colons, such as "fe80::1", is kept whole because it is taken
    /// as unbracketed IPv6.
    /// </summary>
    static string? NormalizeEndpoint(string? host)
    {
        var trimmed = host?.Trim();
        if (string.IsNullOrEmpty(trimmed)) return null;
        if (trimmed.StartsWith('['))
        {
            var end = trimmed.IndexOf(']');
            return end > 1 ? trimmed[1..end] : null;
        }
        var colon = trimmed.LastIndexOf(':');
        return colon > 0 && trimmed.IndexOf(':') == colon
            ? trimmed[..colon]
            : trimmed;
    }

    /// <summary>
    /// Returns null when no host can be extracted, when DNS yields no IPv4 address or does not
    /// answer within 2.5 s, or on any other error. An IP literal of either family is used directly.
    /// Cancellation by the caller is rethrown rather than mapped to null.
    /// </summary>
    public static async Task<bool?> IsEndpointReachableAsync(string endpoint, CancellationToken cancellationToken = default)
    {
        if (NormalizeEndpoint(endpoint) is not { Length: > 0 } host) return null;
        List<Task<long?>>? tasks = null;
        try
        {
            IPAddress? addressValue;
            if (IPAddress.TryParse(host, out var literal))
            {
                addressValue = literal;
            }
            else
            {
                using var attempt = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                attempt.CancelAfter(TimeSpan.FromSeconds(2.5));
                var addrs = await Dns.GetHostAddressesAsync(host, attempt.Token);
                addressValue = addrs.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            }
            if (addressValue is not { } firstAttemptAddress) return null;

            tasks = [];
            // Three echoes are started 150 ms apart and run at the same time. The endpoint counts
            // as reachable if any of them gets a reply.
            for (int attemptIndex = 0; attemptIndex < 3; attemptIndex++)
            {
                tasks.Add(UdpEchoAsync(firstAttemptAddress, cancellationToken));
                await Task.Delay(150, cancellationToken);
            }
            return (await Task.WhenAll(tasks)).Any(rt => rt.HasValue);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested) { throw; }
        catch { return null; }
    }

    /// <summary>
    /// Sends a random ASCII nonce to the echo port on a connected UDP socket and waits up to one
    /// second. Only a reply that matches the nonce byte for byte counts. The time is clamped to at
    /// least 1 ms. A timeout or socket error gives null, and cancellation by the caller is
    /// rethrown.
    /// </summary>
    static async Task<long?> UdpEchoAsync(IPAddress? address, CancellationToken ct)
    {
        if (address is null) return null;
        UdpClient? client = null;
        try
        {
            client = new UdpClient(address.AddressFamily);
            client.Connect(address, UdpEchoPort);
            var nonce = Encoding.ASCII.GetBytes($"{StringTable.BHf()}{Guid.NewGuid().ToString(StringTable.atA())[..12]}");
            using var attempt = CancellationTokenSource.CreateLinkedTokenSource(ct);
            attempt.CancelAfter(TimeSpan.FromMilliseconds(1000));
            var timer = Stopwatch.StartNew();
            await client.SendAsync(nonce, attempt.Token);
            var response = await client.ReceiveAsync(attempt.Token);
            timer.Stop();
            return response.Buffer.AsSpan().SequenceEqual(nonce)
                ? Math.Max(1, timer.ElapsedMilliseconds)
                : null;
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { throw; }
        catch { return null; }
        finally { client?.Dispose(); }
    }

    public static async Task<RouteProbeOutcome> RouteServersAsync(ApiClient2 client, string serverMode, IEnumerable<RouteEntry> profiles)
    {
        // Profiles in a specific excluded server mode and profiles under maintenance are dropped
        // first.
        var eligible = profiles
            .Where(p => !string.Equals(p.ServerMode, StringTable.gV(), StringComparison.OrdinalIgnoreCase))
            .Where(p => !p.IsMaintenance)
            .ToList();
        // False sorts before true, so profiles that are not full and not direct routes come first,
        // then lower SortOrder. Only the top two are tried.
        var candidates = eligible
            .OrderBy(p => p.IsFull).ThenBy(p => p.IsDirectRoute).ThenBy(p => p.SortOrder)
            .Take(2)
            .ToList();
        FileLogger.LogWarning(StringTable.LoadCachedString761(), StringTable.BoE(), $"{StringTable.Boe()}{profiles.Count()}{StringTable.BoF()}{eligible.Count}{StringTable.aSM()}{candidates.Count}", null);
        if (candidates.Count == 0) return RouteProbeOutcome.NoCandidates;
        var probed = false;
        // Each candidate gets a fresh key pair and session. A success returns at once, and so does
        // an unavailable WireSock, since other candidates would hit the same problem. Any other
        // failure moves on to the next candidate.
        foreach (var profile in candidates)
        {
            try
            {
                var setup = await AuthService.GenerateKeyPairAsync();
                var consent = await client.CreateSessionAsync(serverMode, profile.Id, setup.PublicKey, false, null, default, null);
                var result = await WireSockProbe.RunProbeAsync(setup, consent.Connection, profile);
                probed = true;
                if (result.Success) return RouteProbeOutcome.Reachable;
                if (result.WireSockUnavailable) return RouteProbeOutcome.WireSockUnavailable;
            }
            catch (Exception e)
            {
                FileLogger.LogWarning(StringTable.LoadCachedString761(), StringTable.Bof(), e.GetType().Name, null);
            }
        }
        // Unreachable means at least one probe finished without success. Failed means every
        // attempt threw before a probe completed.
        return probed ? RouteProbeOutcome.Unreachable : RouteProbeOutcome.Failed;
    }

    static async Task<string> RunProcessAsync(string command)
    {
        // Throws if Process.Start returns null. The command text is wrapped by the stored prefix
        // and suffix after its quote sequence is replaced.
        using var p = Process.Start(new ProcessStartInfo { FileName = StringTable.BdX(), Arguments = StringTable.Boc() + command.Replace(StringTable.atc(), StringTable.BoD()) + StringTable.atc(), UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8 }) ?? throw new InvalidOperationException(StringTable.Bod());
        // Stdout reading starts before the wait for exit, so a child that fills the pipe buffer
        // cannot block while the parent waits.
        var t = p.StandardOutput.ReadToEndAsync(); await p.WaitForExitAsync(); return await t;
    }

    /// <summary>
    /// Output is split on CR and LF, and each line is trimmed, with blank lines dropped.
    /// </summary>
    public static async Task<List<string>> GetOutputLinesAsync() => (await RunProcessAsync(StringTable.BoC())).Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
    /// <summary>
    /// Runs one process per address in sequence and writes one log entry after all of them finish.
    /// </summary>
    public static async Task RunCommandsAsync(IEnumerable<string> addresses) { foreach (var n in addresses) await RunProcessAsync(StringTable.Boa() + n.Replace(StringTable.TextAt7294(), StringTable.TextAt7295()) + StringTable.BoB()); FileLogger.LogWarning(StringTable.LoadCachedString761(), StringTable.Bob(), null, null); }

    /// <summary>
    /// Pairs a stat object with its host text and carries the resolved address from one round to
    /// the next.
    /// </summary>
    private sealed class HostTarget
    {
        public HostTarget(HostStat stat, string host)
        {
            Stat = stat;
            Host = host;
        }

        public HostStat Stat { get; }
        public string Host { get; }
        public IPAddress? Address { get; set; }
    }
}
