/*
 * Connects, keeps alive and tears down a routed session for a console device from the main window.
 * A start click validates state, picks a server (automatically or from the list), finds a local
 * adapter, creates an API session with a fresh key pair, restarts the tunnel, probes it, and then
 * starts the tunnel helpers and health timer. The same button becomes a disconnect while isPaused
 * is set, and the shutdown paths (confirm, route lost, reconnect) all go through
 * ShutdownRoutingAsync under the isConnecting guard. Timer_Tick sends heartbeats for the session
 * id saved at connect time, refreshing the session once on a 401.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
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
        /// Credential passed to CreateSessionAsync, DnsBlocker and heartbeats; a blank value blocks
        /// connecting and stops heartbeats.
        /// </summary>
        private string? activityDetails;
        private AdapterInfo2? activeTunnel;
        private AdapterInfo? activeVpn;
        /// <summary>
        /// Value returned by the selection dialog; when above zero it replaces the MTU in the
        /// connection config from the API.
        /// </summary>
        private int appsInTunnelCount;
        /// <summary>
        /// Holds the SessionId returned by CreateSessionAsync; Timer_Tick uses it for heartbeats.
        /// </summary>
        private string? currentGameName;
        /// <summary>
        /// Reset to zero only on a fresh (non-reconnect) start and written to the log by
        /// ReconnectAsync.
        /// </summary>
        private int failureCount;
        /// <summary>
        /// Re-entrancy guard: every connect and shutdown path sets it before awaiting and clears it
        /// in a finally block.
        /// </summary>
        private bool isConnecting;
        /// <summary>
        /// Set to the useTcp decision at connect time; StartTunnel uses it to log the TCP endpoint
        /// instead of the UDP one.
        /// </summary>
        private bool isDnsProbeRunning;
        private bool isNotified;
        /// <summary>
        /// Set only after a connection passes its probe; while true the connect button shuts
        /// routing down, heartbeats are sent and the poll timer keeps running.
        /// </summary>
        private bool isPaused;
        /// <summary>
        /// Marks the next start click as a reconnect, which keeps failureCount, skips automatic
        /// server checks and skips the selection dialog.
        /// </summary>
        private bool isSessionStarted;
        private bool isTunnelHealthy;
        private KeyPair? routeConnection;
        private ConnectionConfig? routeWatcher;
        private RouteEntry? serverSelection;
        /// <summary>
        /// Holds the session log id created for the current connection.
        /// </summary>
        private string? statusMessage;

        /// <summary>
        /// Shuts routing down, waits 1.5 seconds, then re-enters the start handler with
        /// isSessionStarted set so it takes the reconnect path and reuses the list's selected
        /// server.
        /// </summary>
        private async Task ReconnectAsync()
        {
            FileLogger.LogError(StringTable.TextAt11475(), StringTable.BGJ(), $"{StringTable.BfV()}{failureCount}", null);
            SetStatus(StringTable.aLB(), ThemeBrushes.Warning);
            isSessionStarted = true;
            await ShutdownRoutingAsync();
            await Task.Delay(1500);
            // The handler is async void and not awaited, so this method finishes once the handler
            // reaches its first await; its errors are handled inside the handler.
            OnStartClickAsync(ConsoleConnectButton, new RoutedEventArgs());
        }
        private async void OnStartClickAsync(object? sender, RoutedEventArgs e)
        {
            if (BeginButtonAction(ConsoleConnectButton)) return;
            if (isConnecting) return;
            // The reconnect marker is captured and then cleared, so only this one click is treated
            // as a reconnect and the next manual click starts fresh.
            bool isReconnect = isSessionStarted;
            if (!isSessionStarted)
            {
                failureCount = 0;
            }
            isSessionStarted = false;
            // The lobby warning applies only when starting; a click while connected still reaches
            // the disconnect branch below.
            if (!isPaused && TryWarnIfInLobby()) return;
            // While connected, the button acts as disconnect: routing is shut down and the button
            // restored even if shutdown throws.
            if (isPaused)
            {
                isConnecting = true;
                ConsoleConnectButton.IsEnabled = false;
                ConsoleConnectButton.Content = StringTable.akl();
                try
                {
                    await ShutdownRoutingAsync();
                }
                finally
                {
                    isConnecting = false;
                    ConsoleConnectButton.IsEnabled = true;
                    UpdateConnectButtonState();
                }
                return;
            }
            if (isConnected)
            {
                MessageBoxHelper.Show(StringTable.aMT(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                return;
            }
            if (string.IsNullOrWhiteSpace(activityDetails))
            {
                MessageBoxHelper.Show(StringTable.aip(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                return;
            }
            RouteEntry? server;
            // Automatic selection runs the server checks on available, filtered servers and then
            // mirrors the chosen server into the list; a reconnect skips this and uses whatever
            // the list already has selected.
            if (ConsolePicker.IsAutoMode && !isReconnect)
            {
                server = await RunServerChecksAsync(ConsolePicker.FilterAuto(GetFilteredServers().Where(x => x.IsAvailable)).ToList(), SetConsoleButtonText, ResetConsoleButton);
                // If the checks surfaced the VLAN banner, the connect attempt stops silently.
                if (isVlanBannerVisible) return;
                if (server != null) ConsoleServersListBox.SelectedItem = ServerItems.FirstOrDefault(x => x.Id == server.Id);
            }
            else
            {
                // A selected item that is not a RouteEntry gives null here and is reported by the
                // check below.
                server = ConsoleServersListBox.SelectedItem as RouteEntry;
            }
            if (server == null)
            {
                MessageBoxHelper.Show(StringTable.aqO(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                return;
            }
            if (server.IsMaintenance)
            {
                MessageBoxHelper.Show(server.Name + StringTable.BGj(), StringTable.BGK(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                return;
            }
            AdapterInfo? preferredAdapter = null;
            AdapterInfo2? bestInterface = null;
            // isTunnelHealthy chooses the adapter source: GetBestInterface fills bestInterface,
            // otherwise GetPreferredAddress fills preferredAdapter; the same flag picks LAN or
            // hotspot mode in OnSetupOptionClick.
            if (isTunnelHealthy)
            {
                bestInterface = NetworkScanner.GetBestInterface();
                if (bestInterface == null)
                {
                    MessageBoxHelper.Show(StringTable.aMU(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                    return;
                }
            }
            else
            {
                preferredAdapter = NetworkScanner.GetPreferredAddress();
                if (preferredAdapter == null)
                {
                    MessageBoxHelper.Show(StringTable.aMV(), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
                    return;
                }
            }
            if (!isReconnect)
            {
                // Shown only on a fresh start; a null result means the dialog was dismissed, which
                // cancels the connect before any UI state changes.
                int? mtuOverride = SelectionDialog.ShowSelectionDialog(this, 0, appsInTunnelCount);
                if (mtuOverride == null) return;
                appsInTunnelCount = mtuOverride.Value;
            }
            // The busy state set here is undone in the finally block whatever the outcome.
            isConnecting = true;
            ConsoleConnectButton.IsEnabled = false;
            ConsoleTestAllServersButton.IsEnabled = false;
            ConsoleConnectButton.Content = StringTable.akm();
            ConsoleConnectButton.Background = new SolidColorBrush(Color.FromRgb(120, 77, 42));
            SetStatus(StringTable.acn(), ThemeBrushes.Warning);
            string? sessionLogId = null;
            try
            {
                FileLogger.LogWarning(StringTable.TextAt11475(), StringTable.BGk(), $"{StringTable.BGL()}{CurrentTitle}{StringTable.pG()}{server.Id}{StringTable.BCT()}{server.Code}", null);
                // A new key pair is generated for every attempt and its public key is registered
                // with the new session.
                var acc = await AuthService.GenerateKeyPairAsync();
                var reg = await ApiClient.CreateSessionAsync(activityDetails, server.Id, acc.PublicKey, true, null, default, StringTable.TextAt11475());
                currentGameName = reg.SessionId;
                // Example: the API returns Mtu 1420 and the dialog returned 1380, so the config
                // now carries 1380; a dialog value of 0 leaves 1420.
                if (appsInTunnelCount > 0)
                {
                    FileLogger.LogWarning(StringTable.TextAt11475(), StringTable.BGl(), $"{StringTable.BGM()}{reg.Connection.Mtu}{StringTable.aSM()}{appsInTunnelCount}", null);
                    reg.Connection.Mtu = appsInTunnelCount;
                }
                sessionLogId = SessionLogger.StartSession(server.Id, server.Code, server.ServerMode, null, 0);
                var protocol = settings.RoutingProtocol;
                // TCP is used only when the session offers a TCP endpoint and either the protocol
                // setting matches the first string or it matches the second and UDP failed
                // recently; otherwise UDP is used.
                var useTcp = !string.IsNullOrWhiteSpace(reg.Connection.TcpEndpoint) && (string.Equals(protocol, StringTable.BGm(), StringComparison.OrdinalIgnoreCase) || (string.Equals(protocol, StringTable.oy(), StringComparison.OrdinalIgnoreCase) && TunnelManager.UdpRecentlyFailedAnywhere));
                // Session state is recorded before the awaits below, so it is already set if any
                // later step throws into the catch path.
                routeConnection = acc;
                routeWatcher = reg.Connection;
                activeVpn = preferredAdapter;
                activeTunnel = bestInterface;
                ActiveFilters = Array.Empty<string>();
                statusMessage = sessionLogId;
                isDnsProbeRunning = useTcp;
                var (clientAddress, assignedName) = await ResourceCleanup.RestartTunnelAsync(acc, reg.Connection, sessionLogId, useTcp);
                // A non-positive Mtu falls back to 1420; the probe MTU is 12 less, clamped to
                // 1200..1500, e.g. 1420 gives 1408, 1100 gives 1200 and 1600 gives 1500.
                int maxTunnelPacket = reg.Connection.Mtu <= 0 ? 1420 : reg.Connection.Mtu;
                int tunnelMtu = Math.Clamp(maxTunnelPacket - 12, 1200, 1500);
                await DnsBlocker.RefreshAsync(ApiClient, activityDetails);
                // Game downloads stay included unless the server mode equals this string, compared
                // case-insensitively.
                DnsBlocker.includeGameDownloads = !string.Equals(server.ServerMode, StringTable.gV(), StringComparison.OrdinalIgnoreCase);
                // The probe endpoint must be set to this server before ProbeConnectionAsync polls
                // it.
                ConnectivityProbe.SetProxyEndpoint(server.ProbeHost, server.ProbePort);
                var (probeOk, probeError) = await ProbeConnectionAsync(sessionLogId, assignedName, clientAddress, tunnelMtu);
                // A failed probe becomes an exception so the catch block shuts routing down and
                // abandons the session log.
                if (!probeOk) throw new InvalidOperationException(probeError ?? StringTable.ahm());
                // Reached only after a successful probe; from here the button acts as disconnect
                // and heartbeats start.
                isPaused = true;
                isNotified = false;
                serverSelection = server;
                StartTunnel(server, reg.Connection, sessionLogId, assignedName, clientAddress);
                HealthCheckTimer.Start();
                FileLogger.LogWarning(StringTable.TextAt11475(), StringTable.BGN(), $"{StringTable.BGL()}{CurrentTitle}{StringTable.BCT()}{server.Code}{StringTable.BGn()}{(isTunnelHealthy ? StringTable.TextAt11511() : StringTable.TextAt11504())}{StringTable.aVI()}{isDnsProbeRunning}{StringTable.BGO()}{settings.RoutingProtocol}", null);
                ConsoleRouteInfoText.Text = $"{StringTable.BGo()}{server.Name}{StringTable.TextAt13056()}{server.ExitDisplayText}{StringTable.BGP()}";
                ShowConnectedServer(server);
            }
            catch (Exception ex)
            {
                FileLogger.LogEventInformation(StringTable.TextAt11475(), StringTable.BGp(), ex, StringTable.BGL() + CurrentTitle + StringTable.BCT() + server.Code, null);
                // Shutdown errors are swallowed so the session log is still abandoned and the user
                // still sees the original error.
                try { await ShutdownRoutingAsync(); } catch { }
                if (sessionLogId != null) SessionLogger.AbandonSession(sessionLogId, StringTable.BGQ());
                MessageBoxHelper.Show(StringTable.BGq() + ex.Message, StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Warning, null);
            }
            finally
            {
                isConnecting = false;
                ConsoleConnectButton.IsEnabled = true;
                UpdateConnectButtonState();
            }
        }
        /// <summary>
        /// Asks for confirmation, then shuts routing down; navigation back to the route page
        /// happens only if shutdown completed without throwing.
        /// </summary>
        private async Task ConfirmDisconnectAsync()
        {
            if (isConnecting) return;
            if (MessageBoxHelper.Show(StringTable.ahl(), StringTable.dW(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes) return;
            isConnecting = true;
            DownloadConnectedDisconnectButton.IsEnabled = false;
            try
            {
                await ShutdownRoutingAsync();
            }
            finally
            {
                isConnecting = false;
                DownloadConnectedDisconnectButton.IsEnabled = true;
                UpdateConnectButtonState();
            }
            ShowOnlyPage(ConsoleRoutePage);
            SelectNavButton(ConsoleNavButton);
        }
        /// <summary>
        /// Reacts to a lost route: the server name is read before shutdown and falls back to a
        /// fixed string when no server is selected, then the user is returned to the route page and
        /// warned.
        /// </summary>
        private async Task HandleRouteLostAsync()
        {
            var serverName = serverSelection?.Name ?? StringTable.BGR();
            FileLogger.LogError(StringTable.TextAt11475(), StringTable.BGr(), StringTable.BGD() + serverSelection?.Code + StringTable.TextAt7070() + TunnelRelay.GetStatus(), null);
            isConnecting = true;
            try
            {
                await ShutdownRoutingAsync();
            }
            finally
            {
                isConnecting = false;
                UpdateConnectButtonState();
            }
            ShowOnlyPage(ConsoleRoutePage);
            SelectNavButton(ConsoleNavButton);
            MessageBoxHelper.Show(serverName + StringTable.BGS(), StringTable.BGs(), MessageBoxButton.OK, MessageBoxImage.Warning, null);
        }
        /// <summary>
        /// Heartbeat tick: does nothing unless connected with a credential and session id; the id
        /// is copied first so the retry uses the same one.
        /// </summary>
        private async void Timer_Tick(object? sender, EventArgs e)
        {
            var sessionId = currentGameName;
            if (!isPaused || string.IsNullOrWhiteSpace(activityDetails) || string.IsNullOrWhiteSpace(sessionId)) return;
            try
            {
                await ApiClient.SendHeartbeatAsync(activityDetails, sessionId, null, default);
            }
            catch (ApiException ex) when (ex.StatusCode == 401 && !string.IsNullOrWhiteSpace(shopCategory))
            {
                try
                {
                    // activityDetails is checked again after the refresh, before it is used in the
                    // retry.
                    if (await RefreshSessionAsync() && !string.IsNullOrWhiteSpace(activityDetails))
                        await ApiClient.SendHeartbeatAsync(activityDetails, sessionId, null, default);
                }
                catch (Exception retryEx)
                {
                    FileLogger.LogError(StringTable.TextAt11475(), StringTable.BGt(), StringTable.TextAt12339() + retryEx.GetType().Name, null);
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(StringTable.TextAt11475(), StringTable.BGT(), StringTable.TextAt12339() + ex.GetType().Name, null);
            }
        }

        private void SetStatus(string text, Brush tone)
        {
            ConsoleStatusText.Text = text;
            ConsoleStatusDot.Fill = tone;
        }

        /// <summary>
        /// Rebuilds the button from isPaused: disconnect look while connected, connect look
        /// otherwise; testing all servers is allowed only when neither connected nor connecting.
        /// </summary>
        private void UpdateConnectButtonState()
        {
            ConsoleConnectButton.Content = isPaused ? StringTable.dW() : StringTable.TextAt12800();
            ConsoleConnectButton.Background = isPaused ? ThemeBrushes.Danger : ThemeBrushes.Accent;
            ConsoleTestAllServersButton.IsEnabled = !isPaused && !isConnecting;
            if (!isPaused)
            {
                SetStatus(StringTable.aMI(), ThemeBrushes.Muted);
            }
        }

        /// <summary>
        /// Resets the per-connection counters and sample lists, fills the connected page from the
        /// server's cached metrics, and switches to that page.
        /// </summary>
        private void ShowConnectedServer(RouteEntry server)
        {
            retryCount = 0;
            isGameRunning = false;
            sampleCounter = 0L;
            averageLatency = 0d;
            PendingFlags.Clear();
            CpuSamples.Clear();
            MemorySamples.Clear();
            NetworkSamples.Clear();
            DownloadConnectedServerFlagImage.Source = server.ServerImage;
            DownloadConnectedServerNameText.Text = server.Name;
            DownloadConnectedServerRegionText.Text = server.ExitDisplayText;
            DownloadConnectedPingText.Text = server.LatencyText;
            DownloadConnectedLossText.Text = server.LossText;
            DownloadConnectedJitterText.Text = server.JitterText;
            DownloadConnectedQualityText.Text = server.RouteQualityText;
            DownloadConnectedAppsTitleText.Text = ConsoleSetupTitleText.Text;
            UpdateConnectedApps();
            isAutoTestRunning = true;
            ShowOnlyPage(DownloadConnectedPage);
            SetStatus(StringTable.TextAt12791(), ThemeBrushes.Success);
        }

        /// <summary>
        /// Returns true and shows a notice while queuedRequest is non-null, which blocks a new
        /// connection.
        /// </summary>
        private bool TryWarnIfInLobby()
        {
            if (queuedRequest == null)
            {
                return false;
            }

            MessageBoxHelper.Show(Localizer.TranslateText("Leave the LAN lobby first."), StringTable.TextAt624(), MessageBoxButton.OK, MessageBoxImage.Information, null);
            return true;
        }

        /// <summary>
        /// Makes up to five attempts, each bounded by a 3-second token with a one-second pause
        /// after a miss; the first attempt that yields a latency value is recorded and succeeds.
        /// </summary>
        private async Task<(bool, string?)> ProbeConnectionAsync(string sessionId, string adapterName, IPAddress address, int mtu)
        {
            SessionLogger.WriteInfo(sessionId, StringTable.TextAt11475(), "probe", $"adapter={adapterName} local={address} mtu={mtu}");
            for (int attempt = 0; attempt < 5; attempt++)
            {
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(3));
                if (await ConnectivityProbe.PollStatsAsync(timeout.Token) is long latency)
                {
                    ConnectivityProbe.RecordProbeResult(true, latency);
                    return (true, null);
                }

                await Task.Delay(1000);
            }

            // On failure the message combines the generic probe error with the tunnel status text
            // for the log and dialog.
            return (false, StringTable.ahm() + StringTable.TextAt7070() + ResourceCleanup.GetTunnelStatusText());
        }

        /// <summary>
        /// Starts post-connect work: the poll timer plus a background task that enables IPv4
        /// forwarding on the console adapter and the tunnel adapter, then runs MTU and STUN probes.
        /// </summary>
        private void StartTunnel(RouteEntry server, ConnectionConfig config, string sessionKey, string name, IPAddress address)
        {
            // The tick handler is attached only while connectCancelSource is null; the assignment
            // below makes it non-null, so later calls here do not add a second handler.
            if (connectCancelSource == null)
            {
                ConnectionPollTimer.Tick += async (_, _) =>
                {
                    // Once disconnected the timer stops itself; while connected and the route is
                    // not stable it polls health and, outside LAN mode, refreshes the hotspot.
                    if (!isPaused)
                    {
                        ConnectionPollTimer.Stop();
                    }
                    else if (!isRouteStable)
                    {
                        await PollConnectionHealthAsync();
                        if (!isTunnelHealthy)
                        {
                            await RefreshHotspotAsync();
                        }
                    }
                };
            }

            // Any earlier background run is cancelled before a new token is created for this one.
            connectCancelSource?.Cancel();
            var cancel = connectCancelSource = new CancellationTokenSource();
            lastTickTime = DateTime.UtcNow;
            var consoleAdapter = isTunnelHealthy ? activeTunnel?.Name : activeVpn?.AdapterName;
            SessionLogger.WriteInfo(sessionKey, StringTable.TextAt11475(), "route", $"code={server.Code} adapter={consoleAdapter} tunnel={name} local={address} viaTcp={isDnsProbeRunning} endpoint={(isDnsProbeRunning ? config.TcpEndpoint : config.Endpoint)}");
            _ = Task.Run(async () =>
            {
                try
                {
                    // OfType drops a null console adapter name, so only the adapters that are
                    // known get forwarding enabled.
                    foreach (var adapter in new[] { consoleAdapter, name }.OfType<string>())
                    {
                        await TweakApplier.RunProcessAsync(StringTable.NetshFile(), $"interface ipv4 set interface \"{adapter}\" forwarding=enabled store=active", false);
                    }

                    await ConnectivityProbe.ProbeMtuAsync(sessionKey, "start", cancel.Token);
                    await ConnectivityProbe.RunStunBindingAsync(sessionKey, "start", cancel.Token);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    SessionLogger.WriteServerInfo(sessionKey, StringTable.TextAt11475(), "route_failed", ex.GetType().Name + ": " + ex.Message);
                }
                catch (OperationCanceledException)
                {
                }
            });
            ConnectionPollTimer.Start();
        }

        private void OnSetupOptionClick(object sender, RoutedEventArgs e)
        {
            // The clicked element's Tag string becomes the setup title, or empty when there is
            // none.
            ConsoleSetupTitleText.Text = (sender as FrameworkElement)?.Tag as string ?? string.Empty;
            ConsolePickerView.Visibility = Visibility.Collapsed;
            ConsoleSetupView.Visibility = Visibility.Visible;
            if (isTunnelHealthy)
            {
                OnLanModeClick(sender, e);
            }
            else
            {
                OnHotspotModeClick(sender, e);
            }
        }

        private void OnSetupBackClick(object sender, RoutedEventArgs e)
        {
            ConsoleSetupView.Visibility = Visibility.Collapsed;
            ConsolePickerView.Visibility = Visibility.Visible;
        }

        private void OnOpenHelpClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the Windows mobile hotspot settings page through the shell; a failure is
                // only logged.
                Process.Start(new ProcessStartInfo("ms-settings:network-mobilehotspot") { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                FileLogger.LogWarning(StringTable.TextAt11475(), "console.hotspot_settings_failed", ex.GetType().Name, null);
            }
        }
    }
}
