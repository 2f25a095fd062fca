using Nordevio.Client;
using Xunit;

namespace Nordevio.Tests;

public class PlexaTests
{
    private static readonly DateTime Start = new(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);

    [Fact]
    public void Route_traffic_adds_up_per_target_and_the_active_rates_make_the_session_samples()
    {
        var session = new TrafficSession(Start);
        session.AddTraffic("game:1", "Game One", true, 4000, 1000, 2);
        session.AddTraffic("app:2", "Browser", false, 2000, 0, 2);
        session.CompleteSample();
        session.AddTraffic("game:1", "Game One", true, 1000, 1000, 1);
        session.appTotals.Remove("app:2");
        session.CompleteSample();

        Assert.Equal(new[] { (3000d, 500d), (1000d, 1000d) }, session.samples);
        Assert.Equal(3000d, session.peakDownRate);
        Assert.Equal(1000d, session.peakUpRate);
        Assert.Equal(5000, session.appStats["game:1"].baseDown);
        Assert.True(session.appStats["game:1"].hasBaseline);
        Assert.False(session.appStats["app:2"].hasBaseline);
        Assert.Equal(7000, session.lastDownBytes);
        Assert.Equal(2000, session.lastUpBytes);
        Assert.Equal(9000, session.totalBytes);
    }

    [Fact]
    public void The_report_averages_the_path_measurements_and_leaves_them_out_when_none_came()
    {
        var session = new TrafficSession(Start);
        session.AddTraffic("game:1", "Game One", true, 100, 50, 1);
        session.CompleteSample();
        Assert.Null(session.ToReport(Start.AddMinutes(1)).AveragePingMs);

        session.peakPing = 90;
        session.totalPing = 6;
        session.minPing = 2;
        session.sampleCount = 2;
        session.minimumPing = 40;
        session.maxPing = 50;
        var report = session.ToReport(Start.AddMinutes(5));

        Assert.Equal(TimeSpan.FromMinutes(5), report.Duration);
        Assert.Equal(45, report.AveragePingMs);
        Assert.Equal(3, report.AverageJitterMs);
        Assert.Equal(1, report.AverageLossPercent);
        Assert.Equal(40, report.MinPingMs);
        Assert.Equal(new[] { "Game One" }, report.Targets);
        Assert.Equal(100, report.DownloadBytes);
    }
}
