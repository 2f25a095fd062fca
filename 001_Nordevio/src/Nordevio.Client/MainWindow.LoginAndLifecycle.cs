/*
 * Handles sign-in, sign-out, window load and close, and several timer and event callbacks. On load
 * it reads settings and the cached catalog, checks whether the server is reachable, and tries to
 * restore a saved session by exchanging the stored refresh token. The restored session goes
 * through ApplyAuthenticatedSessionAsync, as an interactive login does. Logout and close both stop
 * background work, tear down the VPN and tunnel, and re-check services. Fields such as
 * activityDetails, shopCategory and isVlanOwner carry session state between these handlers.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using ApiModels;
using ApiClient;
using Tunnel;
using App.Multimedia;
using Resources;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    /// <summary>
    /// Returns early without a lobby id in activityDetails. If the fetch fails, BanEntries keeps
    /// its previous value, the error is logged and shown, and the list is still refreshed.
    /// </summary>
    private async Task LoadBanEntriesAsync()
    {
        if (string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        try
        {
            BanEntries = await ApiClient.GetLobbyBansAsync(activityDetails);
        }
        catch (Exception ex)
        {
            FileLogger.LogWarning(StringTable.BfJ(), StringTable.BgU(), ex.GetType().Name, null);
            ShowErrorMessage2(Localizer.TranslateText(StringTable.fg()));
        }

        RefreshVlanBanList();
    }

    private async void LoginButton_Click(object sender, RoutedEventArgs e)
    {
        LoginMessage.Text = string.Empty;
        var username = LoginTextBox.Text.Trim();
        var password = LoginPasswordBox.Password;
        // The username is trimmed but the password is not, so an all-space password is rejected
        // while spaces around a real password are kept.
        if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
        {
            LoginMessage.Text = StringTable.ahR();
            return;
        }

        await RunButtonActionAsync(LoginButton, async () =>
        {
            AuthResponse auth;
            try
            {
                auth = await ApiClient.LoginAsync(username, password, default);
            }
            catch (ApiException ex) when (ex.StatusCode != 404)
            {
                // Any ApiException other than 404 is logged and the same login is tried once more.
                // A 404, or a failure on the retry, leaves the lambda without applying a session.
                FileLogger.LogWarning(StringTable.bubd(), StringTable.bfwem(), ex.GetType().Name, null);
                auth = await ApiClient.LoginAsync(username, password, default);
            }
            // Passes true here, where the restore paths on load pass false.
            await ApplyAuthenticatedSessionAsync(auth, true);
        }, LoginMessage);
    }

    private async void LogoutButton_Click(object sender, RoutedEventArgs e)
    {
        // The timers stop before teardown so no poll fires against a session that is being
        // cleared.
        NotificationTimer.Stop();
        GameRequestTimer.Stop();
        VlanPollTimer.Stop();
        isAppRequestOpen = false;
        VlanSessionState = new AccessStatus();
        UpdateSubscriptionPanel();
        UpdateContinueButton();
        NotificationCenterPanel.Visibility = Visibility.Collapsed;
        try
        {
            if (discordConnected)
            {
                await StopVpnAsync(false);
            }

            await RunDiagnosisAsync(false);
            await TunnelManager.StopTunnelWithLockAsync();
            await CheckServicesAsync();
        }
        catch
        {
            // If any teardown step throws, the remaining steps are skipped but the service status
            // is still re-checked.
            await CheckServicesAsync();
        }

        // Deleting the saved session files keeps the next start from restoring this account.
        SessionStore.DeleteSessionFiles();
        activityDetails = null;
        shopCategory = null;
        rewardsApi = null;
        isQuestsLoaded = false;
        isConnected = false;
        isDownloadMode = false;
        LoginPasswordBox.Password = string.Empty;
        LoginMessage.Text = localizer.SignedOutMessage;
        DashboardShell.Visibility = Visibility.Collapsed;
        AuthShell.Visibility = Visibility.Visible;
    }

    private async void MainWindow_Closed(object sender, EventArgs e)
    {
        isClosingToTray = true;
        // Detached before the tunnel is stopped below, so OnTunnelExited is not called for that
        // stop.
        TunnelManager.TunnelProcessExited -= OnTunnelExited;
        if (trayIcon is not null)
        {
            trayIcon.Visible = false;
            trayIcon.Dispose();
            trayIcon = null;
        }

        try
        {
            // Routing failures are swallowed so the tunnel teardown below still runs.
            await ShutdownRoutingAsync();
        }
        catch
        {
        }

        try
        {
            await RunDiagnosisAsync(false);
            await TunnelManager.StopTunnelWithLockAsync();
            await CheckServicesAsync();
        }
        catch
        {
            await CheckServicesAsync();
        }

        FileLogger.LogWarning(StringTable.TextAt10921(), StringTable.Bgu(), null, null);
    }

    private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
        ProxyController.ClearOwnProxyValue();
        await StartSessionAsync();
        MaybeShowEngineChoice();
        if (AppEntries.Count > 0)
        {
            RefreshRememberedApps();
        }

        if (App.ForceVisibleStartup)
        {
            ShowInTaskbar = true;
            WindowState = WindowState.Normal;
            // RegisterWithApp is queued at ApplicationIdle, so it runs after the dispatcher's
            // pending work.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(RegisterWithApp));
        }

        try
        {
            // When elevated, the server is not queried and isFirstRun is used as the availability
            // flag.
            var apiAvailable = isElevated ? isFirstRun : await ApiClient.IsServerAvailableAsync(default);
            ApiStatusText.Text = apiAvailable ? StringTable.ahn() : StringTable.aho();
            ApiStatusDot.Fill = new SolidColorBrush(apiAvailable
                ? Color.FromRgb(63, 185, 80)
                : Color.FromRgb(248, 81, 73));
            if (!apiAvailable)
            {
                return;
            }

            // The elevated path restores from vlanApi through StopSessionAsync and never reads the
            // saved session file.
            if (isElevated)
            {
                if (vlanApi is not null && !isVlanOwner)
                {
                    await StopSessionAsync();
                }
                return;
            }

            SessionCredentials credentials = await SessionStore.LoadSessionAsync();
            if (credentials is null || string.IsNullOrWhiteSpace(credentials.RefreshToken))
            {
                return;
            }

            try
            {
                ApiStatusText.Text = StringTable.ahp();
                // The refresh call returns a new token pair, and the new refresh token is saved
                // together with the stored user.
                SessionTokens tokens = await ApiClient.RefreshTokenAsync(credentials.RefreshToken, default);
                var auth = new AuthResponse
                {
                    AccessToken = tokens.AccessToken,
                    RefreshToken = tokens.RefreshToken,
                    User = credentials.User
                };
                shopCategory = auth.RefreshToken;
                await SessionStore.SaveSessionAsync(auth.RefreshToken, auth.User);
                await ApplyAuthenticatedSessionAsync(auth, false);
                ApiStatusText.Text = StringTable.ahn();
            }
            catch (ApiException ex) when (ex.StatusCode == 401)
            {
                // A 401 deletes the saved files so a rejected token is not retried on the next
                // start. Other errors fall to the outer catch, which shows the unavailable status.
                SessionStore.DeleteSessionFiles();
                ApiStatusText.Text = StringTable.ahn();
            }
        }
        catch
        {
            ApiStatusText.Text = StringTable.aho();
            ApiStatusDot.Fill = ThemeBrushes.Danger;
        }
    }

    private async void StatusTickTimer_Tick(object sender, EventArgs e)
    {
        if (!isLobbyBusy)
        {
            return;
        }

        // The timer is stopped while the ping runs so ticks cannot overlap. It restarts only if
        // the lobby is still busy, with an interval of RetryLimit seconds; for example, a
        // RetryLimit of 5 gives 5 s.
        StatusTickTimer.Stop();
        try
        {
            await PerformPingAsync();
        }
        finally
        {
            if (isLobbyBusy)
            {
                StatusTickTimer.Interval = TimeSpan.FromSeconds(RetryLimit);
                StatusTickTimer.Start();
            }
        }
    }

    public async Task StartSessionAsync()
    {
        if (!settingsLoaded)
        {
            // The flag is set before the await, so a later call skips the settings load. The
            // cached catalog is reloaded on every call.
            settingsLoaded = true;
            settings = await SettingsStore.LoadAsync();
            ApplyAccentColor(settings.AccentColor);
            ApplySettingsToUi();
        }

        await LoadCachedCatalogAsync();
    }

    public async Task StopSessionAsync()
    {
        if (vlanApi is null || isVlanOwner)
        {
            return;
        }

        // Set before the await so a second call returns early. It stays true even when applying
        // the session fails.
        isVlanOwner = true;
        try
        {
            await ApplyAuthenticatedSessionAsync(vlanApi, false);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.asv(), "auth.session_restore_failed", ex, null, null);
            DashboardShell.Visibility = Visibility.Collapsed;
            AuthShell.Visibility = Visibility.Visible;
        }
    }

    private async void HandleWindowClosed(object? sender, EventArgs e)
    {
        await SendHeartbeatAsync();
    }

    private async void OnServerRefreshTick(object? sender, EventArgs e)
    {
        await RefreshNotificationsAsync(true);
    }

    private async void OnSidebarUpdated(object? sender, EventArgs e)
    {
        await ReloadGameAppRequestsAsync();
    }

    private async void OnDisplayUpdated(object? sender, EventArgs e)
    {
        await RefreshLobbyStatusAsync();
    }

    private async void PcTweakToggle_Click(object sender, RoutedEventArgs e)
    {
        PcTweakToggle_Changed(sender, e);
    }

    private async void PcBoostSettings_Changed(object sender, RoutedEventArgs e)
    {
        // While isRewardsLoaded is true, the checkbox change is not saved.
        if (isRewardsLoaded)
        {
            return;
        }

        // Both settings follow the one checkbox, and an indeterminate state counts as false.
        settings.AutoRamCleanOnConnect = AutoRamCleanCheckBox.IsChecked.GetValueOrDefault();
        settings.RamCleanerAutomationEnabled = settings.AutoRamCleanOnConnect;
        await SettingsStore.SaveAsync(settings);
    }
}
