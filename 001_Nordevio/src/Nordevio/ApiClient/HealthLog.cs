/*
 * Keeps a rolling 15-minute window of network samples and derived events under one lock, and
 * writes that window to local CSV files. AddSample analyzes each sample for latency spikes, probe
 * miss streaks, adapter error growth and CPU load before enqueuing it, so the current sample never
 * counts toward its own baseline. It then rewrites the rolling file at most once per 15 seconds of
 * sample time. Each event is also forwarded to FileLogger: some names are skipped, and some are
 * throttled per name. Reset clears all of this shared state.
 */
using System.Globalization;
using System.IO;
using System.Text;

namespace ApiClient;

/// <summary>
/// Diagnostics for a high/stuttering status ping. It keeps an in-memory rolling buffer, writes it to
/// local CSV files, and never issues network calls of its own.
/// </summary>
public static class HealthLog
{
    private static readonly object Sync = new object();
    private static readonly Queue<NetworkSample> Samples = new();
    private static readonly Queue<(DateTimeOffset Timestamp, string Event)> Events = new();
    private static readonly TimeSpan Retention = TimeSpan.FromMinutes(15);
    private static readonly TimeSpan SnapshotInterval = TimeSpan.FromSeconds(15);

    /// <summary>
    /// MinValue makes the first sample always due for a snapshot.
    /// </summary>
    private static DateTimeOffset lastSnapshot = DateTimeOffset.MinValue;
    /// <summary>
    /// MinValue lets the first detected spike be recorded without waiting five minutes.
    /// </summary>
    private static DateTimeOffset lastSpikeEvent = DateTimeOffset.MinValue;
    private static int spikeStreak;
    private static int tunnelMissStreak;
    private static int entryMissStreak;
    private static int gatewayMissStreak;
    private static bool tunnelMissLogged;
    private static bool entryMissLogged;
    private static bool gatewayMissLogged;
    /// <summary>
    /// Starting at zero means the first sample whose four counters add up to 3 or more raises the
    /// error event.
    /// </summary>
    private static long lastErrorTotal;
    /// <summary>
    /// Keyed by the sanitized event name, so names that differ only in case share one 10-minute
    /// throttle; entries last until Reset.
    /// </summary>
    private static readonly Dictionary<string, DateTimeOffset> LastThrottledWrite = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// These names stay in the CSV event buffer but are never written to FileLogger.
    /// </summary>
    private static readonly HashSet<string> SuppressedEvents = new(StringComparer.OrdinalIgnoreCase)
    {
        "Missed 5 consecutive status probes", "Recovered from 5-probe miss", "Gateway missed 5 consecutive probes",
        "Gateway probes recovered", "Physical adapter error/discard count increased", "High app CPU",
    };

    public static void Reset()
    {
        lock (Sync)
        {
            Samples.Clear();
            Events.Clear();
            lastSnapshot = DateTimeOffset.MinValue;
            lastSpikeEvent = DateTimeOffset.MinValue;
            spikeStreak = tunnelMissStreak = entryMissStreak = gatewayMissStreak = 0;
            tunnelMissLogged = entryMissLogged = gatewayMissLogged = false;
            lastErrorTotal = 0;
            LastThrottledWrite.Clear();
        }
    }

    /// <summary>
    /// Records a discrete diagnostic (latency-spike, packet-loss, etc.) in the rolling buffer.
    /// </summary>
    public static void Log(string? eventName)
    {
        lock (Sync)
        {
            DateTimeOffset now = DateTimeOffset.Now;
            RecordEvent(now, Text(eventName));
            // Log prunes by wall-clock time, while AddSample prunes by the sample's own timestamp.
            Prune(now);
        }
    }

    public static void AddSample(NetworkSample sample)
    {
        bool due;
        lock (Sync)
        {
            // Analysis runs before the enqueue, so the 90-second median excludes the sample being
            // judged.
            AnalyzeEvents(sample);
            Samples.Enqueue(sample);
            Prune(sample.Timestamp);
            // Example: with lastSnapshot at 12:00:00, a sample at 12:00:14 is not due, but one at
            // 12:00:15 is, and it becomes the new lastSnapshot.
            due = sample.Timestamp - lastSnapshot >= SnapshotInterval;
            if (due) lastSnapshot = sample.Timestamp;
        }
        // The file write happens after the lock is released; WriteFile copies the queues under its
        // own lock, so disk I/O never blocks other callers.
        if (due) WriteRollingSnapshot();
    }

    public static string CreateReportFile()
    {
        // The name has one-second resolution, so two exports in the same second write to the same
        // file; unlike the other writers, errors propagate to the caller.
        string path = Path.Combine(FileLogger.LogDirectory, $"ping-stability-{DateTimeOffset.Now:yyyyMMdd-HHmmss}.csv");
        WriteFile(path);
        FileLogger.LogWarning("PingStability", "Stability diagnostics exported.", $"file={Path.GetFileName(path)}", null);
        return path;
    }

