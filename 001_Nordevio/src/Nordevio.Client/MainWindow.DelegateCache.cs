/*
 * Holds the small method bodies and captured state that MainWindow hands to LINQ operators and WPF
 * events, so each one can be passed as a delegate instead of being written inline. DelegateCache2
 * is a stateless singleton of key selectors, predicates and projections over routes, applications,
 * probe results, rewards and linked accounts, and it lazily keeps two of its own method delegates
 * in static fields for reuse. The other nested classes carry fields that a caller fills in before
 * binding one of their methods as a predicate, callback or event handler. Those fields are read
 * only when the method runs, not when it is bound.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using ApiClient;
using ApiModels;
using App.Applications;
using App.Models;
using App.Multimedia;
using Resources;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        private sealed partial class DelegateCache2
        {
            /// <summary>
            /// Single shared instance whose methods are bound as delegates. The class keeps no
            /// per-call data, so one instance serves every query.
            /// </summary>
            internal static readonly DelegateCache2 Instance = new();
            /// <summary>
            /// Starts as null and is filled on the first BuildRegionGroup call for server endpoints
            /// with a delegate to Instance.GetEndpointDisplayName. Later calls reuse it instead of
            /// allocating a new delegate each time.
            /// </summary>
            internal static Func<ServerEndpoint, string>? AppItemText3;
            /// <summary>
            /// Filled by the first HasUnlockedTier call with a delegate to IsTierUnlockedUnclaimed,
            /// then reused for every later record.
            /// </summary>
            internal static Func<RecordItem, bool>? CachedTierUnlockedPredicate;

            /// <summary>
            /// Key selector for the route's SortOrder. GetSortKey, GetSortOrderValue and
            /// GetSortOrderAlt read the same property, so ordering by any of them gives the same
            /// sequence.
            /// </summary>
            internal int GetSortOrder(RouteEntry route)
            {
                return route.SortOrder;
            }

            internal int GetEndpointOrder(RouteEntry route)
            {
                return route.EndpointOrder;
            }

            internal string GetServerName(RouteEntry route)
            {
                return route.Name;
            }

            /// <summary>
            /// True when ServerMode does not match the StringTable.gV() mode, ignoring case. A null
            /// ServerMode is unequal to any non-null mode, so it also returns true.
            /// </summary>
            internal bool IsNotServerMode(RouteEntry route)
            {
                return !string.Equals(route.ServerMode, StringTable.gV(), StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Ranking key for exit-node groups. The group keyed by StringTable.TextAt21115() gets
            /// 1 and every other group gets 0, so an ascending sort puts that group last. For
            /// example, keys "B", that value and "A" map to 0, 1, 0.
            /// </summary>
            internal int BuildRegionGroup(IGrouping<string, ExitNode> group)
            {
                return group.Key == StringTable.TextAt21115() ? 1 : 0;
            }

            internal string BuildRegionGroupUnsorted(IGrouping<string, RouteEntry> group)
            {
                return group.Key;
            }

            /// <summary>
            /// A latency counts only when a deep test result exists. A route with LatencyMs set but
            /// no deep test result is treated as having no latency.
            /// </summary>
            internal bool HasLatencyValue(RouteEntry route)
            {
                if (route.HasDeepTestResult)
                {
                    return route.LatencyMs.HasValue;
                }

                return false;
            }

            /// <summary>
            /// Reads LatencyMs.Value directly, which throws InvalidOperationException when it is
            /// null. Apply it only to routes that passed HasLatencyValue.
            /// </summary>
            internal long GetLatencyValue(RouteEntry route)
            {
                return route.LatencyMs.Value;
            }

            internal bool HasDeepTest(RouteEntry route)
            {
                return route.HasDeepTestResult;
            }

            internal bool HasDeepTestFlag(RouteEntry route)
            {
                return route.HasDeepTestResult;
            }

            internal double GetRouteScore(RouteEntry route)
            {
                return route.RouteScore;
            }

            internal string GetServerNameText(RouteEntry route)
            {
                return route.Name;
            }

            internal int GetSortKey(RouteEntry route)
            {
                return route.SortOrder;
            }

            internal int GetEndpointKey(RouteEntry route)
            {
                return route.EndpointOrder;
            }

            /// <summary>
            /// Passes routes that are not in maintenance and whose mode differs from
            /// StringTable.gV(). This is the reverse mode test of IsAvailableServer and
            /// IsOnlineMaintenanceFree.
            /// </summary>
            internal bool IsOnlineNotMaintenance(RouteEntry route)
            {
                return !route.IsMaintenance && !string.Equals(route.ServerMode, StringTable.gV(), StringComparison.OrdinalIgnoreCase);
            }

            internal int GetSortOrderValue(RouteEntry route)
            {
                return route.SortOrder;
            }

            internal int GetEndpointOrderValue(RouteEntry route)
            {
                return route.EndpointOrder;
            }

            internal string GetServerNameValue(RouteEntry route)
            {
                return route.Name;
            }

            internal bool HasDeepTestResult(RouteEntry route)
            {
                return route.HasDeepTestResult;
            }

            internal double GetRouteScoreValue(RouteEntry route)
            {
                return route.RouteScore;
            }

            internal string GetNameForSort(RouteEntry route)
            {
                return route.Name;
            }

            internal bool IsSelectedServer(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedItem(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedFlag2(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedState(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedCheck(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedToggle(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedStatus(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedEntry(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsPinnedServer(GameInfo game)
            {
                return game.IsPinned;
            }

            internal bool IsPinnedSelectable(Application2 app)
            {
                return app.IsPinned;
            }

            internal bool IsSelectedRow(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedRecord(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedValue(Application2 app)
            {
                return app.IsSelected;
            }

            /// <summary>
            /// Logical inverse of its argument, for use where a predicate over bools is expected.
            /// </summary>
            internal bool Negate2(bool value)
            {
                return !value;
            }

            /// <summary>
            /// InterNetwork is the IPv4 family. IPv6 addresses (InterNetworkV6) and any other
            /// family return false.
            /// </summary>
            internal bool IsIPv4Address(IPAddress address)
            {
                return address.AddressFamily == AddressFamily.InterNetwork;
            }

            /// <summary>
            /// Needs both the selection flag and at least one process. A selected application with
            /// an empty Processes list is excluded.
            /// </summary>
            internal bool HasSelectedProcesses2(Application2 app)
            {
                return app.IsSelected && app.Processes.Count > 0;
            }

            internal IEnumerable<string> GetProcessNames(ProcessGroup group)
            {
                return group.Processes;
            }

            /// <summary>
            /// In this tuple BuildTrafficRow treats Item2 as uploaded bytes and Item3 as downloaded
            /// bytes. This key is therefore the download count, GetCount the upload count and
            /// GetLabel their sum.
            /// </summary>
            internal long GetLatencySortKey((ProcessGroup, long, long) entry)
            {
                return entry.Item3;
            }

            internal long GetCount((ProcessGroup, long, long) entry)
            {
                return entry.Item2;
            }

            internal long GetLabel((ProcessGroup, long, long) entry)
            {
                return entry.Item2 + entry.Item3;
            }

            /// <summary>
            /// Formats each byte count through MainWindow.FormatByteCount. The total is computed
            /// from the raw longs before formatting, so an upload of 1024 and a download of 3072
            /// give a total from 4096.
            /// </summary>
            internal TrafficRow BuildTrafficRow((ProcessGroup, long, long) entry)
            {
                return new TrafficRow
                {
                    Name = entry.Item1.Name,
                    Kind = entry.Item1.Kind,
                    IconImage = entry.Item1.Icon,
                    DownloadText = MainWindow.FormatByteCount(entry.Item3),
                    UploadText = MainWindow.FormatByteCount(entry.Item2),
                    TotalText = MainWindow.FormatByteCount(entry.Item2 + entry.Item3)
                };
            }

            /// <summary>
            /// Identity selector that returns its argument unchanged.
            /// </summary>
            internal double GetAbsoluteValue(double value)
            {
                return value;
            }

            internal bool IsSelectedPrimary(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedSecondary(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedTertiary(Application2 app)
            {
                return app.IsSelected;
            }

            /// <summary>
            /// Rejects null, empty and whitespace-only strings alike.
            /// </summary>
            internal bool IsNotBlank2(string value)
            {
                return !string.IsNullOrWhiteSpace(value);
            }

            internal DateTimeOffset GetCreatedAt(AccessRequest request)
            {
                return request.CreatedAt;
            }

            /// <summary>
            /// An unset CreatedAt (default DateTimeOffset) returns false and is never counted as
            /// recent. Otherwise both sides are compared in UTC, so the stored offset does not
            /// matter. Something created 23 hours ago passes, one exactly 24 hours old fails
            /// because the test is strict, and a future timestamp yields a negative span and
            /// passes.
            /// </summary>
            internal bool IsCreatedWithinDay(AccessRequest request)
            {
                if (request.CreatedAt != default(DateTimeOffset))
                {
                    return DateTimeOffset.UtcNow - request.CreatedAt.ToUniversalTime() < TimeSpan.FromHours(24);
                }

                return false;
            }

            /// <summary>
            /// Overload for (text, count) tuples, picked by tuple type over the (ProcessGroup,
            /// long, long) overloads of the same names. It returns true for a positive count.
            /// GetCount returns the count, GetLabel returns the text and BuildTrafficRow tests for
            /// a count of exactly 2.
            /// </summary>
            internal bool GetLatencySortKey((string, int) entry)
            {
                return entry.Item2 > 0;
            }

            internal int GetCount((string, int) entry)
            {
                return entry.Item2;
            }

            internal string GetLabel((string, int) entry)
            {
                return entry.Item1;
            }

            internal bool BuildTrafficRow((string, int) entry)
            {
                return entry.Item2 == 2;
            }

            /// <summary>
            /// Prepends the StringTable.LoadCachedString740() text to the tuple's text part.
            /// </summary>
            internal string BuildLabelWithPrefix((string, int) entry)
            {
                return StringTable.LoadCachedString740() + entry.Item1;
            }

            /// <summary>
            /// Same 24-hour rule as IsCreatedWithinDay: an unset timestamp is never recent, and the
            /// comparison is strict and done in UTC.
            /// </summary>
            internal bool IsRecentRecord(AccessRequest request)
            {
                if (request.CreatedAt != default(DateTimeOffset))
                {
                    return DateTimeOffset.UtcNow - request.CreatedAt.ToUniversalTime() < TimeSpan.FromHours(24);
                }

                return false;
            }

            internal DateTimeOffset GetPublishedAt(Notification notification)
            {
                return notification.PublishedAt;
            }

            /// <summary>
            /// Factories that take no arguments and create icons at fixed sizes, so they can be
            /// passed where a Func&lt;UIElement&gt; is needed.
            /// </summary>
            internal UIElement CreateIcon24()
            {
                return MainWindow.CreateImageIcon(24);
            }

            internal UIElement CreateIcon22()
            {
                return MainWindow.CreateImageIcon(22);
            }

            /// <summary>
            /// Order of the arguments does not matter: (3, 5) and (5, 3) both give 2.
            /// </summary>
            internal double GetAbsoluteDifference(double first, double second)
            {
                return Math.Abs(second - first);
            }

            internal string GetPinnableName(GameInfo game)
            {
                return game.Name;
            }

            internal string GetEndpointName(ServerEndpoint endpoint)
            {
                return endpoint.Name;
            }

            /// <summary>
            /// IsChecked is a nullable bool, so comparing with true treats both unchecked and
            /// indeterminate (null) as not checked.
            /// </summary>
            internal bool IsCheckBoxChecked(CheckBox checkBox)
            {
                return checkBox.IsChecked == true;
            }

            internal bool IsCheckBoxCheckedAlt(CheckBox checkBox)
            {
                return checkBox.IsChecked == true;
            }

            /// <summary>
            /// Guards BuildEndpointFromHost, which trims server.Host without a null check. Filter
            /// with this first, or a null host throws.
            /// </summary>
            internal bool HasHost(ServerInfo server)
            {
                return !string.IsNullOrWhiteSpace(server.Host);
            }

            /// <summary>
            /// Fills blanks with fallbacks. A blank location becomes StringTable.TextAt21115(), a
            /// blank name becomes the trimmed host, and a blank provider becomes StringTable.aJF().
            /// For example, Name "  " with Host " h1 " produces the name "h1". The port passes
            /// through unchanged.
            /// </summary>
            internal ServerEndpoint BuildEndpointFromHost(ServerInfo server)
            {
                return new ServerEndpoint(
                    string.IsNullOrWhiteSpace(server.Location) ? StringTable.TextAt21115() : server.Location.Trim(),
                    string.IsNullOrWhiteSpace(server.Name) ? server.Host.Trim() : server.Name.Trim(),
                    server.Host.Trim(),
                    string.IsNullOrWhiteSpace(server.Provider) ? StringTable.aJF() : server.Provider.Trim(),
                    server.Port);
            }

            internal string GetRegion(ServerEndpoint endpoint)
            {
                return endpoint.Region;
            }

            /// <summary>
            /// Builds one region entry from a group, with its endpoints sorted by name ignoring
            /// case. It sets and reuses the cached AppItemText3 delegate.
            /// </summary>
            internal AnalyzerCheckBox BuildRegionGroup(IGrouping<string, ServerEndpoint> group)
            {
                return new AnalyzerCheckBox(
                    group.Key,
                    group.OrderBy(AppItemText3 ?? (AppItemText3 = Instance.GetEndpointDisplayName), StringComparer.OrdinalIgnoreCase).ToList());
            }

            internal string GetEndpointDisplayName(ServerEndpoint endpoint)
            {
                return endpoint.Name;
            }

            internal string GetRegionName(AnalyzerCheckBox region)
            {
                return region.Name;
            }

            internal string GetEndpointRegion(ServerEndpoint endpoint)
            {
                return endpoint.Region;
            }

            /// <summary>
            /// Keeps endpoints in the order the grouping produced, unlike the sorted
            /// BuildRegionGroup overload.
            /// </summary>
            internal AnalyzerCheckBox BuildRegionGroupUnsorted(IGrouping<string, ServerEndpoint> group)
            {
                return new AnalyzerCheckBox(group.Key, group.ToList());
            }

            internal bool IsCheckBoxCheckedThird(CheckBox checkBox)
            {
                return checkBox.IsChecked == true;
            }

            /// <summary>
            /// The as-cast yields null when Tag is missing or of another type. HasRegionValue drops
            /// those before GetRegionEndpoints dereferences the region.
            /// </summary>
            internal AnalyzerCheckBox GetCheckBoxTagRegion(CheckBox checkBox)
            {
                return checkBox.Tag as AnalyzerCheckBox;
            }

            internal bool HasRegionValue(AnalyzerCheckBox region)
            {
                return region != null;
            }

            internal IEnumerable<ServerEndpoint> GetRegionEndpoints(AnalyzerCheckBox region)
            {
                return region.Endpoints;
            }

            /// <summary>
            /// Probes the endpoint's host and port with the fixed arguments 5 and 1400 and a token
            /// that can never be cancelled. The call ends only when the probe itself finishes, and
            /// any exception from it propagates to the awaiting caller.
            /// </summary>
            internal async Task<EndpointStats> PingEndpointAsync(ServerEndpoint endpoint)
            {
                var stats = await Probe.MeasureHostAsync(endpoint.Host, endpoint.Port, 5, 1400, default(CancellationToken));
                return new EndpointStats(endpoint, stats);
            }

            internal string GetResultRegion(EndpointStats result)
            {
                return result.Endpoint.Region;
            }

            /// <summary>
            /// A missing average becomes long.MaxValue, so endpoints without a measurement sort
            /// after every measured one. Averages 40, none and 12 sort as 12, 40, then the
            /// unmeasured one.
            /// </summary>
            internal long GetAverageOrMax(EndpointStats result)
            {
                return result.Stats.AverageMs.GetValueOrDefault(long.MaxValue);
            }

            internal long GetAverageOrMaxAlt(EndpointStats result)
            {
                return result.Stats.AverageMs.GetValueOrDefault(long.MaxValue);
            }

            internal bool HasAverageMs(EndpointStats result)
            {
                return result.Stats.AverageMs.HasValue;
            }

            internal bool IsCheckBoxCheckedFourth(CheckBox checkBox)
            {
                return checkBox.IsChecked == true;
            }

            internal bool IsCheckBoxCheckedFifth(CheckBox checkBox)
            {
                return checkBox.IsChecked == true;
            }

            /// <summary>
            /// IsFinite rejects NaN and both infinities, so failed or unmeasured probes are
            /// filtered out before averages are compared.
            /// </summary>
            internal bool IsAverageFinite(ProbeResult result)
            {
                return double.IsFinite(result.AverageMs);
            }

            internal double GetProbeAverage(ProbeResult result)
            {
                return result.AverageMs;
            }

            internal double GetProbeAverageAlt(ProbeResult result)
            {
                return result.AverageMs;
            }

            internal string GetProbeName(ProbeResult result)
            {
                return result.Name;
            }

            internal bool IsProbeAverageFinite(ProbeResult result)
            {
                return double.IsFinite(result.AverageMs);
            }

            /// <summary>
            /// Calls Equals on Name itself, so Name must not be null. The comparison with
            /// StringTable.ajc() ignores case.
            /// </summary>
            internal bool IsNameEqualToDefault(ProbeResult result)
            {
                return result.Name.Equals(StringTable.ajc(), StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// The with-expression works on a copy, so the input result keeps its own Rank and
            /// IsFastest. The rank is one-based from the positional index: index 0 gives Rank 1.
            /// IsFastest is cleared on every copy.
            /// </summary>
            internal ProbeResult WithRank(ProbeResult result, int index)
            {
                var ranked = result with { };
                ranked.Rank = index + 1;
                ranked.IsFastest = false;
                return ranked;
            }

            internal bool IsUnlocked(Achievement achievement)
            {
                return achievement.Unlocked;
            }

            internal bool IsClaimed(Achievement achievement)
            {
                return achievement.Claimed;
            }

            internal int GetPriceCoins(ShopItem item)
            {
                return item.PriceCoins;
            }

            /// <summary>
            /// Quests that are done but still hold an unclaimed reward. IsCompletedUnclaimedAlt
            /// applies the same test.
            /// </summary>
            internal bool IsCompletedUnclaimed(Quest quest)
            {
                return quest.Completed && !quest.Claimed;
            }

            internal DateTimeOffset GetEndsAt(Campaign campaign)
            {
                return campaign.EndsAt;
            }

            /// <summary>
            /// Maps a metric source to an activity entry whose Kind is
            /// StringTable.LoadCachedString1080(). Amount, source, note and timestamp are copied
            /// across as they are.
            /// </summary>
            internal ActivityEntry BuildReward(MetricSource metric)
            {
                return new ActivityEntry
                {
                    Kind = StringTable.LoadCachedString1080(),
                    Amount = metric.Amount,
                    Source = metric.Source,
                    Note = metric.Note,
                    CreatedAt = metric.CreatedAt
                };
            }

            internal bool IsCompletedUnclaimedAlt(Quest quest)
            {
                return quest.Completed && !quest.Claimed;
            }

            internal bool IsUnlockedUnclaimed(Achievement achievement)
            {
                return achievement.Unlocked && !achievement.Claimed;
            }

            /// <summary>
            /// True when at least one tier is unlocked and not yet claimed. A record with no tiers
            /// returns false.
            /// </summary>
            internal bool HasUnlockedTier(ItemRecord record)
            {
                return record.Tiers.Any(CachedTierUnlockedPredicate ?? (CachedTierUnlockedPredicate = Instance.IsTierUnlockedUnclaimed));
            }

            internal bool IsTierUnlockedUnclaimed(RecordItem tier)
            {
                return tier.Unlocked && !tier.Claimed;
            }

            /// <summary>
            /// Joins Key and PeriodStart with the StringTable.dq() separator, so the same quest in
            /// two periods gets two different keys. It forms a key and element selector pair with
            /// GetQuestItself.
            /// </summary>
            internal string GetQuestKey(Quest quest)
            {
                return quest.Key + StringTable.dq() + quest.PeriodStart;
            }

            internal Quest GetQuestItself(Quest quest)
            {
                return quest;
            }

            internal string GetAchievementKey(Achievement achievement)
            {
                return achievement.Key;
            }

            internal Achievement GetAchievementItself(Achievement achievement)
            {
                return achievement;
            }

            internal bool IsTierUnlocked(RecordItem tier)
            {
                return tier.Unlocked;
            }

            internal int GetRequiredCoins(RecordItem tier)
            {
                return tier.CoinsRequired;
            }

            /// <summary>
            /// Both type checks require Equipped and compare Type ignoring case, each against its
            /// own StringTable value. Type must be non-null because Equals is called on it.
            /// </summary>
            internal bool IsEquippedOfFirstType(CosmeticItem item)
            {
                return item.Equipped && item.Type.Equals(StringTable.LoadCachedString1063(), StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsEquippedOfSecondType(CosmeticItem item)
            {
                return item.Equipped && item.Type.Equals(StringTable.LoadCachedString1064(), StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsEquipped(CosmeticItem item)
            {
                return item.Equipped;
            }

            internal string GetEquipmentType(CosmeticItem item)
            {
                return item.Type;
            }

            internal string GetEquipmentTitle(CosmeticItem item)
            {
                return MainWindow.PickText(item.TitleEn, item.Title);
            }

            /// <summary>
            /// Quantity must be strictly positive. Zero or negative stock is treated as none.
            /// </summary>
            internal bool HasStock(InventoryItem item)
            {
                return item.Quantity > 0;
            }

            internal bool HasStockAlt(InventoryItem item)
            {
                return item.Quantity > 0;
            }

            /// <summary>
            /// Achievements with the StringTable.BFC() metric, compared ignoring case, that are not
            /// yet claimed.
            /// </summary>
            internal bool IsMetricUnclaimed(Achievement achievement)
            {
                return string.Equals(achievement.Metric, StringTable.BFC(), StringComparison.OrdinalIgnoreCase) && !achievement.Claimed;
            }

            /// <summary>
            /// Requires both the provider and the Cs2Status to match their StringTable values, each
            /// compared ignoring case.
            /// </summary>
            internal bool IsProviderAndStatusMatch(LinkedAccount account)
            {
                return string.Equals(account.Provider, StringTable.Lv(), StringComparison.OrdinalIgnoreCase) &&
                       string.Equals(account.Cs2Status, StringTable.BFc(), StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Click handler that opens StringTable.BFD() through the shell, so the operating
            /// system picks the program that handles it. A failure to start is logged and
            /// swallowed, so the click never throws into the UI.
            /// </summary>
            internal void OpenLinkOnClick(object sender, RoutedEventArgs e)
            {
                try
                {
                    Process.Start(new ProcessStartInfo(StringTable.BFD()) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    FileLogger.LogEventInformation(StringTable.og(), StringTable.BFd(), ex, null, null);
                }
            }

            internal bool IsSteamAccount(LinkedAccount account)
            {
                return string.Equals(account.Provider, StringTable.Lv(), StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsRiotAccount(LinkedAccount account)
            {
                return string.Equals(account.Provider, StringTable.Ly(), StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsNotRiotAccount(LinkedAccount account)
            {
                return !string.Equals(account.Provider, StringTable.Ly(), StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// True when the weakly held object has been garbage-collected. It is shaped for
            /// pruning stale (object, property, value, text) entries.
            /// </summary>
            internal bool GetLatencySortKey((WeakReference<DependencyObject>, DependencyProperty, object, string) entry)
            {
                return !entry.Item1.TryGetTarget(out _);
            }

            internal bool IsLeagueAccount(LinkedAccount account)
            {
                return string.Equals(account.Provider, StringTable.LZ(), StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsNotLeagueAccount(LinkedAccount account)
            {
                return !string.Equals(account.Provider, StringTable.LZ(), StringComparison.OrdinalIgnoreCase);
            }

            internal bool IsNotSteamAccount(LinkedAccount account)
            {
                return !string.Equals(account.Provider, StringTable.Lv(), StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Passes routes that are not in maintenance and whose mode is the StringTable.gV()
            /// mode, ignoring case.
            /// </summary>
            internal bool IsOnlineMaintenanceFree(RouteEntry route)
            {
                return !route.IsMaintenance && string.Equals(route.ServerMode, StringTable.gV(), StringComparison.OrdinalIgnoreCase);
            }

            internal int GetSortOrderAlt(RouteEntry route)
            {
                return route.SortOrder;
            }

            internal int GetEndpointOrderAlt(RouteEntry route)
            {
                return route.EndpointOrder;
            }

            internal string GetServerNameAlt(RouteEntry route)
            {
                return route.Name;
            }

            internal bool HasDeepTestAlt(RouteEntry route)
            {
                return route.HasDeepTestResult;
            }

            internal double GetRouteScoreAlt(RouteEntry route)
            {
                return route.RouteScore;
            }

            internal string GetServerNameForKey(RouteEntry route)
            {
                return route.Name;
            }

            internal bool IsSelectedFinal(Application2 app)
            {
                return app.IsSelected;
            }

            /// <summary>
            /// Like IsOnlineMaintenanceFree but also excludes full routes. All three conditions
            /// must hold.
            /// </summary>
            internal bool IsAvailableServer(RouteEntry route)
            {
                return !route.IsFull && !route.IsMaintenance && string.Equals(route.ServerMode, StringTable.gV(), StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// IsAsciiDigit accepts only '0' to '9', so other Unicode digits count as non-digits
            /// here.
            /// </summary>
            internal bool IsNotAsciiDigit(char value)
            {
                return !char.IsAsciiDigit(value);
            }

            internal bool IsSelectedExtra(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedExtraAlt(Application2 app)
            {
                return app.IsSelected;
            }

            internal bool IsSelectedExtraTwo(Application2 app)
            {
                return app.IsSelected;
            }

            internal IEnumerable<string> GetSiteDomains(Application2 app)
            {
                return app.SiteDomains;
            }

            /// <summary>
            /// Gives each ping a 1600 ms budget. A timeout, cancellation or any other exception
            /// becomes null rather than an error, so one slow route cannot fail the whole batch.
            /// The token source is disposed after the awaited ping completes.
            /// </summary>
            internal async Task<long?> MeasureLatencyAsync(RouteEntry route)
            {
                try
                {
                    using var timeout = new CancellationTokenSource(TimeSpan.FromMilliseconds(1600));
                    return await MainWindow.MeasurePingAsync(route, timeout.Token);
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// A route with no measured latency maps to long.MaxValue and sorts after all measured
            /// routes. GetCount and GetLabel give the route score and sort order as tie-breakers.
            /// </summary>
            internal long GetLatencySortKey((RouteEntry, long?) entry)
            {
                return entry.Item2.GetValueOrDefault(long.MaxValue);
            }

            internal double GetCount((RouteEntry, long?) entry)
            {
                return entry.Item1.RouteScore;
            }

            internal int GetLabel((RouteEntry, long?) entry)
            {
                return entry.Item1.SortOrder;
            }
        }

        private sealed class ClickContext
        {
            /// <summary>
            /// Must be set before IsNotTarget runs. Matching is by Id, so a different instance with
            /// the same Id still counts as the target.
            /// </summary>
            public WowCharacter Target;

            internal bool IsNotTarget(WowCharacter character)
            {
                return !(character.Id == Target.Id);
            }
        }

        private sealed class SameIdFilter
        {
            /// <summary>
            /// Set before IsTarget is used as a predicate. Routes match by Id, not by reference.
            /// </summary>
            public RouteEntry Target;

            internal bool IsTarget(RouteEntry route)
            {
                return route.Id == Target.Id;
            }
        }

        private sealed class SameIdOwnerFilter
        {
            /// <summary>
            /// Read through ButtonStateUpdater.Context to reach the window's lock state and refresh
            /// method.
            /// </summary>
            public MainWindow Owner;
            public RouteEntry Target;

            internal bool IsTargetServer(RouteEntry route)
            {
                return route.Id == Target.Id;
            }
        }

        private sealed class ButtonStateUpdater
        {
            /// <summary>
            /// Button may be null. Context must be set, because RestoreButton always dereferences
            /// it.
            /// </summary>
            public Button Button;
            public object OriginalContent;
            public SameIdOwnerFilter Context;

            internal void SetButtonText(string text)
            {
                // While the console is locked the button is left as it is, so a status text cannot
                // re-enable it.
                if (Button != null && !Context.Owner.isConsoleLocked)
                {
                    Button.IsEnabled = true;
                    Button.Content = text;
                }
            }

            internal void RestoreButton()
            {
                // Restores the saved content regardless of the console lock. It then refreshes the
                // download servers even when there is no button.
                if (Button != null)
                {
                    Button.IsEnabled = true;
                    Button.Content = OriginalContent;
                }

                Context.Owner.RefreshDownloadServers();
            }
        }

        private sealed class FileCheckHelper
        {
            public string FilePath;

            internal bool IsNameValid()
            {
                // Returns the result of MainWindow.CreateLogArchive for the captured FilePath.
                // FilePath must be set first.
                return MainWindow.CreateLogArchive(FilePath);
            }
        }

        private sealed class DiscordPresenceUpdater
        {
            /// <summary>
            /// All four fields are set before UpdatePresenceAsync runs. Group may be null, which
            /// falls back to StringTable.EmptyTextAt9382().
            /// </summary>
            public MainWindow Owner;
            public RouteEntry Route;
            public GameInfo Group;
            public AppSettings Settings;

            internal async Task UpdatePresenceAsync()
            {
                // Starting the client and updating it share one try block. A failure in either
                // step, including a null Route or Settings, is logged with StringTable.aTA() and
                // StringTable.Bvc() instead of propagating.
                try
                {
                    await PresenceClient.StartAsync(Settings.DiscordApplicationId, Settings.DiscordLargeImageKey);
                    string details = Owner.isDownloadMode
                        ? StringTable.ev()
                        : Group?.Name ?? StringTable.EmptyTextAt9382();
                    // Converts the millisecond latency to a nullable double and keeps null when no
                    // latency is known.
                    double? latency = Route.LatencyMs.HasValue ? (double?)Route.LatencyMs.GetValueOrDefault() : null;
                    await PresenceClient.UpdatePresenceAsync(Route.Name, details, latency);
                }
                catch (Exception ex)
                {
                    FileLogger.LogEventInformation(StringTable.aTA(), StringTable.Bvc(), ex, null, null);
                }
            }
        }

        private sealed class ConnectionDialog
        {
            /// <summary>
            /// Both strings are set before ShowError is invoked. The dialog uses a warning icon and
            /// the StringTable.TextAt7330() button text.
            /// </summary>
            public string Title;
            public string Message;

            internal void ShowError()
            {
                MessageBoxHelper.ShowConfirm(Title, Message, StringTable.TextAt7330(), null, MessageBoxImage.Warning, null);
            }
        }

        private sealed class FilterContext
        {
            /// <summary>
            /// Route is the reference route every candidate is compared against. Latencies is read
            /// by position in BuildLatencyTuple.
            /// </summary>
            public RouteEntry Route;
            public MainWindow Owner;
            public DateTime Cutoff;
            public long?[] Latencies;

            /// <summary>
            /// A candidate must differ from Route by Id, be neither in maintenance nor full, have a
            /// mode other than StringTable.gV(), and share Route's mode ignoring case. It must also
            /// have no cooldown or one ending at or before Cutoff. With a cooldown until 12:05 and
            /// a cutoff of 12:00 it is excluded; with one until 11:59 it is kept.
            /// </summary>
            internal bool IsFreshSibling(RouteEntry candidate)
            {
                return candidate.Id != Route.Id &&
                       !candidate.IsMaintenance &&
                       !candidate.IsFull &&
                       !string.Equals(candidate.ServerMode, StringTable.gV(), StringComparison.OrdinalIgnoreCase) &&
                       string.Equals(candidate.ServerMode, Route.ServerMode, StringComparison.OrdinalIgnoreCase) &&
                       (!Owner.CooldownByKey.TryGetValue(candidate.Id, out var until) || until <= Cutoff);
            }

            /// <summary>
            /// A blank NodeKey on Route makes this false for every candidate, so empty keys never
            /// count as shared. The comparison is case-sensitive, unlike the host checks.
            /// </summary>
            internal bool HasSameNodeKey(RouteEntry candidate)
            {
                return !string.IsNullOrEmpty(Route.NodeKey) && string.Equals(candidate.NodeKey, Route.NodeKey, StringComparison.Ordinal);
            }

            internal bool HasSameEntryHost(RouteEntry candidate)
            {
                return string.Equals(candidate.EntryHost, Route.EntryHost, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Both routes must be indirect, share an entry host (ignoring case) and have different
            /// node keys.
            /// </summary>
            internal bool IsIndirectSibling(RouteEntry candidate)
            {
                return !candidate.IsDirectRoute && !Route.IsDirectRoute && HasSameEntryHost(candidate) && !HasSameNodeKey(candidate);
            }

            internal bool HasSameExitCountry(RouteEntry candidate)
            {
                return string.Equals(candidate.ExitCountry, Route.ExitCountry, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Checks only the candidate's directness, not Route's. It needs the same node key but
            /// a different entry host, so it never overlaps with IsIndirectSibling.
            /// </summary>
            internal bool IsNodeOnlySibling(RouteEntry candidate)
            {
                return HasSameNodeKey(candidate) && !candidate.IsDirectRoute && !HasSameEntryHost(candidate);
            }

            /// <summary>
            /// Pairs a candidate with the latency at the same index. Latencies needs at least as
            /// many entries as the candidate sequence, in the same order.
            /// </summary>
            internal (RouteEntry, long?) BuildLatencyTuple(RouteEntry candidate, int index)
            {
                return (candidate, Latencies[index]);
            }
        }

        private sealed class AutoSwitchContext
        {
            public MainWindow Owner;
            public bool ForceRefresh;
            public RouteEntry Route;

            /// <summary>
            /// Forwards the captured route and refresh flag to SwitchServerAsync and returns its
            /// task unawaited.
            /// </summary>
            internal Task<bool> ConnectAsync()
            {
                return Owner.SwitchServerAsync(Route, ForceRefresh);
            }
        }

        private sealed class CountryCodeFilter
        {
            public string CountryCode;

            /// <summary>
            /// Compares ignoring case, so "de" and "DE" match.
            /// </summary>
            internal bool HasCountryCode(RouteEntry route)
            {
                return string.Equals(route.ExitCountryCode, CountryCode, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class VisibilityChangeHandler
        {
            /// <summary>
            /// Must hold the delegate that wraps this instance's OnVisibilityChanged, or the
            /// unsubscription below removes nothing.
            /// </summary>
            public DependencyPropertyChangedEventHandler Handler;
            public MainWindow Owner;

            internal void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                // Changes to hidden are ignored, and the handler stays attached until the window
                // actually becomes visible.
                if (!Owner.IsVisible)
                {
                    return;
                }

                // Unsubscribes before calling MaybeShowEngineChoice, so the choice runs once per
                // subscription even if visibility changes again during the call.
                Owner.IsVisibleChanged -= Handler;
                Owner.MaybeShowEngineChoice();
            }
        }

        private sealed partial class PresenceContext
        {
            /// <summary>
            /// Carries a window reference plus the title, address, region and optional latency for
            /// one presence update. Latency stays null when unmeasured.
            /// </summary>
            public MainWindow Owner;
            public string Title;
            public string Address;
            public string Region;
            public long? Latency;
        }
    }
}
