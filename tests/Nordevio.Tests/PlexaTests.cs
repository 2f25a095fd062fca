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
    public void The_session_keeps_the_last_600_samples()
    {
        var session = new TrafficSession(Start);
        for (int second = 0; second <= 600; second++)
        {
            session.AddTraffic("game:1", "Game One", true, second, 0, 1);
            session.CompleteSample();
        }

        Assert.Equal(600, session.samples.Count);
        Assert.Equal((1d, 0d), session.samples[0]);
        Assert.Equal((600d, 0d), session.samples[^1]);
    }
}
