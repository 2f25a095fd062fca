using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;
using Tunnel;
using Xunit;

namespace Nordevio.Tests;

// TunnelManager's connect, probe and disconnect run against stubs/wgbooster, the WireSock library's stand-in, which
// the test build puts where the client finds its embedded SDK; it logs every config line it read through the log
// callback, which TunnelManager writes to the session log.
public class TunnelTests
{
    static readonly KeyPair Keys = new() { PrivateKey = "aGVyZS1pcy1hLWNsaWVudC1wcml2YXRlLWtleS0wMDA=", PublicKey = "Y2xpZW50LXB1YmxpYy1rZXk=" };

    static ConnectionConfig Connection(string serverKey = "c2VydmVyLXB1YmxpYy1rZXk=") => new()
    {
        Address = "10.7.0.2/32", AllowedIps = "10.7.0.0/24", Endpoint = "localhost:51820", ServerPublicKey = serverKey
    };

    static async Task<string> ConnectAsync(ConnectionConfig connection)
    {
        string sessionId = "test-" + Guid.NewGuid().ToString("N");
        await TunnelManager.ConnectAsync(Keys, connection, ["game.exe"], ["voice.exe"], sessionId: sessionId);
        return sessionId;
    }

    [Fact]
    public async Task Connect_reports_the_tunnel_active_with_the_key_the_resolved_endpoint_and_the_apps_in_the_config()
    {
        string sessionId = await ConnectAsync(Connection());
        try
        {
            Assert.True(TunnelManager.IsRunning);
            string log = File.ReadAllText(SessionLogger.GetLogPath(sessionId));
            Assert.Contains("config: PrivateKey = " + Keys.PrivateKey, log);
            Assert.Contains("config: Endpoint = 127.0.0.1:51820", log);
            Assert.Contains("config: AllowedApps = game.exe, voice.exe, " + StringTable.LoadString5392(), log);
        }
        finally
        {
            await TunnelManager.DisconnectAsync();
        }
    }

    [Fact]
    public async Task Disconnect_stops_drops_and_releases_the_tunnel()
    {
        string sessionId = await ConnectAsync(Connection());

        await TunnelManager.DisconnectAsync();

        Assert.False(TunnelManager.IsRunning);
        string log = File.ReadAllText(SessionLogger.GetLogPath(sessionId));
        int stopped = log.IndexOf("tunnel stopped", StringComparison.Ordinal);
        Assert.True(stopped > 0 && stopped < log.IndexOf("tunnel dropped", StringComparison.Ordinal));
        Assert.True(log.IndexOf("tunnel dropped", StringComparison.Ordinal) < log.IndexOf("handle released", StringComparison.Ordinal));
    }

    [Fact]
    public async Task Connection_without_a_server_key_is_refused()
    {
        var refused = await Assert.ThrowsAsync<InvalidOperationException>(() => ConnectAsync(Connection(serverKey: "")));

        Assert.Equal(StringTable.MissingServerKeyMessage(), refused.Message);
        Assert.False(TunnelManager.IsRunning);
    }

    [Fact]
    public async Task Probe_through_the_tunnel_measures_the_latency_of_a_udp_echo()
    {
        using var echo = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        using var stop = new CancellationTokenSource();
        _ = Task.Factory.StartNew(() =>
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (!stop.IsCancellationRequested)
            {
                var request = echo.Receive(ref from);
                Thread.Sleep(5);
                echo.Send(request, from);
            }
        }, TaskCreationOptions.LongRunning);
        var route = new RouteEntry { Name = "Echo", Code = "echo", ProbeHost = "127.0.0.1", ProbePort = ((IPEndPoint)echo.Client.LocalEndPoint!).Port };

        var result = await TunnelManager.RunProbeAsync(Keys, Connection(), route);
        // a probe host given with its prefix length is probed at its address
        route.ProbeHost = "127.0.0.1/32";
        var prefixed = await TunnelManager.RunProbeAsync(Keys, Connection(), route);
        stop.Cancel();

        Assert.True(result.Success, result.Message);
        Assert.Equal(10, result.SuccessfulSamples);
        Assert.InRange(result.LatencyMs!.Value, 5, 1000);
        Assert.False(TunnelManager.IsRunning);
        Assert.True(prefixed.Success, prefixed.Message);
    }

    [Fact]
    public void WireGuard_driver_errors_are_told_from_other_failures()
    {
        Assert.True(TunnelManager.IsWireGuardDriverError("WireSock HANDLE could not be created. Collecting driver logs may be required."));
        Assert.True(TunnelManager.IsWireGuardDriverError("Unable to load DLL 'wgbooster.dll'"));
        Assert.False(TunnelManager.IsWireGuardDriverError(StringTable.TunnelTimeoutMessage()));
    }

    [Fact]
    public async Task Sdk_status_is_read_from_the_installed_library()
    {
        SdkStatus status = RemovalTasks.GetInstallStatus();

        Assert.True(status.SdkFound);
        Assert.Equal(Path.Combine(AppContext.BaseDirectory, StringTable.TextAt10256(), "bin", "wgbooster.dll"), status.SdkPath);
        Assert.False(status.AdapterFound);
        Assert.False(status.Installed);
        Assert.Equal(StringTable.BcF(), status.Message);
        Assert.True(await DriverInstaller.VerifyDriverAsync());
    }

    // The download address is the product's; the downloader's own download step is given the test server's address.
    [Fact]
    public async Task Download_whose_sha256_does_not_match_is_refused_and_removed()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _ = Task.Run(async () =>
        {
            using var client = await listener.AcceptTcpClientAsync();
            var stream = client.GetStream();
            await stream.ReadAsync(new byte[4096]);
            byte[] body = RandomNumberGenerator.GetBytes(64);
            await stream.WriteAsync(System.Text.Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
            await stream.WriteAsync(body);
        });
        string target = Path.Combine(Path.GetTempPath(), "nordevio-download-" + Guid.NewGuid().ToString("N"), "wireguard.dll");
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        var download = typeof(WireGuardDownloader).GetMethod("DownloadFileAsync", BindingFlags.NonPublic | BindingFlags.Static)!;

        bool accepted = await (Task<bool>)download.Invoke(null, [$"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/wireguard.dll", target])!;
        listener.Stop();

        Assert.False(accepted);
        Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(target)!));
    }
}
