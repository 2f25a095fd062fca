/*
 * Watches a live route's health, reacts to repeated probe failures, and runs a one-after-another
 * test over the filtered server list to pick the best server. PollConnectionHealthAsync takes a
 * latency probe and an interface byte count, keeps a rolling window of up to ten alive/dead flags
 * in PendingFlags, and turns them into ping, loss and jitter for the labels and graphs. When
 * failures pile up, it hands off to RunAutoReconnectAsync or ReconnectAsync, restarts the tunnel
 * through RestartTunnelConnectionAsync, or marks the connection unstable. isRelayActive and
 * isConnecting stay set for the whole restart, and while they are set the poll's reconnect
 * branches are skipped. TestAllServers and the per-server connect button share BlockIfBusy, and
 * both refresh through PopulateServerList, which keeps the selected server by its Id.
 */
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Nordevio.Client.Controls;
using Tunnel;

namespace Nordevio.Client;

public partial class MainWindow
{
    /// <summary>
    /// Despite the name, this holds the previous ping, because each poll overwrites it.
    /// </summary>
    private double averageLatency;
    private CancellationTokenSource? connectCancelSource;
    private bool isGameRunning;
    private bool isRelayActive;
    private bool isRouteStable;
    private DateTime lastTickTime;
    /// <summary>
    /// Download and upload baselines taken from the interface counters after a successful restart.
    /// </summary>
    private long previousBytesDown;
    private long previousBytesUp;
    private CancellationTokenSource? refreshCancelSource;
    /// <summary>
    /// Counts consecutive failed polls and drops back to 0 on any alive poll.
    /// </summary>
    private int retryCount;
    /// <summary>
    /// Received byte count from the previous poll; 0 means there is no reading yet, so the first
    /// reading never counts as traffic.
    /// </summary>
    private long sampleCounter;
    private long totalDownloadBytes;
    private long totalUploadBytes;

    private async void RetryWithFreeAddress()
    {
        // Falls back to the best interface when no tunnel is active; does nothing if neither
        // exists or isPaused is set.
        var adapter = activeTunnel ?? NetworkScanner.GetBestInterface();
        if (adapter == null || isPaused)
            return;

        // The previous lastErrorMessage is passed in, and the call's result replaces it before the
        // LAN is refreshed.
        lastErrorMessage = await NetworkScanner.FindFreeAddressAsync(adapter, lastErrorMessage);
        await RefreshLanAsync();
    }

