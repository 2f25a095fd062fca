using System;
using System.Collections.Generic;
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
        private async void HomeShowServersButton_Click(object sender, RoutedEventArgs e)
        {
            await RefreshAccessStatusAsync();

            if (this.isAppRequestOpen && this.VlanSessionState.CanUseVpn)
            {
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
                await RefreshServerListAsync(false);
                this.ServerAutoTestStatusText.Text = "Best connection selected";
            }
        }

        private async Task StopVpnAsync(bool hideServerPage)
        {
            if (!this.discordConnected)
            {
                return;
            }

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
                await TunnelManager.StopAllAsync(this.ApiClient, this.activityDetails, true);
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

        private async Task<string[]> ReadRunningSelectedGameNamesForGameAsync(GameInfo? game)
        {
            if (game == null || game.Processes == null || game.Processes.Count == 0)
            {
                return Array.Empty<string>();
            }

            try
            {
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
                    var placeholder = new ProbeResult(server.Name, server.Primary, server.Secondary, double.NaN, 0) { Rank = index + 1 };
                    ServiceEvents.Add(placeholder);
                    ((ItemsControl)DnsResultsList).ItemsSource = ServiceEvents.Select((result, i) => { result.Rank = i + 1; return result; }).ToList();
                    var result = await DnsResolverFinder.ProbeServer(server.Name, server.Primary, server.Secondary, default);
                    ServiceEvents[ServiceEvents.Count - 1] = result;
                    RunDnsBenchmark();
                }

                RunDnsBenchmark();
                DnsUpdatedText.Text = $"Tested {ServiceEvents.Count} known servers at {DateTime.Now:h:mm:ss tt}";
            }
            catch (Exception ex)
            {
                DnsUpdatedText.Text = ex.Message;
            }
        }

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

        private async void DnsPowerButton_Click(object? sender, RoutedEventArgs? e)
        {
            if (this.detailTextLocked)
            {
                return;
            }

            this.detailTextLocked = true;
            this.DnsPowerButton.IsEnabled = false;
            try
            {
                if (DnsStatus.IsApplied)
                {
                    await DnsStatus.ResetAsync();
                    return;
                }

                Ping(Localizer.TranslateText("Using optimized DNS..."), false);
                if (!this.isPopoutOpen)
                {
                    await InitializeDiscoveryAsync();
                }

                if (this.RecentNames.Count == 0)
                {
                    Ping(Localizer.TranslateText("No DNS server is selected yet."), true);
                    return;
                }

                await LoadCachedCatalogAsync(true);
                if (!await RefreshDnsSelectionAsync(true))
                {
                    return;
                }

                if (!await DnsStatus.ApplyAsync(this.RecentNames))
                {
                    Ping(Localizer.TranslateText("The selected DNS could not be applied."), true);
                }
            }
            finally
            {
                this.detailTextLocked = false;
                this.DnsPowerButton.IsEnabled = true;
                UpdateDnsStatus();
            }
        }

        private async void DnsRegionOption_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element && element.Tag is string tag)
            {
                this.selectedRegion = tag;
                UpdateDnsStatus();
                await RefreshDnsSelectionAsync(false);
            }
        }

        private async void DnsRegionGroup_Click(object sender, RoutedEventArgs e)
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
                    await RefreshDnsSelectionAsync(false);
                }
            }
        }
    }
}