    public static void FlushSamples()
    {
        try
        {
            NetworkSample[] rows;
            lock (Sync) rows = Samples.ToArray();
            // An empty buffer leaves any existing last file untouched; WriteFile then takes its
            // own fresh copy.
            if (rows.Length == 0) return;
            Directory.CreateDirectory(FileLogger.LogDirectory);
            WriteFile(Path.Combine(FileLogger.LogDirectory, "ping-stability-last.csv"));
        }
        catch
        {
            // Diagnostics must never interrupt monitoring.
        }
    }

    private static void WriteRollingSnapshot()
    {
        try
        {
            Directory.CreateDirectory(FileLogger.LogDirectory);
            WriteFile(Path.Combine(FileLogger.LogDirectory, "ping-stability-rolling.csv"));
        }
        catch
        {
            // Diagnostics must never interrupt monitoring.
        }
    }

    private static void WriteFile(string path)
    {
        NetworkSample[] rows;
        (DateTimeOffset Timestamp, string Event)[] marks;
        lock (Sync)
        {
            // Copying under the lock lets formatting and writing run without holding it.
            rows = Samples.ToArray();
            marks = Events.ToArray();
        }

        Directory.CreateDirectory(FileLogger.LogDirectory);
        var sb = new StringBuilder();
        sb.AppendLine("# Nordevio ping/network stability diagnostics.");
        sb.AppendLine("# Local-only CSV. No per-ping network events, persistent disconnect logging, or automatic client submission.");
        sb.AppendLine("# One row per status sample, followed by discrete events.");
        sb.AppendLine($"# generated,{DateTimeOffset.Now:yyyy-MM-dd HH:mm:ss.fff zzz}");
        sb.AppendLine($"# retention_samples,{rows.Length},retention_events,{marks.Length}");
        sb.AppendLine("timestamp,display_ping_ms,tunnel_probe_rtt_ms,tunnel_probe_state,tunnel_probe_failure_streak,entry_probe_rtt_ms,gateway_rtt_ms,packet_loss_percent,jitter_ms,download_mbps,upload_mbps,tunnel_adapter_found,physical_adapter_found,physical_link_mbps,physical_receive_errors,physical_send_errors,physical_receive_discards,physical_send_discards,nordevio_cpu_percent,nordevio_memory_mb,nordevio_threads");
        foreach (var r in rows)
            sb.AppendLine(string.Join(',', r.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff zzz"),
                Num(r.DisplayPingMs), NullableNum(r.TunnelProbeRttMs), Text(r.TunnelProbeState), r.TunnelProbeFailureStreak,
                NullableNum(r.EntryProbeRttMs), NullableNum(r.GatewayRttMs), Num(r.LossPercent), Num(r.JitterMs), Num(r.DownloadMbps),
                Num(r.UploadMbps), r.TunnelAdapterFound, r.PhysicalAdapterFound, r.PhysicalLinkMbps, r.PhysicalReceiveErrors,
                r.PhysicalSendErrors, r.PhysicalReceiveDiscards, r.PhysicalSendDiscards, Num(r.NordevioCpuPercent), Num(r.NordevioMemoryMb),
                r.NordevioThreadCount));
        if (marks.Length > 0)
        {
            sb.AppendLine();
            sb.AppendLine("# event,timestamp,event");
            foreach (var m in marks) sb.AppendLine($"{m.Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz},{m.Event}");
        }
        // Written as UTF-8 without a byte-order mark.
        File.WriteAllText(path, sb.ToString(), new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
    }

    private static void AnalyzeEvents(NetworkSample s)
    {
        // The baseline is the positive pings from the last 90 seconds of sample time, sorted
        // ascending.
        double[] values = Samples.Where(row => row.Timestamp >= s.Timestamp - TimeSpan.FromSeconds(90))
            .Select(row => row.DisplayPingMs).Where(v => v > 0).OrderBy(v => v).ToArray();
        if (values.Length >= 3)
        {
            // For an even count this takes the upper middle value; for example, [40,50,60,200]
            // gives 60, and the threshold is max(120, 105) = 120.
            double median = values[values.Length / 2];
            double threshold = Math.Max(120, median + 45);
            if (s.DisplayPingMs >= threshold) spikeStreak++; else spikeStreak = 0;
            // Needs two consecutive samples at or above the threshold, and at least five minutes
            // since the last spike event; the streak restarts after each report.
            if (spikeStreak >= 2 && s.Timestamp - lastSpikeEvent >= TimeSpan.FromMinutes(5))
            {
                RecordEvent(s.Timestamp, "Ping latency spike detected: current value is at least 45 ms above the recent 90-second median");
                lastSpikeEvent = s.Timestamp;
                spikeStreak = 0;
            }
        }
        else spikeStreak = 0;

        Failure(s.Timestamp, s.TunnelProbeRttMs.HasValue, ref tunnelMissStreak, ref tunnelMissLogged, "Missed 3 consecutive status probes", "Recovered from 3-probe miss", 3);
        Failure(s.Timestamp, s.EntryProbeRttMs.HasValue, ref entryMissStreak, ref entryMissLogged, "Missed 5 consecutive status probes", "Recovered from 5-probe miss", 5);
        Failure(s.Timestamp, s.GatewayRttMs.HasValue, ref gatewayMissStreak, ref gatewayMissLogged, "Gateway missed 5 consecutive probes", "Gateway probes recovered", 5);

        // Example: a previous total of 10 and a new total of 13 raises the event. Because the
        // baseline moves every sample, growth of 1 or 2 per sample never triggers it.
        long errors = s.PhysicalReceiveErrors + s.PhysicalSendErrors + s.PhysicalReceiveDiscards + s.PhysicalSendDiscards;
        if (errors >= lastErrorTotal + 3) RecordEvent(s.Timestamp, "Physical adapter error/discard count increased");
        lastErrorTotal = errors;
        // These fire on every sample while the condition holds; RecordEvent limits their file
        // output to once per 10 minutes.
        if (!s.TunnelAdapterFound) RecordEvent(s.Timestamp, "Tunnel adapter missing while measurement was running");
        if (!s.PhysicalAdapterFound) RecordEvent(s.Timestamp, "No physical adapter was available for correlation");
        if (s.NordevioCpuPercent >= 80) RecordEvent(s.Timestamp, "High app CPU");
    }

    /// <summary>
    /// Example with threshold 3: three misses record the bad event once, further misses add
    /// nothing, and the next success records the good event and resets the streak.
    /// </summary>
    private static void Failure(DateTimeOffset ts, bool ok, ref int streak, ref bool logged, string bad, string good, int threshold)
    {
        if (ok)
        {
            if (logged) RecordEvent(ts, good);
            streak = 0;
            logged = false;
            return;
        }
        streak++;
        if (!logged && streak >= threshold)
        {
            logged = true;
            RecordEvent(ts, bad);
        }
    }

    private static void RecordEvent(DateTimeOffset timestamp, string eventName)
    {
        eventName = Text(eventName);
        // Enqueued before any logging, so the event reaches the CSV buffer even if FileLogger
        // throws.
        Events.Enqueue((timestamp, eventName));
        try
        {
            // Checked first, so these names bypass both suppression and the throttle.
            if (eventName.EndsWith("status request failed", StringComparison.OrdinalIgnoreCase))
            {
                FileLogger.LogWarning("PingStability", eventName, null, null);
                return;
            }

            if (SuppressedEvents.Contains(eventName))
            {
                return;
            }

            // Names matching none of these keywords go out as unthrottled warnings; names matching
            // one fall through to the throttled error below.
            if (!(eventName.Contains("missed", StringComparison.OrdinalIgnoreCase) ||
                eventName.Contains("packet-loss", StringComparison.OrdinalIgnoreCase) ||
                eventName.Contains("jitter", StringComparison.OrdinalIgnoreCase) ||
                eventName.Contains("speed", StringComparison.OrdinalIgnoreCase) ||
                eventName.Contains("Tunnel adapter", StringComparison.OrdinalIgnoreCase) ||
                eventName.Contains("adapter was available", StringComparison.OrdinalIgnoreCase)))
            {
                FileLogger.LogWarning("PingStability", eventName, null, null);
                return;
            }

            // Example: if a name was last written at 12:00, a repeat at 12:09 is dropped and one
            // at 12:10 is written.
            if (!LastThrottledWrite.TryGetValue(eventName, out DateTimeOffset lastWritten) ||
                timestamp - lastWritten >= TimeSpan.FromMinutes(10))
            {
                LastThrottledWrite[eventName] = timestamp;
                FileLogger.LogError("PingStability", eventName, null, null);
            }
        }
        catch
        {
            // Diagnostics must never interrupt monitoring.
        }
    }

    /// <summary>
    /// Prints up to three decimals in invariant culture, so the decimal point is never a comma that
    /// would split a CSV cell.
    /// </summary>
    private static string Num(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);
    /// <summary>
    /// A missing probe reply becomes an empty cell.
    /// </summary>
    private static string NullableNum(long? value) => value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
    /// <summary>
    /// Keeps only letters, digits, '-', '_' and spaces, then truncates to 64 characters; for
    /// example, "a,b;c" becomes "abc".
    /// </summary>
    private static string Text(string? value) => new((value ?? string.Empty).Where(c => char.IsLetterOrDigit(c) || c is '-' or '_' or ' ').Take(64).ToArray());

    private static void Prune(DateTimeOffset now)
    {
        // Removal stops at the first entry that is not older than the cutoff, since both queues
        // are trimmed only from the front.
        DateTimeOffset cutoff = now - Retention;
        while (Samples.Count > 0 && Samples.Peek().Timestamp < cutoff) Samples.Dequeue();
        while (Events.Count > 0 && Events.Peek().Timestamp < cutoff) Events.Dequeue();
    }
}
