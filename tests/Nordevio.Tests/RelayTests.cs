using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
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
    }
}
