/*
 * Turns the last session report into clipboard text or a PNG image, and rebuilds the routing rule
 * groups and process list from the selected game and apps. It also fills the main server list, the
 * download server list, their country filter combo boxes and the region list, all from
 * `ServerSnapshot`. `CachedVersion` holds the main list's country filter and `CachedChannel` holds
 * the download list's filter; both use the labels from `GetServerFilterCountry`, so combo items,
 * filters and region keys compare equal. `RefreshServerList` ends by calling `RebuildRegionList`,
 * so the region rows always follow the server list they summarise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using App.Applications;

namespace Nordevio.Client
{
    public partial class MainWindow
    {
        /// <summary>
        /// Set to true only while `RefreshDownloadServers` repopulates the download country combo
        /// box, so that `DownloadServerCountryFilterComboBox_SelectionChanged` returns early
        /// instead of calling `RefreshDownloadServers` again.
        /// </summary>
        private bool isAllSelected;

        /// <summary>
        /// Builds a plain-text report, one label and value per line, and puts it on the clipboard;
        /// with no report it does nothing.
        /// </summary>
        private void CopySessionReportButton_Click(object sender, RoutedEventArgs e)
        {
            if (lastReport is null)
            {
                return;
            }

            var session = lastReport;
            // The colons are escaped because a TimeSpan custom format treats unescaped colons as
            // invalid.
            var durationText = session.Duration.ToString(@"hh\:mm\:ss");
            // An explicit override wins; otherwise game and server names are joined, each with its
            // own fallback, e.g. no game but server "Frankfurt" gives "Selected Game - Frankfurt".
            var targetLabel = reportContextOverride ?? ((connectedGame?.Name ?? "Selected Game") + " - " + (connectedServer?.Name ?? "Selected Target"));
            // "0.##" drops trailing zeros: 42.50 prints as "42.5" and 40 as "40".
            var averagePing = session.AverageLatencyMs.HasValue ? $"{session.AverageLatencyMs.Value:0.##} ms" : "Report Not Measured";
            // Both ends are needed; if either minimum or maximum is missing, the whole range shows
            // the not-measured text.
            var pingRange = session.MinimumLatencyMs.HasValue && session.MaximumLatencyMs.HasValue
                ? $"{session.MinimumLatencyMs.Value:0.##}-{session.MaximumLatencyMs.Value:0.##} ms"
                : "Report Not Measured";
            var jitter = session.AverageJitterMs.HasValue ? $"{session.AverageJitterMs.Value:0.#} ms" : "Report Not Measured";
            var packetLoss = session.PacketLossPercent.HasValue ? $"{session.PacketLossPercent.Value:0.#}%" : "Report Not Measured";
            var reportText =
                $"Session Report Copy Title{Environment.NewLine}{Environment.NewLine}Session Report Heading: {targetLabel}{Environment.NewLine}Session Report Score: {session.NordevioScore}/100{Environment.NewLine}Session Report Rating: {session.Rating}{Environment.NewLine}Session Report Duration: {durationText}{Environment.NewLine}Report Average Ping: {averagePing}{Environment.NewLine}Report Ping Range: {pingRange}{Environment.NewLine}Report Jitter: {jitter}{Environment.NewLine}Report Packet Loss: {packetLoss}{Environment.NewLine}Session Report Stability: {session.StabilityScore}/100{Environment.NewLine}Session Report Spikes: {session.PingSpikeCount}{Environment.NewLine}Session Report Disconnects: {session.DisconnectCount}";

            Clipboard.SetText(reportText);
        }

        /// <summary>
        /// Hides the card's own buttons, lays the card out at a fixed width, renders it to a
        /// bitmap, then asks for a file and writes it as PNG. Rendering happens before the dialog,
        /// so cancelling discards a finished image.
        /// </summary>
        private void SaveSessionReportCardButton_Click(object sender, RoutedEventArgs e)
        {
            // The prior visibilities are captured so the finally block restores exactly them, even
            // when layout, rendering or writing throws.
            var closeVisibility = SessionReportCloseButton.Visibility;
            var copyVisibility = SessionReportCopyButton.Visibility;
            var saveVisibility = SessionReportSaveButton.Visibility;

            try
            {
                SessionReportCloseButton.Visibility = Visibility.Collapsed;
                SessionReportCopyButton.Visibility = Visibility.Collapsed;
                SessionReportSaveButton.Visibility = Visibility.Collapsed;

                const double cardWidth = 620;
                // Measuring with unbounded height lets the card report its natural height for a
                // width of 620. Math.Max keeps the height at least 1 because the bitmap needs
                // positive pixel sizes; a desired 431.2 becomes 432.
                SessionReportCard.Measure(new Size(cardWidth, double.PositiveInfinity));
                var cardHeight = Math.Max(1, Math.Ceiling(SessionReportCard.DesiredSize.Height));
                SessionReportCard.Arrange(new Rect(0, 0, cardWidth, cardHeight));
                SessionReportCard.UpdateLayout();

                var pixelWidth = Math.Max(1, (int)Math.Ceiling(cardWidth));
                var pixelHeight = Math.Max(1, (int)Math.Ceiling(cardHeight));
                var drawingVisual = new DrawingVisual();
                using (var drawingContext = drawingVisual.RenderOpen())
                {
                    // The brush fills a rectangle of the card's own measured size, so Stretch.Fill
                    // does not distort it.
                    var brush = new VisualBrush(SessionReportCard)
                    {
                        Stretch = Stretch.Fill,
                        AlignmentX = AlignmentX.Left,
                        AlignmentY = AlignmentY.Top
                    };
                    // For a right-to-left card, the drawing is flipped horizontally about x = 310
                    // (cardWidth / 2), which maps x to 620 − x and keeps the flipped image inside
                    // the 0–620 rectangle.
                    if (SessionReportCard.FlowDirection == FlowDirection.RightToLeft)
                    {
                        drawingContext.PushTransform(new ScaleTransform(-1, 1, cardWidth / 2, 0));
                    }

                    drawingContext.DrawRectangle(brush, null, new Rect(0, 0, cardWidth, cardHeight));
                }

                // At 96 DPI one device-independent unit is one pixel, so the image is 620 by
                // cardHeight pixels.
                var renderBitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                renderBitmap.Render(drawingVisual);

                // The suggested file name carries a local timestamp to the minute, so two saves in
                // the same minute suggest the same name.
                var dialog = new SaveFileDialog
                {
                    Title = "Session Report Save Dialog Title",
                    Filter = "PNG images (*.png)|*.png",
                    FileName = $"NordevioSessionScore-{DateTime.Now:yyyyMMdd-HHmm}.png",
                    AddExtension = true,
                    DefaultExt = ".png"
                };

                // ShowDialog returns a nullable bool; anything other than true counts as cancel,
                // and the finally block still runs.
                if (dialog.ShowDialog(this) != true)
                {
                    return;
                }

                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                // File.Create replaces any existing file at the chosen path.
                using (var stream = File.Create(dialog.FileName))
                {
                    encoder.Save(stream);
                }
            }
            catch (Exception ex)
            {
                // Every failure in the try block is logged and reported to the user here and is
                // not rethrown.
                global::ApiClient.FileLogger.LogEventInformation("SaveSessionReportCard", "Failed to save session report score card", ex);
                global::ApiModels.MessageBoxHelper.Show("Session Report Save Failed Title", "Session Report Save Failed Message", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                SessionReportCloseButton.Visibility = closeVisibility;
                SessionReportCopyButton.Visibility = copyVisibility;
                SessionReportSaveButton.Visibility = saveVisibility;
                // Drops any local Width and forces the card, scroll viewer and overlay to lay out
                // again after the fixed 620-wide arrange.
                SessionReportCard.ClearValue(FrameworkElement.WidthProperty);
                SessionReportCard.InvalidateMeasure();
                SessionReportCard.InvalidateArrange();
                SessionReportScrollViewer.InvalidateMeasure();
                SessionReportScrollViewer.InvalidateArrange();
                SessionReportOverlay.UpdateLayout();
            }
        }

        /// <summary>
        /// Collects one (processes, IP ranges) pair for the selected game and one for each selected
        /// app that has processes. It stores the list as `RouteGroups` and passes the same list
        /// instance to the tunnel inventory.
        /// </summary>
        private void RebuildRuleSets()
        {
            var activeRuleGroups = new List<(IReadOnlyCollection<string>, IReadOnlyCollection<string>)>();

            // The game combo box is ignored while `isClaimAllRunning` is set, so only app entries
            // contribute then.
            var selectedGame = isClaimAllRunning ? null : GameComboBox.SelectedItem as GameInfo;
            // A null game, null Processes or an empty list all skip the game.
            if (selectedGame?.Processes is { Count: > 0 })
            {
                activeRuleGroups.Add((selectedGame.Processes, selectedGame.IpRanges));
            }

            foreach (var app in AppEntries.Where(app => app.IsSelected && app.Processes.Count > 0))
            {
                activeRuleGroups.Add((app.Processes, app.IpRanges));
            }

            RouteGroups = activeRuleGroups;
            global::Tunnel.TunnelManager.ApplyCachedWireGuardInventory(activeRuleGroups);
        }

        /// <summary>
        /// Rebuilds `LogLines` as the case-insensitive union of the selected apps' process names;
        /// "Game.exe" and "game.exe" from two apps give one entry, with the first spelling kept.
        /// The selected apps' site domains go to the proxy controller, and both app lists and the
        /// counts are refreshed.
        /// </summary>
        private void RefreshAppLists()
        {
            LogLines.Clear();
            foreach (var app in AppEntries.Where(app => app.IsSelected))
            {
                foreach (var processName in app.Processes)
                {
                    if (!LogLines.Contains(processName, StringComparer.OrdinalIgnoreCase))
                    {
                        LogLines.Add(processName);
                    }
                }
            }
            global::App.Multimedia.ProxyController.SetProxyDomains(AppEntries.Where(app => app.IsSelected).SelectMany(app => app.SiteDomains));
            AppsListBox.Items.Refresh();
            DownloadAppsListBox.Items.Refresh();
            UpdateAppCounts();
        }

        /// <summary>
        /// Remembers the selected download server, rebuilds the country combo box from servers with
        /// an IP, filters and sorts those servers, then restores the selection or falls back to the
        /// first entry.
        /// </summary>
        private void RefreshDownloadServers()
        {
            // Only the Id is kept, because the entries list is cleared and refilled below.
            var selectedServerId = (DownloadServersListBox.SelectedItem as RouteEntry)?.Id;
            var availableCountries = ServerSnapshot
                .Where(option => option.HasIp)
                .Select(option => GetServerFilterCountry(option))
                .Where(label => !string.IsNullOrWhiteSpace(label))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(label => label, StringComparer.OrdinalIgnoreCase)
                .ToList();

            var previousCountryFilter = CachedChannel;
            isAllSelected = true;
            try
            {
                DownloadServerCountryFilterComboBox.Items.Clear();
                DownloadServerCountryFilterComboBox.Items.Add(("Filter Any Location"));
                foreach (var country in availableCountries)
                {
                    DownloadServerCountryFilterComboBox.Items.Add(country);
                }

                // The previous filter is matched by text, ignoring case. If that country no longer
                // exists, the selection falls back to "Filter Any Location", and `CachedChannel`
                // is updated to match.
                var selectedCountry = DownloadServerCountryFilterComboBox.Items
                    .Cast<object>()
                    .FirstOrDefault(item => string.Equals(item.ToString(), previousCountryFilter, StringComparison.OrdinalIgnoreCase));

                DownloadServerCountryFilterComboBox.SelectedItem = selectedCountry ?? ("Filter Any Location");
                CachedChannel = DownloadServerCountryFilterComboBox.SelectedItem?.ToString() ?? ("Filter Any Location");
            }
            finally
            {
                isAllSelected = false;
            }

            // This list keeps every server with an IP, available or not; unavailable ones are
            // pushed to the end by the sort.
            IEnumerable<RouteEntry> filtered = ServerSnapshot.Where(option => option.HasIp);
            // The picker receives the full IP-bearing list before its own filter narrows the
            // sequence that is passed in.
            DownloadPicker.SetServers(filtered.ToList());
            filtered = DownloadPicker.ApplyFilter(filtered);
            if (!string.Equals(CachedChannel, ("Filter Any Location"), StringComparison.OrdinalIgnoreCase))
            {
                filtered = filtered.Where(option => GetServerFilterCountry(option).Equals(CachedChannel, StringComparison.OrdinalIgnoreCase));
            }

            // Order: available first, then by latency (missing latency counts as int.MaxValue),
            // then RouteScore ascending, then name. Available at 80 ms, available with no latency,
            // and unavailable at 20 ms sort in that order.
            var sorted = filtered
                .OrderBy(option => option.IsAvailable ? 0 : 1)
                .ThenBy(option => option.LatencyMs ?? int.MaxValue)
                .ThenBy(option => option.RouteScore)
                .ThenBy(option => option.Name, StringComparer.OrdinalIgnoreCase)
                .ToList();

            DownloadServerEntries.Clear();
            foreach (var server in sorted)
            {
                DownloadServerEntries.Add(server);
            }

            // The Id is compared ignoring case; if the server is gone, SelectedItem becomes null
            // and the next block selects the first row.
            if (!string.IsNullOrWhiteSpace(selectedServerId))
            {
                DownloadServersListBox.SelectedItem = DownloadServerEntries.FirstOrDefault(option =>
                    string.Equals(option.Id, selectedServerId, StringComparison.OrdinalIgnoreCase));
            }

            if (DownloadServersListBox.SelectedItem is null && DownloadServerEntries.Count > 0)
            {
                DownloadServersListBox.SelectedIndex = 0;
            }

            DownloadServersListBox.Items.Refresh();
        }

        /// <summary>
        /// Ignores changes raised while the combo box is being repopulated, and the null selection
        /// that Items.Clear produces.
        /// </summary>
        private void DownloadServerCountryFilterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isAllSelected || DownloadServerCountryFilterComboBox.SelectedItem is null)
            {
                return;
            }

            CachedChannel = DownloadServerCountryFilterComboBox.SelectedItem.ToString() ?? ("Filter Any Location");
            RefreshDownloadServers();
        }

        /// <summary>
        /// Rebuilds the main list's country combo box from every server, restoring the previous
        /// filter text or falling back to "Filter Any Location". Unlike `RefreshDownloadServers`,
        /// it sets no suppression flag around the repopulation.
        /// </summary>
        private void RefreshServerCountryFilter()
        {
            var previousCountryFilter = CachedVersion;
            ServerCountryFilterComboBox.Items.Clear();
            ServerCountryFilterComboBox.Items.Add(("Filter Any Location"));

            foreach (var countryLabel in ServerSnapshot
                         .Select(server => GetServerFilterCountry(server))
                         .Where(name => !string.IsNullOrWhiteSpace(name))
                         .Distinct(StringComparer.OrdinalIgnoreCase)
                         .OrderBy(name => name, StringComparer.OrdinalIgnoreCase))
            {
                ServerCountryFilterComboBox.Items.Add(countryLabel);
            }

            var selected = ServerCountryFilterComboBox.Items
                .Cast<object>()
                .FirstOrDefault(item => string.Equals(item.ToString(), previousCountryFilter, StringComparison.OrdinalIgnoreCase));
            ServerCountryFilterComboBox.SelectedItem = selected ?? ("Filter Any Location");
            CachedVersion = ServerCountryFilterComboBox.SelectedItem?.ToString() ?? ("Filter Any Location");
        }

        /// <summary>
        /// Resets and re-marks the best route, filters to available servers by country and regional
        /// search, sorts, and refills `ServerEntries`. It then restores the prior selection and
        /// rebuilds the region list.
        /// </summary>
        private void RefreshServerList()
        {
            var previousServerId = (ServersListBox.SelectedItem as RouteEntry)?.Id;

            foreach (var serverItem in ServerSnapshot)
            {
                serverItem.IsBestRoute = false;
            }

            // The best route is the available server with the lowest latency, with missing latency
            // counted as 10000 and ties broken by name. A server at 45 ms beats one with no
            // latency.
            var bestRouteCandidate = ServerSnapshot
                .Where(server => server.IsAvailable)
                .OrderBy(server => server.LatencyMs ?? 10000L)
                .ThenBy(server => server.Name, StringComparer.OrdinalIgnoreCase)
                .FirstOrDefault();
            if (bestRouteCandidate is not null)
            {
                bestRouteCandidate.IsBestRoute = true;
            }

            IEnumerable<RouteEntry> filtered = ServerSnapshot.Where(server => server.IsAvailable);
            if (!string.Equals(CachedVersion, ("Filter Any Location"), StringComparison.OrdinalIgnoreCase))
            {
                filtered = filtered.Where(server => GetServerFilterCountry(server).Equals(CachedVersion, StringComparison.OrdinalIgnoreCase));
            }
            filtered = ApplyRegionalSearchFilter(filtered);

            // The best route always sorts first, whatever the latency of the others.
            var sorted = filtered
                .OrderBy(server => server.IsBestRoute ? 0 : 1)
                .ThenBy(server => server.LatencyMs ?? int.MaxValue)
                .ThenBy(server => server.IsAvailable ? 0 : 1)
                .ThenBy(server => server.Name, StringComparer.OrdinalIgnoreCase)
                .ToList();

            ServerEntries.Clear();
            foreach (var serverItem in sorted)
            {
                ServerEntries.Add(serverItem);
            }

            if (!string.IsNullOrWhiteSpace(previousServerId))
            {
                // Unlike the download list, this Id match is ordinal and case-sensitive.
                var previousServer = ServerEntries.FirstOrDefault(server => server.Id == previousServerId);
                if (previousServer is not null)
                {
                    ServersListBox.SelectedItem = previousServer;
                }
            }

            if (ServersListBox.SelectedItem is null && ServerEntries.Count > 0)
            {
                ServersListBox.SelectedIndex = 0;
            }

            ServersListBox.Items.Refresh();
            RebuildRegionList();
        }

        private void RequestServerListRefresh()
        {
            RefreshServerList();
        }

        /// <summary>
        /// Stores the chosen label as the main list's country filter and rebuilds the list; a null
        /// selection, as after Items.Clear, is ignored.
        /// </summary>
        private void ServerCountryFilterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ServerCountryFilterComboBox.SelectedItem is null)
            {
                return;
            }

            CachedVersion = ServerCountryFilterComboBox.SelectedItem.ToString() ?? ("Filter Any Location");
            RefreshServerList();
        }

        /// <summary>
        /// Returns the trimmed exit country, or "Other Location" when it is null or blank; "
        /// Germany " gives "Germany", and "  " gives "Other Location". Combo items, filters and
        /// region groups all use this label.
        /// </summary>
        private static string GetServerFilterCountry(RouteEntry server)
        {
            var exitCountry = !string.IsNullOrWhiteSpace(server.ExitCountry) ? server.ExitCountry.Trim() : null;
            return exitCountry ?? ("Other Location");
        }

        private IEnumerable<RouteEntry> GetActiveServers()
        {
            return ServerSnapshot.Where(server => server.IsAvailable);
        }

        /// <summary>
        /// In advanced mode nothing is narrowed. Otherwise non-empty trimmed search text takes
        /// precedence, and only when it is empty does a chosen `vlanLobbyName` restrict servers to
        /// that exact country label, ignoring case.
        /// </summary>
        private IEnumerable<RouteEntry> ApplyRegionalSearchFilter(IEnumerable<RouteEntry> servers)
        {
            if (ShowAdvanced)
            {
                return servers;
            }

            var searchText = PendingCredential.Trim();
            if (searchText.Length > 0)
            {
                return servers.Where(new LocationTextFilter { Text = searchText, Owner = this }.MatchesSearchText);
            }

            if (vlanLobbyName is not null)
            {
                return servers.Where(server => string.Equals(GetServerFilterCountry(server), vlanLobbyName, StringComparison.OrdinalIgnoreCase));
            }

            return servers;
        }

        /// <summary>
        /// Outside advanced mode the key is `vlanLobbyName`, or empty when none is set; in advanced
        /// mode it is `PendingUsername`. An empty key equals the Key of the "All Locations" row.
        /// </summary>
        private string GetSelectedRegionKey()
        {
            if (!ShowAdvanced)
            {
                return vlanLobbyName ?? string.Empty;
            }

            return PendingUsername;
        }

        /// <summary>
        /// Rebuilds `ServerRegions` from the available servers, grouped by country label, with
        /// `isVlanRefreshing` held true for the whole rebuild and reset in the finally block even
        /// on failure.
        /// </summary>
        private void RebuildRegionList()
        {
            ApplyLayoutDirection();
            isVlanRefreshing = true;
            try
            {
                var searchText = PendingCredential.Trim();
                // "Other Location" sorts last and the rest alphabetically, so Other Location,
                // Germany and Canada become Canada, Germany, Other Location.
                var groups = GetActiveServers()
                    .GroupBy(GetServerFilterCountry, StringComparer.OrdinalIgnoreCase)
                    .OrderBy(group => string.Equals(group.Key, "Other Location", StringComparison.OrdinalIgnoreCase) ? 1 : 0)
                    .ThenBy(group => group.Key, StringComparer.OrdinalIgnoreCase)
                    .ToList();

                ServerRegions.Clear();
                if (ShowAdvanced)
                {
                    // The "All Locations" row appears only in advanced mode, and only when the
                    // search is empty or is a substring of "All Locations", such as "loc".
                    if (searchText.Length == 0 || "All Locations".Contains(searchText, StringComparison.OrdinalIgnoreCase))
                    {
                        var activeServers = GetActiveServers().ToList();
                        ServerRegions.Add(new global::Tunnel.ServerListItem
                        {
                            Key = string.Empty,
                            Title = string.Concat(global::ApiClient.Localizer.TranslateText("All Locations"), " (", global::ApiClient.Localizer.TranslateText("Best Route"), ")"),
                            Subtitle = Controls.ServerPicker.FormatServerCount(activeServers.Count),
                            PingText = Controls.ServerPicker.FormatMinLatency(activeServers)
                        });
                    }
                }

                foreach (var group in groups)
                {
                    // Matching uses the untranslated key, while the row shows the translated
                    // title.
                    if (searchText.Length <= 0 || group.Key.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                    {
                        ServerRegions.Add(new global::Tunnel.ServerListItem
                        {
                            Key = group.Key,
                            Title = global::ApiClient.Localizer.TranslateText(group.Key),
                            Subtitle = Controls.ServerPicker.FormatServerCount(group.Count()),
                            PingText = Controls.ServerPicker.FormatMinLatency(group),
                            Flag = group.FirstOrDefault(),
                            ChevronVisibility = ShowAdvanced ? Visibility.Collapsed : Visibility.Visible
                        });
                    }
                }

                // In advanced mode the row whose key equals `PendingUsername` is selected, or none
                // if no row matches; otherwise the selection is cleared.
                ServerRegionListBox.SelectedItem = ShowAdvanced
                    ? ServerRegions.FirstOrDefault(MatchesSearchKey)
                    : null;
            }
            finally
            {
                isVlanRefreshing = false;
            }
        }

        private bool MatchesSearchKey(global::Tunnel.ServerListItem region)
        {
            return string.Equals(region.Key, PendingUsername, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Persian switches the region list, search box and hint to right-to-left; the hint's
        /// 13-unit margin moves to the right side to follow its alignment.
        /// </summary>
        private void ApplyLayoutDirection()
        {
            var isPersian = global::ApiClient.Localizer.IsPersian;
            var serverFlowDirection = isPersian ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            ServerRegionListBox.FlowDirection = serverFlowDirection;
            ServerSearchTextBox.FlowDirection = serverFlowDirection;
            ServerSearchTextBox.TextAlignment = isPersian ? TextAlignment.Right : TextAlignment.Left;
            ServerSearchHint.FlowDirection = serverFlowDirection;
            ServerSearchHint.HorizontalAlignment = isPersian ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            ServerSearchHint.Margin = isPersian ? new Thickness(0, 0, 13, 0) : new Thickness(13, 0, 0, 0);
        }
    }
}
