/*
 * Runs the window's server-list page, VPN shutdown, running-process scans and a DNS benchmark
 * panel. The server-list button refreshes access state and requires a game or selected apps. It
 * then switches pages and refreshes the server list. The DNS panel probes known resolvers one at a
 * time into ServiceEvents. After each probe, RunDnsBenchmark reranks the results so the list,
 * fastestServer and the current-DNS readout agree. The power button resets an applied DNS, or
 * picks up to two relay entry addresses, saves the region and applies them, while detailTextLocked
 * blocks re-entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ApiModels;
using ApiClient;
using App.Applications;
using App.Multimedia;
using Resources;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set while the DNS power action runs so a second click returns at once; the finally block
        /// clears it.
        /// </summary>
        private bool detailTextLocked;
        /// <summary>
        /// Top-ranked result with a finite average, or null; cleared before a new benchmark and
        /// recomputed by RunDnsBenchmark.
        /// </summary>
        private ProbeResult? fastestServer;
        /// <summary>
        /// True once InitializeDiscoveryAsync found at least one entry address, which lets the
        /// power button skip discovery.
        /// </summary>
        private bool isPopoutOpen;
        private string? selectedRegion;

        /// <summary>
        /// Access state is refreshed first so the CanUseVpn check sees current values; nothing
        /// happens unless the app request view is open and VPN use is allowed.
        /// </summary>
        private async void HomeShowServersButton_Click(object sender, RoutedEventArgs e)
        {
            await RefreshAccessStatusAsync();

            if (this.isAppRequestOpen && this.VlanSessionState.CanUseVpn)
            {
                // While claim-all runs, the combo box choice is ignored and only selected apps
                // count.
                GameInfo? selectedGame = this.isClaimAllRunning ? null : this.GameComboBox!.SelectedItem as GameInfo;
                List<Application2> selectedApps = this.AppEntries.Where(app => app.IsSelected).ToList();
                if (selectedGame == null && selectedApps.Count == 0)
                {
                    MessageBoxHelper.Show("Select a game before opening the server list.", StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                    return;
                }

                SaveScrollAndSelection();
                this.HomePage.Visibility = Visibility.Collapsed;
                this.ServerPage.Visibility = Visibility.Visible;
                this.ConnectingPage.Visibility = Visibility.Collapsed;
                this.ConnectedPage.Visibility = Visibility.Collapsed;
                UpdateConnectButton();

                if (selectedGame != null)
                {
                    this.ServerPageSelectedGameText.Text = selectedGame.Name;
                    this.ServerPageSelectedGameImage.Source = selectedGame.IconImage;
                }
                else
                {
                    this.ServerPageSelectedGameText.Text = "No Game";
                    this.ServerPageSelectedGameImage.Source = null;
                }

                this.ServerPageSelectedAppsList.ItemsSource = selectedApps;
                this.ServerPageSelectedAppsCountText.Text = $"{StringTable.TextAt13056()}{selectedApps.Count}{StringTable.TextAt13058()}";
                this.ServerAutoTestStatusText.Text = "Testing all servers for best connection...";
                // The status text changes to the selected message only after the awaited refresh
                // returns.
                await RefreshServerListAsync(false);
                this.ServerAutoTestStatusText.Text = "Best connection selected";
            }
        }

        /// <summary>
        /// Returns at once when not connected, so a second call does nothing.
        /// </summary>
        private async Task StopVpnAsync(bool hideServerPage)
        {
            if (!this.discordConnected)
            {
                return;
            }

            // The timer stops before a final traffic sample, and those totals feed the toast from
            // ShowConnectionSummary.
            this.graphTimer?.Stop();
            this.graphTimer = null;
            this.SampleTrafficTotals();
            this.discordConnected = false;
            PresenceClient.ClearPresenceAsync();
            this.selectedRegions = null;
            this.ServerRecordsByName.Clear();
            ExitKeys.KnownIds.Clear();

            try
            {
                // A tunnel failure is only logged, so the proxy restore and UI updates below still
                // run; the proxy restore swallows any exception.
                await global::Tunnel.TunnelManager.StopAllAsync(this.ApiClient, this.activityDetails, true);
            }
            catch (Exception ex) { FileLogger.LogError("start_and_ready_games", "start_and_ready_games_failed", ex.GetType().Name, null); }
            try { ProxyController.RestoreAndStop(); } catch { }
            this.RefreshCollectionViews();
            this.UpdateConnectButton();
            this.UpdateSidebarStatusDot();
            this.SetConnectionStatus("You can now play games! Have fun! :D", ThemePalette.MutedHex, "VPN Stopped!");
            this.ShowConnectionSummary();
            if (hideServerPage) { this.ShowHomeAndRefresh(); }
            FileLogger.LogWarning("start_and_ready_games", "start_and_ready_games_completed", null, null);
        }

        /// <summary>
        /// Results of the per-app tasks are flattened and deduplicated ignoring case, so "C:\A" and
        /// "c:\a" give one entry; any exception yields an empty array.
        /// </summary>
        private async Task<string[]> ReadApplicationDownloadRootsAsync(IReadOnlyList<Application2> applications)
        {
            try
            {
                var tasks = new List<Task<string[]>>();

                return (await Task.WhenAll(tasks))
                    .SelectMany(roots => roots)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToArray();
            }
            catch (Exception ex)
            {
                FileLogger.LogError("process_scan", "app_download_roots_scan", ex.GetType().Name, null);
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// Returns an empty array when there is no game or it lists no process names.
        /// </summary>
        private async Task<string[]> ReadRunningSelectedGameNamesForGameAsync(GameInfo? game)
        {
            if (game == null || game.Processes == null || game.Processes.Count == 0)
            {
                return Array.Empty<string>();
            }

            try
            {
                // The token goes to Task.Run; a cancellation exception is caught below and gives
                // an empty array.
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(8));

                var relatedProcessIds = game.Id;
                var processNames = game.Processes.ToList();
                return await Task.Run(() => ReadRunningGameProcessNames(relatedProcessIds, processNames), timeout.Token);
            }
            catch (Exception ex)
            {
                FileLogger.LogError("process_scan", "game_process_scan", ex.GetType().Name, null);
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// Clears old results and the fastest marker, shows the current DNS, then probes each known
        /// server in turn.
        /// </summary>
        private async void UpdateDnsServersAsync()
        {
            ServiceEvents.Clear();
            this.fastestServer = null;
            ((ItemsControl)DnsResultsList).ItemsSource = null;
            RefreshDnsCurrent();

            try
            {
                var dnsServers = DnsResolverFinder.KnownServers;
                var serverCount = dnsServers.Length;
                for (var index = 0; index < serverCount; index++)
                {
                    var server = dnsServers[index];
                    DnsUpdatedText.Text = $"Testing {server.Name}... {index + 1}/{serverCount}";
                    // A placeholder with NaN latency and zero successes shows the row, ranked
                    // index + 1, while its probe runs.
                    var placeholder = new ProbeResult(server.Name, server.Primary, server.Secondary, double.NaN, 0) { Rank = index + 1 };
                    ServiceEvents.Add(placeholder);
                    ((ItemsControl)DnsResultsList).ItemsSource = ServiceEvents.Select((result, i) => { result.Rank = i + 1; return result; }).ToList();
                    var result = await DnsResolverFinder.ProbeServer(server.Name, server.Primary, server.Secondary, default);
                    // The placeholder is always the last entry because one row is added per
                    // iteration, so the real result replaces it before reranking.
                    ServiceEvents[ServiceEvents.Count - 1] = result;
                    RunDnsBenchmark();
                }

                // The final rerank also sets the list when there are zero known servers.
                RunDnsBenchmark();
                DnsUpdatedText.Text = $"Tested {ServiceEvents.Count} known servers at {DateTime.Now:h:mm:ss tt}";
            }
            catch (Exception ex)
            {
                // Any failure ends the loop and shows its message; results gathered so far stay
                // listed.
                DnsUpdatedText.Text = ex.Message;
            }
        }

        /// <summary>
        /// After the lookup and a 300 ms wait, the current DNS is reread and results reranked;
        /// errors go to a message box.
        /// </summary>
        private async void RefreshAllDnsAsync()
        {
            try
            {
                await DnsResolverFinder.RunLookupAsync();
                await Task.Delay(300);
                RefreshDnsCurrent();
                RunDnsBenchmark();
                DnsUpdatedText.Text = $"All servers tested at {DateTime.Now:h:mm:ss tt}";
            }
            catch (Exception ex)
            {
                MessageBoxHelper.Show(ex.Message, "Refresh Error", MessageBoxButton.OK, MessageBoxImage.Error, null);
            }
        }

        private async void OnPowerButtonClickAsync(object? sender, RoutedEventArgs? e)
        {
            if (this.detailTextLocked)
            {
                return;
            }

            this.detailTextLocked = true;
            this.DnsPowerButton.IsEnabled = false;
            try
            {
                // When optimized DNS is already applied, the click resets it instead; the finally
                // block still re-enables the button and refreshes status.
                if (DnsStatus.IsApplied)
                {
                    await DnsStatus.ResetAsync();
                    return;
                }

                ShowDnsDetail(Localizer.TranslateText("Using optimized DNS..."), false);
                // Discovery runs only until it has found addresses.
                if (!this.isPopoutOpen)
                {
                    await InitializeDiscoveryAsync();
                }

                if (this.RecentNames.Count == 0)
                {
                    ShowDnsDetail(Localizer.TranslateText("No DNS server is selected yet."), true);
                    return;
                }

                await LoadCachedCatalogAsync(true);
                // A false result from saving the region stops before anything is applied.
                if (!await SaveRegionAsync(true))
                {
                    return;
                }

                // Applies the addresses in RecentNames, at most two from discovery.
                if (!await DnsStatus.ApplyAsync(this.RecentNames))
                {
                    ShowDnsDetail(Localizer.TranslateText("The selected DNS could not be applied."), true);
                }
            }
            finally
            {
                this.detailTextLocked = false;
                this.DnsPowerButton.IsEnabled = true;
                UpdateDnsStatus();
            }
        }

        /// <summary>
        /// The clicked element's Tag holds the region; a non-string Tag is ignored.
        /// </summary>
        private async void DnsRegionOption_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element && element.Tag is string tag)
            {
                this.selectedRegion = tag;
                UpdateDnsStatus();
                await SaveRegionAsync(false);
            }
        }

        /// <summary>
        /// Every route card sets DefaultRegion; only for a tag other than that one table text is
        /// the region choice cleared and the region saved.
        /// </summary>
        private async void DnsRouteCard_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element && element.Tag is string tag)
            {
                this.DefaultRegion = tag;
                if (tag != StringTable.TextAt13021())
                {
                    this.selectedRegion = null;
                }

                UpdateDnsStatus();
                if (tag != StringTable.TextAt13021())
                {
                    await SaveRegionAsync(false);
                }
            }
        }

        private async Task InitializeDiscoveryAsync()
        {
            // Keeps servers that are online, not under maintenance, and whose EntryHost parses as
            // an IP address, ordered by the cached sort key.
            var relays = ServerSnapshot.Where(server => DelegateCache2.Instance.IsOnlineNotMaintenance(server) && IPAddress.TryParse(server.EntryHost, out _))
                .OrderBy(DelegateCache2.Instance.GetSortKey).ToList();
            SessionList = relays.Select(server => new global::App.Models.ServerRegion { Id = server.Id, Region = server.ExitCountryCode, Name = server.Name }).ToList();
            // The first two distinct entry hosts in sort order become the DNS addresses; hosts A,
            // A, B, C give A and B.
            RecentNames = relays.Select(server => server.EntryHost).Distinct().Take(2).ToList();
            isPopoutOpen = RecentNames.Count > 0;
            if (!string.IsNullOrWhiteSpace(activityDetails))
            {
                try
                {
                    // A null response gives empty text; a failure is logged as a warning and
                    // leaves the text unchanged.
                    DnsIpText.Text = (await ApiClient.GetIpInfoAsync(activityDetails))?.Name ?? string.Empty;
                }
                catch (Exception ex)
                {
                    FileLogger.LogWarning(StringTable.DnsLogCategory(), "dns.ip_info_failed", ex.GetType().Name, null);
                }
            }

            UpdateDnsStatus();
        }

        private void RefreshDnsCurrent()
        {
            // The active network's DNS list is split by a table separator; its first address is
            // matched to a result's Primary to show name, rank and latency.
            var servers = Probe.GetActiveNetwork().DnsServers.Split(StringTable.TextAt20504());
            var current = ServiceEvents.FirstOrDefault(result => result.Primary == servers[0]);
            DnsServer1Text.Text = servers[0];
            // With only one configured address, the second line shows fallback text.
            DnsServer2Text.Text = servers.ElementAtOrDefault(1) ?? StringTable.TextAt7069();
            DnsCurrentNameText.Text = current?.Name ?? StringTable.ajc();
            DnsCurrentAddressText.Text = string.Join(StringTable.TextAt12545(), servers);
            DnsCurrentRankText.Text = current == null ? StringTable.TextAt7069() : "#" + current.Rank;
            DnsCurrentLatencyText.Text = current?.LatencyDisplay ?? StringTable.TextAt7069();
        }

        private void RunDnsBenchmark()
        {
            // NaN averages sort as infinity, so failed or unprobed rows go last, and ties go to
            // more successes; averages 20, NaN, 12 rank 12, 20, NaN.
            var ranked = ServiceEvents.OrderBy(result => double.IsNaN(result.AverageMs) ? double.PositiveInfinity : result.AverageMs)
                .ThenByDescending(result => result.Successes).ToList();
            for (var index = 0; index < ranked.Count; index++)
            {
                ranked[index].Rank = index + 1;
                // Only the first row with a finite average is flagged; if every average is NaN,
                // none is fastest and fastestServer becomes null.
                ranked[index].IsFastest = index == 0 && double.IsFinite(ranked[index].AverageMs);
            }

            fastestServer = ranked.FirstOrDefault(result => result.IsFastest);
            DnsResultsList.ItemsSource = ranked;
        }

        private static string[] ReadRunningGameProcessNames(string gameId, List<string> processNames)
        {
            // Process names that throw when read become empty strings; the set ignores case.
            var running = Process.GetProcesses().Select(process =>
            {
                try
                {
                    return process.ProcessName;
                }
                catch
                {
                    return string.Empty;
                }
            }).ToHashSet(StringComparer.OrdinalIgnoreCase);
            // Each configured name is compared without its extension, so "game.exe" matches a
            // process "Game"; the configured names are returned as given.
            return processNames.Where(name => running.Contains(System.IO.Path.GetFileNameWithoutExtension(name))).ToArray();
        }

        private void ShowConnectionSummary()
        {
            // Shows a toast only when a session record exists.
            if (bandwidthHistory is { } session)
            {
                // Down and up bytes are summed over all apps and divided by 1048576, so 3145728
                // bytes show as 3.0 MB; duration is time since the session start.
                var megabytes = session.appStats.Values.Sum(traffic => traffic.baseDown + traffic.baseUp) / 1048576d;
                ShowToast($"{Localizer.TranslateText("Session")}{StringTable.TextAt13138()}{DateTime.UtcNow - session.startedUtc:hh\\:mm\\:ss}{StringTable.ConnectedRouteSeparator()}{megabytes:0.0} MB");
            }
        }
    }
}
