/*
 * Runs the LAN-lobby page of the main window: browsing and refreshing lobbies, the create and
 * connect forms, and managing the lobby the user is in. The lobby the user is in is held in
 * queuedRequest, and RenderLobbyDetails redraws the lobby panel from it. A one-second
 * DispatcherTimer drives either an elapsed-time display inside a lobby or a countdown to the next
 * list refresh. Owner actions (kick, ban, transfer, visibility, code renewal) call the API with
 * activityDetails and swap in the returned LobbyDetails only if the user is still in a lobby. A
 * set of bool fields act as run-once or in-progress guards.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Models;
using App.Multimedia;
using Resources;

namespace Nordevio.Client;

public partial class MainWindow
{
    /// <summary>
    /// Created on the first visit to the page and never replaced, so its Tick handler is attached
    /// once.
    /// </summary>
    private DispatcherTimer? clockTimer;
    private bool isLoginFormVisible;
    private bool isPasswordVisible;
    private bool isShuttingDown;
    private bool isSteamLinked;
    private DispatcherTimer? linkPollTimer;
    private LobbyDetails? queuedRequest;
    private DateTime sessionStartTime;

    private async void OnEnableVlanClick(object sender, RoutedEventArgs e)
    {
        await EnableVlanAsync(true);
        await RefreshVlanLobbiesAsync();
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
        // The flag makes sure the Localizer.Changed handler is attached once, however often the
        // page is opened.
        if (!isPasswordVisible) { isPasswordVisible = true; Localizer.Changed += QueueChartRedraw; }
        FilterGameList();
        // The lobby status is fetched only on the first visit; the lobby list below is refreshed
        // on every visit.
        if (!isLoginFormVisible) { isLoginFormVisible = true; await RefreshLobbyStatusAsync(); }
        await RefreshVlanLobbiesAsync();
    }

    private async void OnStopPollingClick(object? sender, EventArgs e)
    {
        linkPollTimer?.Stop();
        await RefreshVlanLobbiesAsync();
    }

    private async void OnRefreshRequestedAsync(object? sender, EventArgs e)
    {
        // While in a lobby, each tick only updates the time since sessionStartTime and skips the
        // refresh countdown.
        if (queuedRequest != null)
        {
            VlanLobbyTimeText.Text = (DateTime.UtcNow - sessionStartTime).ToString(StringTable.GO());
            return;
        }
        // Ticks do nothing while the page is hidden, so the countdown pauses rather than
        // refreshing in the background.
        if (VlanPage.Visibility != Visibility.Visible) return;
        // Decrements before testing, so a value of 3 shows 2 and then 1, and the list refreshes on
        // the third tick.
        if (--TimeoutSeconds > 0)
        {
            VlanRefreshText.Text = Localizer.TranslateText(StringTable.aDs()) + StringTable.TextAt7070() + TimeoutSeconds + StringTable.da();
            return;
        }
        await RefreshVlanLobbiesAsync();
    }

    private async Task ApplyMemberActionAsync(string mode, LobbyMember member)
    {
        // isSteamLinked is set for the length of the API call below, so a second member action is
        // ignored until the first finishes.
        if (isSteamLinked || queuedRequest == null || string.IsNullOrWhiteSpace(activityDetails)) return;
        // Picks the confirmation text by mode: fk and fi are the values the Kick and Ban buttons
        // pass, and any other mode gets the ownership-transfer prompt. Declining any prompt ends
        // the method.
        if (mode == StringTable.fk()
            ? MessageBoxHelper.Show(string.Format(Localizer.TranslateText(StringTable.adu()), (object)member.Username), StringTable.eY(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes
            : mode == StringTable.fi()
                ? MessageBoxHelper.Show(string.Format(Localizer.TranslateText(StringTable.adv()), (object)member.Username), StringTable.eY(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes
                : MessageBoxHelper.Show(string.Format(Localizer.TranslateText(StringTable.adt()), (object)member.Username), StringTable.eY(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes) return;

        isSteamLinked = true;
        try
        {
            LobbyDetails? details = mode == StringTable.fk()
                ? await ApiClient.KickLobbyMemberAsync(activityDetails, member.MemberId, default)
                : mode == StringTable.fi()
                    ? await ApiClient.BanLobbyMemberAsync(activityDetails, member.MemberId, default)
                    : await ApiClient.TransferLobbyOwnerAsync(activityDetails, member.MemberId, default);
            // The queuedRequest check drops the result if the user left the lobby while the call
            // was awaited.
            if (details != null && queuedRequest != null) { queuedRequest = details; RenderLobbyDetails(); }
        }
        catch (ApiException ex) { ShowErrorMessage2(GetErrorMessage(ex.ErrorCode)); }
        catch (Exception ex) { FileLogger.LogWarning(StringTable.BfJ(), StringTable.GetString6460(), ex.GetType().Name, null); ShowErrorMessage2(Localizer.TranslateText(StringTable.fg())); }
        finally { isSteamLinked = false; }
    }

    private async void OnSecondaryActionClick(object sender, RoutedEventArgs e)
    {
        if (queuedRequest == null || string.IsNullOrWhiteSpace(activityDetails)) return;
        var isPublic = VlanPublicToggle.IsChecked ?? false;
        try
        {
            LobbyDetails? details = await ApiClient.SetLobbyVisibility(activityDetails, isPublic, default);
            if (details != null && queuedRequest != null) { queuedRequest = details; RenderLobbyDetails(); }
        }
        catch (Exception ex)
        {
            // Reverts the toggle on failure so it matches the visibility the server still has.
            VlanPublicToggle.IsChecked = !isPublic;
            ShowErrorMessage2(ex is ApiException apiException ? GetErrorMessage(apiException.ErrorCode) : Localizer.TranslateText(StringTable.fg()));
        }
    }

    private async void OnActionButtonClickAsync(object sender, RoutedEventArgs e)
    {
        await RefreshVlanLobbiesAsync();
    }

    private async void OnPrimaryActionClick(object sender, RoutedEventArgs e)
    {
        if (queuedRequest == null || string.IsNullOrWhiteSpace(activityDetails)) return;
        if (MessageBoxHelper.Show(Localizer.TranslateText(StringTable.adK()), StringTable.eY(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes) return;

        try
        {
            LobbyDetails? details = await ApiClient.RenewLobbyCodeAsync(activityDetails, default);
            if (details != null && queuedRequest != null) { queuedRequest = details; RenderLobbyDetails(); }
        }
        catch (Exception ex) { ShowErrorMessage2(ex is ApiException apiException ? GetErrorMessage(apiException.ErrorCode) : Localizer.TranslateText(StringTable.fg())); }
    }

    private async void OnJoinClick(object sender, RoutedEventArgs e)
    {
        var lookup = new RemoteLookupByName { Owner = this };
        // Assigns the clicked element's Tag as the lobby id inside the condition; a missing or
        // non-string Tag stops here before any connection is attempted.
        if (sender is not FrameworkElement element || (lookup.LobbyId = element.Tag as string) == null) return;
        await RunConnection(lookup.LookupByName, false, false);
    }

    private async void OnRemoveBanClick(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement element || element.Tag is not string userId || string.IsNullOrWhiteSpace(activityDetails)) return;
        // The filter captures userId so HasUserId can serve as the RemoveAll predicate.
        var filter = new EntryFilter2 { UserId = userId };
        try
        {
            await ApiClient.UnbanLobbyMemberAsync(activityDetails, filter.UserId, default);
            // Local ban entries are removed only after the server call succeeds; on failure the
            // list stays unchanged.
            BanEntries.RemoveAll(filter.HasUserId);
            RefreshVlanBanList();
        }
        catch (Exception ex)
        {
            FileLogger.LogWarning(StringTable.BfJ(), StringTable.GetString6461(), ex.GetType().Name, null);
            ShowErrorMessage2(Localizer.TranslateText(StringTable.fg()));
        }
    }

    /// <summary>
    /// Environment.TickCount64 is milliseconds since the system started. Before 45 s of uptime,
    /// waits for the rest of that window, capped at 20 s: uptime 10000 gives min(35000, 20000) =
    /// 20000, uptime 30000 gives 15000. The flag is set before waiting, so this runs once for the
    /// window's lifetime.
    /// </summary>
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
            // Errors from the delay are swallowed so startup carries on without the wait.
            await Task.Delay(delay);
        }
        catch
        {
        }
    }

    private async Task EnableVlanAsync(bool enabled)
    {
        // The && short-circuits, so when enabled is false the DLL is not looked for. Browsing is
        // enabled only when a DLL path is found or installed.
        VlanBrowsePanel.IsEnabled = enabled && await WireGuardDownloader.LocateOrInstallDllAsync() != null;
    }

    private void FilterGameList()
    {
        // The search text is trimmed before filtering.
        var filter = new GameSearchFilter { Text = VlanGameSearchBox.Text.Trim() };
        VlanGameList.DisplayMemberPath = nameof(GameInfo.Name);
        VlanGameList.ItemsSource = DownloadSnapshot.Where(filter.NameContains).ToList();
    }

    /// <summary>
    /// Maps a server error code to an English message before translating it. A null or unknown code
    /// falls back to the generic message.
    /// </summary>
    private static string GetErrorMessage(string? code) => Localizer.TranslateText(code switch
    {
        "subscription_required" => "LAN lobbies need an active subscription.",
        "lobby_not_found" => "No lobby has this code.",
        "lobby_full" => "This lobby is full.",
        "banned" => "You cannot join this lobby.",
        "not_lobby_owner" => "Only the lobby owner can do this.",
        "invalid_capacity" => "Choose between 2 and 16 players.",
        "server_unavailable" => "This game has no LAN server right now.",
        _ => StringTable.fg()
    });

    private void ShowErrorMessage2(string message)
    {
        MessageBoxHelper.Show(message, StringTable.eY(), MessageBoxButton.OK, MessageBoxImage.Warning, null);
    }

    private void RenderLobbyDetails()
    {
        // Does nothing outside a lobby; the pattern copies queuedRequest into a local for the rest
        // of the method.
        if (queuedRequest is not { } lobby) return;
        var isOwner = lobby.OwnerId == rewardsApi?.Id;
        // Whether the code is revealed is stored as a bool in the code text's Tag; any value other
        // than true means hidden.
        var codeShown = VlanLobbyCodeText.Tag is true;
        VlanBrowsePanel.Visibility = Visibility.Collapsed;
        VlanBanPanel.Visibility = Visibility.Collapsed;
        VlanLobbyPanel.Visibility = Visibility.Visible;
        // Falls back to the raw GameId when the game is not in DownloadSnapshot.
        VlanLobbyTitleText.Text = DownloadSnapshot.FirstOrDefault(game => game.Id == lobby.GameId)?.Name ?? lobby.GameId;
        // Hidden codes show one bullet per character, so the length stays visible.
        VlanLobbyCodeText.Text = codeShown ? lobby.Code : new string('\u2022', lobby.Code.Length);
        VlanCodeEyeIcon.Text = codeShown ? "\uED1A" : "\uE7B3";
        VlanLobbyIpText.Text = activeDownload?.Address.Split('/')[0] ?? string.Empty;
        VlanOwnerTools.Visibility = isOwner ? Visibility.Visible : Visibility.Collapsed;
        VlanPublicToggle.IsChecked = lobby.IsPublic;
        VlanMemberCountText.Text = $"{lobby.Members.Count}/{lobby.Capacity}";
        // The alone message shows when the lobby has one member or none.
        VlanAloneText.Visibility = lobby.Members.Count <= 1 ? Visibility.Visible : Visibility.Collapsed;
        VlanMemberList.Children.Clear();
        foreach (var member in lobby.Members)
        {
            var row = new DockPanel { Margin = new Thickness(0, 4, 0, 4) };
            // An owner gets action buttons on every row except the owner's own.
            if (isOwner && member.MemberId != lobby.OwnerId)
            {
                foreach (var (mode, text) in new[] { (StringTable.fk(), "Kick"), (StringTable.fi(), "Ban"), ("transfer", "Make owner") })
                {
                    var button = new Button { Content = Localizer.TranslateText(text), Margin = new Thickness(6, 0, 0, 0) };
                    // Each button gets its own handler object holding its mode and member, so
                    // every row acts on the right member.
                    button.Click += new AsyncButtonHandler { Owner = this, MemberAction = mode, Member = member }.OnAsyncClick;
                    // Buttons dock right and are added before the name, so the name, as the last
                    // child, fills the remaining width.
                    DockPanel.SetDock(button, Dock.Right);
                    row.Children.Add(button);
                }
            }
            row.Children.Add(new TextBlock { Text = member.Username, Foreground = member.MemberId == lobby.OwnerId ? ThemeBrushes.Accent : ThemeBrushes.Text, VerticalAlignment = VerticalAlignment.Center });
            VlanMemberList.Children.Add(row);
        }
    }

    private void OnCodeEyeClick(object sender, RoutedEventArgs e)
    {
        // Flips the flag; because "is not true" is used, an unset Tag becomes true on the first
        // click.
        VlanLobbyCodeText.Tag = VlanLobbyCodeText.Tag is not true;
        RenderLobbyDetails();
    }

    private async void OnSettingsClickAsync(object sender, RoutedEventArgs e)
    {
        await LeaveLobbyAsync(true);
    }

    private void OnConnectModeClick(object sender, RoutedEventArgs e)
    {
        VlanConnectPanel.Visibility = Visibility.Visible;
        VlanCreatePanel.Visibility = Visibility.Collapsed;
        VlanModeConnectButton.Foreground = ThemeBrushes.Text;
        VlanModeCreateButton.Foreground = ThemeBrushes.Muted;
    }

    private void OnCreateModeClick(object sender, RoutedEventArgs e)
    {
        VlanConnectPanel.Visibility = Visibility.Collapsed;
        VlanCreatePanel.Visibility = Visibility.Visible;
        VlanModeConnectButton.Foreground = ThemeBrushes.Muted;
        VlanModeCreateButton.Foreground = ThemeBrushes.Text;
        FilterGameList();
    }

    private void OnLobbyCodeTextChanged(object sender, TextChangedEventArgs e)
    {
        // Keeps only letters and digits and uppercases them, so "ab-1" becomes "AB1".
        var code = new string(VlanCodeBox.Text.Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());
        if (code != VlanCodeBox.Text)
        {
            // Setting Text raises this handler again; that second pass finds the text already
            // clean and updates the error and button state.
            VlanCodeBox.Text = code;
            // Moves the caret to the end, because replacing the text would otherwise reset its
            // position.
            VlanCodeBox.CaretIndex = code.Length;
            return;
        }
        VlanConnectError.Visibility = Visibility.Collapsed;
        VlanConnectButton.IsEnabled = code.Length > 0;
    }

    private void OnLobbyCodeKeyDown(object sender, KeyEventArgs e)
    {
        // Enter connects only when the button is enabled, that is, when the cleaned code is not
        // empty.
        if (e.Key == Key.Enter && VlanConnectButton.IsEnabled)
        {
            ConnectToLobby(sender, e);
        }
    }

    private void OnGameSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        FilterGameList();
    }

    private void OnGameSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A cleared selection sets serverCatalog to null, which disables the create button.
        serverCatalog = VlanGameList.SelectedItem as GameInfo;
        VlanCreateButton.IsEnabled = serverCatalog != null;
    }

    private void OnCapacitySliderChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The slider value is truncated toward zero for display, so 7.9 shows as 7.
        VlanCapacityText.Text = ((int)e.NewValue).ToString();
    }
}
