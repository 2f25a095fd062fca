using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Security.Authentication;
using App.Multimedia;
using Resources;
using Tunnel;

namespace ApiClient
{
    public static partial class ConnectivityProbe
    {
        static async Task RunLoopAsync(TunnelSettings tunnel)
        {
            string isElevated;
            try { isElevated = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator).ToString(); } catch { isElevated = "error"; }
            SessionLogger.WriteInfo(tunnel.TraceId, "service", "start",
                $"treeMapdMs" +
                $" os={RuntimeInformation.OSDescription}" +
                $" arch={RuntimeInformation.OSArchitecture}" +
                $" isElevated={isElevated}" +
                $" tz=UTC{TimeZoneInfo.Local.BaseUtcOffset}" +
                $" culture={CultureInfo.CurrentUICulture.Name}" +
                $" proto={tunnel.RoutingProtocol}" +
                $" autoReconnect={tunnel.AutoReconnect}" +
                $" treeMap=" +
                $" on={DnsBlocker.Enabled}" +
                $" dohBlock={DnsBlocker.BlockSecureDns}" +
                $" blocked={DnsBlocker.BlockedCount}");
            var connection = tunnel.Connection;
            int endpointPort = ParsePort(connection.Endpoint), tcpPort = ParsePort(connection.TcpEndpoint);
            var allowedIps = (connection.AllowedIps ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            SessionLogger.WriteInfo(tunnel.TraceId, "service", "uapiProfile", $"treeMapd n={tunnel.Method} k={tunnel.ConsoleKind}" +
                $" viaTcp={tunnel.ViaTcp}" +
                $" ts=" +
                $" m={tunnel.Server.ServerMode} dierkB={tunnel.Server.IsDirectRoute} exit={tunnel.Server.ExitCountry}" +
                $" peer=" +
                $" port={endpointPort}" +
                $" tcpPort={tcpPort}" +
                $" tcp={!string.IsNullOrWhiteSpace(connection.TcpEndpoint)}" +
                $" mtu={connection.Mtu}" +
                $" keepalive={connection.PersistentKeepalive}" +
                $" allowedIps=" +
                $" n={allowedIps.Length}" +
                $" sample={string.Join(",", allowedIps.Take(3))}" +
                $" dns=" +
                $" cfg={!string.IsNullOrWhiteSpace(connection.Dns)}" +
                $" endpoint={connection.Address}" +
                $" treeMap=" +
                $" off={TunnelManager.UdpRecentlyFailedAnywhere}" +
                $" doh={!string.IsNullOrWhiteSpace(tunnel.Server.ProbeHost)}" +
                $" wg={tunnel.Server.ProbePort}" +
                $" rng={txWindow}" +
                $" local={FormatAddress(ToUInt32Address(tunnel.TunnelIp))}");
            string forwarding;
            if (tunnel.Method != StringTable.TextAt11511())
            {
                forwarding = StringTable.LoadCachedString732();
            }
            else
            {
                forwarding = GetInterfaceForwardingState(tunnel.AdapterIfIndex)?.ToString() ?? "error";
            }
            SessionLogger.WriteInfo(tunnel.TraceId, "service", "tunAdapter", $"treeMapd n={tunnel.Method} k={tunnel.AdapterName}" +
                $" local={FormatAddress(ToUInt32Address(tunnel.AdapterIp))}" +
                $" mask={tunnel.AdapterMask}" +
                $" gw={(tunnel.Gateway == null ? "n/a" : FormatAddress(ToUInt32Address(tunnel.Gateway)))}" +
                $" if={tunnel.AdapterIfIndex}" +
                $" adapterYt={tunnel.AdapterMtu}" +
                $" en-plausible={forwarding}");
            try
            {
                var interfaces = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up || n.OperationalStatus != OperationalStatus.NotPresent).Select(n => $"{n.Name}:{n.OperationalStatus}");
                SessionLogger.WriteInfo(tunnel.TraceId, "service", "netIfs", Truncate(string.Join(" ", interfaces), 1300));
            }
            catch (Exception ex) { SessionLogger.WriteInfo(tunnel.TraceId, "service", "netIfs", $"error={ex.GetType().Name}"); }
            var ipconfig = await Task.Run(() => RunProcess("ipconfig /all"));
            SessionLogger.WriteInfo(tunnel.TraceId, "service", "ipconfig", Truncate(ipconfig, 1300));
            var addresses = await Task.Run(() => RunProcess("netsh interface ipv4 show addresses"));
            var dnsConfig = await Task.Run(() => RunProcess("netsh interface ipv4 show dns"));
            SessionLogger.WriteInfo(tunnel.TraceId, "service", "dnsPath", $"iface={Truncate(addresses, 500)} path={!dnsConfig.Contains("DHCP", StringComparison.OrdinalIgnoreCase)}");
            string tickInfo;
            try
            {
                uint ticks = TickSource.GetValue();
                tickInfo = $"n={ticks} driver={File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mullvad VPN", "resources", "wintun", "wintun.dll"))}";
            }
            catch (Exception ex) { tickInfo = $"error={ex.GetType().Name}"; }
            SessionLogger.WriteInfo(tunnel.TraceId, "service", "activeTcp", tickInfo);
            try
            {
                string[] names = new[] { "Raycast", "Rectangle", "Alfred", "Magnet", "BetterSnapTool", "Moom", "Loop", "Maccy", "Bartender", "Amphetamine", "AppCleaner", "CleanMyMac", "MenuMeters", "iStat Menus", "TotalSpaces2", "BetterTouchTool", "Karabiner-Elements", "Surge", "Shadowrocket", "NetworkExtension", "com.apple.nesessionmanager", "com.apple.networkextension", "uninstd", "com.apple.PowerManager", "Stats", "StatsMenubar", "Little Snitch Network Monitor", "Hand Mirror", "Hand_Mirror", "opal", "Opal.CaptiveApp", "Ice", "Hidden Bar", "SmartMenubarWidget", "Window Bounce", "WindowBounce", "MenuBarIcons Pro" };
                var running = Process.GetProcesses().Select((Process p) => { try { return p.ProcessName; } catch { return string.Empty; } }).Where((name) => names.Contains(name, StringComparer.OrdinalIgnoreCase)).Distinct(StringComparer.OrdinalIgnoreCase).Take(20);
                SessionLogger.WriteInfo(tunnel.TraceId, "service", "siblingProcs", "presence=" + string.Join(",", running));
            }
            catch (Exception ex) { SessionLogger.WriteInfo(tunnel.TraceId, "service", "siblingProcs", $"error={ex.GetType().Name}"); }
        }
        static async Task WaitForHostAsync(string traceId, CancellationToken cancellationToken)
        {
            if (!isPaused) return;
            try
            {
                var addresses = GetArpEntries();
                if (addresses.Count == 0) { SessionLogger.WriteInfo(traceId, "service", "neighbors", "noIpv4"); return; }
                var output = await Task.Run(() => RunProcess("netsh interface ip show neighbors"), cancellationToken);
                var entries = new List<string>();
                foreach (string line in output.Split('\n'))
                {
                    string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length >= 2 && addresses.Contains(parts[0]))
                    {
                        entries.Add(FormatAddress(ToUInt32Address(IPAddress.Parse(parts[0]))) + "@" + parts[1].Replace("-", string.Empty).Substring(0, Math.Min(6, parts[1].Replace("-", string.Empty).Length)));
                    }
                }
                SessionLogger.WriteInfo(traceId, "service", "neighbors", string.Join(" ", entries));
            }
            catch (OperationCanceledException) { throw; }
            catch { }
        }
        private static async Task RunMonitorAsync(TunnelSettings tunnel, CancellationToken cancellationToken)
        {
            try
            {
                await RunLoopAsync(tunnel);
                await Task.Delay(2500, cancellationToken);
                await SendQueryAsync(tunnel, "start", cancellationToken, false);
                await Task.Delay(TimeSpan.FromSeconds(50), cancellationToken);
                await SendQueryAsync(tunnel, "healthcheck", cancellationToken, true);
            }
            catch (OperationCanceledException) { }
            catch (Exception ex) { SessionLogger.WriteServerInfo(tunnel.TraceId, "service", "startFirewallFailed", ex.GetType().Name + ": " + ex.Message); }
        }
    }
}
