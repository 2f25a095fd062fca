/*
 * Runs the main window's download-boost and server-test buttons, plus emergency disconnect, DNS
 * category setup and leaving a VLAN lobby. Download connect picks a server and stores it in
 * coinSession. In auto mode, when not connected, RunServerChecksAsync picks it; otherwise the list
 * selection is used. It then sets isClaimAllRunning and hands off to ConnectButton_Click. Test-all
 * walks the filtered servers in order, one ConnectToServerAsync call at a time, and selects the
 * lowest-latency result. reportCancelSource is shared so a second click cancels the run. Display
 * text comes from the nested WindowTexts.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Non-null only while a test-all run is active; the test-all button checks it to decide
        /// between starting a run and cancelling the current one.
        /// </summary>
        private CancellationTokenSource? reportCancelSource;
        /// <summary>
        /// Holds the chosen server just before DownloadConnectButton_Click hands control to
        /// ConnectButton_Click.
        /// </summary>
        private RouteEntry? coinSession;
        /// <summary>
        /// Code of the joined lobby session; LeaveLobbyAsync copies it and clears it.
        /// </summary>
        private string? sessionId;
        /// <summary>
        /// Properties of WindowTexts are expression-bodied, so each read recomputes its string.
        /// </summary>
        private readonly WindowTexts localizer = new();

        /// <summary>
        /// The button's Tag must hold a ProbeResult, otherwise the click does nothing. The button
        /// stays disabled for the whole sequence and is re-enabled in finally, even when a step
        /// throws.
        /// </summary>
        private async void ApplyCategoryDnsButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button button || button.Tag is not global::App.Multimedia.ProbeResult category)
            {
                return;
            }

            try
            {
                button.IsEnabled = false;
                DnsUpdatedText.Text = localizer.CategorySetupPrefix + category.Name + localizer.CategorySetupSuffix;
                // Order matters: apply the category's primary and secondary addresses, wait 300
                // ms, then RefreshDnsCurrent and RunDnsBenchmark read the state afresh.
                await DnsResolverFinder.RunReportAsync(category.Primary, category.Secondary);
                await Task.Delay(300);
                RefreshDnsCurrent();
                RunDnsBenchmark();
                // For a category named "Gaming" this shows "Gaming DNS set at " followed by the
                // HH:mm:ss clock time.
                DnsUpdatedText.Text = category.Name + localizer.CategorySetupDone + DateTime.Now.ToString("HH:mm:ss");
            }
            catch (Exception ex)
            {
                // An exception from any step is shown as a message box and the status text keeps
                // its last value.
                MessageBoxHelper.Show(ex.Message, AppStrings.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error, null);
            }
            finally
            {
                button.IsEnabled = true;
            }
        }

        private async void DownloadConnectButton_Click(object sender, RoutedEventArgs e)
        {
            if (BeginButtonAction(sender as Button))
            {
                return;
            }

            if (TryWarnIfInLobby())
            {
                return;
            }

            // At least one app entry must be selected before any server is picked.
            if (!AppEntries.Any(app => app.IsSelected))
            {
                MessageBoxHelper.Show(localizer.DownloadNoFreeServersMessage, StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                return;
            }

            RouteEntry profile;
            // Auto picking applies only while not connected; when connected, the list selection is
            // used even in auto mode.
            if (DownloadPicker.IsAutoMode && !isConnected)
            {
                var button = sender as Button;
                var originalContent = button?.Content;
                // The callbacks write progress status into the button content and put the original
                // content back afterwards.
                profile = await RunServerChecksAsync(
                    DownloadPicker.ApplyFilter(ServerSnapshot.Where(DelegateCache2.Instance.IsAvailableServer)).ToList(),
                    status => { if (button != null) button.Content = status; },
                    () => { if (button != null) button.Content = originalContent; });
                // If the VLAN banner became visible during the checks, the handler stops silently
                // without connecting.
                if (isVlanBannerVisible)
                {
                    return;
                }

                if (profile != null)
                {
                    // The match is by reference, so a profile not present in DownloadServerEntries
                    // makes FirstOrDefault return null and clears the selection.
                    DownloadServersListBox.SelectedItem = DownloadServerEntries.FirstOrDefault(server => ReferenceEquals(server, profile));
                }
            }
            else
            {
                profile = DownloadServersListBox.SelectedItem as RouteEntry;
            }

            // Covers both an auto pick that found nothing and a manual mode with no selection.
            if (profile == null)
            {
                MessageBoxHelper.Show(localizer.DownloadServerSelectRegionMessage, StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                return;
            }

            // Both fields are set before ConnectButton_Click runs with the same sender and
            // arguments, so the connect path sees the chosen server.
            isClaimAllRunning = true;
            coinSession = profile;
            ConnectButton_Click(sender, e);
        }

        private async void DownloadTestAllServersButton_Click(object sender, RoutedEventArgs e)
        {
            // A click during a run only requests cancellation; the running loop sees it at its
            // next check and stops.
            if (reportCancelSource != null)
            {
                reportCancelSource.Cancel();
                DownloadTestServersProgressText.Text = localizer.DownloadTestServersCancelled;
                return;
            }

            if (isConnected)
            {
                MessageBoxHelper.Show(localizer.DownloadTestBeforeConnectMessage, StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                return;
            }

            // An empty or blank activityDetails makes the test silently do nothing.
            if (string.IsNullOrWhiteSpace(activityDetails))
            {
                return;
            }

            // Servers are tested by SortOrder, then EndpointOrder, then name ignoring case.
            var sharedServers = DownloadPicker.ApplyFilter(ServerSnapshot.Where(DelegateCache2.Instance.IsOnlineMaintenanceFree))
                .OrderBy(server => server.SortOrder)
                .ThenBy(server => server.EndpointOrder)
                .ThenBy(server => server.Name, StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (sharedServers.Count == 0)
            {
                return;
            }

            // The using disposes the source when the method ends; the field points at it so a
            // second click can cancel.
            using var cancellationSource = new CancellationTokenSource();
            reportCancelSource = cancellationSource;
            int successCount = 0;
            int testedServerCount = 0;
            DownloadTestAllServersButton.Tag = localizer.DownloadTestCancelTag;
            DownloadTestAllServersButton.Content = AppStrings.DownloadingCategoryBooster;
            DownloadTestServersProgressText.Text = localizer.DownloadTestServersCountPrefix + sharedServers.Count;

            try
            {
                // Tests run strictly one after another. Cancellation is checked before and after
                // each server, so an in-flight test finishes before the loop stops.
                for (int index = 0; index < sharedServers.Count; index++)
                {
                    if (cancellationSource.IsCancellationRequested)
                    {
                        break;
                    }

                    var server = sharedServers[index];
                    // For the 3rd of 10 servers this joins the prefix, the server name, the
                    // separator text, 3, the counter separator, 10 and the suffix.
                    DownloadTestServersProgressText.Text = localizer.DownloadTestServerPrefix + server.Name + StringTable.TextAt13056() + (index + 1) + localizer.DownloadTestServerCounterSeparator + sharedServers.Count + localizer.DownloadTestServerCounterSuffix;
                    bool success = await ConnectToServerAsync(server, null);
                    if (success)
                    {
                        successCount++;
                    }

                    testedServerCount++;
                    RefreshDownloadServers();

                    if (cancellationSource.IsCancellationRequested)
                    {
                        break;
                    }
                }

                // The fastest server is picked only if the run was not cancelled. Servers without
                // LatencyMs are skipped. For 40 ms and 25 ms the 25 ms server wins, and two 25 ms
                // servers are ordered by name.
                if (!cancellationSource.IsCancellationRequested)
                {
                    var fastest = sharedServers
                        .Where(server => server.LatencyMs.HasValue)
                        .OrderBy(server => server.LatencyMs!.Value)
                        .ThenBy(server => server.Name, StringComparer.OrdinalIgnoreCase)
                        .FirstOrDefault();

                    if (fastest != null)
                    {
                        // The list is refreshed before selecting, so the reference match runs
                        // against current entries.
                        RefreshDownloadServers();
                        DownloadServersListBox.SelectedItem = DownloadServerEntries.FirstOrDefault(server => ReferenceEquals(server, fastest));
                        if (DownloadServersListBox.SelectedItem != null)
                        {
                            DownloadServersListBox.ScrollIntoView(DownloadServersListBox.SelectedItem);
                        }
                    }
                }
            }
            finally
            {
                // The field is cleared only if it still holds this run's source.
                if (ReferenceEquals(reportCancelSource, cancellationSource))
                {
                    reportCancelSource = null;
                }

                // The button text, tag and progress reset run whether the loop finished, was
                // cancelled or threw.
                DownloadTestAllServersButton.Tag = null;
                DownloadTestAllServersButton.Content = localizer.DownloadTestAllServersButton;
                DownloadTestServersProgressText.Text = string.Empty;
                RefreshDownloadServers();
            }
        }

        private async void TestDownloadServerButton_Click(object sender, RoutedEventArgs e)
        {
            if (isConnected)
            {
                MessageBoxHelper.Show(localizer.DownloadSingleTestBeforeConnectMessage, StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                return;
            }

            if (string.IsNullOrWhiteSpace(activityDetails))
            {
                return;
            }

            // The Tag must be a RouteEntry; unlike test-all, the button is passed to
            // ConnectToServerAsync.
            if (sender is Button testButton && testButton.Tag is RouteEntry profile)
            {
                DownloadServersListBox.SelectedItem = profile;
                await ConnectToServerAsync(profile, testButton);
                RefreshDownloadServers();
            }
        }

        private async void EmergencyDisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            isClosingToTray = true;
            EmergencyDisconnectButton.IsEnabled = false;
            EmergencyDisconnectButton.Content = localizer.EmergencyDisconnectInProgress;
            try
            {
                // Steps run in order: reset state, stop all tunnels, then check services. If any
                // step throws, the flags and status below are left unchanged.
                ResetConnectedState();
                await TunnelManager.StopAllAsync();
                await CheckServicesAsync();

                isConnected = false;
                isDownloadMode = false;
                UpdateConnectButton();
                SetConnectionStatus(localizer.EmergencyDisconnectStatus, ThemePalette.MutedHex, localizer.EmergencyDisconnectDetail);
                VirtualAdapterText.Text = localizer.VirtualAdapterStoppedText;
                MessageBoxHelper.Show(localizer.EmergencyDisconnectCompletedMessage, StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
            }
            catch (Exception ex)
            {
                // The log entry carries the event name and a detail such as "running=True" taken
                // from TunnelManager.IsRunning.
                FileLogger.LogEventInformation(StringTable.LoadCachedString744(), localizer.EmergencyDisconnectFailedEvent, ex, localizer.TunnelRunningPrefix + TunnelManager.IsRunning, null);
                MessageBoxHelper.Show(localizer.EmergencyDisconnectFailedPrefix + ex.Message, StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Error, null);
            }
            finally
            {
                // Both the emergency and connect buttons are re-enabled in every outcome.
                EmergencyDisconnectButton.Content = localizer.EmergencyDisconnectButton;
                EmergencyDisconnectButton.IsEnabled = true;
                ConnectButton.IsEnabled = true;
            }
        }

        private async Task LeaveLobbyAsync(bool refreshLobbies)
        {
            // The session code is copied and the fields are cleared before the first await.
            string pendingCode = sessionId;
            queuedRequest = null;
            activeDownload = null;
            sessionId = null;

            try
            {
                // Failures here are swallowed so leaving still abandons the session and resets the
                // panels.
                await ResourceCleanup.StopAsync();
            }
            catch
            {
            }

            if (pendingCode != null)
            {
                // Runs only when a session code existed, with reason "lobby_left".
                SessionLogger.AbandonSession(pendingCode, localizer.LobbyLeftReason);
            }

            if (refreshLobbies)
            {
                await RefreshLobbyStatusAsync();
            }

            // The panels go back to the browse view last, after any lobby refresh.
            VlanLobbyPanel.Visibility = Visibility.Collapsed;
            VlanBanPanel.Visibility = Visibility.Collapsed;
            VlanBrowsePanel.Visibility = Visibility.Visible;
            VlanCodeBox.Text = string.Empty;
        }

        /// <summary>
        /// Each property returns either a literal or a StringTable lookup made on every read.
        /// </summary>
        private sealed class WindowTexts
        {
            public string CategorySetupPrefix => "Setting up ";
            public string CategorySetupSuffix => "…";
            public string CategorySetupDone => " DNS set at ";
            public string DownloadNoFreeServersMessage => "Select at least one app to boost its downloads.";
            public string DownloadServerSelectRegionMessage => StringTable.aqO();
            public string DownloadSingleTestBeforeConnectMessage => StringTable.TestServerWhileConnectedText();
            public string DownloadTestBeforeConnectMessage => StringTable.TestWhileConnectedText();
            public string DownloadTestAllServersButton => StringTable.TestAllServersText();
            public string DownloadTestCancelTag => StringTable.TestRunningTag();
            public string DownloadTestServersCancelled => StringTable.TestStoppingText();
            public string DownloadTestServersCountPrefix => StringTable.TestingCountPrefix();
            public string DownloadTestServerPrefix => StringTable.TestingPrefix();
            public string DownloadTestServerCounterSeparator => StringTable.CountSeparator();
            public string DownloadTestServerCounterSuffix => StringTable.TestingSuffix();
            public string EmergencyDisconnectButton => "Emergency disconnect";
            public string EmergencyDisconnectInProgress => "Disconnecting…";
            public string EmergencyDisconnectStatus => StringTable.aBC();
            public string EmergencyDisconnectDetail => "Every tunnel and relay was stopped.";
            public string EmergencyDisconnectCompletedMessage => "Every tunnel and relay was stopped and the network settings were put back.";
            public string EmergencyDisconnectFailedEvent => "tunnel.emergency_disconnect_failed";
            public string EmergencyDisconnectFailedPrefix => "Emergency disconnect failed: ";
            public string TunnelRunningPrefix => "running=";
            public string VirtualAdapterStoppedText => "Stopped";
            public string LobbyLeftReason => "lobby_left";
            public string SignedOutMessage => StringTable.BR();
        }
    }
}
