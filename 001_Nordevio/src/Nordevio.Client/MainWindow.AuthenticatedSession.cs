/*
 * Applies a successful sign-in to the window: it registers the device, keeps the access token,
 * refresh token and user in fields, can persist the session, fills the profile labels, runs the
 * refresh steps, and then swaps the auth shell for the dashboard and starts the polling timers.
 * Later calls read activityDetails as the access token, and the token and lobby refreshers return
 * early when it is blank. The connection token is cached in referralCode with its expiry in
 * NotificationCutoff, and the button handlers branch on isConnected, discordConnected and
 * isPaused.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ApiModels;
using ApiClient;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    private async Task ApplyAuthenticatedSessionAsync(AuthResponse response, bool persistAuth)
    {
        var deviceId = DeviceIdentity.ComputeDeviceId();
        var machineName = Environment.MachineName;
        FileLogger.LogWarning(StringTable.asv(), StringTable.BfG(), null, null);
        // Registration happens before any token is stored, so if it throws, no session fields are
        // set and the auth shell stays visible.
        _ = await ApiClient.RegisterDeviceAsync(response.AccessToken, deviceId, machineName, default(CancellationToken));

        FileLogger.LogWarning(StringTable.asv(), StringTable.Bfg(), null, null);
        activityDetails = response.AccessToken;
        shopCategory = response.RefreshToken;
        rewardsApi = response.User;
        if (persistAuth)
        {
            await SessionStore.SaveSessionAsync(response.RefreshToken, response.User);
            FileLogger.LogWarning(StringTable.asv(), StringTable.BfH(), null, null);
        }

        SidebarUsernameText.Text = response.User.Username;
        // The initial is the first character upper-cased, so "alice" gives "A"; a blank or
        // whitespace name gives "?".
        var initial = string.IsNullOrWhiteSpace(response.User.Username)
            ? "?"
            : response.User.Username[..1].ToUpperInvariant();
        SidebarUserInitialText.Text = initial;
        ProfileInitialText.Text = initial;
        ProfileUsernameText.Text = response.User.Username;
        ProfileEmailText.Text = response.User.Email;
        ProfileDeviceText.Text = machineName;

        await RefreshAccessStatusAsync();
        FileLogger.LogWarning(StringTable.asv(), StringTable.Bfh(), null, null);
        LoadCachedCatalogAsync(true);
        RefreshWireSockStatus();
        await SaveSettingsAsync();
        await RefreshStatisticsAsync();
        FileLogger.LogWarning(StringTable.asv(), StringTable.BfI(), null, null);
        // The dashboard appears only after the access, settings and statistics steps finish, and
        // the timers start only after startup data and notifications load.
        AuthShell.Visibility = Visibility.Collapsed;
        DashboardShell.Visibility = Visibility.Visible;
        ShowOnlyPage(HomePage);
        SelectNavButton(HomeNavButton);
        await LoadStartupDataAsync();
        await RefreshNotificationsAsync(true);
        NotificationTimer.Start();
        GameRequestTimer.Start();
        VlanPollTimer.Start();
        isQuestsLoaded = true;
        ScheduleDiagnosticsCheck();
    }

    private async Task RefreshStatisticsAsync()
    {
        // All three tasks run at once, and WhenAll rethrows if any of them fails; the connection
        // token refresh catches its own errors.
        await Task.WhenAll(SaveReportAsync(), LoadAccountsAsync(), RefreshConnectionTokenAsync(true));
    }

    private async Task RefreshConnectionTokenAsync(bool forceRefresh)
    {
        if (string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        // The cached token is reused unless a refresh is forced, the token is missing, or less
        // than one minute of validity remains.
        if (!forceRefresh && !string.IsNullOrWhiteSpace(referralCode) &&
            NotificationCutoff > DateTimeOffset.UtcNow.AddMinutes(1))
        {
            return;
        }

        // While a tunnel is connected, the token and ISP label are left unchanged.
        if (isConnected)
        {
            return;
        }

        try
        {
            // The call is cancelled after four seconds, and the catch below keeps the previous
            // token, expiry and label.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(4));
            var tokenResponse = await ApiClient.GetConnectionTokenAsync(activityDetails, timeout.Token);
            referralCode = string.IsNullOrWhiteSpace(tokenResponse.Token) ? null : tokenResponse.Token;
            // The lifetime has a floor of 60 seconds: ExpiresInSeconds of 30 gives an expiry 60 s
            // from now, and 3600 gives one hour. Under the one-minute check above, a 60-second
            // token is fetched again on the next call.
            NotificationCutoff = DateTimeOffset.UtcNow.AddSeconds(Math.Max(60, tokenResponse.ExpiresInSeconds));
            networkLabel = string.IsNullOrWhiteSpace(tokenResponse.Isp?.Name) ? null : tokenResponse.Isp.Name;
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.asx(), StringTable.Bfi(), ex, null, null);
        }
    }

    private async void ChangeServerButton_Click(object sender, RoutedEventArgs e)
    {
        // When the Discord engine is selected and connected but no tunnel is up, the handler goes
        // back to home instead of opening the server list.
        if (discordConnected && !isConnected && IsDiscordEngineSelected())
        {
            ShowHomeAndRefresh();
            return;
        }

        isConnectButtonActive = isConnected;
        HomePage.Visibility = Visibility.Collapsed;
        ConnectingPage.Visibility = Visibility.Collapsed;
        ConnectedPage.Visibility = Visibility.Collapsed;
        ServerPage.Visibility = Visibility.Visible;
        UpdateConnectButton();
        SelectNavButton(HomeNavButton);
        await RefreshServerListAsync(false);
    }

    private async Task RefreshLobbyStatusAsync()
    {
        if (string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        try
        {
            // The snapshot shows whether the lobby changed during the await, so the server result
            // is applied only if the same lobby is still shown.
            var shownLobby = queuedRequest;
            var lobby = await ApiClient.GetCurrentLobby(activityDetails, default(CancellationToken));
            if (shownLobby != null && shownLobby == queuedRequest)
            {
                if (lobby == null)
                {
                    await LeaveLobbyAsync(false);
                }
                else
                {
                    queuedRequest = lobby;
                    RenderLobbyDetails();
                }
            }
            else if (shownLobby == null && lobby != null)
            {
                // The server reports a lobby that the window does not show, so the client leaves
                // it on the server.
                await ApiClient.LeaveLobbyAsync(activityDetails, default(CancellationToken));
            }
        }
        catch (Exception ex)
        {
            FileLogger.LogWarning(StringTable.BfJ(), StringTable.Bfj(), ex.GetType().Name, null);
        }
    }

    private async void CloseWindowButton_Click(object sender, RoutedEventArgs e)
    {
        if (settings.MinimizeToTray)
        {
            MinimizeToTrayIcon();
            return;
        }

        await ConfirmAndExitAsync();
    }

    private async void ConnectedDisconnectButton_Click(object sender, RoutedEventArgs e)
    {
        // A paused session shuts down routing at once, with no confirmation.
        if (isPaused)
        {
            await ShutdownRoutingAsync();
            return;
        }

        if (discordConnected)
        {
            if (MessageBoxHelper.Show(StringTable.aij(), StringTable.dW(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) == MessageBoxResult.Yes)
            {
                await LoadDashboardAsync();
            }

            return;
        }

        if (MessageBoxHelper.Show(StringTable.aij(), StringTable.dW(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes)
        {
            return;
        }

        // The button is disabled so a second click cannot start a parallel disconnect, and the
        // finally block turns it back on even after a failure.
        ConnectedDisconnectButton.IsEnabled = false;
        try
        {
            // The download-mode flag is read here because it is cleared below, and it decides
            // which page to show afterward.
            var resumeDownloads = isDownloadMode;
            isClosingToTray = true;
            var report = await RunDiagnosisAsync(false);
            ResetConnectedState();
            await TunnelManager.StopTunnelWithLockAsync();
            await CheckServicesAsync();
            await PresenceClient.ClearPresenceAsync();
            isConnected = false;
            isDownloadMode = false;
            isConnectButtonActive = false;
            UpdateConnectButton();
            SetConnectionStatus(StringTable.aBC(), ThemePalette.MutedHex, StringTable.aeL());
            // The session report is shown only when the user is not going back to downloads.
            if (report != null && !resumeDownloads)
            {
                ShowSessionReport(report, null);
            }

            if (resumeDownloads)
            {
                ShowOnlyPage(DownloadPage);
                SelectNavButton(DownloadNavButton);
            }
            else
            {
                ShowHomeAndRefresh();
            }
        }
        catch (Exception ex)
        {
            MessageBoxHelper.Show(ex.Message, StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Error, null);
        }
        finally
        {
            ConnectedDisconnectButton.IsEnabled = true;
        }
    }
}