    private async Task PollConnectionHealthAsync()
    {
        // Captured locally so a later swap of the field does not change the token this poll
        // checks.
        var cancelSource = connectCancelSource;
        if (cancelSource == null)
            return;

        isRouteStable = true;
        try
        {
            var latency = await ConnectivityProbe.PollStatsAsync(cancelSource.Token);
            // The rest of the poll runs only while isPaused is set and the token has not been
            // cancelled.
            if (!isPaused || cancelSource.IsCancellationRequested)
                return;

            var trafficFlowing = false;
            if (ConnectivityProbe.TryGetInterfaceBytes(out _, out var receivedBytes))
            {
                // Traffic counts only when more than 2000 bytes arrived since the last poll, e.g.
                // 10,000 then 12,500 gives 2,500 and counts as flowing.
                trafficFlowing = sampleCounter > 0L && receivedBytes - sampleCounter > 2000L;
                sampleCounter = receivedBytes;
            }

            var alive = latency.HasValue || trafficFlowing;
            ConnectivityProbe.RecordProbeResult(alive, latency);

            // This case goes to RunAutoReconnectAsync and skips the statistics update for this
            // poll.
            if (!alive && !isGameRunning && isDnsProbeRunning && !isRelayActive && !isConnecting
                && TunnelRelay.EntryRefusedNeverConnected)
            {
                RunAutoReconnectAsync();
                return;
            }

            // The status text is read only when the poll is dead; an empty string makes the marker
            // and pattern checks below fail.
            var status = alive ? string.Empty : ResourceCleanup.GetTunnelStatusText();
            var hasStaleMarker = status.Contains(StringTable.StaleHandshakeMarker(), StringComparison.Ordinal);

            var handshakeTooOld = false;
            // Handshake age is checked only after two or more consecutive failures once traffic
            // has been seen; group 1 of the pattern is parsed as seconds, and more than 180 counts
            // as too old.
            if (isGameRunning && retryCount >= 2)
            {
                var match = Regex.Match(status, StringTable.HandshakeAgePattern());
                handshakeTooOld = match.Success && long.TryParse(match.Groups[1].Value, out var seconds) && seconds > 180L;
            }

            if (!alive && failureCount < 2 && !isRelayActive && !isConnecting)
            {
                // Needs at least 12 seconds since lastTickTime; && binds tighter than ||, so a
                // handshake that is too old is enough on its own.
                if ((DateTime.UtcNow - lastTickTime).TotalSeconds >= 12d
                    && (!isGameRunning && hasStaleMarker || handshakeTooOld))
                {
                    // failureCount caps this path at two reconnects.
                    failureCount++;
                    ReconnectAsync();
                    return;
                }
            }

            PendingFlags.Enqueue(alive);
            // Keeps only the last ten results, so loss is measured over at most ten polls.
            while (PendingFlags.Count > 10)
                PendingFlags.Dequeue();

            if (alive)
                isGameRunning = true;

            retryCount = alive ? 0 : retryCount + 1;
            // Allows 6 consecutive failures once traffic has been seen or the DNS probe runs, and
            // 2 otherwise.
            var threshold = isGameRunning || isDnsProbeRunning ? 6 : 2;

            // Acts only when the count equals the threshold, so later failures do not repeat it
            // until an alive poll resets the count; the restart is not awaited.
            if (retryCount == threshold && NeedsTcpFallback())
            {
                FileLogger.LogError(StringTable.TextAt11475(), StringTable.TcpFallbackLogMessage(),
                    $"{StringTable.FailedProbesPrefix()}{retryCount}", null);
                RestartTunnelConnectionAsync();
            }
            else if (retryCount == threshold)
            {
                FileLogger.LogError(StringTable.TextAt11475(), StringTable.ConnectionLostLogMessage(),
                    $"{StringTable.FailedProbesPrefix()}{retryCount}{StringTable.TextAt7070()}{CurrentTitle}", null);
                SetStatus(StringTable.ConnectionUnstableStatus(), ThemeBrushes.Warning);
                DownloadConnectedQualityText.Text = StringTable.UnstableQualityText();
            }
            else if (retryCount == 0 && ConsoleStatusText.Text == StringTable.ConnectionUnstableStatus())
            {
                // Restores the normal status only when the unstable message is still shown.
                SetStatus(StringTable.TextAt12791(), ThemeBrushes.Success);
            }

            // With no latency, the last ping is reused and jitter is 0; e.g. a previous ping of 40
            // and a new one of 55 give jitter 15.
            var ping = latency.HasValue ? latency.Value : averageLatency;
            var jitter = latency.HasValue ? Math.Abs(ping - averageLatency) : 0d;
            // Percent of dead entries in the window, e.g. 3 of 10 gives 30.
            var loss = PendingFlags.Count(flag => !flag) * 100d / Math.Max(1, PendingFlags.Count);
            averageLatency = ping;

            // The three sample series hold ping, loss and jitter, whatever their names say.
            AddSample(CpuSamples, ping);
            AddSample(MemorySamples, loss);
            AddSample(NetworkSamples, jitter);

            DownloadConnectedPingText.Text = ping.ToString(StringTable.TextAt12665()) + StringTable.TextAt12666();
            DownloadConnectedLossText.Text = loss.ToString(StringTable.TextAt7241()) + StringTable.TextAt12669();
            DownloadConnectedJitterText.Text = jitter.ToString(StringTable.TextAt7241()) + StringTable.TextAt12666();
            DownloadConnectedQualityText.Text = GetQualityLabel(ping, loss, jitter);
            RefreshGraphs();
        }
        finally
        {
            // isRouteStable is true only while a poll is running.
            isRouteStable = false;
        }
    }

