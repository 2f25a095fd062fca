using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        private static async Task<long?> MeasurePingAsync(RouteEntry endpoint, CancellationToken cancellation = default(CancellationToken))
        {
            string? host = endpoint.EntryHost?.Trim();
            if (string.IsNullOrWhiteSpace(host))
            {
                return null;
            }
            try
            {
                if (!MainWindow.resolvedAddresses.TryGetValue(host!, out IPAddress? address))
                {
                    if (IPAddress.TryParse(host, out IPAddress? parsedAddress))
                    {
                        address = parsedAddress;
                    }
                    else
                    {
                        address = (from candidate in await Dns.GetHostAddressesAsync(host!, cancellation)
                                   where candidate.AddressFamily == AddressFamily.InterNetwork
                                   select candidate).FirstOrDefault<IPAddress>();
                    }
                    if (address is null)
                    {
                        return null;
                    }
                    MainWindow.resolvedAddresses[host!] = address;
                }
                using (UdpClient udpClient = new UdpClient(address!.AddressFamily))
                {
                    udpClient.Connect(address, NetworkCheck.UdpEchoPort);
                    byte[] bytes = Encoding.ASCII.GetBytes(StringTable.BHf() + Guid.NewGuid().ToString(StringTable.atA()).Substring(0, 12));
                    using (CancellationTokenSource timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellation))
                    {
                        timeoutSource.CancelAfter(TimeSpan.FromMilliseconds(1500.0));
                        Stopwatch stopwatch = Stopwatch.StartNew();
                        await udpClient.SendAsync(bytes, timeoutSource.Token);
                        UdpReceiveResult udpReceiveResult = await udpClient.ReceiveAsync(timeoutSource.Token);
                        stopwatch.Stop();
                        return udpReceiveResult.Buffer.SequenceEqual(bytes) ? new long?(Math.Max(1L, stopwatch.ElapsedMilliseconds)) : null;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                bool isCancellationRequested = cancellation.IsCancellationRequested;
                if (isCancellationRequested)
                {
                    throw;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        private async void ProfileNavButton_Click(object sender, RoutedEventArgs e)
        {
            this.ShowOnlyPage(this.ProfilePage);
            this.SelectNavButton(this.ProfileNavButton);
            await this.RefreshServersAsync();
        }

        private async Task RefreshServersAsync()
        {
            await this.RefreshAccessStatusAsync();
            await this.RefreshReferralInfoAsync();
        }

        private void RefreshAllowList()
        {
            this.RamAllowListBox.ItemsSource = this.settings.RamCleanerAllowList.ToList();
        }

        private void RefreshRamUsage()
        {
            Microsoft.VisualBasic.Devices.ComputerInfo memory = new Microsoft.VisualBasic.Devices.ComputerInfo();
            double totalGb = memory.TotalPhysicalMemory / 1073741824.0;
            double usedGb = totalGb - memory.AvailablePhysicalMemory / 1073741824.0;
            double percent = totalGb > 0 ? Math.Clamp(usedGb / totalGb * 100.0, 0.0, 99.99) : 0.0;
            double angle = percent * 3.6 * Math.PI / 180.0;
            this.RamUsageArc.Data = System.Windows.Media.Geometry.Parse(string.Format(CultureInfo.InvariantCulture, "M60,0 A60,60 0 {0} 1 {1:0.##},{2:0.##}", percent > 50 ? 1 : 0, 60 + 60 * Math.Sin(angle), 60 - 60 * Math.Cos(angle)));
            this.RamUsageProgress.Value = percent;
            this.RamUsagePercentText.Text = percent.ToString("0", CultureInfo.InvariantCulture) + "%";
            this.RamUsageText.Text = usedGb.ToString("0.0", CultureInfo.InvariantCulture) + " GB";
            this.RamTotalText.Text = totalGb.ToString("0.0", CultureInfo.InvariantCulture) + " GB";
        }

        private async Task ConfirmSaveProfilesAsync()
        {
            this.LastLoginTime = DateTime.UtcNow;
            FileLogger.LogError(StringTable.LoadCachedString744(), StringTable.BHG(), StringTable.BHg(), null);
            if (MessageBoxHelper.ShowConfirm(StringTable.BHH(), StringTable.BHh() + MainWindow.DecorateText(StringTable.TextAt10256()) + StringTable.BHI() + MainWindow.DecorateText(StringTable.TextAt10256()) + StringTable.BHi() + MainWindow.DecorateText(StringTable.BfF()) + StringTable.BHJ() + MainWindow.DecorateText(StringTable.PO()) + StringTable.BHj() + MainWindow.DecorateText(StringTable.Pp()) + StringTable.BHK() + MainWindow.DecorateText(StringTable.BHk()) + StringTable.BHL() + MainWindow.DecorateText(StringTable.BHl()) + StringTable.BHM(), StringTable.BHm(), StringTable.aaG(), MessageBoxImage.Warning, null) == MessageBoxResult.Yes)
            {
                await this.SaveSettingsAsync();
            }
        }

        private async void RamAddAllowAppButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = StringTable.BHN();
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog().GetValueOrDefault())
            {
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                if (!this.settings.RamCleanerAllowList.Contains(fileNameWithoutExtension, StringComparer.OrdinalIgnoreCase))
                {
                    this.settings.RamCleanerAllowList.Add(fileNameWithoutExtension);
                }
                await SettingsStore.SaveAsync(this.settings);
                this.RefreshAllowList();
            }
        }

        private async void RamCleanButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.RamCleanResultText.Text = StringTable.aqQ();
                MetricsSnapshot result = await RamCleaner.CleanAsync(this.settings.RamCleanerAllowList);
                this.RamCleanResultText.Text = StringTable.BHn() + result.ProcessesTrimmed + StringTable.BHO() + (result.FreedBytes / 1024.0 / 1024.0).ToString(StringTable.TextAt12665()) + StringTable.TextAt7244();
                this.RefreshRamUsage();
            }
            catch (Exception ex)
            {
                this.RamCleanResultText.Text = ex.Message;
            }
        }

        private async void RamRemoveAllowAppButton_Click(object sender, RoutedEventArgs e)
        {
            string? selected = this.RamAllowListBox.SelectedItem as string;
            if (selected is not null)
            {
                this.settings.RamCleanerAllowList.RemoveAll(item => string.Equals(item, selected, StringComparison.OrdinalIgnoreCase));
                await SettingsStore.SaveAsync(this.settings);
                this.RefreshAllowList();
            }
        }

        private async Task StopTunnelAndRefreshAsync()
        {
            if (this.isQuitRequested || this.isClosingToTray)
            {
                return;
            }
            this.isClosingToTray = true;
            try
            {
                try
                {
                    await global::Tunnel.TunnelManager.StopTunnelWithLockAsync();
                }
                catch (Exception ex)
                {
                    FileLogger.LogEventInformation(StringTable.LoadCachedString744(), StringTable.BHo(), ex, null, null);
                }
            }
            finally
            {
                this.isClosingToTray = false;
            }
            await this.RestartSessionAsync();
        }

        private async Task RefreshDeviceAsync(SavedSelection target)
        {
            MainWindow.ServerItem dashboardEntry = this.FindItemByKey(target.TargetKey);
            IReadOnlyList<string> processNames = await this.GetProcessNamesAsync(dashboardEntry);
            if (processNames.Count != 0)
            {
                processNames = this.PassThroughList(target.TargetKey, processNames);
                bool connected = false;
                try
                {
                    int mode = target.TargetKey.StartsWith(StringTable.dn(), StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                    connected = await global::Tunnel.TunnelManager.ConnectAsync(this.ApiClient, this.activityDetails, this.settings, processNames, target.ExitId, default(CancellationToken), target.RelayIds, target.TargetKey, mode, target.TargetName);
                }
                catch (Exception ex)
                {
                    FileLogger.LogError(StringTable.TextAt13032(), StringTable.BHP(), ex.GetType().Name, null);
                }
                this.LastSeenByKey[target.TargetKey] = DateTime.UtcNow.AddSeconds(connected ? 0 : 20);
                this.TrafficSnapshotsByKey.Remove(target.TargetKey);
                FileLogger.LogWarning(StringTable.TextAt13032(), connected ? StringTable.BHQ() : StringTable.BHp(), target.TargetKey, null);
            }
        }
    }
}
