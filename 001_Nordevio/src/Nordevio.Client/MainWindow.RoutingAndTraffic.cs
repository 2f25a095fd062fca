/*
 * Manages per-target routing through TunnelManager, LAN lobby create/join sessions, routing
 * shutdown and per-route traffic sampling for the main window. WatchTrafficAsync compares saved
 * targets against running processes and the routed set in ServerRecordsByName, then calls
 * ConnectDeviceAsync, RefreshDeviceAsync or RemoveRouteAsync for each. LastSeenByKey holds a
 * retry-after time per target, and bandwidthHistory holds the traffic session that
 * SampleTrafficTotals feeds. The fields isWatchingTraffic, isBanListLoaded and isCatalogLoaded act
 * as guards so overlapping calls of their methods return early instead of running twice.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ApiClient;
using ApiModels;
using App.Models;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    /// <summary>
    /// Runs submission passes until no new request arrives. isBanListLoaded marks a run in
    /// progress, and a call made during a run sets isLobbyVisible so the running loop makes one
    /// more pass, unless isTrayVisible is set.
    /// </summary>
    private async void SubmitRouteLists()
    {
        if (string.IsNullOrWhiteSpace(activityDetails))
            return;

        if (isBanListLoaded)
        {
            // A call during an active run only asks for another pass and leaves the submitting to
            // the loop already running.
            isLobbyVisible = true;
            return;
        }

        isBanListLoaded = true;
        try
        {
            do
            {
                var submitter = new MultiListSubmitter();
                submitter.Owner = this;
                // Cleared at the start of each pass so that only a request arriving during this
                // pass triggers the next iteration.
                isLobbyVisible = false;
                submitter.AccessToken = activityDetails;
                if (string.IsNullOrWhiteSpace(submitter.AccessToken))
                    break;

                // ToList copies each collection as it is at this moment, so the pass submits a
                // fixed snapshot.
                submitter.Games = DownloadSnapshot.Cast<IRouteModel>().ToList();
                submitter.Apps = AppEntries.Cast<IRouteModel>().ToList();
                submitter.Servers = ServerSnapshot.Cast<IRouteModel>().ToList();

                try
                {
                    // Submission runs on the thread pool. A failure is logged by exception type
                    // name only, and the loop still evaluates its repeat condition.
                    await Task.Run(submitter.SubmitLists);
                }
                catch (Exception ex)
                {
                    FileLogger.LogError(StringTable.og(), StringTable.GetString6367(), ex.GetType().Name, null);
                }
            }
            while (isLobbyVisible && !isTrayVisible);
        }
        finally
        {
            // Releases the guard on every exit path, including the break for a blank token and
            // thrown exceptions.
            isBanListLoaded = false;
        }
    }

    /// <summary>
    /// Connects one saved target. It returns without connecting when the target resolves to no
    /// process names or there is no access token. On failure it sets a 30-second retry-after time
    /// that WatchTrafficAsync checks. On success it records the selection and resets that target's
    /// counters and the UI.
    /// </summary>
    private async Task ConnectDeviceAsync(SavedSelection selection)
    {
        var server = FindItemByKey(selection.TargetKey);
        var processes = await GetProcessNamesAsync(server);
        if (processes.Count == 0 || string.IsNullOrWhiteSpace(activityDetails))
            return;

        processes = PassThroughList(selection.TargetKey, processes);

        bool success;
        try
        {
            // Mode is 1 when the target key starts with the StringTable.dn() prefix, otherwise 0.
            // SampleTrafficTotals applies the same prefix test.
            int mode = selection.TargetKey.StartsWith(StringTable.dn(), StringComparison.OrdinalIgnoreCase) ? 1 : 0;
            success = await TunnelManager.ConnectAsync(
                ApiClient,
                activityDetails,
                settings,
                processes,
                selection.ExitId,
                default,
                selection.RelayIds,
                selection.TargetKey,
                mode,
                selection.TargetName);
        }
        catch (Exception ex)
        {
            FileLogger.LogError(StringTable.ca(), StringTable.GetString6368(), ex.GetType().Name, null);
            // An exception is treated the same as a false result, so both take the backoff path
            // below.
            success = false;
        }

        if (!success)
        {
            // Example: a failure at 12:00:00 UTC stores 12:00:30, and WatchTrafficAsync skips
            // reconnecting this key until UtcNow reaches that time.
            LastSeenByKey[selection.TargetKey] = DateTime.UtcNow.AddSeconds(30.0);

            if (TunnelManager.LastFailure == StringTable.GetString6369())
            {
                // When the failure text equals this specific value, the exit's entry in
                // ExitKeys.KnownCodes is set to 0 and the lists are redrawn.
                ExitKeys.KnownCodes[selection.ExitId] = 0;
                RefreshCollectionViews();
            }

            string failure = TunnelManager.LastFailure;
            FileLogger.LogWarning(
                StringTable.ca(),
                StringTable.GetString6370(),
                selection.TargetKey + (failure != null ? StringTable.TextAt7070() + failure : StringTable.EmptyTextAt9382()),
                null);
            return;
        }

        // Dropping the backoff entry lets a later failure start a fresh 30-second wait.
        LastSeenByKey.Remove(selection.TargetKey);
        discordConnected = true;
        ServerRecordsByName[selection.TargetKey] = selection;
        // Must follow the insert above. StartTrafficMonitoring resets the session when the route
        // count is at most 1, so a first route starts a new session and later routes keep adding
        // to the existing one.
        StartTrafficMonitoring();
        ExitKeys.KnownIds[selection.TargetKey] = 0;
        RetryCountsByKey[selection.TargetKey] = 0;
        isClosingToTray = false;
        ShowSummaryStatus();
        RefreshCollectionViews();
        UpdateSidebarStatusDot();
        StartRefreshTimer();

        // For a new, not yet warm session, this also resolves app names for every routed key.
        await InitializeAsync();

        FileLogger.LogWarning(
            StringTable.ca(),
            StringTable.GetString6371(),
            $"{selection.TargetKey}{StringTable.dd()}{selection.ExitName}{StringTable.dE()}{selection.RelayIds.Count}{StringTable.Bfw()}{ServerRecordsByName.Count}",
            null);
    }

    /// <summary>
    /// Opens the account-link URL from the API in the default browser, then starts polling for the
    /// linked account without awaiting it. A missing token, an API error or a rejected URL all end
    /// in the same error dialog.
    /// </summary>
    private async Task OpenSteamLinkAsync()
    {
        if (string.IsNullOrWhiteSpace(activityDetails))
        {
            MessageBoxHelper.ShowTitled(Localize(StringTable.aOg()), Localize(StringTable.uu()), this);
            return;
        }

        try
        {
            var link = await ApiClient.GetSteamLinkAsync(activityDetails, default);
            // The URL must be non-blank and start with the expected prefix, compared
            // case-insensitively. Otherwise the throw routes it to the catch below.
            if (string.IsNullOrWhiteSpace(link.Url) || !link.Url.StartsWith(StringTable.GetString6372(), StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException(StringTable.GetString6373());

            Process.Start(new ProcessStartInfo(link.Url) { UseShellExecute = true });
            SetStatusText(Localize(StringTable.uv()));
            if (AboutSteamStatusText != null)
                AboutSteamStatusText.Text = Localize(StringTable.oJ());
            PollLinkedAccountAsync();
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.og(), StringTable.GetString6374(), ex, null, null);
            MessageBoxHelper.ShowTitled(Localize(StringTable.aOg()), Localize(StringTable.uX()), this);
        }
    }

    /// <summary>
    /// Shared by lobby create and join. requestSession receives the generated public key and
    /// returns the lobby and tunnel config. sessionOpen tracks a server session obtained but not
    /// yet handed off, so the finally block refreshes lobby status only in that case.
    /// </summary>
    private async Task RunConnection(Func<string, CancellationToken, Task<ConnectResult>> requestSession, bool isReconnect, bool isRetry)
    {
        // isCatalogLoaded is the busy flag set by SetBusyState, so a second call while one is
        // running returns at once.
        if (isCatalogLoaded || string.IsNullOrWhiteSpace(activityDetails))
            return;

        // TryWarnBeforeCreate shows a message and returns true when a game tunnel or console
        // routing is active.
        if (TryWarnBeforeCreate())
            return;

        SetBusyState(true);
        ShowBusyOverlay(isReconnect);
        VlanConnectError.Visibility = Visibility.Collapsed;

        string logSessionId = null;
        bool sessionOpen = false;
        try
        {
            try
            {
                var access = await ApiClient.GetAccessAsync(activityDetails, default);
                if (!access.Allowed)
                {
                    ShowErrorMessage2(GetErrorMessage(access.Reason));
                    return;
                }

                BuildBusySteps(StringTable.Fk(), isReconnect);

                var keyPair = await AuthService.GenerateKeyPairAsync();
                var result = await requestSession(keyPair.PublicKey, CancellationToken.None);
                // Set as soon as the request succeeds, so any failure before the handoff below
                // leaves the finally block to refresh lobby status.
                sessionOpen = true;
                logSessionId = SessionLogger.StartSession(null, StringTable.BfJ(), StringTable.BfJ(), null, 0);
                var config = result.Config;

                try
                {
                    // The endpoint is built as host, separator, then port.
                    await ResourceCleanup.StartTunnelAsync(
                        keyPair,
                        $"{config.EndpointHost}{StringTable.TextAt12773()}{config.EndpointPort}",
                        config.ServerPublicKey,
                        config.Address,
                        config.AllowedIps,
                        config.Mtu,
                        config.PersistentKeepalive,
                        logSessionId,
                        ShowErrorOnUiThread);
                }
                catch (Exception ex)
                {
                    FileLogger.LogWarning(StringTable.BfJ(), StringTable.GetString6375(), ex.GetType().Name, null);
                    SessionLogger.AbandonSession(logSessionId, StringTable.GetString6376());
                    await RefreshLobbyStatusAsync();
                    // Status was already refreshed on the line above, so the flag is cleared to
                    // prevent a second refresh in finally.
                    sessionOpen = false;
                    ShowErrorMessage2(Localizer.TranslateText(StringTable.ada()));
                    return;
                }

                sessionId = logSessionId;
                activeDownload = config;
                OnLobbyJoined(result.Lobby, config);
                sessionOpen = false;
            }
            catch (ApiException ex)
            {
                string message = GetErrorMessage(ex.ErrorCode);
                // The inline error label is used only on a retry and only for these two error
                // codes. All other errors go to a dialog.
                bool showInline = isRetry
                    && (ex.ErrorCode == StringTable.Fu() || ex.ErrorCode == StringTable.FX());
                if (showInline)
                {
                    VlanConnectError.Text = message;
                    VlanConnectError.Visibility = Visibility.Visible;
                }
                else
                {
                    ShowErrorMessage2(message);
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogWarning(StringTable.BfJ(), StringTable.GetString6377(), ex.GetType().Name, null);
                ShowErrorMessage2(Localizer.TranslateText(StringTable.fg()));
            }
        }
        finally
        {
            if (sessionOpen)
                await RefreshLobbyStatusAsync();
            HideBusyOverlay();
            SetBusyState(false);
        }
    }

    /// <summary>
    /// Stops console routing when a pause, a current game or the connectivity probe is active. It
    /// stops the timers, the probe and the tunnel, then ends the server session in the background
    /// for the game that was current.
    /// </summary>
    private async Task ShutdownRoutingAsync()
    {
        var runner = new ConnectAndReportRunner();
        runner.Window = this;

        if (!isPaused && currentGameName == null && !ConnectivityProbe.IsRunning)
            return;

        HealthCheckTimer.Stop();
        StopUptimeTracking();

        // The empty catches let shutdown continue even when stopping the probe or the tunnel
        // throws.
        try { await Task.Run(ConnectivityProbe.Stop2); } catch { }

        try { await ResourceCleanup.StopAsync(); } catch { }

        // The game name is captured before it is cleared, so the background runner still reports
        // the right profile.
        runner.Profile = currentGameName;
        currentGameName = null;

        isPaused = false;

        if (isAutoTestRunning && DownloadConnectedPage.Visibility == Visibility.Visible)
        {
            ShowOnlyPage(ConsoleRoutePage);
        }
        isAutoTestRunning = false;

        if (!string.IsNullOrWhiteSpace(runner.Profile) && !string.IsNullOrWhiteSpace(activityDetails))
        {
            runner.ServerId = activityDetails;
            // Fire-and-forget. RunAsync logs its own failure, so nothing awaits or observes this
            // task.
            _ = Task.Run(runner.RunAsync);
        }

        ConsoleRouteInfoText.Text = StringTable.aMI();
    }

    /// <summary>
    /// Removes one target's route. When at most one route exists, it stops the whole VPN instead.
    /// </summary>
    private async Task RemoveRouteAsync(string targetKey)
    {
        if (ServerRecordsByName.Count <= 1)
        {
            await StopVpnAsync(false);
            return;
        }

        // Sampling happens before the removal so this key is still included in GetPlexaKeys and
        // its final bytes are counted.
        SampleTrafficTotals();
        bandwidthHistory?.appTotals.Remove(targetKey);
        ServerRecordsByName.Remove(targetKey);
        RetryCountsByKey.Remove(targetKey);
        ExitKeys.KnownIds.TryRemove(targetKey, out _);

        try
        {
            await TunnelManager.DisconnectRouteAsync(ApiClient, activityDetails, targetKey, true);
        }
        catch (Exception ex)
        {
            FileLogger.LogError(StringTable.ca(), StringTable.GetString6378(), ex.GetType().Name, null);
        }

        ShowSummaryStatus();
        RefreshCollectionViews();
        await InitializeAsync();
    }

    private bool discordConnected;
    private TrafficSession bandwidthHistory;
    private bool isBanListLoaded;
    private bool isLobbyVisible;
    private bool isCatalogLoaded;
    private bool isWatchingTraffic;

    /// <summary>
    /// Reconciles saved targets with running processes. Each target is either removed (routed but
    /// not live), refreshed (routed with changed exit or relays) or connected (live, not routed, no
    /// pending backoff). Afterwards, routes whose target no longer exists in TargetStore are
    /// removed.
    /// </summary>
    private async Task WatchTrafficAsync()
    {
        if (isWatchingTraffic || settings.PlexaPaused || !IsDiscordEngineSelected() || string.IsNullOrWhiteSpace(activityDetails))
            return;

        isWatchingTraffic = true;
        try
        {
            var running = await Task.Run(GetRunningProcessNames);
            foreach (var target in TargetStore.GetAll())
            {
                // A target is live when any of its resolved process names, with the extension
                // stripped, is running. For example, "game.exe" matches a running "game".
                bool live = FindItemByKey(target.TargetKey) is { } item
                    && ResolveProcesses(item).Any(name => running.Contains(Path.GetFileNameWithoutExtension(name)));
                bool routed = ServerRecordsByName.TryGetValue(target.TargetKey, out var current);
                if (routed && !live)
                {
                    await RemoveRouteAsync(target.TargetKey);
                }
                else if (routed && (current.ExitId != target.ExitId || !current.RelayIds.SequenceEqual(target.RelayIds)))
                {
                    ServerRecordsByName[target.TargetKey] = target;
                    await RefreshDeviceAsync(target);
                }
                else if (!routed && live && (!LastSeenByKey.TryGetValue(target.TargetKey, out var retryAt) || retryAt <= DateTime.UtcNow))
                {
                    await ConnectDeviceAsync(target);
                }
            }

            // The keys are copied with ToList first, because RemoveRouteAsync removes entries from
            // ServerRecordsByName while this loop runs.
            foreach (string key in ServerRecordsByName.Keys.Where(key => TargetStore.Get(key) == null).ToList())
                await RemoveRouteAsync(key);
        }
        finally
        {
            isWatchingTraffic = false;
        }
    }

    /// <summary>
    /// Starts a new traffic session and clears snapshots when none exists or at most one route is
    /// active. The handler is removed before it is added, so repeated calls leave it attached only
    /// once.
    /// </summary>
    private void StartTrafficMonitoring()
    {
        if (bandwidthHistory == null || ServerRecordsByName.Count <= 1)
        {
            bandwidthHistory = new TrafficSession(DateTime.UtcNow);
            TrafficSnapshotsByKey.Clear();
            LastRefreshTime = DateTime.UtcNow;
        }
        ClockTimer.Tick -= OnReconnectRequested;
        ClockTimer.Tick += OnReconnectRequested;
    }

    private void SampleTrafficTotals()
    {
        var session = bandwidthHistory;
        if (session == null)
            return;

        var now = DateTime.UtcNow;
        foreach (string key in GetPlexaKeys())
        {
            if (TunnelManager.GetRouteTraffic(key) is not (long down, long up))
                continue;

            // The previous snapshot is reused only when neither counter went down. Example: last
            // (1000, 500, t) and now (1600, 700, t+2s) add 600 down and 200 up over 2 seconds. If
            // the down counter has dropped, the deltas count from zero with 0 elapsed seconds.
            var (lastDown, lastUp, lastAt) = TrafficSnapshotsByKey.TryGetValue(key, out var last) && last.Item1 <= down && last.Item2 <= up ? last : (0L, 0L, now);
            TrafficSnapshotsByKey[key] = (down, up, now);
            // The label uses the routed target's name, falling back to the connected game text for
            // the fixed default key.
            string label = ServerRecordsByName.TryGetValue(key, out var target) ? target.TargetName : ConnectedGameNameText.Text;
            // The flag passed is true when the key lacks the StringTable.dn() prefix.
            session.AddTraffic(key, label, !key.StartsWith(StringTable.dn(), StringComparison.OrdinalIgnoreCase), down - lastDown, up - lastUp, (now - lastAt).TotalSeconds);
        }
        session.CompleteSample();
    }

    /// <summary>
    /// With no routes, sampling falls back to a single fixed key.
    /// </summary>
    private List<string> GetPlexaKeys() => ServerRecordsByName.Count > 0 ? ServerRecordsByName.Keys.ToList() : new List<string> { StringTable.dX() };

    private async Task InitializeAsync()
    {
        HandleOverlayAction();
        if (SolvotecOnConnectedPage)
            RefreshConnectedView();
        // isWarm is set before the await, so a call made while app names are still resolving does
        // not resolve them again.
        if (bandwidthHistory is { isWarm: false } session)
        {
            session.isWarm = true;
            await ResolveAppsAsync(session, GetPlexaKeys());
        }
    }

    private bool TryWarnBeforeCreate()
    {
        if (!isConnected && !isPaused && !discordConnected)
            return false;

        MessageBoxHelper.Show("Disconnect the game tunnel and console routing before using a LAN lobby.", StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
        return true;
    }

    /// <summary>
    /// This is the same busy flag RunConnection checks, and both lobby buttons are disabled while
    /// it is set.
    /// </summary>
    private void SetBusyState(bool busy)
    {
        isCatalogLoaded = busy;
        VlanConnectButton.IsEnabled = !busy;
        VlanCreateButton.IsEnabled = !busy;
    }

    private void ShowBusyOverlay(bool isJoin)
    {
        isRiotLinked = isJoin;
        VlanBusyTitle.Text = isJoin ? "Joining the lobby…" : "Creating your lobby…";
        VlanBusySteps.Children.Clear();
        VlanBusyOverlay.Visibility = Visibility.Visible;
        // The spinner turns 0 to 360 degrees each second, forever. HideBusyOverlay stops it by
        // applying a null animation.
        VlanSpinRotate.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever });
    }

    private void HideBusyOverlay()
    {
        VlanBusyOverlay.Visibility = Visibility.Collapsed;
        VlanSpinRotate.BeginAnimation(RotateTransform.AngleProperty, null);
    }

    /// <summary>
    /// Passed to the tunnel start as its error callback. The work is posted through the window's
    /// Dispatcher so it runs on the UI thread.
    /// </summary>
    private void ShowErrorOnUiThread(string stage)
    {
        Dispatcher.BeginInvoke(new Action(new ErrorDispatcher { Owner = this, Stage = stage }.ReloadCurrent));
    }

    /// <summary>
    /// Stores the joined lobby and its config, marks the session start time, and switches from the
    /// browse panel to the lobby details view.
    /// </summary>
    private void OnLobbyJoined(LobbyDetails lobby, LobbyConnection config)
    {
        queuedRequest = lobby;
        activeDownload = config;
        sessionStartTime = DateTime.UtcNow;
        VlanBrowsePanel.Visibility = Visibility.Collapsed;
        UpdateVlanPanelVisibility(this, new RoutedEventArgs());
        RenderLobbyDetails();
    }

    private void StopUptimeTracking() => UpdateUptimeText();

    /// <summary>
    /// Carries the window, profile and server id needed for the background end-session call, and
    /// logs instead of throwing when that call fails.
    /// </summary>
    private sealed class ConnectAndReportRunner
    {
        public MainWindow Window;
        public string Profile;
        public string ServerId;

        internal async Task RunAsync()
        {
            try
            {
                await Window.ApiClient.EndSessionAsync(ServerId, Profile, default);
            }
            catch (Exception ex)
            {
                FileLogger.LogError(StringTable.TextAt11475(), "console.session_end_failed", ex.GetType().Name, null);
            }
        }
    }
}