    private async Task RestartTunnelConnectionAsync()
    {
        var keyPair = routeConnection;
        var config = routeWatcher;
        var sessionKey = statusMessage;
        // Needs the key pair, config and session key, plus an active VPN or tunnel.
        if (keyPair == null || config == null || sessionKey == null || activeVpn == null && activeTunnel == null)
            return;

        // Both flags stop the poll from starting another reconnect while this one runs.
        isRelayActive = true;
        isConnecting = true;
        SetStatus(StringTable.ReconnectingStatus(), ThemeBrushes.Warning);
        DownloadConnectedQualityText.Text = StringTable.ReconnectingQualityText();

        try
        {
            try
            {
                // The UDP failure for this endpoint is recorded before the probe is stopped and
                // the tunnel rebuilt.
                TunnelManager.RecordUdpFailure(config.Endpoint);
                await Task.Run(() => ConnectivityProbe.Stop2());

                var (address, name) = await ResourceCleanup.RestartTunnelAsync(keyPair, config, sessionKey, true);
                // Uses 1420 when the configured MTU is 0 or less, subtracts 12, then clamps to
                // 1200–1500, e.g. 1420 gives 1408 and 1100 gives 1200.
                var mtu = Math.Clamp((config.Mtu <= 0 ? 1420 : config.Mtu) - 12, 1200, 1500);

                var (ok, error) = await ProbeConnectionAsync(sessionKey, name, address, mtu);
                // A failed probe is thrown so it goes through the same catch path as other restart
                // errors.
                if (!ok)
                    throw new InvalidOperationException(error ?? StringTable.ReconnectFailedFallback());

                isDnsProbeRunning = true;
                if (serverSelection != null)
                    StartTunnel(serverSelection, config, sessionKey, name, address);

                // Resets failure counters, the traffic baseline and the loss window so the new
                // link starts clean.
                retryCount = 0;
                isGameRunning = false;
                sampleCounter = 0L;
                PendingFlags.Clear();
                ConnectivityProbe.TryGetInterfaceBytes(out previousBytesDown, out previousBytesUp);
                totalDownloadBytes = previousBytesDown;
                totalUploadBytes = previousBytesUp;

                FileLogger.LogWarning(StringTable.TextAt11475(), StringTable.ReconnectedLogMessage(), null, null);
                SetStatus(StringTable.TextAt12791(), ThemeBrushes.Success);
            }
            catch (Exception failure)
            {
                FileLogger.LogEventInformation(StringTable.TextAt11475(), StringTable.ReconnectFailedLogMessage(), failure, null, null);
                isRelayActive = false;
                isConnecting = false;

                try
                {
                    // Errors from shutdown are swallowed so the user still sees the reconnect
                    // failure message.
                    await ShutdownRoutingAsync();
                }
                catch
                {
                }

                UpdateConnectButtonState();
                MessageBoxHelper.Show(
                    string.Concat(StringTable.ReconnectFailedMessage(), Environment.NewLine, Environment.NewLine, failure.Message),
                    StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Warning, null);
            }
        }
        finally
        {
            // Clears both flags on success and on failure.
            isRelayActive = false;
            isConnecting = false;
        }
    }

    private async void TestAllServers()
    {
        // A second click while a test runs acts as Stop; the loop checks cancellation only between
        // servers.
        if (refreshCancelSource != null)
        {
            refreshCancelSource.Cancel();
            ConsoleTestServersProgressText.Text = StringTable.StoppingTestText();
            return;
        }

        if (BlockIfBusy() || string.IsNullOrWhiteSpace(activityDetails))
            return;

        // Includes only online servers not under maintenance, ordered by sort key, then endpoint,
        // then name.
        var servers = ConsolePicker.ApplyFilter(GetFilteredServers().Where(DelegateCache2.Instance.IsOnlineNotMaintenance))
            .OrderBy(DelegateCache2.Instance.GetSortKey)
            .ThenBy(DelegateCache2.Instance.GetEndpointKey)
            .ThenBy(DelegateCache2.Instance.GetServerName, StringComparer.OrdinalIgnoreCase)
            .ToList();
        if (servers.Count == 0)
            return;

        // Disposed when the method exits; the finally block clears the field only if it still
        // points at this source.
        using var cancelSource = new CancellationTokenSource();
        refreshCancelSource = cancelSource;
        ConsoleTestAllServersButton.Tag = StringTable.TestRunningTag();
        ConsoleTestAllServersButton.Content = StringTable.StopTestText();
        ConsoleTestServersProgressText.Text = $"{StringTable.TestingServersPrefix()}{servers.Count}";

        try
        {
            for (var index = 0; index < servers.Count && !cancelSource.IsCancellationRequested; index++)
            {
                ConsoleTestServersProgressText.Text =
                    $"{StringTable.TestingServerPrefix()}{servers[index].Name}{StringTable.TextAt13056()}{index + 1}{StringTable.OfSeparator()}{servers.Count}{StringTable.TestProgressSuffix()}";
                // Each server is connected in turn without a button, and the list is rebuilt after
                // each one.
                await ConnectToServerAsync(servers[index], null);
                PopulateServerList();
            }

            // A cancelled run does not pick a best server.
            if (cancelSource.IsCancellationRequested)
                return;

            // Best means the lowest route score among servers that have the deep-test flag, with
            // ties broken by name.
            var best = servers
                .Where(DelegateCache2.Instance.HasDeepTestFlag)
                .OrderBy(DelegateCache2.Instance.GetRouteScore)
                .ThenBy(DelegateCache2.Instance.GetServerNameText, StringComparer.OrdinalIgnoreCase)
                .FirstOrDefault();
            if (best != null)
            {
                StatusLabel = StringTable.TextAt12414();
                PopulateServerList();
                // Matched by Id because PopulateServerList rebuilds the item collection.
                ConsoleServersListBox.SelectedItem = ServerItems.FirstOrDefault(item => item.Id == best.Id);
                if (ConsoleServersListBox.SelectedItem != null)
                    ConsoleServersListBox.ScrollIntoView(ConsoleServersListBox.SelectedItem);
            }
        }
        finally
        {
            if (refreshCancelSource == cancelSource)
                refreshCancelSource = null;
            ConsoleTestAllServersButton.Tag = null;
            ConsoleTestAllServersButton.Content = StringTable.TestAllServersText();
            ConsoleTestServersProgressText.Text = string.Empty;
            PopulateServerList();
        }
    }

