/*
 * Runs latency tests over a filtered server list or over one server, rebuilds the tunnel session
 * in place, and moves the connection to another server automatically. The test-all routine filters
 * and orders servers, tests them one at a time through ConnectToServerAsync, then selects the
 * best-scoring result. sessionCancelSource both marks a test run as active and lets the same
 * button stop it. RestartSessionAsync reuses connectedServer, connectedGame and friendConnection
 * to request a new session and reconnect, while AutoSwitchServerAsync picks a target, records a
 * cooldown on the current server and hands the switch to the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ApiClient;
using ApiModels;
using App.Applications;
using Resources;
using Tunnel;

namespace Nordevio.Client;

public partial class MainWindow
{
    /// <summary>
    /// Non-null only while a test-all run is in progress, so TestAllGameServers treats it as the
    /// running flag and cancels it on a second click.
    /// </summary>
    private CancellationTokenSource? sessionCancelSource;
    private RouteEntry? connectedServer;
    private GameInfo? connectedGame;
    /// <summary>
    /// Its PublicKey is sent when a session is created, and the pair itself goes to
    /// TunnelManager.ConnectAsync; a restart is skipped while it is null.
    /// </summary>
    private KeyPair? friendConnection;
    /// <summary>
    /// Replaced by the Connection from each restarted session's response; a restart is skipped
    /// while it is null.
    /// </summary>
    private ConnectionConfig? friendWatcher;
    /// <summary>
    /// Cleared before a restart requests a session, then set to the new SessionId once one is
    /// returned.
    /// </summary>
    private string? lastToastMessage;
    /// <summary>
    /// Set for the whole of RestartSessionAsync and cleared in its finally block, so a second
    /// restart started meanwhile returns at once.
    /// </summary>
    private bool isQuitRequested;
    /// <summary>
    /// Held true only while AutoSwitchServerAsync runs, including when it fails.
    /// </summary>
    private bool isAboutVisible;
    private bool isOwnerToolsVisible;

    // ---------------------------------------------------------------
    //  SERVER TESTS
    // ---------------------------------------------------------------

    private void TestAllServersButton_Click(object sender, RoutedEventArgs e) => TestAllGameServers();

    private async void TestAllGameServers()
    {
        // A run already holds a token source, so this click acts as Stop. Cancellation is checked
        // only between servers, so the test already in flight still finishes.
        if (sessionCancelSource != null)
        {
            sessionCancelSource.Cancel();
            TestServersProgressText.Text = StringTable.TestStoppingText();
            return;
        }

        if (isConnected)
        {
            MessageBoxHelper.Show(StringTable.TestWhileConnectedText(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
            return;
        }

        // With no activity details or no servers loaded there is nothing to test, so the click is
        // silently ignored.
        if (string.IsNullOrWhiteSpace(activityDetails) || ServerSnapshot.Count == 0)
        {
            return;
        }

        IEnumerable<RouteEntry> candidates = ServerSnapshot.Where(DelegateCache2.Instance.IsOnlineNotMaintenance);
        // The country filter applies only when the cached selection is anything other than "Filter
        // Any Location", compared case-insensitively.
        if (!string.Equals(CachedVersion, "Filter Any Location", StringComparison.OrdinalIgnoreCase))
        {
            candidates = candidates.Where(new CountryCityFilter { Owner = this }.MatchesCountryName);
        }

        var regionKey = GetSelectedRegionKey();
        // In advanced mode the region key narrows by location name only when one is selected. In
        // simple mode the regional search filter is always applied instead.
        if (ShowAdvanced && regionKey.Length > 0)
        {
            candidates = candidates.Where(new CountryCityFilter { Owner = this, Text = regionKey }.MatchesLocationName);
        }
        else if (!ShowAdvanced)
        {
            candidates = ApplyRegionalSearchFilter(candidates);
        }

        // Materialised once, so the count shown in progress text and the later best-result pick
        // use the same fixed set and order.
        var targets = candidates
            .OrderBy(DelegateCache2.Instance.GetSortOrderValue)
            .ThenBy(DelegateCache2.Instance.GetEndpointOrderValue)
            .ThenBy(DelegateCache2.Instance.GetServerNameValue, StringComparer.OrdinalIgnoreCase)
            .ToList();

        if (targets.Count == 0)
        {
            return;
        }

        using var cancelSource = new CancellationTokenSource();
        // Published before the loop so a second click during the run can reach this source and
        // cancel it.
        sessionCancelSource = cancelSource;
        var successCount = 0;
        var processedCount = 0;
        TestAllServersButton.Tag = StringTable.TestRunningTag();
        TestAllServersButton.Content = StringTable.StopTestText();
        TestServersProgressText.Text = $"{StringTable.TestingCountPrefix()}{targets.Count}";

        try
        {
            for (var index = 0; index < targets.Count; index++)
            {
                if (cancelSource.IsCancellationRequested)
                {
                    break;
                }

                var server = targets[index];
                // The position is one-based. The third of eight targets shows 3 and 8 around the
                // separator.
                TestServersProgressText.Text = $"{StringTable.TestingPrefix()}{server.Name}{StringTable.TextAt13056()}{index + 1}{StringTable.CountSeparator()}{targets.Count}{StringTable.TestingSuffix()}";
                TunnelTestStatusText.Text = $"{StringTable.TestingPrefix()}{server.Name}{StringTable.TextAt13056()}{index + 1}{StringTable.CountSeparator()}{targets.Count}{StringTable.TestingSuffix()}";

                if (await ConnectToServerAsync(server, null))
                {
                    successCount++;
                }

                processedCount++;
                // Refreshed after each test so latency results appear as they arrive rather than
                // at the end.
                RefreshServerList();
                if (cancelSource.IsCancellationRequested)
                {
                    break;
                }
            }

            // A stopped run reports how many servers were processed, in amber, and returns before
            // a best server is chosen. The finally block still resets the button.
            if (cancelSource.IsCancellationRequested)
            {
                TunnelTestStatusText.Text = $"{StringTable.GetString6423()}{processedCount}{StringTable.CountSeparator()}{targets.Count}{StringTable.GetString6424()}";
                TunnelTestStatusText.Foreground = new SolidColorBrush(Color.FromRgb(255, 190, 11));
                return;
            }

            // Only servers with a deep test result compete. The lowest route score wins, and ties
            // go to the name in case-insensitive order.
            var best = targets
                .Where(DelegateCache2.Instance.HasDeepTestResult)
                .OrderBy(DelegateCache2.Instance.GetRouteScoreValue)
                .ThenBy(DelegateCache2.Instance.GetNameForSort, StringComparer.OrdinalIgnoreCase)
                .FirstOrDefault();

            if (best != null)
            {
                RefreshServerList();
                ServersListBox.SelectedItem = best;
                ServersListBox.ScrollIntoView(best);
            }

            TunnelTestStatusText.Text = best == null
                ? $"{StringTable.GetString6425()}{successCount}{StringTable.CountSeparator()}{targets.Count}{StringTable.GetString6424()}"
                : $"{StringTable.GetString6425()}{successCount}{StringTable.CountSeparator()}{targets.Count}{StringTable.GetString6426()}{best.Name}{StringTable.TextAt13056()}{best.LatencyText}{StringTable.LoadString5320()}";
            // Green only when every target succeeded. Seven of eight, for example, shows amber.
            TunnelTestStatusText.Foreground = new SolidColorBrush(successCount == targets.Count ? Color.FromRgb(63, 185, 80) : Color.FromRgb(255, 190, 11));
        }
        finally
        {
            // Cleared only if the field still points at this run's source, so a field holding any
            // other source is left alone.
            if (ReferenceEquals(sessionCancelSource, cancelSource))
            {
                sessionCancelSource = null;
            }

            TestAllServersButton.Tag = null;
            TestAllServersButton.Content = StringTable.TestAllServersText();
            TestServersProgressText.Text = string.Empty;
            RefreshServerList();
        }
    }

    private async void TestSingleServerAsync(object sender, RoutedEventArgs e)
    {
        if (isConnected)
        {
            MessageBoxHelper.Show(StringTable.TestServerWhileConnectedText(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
            return;
        }

        // The handler needs a Button whose Tag is the RouteEntry to test. Any other sender is
        // ignored.
        if (string.IsNullOrWhiteSpace(activityDetails) || sender is not Button button || button.Tag is not RouteEntry server)
        {
            return;
        }

        // Maintenance servers are not tested; only a status message is shown.
        if (server.IsMaintenance)
        {
            TunnelTestStatusText.Text = server.Name + StringTable.GetString6427();
            return;
        }

        ServersListBox.SelectedItem = server;
        TunnelTestStatusText.Text = StringTable.TestingPrefix() + server.Name + StringTable.TestingEllipsis();

        // The button is passed along, unlike the test-all loop, which passes null.
        var success = await ConnectToServerAsync(server, button);
        RequestServerListRefresh();
        TunnelTestStatusText.Text = success
            ? $"{StringTable.GetString6430()}{server.Name}{StringTable.TextAt13138()}{server.LatencyText}{StringTable.GetString6431()}{server.JitterText}{StringTable.GetString6432()}{server.LossText}"
            : StringTable.GetString6428() + server.Name + StringTable.GetString6429();
        TunnelTestStatusText.Foreground = new SolidColorBrush(success ? Color.FromRgb(63, 185, 80) : Color.FromRgb(248, 81, 73));
    }

    // ---------------------------------------------------------------
    //  REWARDS
    // ---------------------------------------------------------------

    private async void NavigateToRewardsAsync()
    {
        ShowOnlyPage(RewardsPage);
        SelectNavButton(RewardsNavButton);
        // The page and nav button switch first, so the view changes before the rewards load
        // finishes.
        await LoadRewardsAsync(false);
    }

    // ---------------------------------------------------------------
    //  SESSION RESTART
    // ---------------------------------------------------------------

    private async Task RestartSessionAsync()
    {
        if (isQuitRequested || friendConnection == null || friendWatcher == null)
        {
            return;
        }

        isQuitRequested = true;
        FileLogger.LogError(StringTable.LoadCachedString744(), StringTable.GetString6433(), StringTable.ServerIdPrefix() + (connectedServer?.Id ?? StringTable.NoneText()), null);

        try
        {
            try
            {
                SetConnectionStatus(StringTable.ReconnectingTitle(), ThemePalette.WarningHex, StringTable.ReconnectingDetail());
                // The reconnecting status stays visible for 1.2 seconds before the session and
                // server are checked.
                await Task.Delay(1200);

                if (string.IsNullOrWhiteSpace(activityDetails) || connectedServer == null)
                {
                    throw new InvalidOperationException(StringTable.SessionMissingText());
                }

                // Diagnostics stop while the session is rebuilt and restart only after the tunnel
                // connects. On failure they stay stopped.
                DiagnosticsTimer.Stop();
                lastToastMessage = null;

                // The existing key pair's public key, the current server id and the optional game
                // slug are sent with CancellationToken.None, so this request cannot be cancelled.
                var response = await ApiClient.CreateSessionAsync(activityDetails, connectedServer.Id, friendConnection.PublicKey, true, connectedGame?.Slug, CancellationToken.None, null);
                if (string.IsNullOrWhiteSpace(response.SessionId))
                {
                    throw new InvalidOperationException(StringTable.SessionIdMissingText());
                }

                lastToastMessage = response.SessionId;
                friendWatcher = response.Connection;
                // The cached WireGuard inventory is applied to the route groups before connecting,
                // so ConnectAsync works from the current inventory.
                TunnelManager.ApplyCachedWireGuardInventory(RouteGroups);
                await TunnelManager.ConnectAsync(friendConnection, response.Connection, ExcludedNames, IncludedNames, isOwnerToolsVisible, null, connectedServer.Id, connectedServer.Code, connectedServer.ServerMode, connectedGame?.Slug, settings.RoutingProtocol, connectedServer);

                isConnected = true;
                isClosingToTray = false;
                DiagnosticsTimer.Start();
                ConnectButton.Content = StringTable.TextAt12781();
                SetConnectionStatus(StringTable.TextAt12791(), ThemePalette.SuccessHex, StringTable.ConnectedDetail());
                FileLogger.LogWarning(StringTable.LoadCachedString744(), StringTable.GetString6434(), StringTable.ServerIdPrefix() + (connectedServer?.Id ?? StringTable.NoneText()), null);
                BeginConnectionSession(connectedServer);
            }
            catch (Exception ex)
            {
                FileLogger.LogEventInformation(StringTable.LoadCachedString744(), StringTable.GetString6435(), ex, StringTable.ServerCodePrefix() + (connectedServer?.Code ?? StringTable.NoneText()) + StringTable.LoadCachedString764() + (connectedServer?.ServerMode ?? StringTable.NoneText()), null);
                // Services are rechecked before the failure status is shown. A session report is
                // built, submitted and displayed only if the traffic monitor is still active and
                // produces one.
                await CheckServicesAsync();
                SetConnectionStatus(StringTable.ReconnectFailedTitle(), ThemePalette.DangerHex, StringTable.ReconnectFailedDetail());

                if (TrafficMonitor.IsActive)
                {
                    var report = TrafficMonitor.BuildReport(null);
                    if (report != null)
                    {
                        lastReport = report;
                        await SubmitReportAsync(report);
                        ShowSessionReport(report, null);
                    }
                }
            }
        }
        finally
        {
            isQuitRequested = false;
        }
    }

    // ---------------------------------------------------------------
    //  AUTO SWITCH
    // ---------------------------------------------------------------

    private async Task<bool> AutoSwitchServerAsync(bool forceRefresh, string reason)
    {
        // The check is made here and again after the target search, because settings or connection
        // state can change while that search is awaited.
        if (!ShouldAutoSwitch())
        {
            return false;
        }

        var current = connectedServer;
        isAboutVisible = true;

        try
        {
            var target = await FindAutoSwitchTargetAsync(current);
            if (target == null)
            {
                FileLogger.LogWarning(StringTable.LoadCachedString744(), StringTable.GetString6436(), $"{StringTable.ReasonPrefix()}{reason}{StringTable.LoadCachedString764()}{settings.AutoSwitchMode}{StringTable.CurrentServerPrefix()}{current.Id}", null);
                return false;
            }

            // When forceRefresh is requested but the client has disconnected in the meantime, the
            // switch is abandoned.
            if (!ShouldAutoSwitch() || forceRefresh && !isConnected)
            {
                return false;
            }

            var now = DateTime.UtcNow;
            // The server being left is put on a ten-minute cooldown keyed by its id. A switch at
            // 14:00 UTC stores 14:10.
            CooldownByKey[current.Id] = now.AddMinutes(10d);
            LastCheckTime = now;
            RequestTimestamps.Enqueue(now);
            FileLogger.LogError(StringTable.LoadCachedString744(), StringTable.GetString6437(), $"{StringTable.ReasonPrefix()}{reason}{StringTable.LoadCachedString764()}{settings.AutoSwitchMode}{StringTable.FromServerPrefix()}{current.Code}{StringTable.GetString6438()}{target.Code}", null);

            // InvokeAsync runs SwitchServerAsync on the dispatcher and yields its Task. That Task
            // is awaited in turn to get the switch result.
            var switchTask = await Dispatcher.InvokeAsync(() => SwitchServerAsync(target, forceRefresh));
            return await switchTask;
        }
        catch (Exception ex)
        {
            // Any failure in the search or the switch is logged with the reason and reported as no
            // switch.
            FileLogger.LogEventInformation(StringTable.LoadCachedString744(), StringTable.GetString6439(), ex, StringTable.ReasonPrefix() + reason, null);
            return false;
        }
        finally
        {
            isAboutVisible = false;
        }
    }
}
