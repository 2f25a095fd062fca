using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ApiClient;
using ApiModels;
using App.Models;
using Resources;

namespace Nordevio.Client;

public partial class MainWindow
{
    private async void OnEnableVlanClick(object sender, RoutedEventArgs e)
    {
        await EnableVlanAsync(true);
        await SaveSettingsAsync2();
    }

    private async void OnVlanNavClick(object sender, RoutedEventArgs e)
    {
        ShowOnlyPage(VlanPage);
        SelectNavButton(VlanNavButton);
        if (clockTimer == null)
        {
            clockTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            clockTimer.Tick += OnRefreshRequestedAsync;
            clockTimer.Start();
        }
        SetSearchBoxTags();
        if (!isPasswordVisible) { isPasswordVisible = true; Localizer.Changed += QueueChartRedraw; }
        FilterGameList();
        if (!isLoginFormVisible) { isLoginFormVisible = true; await RunStartupChecksAsync(); }
        await SaveSettingsAsync2();
    }

    private async void OnStopPollingClick(object sender, MouseButtonEventArgs e)
    {
        linkPollTimer?.Stop();
        await SaveSettingsAsync2();
    }

    private async void OnRefreshRequestedAsync(object? sender, EventArgs e)
    {
        if (queuedRequest != null)
        {
            VlanLobbyTimeText.Text = (DateTime.UtcNow - sessionStartTime).ToString(StringTable.GO());
            return;
        }
        if (VlanPage.Visibility != Visibility.Visible) return;
        if (--TimeoutSeconds > 0)
        {
            VlanRefreshText.Text = Localizer.TranslateText(StringTable.aDs()) + StringTable.TextAt7070() + TimeoutSeconds + StringTable.da();
            return;
        }
        await SaveSettingsAsync2();
    }

    private async Task ApplyMemberActionAsync(string mode, LobbyMember member)
    {
        if (isSteamLinked || queuedRequest == null || string.IsNullOrWhiteSpace(activityDetails)) return;
        if (mode == StringTable.fk()
            ? MessageBoxHelper.Show(string.Format(Localizer.TranslateText(StringTable.adu()), (object)member.Username), StringTable.eY(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes
            : mode == StringTable.fi()
                ? MessageBoxHelper.Show(string.Format(Localizer.TranslateText(StringTable.adv()), (object)member.Username), StringTable.eY(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes
                : MessageBoxHelper.Show(string.Format(Localizer.TranslateText(StringTable.adt()), (object)member.Username), StringTable.eY(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes) return;

        isSteamLinked = true;
        try
        {
            LobbyDetails? details = mode == StringTable.fk()
                ? await ApiClient.D(activityDetails, member.MemberId, default)
                : mode == StringTable.fi()
                    ? await ApiClient.d(activityDetails, member.MemberId, default)
                    : await ApiClient.c(activityDetails, member.MemberId, default);
            if (details != null && queuedRequest != null) { queuedRequest = details; RenderLobbyDetails(); }
        }
        catch (ApiException ex) { ShowErrorMessage2(GetErrorMessage(ex.ErrorCode)); }
        catch (Exception ex) { FileLogger.LogWarning(StringTable.BfJ(), StringTable.GetString6460(), ex.GetType().Name, null); ShowErrorMessage2(Localizer.TranslateText(StringTable.fg())); }
        finally { isSteamLinked = false; }
    }

    private async void OnPublicToggleClick(object sender, RoutedEventArgs e)
    {
        if (queuedRequest == null || string.IsNullOrWhiteSpace(activityDetails)) return;
        var isPublic = VlanPublicToggle.IsChecked ?? false;
        try
        {
            LobbyDetails? details = await ApiClient.A(activityDetails, isPublic, default);
            if (details != null && queuedRequest != null) { queuedRequest = details; RenderLobbyDetails(); }
        }
        catch (Exception ex)
        {
            VlanPublicToggle.IsChecked = !isPublic;
            ShowErrorMessage2(ex is ApiException apiException ? GetErrorMessage(apiException.ErrorCode) : Localizer.TranslateText(StringTable.fg()));
        }
    }

    private async void OnRefreshClick(object sender, MouseButtonEventArgs e)
    {
        await SaveSettingsAsync2();
    }

    private async void OnLobbyActionClick(object sender, RoutedEventArgs e)
    {
        if (queuedRequest == null || string.IsNullOrWhiteSpace(activityDetails)) return;
        if (MessageBoxHelper.Show(Localizer.TranslateText(StringTable.adK()), StringTable.eY(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes) return;

        try
        {
            LobbyDetails? details = await ApiClient.J(activityDetails, default);
            if (details != null && queuedRequest != null) { queuedRequest = details; RenderLobbyDetails(); }
        }
        catch (Exception ex) { ShowErrorMessage2(ex is ApiException apiException ? GetErrorMessage(apiException.ErrorCode) : Localizer.TranslateText(StringTable.fg())); }
    }

    private async void OnJoinClick(object sender, RoutedEventArgs e)
    {
        var lookup = new RemoteLookupByName { Owner = this };
        if (sender is not FrameworkElement element || (lookup.Name3 = element.Tag as string) == null) return;
        await RunConnection(lookup.LookupByName, false, false);
    }

    private async void OnRemoveBanClick(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement element || element.Tag is not string userId || string.IsNullOrWhiteSpace(activityDetails)) return;
        var filter = new EntryFilter2 { UserId = userId };
        try
        {
            await ApiClient.E(activityDetails, filter.UserId, default);
            BanEntries.RemoveAll(filter.HasUserId);
            RefreshVlanBanList();
        }
        catch (Exception ex)
        {
            FileLogger.LogWarning(StringTable.BfJ(), StringTable.GetString6461(), ex.GetType().Name, null);
            ShowErrorMessage2(Localizer.TranslateText(StringTable.fg()));
        }
    }

    private async Task DelayForSystemStartupAsync()
    {
        if (isShuttingDown) return;
        long uptime = Environment.TickCount64;
        if (uptime >= 45000L)
        {
            isShuttingDown = true;
            return;
        }
        int delay = (int)Math.Min(45000L - uptime, 20000L);
        isShuttingDown = true;
        if (delay <= 0) return;
        FileLogger.LogWarning(StringTable.LoadCachedString744(), StringTable.GetString6475(), $"{StringTable.GetString6476()}{uptime}{StringTable.GetString6477()}{delay}", null);
        SetConnectProgress(0, StringTable.aiH(), 0);
        try
        {
            await Task.Delay(delay);
        }
        catch
        {
        }
    }
}
