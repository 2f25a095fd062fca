/*
 * Probes network paths for each key, picks the path with the best latency-plus-jitter score, and
 * adds its latency, jitter and loss to a shared session under that session's lock. For the first
 * key, and only while discordConnected is set, it also pings the chosen endpoint, refreshes the
 * connected-page quality texts and feeds TrafficMonitor samples. Process names are gathered by
 * merging a server's configured list with BrowserFinder install paths found within an eight-second
 * limit. Pausing saves the flag, clears the per-key caches, then either stops the VPN or restarts
 * traffic watching. HandleOverlayAction redraws the connected page according to PrimaryToken.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ApiClient;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Keys are handled in list order. Any exception silently ends the whole loop, and the
        /// finally block clears session.isWarm whether the loop finished, skipped keys or threw.
        /// </summary>
        private async System.Threading.Tasks.Task ResolveAppsAsync(TrafficSession session, System.Collections.Generic.List<string> keys)
        {
            try
            {
                foreach (var key in keys)
                {
                    // ────────────────────────────────────────────────
                    // مرحله ۱ — دریافت اکزیت‌ها
                    // ────────────────────────────────────────────────
                    var paths = await ProbePathsAsync(key == StringTable.dX() ? null : key);
                    // A key equal to StringTable.dX() is probed as null. A key with no probed
                    // paths is skipped and leaves the session untouched.
                    if (paths.Count == 0)
                        continue;
                
                    // ────────────────────────────────────────────────
                    // مرحله ۲ — انتخاب بهترین (کم‌تاخیر + کم‌jitter)
                    // ────────────────────────────────────────────────
                    var best = paths
                        .Where(x => x.Ms.HasValue)
                        .OrderBy(x => x.Ms!.Value + x.JitterMs * 0.35)
                        .FirstOrDefault();
                
                    // Paths without Ms are ignored, and the score is Ms plus 0.35 times jitter.
                    // For example, 40 ms with 20 jitter scores 47, while 45 ms with 2 jitter
                    // scores 45.7, so the second path wins. If no path has Ms, best is null and
                    // the key is skipped.
                    if (best == null)
                        continue;
                
                    // ────────────────────────────────────────────────
                    // مرحله ۳ — محاسبه packet loss
                    // ────────────────────────────────────────────────
                    double loss = paths.Aggregate(1.0, (t, r) => t * r.Loss) * 100.0;
                
                    // ────────────────────────────────────────────────
                    // مرحله ۴ — جمع‌آوری Exit Name فیزیکی پس از تعیین اکزیت
                    // ────────────────────────────────────────────────
                    string? exitName = null;
                
                    // Loss above is the product of every path's Loss times 100, so Loss values of
                    // 0.5 and 0.2 give 10.0. The UI is updated only for a key whose value equals
                    // keys[0], so a repeat of the first key later in the list updates it again.
                    if (key == keys[0] && discordConnected)
                    {
                        // A per-server record's exit name takes priority, and
                        // TunnelManager.LastExitName is only the fallback.
                        exitName = ServerRecordsByName.TryGetValue(key, out var customNode) ? customNode.ExitName : TunnelManager.LastExitName;
                
                        // best.Path is used as an index into the key's endpoint list.
                        var hostPing = await PingHostAsync(key, best.Path);
                        // The reachable count counts paths whose Ok flag is set, out of all probed
                        // paths, including those without Ms.
                        UpdateQualityTexts(best.Ms!.Value, loss, best.JitterMs,
                                paths.Count(r => r.Ok), paths.Count, exitName, hostPing);
                
                        if (TrafficMonitor.IsActive)
                        {
                            // Both samples share one timestamp, so the latency and connection
                            // series line up.
                            var now = DateTimeOffset.UtcNow;
                            TrafficMonitor.AddLatencySample(new ProbeRecord(now, best.Ms!.Value, best.JitterMs, loss, true));
                            TrafficMonitor.AddConnectionSample(new LatencyRecord(now,
                                (long)Math.Round(best.Ms!.Value),
                                hostPing == null ? null : (long)Math.Round(hostPing.Value),
                                false, null));
                        }
                    }
                
                    // Several runs may update one session, so the lock keeps these fields
                    // consistent. peakPing sums latency, totalPing sums jitter and minPing sums
                    // loss, with sampleCount counting the additions. firstPingValue receives the
                    // latest loss.
                    lock (session)
                    {
                        var ms = best.Ms!.Value;
                        session.peakPing += ms; session.totalPing += best.JitterMs; session.minPing += loss;
                        session.sampleCount++;
                        session.minimumPing = Math.Min(session.minimumPing, ms); session.maxPing = Math.Max(session.maxPing, ms);
                        session.lastPingValue = ms; session.firstPingValue = loss;
                    }
                }
            }
            catch { }
            finally
            {
                session.isWarm = false;
            }
        }

        /// <summary>
        /// Sends three ICMP echoes with an 800 ms timeout each and averages only the successful
        /// round trips. For example, replies of 20 and 24 plus one timeout give 22. Returns null
        /// for an out-of-range index, for no successful reply, or on any exception.
        /// </summary>
        private static async System.Threading.Tasks.Task<double?> PingHostAsync(string key, int pathIndex)
        {
            try
            {
                var endpoints = TunnelManager.GetEndpoints(key == StringTable.dX() ? StringTable.dX() : key);
                if (pathIndex < 0 || pathIndex >= endpoints.Count)
                    return null;

                using var pinger = new System.Net.NetworkInformation.Ping();
                var roundTrips = new System.Collections.Generic.List<long>();
                for (var i = 0; i < 3; i++)
                {
                    var reply = await pinger.SendPingAsync(endpoints[pathIndex].Address, 800);
                    if (reply.Status == global::System.Net.NetworkInformation.IPStatus.Success)
                        roundTrips.Add(reply.RoundtripTime);
                }
                return roundTrips.Count == 0 ? null : roundTrips.Average();
            }
            catch { return null; }
        }

        /// <summary>
        /// A null server gives an empty process list. When GetProcessNameFromKey returns null, only
        /// the configured non-null names are returned and no search runs.
        /// </summary>
        private async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<string>> GetProcessNamesAsync(ServerItem server)
        {
            var processes = server?.Processes ?? System.Array.Empty<string>();
            var host = GetProcessNameFromKey(server);

            if (host == null)
            {
                return processes.Where(x => x != null).ToList();
            }

            string[] found;
            try
            {
                // The eight-second token is passed both to Task.Run and to FindInstallPaths. A
                // timeout or any failure is logged by exception type name and leaves found empty.
                using var cancellation = new System.Threading.CancellationTokenSource(
                    System.TimeSpan.FromSeconds(8));

                var hosts = processes.ToList();                                 // لیست پایه

                found = await System.Threading.Tasks.Task.Run(
                    () => BrowserFinder.FindInstallPaths(host, hosts, cancellation.Token), cancellation.Token);
            }
            catch (Exception e)
            {
                FileLogger.LogError(StringTable.aww(),
                                    StringTable.BgX(), e.GetType().Name, null);
                found = System.Array.Empty<string>();
            }

            // Configured names come first, and duplicates are dropped ignoring case, keeping the
            // first spelling. Configured "App.exe" plus found "app.exe" yields one entry,
            // "App.exe".
            var merged = processes.Concat(found)
                      .Where(a => a != null)             // پاک کردن مقادیر خالی
                      .Distinct(System.StringComparer.OrdinalIgnoreCase)
                      .ToList();

            // Logs the configured, found and merged counts along with the merged names.
            FileLogger.LogWarning(StringTable.aww(),
                                StringTable.Bgx(),
                                $"{StringTable.BgY()}{server?.Key}{StringTable.Bgy()}{processes.Count}{StringTable.BgZ()}{found.Length}{StringTable.Bgz()}{merged.Count}{StringTable.Bfm()}{string.Join(StringTable.TextAt20504(), merged)}{StringTable.aVu()}",
                                null);
            return merged;
        }

        /// <summary>
        /// Clears the Enabled flag before calling RestoreAndStop. The method finishes
        /// synchronously, and errors are only logged.
        /// </summary>
        private async System.Threading.Tasks.Task StopProxyAsync()
        {
            try
            {
                ProxyController.Enabled = false;
                ProxyController.RestoreAndStop();

                await System.Threading.Tasks.Task.CompletedTask;
            }
            catch (System.Exception e)
            {
                FileLogger.LogError(StringTable.TextAt13032(), StringTable.BHA(),
                                    e.GetType().Name, null);
            }
        }

        private async System.Threading.Tasks.Task SetPlexaPausedAsync(bool paused)
        {
            // The flag is set in memory before saving, so a failed save is logged while the pause
            // still takes effect for this session.
            settings.PlexaPaused = paused;
            try
            {
                await SettingsStore.SaveAsync(settings);
            }
            catch (global::System.Exception e)
            {
                FileLogger.LogError(StringTable.TextAt13032(),
                                StringTable.BHa(),
                                        e.GetType().Name, null);
            }

            // Per-key caches are cleared in both directions.
            LastSeenByKey.Clear(); TrafficSnapshotsByKey.Clear();

            FileLogger.LogWarning(StringTable.TextAt13032(),
                            paused ? StringTable.BHb() : StringTable.BHB(), null, null);

            if (paused)
            {
                // After stopping the VPN, the overlay view is refreshed only when overlayHost is
                // missing or not visible.
                await StopVpnAsync(false);
                if (overlayHost == null || overlayHost.Visibility != Visibility.Visible)
                    HandleOverlayAction();
            }
            else
            {
                // The view is refreshed before and after WatchTrafficAsync, so it reflects both
                // the resumed state and the state after watching completes.
                HandleOverlayAction();
                await WatchTrafficAsync();
                HandleOverlayAction();
            }
        }
    

        private void UpdateQualityTexts(double pingMs, double lossPercent, double jitterMs, int reachablePaths, int pathCount, string? exitName, double? hostPingMs)
        {
            // StringTable.TextAt12666() is appended as the unit after the ping, jitter and
            // tunnel-ping values.
            ConnectedPingText.Text = $"{Math.Round(pingMs)}{StringTable.TextAt12666()}";
            ConnectedJitterText.Text = jitterMs.ToString(StringTable.TextAt7241()) + StringTable.TextAt12666();
            ConnectedLossText.Text = lossPercent.ToString(StringTable.TextAt7241()) + StringTable.TextAt12669();
            // Quality bands are at most 70, at most 90, at most 130, and above, so 85 ms falls
            // into the second band.
            ConnectedQualityText.Text = pingMs <= 70d ? StringTable.TextAt13071() : pingMs <= 90d ? StringTable.TextAt13067() : pingMs <= 130d ? StringTable.TextAt13063() : StringTable.TextAt13059();
            ConnectedTransportText.Text = $"{StringTable.TextAt13049()}{reachablePaths}{StringTable.Fh()}{pathCount}{StringTable.TextAt13056()}{TunnelManager.ActiveDriver}{StringTable.TextAt13058()}";
            // A blank exit name leaves the previous region text in place.
            if (!string.IsNullOrWhiteSpace(exitName))
                ConnectedServerRegionText.Text = exitName;
            // A null host ping shows StringTable.TextAt12313() instead of a number.
            ConnectedTunnelPingText.Text = hostPingMs is double hostMs ? $"{Math.Round(hostMs)}{StringTable.TextAt12666()}" : StringTable.TextAt12313();
        }

        private void HandleOverlayAction()
        {
            // Does nothing unless the connected page grid exists and is visible. A PrimaryToken
            // that matches none of the branches also does nothing.
            if (connectedPageGrid == null || connectedPageGrid.Visibility != Visibility.Visible)
                return;
            if (PrimaryToken == StringTable.TextAt20433())
                ShowTargetsPage();
            else if (PrimaryToken == StringTable.TextAt13120())
                RebuildView();
            else if (PrimaryToken == StringTable.ec())
                ShowResult(currentResult);
        }
    }
}
