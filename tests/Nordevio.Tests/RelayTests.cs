using System.Buffers.Binary;
using System.IO.MemoryMappedFiles;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Nordevio.ProbeHelper;
using Tunnel;
using Xunit;

namespace Nordevio.Tests;

public class RelayTests
{
    static async Task WaitUntil(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++) await Task.Delay(50);
    }

    [Fact]
    public async Task Multipath_delivers_each_payload_once_and_drops_duplicates_and_a_replay()
    {
        var key = RandomNumberGenerator.GetBytes(32);
        using var sink = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var sinkEp = (IPEndPoint)sink.Client.LocalEndPoint!;
        using var receiver = new MultiPathSocket(7, key, [sinkEp, sinkEp], ipMode: true);
        var got = new List<(string Text, int Path)>();
        receiver.IpReceived += (body, path) => { lock (got) got.Add((System.Text.Encoding.ASCII.GetString(body), path)); };
        receiver.Start();
        var ports = receiver.LocalPorts;

        // path 1 goes through this "network", which forwards every datagram and can replay the last one
        using var wire = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var to1 = new IPEndPoint(IPAddress.Loopback, ports[1]);
        byte[]? last = null;
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var r = await wire.ReceiveAsync();
                last = r.Buffer;
                await wire.SendAsync(r.Buffer, to1);
            }
        });
        using var sender = new MultiPathSocket(7, key,
            [new IPEndPoint(IPAddress.Loopback, ports[0]), (IPEndPoint)wire.Client.LocalEndPoint!], ipMode: true);
        sender.Start();
        foreach (var text in new[] { "a", "b", "c" }) Assert.True(sender.SendData(System.Text.Encoding.ASCII.GetBytes(text)));
        await WaitUntil(() => receiver.PacketsDropped == 3 && receiver.PacketsAccepted == 3);
        await wire.SendAsync(last!, to1);
        await WaitUntil(() => receiver.PacketsDropped == 4);

        Assert.Equal(new[] { "a", "b", "c" }, got.Select(g => g.Text).Order());
        Assert.Equal(3, receiver.PayloadsAccepted);
        Assert.Equal(4, receiver.PacketsDropped);
        Assert.Equal(0, receiver.PacketsForeign);

        // a keep-alive that comes due before Start sends nothing and does not end the process
        using (new MultiPathSocket(7, key, [sinkEp], TimeSpan.FromMilliseconds(20))) await Task.Delay(200);
    }

    static (TcpListener Listener, List<int> Peers) StartEcho()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var peers = new List<int>();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                lock (peers) peers.Add(((IPEndPoint)client.Client.RemoteEndPoint!).Port);
                _ = client.GetStream().CopyToAsync(client.GetStream());
            }
        });
        return (listener, peers);
    }

    static async Task<string> ReadAsync(Stream stream, int max = 4096)
    {
        var buffer = new byte[max];
        int n = await stream.ReadAsync(buffer).AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        return Encoding.ASCII.GetString(buffer, 0, n);
    }

    [Fact]
    public async Task Relay_carries_a_connection_to_the_port_its_nat_entry_names_and_drops_one_without_entry()
    {
        var (upstream, peers) = StartEcho();
        using var table = MemoryMappedFile.CreateNew(null, 65536 * 2);
        using var nat = table.CreateViewAccessor();
        var relay = new RelayProxy(nat);
        relay.Start();
        try
        {
            using var app = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            app.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            nat.Write(((IPEndPoint)app.LocalEndPoint!).Port * 2L, (ushort)((IPEndPoint)upstream.LocalEndpoint).Port);
            await app.ConnectAsync(IPAddress.Loopback, relay.Port);
            using var stream = new NetworkStream(app);
            await stream.WriteAsync(Encoding.ASCII.GetBytes("ping"));
            Assert.Equal("ping", await ReadAsync(stream));
            Assert.InRange(Assert.Single(peers), RelayProxy.PortPoolStart, RelayProxy.PortPoolEnd);

            using var stray = new TcpClient();
            await stray.ConnectAsync(IPAddress.Loopback, relay.Port);
            Assert.Equal("", await ReadAsync(stray.GetStream()));
            Assert.Single(peers);
        }
        finally
        {
            relay.Stop();
            upstream.Stop();
        }
    }

    [Fact]
    public async Task Site_proxy_serves_its_pac_carries_a_listed_domain_and_refuses_another()
    {
        var (upstream, _) = StartEcho();
        int echoPort = ((IPEndPoint)upstream.LocalEndpoint).Port;
        using var helper = ProbeHelperTests.StartHelper("--site", "localhost");
        try
        {
            var line = await helper.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(10));
            Assert.StartsWith("PORT ", line);
            int port = int.Parse(line![5..]);

            async Task<(NetworkStream Stream, string Reply)> AskAsync(string request, bool toEnd = false)
            {
                var client = new TcpClient();
                await client.ConnectAsync(IPAddress.Loopback, port);
                var stream = client.GetStream();
                await stream.WriteAsync(Encoding.ASCII.GetBytes(request));
                return (stream, toEnd ? await new StreamReader(stream).ReadToEndAsync() : await ReadAsync(stream));
            }

            var (_, pac) = await AskAsync("GET /nordevio.pac HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n", true);
            Assert.StartsWith("HTTP/1.1 200", pac);
            Assert.Contains("\"localhost\"", pac);
            Assert.Contains($"return \"PROXY 127.0.0.1:{port}; DIRECT\"", pac);
            Assert.Contains($"return \"{PacServer.FallbackRoute()}\"", pac);

            var (tunnel, established) = await AskAsync($"CONNECT localhost:{echoPort} HTTP/1.1\r\n\r\n");
            Assert.StartsWith("HTTP/1.1 200", established);
            await tunnel.WriteAsync(Encoding.ASCII.GetBytes("through"));
            Assert.Equal("through", await ReadAsync(tunnel));

            var (_, refused) = await AskAsync($"CONNECT 127.0.0.1:{echoPort} HTTP/1.1\r\n\r\n");
            Assert.StartsWith("HTTP/1.1 403", refused);
        }
        finally
        {
            helper.Kill();
            upstream.Stop();
        }
    }

    [Fact]
    public async Task Tunnel_relay_carries_a_datagram_over_framed_tcp_and_back()
    {
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        _ = Task.Run(async () =>
        {
            using var tcp = await server.AcceptTcpClientAsync();
            var stream = tcp.GetStream();
            var head = new byte[2];
            while (true)
            {
                await stream.ReadExactlyAsync(head);
                var frame = new byte[2 + BinaryPrimitives.ReadUInt16BigEndian(head)];
                head.CopyTo(frame, 0);
                await stream.ReadExactlyAsync(frame.AsMemory(2));
                if (frame.Length > 2) await stream.WriteAsync(frame);
            }
        });
        var local = TunnelRelay.StartRelay("relay-test", (IPEndPoint)server.LocalEndpoint);
        try
        {
            using var game = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            await game.SendAsync(Encoding.ASCII.GetBytes("datagram"), local!);
            var back = await game.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal("datagram", Encoding.ASCII.GetString(back.Buffer));
        }
        finally
        {
            TunnelRelay.Stop();
            server.Stop();
        }
    }
}
