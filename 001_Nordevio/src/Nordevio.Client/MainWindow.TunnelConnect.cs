/*
 * Drives the window's tunnel lifecycle: connecting to a selected or automatically probed server,
 * switching servers while connected, forced or confirmed disconnects, and reinstalling the tunnel
 * driver, plus a few settings handlers. ConnectButton_Click either switches, disconnects or hands
 * off to ConnectTunnelAsync, which builds a key pair and API session before starting
 * TunnelManager. The private flags are shared across these handlers: isLanguageChanged is raised
 * by the disconnect and exit paths so that a connect still in flight stops the tunnel instead of
 * committing, and isConsoleLocked and isVlanBannerVisible carry an interruption of server probing
 * back to the callers. CheckServicesAsync is the common cleanup step after every stop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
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

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    /// <summary>
    /// Set from isConsoleLocked when probing ends; true means the probe loop was interrupted, and
    /// callers then abandon the connect.
    /// </summary>
    private bool isVlanBannerVisible;
    /// <summary>
    /// True only while RunServerChecksAsync is probing servers one by one.
    /// </summary>
    private bool isVlanTimerRunning;
    /// <summary>
    /// When true during probing, the loop stops and SetConnectButtonText stops writing to the
    /// button; RunServerChecksAsync clears it before and after the loop.
    /// </summary>
    private bool isConsoleLocked;
    /// <summary>
    /// Raised by ForceDisconnectButton_Click and ConfirmAndExitAsync; ConnectTunnelAsync clears it
    /// on entry and checks it after TunnelManager.ConnectAsync to abort instead of committing.
    /// </summary>
    private bool isLanguageChanged;

    /// <summary>
    /// When the tunnel is no longer running, calls DisconnectAsync to clear whatever it left
    /// behind; failures are logged and swallowed so callers can always continue.
    /// </summary>
    private async Task CheckServicesAsync()
    {
        try
        {
            if (!TunnelManager.IsRunning)
            {
                await TunnelManager.DisconnectAsync();
            }
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.LoadCachedString744(), "tunnel.cleanup_failed", ex, null, null);
        }
    }

    private async void ForceDisconnectButton_Click(object sender, RoutedEventArgs e)
    {
        // Raising this first makes a ConnectTunnelAsync still awaiting ConnectAsync stop the
        // tunnel and skip its connected-state and error-dialog steps.
        isLanguageChanged = true;
        isClosingToTray = true;
        isConnected = false;
        // isDownloadMode is read here before the next line clears it, so the user returns to the
        // page they started from.
        ShowOnlyPage(isDownloadMode ? DownloadPage : ServerPage);
        isDownloadMode = false;
        UpdateConnectButton();
        await TunnelManager.ShutdownWithTimeoutAsync(4);
        await CheckServicesAsync();
    }

    private async void ConnectButton_Click(object sender, RoutedEventArgs e)
    {
        if (isConnected)
        {
            // Switching needs a server with a different Id; in advanced mode PickServerAsync
            // excludes the current server. Any other result, including null, falls through to a
            // plain disconnect.
            if (isConnectButtonActive && (ShowAdvanced ? await PickServerAsync(connectedServer) : ServersListBox.SelectedItem) is RouteEntry next && next.Id != connectedServer?.Id)
            {
                await SwitchServerAsync(next, true);
            }
            else
            {
                ConnectedDisconnectButton_Click(sender, e);
            }

            return;
        }

        // Captured before the try because the finally clears isClaimAllRunning on every exit path,
        // including early returns.
        bool downloadMode = isClaimAllRunning;
        try
        {
            // A true result from BeginButtonAction ends the click; it is not consulted in download
            // mode.
            if (TunnelManager.ConnectInProgress || string.IsNullOrWhiteSpace(activityDetails) || !downloadMode && BeginButtonAction(ConnectButton))
            {
                return;
            }

            var game = downloadMode ? null : GameComboBox.SelectedItem as GameInfo;
            var server = downloadMode ? coinSession : ServersListBox.SelectedItem as RouteEntry;
            if (!downloadMode && ShowAdvanced)
            {
                server = await PickServerAsync();
                // Probing was interrupted, so no connect is attempted even if a server was picked.
                if (isVlanBannerVisible)
                {
                    return;
                }
            }

            if (server == null)
            {
                MessageBoxHelper.Show(StringTable.aqO(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                return;
            }

            await ConnectTunnelAsync(server, game, downloadMode);
        }
        finally
        {
            isClaimAllRunning = false;
        }
    }

    private async Task ConnectTunnelAsync(RouteEntry server, GameInfo? game, bool downloadMode)
    {
        // Clears the abort flags set by an earlier disconnect so they apply only to this attempt.
        isLanguageChanged = false;
        isClosingToTray = false;
        ConnectButton.IsEnabled = false;
        ShowConnectingPage();
        try
        {
            await RunConnectStepAsync(15, Localizer.TranslateText("Preparing the connection…"), 1, 300);
            RebuildRuleSets();
            // Processes of the selected game go into ExcludedNames; download mode has no game, so
            // the list is empty.
            ExcludedNames = game?.Processes.ToArray() ?? Array.Empty<string>();
            IncludedNames = LogLines.ToArray();
            isOwnerToolsVisible = server.UsesDpiProtection;
            var keys = await AuthService.GenerateKeyPairAsync();
            var session = await ApiClient.CreateSessionAsync(activityDetails, server.Id, keys.PublicKey, true, game?.Slug, CancellationToken.None, null);
            // A session without an Id is treated as a failure and goes through the same catch as
            // any other error.
            if (string.IsNullOrWhiteSpace(session.SessionId))
            {
                throw new InvalidOperationException(StringTable.SessionIdMissingText());
            }

            lastToastMessage = session.SessionId;
            await RunConnectStepAsync(55, Localizer.TranslateText("Starting the tunnel…"), 2, 400);
            await TunnelManager.ConnectAsync(keys, session.Connection, ExcludedNames, IncludedNames, isOwnerToolsVisible, null, server.Id, server.Code, server.ServerMode, game?.Slug, settings.RoutingProtocol, server);
            // A disconnect or exit arrived while the tunnel was starting, so it is torn down and
            // none of the connected state below is set.
            if (isLanguageChanged)
            {
                await TunnelManager.StopTunnelWithLockAsync();
                return;
            }

            // State is committed only after ConnectAsync succeeded and no abort was requested.
            friendConnection = keys;
            friendWatcher = session.Connection;
            connectedServer = server;
            connectedGame = game;
            isDownloadMode = downloadMode;
            isConnected = true;
            await RunConnectStepAsync(100, StringTable.ConnectDoneText(), 4, 300);
            DiagnosticsTimer.Start();
            SetConnectionStatus(StringTable.TextAt12791(), ThemePalette.SuccessHex, server.Name);
            FileLogger.LogWarning(StringTable.LoadCachedString744(), "tunnel.connected", StringTable.ServerIdPrefix() + server.Id, null);
            ShowConnectedPage(game, server);
            UpdateConnectButton();
            if (settings.AutoRamCleanOnConnect)
            {
                RamCleanButton_Click(this, new RoutedEventArgs());
            }
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.LoadCachedString744(), "tunnel.connect_failed", ex, StringTable.ServerIdPrefix() + server.Id, null);
            await CheckServicesAsync();
            // When the user cancelled, the failure is logged but no page switch or error dialog is
            // shown.
            if (!isLanguageChanged)
            {
                ShowOnlyPage(downloadMode ? DownloadPage : ServerPage);
                MessageBoxHelper.Show(ex.Message, StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Error, null);
            }
        }
        finally
        {
            ConnectButton.IsEnabled = true;
        }
    }

    private async Task InstallTunnelAsync()
    {
        ConnectButton.IsEnabled = false;
        try
        {
            FileLogger.LogWarning(StringTable.LoadCachedString744(), StringTable.GetString6231(), StringTable.GetString6232(), null);
            await TunnelManager.StopTunnelWithLockAsync();
            await CheckServicesAsync();
            var exitCode = await RemovalTasks.DownloadAndInstallAsync();
            var install = RemovalTasks.GetInstallStatus();
            FileLogger.LogWarning(StringTable.LoadCachedString744(), StringTable.GetString6233(), $"{StringTable.InstallExitCodeLabel()}{exitCode}{StringTable.GetString6234()}{install.SdkFound}{StringTable.GetString6235()}{install.AdapterFound}", null);
            RefreshWireSockStatus();

            // 1641 and 3010 are the Windows Installer codes for a restart started or required.
            // Exit code 0 with the SDK present but no adapter also leads to the restart prompt.
            bool restartRequired = exitCode == 1641 || exitCode == 3010;
            if (restartRequired || (exitCode == 0 && install.SdkFound && !install.AdapterFound))
            {
                if (MessageBoxHelper.ShowConfirm(StringTable.GetString6236(), StringTable.GetString6237(), StringTable.GetString6238(), StringTable.GetString6239(), MessageBoxImage.Information, null) == MessageBoxResult.Yes)
                {
                    // Runs only after the user answers Yes to the confirmation.
                    Process.Start(new ProcessStartInfo { FileName = StringTable.GetString6240(), Arguments = StringTable.GetString6241(), UseShellExecute = false, CreateNoWindow = true });
                }
            }
            else if (exitCode == 0)
            {
                MessageBoxHelper.ShowConfirm(StringTable.GetString6242(), StringTable.GetString6243(), StringTable.TextAt7330(), null, MessageBoxImage.Information, null);
            }
            else
            {
                MessageBoxHelper.ShowConfirm(StringTable.GetString6244(), $"{StringTable.GetString6245()}{exitCode}{StringTable.GetString6246()}" + StringTable.GetString6247(), StringTable.TextAt7330(), null, MessageBoxImage.Warning, null);
            }
        }
        catch (Win32Exception)
        {
            MessageBoxHelper.ShowConfirm(StringTable.GetString6248(), StringTable.GetString6249(), StringTable.TextAt7330(), null, MessageBoxImage.Warning, null);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.LoadCachedString744(), StringTable.GetString6250(), ex, null, null);
            MessageBoxHelper.ShowConfirm(StringTable.GetString6251(), StringTable.GetString6252() + ex.Message, StringTable.TextAt7330(), null, MessageBoxImage.Error, null);
        }
        finally
        {
            ConnectButton.IsEnabled = true;
        }
    }

    private async Task ReportConnectTelemetryAsync(RouteEntry serverInfo, double elapsedSeconds, long? averagePingMs, long? maxPingMs, int retryCount)
    {
        // Without activityDetails no event is sent, matching the connect guard in
        // ConnectButton_Click.
        if (string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        try
        {
            // The send is cancelled after 5 seconds so a slow API cannot hold up the caller.
            using var timeoutSource = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            var payload = new Dictionary<string, object>
            {
                [StringTable.GetString6254()] = (int)elapsedSeconds,
                [StringTable.GetString6255()] = retryCount,
                [StringTable.GetString6256()] = averagePingMs,
                [StringTable.GetString6257()] = maxPingMs,
                [StringTable.ProfileNameKey()] = ProfileName,
                [StringTable.ProfileEmailKey()] = ProfileEmail,
                [StringTable.TextAt13045()] = connectedGame?.Name,
                [StringTable.GetString6258()] = elapsedSeconds <= 60
            };
            await ApiClient.SendEventAsync(activityDetails, StringTable.GetString6253(), serverInfo.Id, null, payload, timeoutSource.Token);
        }
        catch (Exception ex)
        {
            // Only the exception type name is logged and nothing is rethrown, so telemetry
            // failures never reach the connect flow.
            FileLogger.LogWarning(StringTable.TelemetryCategory(), StringTable.GetString6259(), ex.GetType().Name, null);
        }
    }

    private async Task ConfirmAndExitAsync()
    {
        // Connecting counts when the connecting page is visible or TunnelManager reports a connect
        // in progress; it selects both the prompt text and the shutdown branch below.
        bool wasConnecting = !isConnected && (ConnectingPage.Visibility == Visibility.Visible || TunnelManager.ConnectInProgress);
        var message = isConnected
            ? StringTable.ConfirmDisconnectText()
            : wasConnecting ? StringTable.ConfirmCancelConnectText() : StringTable.ConfirmExitText();
        if (MessageBoxHelper.Show(message, StringTable.ExitTitle(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes)
        {
            return;
        }

        bool failed = false;
        try
        {
            if (discordConnected)
            {
                await StopVpnAsync(false);
            }

            // Diagnosis and state reset run before the tunnel stops and presence is cleared; the
            // flags are lowered only after all of these succeed.
            if (isConnected)
            {
                isClosingToTray = true;
                await RunDiagnosisAsync(false);
                ResetConnectedState();
                await TunnelManager.StopTunnelWithLockAsync();
                await CheckServicesAsync();
                await PresenceClient.ClearPresenceAsync();
                isConnected = false;
                isDownloadMode = false;
            }
            else if (wasConnecting)
            {
                // Signals the pending ConnectTunnelAsync to abort, as ForceDisconnectButton_Click
                // does.
                isLanguageChanged = true;
                isClosingToTray = true;
                await TunnelManager.ShutdownWithTimeoutAsync(4);
                await CheckServicesAsync();
            }
        }
        catch
        {
            failed = true;
        }

        // Any failure above still ends in a tunnel stop, awaited outside the catch block, before
        // the window closes.
        if (failed)
        {
            await TunnelManager.StopTunnelWithLockAsync();
        }

        // Reached whether or not the shutdown steps failed, so a confirmed exit always calls
        // Close.
        isTrayVisible = true;
        Close();
    }

    private async void RequestGameAppButton_Click(object sender, RoutedEventArgs e)
    {
        NotificationCenterPanel.Visibility = Visibility.Collapsed;
        GameAppRequestFormStatus.Text = string.Empty;
        GameAppRequestOverlay.Visibility = Visibility.Visible;
        await ReloadGameAppRequestsAsync();
        // Focus is set only after the request list has reloaded.
        GameAppRequestNameTextBox.Focus();
    }

    /// <summary>
    /// Returns null when no active server passes the filter; a non-null result also becomes the
    /// list selection.
    /// </summary>
    private async Task<RouteEntry> PickServerAsync(RouteEntry? except = null)
    {
        var candidates = GetActiveServers().Where(PassesFilter).Where(server => server.Id != except?.Id).ToList();
        var best = await RunServerChecksAsync(candidates, SetConnectButtonText, ResetConnectButton);
        if (best != null)
        {
            ServersListBox.SelectedItem = best;
        }

        return best;
    }

    /// <summary>
    /// Both conditions must hold. With CachedVersion "Filter Any Location" and an empty region key
    /// every server passes; with a region key, the server's filter country must also equal that
    /// key, ignoring case.
    /// </summary>
    private bool PassesFilter(RouteEntry server)
    {
        var regionKey = GetSelectedRegionKey();
        return (string.Equals(CachedVersion, "Filter Any Location", StringComparison.OrdinalIgnoreCase) || GetServerFilterCountry(server).Equals(CachedVersion, StringComparison.OrdinalIgnoreCase))
            && (regionKey.Length == 0 || GetServerFilterCountry(server).Equals(regionKey, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Progress callback for probing; writes nothing once probing has been interrupted.
    /// </summary>
    private void SetConnectButtonText(string text)
    {
        if (!isConsoleLocked)
        {
            ConnectButton.IsEnabled = true;
            ConnectButton.Content = text;
        }
    }

    private void ResetConnectButton()
    {
        ConnectButton.IsEnabled = true;
        UpdateConnectButton();
    }

    private async Task<RouteEntry> RunServerChecksAsync(List<RouteEntry> servers, Action<string> log, Action onDone)
    {
        if (servers.Count == 0)
        {
            return null;
        }

        isVlanBannerVisible = false;
        // Servers are probed only when not connected and none has a deep-test result yet;
        // otherwise selection uses existing results.
        if (!isConnected && !servers.Any(DelegateCache2.Instance.HasDeepTest))
        {
            isVlanTimerRunning = true;
            isConsoleLocked = false;
            try
            {
                for (int index = 0; index < servers.Count; index++)
                {
                    if (isConsoleLocked)
                    {
                        break;
                    }

                    // Progress reads as position and total, so the third of five servers shows 3
                    // and 5.
                    log($"{StringTable.GetString6260()}{index + 1}{StringTable.OfSeparator()}{servers.Count}{StringTable.ServerProbeSuffix()}");
                    // Probes run one after another; the interruption flag is checked between
                    // probes.
                    await ConnectToServerAsync(servers[index], (Button)null);
                }
            }
            finally
            {
                // The interruption is copied out before isConsoleLocked is cleared and onDone
                // restores the button.
                isVlanBannerVisible = isConsoleLocked;
                isVlanTimerRunning = false;
                isConsoleLocked = false;
                onDone();
            }

            if (isVlanBannerVisible)
            {
                return null;
            }
        }

        // Prefers servers with a deep-test flag, lowest route score first, ties broken by name
        // ignoring case.
        var best = servers
            .Where(DelegateCache2.Instance.HasDeepTestFlag)
            .OrderBy(DelegateCache2.Instance.GetRouteScore)
            .ThenBy(DelegateCache2.Instance.GetServerNameText, StringComparer.OrdinalIgnoreCase)
            .FirstOrDefault();
        if (best == null)
        {
            // With no flagged server, falls back to the sort key and endpoint key; the list is
            // non-empty here, so First always finds an element.
            best = servers
                .OrderBy(DelegateCache2.Instance.GetSortKey)
                .ThenBy(DelegateCache2.Instance.GetEndpointKey)
                .First();
        }

        return best;
    }

    private async void ResetSettingsButton_Click(object sender, RoutedEventArgs e)
    {
        // Defaults replace the whole settings object; the UI and the start-with-Windows
        // registration are brought in line before the defaults are saved.
        settings = new AppSettings();
        ApplySettingsToUi();
        SettingsStore.SetStartWithWindows(false);
        await SettingsStore.SaveAsync(settings);
        // Applies the default IPv6-blocking setting straight away instead of waiting for the next
        // connect.
        await NetworkStateManager.SetEnabledAsync(settings.BlockIpv6WhileConnected);
    }

    private async void RestorePcBoostButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Settings are reset and saved only after the tweaks were restored; any failure shows
            // the error and leaves settings as they were.
            await TweakApplier.RestoreDefaultsAsync();
            ResetOptimizationSettings();
            ApplySettingsToUi();
            await SettingsStore.SaveAsync(settings);
            PcBoostStatusText.Text = StringTable.PcBoostRestoredText();
        }
        catch (Exception ex)
        {
            MessageBoxHelper.Show(ex.Message, StringTable.ErrorTitle(), MessageBoxButton.OK, MessageBoxImage.Error, null);
        }
    }
}