    private async void OnDownloadConnectAsync(object sender, RoutedEventArgs e)
    {
        if (BlockIfBusy())
            return;

        // Needs non-blank activityDetails and a Button whose Tag holds the RouteEntry.
        if (string.IsNullOrWhiteSpace(activityDetails) || sender is not Button button || button.Tag is not RouteEntry server)
            return;

        ConsoleServersListBox.SelectedItem = server;
        await ConnectToServerAsync(server, button);
        PopulateServerList();
    }

    /// <summary>
    /// TCP fallback applies only when the DNS probe is not running and a TCP endpoint is
    /// configured.
    /// </summary>
    private bool NeedsTcpFallback() => !isDnsProbeRunning && !string.IsNullOrWhiteSpace(routeWatcher?.TcpEndpoint);

    private async void RunAutoReconnectAsync()
    {
        // Reconnects automatically at most twice through failureCount; otherwise the route is
        // handled as lost.
        if (settings.AutoReconnect && failureCount < 2)
        {
            failureCount++;
            await ReconnectAsync();
        }
        else
        {
            await HandleRouteLostAsync();
        }
    }

    private bool BlockIfBusy()
    {
        // Busy means paused, connecting, connected or holding a queued request; in that case the
        // user gets an information box.
        if (!isPaused && !isConnecting && !isConnected && queuedRequest == null)
            return false;

        MessageBoxHelper.Show(StringTable.TestWhileConnectedText(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
        return true;
    }

    private IEnumerable<RouteEntry> GetFilteredServers()
    {
        // Index 0 is the entry prepended by PopulateServerList and means no country filter.
        var country = ConsoleServerCountryFilterComboBox.SelectedIndex > 0 ? ConsoleServerCountryFilterComboBox.SelectedItem as string : null;
        return ServerSnapshot.Where(DelegateCache2.Instance.IsNotServerMode)
            .Where(server => country == null || string.Equals(ServerPicker.GetCountryName(server), country, StringComparison.OrdinalIgnoreCase));
    }

    private void PopulateServerList()
    {
        // The country list is built once, while the combo box holds at most one item: distinct
        // names ignoring case, sorted, after the leading entry.
        if (ConsoleServerCountryFilterComboBox.Items.Count <= 1)
        {
            ConsoleServerCountryFilterComboBox.ItemsSource = ServerSnapshot.Where(DelegateCache2.Instance.IsNotServerMode)
                .Select(ServerPicker.GetCountryName).Distinct(StringComparer.OrdinalIgnoreCase).Order().Prepend(StringTable.TextAt12414()).ToList();
        }

        // The selected Id is remembered before the items are cleared and restored afterwards if
        // that server is still listed.
        var selectedId = (ConsoleServersListBox.SelectedItem as RouteEntry)?.Id;
        var servers = GetFilteredServers().ToList();
        ConsolePicker.SetServers(servers);
        ServerItems.Clear();
        foreach (var server in ConsolePicker.ApplyFilter(servers).OrderBy(DelegateCache2.Instance.GetSortKey).ThenBy(DelegateCache2.Instance.GetServerName, StringComparer.OrdinalIgnoreCase))
            ServerItems.Add(server);

        ConsoleServersListBox.ItemsSource = ServerItems;
        ConsoleServersListBox.SelectedItem = ServerItems.FirstOrDefault(server => server.Id == selectedId);
    }

    private void OnRetryClickAsync(object sender, RoutedEventArgs e)
    {
        // Goes through TestAllServers, so clicking while a test runs stops it.
        TestAllServers();
    }

    private void OnCountryFilterChanged(object sender, SelectionChangedEventArgs e)
    {
        PopulateServerList();
    }
}
