/*
 * Gathers quality samples while a session is active and turns them into a scored SessionReport
 * when it ends. Start resets the buffers and opens the session. The Add and RecordSwitch methods
 * append only while it is open. BuildReport closes it, derives averages, spikes and scores from
 * the probe samples, and gets a diagnosis from CreateTunnelQuality, which uses the connection and
 * RTT samples, Percentile thresholds and CreateTimeline. A report needs a Start first; a second
 * BuildReport without a new Start returns null. SessionCredentials is an unrelated holder of a
 * refresh token and user profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApiClient;
using ApiModels;
using Resources;

namespace App.Multimedia
{
    public sealed class SessionScorer
    {
        /// <summary>
        /// These buffers are cleared only by Start, so after BuildReport they keep the last
        /// session's samples until the next Start.
        /// </summary>
        private readonly List<ProbeRecord> probeSamples = new();
        private readonly List<LatencyRecord> connectionSamples = new();
        private readonly List<long?> rttSamples = new();
        /// <summary>
        /// Set by Start and used both for the report duration and as time zero for timeline rows.
        /// </summary>
        private DateTimeOffset startedAt;
        /// <summary>
        /// Each switch adds 15 penalty points to the stability score, capped at 30, so two switches
        /// already reach the cap. Two or more switches also make the diagnosis treat the data as
        /// sufficient.
        /// </summary>
        private int switchCount;

        public bool IsActive { get; private set; }

        /// <summary>
        /// Calling Start while a session is already active discards its samples and restarts it. A
        /// passed timestamp replaces the current UTC time as the start.
        /// </summary>
        public void Start(DateTimeOffset? timestamp = null)
        {
            probeSamples.Clear();
            connectionSamples.Clear();
            rttSamples.Clear();
            switchCount = 0;
            startedAt = timestamp ?? DateTimeOffset.UtcNow;
            IsActive = true;
        }

        /// <summary>
        /// Samples that arrive while no session is active are dropped silently, as in the other Add
        /// methods and RecordSwitch.
        /// </summary>
        public void AddLatencySample(ProbeRecord result)
        {
            if (IsActive)
            {
                probeSamples.Add(result);
            }
        }

        public void AddRttSample(long? rtt)
        {
            if (IsActive)
            {
                rttSamples.Add(rtt);
            }
        }

        public void AddConnectionSample(LatencyRecord result)
        {
            if (IsActive)
            {
                connectionSamples.Add(result);
            }
        }

        public void RecordSwitch()
        {
            if (IsActive)
            {
                switchCount++;
            }
        }

        public SessionReport? BuildReport(DateTimeOffset? timestamp = null)
        {
            if (!IsActive)
            {
                return null;
            }

            // IsActive is cleared before any computation, so a repeated call returns null instead
            // of a second report.
            IsActive = false;
            var completedAt = timestamp ?? DateTimeOffset.UtcNow;
            // `is >= 0` is false for null, so missing and negative readings are both excluded from
            // the averages.
            var latencies = probeSamples.Where(result => result.LatencyMs is >= 0)
                .Select(result => result.LatencyMs!.Value).ToArray();
            var jitters = probeSamples.Where(result => result.JitterMs is >= 0).Select(result => result.JitterMs!.Value)
                .ToArray();
            var losses = probeSamples.Where(result => result.PacketLossPercent is >= 0)
                .Select(result => result.PacketLossPercent!.Value).ToArray();
            var averageLatency = latencies.Length > 0 ? latencies.Average() : (double?)null;
            var minimumLatency = latencies.Length > 0 ? latencies.Min() : (double?)null;
            var maximumLatency = latencies.Length > 0 ? latencies.Max() : (double?)null;
            var averageJitter = jitters.Length > 0 ? jitters.Average() : (double?)null;
            var averageLoss = losses.Length > 0 ? losses.Average() : (double?)null;
            var latencySpikes = 0;
            // Spikes are counted only with at least five latency readings; otherwise latencySpikes
            // stays 0.
            if (latencies.Length >= 5)
            {
                var sorted = latencies.OrderBy(value => value).ToArray();
                var middle = sorted.Length / 2;
                var median = sorted.Length % 2 == 0 ? (sorted[middle - 1] + sorted[middle]) / 2d : sorted[middle];
                // For a median of 40 ms the threshold is max(65, 60) = 65. For a median of 100 ms
                // it is max(125, 150) = 150. Percentile uses the same formula.
                var threshold = Math.Max(median + 25, median * 1.5);
                latencySpikes = latencies.Count(value => value >= threshold);
            }

            // With no probe samples the ratio is 1, so unhealthy tunnels add no penalty.
            var healthyRatio = probeSamples.Count == 0
                ? 1d
                : probeSamples.Count(result => result.TunnelHealthy) / (double)probeSamples.Count;
            // Penalty points total at most 35+25+20+30+30 = 140 and are clamped afterwards.
            // Example: 1% loss gives 10, 8 ms jitter gives 6, 2 spikes give 4, 1 switch gives 15
            // and a 0.9 healthy ratio gives 3, for 38 and a stability score of 62.
            var score = Math.Min(35, ((averageLoss ?? 0) * 10)) +
                        Math.Min(25, ((averageJitter ?? 0) * .75)) +
                        Math.Min(20, latencySpikes * 2) + Math.Min(30, switchCount * 15) +
                        ((1 - healthyRatio) * 30);
            var stabilityScore = ToPercent(100 - score);
            // Without any latency reading the latency score falls back to 70.
            var latencyScore = averageLatency is null ? 70 :
                averageLatency is <= 40 ? 100 :
                averageLatency is <= 60 ? 94 :
                averageLatency is <= 80 ? 87 :
                averageLatency is <= 110 ? 78 :
                averageLatency is <= 150 ? 68 : 55;
            // With stability 62 and latency score 87 the result is 43.4 + 26.1 = 69.5, which
            // Math.Round takes to the even value 70. That lands in the >= 60 label band.
            var overallScore = ToPercent((stabilityScore * .7) + (latencyScore * .3));
            var overallLabel = overallScore >= 95 ? StringTable.TextAt13071() :
                overallScore >= 85 ? StringTable.LoadCachedString735() :
                overallScore >= 75 ? StringTable.TextAt13067() :
                overallScore >= 60 ? StringTable.TextAt13063() : StringTable.TextAt13059();
            return new SessionReport(
                startedAt, completedAt, completedAt - startedAt, averageLatency,
                minimumLatency, maximumLatency, averageJitter, averageLoss, latencySpikes,
                switchCount, stabilityScore, overallScore, overallLabel, CreateTunnelQuality(
                    averageLoss, averageJitter, averageLatency));
        }

        private DiagnosisInfo CreateTunnelQuality(double? averageLoss, double? averageJitter,
            double? averageLatency)
        {
            var measurementCount = connectionSamples.Count;
            // && binds tighter than ||, so the five-missing-RTT and 8% loss conditions must hold
            // together, while the jitter, latency and switch conditions each suffice alone. A null
            // average makes its comparison false.
            var enoughMeasurements =
                connectionSamples.Count(result => result.TunnelRttMs is null) >= 5 && averageLoss >= 8 ||
                averageJitter >= 80 || averageLatency >= 250 || switchCount >= 2;
            var pings = rttSamples.Where(value => value is not null).Select(value => (double)value!.Value).ToArray();
            var averagePing = pings.Length > 0 ? pings.Average() : (double?)null;
            var highPingPercent = pings.Length > 0
                ? pings.Count(value => value >= 100) * 100d / pings.Length
                : (double?)null;
            // High ping needs at least six non-null RTT samples, plus an average of at least 100
            // ms or at least 30% of samples at 100 ms or more.
            var highPing = pings.Length >= 6 && (averagePing >= 100 || highPingPercent >= 30);
            if (highPing)
            {
                enoughMeasurements = true;
            }

            // Below 20 connection samples only a summary is returned: the sample counts are zero
            // and there is no loss figure or timeline.
            if (measurementCount < 20)
            {
                var summaryIssue = highPing
                    ? StringTable.UnstableTunnel()
                    : enoughMeasurements
                        ? StringTable.UnstableConnection()
                        : StringTable.QualityUnavailable();
                return new DiagnosisInfo(
                    enoughMeasurements, summaryIssue, measurementCount, 0, 0, 0, null,
                    null, null, highPing
                        ? new[] { StringTable.TheQualityOfConnectionWasBadDuringTesting() }
                        : Array.Empty<string>(), 0, 0, null, null, null, averagePing, highPingPercent);
            }

            var tunnelRtts = connectionSamples.Where(result => result.TunnelRttMs is not null)
                .Select(result => (double)result.TunnelRttMs!.Value).ToArray();
            var entryRtts = connectionSamples.Where(result => result.EntryRttMs is not null)
                .Select(result => (double)result.EntryRttMs!.Value).ToArray();
            var hasEntryRtt = entryRtts.Length > 0;
            var entryUdpRtts = connectionSamples.Where(result => result.EntryUdpRttMs is not null)
                .Select(result => (double)result.EntryUdpRttMs!.Value).ToArray();
            var hasEntryUdp = entryUdpRtts.Length > 0;
            // Each threshold is null when fewer than five values exist; then only missing tunnel
            // RTTs count as slow samples.
            var tunnelThreshold = Percentile(tunnelRtts);
            var entryThreshold = Percentile(entryRtts);
            var entryUdpThreshold = Percentile(entryUdpRtts);

            var severeSamples = 0;
            var degradedSamples = 0;
            var healthySamples = 0;
            // Only samples whose tunnel RTT is missing or at or above the threshold are
            // classified. healthySamples therefore counts slow or failed samples whose gateway and
            // entry paths looked fine, and fast samples are counted nowhere.
            foreach (var result in connectionSamples)
            {
                if (result.TunnelRttMs is null ||
                    tunnelThreshold is not null && result.TunnelRttMs.Value >= tunnelThreshold.Value)
                {
                    if (result.GatewayBad)
                    {
                        severeSamples++;
                    }
                    else if (hasEntryRtt && (result.EntryRttMs is null || entryThreshold is not null &&
                                 result.EntryRttMs.Value >= entryThreshold.Value) ||
                             hasEntryUdp && (result.EntryUdpRttMs is null || entryUdpThreshold is not null &&
                                 result.EntryUdpRttMs.Value >= entryUdpThreshold.Value))
                    {
                        degradedSamples++;
                    }
                    else
                    {
                        healthySamples++;
                    }
                }
            }

            // For tunnel RTTs null, null, ok, null the result is failureRuns 2 and maxFailureRun
            // 2.
            var failureRuns = 0;
            var maxFailureRun = 0;
            var currentFailureRun = 0;
            foreach (var result in connectionSamples)
            {
                if (result.TunnelRttMs is null)
                {
                    if (currentFailureRun == 0)
                    {
                        failureRuns++;
                    }

                    currentFailureRun++;
                    maxFailureRun = Math.Max(maxFailureRun, currentFailureRun);
                }
                else
                {
                    currentFailureRun = 0;
                }
            }

            // Percentages are taken over all connection samples. This point is reached only with
            // at least 20 of them, so the division is never by zero.
            var tunnelLossPercent = connectionSamples.Count(result => result.TunnelRttMs is null) * 100d / measurementCount;
            var entryLossPercent = hasEntryRtt
                ? connectionSamples.Count(result => result.EntryRttMs is null) * 100d / measurementCount
                : (double?)null;
            var averageEntryRtt = hasEntryRtt
                ? entryRtts.Average()
                : (double?)null;
            var entryUdpLossPercent = hasEntryUdp
                ? connectionSamples.Count(result => result.EntryUdpRttMs is null) * 100d / measurementCount
                : (double?)null;
            var averageEntryUdpRtt = hasEntryUdp
                ? entryUdpRtts.Average()
                : (double?)null;
            var problemSamples = severeSamples + degradedSamples;
            var issue = StringTable.QualityUnavailable();
            var reasons = new List<string>();
            if (enoughMeasurements)
            {
                // A null percentage, meaning no entry RTTs were seen, compares as false here.
                var entryLoss = entryLossPercent >= 1;
                var entryUdpLoss = entryUdpLossPercent >= 1;
                if (problemSamples >= 3 || entryLoss || entryUdpLoss)
                {
                    // The unstable-tunnel issue needs at least three severe samples and no more
                    // degraded than severe ones; otherwise the connection is reported as
                    // overloaded.
                    issue = severeSamples >= 3 && severeSamples >= degradedSamples
                        ? StringTable.UnstableTunnel()
                        : StringTable.ConnectionIsOverloaded();
                    // These checks compare the string values StringTable returns, so they depend
                    // on the two texts being different.
                    if (issue == StringTable.UnstableTunnel())
                    {
                        reasons.Add(StringTable.TheTunnelStoppedResponding());
                    }

                    if (issue == StringTable.ConnectionIsOverloaded() || entryLoss || degradedSamples > 0)
                    {
                        reasons.Add(StringTable.TheConnectionBecameUnstableWhileUsingIt());
                    }

                    if (entryUdpLoss)
                    {
                        reasons.Add(StringTable.SomePackagesAreLost());
                    }

                    if (averageJitter >= 80)
                    {
                        reasons.Add(StringTable.VeryHighJitter());
                    }
                }
                else if (healthySamples >= 5)
                {
                    issue = StringTable.UnstableNetwork();
                    reasons.Add(StringTable.LoadString5388());
                }
                else
                {
                    issue = StringTable.UnstableConnection();
                }
            }

            // High ping overrides any earlier issue and puts its reason first, even when the data
            // otherwise counted as insufficient.
            if (highPing)
            {
                issue = StringTable.UnstableTunnel();
                reasons.Insert(0, StringTable.TheQualityOfConnectionWasBadDuringTesting());
            }

            return new DiagnosisInfo(
                enoughMeasurements, issue, measurementCount, severeSamples, degradedSamples, healthySamples,
                tunnelLossPercent, entryLossPercent, averageEntryRtt,
                [.. reasons], failureRuns, maxFailureRun,
                CreateTimeline(tunnelThreshold, entryThreshold, hasEntryUdp, entryUdpThreshold),
                entryUdpLossPercent, averageEntryUdpRtt, averagePing, highPingPercent);
        }

        private int[][] CreateTimeline(double? tunnelThreshold, double? entryThreshold,
            bool hasEntryUdp, double? entryUdpThreshold)
        {
            // The stride keeps about 600 regular rows. For 1500 samples the stride is 3, giving
            // 500 regular rows plus every interesting one, and Take(1200) caps the total.
            var stride = Math.Max(1, (int)Math.Ceiling(connectionSamples.Count / 600d));
            var events = new List<int[]>();
            for (var index = 0; index < connectionSamples.Count; index++)
            {
                var result = connectionSamples[index];
                var normal = result.TunnelRttMs is not null && result.EntryRttMs is not null && !result.GatewayBad &&
                             (!hasEntryUdp || result.EntryUdpRttMs is not null) &&
                             (tunnelThreshold is null || result.TunnelRttMs.Value < tunnelThreshold.Value);
                // The EntryRttMs dereference runs only when normal is true, and normal already
                // requires EntryRttMs to be non-null.
                var interesting = !normal || entryThreshold is not null &&
                                  result.EntryRttMs!.Value >= entryThreshold.Value;
                if (interesting || index % stride == 0)
                {
                    // Row layout: whole seconds since start, clamped at 0; tunnel RTT; entry RTT;
                    // gateway flag as 1 or 0; UDP entry RTT. RTTs are capped at 5000, and -1 means
                    // missing. -2 marks a session where no sample had a UDP RTT.
                    events.Add([
                        (int)Math.Max(0, (result.Timestamp - startedAt).TotalSeconds),
                        result.TunnelRttMs is null ? -1 : (int)Math.Min(result.TunnelRttMs.Value, 5000L),
                        result.EntryRttMs is null ? -1 : (int)Math.Min(result.EntryRttMs.Value, 5000L),
                        result.GatewayBad ? 1 : 0, hasEntryUdp
                            ? result.EntryUdpRttMs is null ? -1 : (int)Math.Min(result.EntryUdpRttMs.Value,
                                5000L)
                            : -2
                    ]);
                }
            }

            return events.Take(1200).ToArray();
        }

        /// <summary>
        /// Despite the name, this returns the same median-based threshold as the spike check, or
        /// null for fewer than five values.
        /// </summary>
        private static double? Percentile(double[] values)
        {
            if (values.Length < 5)
            {
                return null;
            }

            var sorted = values.OrderBy(value => value).ToArray();
            var middle = sorted.Length / 2;
            var median = sorted.Length % 2 == 0 ? (sorted[middle - 1] + sorted[middle]) / 2d : sorted[middle];
            return Math.Max(median + 25, median * 1.5);
        }

        /// <summary>
        /// Out-of-range scores are pinned before rounding, so a raw value of -40 becomes 0 and 130
        /// becomes 100.
        /// </summary>
        private static int ToPercent(double value) =>
            (int)Math.Round(Math.Clamp(value, 0, 100));
    }

    /// <summary>
    /// Both properties start non-null: an empty token and a new UserProfile.
    /// </summary>
    public sealed class SessionCredentials
    {
        public string RefreshToken { get; set; } = string.Empty;
        public UserProfile User { get; set; } = new();
    }
}
