using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using ApiClient;
using App.Multimedia;
using Resources;
using Xunit;

namespace Nordevio.Tests;

public class DiagnosticsTests
{
    // A UDP socket on the given address and port that answers each datagram through reply (null: stays silent), on its
    // own thread: the checks wait only a second for an answer, even while the thread pool is busy.
    static UdpClient Serve(IPEndPoint at, Func<byte[], Task<byte[]?>> reply, CancellationToken stop)
    {
        var server = new UdpClient(at.AddressFamily);
        server.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        server.Client.Bind(at);
        _ = Task.Factory.StartNew(() =>
        {
            var from = new IPEndPoint(at.Address, 0);
            while (!stop.IsCancellationRequested)
                if (reply(server.Receive(ref from)).Result is { } answer)
                    server.Send(answer, from);
        }, TaskCreationOptions.LongRunning);
        return server;
    }

    [Fact]
    public async Task Udp_echo_check_is_answered_by_an_echo_and_times_out_where_nothing_answers()
    {
        // The check always dials the product's echo port (NetworkCheck.UdpEchoPort), here on 127.0.0.1.
        using var stop = new CancellationTokenSource();
        using (Serve(new IPEndPoint(IPAddress.Loopback, NetworkCheck.UdpEchoPort), request => Task.FromResult<byte[]?>(request), stop.Token))
            Assert.True(await NetworkCheck.IsEndpointReachableAsync("127.0.0.1"));
        using var silent = Serve(new IPEndPoint(IPAddress.Loopback, NetworkCheck.UdpEchoPort), _ => Task.FromResult<byte[]?>(null), stop.Token);

        var clock = Stopwatch.StartNew();
        Assert.False(await NetworkCheck.IsEndpointReachableAsync("127.0.0.1:443"));
        Assert.True(clock.ElapsedMilliseconds >= 900);
        stop.Cancel();
    }

    [Fact]
    public async Task Dns_resolvers_are_ranked_by_their_answers_and_one_that_never_answers_comes_last()
    {
        using var stop = new CancellationTokenSource();
        static byte[] Answer(byte[] query) { var answer = (byte[])query.Clone(); answer[2] |= 0x80; return answer; }
        var any = new IPEndPoint(IPAddress.Loopback, 0);
        using var fast = Serve(any, query => Task.FromResult<byte[]?>(Answer(query)), stop.Token);
        using var slow = Serve(any, async query => { await Task.Delay(150); return Answer(query); }, stop.Token);
        using var silent = Serve(any, _ => Task.FromResult<byte[]?>(null), stop.Token);
        ProviderInfo At(string name, UdpClient server) => new(name, server.Client.LocalEndPoint!.ToString()!, string.Empty, false);

        var ranked = await DnsResolverFinder.RunLookupAsync([At("silent", silent), At("slow", slow), At("fast", fast)]);

        Assert.Equal(new[] { "fast", "slow", "silent" }, ranked.Select(r => r.Name));
        Assert.Equal(new[] { 1, 2, 3 }, ranked.Select(r => r.Rank));
        Assert.Equal(new[] { true, false, false }, ranked.Select(r => r.IsFastest));
        Assert.Equal(4, ranked[0].Successes);
        Assert.Equal((0, double.PositiveInfinity), (ranked[2].Successes, ranked[2].AverageMs));
        stop.Cancel();
    }

    [Fact]
    public void Health_log_writes_its_sample_rows_and_a_spike_event_row()
    {
        var start = DateTimeOffset.Now;
        NetworkSample Sample(int second, double ping) => new(start.AddSeconds(second), ping, 30, "online", 0, 20, 2, 0, 1, 0, 0,
            true, true, 1000, 0, 0, 0, 0, 1, 100, 20);
        HealthLog.Reset();
        HealthLog.Log(StringTable.SessionStartLogText());
        for (var second = 0; second < 5; second++)
            HealthLog.AddSample(Sample(second, 40));
        HealthLog.AddSample(Sample(5, 200));
        HealthLog.AddSample(Sample(6, 210));

        var lines = File.ReadAllLines(HealthLog.CreateReportFile());

        Assert.Equal(7, lines.Count(line => line.StartsWith(start.Year + "-") && line.Contains(",online,")));
        Assert.Contains(lines, line => line.EndsWith(",Session started"));
        Assert.Single(lines, line => line.Contains(",Ping latency spike detected current value is at least 45 ms"));
    }

    [Fact]
    public void Steady_session_scores_above_a_lossy_one_whose_diagnosis_names_the_loss()
    {
        var start = DateTimeOffset.UtcNow;
        SessionReport Score(Func<int, bool> lost)
        {
            var scorer = new SessionScorer();
            scorer.Start(start);
            for (var i = 0; i < 30; i++)
            {
                var at = start.AddSeconds(2 * i);
                scorer.AddLatencySample(new ProbeRecord(at, 35, 3, lost(i) ? 30 : 0, true));
                scorer.AddConnectionSample(new LatencyRecord(at, lost(i) ? null : 35, 20, false, lost(i) ? null : 22));
            }
            return scorer.BuildReport(start.AddMinutes(1))!;
        }

        var steady = Score(_ => false);
        var lossy = Score(i => i % 3 == 0);

        Assert.True(steady.NordevioScore > lossy.NordevioScore);
        Assert.False(steady.Diagnosis!.IsUnstable);
        Assert.Empty(steady.Diagnosis.ReasonCodes);
        Assert.Equal(10, lossy.PacketLossPercent);
        Assert.True(lossy.Diagnosis!.IsUnstable);
        Assert.Contains(StringTable.SomePackagesAreLost(), lossy.Diagnosis.ReasonCodes);
        Assert.Equal(100d / 3, lossy.Diagnosis.EntryUdpLossPercent!.Value, 6);
    }
}
