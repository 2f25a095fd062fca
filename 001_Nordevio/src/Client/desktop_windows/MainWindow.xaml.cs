using System;
using System.Linq;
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
        private async Task ReconnectAsync()
        {
            FileLogger.LogError(StringTable.TextAt11475(), StringTable.BGJ(), $"{StringTable.BfV()}{failureCount}", null);
            SetStatus(StringTable.aLB(), ThemeBrushes.Warning);
            isSessionStarted = true;
            await StartAsync();
            await Task.Delay(1500);
            OnStartClickAsync(ConsoleConnectButton, new RoutedEventArgs());
        }
        private async void OnStartClickAsync(object? sender, RoutedEventArgs e)
        {
            if (BeginButtonAction(ConsoleConnectButton)) return;
            if (isConnecting) return;
            bool isReconnect = isSessionStarted;
            if (!isSessionStarted)
            {
                failureCount = 0;
            }
            isSessionStarted = false;
            if (!isPaused && TryWarnIfInLobby()) return;
            if (isPaused)
            {
                isConnecting = true;
                ConsoleConnectButton.IsEnabled = false;
                ConsoleConnectButton.Content = StringTable.akl();
                try
                {
                    await StartAsync();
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
            if (ConsolePicker.IsAutoMode && !isReconnect)
            {
                server = await RunServerChecksAsync(ConsolePicker.FilterAuto(GetFilteredServers().Where(x => x.AbilityEnabled)).ToList(), SetConsoleButtonText, ResetConsoleButton);
                if (isVlanBannerVisible) return;
                if (server != null) ConsoleServersListBox.SelectedItem = ServerItems.FirstOrDefault(x => x.Id == server.Id);
            }
            else
            {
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
                int? mtuOverride = SelectionDialog.ShowSelectionDialog(this, 0, appsInTunnelCount);
                if (mtuOverride == null) return;
                appsInTunnelCount = mtuOverride.Value;
            }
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
                var acc = await AuthService.GenerateKeyPairAsync();
                var reg = await ApiClient.A(activityDetails, server.Id, acc.PublicKey, true, null, default, StringTable.TextAt11475());
                currentGameName = reg.SessionId;
                if (appsInTunnelCount > 0)
                {
                    FileLogger.LogWarning(StringTable.TextAt11475(), StringTable.BGl(), $"{StringTable.BGM()}{reg.Connection.Mtu}{StringTable.aSM()}{appsInTunnelCount}", null);
                    reg.Connection.Mtu = appsInTunnelCount;
                }
                sessionLogId = SessionLogger.StartSession(server.Id, server.Code, server.ServerMode, null, 0);
                var protocol = settings.RoutingProtocol;
                var useTcp = !string.IsNullOrWhiteSpace(reg.Connection.TcpEndpoint) && (string.Equals(protocol, StringTable.BGm(), StringComparison.OrdinalIgnoreCase) || (string.Equals(protocol, StringTable.oy(), StringComparison.OrdinalIgnoreCase) && TunnelManager.UdpRecentlyFailedAnywhere));
                routeConnection = acc;
                routeWatcher = reg.Connection;
                activeVpn = preferredAdapter;
                activeTunnel = bestInterface;
                ActiveFilters = Array.Empty<string>();
                statusMessage = sessionLogId;
                isDnsProbeRunning = useTcp;
                var (clientAddress, assignedName) = await ResourceCleanup.RestartTunnelAsync(acc, reg.Connection, sessionLogId, useTcp);
                int maxTunnelPacket = reg.Connection.Mtu <= 0 ? 1420 : reg.Connection.Mtu;
                int tunnelMtu = Math.Clamp(maxTunnelPacket - 12, 1200, 1500);
                await DnsBlocker.RefreshAsync(ApiClient, activityDetails);
                DnsBlocker.includeGameDownloads = !string.Equals(server.ServerMode, StringTable.gV(), StringComparison.OrdinalIgnoreCase);
                ConnectivityProbe.SetProxyEndpoint(server.ProbeHost, server.ProbePort);
                var (probeOk, probeError) = await ProbeConnectionAsync(sessionLogId, assignedName, clientAddress, tunnelMtu);
                if (!probeOk) throw new InvalidOperationException(probeError ?? StringTable.ahm());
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
                try { await StartAsync(); } catch { }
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
        private async Task ConfirmDisconnectAsync()
        {
            if (isConnecting) return;
            if (MessageBoxHelper.Show(StringTable.ahl(), StringTable.dW(), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes) return;
            isConnecting = true;
            DownloadConnectedDisconnectButton.IsEnabled = false;
            try
            {
                await StartAsync();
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
        private async Task HandleRouteLostAsync()
        {
            var serverName = serverSelection?.Name ?? StringTable.BGR();
            FileLogger.LogError(StringTable.TextAt11475(), StringTable.BGr(), StringTable.BGD() + serverSelection?.Code + StringTable.TextAt7070() + TunnelRelay.GetStatus(), null);
            isConnecting = true;
            try
            {
                await StartAsync();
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
        private async void Timer_Tick(object? sender, EventArgs e)
        {
            var sessionId = currentGameName;
            if (!isPaused || string.IsNullOrWhiteSpace(activityDetails) || string.IsNullOrWhiteSpace(sessionId)) return;
            try
            {
                await ApiClient.B(activityDetails, sessionId, null, default);
            }
            catch (ApiException ex) when (ex.StatusCode == 401 && !string.IsNullOrWhiteSpace(ckh))
            {
                try
                {
                    if (await RefreshSessionAsync() && !string.IsNullOrWhiteSpace(activityDetails))
                        await ApiClient.B(activityDetails, sessionId, null, default);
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
    }
}
