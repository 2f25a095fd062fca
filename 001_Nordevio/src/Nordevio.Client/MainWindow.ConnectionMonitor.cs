/*
 * Monitors a live tunnel connection and tests candidate servers. ConnectAsync loops about once a
 * second while connected. It measures tunnel latency, direct ping and gateway ping, keeps rolling
 * windows of outcomes and round-trip times, and derives median ping, loss and jitter from them.
 * After three straight failures it enters a fallback state, and it can restart the session or
 * auto-switch servers. Each pass hands its results to a fresh ConnectionTextUpdater that runs on
 * the UI dispatcher, and every five seconds it reads adapter counters into a health sample.
 * ConnectToServerAsync runs under the SaveGate semaphore: it creates a session with fresh keys,
 * picks a probe path by routing protocol and writes the probe's latency, jitter and loss onto the
 * server entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set from the first non-null adapter counters read and not replaced afterwards in
        /// ConnectAsync, while bestStreak is overwritten by every non-null read.
        /// </summary>
        private AdapterCounters? currentStreak;
        private AdapterCounters? bestStreak;
        /// <summary>
        /// Becomes true the first time a physical adapter reports a gateway RTT and is never reset
        /// here; from then on a missing RTT also counts as a slow gateway.
        /// </summary>
        private bool isStreakSaved;
        /// <summary>
        /// Holds the direct ping of the latest loop pass (null when it timed out); Apply shows it
        /// in ConnectedIranPingText.
        /// </summary>
        private long? lastBytesSent;
        private long? lastTunnelPing;
        /// <summary>
        /// latencyPeak and jitterValue are passed unchanged into each health sample.
        /// </summary>
        private double latencyPeak;
        private double jitterValue;
        /// <summary>
        /// Incremented when ConnectToServerAsync starts and decremented in its finally block, so it
        /// counts server tests in flight; Interlocked keeps concurrent tests from losing updates.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// Runs until the token is cancelled, isConnected turns false, a session restart is
        /// triggered or an auto-switch succeeds.
        /// </summary>
        private async Task ConnectAsync(RouteEntry server, CancellationToken token)
        {
            PingContext context = new PingContext();
            context.Window = this;
            // Baselines from the server's last test; a null becomes 0 and a negative value is
            // clamped to 0. Baseline latency is shown until the first RTT sample arrives.
            long baselineLatency = Math.Max(0L, server.LatencyMs.GetValueOrDefault());
            double baselineLoss = Math.Max(0d, server.PacketLossPercent.GetValueOrDefault());
            double baselineJitter = Math.Max(0d, server.JitterMs.GetValueOrDefault());
            // recentSuccesses keeps the last 20 outcomes for loss; recentRtts keeps the last 12
            // successful RTTs for the median and jitter.
            Queue<bool> recentSuccesses = new Queue<bool>();
            Queue<double> recentRtts = new Queue<double>();
            // Counts consecutive failed tunnel measurements and is reset by any success.
            int failureCount = 0;
            context.UseFallback = false;
            double lastLoss = baselineLoss;
            double lastJitter = baselineJitter;
            // Counts consecutive passes above the auto-switch loss threshold.
            int highLossCount = 0;

            while (!token.IsCancellationRequested && isConnected)
            {
                // A new updater each pass gives the dispatcher callback this pass's values, while
                // the PingContext is shared across passes.
                ConnectionTextUpdater updater = new ConnectionTextUpdater();
                updater.Context = context;
                updater.TunnelPing = null;
                long? directPing = null;

                try
                {
                    // The linked source cancels after 1800 ms or when the outer token does. A
                    // timeout is swallowed and leaves TunnelPing null, so it counts as a failure;
                    // only outer cancellation ends the loop.
                    using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(token))
                    {
                        timeout.CancelAfter(TimeSpan.FromMilliseconds(1800d));
                        updater.TunnelPing = await TunnelManager.MeasureLatencyAsync(server, timeout.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                }

                // Started before the timed direct ping so both measurements overlap; this one has
                // no timeout of its own.
                Task<long?> gatewayTask = MeasurePingAsync(server, token);

                try
                {
                    using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(token))
                    {
                        timeout.CancelAfter(TimeSpan.FromMilliseconds(1700d));
                        directPing = await MeasurePingAsync(server, timeout.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                }

                // A timeout-only cancellation leaves gatewayPing null rather than ending the loop.
                long? gatewayPing = null;
                try
                {
                    gatewayPing = await gatewayTask;
                }
                catch (OperationCanceledException)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                }

                lastBytesSent = directPing;
                lastTunnelPing = updater.TunnelPing;

                if (updater.TunnelPing.HasValue)
                {
                    // The recovery message is logged only when leaving the fallback state.
                    if (context.UseFallback)
                    {
                        HealthLog.Log(StringTable.GetString6312());
                    }
                    failureCount = 0;
                    context.UseFallback = false;
                    EndpointSelector.MarkSucceeded(friendWatcher?.Endpoint);
                    recentSuccesses.Enqueue(true);
                    while (recentSuccesses.Count > 20)
                    {
                        recentSuccesses.Dequeue();
                    }
                    recentRtts.Enqueue((double)updater.TunnelPing.Value);
                    while (recentRtts.Count > 12)
                    {
                        recentRtts.Dequeue();
                    }
                }
                else
                {
                    failureCount++;
                    // The first two failures are recorded as losses. From the third, fallback is
                    // entered once, and later failures while already in fallback change nothing
                    // here.
                    if (failureCount < 3)
                    {
                        recentSuccesses.Enqueue(false);
                        while (recentSuccesses.Count > 20)
                        {
                            recentSuccesses.Dequeue();
                        }
                    }
                    else if (!context.UseFallback)
                    {
                        context.UseFallback = true;
                        // Clearing the window makes loss fall back to lastLoss, freezing the shown
                        // loss at its last healthy value.
                        recentSuccesses.Clear();
                        HealthLog.Log(StringTable.GetString6313());
                        EndpointSelector.MarkFailed(friendWatcher?.Endpoint);
                        DateTime utcNow = DateTime.UtcNow;
                        // -1 when connectedSince is null, which keeps the restart condition below
                        // from firing.
                        double secondsConnected = connectedSince.HasValue ? (utcNow - connectedSince.GetValueOrDefault()).TotalSeconds : -1d;
                        TunnelManager.LogTunnelStatus(StringTable.GetString6313(), failureCount, secondsConnected);
                        ReportConnectTelemetryAsync(server, secondsConnected, directPing, gatewayPing, failureCount);
                        DateTime now = DateTime.UtcNow;
                        // Drops restart timestamps older than five minutes before counting them.
                        while (RecentClickTimes.Count > 0 && now - RecentClickTimes.Peek() > TimeSpan.FromMinutes(5d))
                        {
                            RecentClickTimes.Dequeue();
                        }
                        // Restarts only for a failure within the first 60 s of the connection,
                        // with fewer than two restarts in five minutes, and not while quitting,
                        // closing to tray or using WireGuardNt. Example: restarts at t and t+2 min
                        // give a count of 2 at t+3 min, so no third restart.
                        if (!isQuitRequested && !isClosingToTray && secondsConnected >= 0d && secondsConnected <= 60d && RecentClickTimes.Count < 2 && !TunnelManager.IsUsingWireGuardNt)
                        {
                            RecentClickTimes.Enqueue(now);
                            FileLogger.LogError(StringTable.LoadCachedString744(), StringTable.GetString6314(), StringTable.ServerIdPrefix() + server.Id + StringTable.GapSecondsLabel() + secondsConnected.ToString(StringTable.TextAt12665()), null);
                            // The loop ends here because the restart replaces this session.
                            await RestartSessionAsync();
                            return;
                        }
                    }
                }

                double[] samples = recentRtts.ToArray();
                // With no RTT samples yet, the baseline latency is shown instead.
                updater.Ping = samples.Length == 0 ? baselineLatency : ComputeMedian(samples);
                int lostCount = recentSuccesses.Count(success => !success);
                // Loss is the share of failures in the window, for example 3 failures in 20
                // outcomes gives 15. An empty window, right after fallback clears it, reuses
                // lastLoss.
                double loss = recentSuccesses.Count == 0 ? lastLoss : lostCount * 100d / recentSuccesses.Count;
                // lastLoss only changes outside fallback, so fallback keeps showing the last
                // healthy loss.
                if (!context.UseFallback && recentSuccesses.Count > 0)
                {
                    lastLoss = loss;
                }
                updater.Loss = context.UseFallback ? lastLoss : loss;

                // A pass counts only when auto-switch on loss is enabled, the window holds at
                // least 10 outcomes and loss reaches the clamped threshold. It also needs the
                // state outside fallback and ReferralExpiry passed (no recent slow gateway). Any
                // other pass resets the count.
                if (settings.AutoSwitchEnabled && settings.AutoSwitchOnPacketLoss && !context.UseFallback && recentSuccesses.Count >= 10 && updater.Loss >= ClampPacketLossPercent(settings.AutoSwitchLossPercent) && DateTime.UtcNow >= ReferralExpiry)
                {
                    highLossCount++;
                }
                else
                {
                    highLossCount = 0;
                }
                // Eight qualifying passes in a row trigger a switch. The count resets first, so a
                // failed switch must build it up again, and a successful one ends the loop.
                if (highLossCount >= 8)
                {
                    highLossCount = 0;
                    if (await AutoSwitchServerAsync(true, StringTable.GetString6315()))
                    {
                        return;
                    }
                }

                // Jitter is the mean absolute difference between consecutive RTTs. Example: 40,
                // 50, 45 gives differences 10 and 5 and jitter 7.5. With fewer than two samples
                // the previous jitter is kept.
                updater.Jitter = lastJitter;
                if (samples.Length > 1)
                {
                    List<double> differences = new List<double>();
                    for (int i = 1; i < samples.Length; i++)
                    {
                        differences.Add(Math.Abs(samples[i] - samples[i - 1]));
                    }
                    if (differences.Count > 0)
                    {
                        updater.Jitter = differences.Average();
                        if (!context.UseFallback)
                        {
                            lastJitter = updater.Jitter;
                        }
                    }
                }

                // Connection samples are recorded on every pass, failures included, and flag
                // whether the slow-gateway window is active. Latency samples need a successful
                // tunnel ping and positive ping. Download mode skips both.
                if (!isDownloadMode && TrafficMonitor.IsActive)
                {
                    TrafficMonitor.AddConnectionSample(new LatencyRecord(DateTimeOffset.UtcNow, updater.TunnelPing, directPing, DateTime.UtcNow < ReferralExpiry, gatewayPing));
                }
                if (!isDownloadMode && TrafficMonitor.IsActive && updater.TunnelPing.HasValue && updater.Ping > 0d)
                {
                    TrafficMonitor.AddLatencySample(new ProbeRecord(DateTimeOffset.UtcNow, updater.Ping, updater.Jitter, updater.Loss, true));
                }
                // The graph series are fed only outside fallback.
                if (!context.UseFallback)
                {
                    AddSample(CpuSamples, updater.Ping);
                    AddSample(MemorySamples, updater.Loss);
                    AddSample(NetworkSamples, updater.Jitter);
                }

                // Apply touches WPF controls, so it runs on the dispatcher, and the loop waits for
                // it to finish.
                await Dispatcher.InvokeAsync(new Action(updater.Apply));

                if (settings.DiscordStatus && !context.UseFallback)
                {
                    PresenceClient.UpdateProgressAsync(updater.Ping);
                }

                DateTimeOffset sampledAt = DateTimeOffset.Now;
                // Counters are read at most every five seconds. LastSyncOffset is set before the
                // read, so a failed read still waits the full interval.
                if (sampledAt - LastSyncOffset >= TimeSpan.FromSeconds(5d))
                {
                    LastSyncOffset = sampledAt;
                    AdapterCounters counters = null;
                    try
                    {
                        // Outer cancellation ends the loop. Other errors are logged and leave
                        // counters null, and the health sample then records zero defaults.
                        counters = await AdapterMonitor.ReadCountersAsync(token);
                    }
                    catch (OperationCanceledException)
                    {
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        FileLogger.LogEventInformation(StringTable.LoadCachedString761(), StringTable.GetString6316(), ex, null, null);
                    }

                    if (counters != null)
                    {
                        if (currentStreak == null)
                        {
                            currentStreak = counters;
                        }
                        bestStreak = counters;
                        if (counters.PhysicalAdapterFound && !isDownloadMode)
                        {
                            TrafficMonitor.AddRttSample(counters.GatewayRttMs);
                        }
                    }
                    if (counters != null && counters.PhysicalAdapterFound)
                    {
                        if (counters.GatewayRttMs.HasValue)
                        {
                            isStreakSaved = true;
                        }
                        bool gatewaySlow;
                        // Once any gateway RTT has been seen, an RTT of 80 ms or more (for example
                        // 95) or a missing RTT marks the gateway slow; 30 does not.
                        if (isStreakSaved)
                        {
                            gatewaySlow = !counters.GatewayRttMs.HasValue || counters.GatewayRttMs.Value >= 80L;
                        }
                        else
                        {
                            gatewaySlow = false;
                        }
                        if (gatewaySlow)
                        {
                            // Opens a six-second window that blocks auto-switch counting and is
                            // flagged in connection samples.
                            ReferralExpiry = DateTime.UtcNow.AddSeconds(6d);
                        }
                    }

                    // The state label is fallback, online when the tunnel ping succeeded, or a
                    // third label otherwise.
                    HealthLog.AddSample(new NetworkSample(
                        sampledAt,
                        updater.Ping,
                        updater.TunnelPing,
                        context.UseFallback ? StringTable.FallbackStateLabel() : updater.TunnelPing.HasValue ? StringTable.OnlineStateLabel() : StringTable.GetString6317(),
                        failureCount,
                        directPing,
                        counters?.GatewayRttMs,
                        updater.Loss,
                        updater.Jitter,
                        latencyPeak,
                        jitterValue,
                        primaryAnalyzerTarget?.Found ?? false,
                        counters?.PhysicalAdapterFound ?? false,
                        counters?.PhysicalLinkMbps ?? 0L,
                        counters?.ReceiveErrors ?? 0L,
                        counters?.SendErrors ?? 0L,
                        counters?.ReceiveDiscards ?? 0L,
                        counters?.SendDiscards ?? 0L,
                        counters?.NordevioCpuPercent ?? 0d,
                        counters?.NordevioMemoryMb ?? 0d,
                        counters?.NordevioThreadCount ?? 0));
                }

                try
                {
                    // Paces the loop at about one pass per second plus measurement time;
                    // cancellation during the wait ends it.
                    await Task.Delay(TimeSpan.FromSeconds(1d), token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true only when a probe succeeds and its stats are written to the server. It
        /// returns false when paused, when probing fails or on any exception. Earlier results are
        /// cleared first so the entry shows as testing.
        /// </summary>
        private async Task<bool> ConnectToServerAsync(RouteEntry server, Button button)
        {
            if (isPaused)
            {
                return false;
            }

            Interlocked.Increment(ref selectedIndex);
            // Saved so the finally block can restore the button.
            object originalContent = button?.Content;
            if (button != null)
            {
                button.IsEnabled = false;
                button.Content = StringTable.TestingLabel();
            }
            server.IsTesting = true;
            server.LatencyMs = null;
            server.JitterMs = null;
            server.PacketLossPercent = null;
            server.IsBestRoute = false;
            server.TestedViaTcp = false;
            bool semaphoreHeld = false;

            try
            {
                // SaveGate lets one test run at a time. semaphoreHeld ensures Release is called
                // only after a successful wait.
                await SaveGate.WaitAsync();
                semaphoreHeld = true;
                // Each test uses a new key pair whose public key is registered with the session.
                KeyPair keys = await AuthService.GenerateKeyPairAsync();
                SessionResponse session = await ApiClient.CreateSessionAsync(activityDetails, server.Id, keys.PublicKey, false, null, default(CancellationToken), null);

                bool isUdpRouting = string.Equals(settings.RoutingProtocol, StringTable.TcpProtocolKey(), StringComparison.OrdinalIgnoreCase);
                // In Auto mode with a TCP endpoint, TCP is preferred when UDP recently failed
                // anywhere. If the UDP endpoint then checks as reachable, that failure is cleared
                // and the TCP preference dropped; a null check result counts as unreachable.
                bool tcpFallback = string.Equals(settings.RoutingProtocol, StringTable.AutoProtocolKey(), StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(session.Connection.TcpEndpoint) && TunnelManager.UdpRecentlyFailedAnywhere;
                bool udpReachable = string.Equals(settings.RoutingProtocol, StringTable.AutoProtocolKey(), StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(session.Connection.TcpEndpoint);
                if (udpReachable)
                {
                    bool? reachable = await NetworkCheck.IsEndpointReachableAsync(session.Connection.Endpoint, default(CancellationToken));
                    udpReachable = reachable.GetValueOrDefault();
                }
                if (udpReachable)
                {
                    TunnelManager.ClearUdpFailure(session.Connection.Endpoint);
                    tcpFallback = false;
                }

                global::Tunnel.ProbeResult probeResult;
                // The ResourceCleanup probe runs when isUdpRouting or tcpFallback is set;
                // otherwise the WireSock probe runs.
                if (isUdpRouting || tcpFallback)
                {
                    probeResult = await ResourceCleanup.RunProbeAsync(keys, session.Connection, server);
                }
                else
                {
                    probeResult = await WireSockProbe.RunProbeAsync(keys, session.Connection, server);
                }

                bool autoWithTcp = string.Equals(settings.RoutingProtocol, StringTable.AutoProtocolKey(), StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(session.Connection.TcpEndpoint);
                if (tcpFallback)
                {
                    if (probeResult.Success)
                    {
                        server.TestedViaTcp = true;
                    }
                }
                else if (autoWithTcp)
                {
                    if (probeResult.Success)
                    {
                        TunnelManager.ClearUdpFailure(session.Connection.Endpoint);
                    }
                    else
                    {
                        TunnelManager.RecordUdpFailure(session.Connection.Endpoint);
                        global::Tunnel.ProbeResult tcpResult = await ResourceCleanup.RunProbeAsync(keys, session.Connection, server);
                        FileLogger.LogWarning(StringTable.LoadCachedString744(), StringTable.GetString6318(), StringTable.ServerIdPrefix() + server.Id + StringTable.GetString6319() + tcpResult.Success, null);
                        // A successful retry replaces the probe result and marks the server as
                        // tested via TCP. ApplyConnectionState is called at most once per ten
                        // minutes, tracked by LastSaveTime.
                        if (tcpResult.Success)
                        {
                            probeResult = tcpResult;
                            server.TestedViaTcp = true;
                            if (DateTime.UtcNow - LastSaveTime > TimeSpan.FromMinutes(10d))
                            {
                                LastSaveTime = DateTime.UtcNow;
                                ApplyConnectionState(true, false);
                            }
                        }
                    }
                }

                DiagnosticsTextBox.Text = string.Empty;
                if (probeResult.Success)
                {
                    server.LatencyMs = probeResult.LatencyMs;
                    server.JitterMs = probeResult.JitterMs;
                    server.PacketLossPercent = probeResult.PacketLossPercent;
                    return true;
                }

                // When WireSock is unavailable outside the isUdpRouting path, InstallTunnelAsync
                // runs at most once per ten minutes, tracked by LastLoginTime.
                if (probeResult.WireSockUnavailable && !isUdpRouting && DateTime.UtcNow - LastLoginTime > TimeSpan.FromMinutes(10d))
                {
                    LastLoginTime = DateTime.UtcNow;
                    await InstallTunnelAsync();
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Always undoes the testing state, the in-flight count and the button change,
                // whatever path exited the try.
                if (semaphoreHeld)
                {
                    SaveGate.Release();
                }
                server.IsTesting = false;
                Interlocked.Decrement(ref selectedIndex);
                if (button != null)
                {
                    // Falls back to the test label when the button had no content.
                    button.Content = originalContent ?? StringTable.TestLabel();
                    button.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Shared by every updater of one ConnectAsync call; Apply reads UseFallback on the UI
        /// thread.
        /// </summary>
        private sealed class PingContext
        {
            public MainWindow Window;
            public bool UseFallback;
        }

        /// <summary>
        /// Holds one pass's computed values for Apply to show.
        /// </summary>
        private sealed class ConnectionTextUpdater
        {
            public PingContext Context;
            public long? TunnelPing;
            public double Ping;
            public double Loss;
            public double Jitter;

            internal void Apply()
            {
                MainWindow window = Context.Window;
                // Apply runs later on the dispatcher, so it skips updating if the connection ended
                // in the meantime.
                if (!window.isConnected)
                {
                    return;
                }

                // The same text goes to both the connected and download panels.
                window.ConnectedPingText.Text = window.DownloadConnectedPingText.Text = Ping.ToString(StringTable.TextAt12665()) + StringTable.TextAt12666();
                window.ConnectedLossText.Text = window.DownloadConnectedLossText.Text = Loss.ToString(StringTable.TextAt7241()) + StringTable.TextAt12669();
                window.ConnectedJitterText.Text = window.DownloadConnectedJitterText.Text = Jitter.ToString(StringTable.TextAt7241()) + StringTable.TextAt12666();
                window.ConnectedQualityText.Text = window.DownloadConnectedQualityText.Text = GetQualityLabel(Ping, Loss, Jitter);
                // Shows the raw tunnel milliseconds, or a placeholder when the measurement failed.
                window.ConnectedTunnelPingText.Text = TunnelPing.HasValue ? TunnelPing.Value + StringTable.TextAt12666() : StringTable.TextAt12313();
                window.ConnectedIranPingText.Text = window.lastBytesSent.HasValue ? window.lastBytesSent.Value + StringTable.TextAt12666() : StringTable.TextAt12313();
                window.ConnectedHealthText.Text = Context.UseFallback ? StringTable.UnstableQualityText() : StringTable.HealthyStatusText();
                window.UpdateTrafficStats();
                window.RefreshGraphs();
            }
        }
    }
}
