/*
 * A WPF user control that groups a list of routes by exit country and lets the user either pick a
 * region for automatic selection or browse manually by country or search text. The host passes
 * routes in through SetServers, listens for SelectionChanged, and runs its own route lists through
 * ApplyFilter. Four fields drive both the region list and the filters: isAutoMode, autoRegion,
 * selectedCountry and searchText. Every user action changes those fields and then calls Refresh,
 * which rebuilds the rows, restyles the cards and raises SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ApiClient;
using App.Applications;
using Resources;
using Tunnel;

namespace Nordevio.Client.Controls
{
    public partial class ServerPicker : UserControl
    {
        public static readonly DependencyProperty TopContentProperty = DependencyProperty.Register(StringTable.BDY(), typeof(object), typeof(ServerPicker));
        public static readonly DependencyProperty ServerContentProperty = DependencyProperty.Register(StringTable.BDy(), typeof(object), typeof(ServerPicker));
        private readonly ObservableCollection<ServerListItem> regionItems = new ObservableCollection<ServerListItem>();
        private List<RouteEntry> allServers = [];
        /// <summary>
        /// Starts in auto mode with an empty autoRegion, so FilterAuto passes every route through
        /// until a region is chosen.
        /// </summary>
        private bool isAutoMode = true;
        private string autoRegion = string.Empty;
        private string? selectedCountry;
        private string searchText = string.Empty;
        /// <summary>
        /// True while RebuildRegions is clearing and refilling the list, so the selection handler
        /// ignores selection changes that the rebuild causes.
        /// </summary>
        private bool isRebuilding;

        public ServerPicker()
        {
            InitializeComponent();
            RegionList.ItemsSource = regionItems;
            Loaded += OnLoaded;
        }

        public event EventHandler? SelectionChanged;

        public object? TopContent { get => GetValue(TopContentProperty); set => SetValue(TopContentProperty, value); }
        public object? ServerContent { get => GetValue(ServerContentProperty); set => SetValue(ServerContentProperty, value); }
        public bool IsAutoMode => isAutoMode;
        public string AutoRegion => autoRegion;
        /// <summary>
        /// A missing or blank ExitCountry falls back to one shared StringTable name, so all such
        /// routes end up in a single group.
        /// </summary>
        public static string GetCountryName(RouteEntry server) => !string.IsNullOrWhiteSpace(server.ExitCountry) ? server.ExitCountry.Trim() : StringTable.TextAt21115();

        public void SetServers(IEnumerable<RouteEntry> servers)
        {
            allServers = [.. servers];
            RebuildRegions();
            UpdateVisualState();
        }

        /// <summary>
        /// Search text takes precedence over the chosen country. With search "ber", a route passes
        /// if its name, country or city contains "ber", ignoring case. With no search and no
        /// country, every route passes.
        /// </summary>
        public IEnumerable<RouteEntry> FilterManual(IEnumerable<RouteEntry> servers) => isAutoMode ? servers : (searchText.Trim() is { Length: > 0 } search ? servers.Where(s => s.Name.Contains(search, StringComparison.OrdinalIgnoreCase) || (s.ExitCountry ?? string.Empty).Contains(search, StringComparison.OrdinalIgnoreCase) || (s.ExitCity ?? string.Empty).Contains(search, StringComparison.OrdinalIgnoreCase)) : selectedCountry is null ? servers : servers.Where(s => string.Equals(GetCountryName(s), selectedCountry, StringComparison.OrdinalIgnoreCase)));
        /// <summary>
        /// The auto row has an empty Key, so choosing it clears autoRegion, and then this returns
        /// the input unfiltered.
        /// </summary>
        public IEnumerable<RouteEntry> FilterAuto(IEnumerable<RouteEntry> servers) => autoRegion.Length == 0 ? servers : servers.Where(s => string.Equals(GetCountryName(s), autoRegion, StringComparison.OrdinalIgnoreCase));

        public IEnumerable<RouteEntry> ApplyFilter(IEnumerable<RouteEntry> servers) => isAutoMode ? FilterAuto(servers) : FilterManual(servers);

        private void RebuildRegions()
        {
            ApplyFlowDirection();
            isRebuilding = true;
            try
            {
                var search = searchText.Trim();
                // Groups ignore case. The fallback-name group sorts last, and the other groups
                // sort alphabetically.
                var groups = allServers.GroupBy(GetCountryName, StringComparer.OrdinalIgnoreCase).OrderBy(g => g.Key == StringTable.TextAt21115() ? 1 : 0).ThenBy(g => g.Key, StringComparer.OrdinalIgnoreCase).ToList();
                regionItems.Clear();
                // The auto row is added only in auto mode, and only when the search is empty or
                // appears in its fixed label text. Its count and best latency cover all routes.
                if (isAutoMode && (search.Length == 0 || StringTable.gn().Contains(search, StringComparison.OrdinalIgnoreCase))) regionItems.Add(new ServerListItem { Key = string.Empty, Title = Localizer.TranslateText(StringTable.gO()) + StringTable.go() + Localizer.TranslateText(StringTable.gP()) + StringTable.TextAt13058(), Subtitle = FormatServerCount(allServers.Count), PingText = FormatMinLatency(allServers) });
                // Each row's Flag is the first route in its group. The chevron shows only in
                // manual mode, where clicking a row opens that country.
                foreach (var group in groups.Where(g => search.Length <= 0 || g.Key.Contains(search, StringComparison.OrdinalIgnoreCase))) regionItems.Add(new ServerListItem { Key = group.Key, Title = Localizer.TranslateText(group.Key), Subtitle = FormatServerCount(group.Count()), PingText = FormatMinLatency(group), Flag = group.FirstOrDefault(), ChevronVisibility = isAutoMode ? Visibility.Collapsed : Visibility.Visible });
                // In auto mode this reselects the row matching autoRegion. If the search has
                // filtered that row out, nothing is selected.
                RegionList.SelectedItem = isAutoMode ? regionItems.FirstOrDefault(IsAutoRegionItem) : null;
            }
            finally
            {
                isRebuilding = false;
            }
        }

        private void ApplyFlowDirection()
        {
            var isPersian = Localizer.IsPersian;
            var direction = isPersian ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            RegionList.FlowDirection = direction;
            SearchBox.FlowDirection = direction;
            SearchBox.TextAlignment = isPersian ? TextAlignment.Right : TextAlignment.Left;
            SearchHint.FlowDirection = direction;
            SearchHint.HorizontalAlignment = isPersian ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            SearchHint.Margin = isPersian ? new Thickness(0, 0, 13, 0) : new Thickness(13, 0, 0, 0);
        }

        private void UpdateVisualState()
        {
            ApplyFlowDirection();
            // The three brushes are looked up by resource key on every call. The cast throws if a
            // key is found but does not hold a Brush.
            var activeBrush = (Brush)FindResource(StringTable.TextAt7511());
            var idleBrush = (Brush)FindResource(StringTable.TextAt8526());
            var ringBrush = (Brush)FindResource(StringTable.TextAt8657());
            AutoCard.BorderBrush = isAutoMode ? activeBrush : idleBrush;
            AutoCard.BorderThickness = new Thickness(isAutoMode ? 1.5 : 1);
            AutoRing.Stroke = isAutoMode ? activeBrush : ringBrush;
            AutoDot.Visibility = isAutoMode ? Visibility.Visible : Visibility.Collapsed;
            ManualCard.BorderBrush = isAutoMode ? idleBrush : activeBrush;
            ManualCard.BorderThickness = new Thickness(isAutoMode ? 1 : 1.5);
            ManualRing.Stroke = isAutoMode ? ringBrush : activeBrush;
            ManualDot.Visibility = isAutoMode ? Visibility.Collapsed : Visibility.Visible;
            var hasSearch = searchText.Trim().Length > 0;
            // Manual mode with a chosen country or any search text swaps the region list for the
            // host-provided server presenter.
            var showServers = !isAutoMode && (selectedCountry is not null || hasSearch);
            RegionList.Visibility = showServers ? Visibility.Collapsed : Visibility.Visible;
            ServerPresenter.Visibility = showServers ? Visibility.Visible : Visibility.Collapsed;
            // The back button appears only when browsing a country without searching. With search
            // text, the presenter shows search results rather than the country.
            var showBack = !isAutoMode && selectedCountry is not null && !hasSearch;
            BackButton.Visibility = showBack ? Visibility.Visible : Visibility.Collapsed;
            if (showBack) BackButton.Content = Localizer.TranslateText(selectedCountry!).ToUpperInvariant();
            SearchHint.Visibility = hasSearch ? Visibility.Collapsed : Visibility.Visible;
            // The hint text shows one string in auto mode or at the country level, and another
            // once a country is open.
            SearchHint.Text = Localizer.TranslateText(isAutoMode || selectedCountry is null ? StringTable.gQ() : StringTable.gp());
        }

        /// <summary>
        /// Order matters here: the rows and visuals are updated before listeners are notified, so
        /// handlers see the new state.
        /// </summary>
        private void Refresh()
        {
            RebuildRegions();
            UpdateVisualState();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AutoCard_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the card of the mode that is already active does nothing. Switching modes
            // always clears the chosen country.
            if (isAutoMode) return;
            isAutoMode = true;
            selectedCountry = null;
            Refresh();
        }

        private void ManualCard_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!isAutoMode) return;
            isAutoMode = false;
            selectedCountry = null;
            Refresh();
        }

        private void RegionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isRebuilding || RegionList.SelectedItem is not ServerListItem item) return;
            // In auto mode the choice is only stored. No visual update or event follows here.
            if (isAutoMode) { autoRegion = item.Key; return; }
            selectedCountry = item.Key;
            UpdateVisualState();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            selectedCountry = null;
            Refresh();
        }

        /// <summary>
        /// Each keystroke rebuilds the whole region list and raises SelectionChanged.
        /// </summary>
        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchText = SearchBox.Text ?? string.Empty;
            Refresh();
        }

        /// <summary>
        /// The scrollbar style is registered once as an implicit style for RegionList, and only if
        /// the resource exists. The Contains check stops a duplicate-key exception if Loaded fires
        /// again.
        /// </summary>
        private void OnLoaded(object? sender, RoutedEventArgs e) { if (TryFindResource(StringTable.TextAt13080()) is Style style && !RegionList.Resources.Contains(typeof(System.Windows.Controls.Primitives.ScrollBar))) RegionList.Resources.Add(typeof(System.Windows.Controls.Primitives.ScrollBar), style); UpdateVisualState(); }
        private bool MatchesAutoRegion(RouteEntry server) => string.Equals(GetCountryName(server), autoRegion, StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Only routes with a deep-test result and a latency count. For example, latencies 40 and
        /// 25 give "25" plus the suffix. With no such routes, the -1 default turns the result into
        /// an empty string.
        /// </summary>
        internal static string FormatMinLatency(IEnumerable<RouteEntry> servers) { var min = servers.Where(s => s.HasDeepTestResult && s.LatencyMs.HasValue).Select(s => s.LatencyMs!.Value).DefaultIfEmpty(-1).Min(); return min < 0 ? string.Empty : min + StringTable.TextAt12666(); }
        /// <summary>
        /// Persian text uses one suffix for every count. Otherwise a count of 1 uses its own
        /// singular string without the number.
        /// </summary>
        internal static string FormatServerCount(int count) => Localizer.IsPersian ? count + StringTable.RQ() : count == 1 ? StringTable.Rp() : count + StringTable.RP();
        /// <summary>
        /// Matching ignores case, the same way the groups are keyed, so the selected row is found
        /// again after a rebuild.
        /// </summary>
        private bool IsAutoRegionItem(ServerListItem item) => string.Equals(item.Key, autoRegion, StringComparison.OrdinalIgnoreCase);
    }
}
