/*
 * Loads the window's app and game catalogs from the API, with a disk cache as fallback, and
 * refills the bound collections while keeping the user's selections. It also refreshes per-server
 * network scores, per-server user counts and the notification list with its unread dot.
 * FetchCachedAsync is the shared fetch path: it tries the live fetch and writes the result to a
 * JSON file, or reads that file when the fetch throws, and reports the outcome as an
 * OperationResult. The flags isBalanceLoaded and isSubmitting stop catalog loads and notification
 * refreshes from overlapping. isCoinsRefreshing keeps the catalog warning from repeating until a
 * fully successful load clears it. Every await resumes on the captured context with
 * ConfigureAwait(true) because WPF controls are touched afterwards.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Markup;
using ApiClient;
using ApiModels;
using App.Applications;
using Resources;
using Nordevio.Client;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        private async Task LoadCachedCatalogAsync(bool shouldReload = false)
        {
            // Returns at once while a load is already running or when activityDetails is empty,
            // since FetchCachedAsync passes activityDetails to each fetch. The flag is cleared in
            // the finally block, so a failed load never blocks later calls.
            if (isBalanceLoaded || string.IsNullOrWhiteSpace(activityDetails)) return;
            isBalanceLoaded = true;
            try
            {
                // The selection is read before the lists are replaced, and falls back to the last
                // game id saved in settings when nothing is selected.
                var selectedGameId = (GameComboBox.SelectedItem as GameInfo)?.Id;
                if (string.IsNullOrWhiteSpace(selectedGameId)) selectedGameId = settings.LastSelectedGameId;
                // Selected ids are saved case-insensitively so the checkmarks can be reapplied to
                // the new objects that replace AppEntries.
                var selectedServerIds = AppEntries
                    .Where(static server => server.IsSelected)
                    .Select(static server => server.Id)
                    .ToHashSet(StringComparer.OrdinalIgnoreCase);
                // The server list is fetched only when the snapshot is empty and isBanListOpen is
                // false. It runs alongside the two catalog fetches.
                var serverBootstrapTask = ServerSnapshot.Count == 0 && !isBanListOpen ? RefreshServerListAsync(true) : Task.CompletedTask;
                // Both fetches start before either is awaited so they overlap. The apps result is
                // then applied first.
                var gamesDiskTask = FetchCachedAsync<List<GameInfo>>(StringTable.TextAt20420(), FetchServerDetailsAsync);
                var serversDiskTask = FetchCachedAsync<List<Application2>>(StringTable.AppsCacheKey(), FetchRelayListAsync);
                var cachedServers = await serversDiskTask.ConfigureAwait(true);
                if (cachedServers.Success && cachedServers.Value != null)
                {
                    ImageCache.RestoreFromCache(StringTable.AppsCacheKey(), cachedServers.Value);
                    AppEntries.Clear();
                    foreach (var server in cachedServers.Value)
                    {
                        if (selectedServerIds.Contains(server.Id)) server.IsSelected = true;
                        AppEntries.Add(server);
                    }
                    // shouldReload selects RefreshRememberedApps instead of RefreshAppLists. The
                    // pinned and visible lists are rebuilt after the collection is complete.
                    if (shouldReload) RefreshRememberedApps(); else RefreshAppLists();
                    UpdatePinnedApps();
                    RefreshAppList();
                    FileLogger.LogWarning(StringTable.MainLogCategory(), StringTable.AppsLoadedText(), $"{StringTable.CountLabelText()}{AppEntries.Count}", null);
                }
                var cachedGames = await gamesDiskTask.ConfigureAwait(true);
                if (cachedGames.Success && cachedGames.Value != null)
                {
                    ImageCache.RestoreFromCache(StringTable.TextAt20420(), cachedGames.Value);
                    DownloadSnapshot.Clear(); DownloadSnapshot.AddRange(cachedGames.Value);
                    UpdatePinnedGames(); RefreshGameList();
                    FileLogger.LogWarning(StringTable.MainLogCategory(), StringTable.GamesLoadedText(), $"{StringTable.CountLabelText()}{DownloadSnapshot.Count}", null);
                    if (!string.IsNullOrWhiteSpace(selectedGameId))
                    {
                        var cachedSelectedGame = DownloadSnapshot.FirstOrDefault(g => string.Equals(g.Id, selectedGameId, StringComparison.OrdinalIgnoreCase));
                        if (cachedSelectedGame != null)
                        {
                            GameComboBox.SelectedItem = cachedSelectedGame;
                            // The visible list may hold only a filtered subset, so the same
                            // instance is found by reference. The selection becomes null when that
                            // game is filtered out.
                            VisibleGamesListBox.SelectedItem = VisibleGamesListBox.Items.Cast<GameInfo>().FirstOrDefault(g => ReferenceEquals(g, cachedSelectedGame));
                        }
                    }
                }
                // Errors from the server bootstrap are ignored here. Awaiting it before
                // SubmitRouteLists means routes are submitted once servers, apps and games are all
                // in place.
                try { await serverBootstrapTask.ConfigureAwait(true); } catch { }
                SubmitRouteLists();
                // Example: games load but the apps fetch throws HttpRequestException with no cache
                // file, so the log shows the success text for games and "HttpRequestException" for
                // servers.
                if (!cachedGames.Success || !cachedServers.Success)
                {
                    FileLogger.LogError(StringTable.MainLogCategory(), StringTable.CatalogLoadFailedText(), $"{StringTable.GamesStatusLabel()}{(cachedGames.Success ? StringTable.SuccessStatusText() : cachedGames.FailureKind) }{StringTable.ServersStatusLabel()}{(cachedServers.Success ? StringTable.SuccessStatusText() : cachedServers.FailureKind) }", null);
                    // isCoinsRefreshing works as a shown-once flag for the warning. It is cleared
                    // only when both catalogs succeed, so repeated failures show one dialog.
                    if (!isCoinsRefreshing)
                    {
                        isCoinsRefreshing = true;
                        MessageBoxHelper.Show(StringTable.CatalogUnavailableMessage(), StringTable.WarningTitle(), MessageBoxButton.OK, MessageBoxImage.Warning, null);
                    }
                }
                else isCoinsRefreshing = false;
            }
            catch (Exception ex)
            {
                // Unexpected errors share the same shown-once flag as partial failures.
                FileLogger.LogEventInformation(StringTable.MainLogCategory(), StringTable.CatalogErrorLogText(), ex, null, null);
                if (!isCoinsRefreshing)
                {
                    isCoinsRefreshing = true;
                    MessageBoxHelper.Show(StringTable.CatalogErrorMessage(), StringTable.WarningTitle(), MessageBoxButton.OK, MessageBoxImage.Warning, null);
                }
            }
            finally { isBalanceLoaded = false; }
        }

        private async Task ApplyNetworkScoresAsync()
        {
            // Needs both a selected game and activityDetails. Without either, existing scores are
            // left untouched.
            var game = GameComboBox.SelectedItem as GameInfo;
            if (game == null || string.IsNullOrWhiteSpace(activityDetails)) return;
            try
            {
                // The connection token is refreshed before the request that passes referralCode.
                await RefreshConnectionTokenAsync(false).ConfigureAwait(true);
                var result = await ApiClient.GetNetworkScoresAsync(activityDetails, game.Id, referralCode, default).ConfigureAwait(true);
                // A blank ISP name is stored as null.
                networkLabel = string.IsNullOrWhiteSpace(result.Isp?.Name) ? null : result.Isp.Name;
                // A duplicate ServerId makes ToDictionary throw. That exception is caught and
                // logged below, and no server is changed.
                var serverScores = result.Servers.ToDictionary(static score => score.ServerId, StringComparer.OrdinalIgnoreCase);
                foreach (var server in ServerSnapshot)
                {
                    // Every server is cleared first, so a server missing from the response shows
                    // no stale score from an earlier game.
                    server.NetworkScore = null;
                    server.NetworkSamples = 0;
                    server.NetworkScoreIsIspSpecific = false;
                    server.NetworkStability = null;
                    server.NetworkAveragePingMs = null;
                    server.NetworkAverageJitterMs = null;
                    server.NetworkPacketLossPercent = null;
                    if (serverScores.TryGetValue(server.Id, out var score))
                    {
                        server.NetworkScore = score.Score;
                        server.NetworkSamples = score.Samples;
                        server.NetworkScoreIsIspSpecific = score.NetworkSpecific;
                        server.NetworkStability = score.Stability;
                        server.NetworkAveragePingMs = score.AverageLatencyMs;
                        server.NetworkAverageJitterMs = score.AverageJitterMs;
                        server.NetworkPacketLossPercent = score.PacketLossPercent;
                    }
                }
                // The items are re-read after their properties were set in place.
                ServersListBox.Items.Refresh();
            }
            catch (Exception ex)
            {
                FileLogger.LogEventInformation(StringTable.NetworkLogCategory(), StringTable.NetworkScoresErrorText(), ex, null, null);
            }
        }

        private async Task RefreshNotificationsAsync(bool markAsShown = false)
        {
            // Overlapping calls return at once. The flag is cleared in finally even when the
            // request fails.
            if (isSubmitting || string.IsNullOrWhiteSpace(activityDetails)) return;
            isSubmitting = true;
            try
            {
                var notifications = await ApiClient.GetNotificationsAsync(activityDetails, default).ConfigureAwait(true);
                // Sorting newest first makes index 0 the latest notification used below.
                var ordered = notifications.OrderByDescending(static notification => notification.PublishedAt).ToList();
                NotificationList.Clear();
                foreach (var notification in ordered) NotificationList.Add(notification);
                NotificationEmptyText.Visibility = NotificationList.Count == 0
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                if (NotificationList.Count == 0)
                {
                    NotificationUnreadDot.Visibility = Visibility.Collapsed;
                    return;
                }
                var latest = NotificationList[0];
                var isNewId = !string.Equals(
                    latest.Id,
                    settings.LastAutoShownNotificationId,
                    StringComparison.OrdinalIgnoreCase);
                // Example: settings hold id "a" at 10:00 and the latest is "b" at 11:00, so it
                // counts as unread. If "b" were at 09:00 it would not. With no stored id at all, a
                // new id is always unread.
                var hasUnread = isNewId;
                if (isNewId && settings.LastAutoShownNotificationAt != default)
                    hasUnread = latest.PublishedAt > settings.LastAutoShownNotificationAt;
                else if (isNewId && !string.IsNullOrEmpty(settings.LastAutoShownNotificationId))
                {
                    // When only an id is stored, its entry's time is compared instead. If that
                    // entry is no longer in the list, nothing counts as unread.
                    var lastAlert = NotificationList.FirstOrDefault(IsLastAutoShownNotification);
                    hasUnread = lastAlert != null && latest.PublishedAt > lastAlert.PublishedAt;
                }
                // An older or unmatched latest id is adopted without showing it, so the next
                // comparison sees the same id. The stored time is set only when none exists yet.
                if (isNewId && !hasUnread)
                {
                    settings.LastAutoShownNotificationId = latest.Id;
                    if (settings.LastAutoShownNotificationAt == default)
                        settings.LastAutoShownNotificationAt = latest.PublishedAt;
                    await SettingsStore.SaveAsync(settings).ConfigureAwait(true);
                }
                NotificationUnreadDot.Visibility =
                    hasUnread ? Visibility.Visible : Visibility.Collapsed;
                // The notice is shown only after the id and time are saved, so the same item is
                // not auto-shown again.
                if (markAsShown && hasUnread)
                {
                    settings.LastAutoShownNotificationId = latest.Id;
                    settings.LastAutoShownNotificationAt = latest.PublishedAt;
                    await SettingsStore.SaveAsync(settings).ConfigureAwait(true);
                    NotificationUnreadDot.Visibility = Visibility.Collapsed;
                    MessageBoxHelper.ShowNotice(latest.Title, latest.Body);
                }
            }
            catch (Exception) { }
            finally { isSubmitting = false; }
        }

        /// <summary>
        /// FailureKind is empty on success and holds the fetch exception's type name on failure.
        /// </summary>
        private sealed record OperationResult<T>(bool Success, T? Value, string FailureKind);

        private async Task<OperationResult<T>> FetchCachedAsync<T>(string key, Func<string, Task<T>> fetch) where T : class
        {
            // The cache file sits under LocalApplicationData, in the folder from
            // StringTable.TextAt624(), then "cache", named after the key plus ".json".
            var path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.TextAt624(), "cache", key + ".json");
            T value;
            try
            {
                // activityDetails is assumed non-empty here. LoadCachedCatalogAsync checks this
                // before calling.
                value = await fetch(activityDetails!).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                try
                {
                    // Any fetch exception falls back to the cache file. A missing file, a null
                    // result or a read error counts as a miss. A cache hit is reported as Success,
                    // just like live data.
                    if (System.IO.File.Exists(path) && System.Text.Json.JsonSerializer.Deserialize<T>(await System.IO.File.ReadAllBytesAsync(path).ConfigureAwait(true), ApiClient2.JsonOptions) is { } cached)
                        return new(true, cached, string.Empty);
                }
                catch (Exception)
                {
                }
                // The reported kind names the fetch exception, not any cache read error.
                return new(false, null, ex.GetType().Name);
            }
            try
            {
                // Only I/O and permission errors while saving are ignored. Any other exception
                // from serialising reaches the caller.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path)!);
                await System.IO.File.WriteAllBytesAsync(path, System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(value, ApiClient2.JsonOptions)).ConfigureAwait(true);
            }
            catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException)
            {
            }
            return new(true, value, string.Empty);
        }

        private bool IsLastAutoShownNotification(Notification notification)
        {
            // Matched case-insensitively, like the id comparison in RefreshNotificationsAsync.
            return string.Equals(notification.Id, settings.LastAutoShownNotificationId, StringComparison.OrdinalIgnoreCase);
        }

        private void AddNotification(string title, string body)
        {
            // Entries added here live only in memory. The next RefreshNotificationsAsync clears
            // the list and drops them.
            NotificationList.Insert(0, new Notification { Id = Guid.NewGuid().ToString("N"), Title = title, Body = body, PublishedAt = DateTimeOffset.UtcNow });
            NotificationEmptyText.Visibility = Visibility.Collapsed;
            NotificationUnreadDot.Visibility = Visibility.Visible;
        }

        private async Task RefreshServerUsersAsync()
        {
            // Does nothing before the server snapshot is filled.
            if (string.IsNullOrWhiteSpace(activityDetails) || ServerSnapshot.Count == 0)
                return;
            var unauthorized = false;
            try
            {
                var apiServers = await ApiClient.GetServersAsync(activityDetails, default).ConfigureAwait(true);
                var serverStates = apiServers
                    .ToDictionary(s => s.Id, StringComparer.OrdinalIgnoreCase);
                foreach (var server in ServerSnapshot)
                {
                    // Servers missing from the response keep their previous counts, unlike network
                    // scores, which are cleared.
                    if (serverStates.TryGetValue(server.Id, out var state))
                    {
                        server.CurrentUsers = state.CurrentUsers;
                        server.MaxUsers = state.MaxUsers;
                        server.IsFull = state.IsFull;
                    }
                }
                ServersListBox.Items.Refresh();
                DownloadServersListBox.Items.Refresh();
                FileLogger.LogWarning(StringTable.MainLogCategory(), StringTable.ServerUsersRefreshedText(), $"{StringTable.CountLabelText()}{ServerSnapshot.Count}", null);
            }
            catch (ApiException ex) when (ex.StatusCode == 401)
            {
                // A 401 only sets a flag, so the retry runs outside this try block.
                unauthorized = true;
            }
            catch (Exception ex)
            {
                FileLogger.LogEventInformation(StringTable.MainLogCategory(), StringTable.ServerUsersErrorText(), ex, null, null);
            }
            // The retry runs only when RefreshSessionAsync returns true and a token is still
            // present. It happens once, and a second failure is only logged.
            if (unauthorized && await RefreshSessionAsync().ConfigureAwait(true) && !string.IsNullOrWhiteSpace(activityDetails))
                try
                {
                    var serverStates = (await ApiClient.GetServersAsync(activityDetails, default).ConfigureAwait(true))
                        .ToDictionary(s => s.Id, StringComparer.OrdinalIgnoreCase);
                    foreach (var server in ServerSnapshot)
                    {
                        if (serverStates.TryGetValue(server.Id, out var state))
                        {
                            server.CurrentUsers = state.CurrentUsers;
                            server.MaxUsers = state.MaxUsers;
                            server.IsFull = state.IsFull;
                        }
                    }
                    ServersListBox.Items.Refresh();
                    DownloadServersListBox.Items.Refresh();
                }
                catch (Exception ex)
                {
                    FileLogger.LogEventInformation(StringTable.MainLogCategory(), StringTable.ServerUsersErrorText(), ex, null, null);
                }
        }
    }
}
