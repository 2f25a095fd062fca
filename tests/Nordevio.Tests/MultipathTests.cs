using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Tunnel;
using Xunit;

namespace Nordevio.Tests;

public class MultipathTests
{
    // Two relays that send every datagram back: each packet comes back over both paths and is delivered once.
    [Fact]
    public async Task Packets_sent_over_two_paths_arrive_once_each_and_the_second_copy_is_dropped()
    {
        using var stop = new CancellationTokenSource();
        var relays = Enumerable.Range(0, 2).Select(_ => new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))).ToList();
        foreach (var relay in relays)
        {
            _ = Task.Run(async () =>
            {
                while (!stop.IsCancellationRequested)
                {
                    var datagram = await relay.ReceiveAsync(stop.Token);
                    await relay.SendAsync(datagram.Buffer, datagram.RemoteEndPoint, stop.Token);
                }
            });
        }

        using var socket = new MultiPathSocket(7, Convert.FromHexString("00112233445566778899AABBCCDDEEFF"), relays.Select(r => (IPEndPoint)r.Client.LocalEndPoint!).ToList());
        var received = new ConcurrentQueue<string>();
        socket.PacketReceived += (_, _, payload, _) => received.Enqueue(Encoding.ASCII.GetString(payload));
        socket.Start();

        socket.SendIp(IPAddress.Parse("10.0.0.9"), 27015, Encoding.ASCII.GetBytes("first"));
        socket.SendIp(IPAddress.Parse("10.0.0.9"), 27015, Encoding.ASCII.GetBytes("second"));
        for (int i = 0; i < 50 && (received.Count < 2 || socket.Paths.Sum(p => p.DuplicateCount) < 2); i++)
        {
            await Task.Delay(20);
        }

        stop.Cancel();
        relays.ForEach(r => r.Dispose());
        Assert.Equal(["first", "second"], received.OrderBy(p => p));
        Assert.Equal(2, socket.Paths.Sum(p => p.DuplicateCount));
    }
}
