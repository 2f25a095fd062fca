/*
 * Drives the server picker and the game and app selection page of the main window.
 * RefreshServerView rebuilds the server picker's visuals from the mode flag, the chosen region and
 * the search text, and each picker handler changes that state before calling it last. On the game
 * side, DownloadSnapshot holds every game and DownloadEntries the filtered, ordered list on
 * screen. AppEntries holds the apps, InstalledApps the ones on screen, and LogLines the process
 * names of the selected apps. The Sync methods reorder the shown lists in place. Selection, pins,
 * auto-added apps and the last game go into settings and are saved through
 * SettingsStore.SaveAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ApiClient;
using ApiModels;
using App.Applications;
using Resources;
using Nordevio.Client.Controls;

namespace Nordevio.Client
{
    public partial class MainWindow
    {
        /// <summary>
        /// Region key the user drilled into in manual mode; null means the region list is shown.
        /// Both mode switches and the back button reset it to null.
        /// </summary>
        private string? vlanLobbyName;
        /// <summary>
        /// While true, ServerRegionListBox_SelectionChanged ignores every selection change.
        /// </summary>
        private bool isVlanRefreshing;
        /// <summary>
        /// While false, UpdateContinueButton keeps the continue button disabled whatever is
        /// selected.
        /// </summary>
        private bool isAppRequestOpen;
        private bool isClaimAllRunning;
        /// <summary>
        /// Guard set by RestoreLastGame while it changes the combo selection in code.
        /// GameComboBox_SelectionChanged then only updates the header and skips clearing search,
        /// auto-adding apps and saving.
        /// </summary>
        private bool isAutoStartEnabled;
        /// <summary>
        /// Re-entrancy guard so the two mirrored app search boxes do not keep setting each other's
        /// text.
        /// </summary>
        private bool isWowLinked;
        /// <summary>
        /// Set when SaveScrollAndSelection captured a scroll offset. RestoreLastGame then queues
        /// RestoreScrollPosition, which clears it, so each saved offset is restored once.
        /// </summary>
        private bool isMinimized;
        /// <summary>
        /// Vertical offset of the ScrollViewer inside VisibleGamesListBox, saved for
        /// RestoreScrollPosition.
        /// </summary>
        private double scrollOffset;
        /// <summary>
        /// Reset to null when the selected game is deselected by clicking it again.
        /// </summary>
        private string? notificationTitle;

        /// <summary>
        /// Immutable row pairing a key and display name with an app flag, its process names and an
        /// optional icon.
        /// </summary>
        private sealed record ServerItem(string Key, string Name, bool IsApp, IReadOnlyList<string> Processes, ImageSource? Icon);

        /// <summary>
        /// Recomputes every server-picker visual from ShowAdvanced, vlanLobbyName and
        /// PendingCredential, so it must run after those change. Example: manual mode, region "x"
        /// chosen, empty search gives the server list, a back button reading the translated "x"
        /// upper-cased, and the gp hint.
        /// </summary>
        private void RefreshServerView()
        {
            ApplyLayoutDirection();

            // FindResource throws if a key is missing, so these three brush resources must exist
            // in the window's resource scope.
            Brush accent = (Brush)FindResource(StringTable.TextAt7511());
            Brush accentSofter = (Brush)FindResource(StringTable.TextAt8526());
            Brush accentSoft = (Brush)FindResource(StringTable.TextAt8657());

            // Mode cards: the selected one gets the accent brush.
            ServerModeAutoCard.BorderBrush = ShowAdvanced ? accent : accentSofter;
            // ShowAdvanced true marks the auto card as chosen (1.5 border, accent ring, dot
            // shown). The manual card mirrors it. Hidden rather than Collapsed keeps the dot's
            // space so the cards do not change size.
            ServerModeAutoCard.BorderThickness = new Thickness(ShowAdvanced ? 1.5 : 1.0);
            ServerModeAutoRing.Stroke = ShowAdvanced ? accent : accentSoft;
            ServerModeAutoDot.Visibility = ShowAdvanced ? Visibility.Visible : Visibility.Hidden;

            ServerModeManualCard.BorderBrush = ShowAdvanced ? accentSofter : accent;
            ServerModeManualCard.BorderThickness = new Thickness(ShowAdvanced ? 1.0 : 1.5);
            ServerModeManualRing.Stroke = ShowAdvanced ? accentSoft : accent;
            ServerModeManualDot.Visibility = ShowAdvanced ? Visibility.Hidden : Visibility.Visible;

            // List toggle between regions and servers, based on mode + selected region.
            bool searching = PendingCredential.Trim().Length > 0;
            // In manual mode any non-blank search shows servers even with no region chosen.
            // Example: ShowAdvanced false, vlanLobbyName null, search "ab" gives showServers true.
            // Auto mode always keeps the region list.
            bool showServers = !ShowAdvanced && (vlanLobbyName != null || searching);
            ServerRegionListBox.Visibility = showServers ? Visibility.Collapsed : Visibility.Visible;
            ServersListBox.Visibility = showServers ? Visibility.Visible : Visibility.Collapsed;
            ServerListHeaderRow.Visibility = showServers ? Visibility.Visible : Visibility.Collapsed;

            // The back button only makes sense while browsing one region. An active search
            // replaces the region view, so it is hidden then.
            bool manualInRegion = !ShowAdvanced && vlanLobbyName != null && !searching;
            ServerRegionBackButton.Visibility = manualInRegion ? Visibility.Visible : Visibility.Collapsed;
            if (manualInRegion)
            {
                ServerRegionBackButton.Content = Localizer.TranslateText(vlanLobbyName).ToUpperInvariant();
            }

            // The hint disappears as soon as there is search text. Its wording depends on whether
            // a manual-mode region is open.
            ServerSearchHint.Visibility = searching ? Visibility.Collapsed : Visibility.Visible;
            ServerSearchHint.Text = Localizer.TranslateText(ShowAdvanced || vlanLobbyName == null ? StringTable.gQ() : StringTable.gp());
        }

        /// <summary>
        /// Does nothing if auto mode is already on. Otherwise it drops any region drill-down, then
        /// rebuilds regions, servers and the view in that order so the view reads fresh lists.
        /// </summary>
        private void ServerModeAutoCard_Click(object sender, MouseButtonEventArgs e)
        {
            if (ShowAdvanced) return;
            ShowAdvanced = true;
            vlanLobbyName = null;
            RebuildRegionList();
            RefreshServerList();
            RefreshServerView();
        }

        /// <summary>
        /// Counterpart of the auto card: does nothing when already in manual mode, otherwise it
        /// resets the region and refreshes in the same order.
        /// </summary>
        private void ServerModeManualCard_Click(object sender, MouseButtonEventArgs e)
        {
            if (!ShowAdvanced) return;
            ShowAdvanced = false;
            vlanLobbyName = null;
            RebuildRegionList();
            RefreshServerList();
            RefreshServerView();
        }

        private void ServerRegionListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips changes made while the list is being refreshed, and selections that are not a
            // region, such as a cleared selection giving null.
            if (isVlanRefreshing || ServerRegionListBox.SelectedItem is not global::Tunnel.ServerListItem region) return;

            // In auto mode a region click only records its key as PendingUsername. In manual mode
            // it opens that region's servers instead.
            if (ShowAdvanced)
            {
                PendingUsername = region.Key;
            }
            else
            {
                vlanLobbyName = region.Key;
                RefreshServerList();
                RefreshServerView();
            }
        }

        /// <summary>
        /// Leaves the opened region and goes back to the full region list.
        /// </summary>
        private void ServerRegionBackButton_Click(object sender, RoutedEventArgs e)
        {
            vlanLobbyName = null;
            RebuildRegionList();
            RefreshServerList();
            RefreshServerView();
        }

        /// <summary>
        /// Null text becomes empty so the Trim in RefreshServerView cannot fail. All three
        /// refreshes run because the search affects regions, servers and the view.
        /// </summary>
        private void ServerSearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            PendingCredential = ServerSearchTextBox.Text ?? string.Empty;
            RebuildRegionList();
            RefreshServerList();
            RefreshServerView();
        }

        /// <summary>
        /// A WPF element can have only one logical parent, so both elements are first removed from
        /// any Panel holding them. Assigning them to the picker while still attached would throw.
        /// Only Panel parents are detached.
        /// </summary>
        private static void SetPickerContent(
            ServerPicker picker, FrameworkElement top, FrameworkElement list)
        {
            (top.Parent as Panel)?.Children.Remove(top);
            (list.Parent as Panel)?.Children.Remove(list);
            picker.TopContent = top;
            picker.ServerContent = list;
        }

        /// <summary>
        /// Returns false with no side effects when isVlanTimerRunning is false. Otherwise it sets
        /// isConsoleLocked and, if a button was given, disables it and shows the gq text on it.
        /// </summary>
        private bool BeginButtonAction(Button? sourceButton)
        {
            if (!isVlanTimerRunning)
            {
                return false;
            }

            isConsoleLocked = true;

            if (sourceButton != null)
            {
                sourceButton.IsEnabled = false;
                sourceButton.Content = StringTable.gq();
            }

            return true;
        }

        private void OnPlaceholderClick(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Ignores events before the window has loaded. The header name and icon update even during
        /// RestoreLastGame; everything after the isAutoStartEnabled check runs only for user-driven
        /// changes.
        /// </summary>
        private async void GameComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }

            SelectedGameNameText.Text = (GameComboBox.SelectedItem as GameInfo)?.Name ?? string.Empty;
            SelectedGameIconImage.Source = (GameComboBox.SelectedItem as GameInfo)?.IconImage;

            if (isAutoStartEnabled)
            {
                return;
            }

            if (GameComboBox is not null)
            {
                GameSearchTextBox.Text = string.Empty;
                GameSearchResultsListBox.Visibility = Visibility.Collapsed;
                // Stores the chosen game's id, or empty when nothing is selected, so
                // RestoreLastGame can find it next time.
                settings.LastSelectedGameId = (GameComboBox.SelectedItem as GameInfo)?.Id ?? string.Empty;
                // Undoes the previous game's auto-added apps before adding the new game's, so
                // going from game A to B drops A's apps but keeps the ones the user picked by
                // hand.
                ClearAutoAddedApps();
                if (settings.AutoAddLinkedApps && GameComboBox.SelectedItem is GameInfo chosenGame)
                {
                    SelectGameApps(chosenGame);
                }
                // The continue button is updated only after the awaited save completes.
                await SettingsStore.SaveAsync(settings);
            }

            UpdateContinueButton();
        }

        /// <summary>
        /// Selects every app whose Id appears in the game's linked list (case-insensitive) and
        /// records each one as auto-added so ClearAutoAddedApps can undo it. Selection stops at 5
        /// apps in total; the rest are counted. Example: 4 selected and 3 linked unselected apps:
        /// the first is selected, the other two give overflow 2.
        /// </summary>
        private void SelectGameApps(GameInfo game)
        {
            if (game.LinkedApplicationIds is not { Count: > 0 } linked)
            {
                return;
            }

            int overflow = 0;
            foreach (Application2 app in AppEntries.Where(app => linked.Contains(app.Id, StringComparer.OrdinalIgnoreCase)))
            {
                // Counted again on every pass because the previous pass may have selected an app.
                var selectedApps = AppEntries.Count(candidate => candidate.IsSelected);
                if (selectedApps >= 5)
                {
                    overflow++;
                    continue;
                }

                app.IsSelected = true;
                // Records each id only once, compared case-insensitively.
                if (!settings.AutoAddedAppIds.Contains(app.Id, StringComparer.OrdinalIgnoreCase))
                {
                    settings.AutoAddedAppIds.Add(app.Id);
                }
            }

            if (overflow > 0)
            {
                // The message puts the skipped count and the limit 5 between two table strings.
                MessageBoxHelper.Show(
                    $"{overflow}{StringTable.gR()}5{StringTable.gr()}",
                    StringTable.TextAt624(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Information,
                    null);
            }

            // Rebuilds LogLines from scratch as the union of process names of all selected apps.
            // Duplicates are dropped case-insensitively, keeping the first spelling.
            LogLines.Clear();
            foreach (Application2 app in AppEntries.Where(group => group.IsSelected))
            {
                foreach (string processName in app.Processes)
                {
                    if (!LogLines.Contains(processName, StringComparer.OrdinalIgnoreCase))
                        LogLines.Add(processName);
                }
            }

            // Both app lists re-render from their items so the new IsSelected values show.
            AppsListBox.Items.Refresh();
            DownloadAppsListBox.Items.Refresh();
            UpdateAppCounts();
        }

        /// <summary>
        /// Does nothing unless RememberApplications is on. Each app is then selected if any of its
        /// process names is in settings.SelectedApplications, and deselected otherwise; the 5-app
        /// limit is not checked here.
        /// </summary>
        private void RefreshRememberedApps()
        {
            if (!settings.RememberApplications)
            {
                return;
            }

            LogLines.Clear();
            foreach (Application2 app in AppEntries)
            {
                app.IsSelected = app.Processes.Any(IsApplicationSelected);

                if (app.IsSelected)
                {
                    foreach (string processName in app.Processes)
                    {
                        if (!LogLines.Contains(processName, StringComparer.OrdinalIgnoreCase))
                            LogLines.Add(processName);
                    }
                }
            }

            AppsListBox.Items.Refresh();
            DownloadAppsListBox.Items.Refresh();

            UpdateAppCounts();
        }

        /// <summary>
        /// Toggles the app bound to the clicked card Border. Adding is refused with a message once
        /// 5 apps are selected; removing is always allowed.
        /// </summary>
        private async void ApplicationCard_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Border)?.DataContext is not Application2 app)
            {
                return;
            }

            var wasSelected = app.IsSelected;

            if (!wasSelected)
            {
                var selectedApps = AppEntries.Count(candidate => candidate.IsSelected);
                if (selectedApps >= 5)
                {
                    MessageBoxHelper.ShowTitled(StringTable.gS(), StringTable.TextAt624(), Window.GetWindow(this));
                    return;
                }
            }

            app.IsSelected = !wasSelected;

            // A deselected app is no longer recorded as auto-added, so a later game change does
            // not treat it as one.
            if (wasSelected)
            {
                settings.AutoAddedAppIds.RemoveAll(entry =>
                    string.Equals(entry, app.Id, StringComparison.OrdinalIgnoreCase));
            }

            foreach (string processName in app.Processes)
            {
                if (!app.IsSelected)
                {
                    // Removes every case-insensitive match. The ToList snapshot is needed because
                    // removing from LogLines while enumerating it would throw.
                    LogLines.Where(entry => string.Equals(entry, processName, StringComparison.OrdinalIgnoreCase)).ToList().ForEach(entry => LogLines.Remove(entry));
                    continue;
                }

                if (!LogLines.Contains(processName, StringComparer.OrdinalIgnoreCase))
                {
                    LogLines.Add(processName);
                }
            }

            AppsListBox.Items.Refresh();
            DownloadAppsListBox.Items.Refresh();

            UpdateAppCounts();
            // The game list is rebuilt after the app change, and the current game is selected
            // again through RefreshGameList's match.
            RefreshGameList();
        }

        /// <summary>
        /// Checks run in priority order: no open request disables it with the gS text, then VPN
        /// unavailable disables it with the gs text. Otherwise it shows gT and is enabled when a
        /// game or at least one app is selected. It returns early while the button field is null.
        /// </summary>
        private void UpdateContinueButton()
        {
            if (ContinueToServerButton is null)
            {
                return;
            }

            if (!isAppRequestOpen)
            {
                ContinueToServerButton.IsEnabled = false;
                ContinueToServerButton.Content = StringTable.gS();
                return;
            }

            if (!VlanSessionState.CanUseVpn)
            {
                ContinueToServerButton.IsEnabled = false;
                ContinueToServerButton.Content = StringTable.gs();
                return;
            }

            ContinueToServerButton.Content = StringTable.gT();

            bool hasSelectedGame = GameComboBox?.SelectedItem is GameInfo;
            bool hasSelectedApps = AppEntries.Any(app => app.IsSelected);
            ContinueToServerButton.IsEnabled = hasSelectedGame || hasSelectedApps;
        }

        /// <summary>
        /// Writes the selected-app count to both counters (the download one only if present). It
        /// then re-evaluates the continue button, since app selection is one of its conditions.
        /// </summary>
        private void UpdateAppCounts()
        {
            List<Application2> selectedApps = AppEntries.Where(app => app.IsSelected).ToList();
            AppCountNumberText.Text = selectedApps.Count.ToString();
            if (DownloadAppCountNumberText is not null)
            {
                DownloadAppCountNumberText.Text = selectedApps.Count.ToString();
            }
            UpdateContinueButton();
        }

        /// <summary>
        /// Does nothing when there are no games. Visibility is read before RefreshGameList because
        /// that call collapses the results list; the list is then flipped relative to its earlier
        /// state.
        /// </summary>
        private void ToggleSearchResults(object sender, MouseButtonEventArgs e)
        {
            if (DownloadSnapshot.Count == 0)
            {
                return;
            }
            bool wasVisible = GameSearchResultsListBox.Visibility == Visibility.Visible;
            RefreshGameList();
            GameSearchResultsListBox.Visibility =
                wasVisible
                    ? Visibility.Collapsed
                    : Visibility.Visible;
        }

        /// <summary>
        /// The placeholder shows only while the text is blank or whitespace.
        /// </summary>
        private void GameSearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            GameSearchPlaceholder.Visibility = string.IsNullOrWhiteSpace(GameSearchTextBox.Text)
                ? Visibility.Visible
                : Visibility.Collapsed;
            RefreshGameList();
        }

        /// <summary>
        /// Filters DownloadSnapshot by the trimmed search with MatchesSearch, puts pinned games
        /// first, then orders by GetSortOrder. It syncs the result into DownloadEntries and then
        /// tries to select the previous game again, by Id when it has one or else by DisplayName.
        /// If the filter removed it, no selection is restored here.
        /// </summary>
        private void RefreshGameList()
        {
            if (GameComboBox == null)
            {
                return;
            }

            string searchText = GameSearchTextBox?.Text?.Trim() ?? string.Empty;
            var currentSelection = GameComboBox.SelectedItem as GameInfo;
            IEnumerable<GameInfo> filtered = DownloadSnapshot;
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                filtered = filtered.Where(app => app.MatchesSearch(searchText));
            }

            // OrderBy is stable, so ties keep snapshot order. Example: pinned B, unpinned A and C
            // gives B first, then A and C by GetSortOrder.
            var orderedGames = filtered
                .OrderByDescending(g => g.IsPinned)
                .ThenBy(g => g.GetSortOrder(searchText))
                .ToList();

            SyncGameItems(orderedGames);

            GameComboBox.ItemsSource = orderedGames;
            GameSearchResultsListBox.ItemsSource = DownloadEntries;
            VisibleGamesListBox.ItemsSource = DownloadEntries;
            GameSearchResultsListBox.Visibility = Visibility.Collapsed;

            if (currentSelection != null)
            {
                var matched = orderedGames.FirstOrDefault(app =>
                    (!string.IsNullOrEmpty(currentSelection.Id) && app.Id == currentSelection.Id) ||
                    app.DisplayName == currentSelection.DisplayName);

                if (matched != null)
                {
                    GameComboBox.SelectedItem = matched;
                    VisibleGamesListBox.SelectedItem = matched;
                }
            }
        }

        /// <summary>
        /// Makes DownloadEntries match desired, by reference identity, by editing it in place
        /// rather than replacing it. Example: [A,B,C] to desired [C,A]: B is removed giving [A,C];
        /// at i=0 C is found at 1 and moved to 0 giving [C,A]; at i=1 A already matches.
        /// </summary>
        private void SyncGameItems(IReadOnlyList<GameInfo> desired)
        {
            var desiredSet = new HashSet<GameInfo>(desired, ReferenceEqualityComparer.Instance);

            // Remove items no longer needed
            for (int i = DownloadEntries.Count - 1; i >= 0; i--)
            {
                if (!desiredSet.Contains(DownloadEntries[i]))
                    DownloadEntries.RemoveAt(i);
            }

            // Move/insert to match desired order
            for (int i = 0; i < desired.Count; i++)
            {
                var item = desired[i];
                // Positions before i already match desired, so the search for the item starts at
                // i+1.
                if (i < DownloadEntries.Count && ReferenceEquals(DownloadEntries[i], item))
                    continue;

                int oldIndex = -1;
                for (int j = i + 1; j < DownloadEntries.Count; j++)
                {
                    if (ReferenceEquals(DownloadEntries[j], item))
                    {
                        oldIndex = j;
                        break;
                    }
                }

                // An item not found is new since the last sync and is inserted at its target
                // position.
                if (oldIndex >= 0)
                    DownloadEntries.Move(oldIndex, i);
                else
                    DownloadEntries.Insert(i, item);
            }

            // Drops leftovers past the desired length, such as a second copy of a reference the
            // first pass kept.
            while (DownloadEntries.Count > desired.Count)
            {
                DownloadEntries.RemoveAt(DownloadEntries.Count - 1);
            }
        }

        /// <summary>
        /// Creates and stores an empty pinned-id list if settings has none, then sets each game's
        /// IsPinned with a case-insensitive id lookup.
        /// </summary>
        private void UpdatePinnedGames()
        {
            var pinnedIds = new HashSet<string>(
                settings.PinnedGameIds ??= new List<string>(), StringComparer.OrdinalIgnoreCase);

            foreach (var game in DownloadSnapshot)
            {
                game.IsPinned = pinnedIds.Contains(game.Id);
            }
        }

        /// <summary>
        /// Flips the game's pin and adds or removes its id in settings. The click is marked handled
        /// so it stops bubbling to ancestors. The list is reordered before the settings are saved.
        /// </summary>
        private async void GamePinButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.Tag is not GameInfo game)
            {
                return;
            }

            var pinnedIds = settings.PinnedGameIds ??= new List<string>();
            bool shouldBePinned = !game.IsPinned;
            game.IsPinned = shouldBePinned;

            bool existsInPinned = pinnedIds.Contains(game.Id);
            if (shouldBePinned && !existsInPinned)
                pinnedIds.Add(game.Id);
            else if (!shouldBePinned && existsInPinned)
                pinnedIds.Remove(game.Id);

            e.Handled = true;
            RefreshGameList();
            await SettingsStore.SaveAsync(settings);
        }

        /// <summary>
        /// Shared by both app search boxes. Setting the other box's Text raises its TextChanged,
        /// which re-enters here and returns at once because the flag is set. The finally clears the
        /// flag even on error, and RefreshAppList runs once, after the guard is released.
        /// </summary>
        private void AppSearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isWowLinked || sender is not TextBox changedTextBox)
            {
                return;
            }

            isWowLinked = true;
            try
            {
                var companionTextBox = ReferenceEquals(changedTextBox, AppSearchTextBox)
                    ? DownloadAppSearchTextBox
                    : AppSearchTextBox;
                if (companionTextBox is not null && companionTextBox.Text != changedTextBox.Text)
                {
                    companionTextBox.Text = changedTextBox.Text;
                }

                Visibility placeholderVisibility = string.IsNullOrWhiteSpace(changedTextBox.Text)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                if (AppSearchPlaceholder is not null)
                {
                    AppSearchPlaceholder.Visibility = placeholderVisibility;
                }
                if (DownloadAppSearchPlaceholder is not null)
                {
                    DownloadAppSearchPlaceholder.Visibility = placeholderVisibility;
                }
            }
            finally
            {
                isWowLinked = false;
            }

            RefreshAppList();
        }

        /// <summary>
        /// Same filter and order as RefreshGameList, applied to AppEntries and synced into
        /// InstalledApps. No selection is restored here. Both boxes hold the same text, so reading
        /// AppSearchTextBox is enough.
        /// </summary>
        private void RefreshAppList()
        {
            string searchText = AppSearchTextBox?.Text?.Trim() ?? string.Empty;
            IEnumerable<Application2> filtered = AppEntries;
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                filtered = filtered.Where(app => app.MatchesSearch(searchText));
            }

            var ordered = filtered
                .OrderByDescending(a => a.IsPinned)
                .ThenBy(a => a.GetSortOrder(searchText))
                .ToList();

            SyncAppItems(ordered);
        }

        /// <summary>
        /// Same in-place remove, move or insert, and trim algorithm as SyncGameItems, applied to
        /// InstalledApps.
        /// </summary>
        private void SyncAppItems(IReadOnlyList<Application2> desired)
        {
            var desiredSet = new HashSet<Application2>(desired, ReferenceEqualityComparer.Instance);

            for (int i = InstalledApps.Count - 1; i >= 0; i--)
            {
                if (!desiredSet.Contains(InstalledApps[i]))
                    InstalledApps.RemoveAt(i);
            }

            for (int i = 0; i < desired.Count; i++)
            {
                var item = desired[i];
                if (i < InstalledApps.Count && ReferenceEquals(InstalledApps[i], item))
                    continue;

                int oldIndex = -1;
                for (int j = i + 1; j < InstalledApps.Count; j++)
                {
                    if (ReferenceEquals(InstalledApps[j], item))
                    {
                        oldIndex = j;
                        break;
                    }
                }

                if (oldIndex >= 0)
                    InstalledApps.Move(oldIndex, i);
                else
                    InstalledApps.Insert(i, item);
            }

            while (InstalledApps.Count > desired.Count)
            {
                InstalledApps.RemoveAt(InstalledApps.Count - 1);
            }
        }

        /// <summary>
        /// Creates and stores an empty pinned-app list if missing, then sets each app's IsPinned
        /// with a case-insensitive id lookup.
        /// </summary>
        private void UpdatePinnedApps()
        {
            var pinnedIds = new HashSet<string>(
                settings.PinnedAppIds ??= new List<string>(), StringComparer.OrdinalIgnoreCase);

            foreach (var app in AppEntries)
            {
                app.IsPinned = pinnedIds.Contains(app.Id);
            }
        }

        /// <summary>
        /// Flips the app's pin and updates the id list. The click is marked handled so it does not
        /// bubble, and the list is reordered before the save.
        /// </summary>
        private async void AppPinButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.Tag is not Application2 app)
            {
                return;
            }

            var pinnedIds = settings.PinnedAppIds ??= new List<string>();
            bool shouldBePinned = !app.IsPinned;
            app.IsPinned = shouldBePinned;

            bool existsInPinned = pinnedIds.Contains(app.Id);
            if (shouldBePinned && !existsInPinned)
                pinnedIds.Add(app.Id);
            else if (!shouldBePinned && existsInPinned)
                pinnedIds.Remove(app.Id);

            e.Handled = true;
            RefreshAppList();
            await SettingsStore.SaveAsync(settings);
        }

        /// <summary>
        /// Depth-first search that checks each child before going into its subtree, returning the
        /// first match. It returns null for a null parent or when no descendant matches, for
        /// example before the template is applied.
        /// </summary>
        private static T? FindVisualChild<T>(DependencyObject? parent)
            where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(parent); index++)
            {
                var child = VisualTreeHelper.GetChild(parent, index);
                if (child is T typed)
                {
                    return typed;
                }

                var nested = FindVisualChild<T>(child);
                if (nested != null)
                {
                    return nested;
                }
            }

            return null;
        }

        /// <summary>
        /// Records the list's scroll offset, setting isMinimized as the marker only when a
        /// ScrollViewer was found. The chosen game id is written to settings in memory; nothing is
        /// saved here.
        /// </summary>
        private void SaveScrollAndSelection()
        {
            var scrollViewer = FindVisualChild<ScrollViewer>(VisibleGamesListBox);
            if (scrollViewer != null)
            {
                scrollOffset = scrollViewer.VerticalOffset;
                isMinimized = true;
            }

            if (GameComboBox.SelectedItem is GameInfo selectedGame)
            {
                settings.LastSelectedGameId = selectedGame.Id;
            }
        }

        /// <summary>
        /// Runs only while HomePage is visible. The combo is pointed at the full snapshot so the
        /// saved game can be selected even if a filter would hide it. The guard keeps its
        /// SelectionChanged from clearing apps or saving.
        /// </summary>
        private void RestoreLastGame()
        {
            if (HomePage.Visibility != Visibility.Visible)
            {
                return;
            }

            isAutoStartEnabled = true;
            try
            {
                if (!string.IsNullOrWhiteSpace(settings.LastSelectedGameId))
                {
                    var selectedGame = DownloadSnapshot.FirstOrDefault(IsLastSelectedGame);
                    if (selectedGame != null)
                    {
                        GameComboBox.ItemsSource = DownloadSnapshot;
                        GameComboBox.SelectedItem = selectedGame;

                        // DownloadEntries holds the same references as the snapshot, so reference
                        // equality finds the displayed item.
                        var matched = DownloadEntries.FirstOrDefault(app => app == selectedGame);
                        if (matched != null)
                        {
                            VisibleGamesListBox.SelectedItem = matched;
                        }
                    }
                }
            }
            finally
            {
                isAutoStartEnabled = false;
            }

            if (!isMinimized)
            {
                return;
            }

            // Deferred to Loaded priority so it runs after layout, when the ScrollViewer and its
            // extent exist.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(RestoreScrollPosition));
        }

        private void RestoreScrollPosition()
        {
            // Clears the marker first, so a saved offset is applied only once.
            isMinimized = false;
            FindVisualChild<ScrollViewer>(VisibleGamesListBox)?.ScrollToVerticalOffset(scrollOffset);
        }

        private bool IsLastSelectedGame(GameInfo game)
        {
            return string.Equals(game.Id, settings.LastSelectedGameId, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Case-insensitive check of a process name against the saved selection list.
        /// </summary>
        private bool IsApplicationSelected(string processName)
        {
            return settings.SelectedApplications.Contains(processName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Walks visual parents starting with the element itself and returns the first T whose Name
        /// matches. A null or blank name accepts any T.
        /// </summary>
        private static T? FindAncestor<T>(DependencyObject? child, string? name = null)
            where T : FrameworkElement
        {
            for (var current = child; current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is T typed &&
                    (string.IsNullOrWhiteSpace(name) || typed.Name == name))
                {
                    return typed;
                }
            }

            return null;
        }

        /// <summary>
        /// Clicking the game that is already selected deselects it. Clicks inside a Button named by
        /// the gt entry are left alone. Otherwise the clicked ListBoxItem is found and, if it is
        /// already selected, the event is handled so normal selection does not run. All game
        /// selection state is then cleared.
        /// </summary>
        private void VisibleGamesListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var originalSource = e.OriginalSource as DependencyObject;
            if (FindAncestor<Button>(originalSource, StringTable.gt()) is not null)
            {
                return;
            }

            var clickedItem = ItemsControl.ContainerFromElement(VisibleGamesListBox, originalSource)
                as ListBoxItem;
            if (clickedItem is not { IsSelected: true })
            {
                return;
            }

            e.Handled = true;
            notificationTitle = null;
            VisibleGamesListBox.SelectedItem = null;
            GameComboBox.SelectedItem = null;
            SelectedGameIconImage.Source = null;
            SelectedGameNameText.Text = string.Empty;
            settings.LastSelectedGameId = string.Empty;
            ClearAutoAddedApps();
            // The save is started and the method goes on without waiting for it.
            SettingsStore.SaveAsync(settings);
            UpdateContinueButton();
        }

        /// <summary>
        /// Deselects every app recorded as auto-added, empties that record and rebuilds LogLines
        /// from the apps still selected. With an empty record it returns at once, leaving
        /// everything unchanged.
        /// </summary>
        private void ClearAutoAddedApps()
        {
            List<string> autoAddedAppIds = settings.AutoAddedAppIds;
            if (autoAddedAppIds.Count == 0)
            {
                return;
            }

            foreach (Application2 app in AppEntries.Where(app =>
                autoAddedAppIds.Contains(app.Id, StringComparer.OrdinalIgnoreCase)))
            {
                app.IsSelected = false;
            }

            autoAddedAppIds.Clear();

            LogLines.Clear();
            foreach (Application2 app in AppEntries.Where(group => group.IsSelected))
            {
                foreach (string processName in app.Processes)
                {
                    if (!LogLines.Contains(processName, StringComparer.OrdinalIgnoreCase))
                        LogLines.Add(processName);
                }
            }

            // When remembering is on, the saved selection becomes a copy of the rebuilt process
            // list, so later LogLines edits do not change it.
            if (settings.RememberApplications)
            {
                settings.SelectedApplications = LogLines.ToList();
            }

            AppsListBox.Items.Refresh();
            DownloadAppsListBox.Items.Refresh();
            UpdateAppCounts();

            if (ConnectedAppsList is not null)
            {
                // A snapshot list of the selected apps, so this list does not follow later
                // selection changes.
                ConnectedAppsList.ItemsSource = AppEntries.Where(app => app.IsSelected).ToList();
            }
        }

        /// <summary>
        /// Mirrors a pick in the visible game list into the combo, using the full snapshot as
        /// source so the game is present. A cleared selection is ignored. The combo's own handler
        /// then runs the full selection flow.
        /// </summary>
        private void VisibleGamesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (VisibleGamesListBox.SelectedItem is not GameInfo selectedGame)
            {
                return;
            }

            var matched = DownloadSnapshot.FirstOrDefault(app => app == selectedGame);
            if (matched == null)
            {
                return;
            }

            GameComboBox.ItemsSource = DownloadSnapshot;
            GameComboBox.SelectedItem = matched;
        }

        /// <summary>
        /// Like the visible-list handler, but it also clears the search and hides the results.
        /// Resetting SelectedItem to null lets the same game be picked again; that reset re-enters
        /// here and returns at the first check.
        /// </summary>
        private void GameSearchResultsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (GameSearchResultsListBox.SelectedItem is not GameInfo selectedGame)
            {
                return;
            }

            var matched = DownloadSnapshot.FirstOrDefault(app => app == selectedGame);
            if (matched == null)
            {
                return;
            }

            GameComboBox.ItemsSource = DownloadSnapshot;
            GameComboBox.SelectedItem = matched;
            GameSearchTextBox.Text = string.Empty;
            GameSearchResultsListBox.Visibility = Visibility.Collapsed;
            GameSearchResultsListBox.SelectedItem = null;
        }
    }
}
