using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;

namespace Tunnel;

/// <summary>
/// The WireGuard-NT engine (wireguard.dll, fetched by WireGuardDownloader): one adapter named after the product, set
/// up with ConfigBlobBuilder's blob, its address, MTU, DNS and routes through netsh. Over TCP the peer is TunnelRelay's
/// local UDP socket, which frames the datagrams to the server's TCP endpoint. It carries the game tunnel's TCP
/// transport, the console routing and the LAN lobbies.
/// </summary>
public static class ResourceCleanup
{
    private const int InterfaceBytes = 80;
    private static readonly SemaphoreSlim Gate = new(1, 1);
    private static nint _library;
    private static nint _adapter;
    private static bool _overTcp;
    private static string? _sessionId;
    private static CancellationTokenSource? _watch;

    public static bool IsRunning => _adapter != 0;

    /// <summary>The game tunnel over TCP: the full-tunnel routes when the selection has them, else the server's.</summary>
    public static async Task StartAsync(KeyPair keys, ConnectionConfig connection, string sessionId, RouteEntry? route, IEnumerable<string> gameProcesses, IEnumerable<string> additionalApps)
    {
        IReadOnlyList<string> routes = route != null ? TunnelManager.GetProbeTargets(route) : Array.Empty<string>();
        SessionLogger.WriteInfo(sessionId, "wgnt", "start", $"apps={gameProcesses.Concat(additionalApps).Distinct(StringComparer.OrdinalIgnoreCase).Count()} routes={routes.Count}");
        await UpAsync(keys.PrivateKey, connection, sessionId, true, routes.Count > 0 ? string.Join(',', routes) : connection.AllowedIps);
    }

    /// <summary>The console routing tunnel; a running one is taken down first.</summary>
    public static Task<(IPAddress Address, string Name)> RestartTunnelAsync(KeyPair keys, ConnectionConfig connection, string sessionId, bool useTcp)
        => UpAsync(keys.PrivateKey, connection, sessionId, useTcp && !string.IsNullOrWhiteSpace(connection.TcpEndpoint), connection.AllowedIps);

    /// <summary>A LAN lobby's tunnel; <paramref name="onError"/> hears when no handshake comes within 20 seconds.</summary>
    public static async Task StartTunnelAsync(KeyPair keys, string endpoint, string serverPublicKey, string address, string allowedIps, int mtu, int keepalive, string sessionId, Action<string> onError)
    {
        var connection = new ConnectionConfig { Endpoint = endpoint, ServerPublicKey = serverPublicKey, Address = address, AllowedIps = allowedIps, Mtu = mtu, PersistentKeepalive = keepalive };
        await UpAsync(keys.PrivateKey, connection, sessionId, false, allowedIps);
        var watch = new CancellationTokenSource();
        Interlocked.Exchange(ref _watch, watch)?.Cancel();
        _ = Task.Run(async () =>
        {
            await Task.Delay(TimeSpan.FromSeconds(20), watch.Token);
            if (GetTunnelStatusText().Contains(StringTable.StaleHandshakeMarker(), StringComparison.Ordinal))
            {
                SessionLogger.WriteServerInfo(sessionId, "wgnt", "no_handshake", null);
                onError(StringTable.StaleHandshakeMarker());
            }
        }, watch.Token);
    }

    public static async Task StopAsync()
    {
        await Gate.WaitAsync();
        try
        {
            Down();
        }
        finally
        {
            Gate.Release();
        }
    }

