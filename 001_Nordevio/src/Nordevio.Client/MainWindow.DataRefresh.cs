/*
 * Refreshes the main window's data from the API and redraws the matching UI: the coin balance, the
 * server list, the access status, the connection stats and the VLAN lobbies. Nearly every method
 * returns early when activityDetails is blank, because that value is passed to each API call.
 * ServerSnapshot carries measured latency, jitter and packet loss across list refreshes. On a 401,
 * RefreshAccessStatusAsync hands off to RefreshDataAsync, which renews the session or logs out.
 * The reinstall handler first builds a report and ends the active session, then stops the tunnel,
 * reinstalls, and picks a message from the installer exit code and the detected install state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ApiModels;
using ApiClient;
using App.Applications;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    private async Task SaveReportAsync()
    {
        // Nothing is fetched until there is a value to call with and the balance text block
        // exists; fetch errors are only logged, so the old balance stays on screen.
        if (string.IsNullOrWhiteSpace(activityDetails) || TopCoinBalanceText == null) return;
        try
        {
            var profile = await ApiClient.GetAchievementsAsync(activityDetails);
            var val = $"{profile.Wallet.Balance.ToString(StringTable.BalanceNumberFormat())}{StringTable.CoinSuffix()}";
            TopCoinBalanceText.Text = Localize(val);
        }
        catch (Exception ex) { FileLogger.LogEventInformation(StringTable.MainLogCategory(), StringTable.GetString6219(), ex, null, null); }
    }
    private async Task RefreshServerListAsync(bool isSilent)
    {
        if (string.IsNullOrWhiteSpace(activityDetails)) return;
        // Measured metrics are captured before the list is replaced, keyed case-insensitively, so
        // a server measured at 40 ms under id "de-1" keeps that value if the fresh list returns it
        // as "DE-1".
        var measuredById = ServerSnapshot.ToDictionary(
            server => server.Id,
            server => (server.LatencyMs, server.JitterMs, server.PacketLossPercent),
            StringComparer.OrdinalIgnoreCase);
        var result = await FetchCachedAsync<List<RouteEntry>>(StringTable.EngineListKey(), FetchEngineListAsync);
        // On a failed or null fetch the existing snapshot is left untouched, because Clear only
        // runs after a usable result.
        if (!result.Success || result.Value == null) return;

        ImageCache.RestoreFromCache(StringTable.EngineListKey(), result.Value);
        ServerSnapshot.Clear();
        foreach (var s in result.Value)
        {
            // Servers with no earlier measurement keep whatever metrics came with the fetched
            // entry.
            if (measuredById.TryGetValue(s.Id, out var value))
            {
                s.LatencyMs = value.LatencyMs;
                s.JitterMs = value.JitterMs;
                s.PacketLossPercent = value.PacketLossPercent;
            }
            ServerSnapshot.Add(s);
        }

        // These three refreshes read the rebuilt ServerSnapshot, so they must run after the loop.
        RefreshServerCountryFilter();
        RefreshServerList();
        RefreshDownloadServers();
        FileLogger.LogWarning(StringTable.MainLogCategory(), StringTable.GetString6220(), $"{StringTable.LoadedServersPrefix()}{ServerSnapshot.Count}{StringTable.GetString6221()}{isSilent}", null);

        // A silent refresh stops after updating the lists and skips the balance, route submission,
        // network scores and user counts.
        if (isSilent) return;
        await SaveReportAsync();
        SubmitRouteLists();
        // Scores and user counts are fetched at the same time, and this method completes only when
        // both finish.
        await Task.WhenAll(ApplyNetworkScoresAsync(), RefreshServerUsersAsync());
    }
    private async Task RefreshAccessStatusAsync()
    {
        if (string.IsNullOrWhiteSpace(activityDetails))
        {
            isAppRequestOpen = false;
            UpdateSubscriptionPanel();
            UpdateContinueButton();
            return;
        }

        var unauthorized = false;
        try
        {
            VlanSessionState = await LoadSubscriptionAsync();
            isAppRequestOpen = true;
        }
        catch (ApiException ex) when (ex.StatusCode == 401)
        {
            unauthorized = true;
        }
        catch (Exception)
        {
            // Other failures keep the previous VlanSessionState. The panel is only redrawn when no
            // load has succeeded yet, and the method still ends with the updates below.
            if (!isAppRequestOpen) UpdateSubscriptionPanel();
        }

        if (unauthorized)
        {
            // While connected or downloading, the session is not renewed, because RefreshDataAsync
            // may log out; the error is logged and the panels are left as they are.
            if (isConnected || isDownloadMode)
            {
                FileLogger.LogError(StringTable.AccessLogCategory(), StringTable.GetString6222(), null, null);
                return;
            }
            await RefreshDataAsync();
            return;
        }

        UpdateSubscriptionPanel();
        UpdateContinueButton();
    }
    private Task<AccessStatus> LoadSubscriptionAsync()
    {
        // No cancellation token is supplied here, so this call has no timeout of its own.
        return ApiClient.GetAccessAsync(activityDetails!, default);
    }

    private async Task RefreshDataAsync()
    {
        // If the session cannot be renewed, the logout handler is invoked directly, ending the
        // refresh.
        if (!await RefreshSessionAsync())
        {
            LogoutButton_Click(this, new RoutedEventArgs());
            return;
        }

        // Failures to reload the subscription are swallowed, and the panels are still updated from
        // whatever state remains.
        try
        {
            VlanSessionState = await LoadSubscriptionAsync();
            isAppRequestOpen = true;
        }
        catch (Exception)
        {
        }

        UpdateSubscriptionPanel();
        UpdateContinueButton();
    }

    private async Task RefreshStatsAsync()
    {
        if (!isConnected || string.IsNullOrWhiteSpace(activityDetails)) return;
        try
        {
            // The settings call is capped at 4 seconds; a timeout or any error leaves
            // packetLossValue unchanged.
            using var timeoutSource = new CancellationTokenSource(TimeSpan.FromSeconds(4));
            var settings = await ApiClient.GetSettingsAsync(activityDetails, timeoutSource.Token);
            // A negative value from the server is clamped to 0.
            packetLossValue = Math.Max(0d, settings.TrafficLimitMbps);
        }
        catch
        {
        }
    }
    private async Task RefreshVlanLobbiesAsync()
    {
        // The countdown resets to 60 seconds and its label is rewritten before the blank check, so
        // it restarts even when nothing is fetched.
        TimeoutSeconds = 60;
        VlanRefreshText.Text = $"{Localizer.TranslateText(StringTable.RefreshInTextKey())}{StringTable.TextAt7070()}{TimeoutSeconds}{StringTable.SecondsSuffix()}";
        if (string.IsNullOrWhiteSpace(activityDetails)) return;
        try
        {
            // If this throws, ConfigEntries keeps the previous list, and that list is still
            // redrawn below.
            ConfigEntries = await ApiClient.GetLobbiesAsync(activityDetails, VlanLobbySearchBox.Text);
        }
        catch (Exception ex)
        {
            FileLogger.LogWarning(StringTable.VlanLogCategory(), StringTable.GetString6223(), ex.GetType().Name, null);
        }
        RefreshVlanLobbyList();
    }
    private void RefreshVlanLobbyList()
    {
        // The list is rebuilt from scratch on every call, so old rows and their Click handlers are
        // dropped with the cleared children.
        VlanLobbyList.Children.Clear();
        VlanLobbyCountText.Text = ConfigEntries.Count.ToString();
        VlanLobbyEmptyText.Visibility = ConfigEntries.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        foreach (var lobby in ConfigEntries)
        {
            var grid = new Grid { Height = 48.0 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var text = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            // The game name comes from DownloadSnapshot when a matching id is found; otherwise the
            // raw GameId is shown.
            text.Children.Add(new TextBlock { Text = DownloadSnapshot.FirstOrDefault(game => game.Id == lobby.GameId)?.Name ?? lobby.GameId, FontWeight = FontWeights.SemiBold, Foreground = Brushes.White });
            text.Children.Add(new TextBlock { Text = $"{lobby.Owner} · {lobby.Members}/{lobby.Capacity}", FontSize = 10.5, Foreground = ThemeBrushes.Muted });
            grid.Children.Add(text);
            // Tag carries the lobby id for OnJoinClick. The button is disabled when the lobby is
            // full, e.g. 4 members of a capacity of 4.
            var join = new Button { Content = Localizer.TranslateText("Join"), Tag = lobby.Id, IsEnabled = lobby.Members < lobby.Capacity, VerticalAlignment = VerticalAlignment.Center };
            join.Click += OnJoinClick;
            Grid.SetColumn(join, 1);
            grid.Children.Add(join);
            VlanLobbyList.Children.Add(new Border { BorderBrush = ThemeBrushes.Border, BorderThickness = new Thickness(0.0, 1.0, 0.0, 0.0), Child = grid });
        }
    }

    private async Task<SessionReport?> RunDiagnosisAsync(bool awaitUpload)
    {
        // The report is built before the session is ended, because ending it stops
        // DiagnosticsTimer and clears the session id.
        var report = TrafficMonitor.BuildReport();
        await EndActiveSessionAsync();
        if (report != null)
        {
            lastReport = report;
            // The upload starts right away but is awaited only on request; the reinstall path
            // passes false, so the upload runs alongside the reinstall.
            var upload = SubmitReportAsync(report);
            if (awaitUpload)
            {
                await upload;
            }
        }

        return report;
    }

    private async void ReinstallWireSockButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Anything other than Yes cancels the action before any UI state changes.
            if (MessageBoxHelper.Show(StringTable.GetString6224(), StringTable.WireSockReinstallTitle(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes) return;

            WireSockStatusText.Text = StringTable.ReinstallingStatusText();
            WireSockStatusDetailText.Text = StringTable.ReinstallingDetailText();
            WireSockStatusDot.Fill = ThemeBrushes.Warning;

            // Order matters here: the session is ended and reported, then the tunnel is stopped,
            // and only then is the driver reinstalled.
            await RunDiagnosisAsync(false);
            await TunnelManager.StopTunnelWithLockAsync();
            var exitCode = await RemovalTasks.DownloadAndInstallAsync();
            RefreshWireSockStatus();
            var status = RemovalTasks.GetInstallStatus();

            // 1641 and 3010 are the Windows Installer codes for a restart that was started or is
            // required. A clean exit with the SDK present but no adapter gets the same restart
            // warning.
            var restartRequired = exitCode == 1641 || exitCode == 3010;
            if (restartRequired || exitCode == 0 && status.SdkFound && !status.AdapterFound)
            {
                MessageBoxHelper.Show(StringTable.GetString6225(), StringTable.TextAt10256(), MessageBoxButton.OK, MessageBoxImage.Warning, null);
            }
            else if (exitCode == 0 && status.SdkFound)
            {
                // A version string is appended only when the install status reports one.
                var version = string.IsNullOrWhiteSpace(status.Version) ? StringTable.UnknownVersionText() : string.Concat(StringTable.GetString6226(), status.Version);
                MessageBoxHelper.Show(string.Concat(StringTable.GetString6227(), version), StringTable.TextAt10256(), MessageBoxButton.OK, MessageBoxImage.Information, null);
            }
            else if (exitCode == 0)
            {
                MessageBoxHelper.Show(StringTable.InstallNotDetectedMessage(), StringTable.TextAt10256(), MessageBoxButton.OK, MessageBoxImage.Warning, null);
            }
            else
            {
                MessageBoxHelper.Show($"{StringTable.GetString6228()}{exitCode}{StringTable.ExitCodeSuffix()}", StringTable.TextAt10256(), MessageBoxButton.OK, MessageBoxImage.Warning, null);
            }
        }
        catch (Win32Exception)
        {
            // A Win32Exception is reported to the user as a declined elevation prompt.
            MessageBoxHelper.Show(StringTable.ElevationDeclinedMessage(), StringTable.TextAt10256(), MessageBoxButton.OK, MessageBoxImage.Warning, null);
        }
        catch (Exception ex)
        {
            MessageBoxHelper.Show(ex.Message, StringTable.TextAt10256(), MessageBoxButton.OK, MessageBoxImage.Error, null);
        }
    }
    private async Task EndActiveSessionAsync()
    {
        DiagnosticsTimer.Stop();
        // The session id is read and cleared before the API call, so a second call cannot end the
        // same session again; the timer is stopped even when there is no session.
        var sessionId = lastToastMessage;
        lastToastMessage = null;
        if (string.IsNullOrWhiteSpace(sessionId) || string.IsNullOrWhiteSpace(activityDetails)) return;
        try
        {
            // Ending the session is capped at 3 seconds, and a failure is only logged with the
            // exception type name.
            using var timeoutSource = new CancellationTokenSource(TimeSpan.FromSeconds(3));
            await ApiClient.EndSessionAsync(activityDetails, sessionId, timeoutSource.Token);
            FileLogger.LogWarning(StringTable.LoadCachedString744(), StringTable.GetString6229(), null, null);
        }
        catch (Exception ex)
        {
            FileLogger.LogError(StringTable.LoadCachedString744(), StringTable.GetString6230(), StringTable.TextAt12339() + ex.GetType().Name, null);
        }
    }
}