    /// <summary>Stops without waiting for a connect in progress and removes an adapter a crashed run left behind.</summary>
    public static Task ForceStopAsync()
    {
        Down();
        if (_library != 0)
        {
            nint left = OpenAdapter(StringTable.NativeAdapterName());
            if (left != 0)
            {
                CloseAdapter(left);
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>The blocking stop of the window's close.</summary>
    public static void Run() => Task.Run(ForceStopAsync).Wait(TimeSpan.FromSeconds(3));

    /// <summary>"last handshake Ns ago" or "no handshake", the bytes, and over TCP the relay's state.</summary>
    public static string GetTunnelStatusText()
    {
        nint adapter = _adapter;
        if (adapter == 0 || _library == 0)
        {
            return StringTable.StaleHandshakeMarker() + " (no adapter)";
        }

        byte[]? buffer = ReadConfiguration(adapter);
        if (buffer == null || BitConverter.ToUInt32(buffer, 72) == 0)
        {
            return StringTable.StaleHandshakeMarker() + " (no peer)";
        }

        long handshake = BitConverter.ToInt64(buffer, InterfaceBytes + 120);
        string text = handshake == 0
            ? StringTable.StaleHandshakeMarker()
            : $"last handshake {(long)(DateTime.UtcNow - DateTime.FromFileTimeUtc(handshake)).TotalSeconds}s ago";
        text += $" rx={BitConverter.ToUInt64(buffer, InterfaceBytes + 112)} tx={BitConverter.ToUInt64(buffer, InterfaceBytes + 104)}";
        return _overTcp ? text + " " + TunnelRelay.GetStatus() : text;
    }

    /// <summary>The server's UDP echo measured through a WireGuard-NT tunnel to it, over TCP when the server has a TCP endpoint.</summary>
    public static async Task<ProbeResult> RunProbeAsync(KeyPair keys, ConnectionConfig connection, RouteEntry route)
    {
        string host = string.IsNullOrWhiteSpace(route.ProbeHost) ? StringTable.DefaultProbeHost() : route.ProbeHost.Trim().Split('/')[0];
        int port = route.ProbePort is > 0 and <= 65535 ? route.ProbePort.Value : 29999;
        string sessionId = SessionLogger.StartSession(route.Name, route.Code, null, null, 0);
        var samples = new List<long>();
        try
        {
            await UpAsync(keys.PrivateKey, connection, sessionId, !string.IsNullOrWhiteSpace(connection.TcpEndpoint), host + (host.Contains(':') ? "/128" : "/32"));
            using var client = new UdpClient(host.Contains(':') ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
            client.Connect(host, port);
            for (int attempt = 1; attempt <= 10 && (attempt <= 3 || samples.Count > 0); attempt++)
            {
                byte[] payload = Encoding.ASCII.GetBytes(string.Concat(StringTable.PayloadPrefix(), Guid.NewGuid().ToString("N"), ":", attempt.ToString()));
                try
                {
                    using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(1));
                    var stopwatch = Stopwatch.StartNew();
                    await client.SendAsync(payload, timeout.Token);
                    if ((await client.ReceiveAsync(timeout.Token)).Buffer.AsSpan().SequenceEqual(payload))
                    {
                        samples.Add(stopwatch.ElapsedMilliseconds);
                    }
                }
                catch (OperationCanceledException)
                {
                }

                await Task.Delay(40);
            }
        }
        catch (Exception ex)
        {
            SessionLogger.AbandonSession(sessionId, ex.GetType().Name + ": " + ex.Message);
            return new ProbeResult { PacketLossPercent = 100, TotalSamples = 10, Message = ex.Message, Diagnostics = ex.ToString() };
        }
        finally
        {
            await StopAsync();
        }

        SessionLogger.AbandonSession(sessionId, "probe " + samples.Count + "/10");
        if (samples.Count == 0)
        {
            return new ProbeResult { PacketLossPercent = 100, TotalSamples = 10, Message = $"No replies from {host}:{port} through the TCP tunnel.", Diagnostics = GetTunnelStatusText() };
        }

        long median = samples.Order().ElementAt(samples.Count / 2);
        double jitter = samples.Count > 1 ? samples.Zip(samples.Skip(1), (a, b) => (double)Math.Abs(b - a)).Average() : 0d;
        double loss = (10 - samples.Count) * 10d;
        return new ProbeResult
        {
            Success = true,
            LatencyMs = median,
            JitterMs = jitter,
            PacketLossPercent = loss,
            SuccessfulSamples = samples.Count,
            TotalSamples = 10,
            Message = $"Latency {median} ms, jitter {jitter:0.0} ms, loss {loss:0.0}%",
            Diagnostics = string.Join(", ", samples)
        };
    }

    private static async Task<(IPAddress Address, string Name)> UpAsync(string privateKey, ConnectionConfig connection, string sessionId, bool overTcp, string allowedIps)
    {
        await Gate.WaitAsync();
        try
        {
            Down();
            string dllPath = await WireGuardDownloader.LocateOrInstallDllAsync() ?? throw new InvalidOperationException("wireguard.dll could not be installed.");
            if (_library == 0)
            {
                _library = NativeLibrary.Load(dllPath);
            }

            IPEndPoint server = await ResolveAsync(sessionId, overTcp ? connection.TcpEndpoint : connection.Endpoint);
            IPEndPoint peer = overTcp ? TunnelRelay.StartRelay(sessionId, server) ?? throw new InvalidOperationException("The TCP relay did not start.") : server;
            var routes = allowedIps.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(ParseCidr).ToList();
            byte[] config = ConfigBlobBuilder.BuildConfig(Convert.FromBase64String(privateKey), Convert.FromBase64String(connection.ServerPublicKey), null!,
                (ushort)(connection.PersistentKeepalive > 0 ? connection.PersistentKeepalive : 25), peer, routes);

            string name = StringTable.NativeAdapterName();
            _adapter = CreateAdapter(name);
            if (_adapter == 0 || !Configure(_adapter, config))
            {
                throw new InvalidOperationException("The WireGuard adapter could not be set up (error " + Marshal.GetLastSystemError() + ").");
            }

            _overTcp = overTcp;
            _sessionId = sessionId;
            var (address, prefix) = ParseCidr(connection.Address.Split(',')[0].Trim());
            uint mask = prefix == 0 ? 0 : uint.MaxValue << (32 - prefix);
            await NetshAsync($"interface ipv4 set address name=\"{name}\" static {address} {new IPAddress(IPAddress.HostToNetworkOrder((int)mask) & 0xFFFFFFFFL)}");
            await NetshAsync($"interface ipv4 set subinterface \"{name}\" mtu={Math.Clamp(connection.Mtu <= 0 ? 1420 : connection.Mtu, 1280, 1500)} store=active");
            if (!string.IsNullOrWhiteSpace(connection.Dns))
            {
                await NetshAsync($"interface ipv4 set dnsservers name=\"{name}\" static {connection.Dns.Split(',')[0].Trim()} primary validate=no");
            }

            foreach (var route in routes.Where(r => r.Network.AddressFamily == AddressFamily.InterNetwork))
            {
                foreach (string half in route.Cidr == 0 ? new[] { "0.0.0.0/1", "128.0.0.0/1" } : new[] { $"{route.Network}/{route.Cidr}" })
                {
                    await NetshAsync($"interface ipv4 add route {half} \"{name}\" store=active");
                }
            }

            if (routes.Any(r => Contains(r, server.Address)) && PhysicalGateway() is { } gateway)
            {
                await NetshAsync($"interface ipv4 add route {server.Address}/32 \"{gateway.Interface}\" {gateway.Address} store=active");
            }

            SessionLogger.WriteInfo(sessionId, "wgnt", "up", $"adapter={name} tcp={overTcp} routes={routes.Count}");
            return (address, name);
        }
        catch (Exception ex)
        {
            SessionLogger.WriteServerInfo(sessionId, "wgnt", "up_failed", ex.GetType().Name + ": " + ex.Message);
            Down();
            throw;
        }
        finally
        {
            Gate.Release();
        }
    }

    private static void Down()
    {
        Interlocked.Exchange(ref _watch, null)?.Cancel();
        if (_overTcp)
        {
            TunnelRelay.Stop();
            _overTcp = false;
        }

        nint adapter = Interlocked.Exchange(ref _adapter, 0);
        if (adapter != 0)
        {
            CloseAdapter(adapter);
            SessionLogger.WriteInfo(_sessionId, "wgnt", "down", null);
        }
    }

    private static unsafe nint CreateAdapter(string name)
    {
        var create = (delegate* unmanaged[Stdcall]<char*, char*, Guid*, nint>)NativeLibrary.GetExport(_library, "WireGuardCreateAdapter");
        Guid guid = Guid.NewGuid();
        fixed (char* adapterName = name)
        {
            return create(adapterName, adapterName, &guid);
        }
    }

    private static unsafe nint OpenAdapter(string name)
    {
        fixed (char* adapterName = name)
        {
            return ((delegate* unmanaged[Stdcall]<char*, nint>)NativeLibrary.GetExport(_library, "WireGuardOpenAdapter"))(adapterName);
        }
    }

    private static unsafe void CloseAdapter(nint adapter) => ((delegate* unmanaged[Stdcall]<nint, void>)NativeLibrary.GetExport(_library, "WireGuardCloseAdapter"))(adapter);

    private static unsafe bool Configure(nint adapter, byte[] config)
    {
        var setConfiguration = (delegate* unmanaged[Stdcall]<nint, byte*, uint, int>)NativeLibrary.GetExport(_library, "WireGuardSetConfiguration");
        var setState = (delegate* unmanaged[Stdcall]<nint, int, int>)NativeLibrary.GetExport(_library, "WireGuardSetAdapterState");
        fixed (byte* blob = config)
        {
            return setConfiguration(adapter, blob, (uint)config.Length) != 0 && setState(adapter, 1) != 0;
        }
    }

    private static unsafe byte[]? ReadConfiguration(nint adapter)
    {
        var get = (delegate* unmanaged[Stdcall]<nint, byte*, uint*, int>)NativeLibrary.GetExport(_library, "WireGuardGetConfiguration");
        byte[] buffer = new byte[4096];
        uint bytes = (uint)buffer.Length;
        fixed (byte* config = buffer)
        {
            return get(adapter, config, &bytes) != 0 ? buffer : null;
        }
    }

    private static async Task<IPEndPoint> ResolveAsync(string sessionId, string? endpoint)
    {
        string resolved = await TunnelManager.ResolveEndpointAsync(sessionId, endpoint ?? string.Empty);
        return IPEndPoint.TryParse(resolved, out IPEndPoint? result) && result.Port != 0
            ? result
            : throw new InvalidOperationException("The server endpoint could not be resolved.");
    }

    private static ConfigBlobBuilder.AllowedIp ParseCidr(string text)
    {
        string[] parts = text.Split('/');
        IPAddress network = IPAddress.Parse(parts[0]);
        byte full = (byte)(network.AddressFamily == AddressFamily.InterNetwork ? 32 : 128);
        return new ConfigBlobBuilder.AllowedIp(network, parts.Length > 1 && byte.TryParse(parts[1], out byte cidr) ? Math.Min(cidr, full) : full);
    }

    private static bool Contains(ConfigBlobBuilder.AllowedIp route, IPAddress address)
    {
        if (route.Network.AddressFamily != address.AddressFamily || address.AddressFamily != AddressFamily.InterNetwork)
        {
            return false;
        }

        uint mask = route.Cidr == 0 ? 0 : uint.MaxValue << (32 - route.Cidr);
        return (BinaryPrimitives.ReadUInt32BigEndian(route.Network.GetAddressBytes()) & mask) == (BinaryPrimitives.ReadUInt32BigEndian(address.GetAddressBytes()) & mask);
    }

    private static (string Interface, IPAddress Address)? PhysicalGateway() => NetworkInterface.GetAllNetworkInterfaces()
        .Where(n => n.OperationalStatus == OperationalStatus.Up && !n.Name.Contains(StringTable.NativeAdapterName(), StringComparison.OrdinalIgnoreCase))
        .SelectMany(n => n.GetIPProperties().GatewayAddresses.Select(g => (n.Name, g.Address)))
        .Where(g => g.Address.AddressFamily == AddressFamily.InterNetwork && !g.Address.Equals(IPAddress.Any))
        .Select(g => ((string, IPAddress)?)g)
        .FirstOrDefault();

    private static async Task NetshAsync(string arguments)
    {
        using var netsh = Process.Start(new ProcessStartInfo("netsh.exe", arguments) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true })
            ?? throw new InvalidOperationException("netsh did not start.");
        string output = await netsh.StandardOutput.ReadToEndAsync();
        await netsh.WaitForExitAsync();
        if (netsh.ExitCode != 0)
        {
            SessionLogger.WriteServerInfo(_sessionId, "wgnt", "netsh_failed", arguments + " -> " + output.Trim());
        }
    }
}
