using App.Applications;
using Xunit;

namespace Nordevio.Tests;

public class CatalogTests
{
    [Fact]
    public void Games_and_apps_are_found_by_name_slug_or_process_and_the_exact_name_comes_first()
    {
        var valorant = new GameInfo { Name = "Valorant", Slug = "valorant" };
        var tracker = new GameInfo { Name = "Valorant Tracker", Slug = "tracker" };
        var chat = new Application2 { Name = "Chat", Slug = "chat", Processes = ["Vesktop.exe"] };

        Assert.True(tracker.MatchesSearch("VALORANT"));
        Assert.False(valorant.MatchesSearch("tracker"));
        Assert.True(chat.MatchesSearch("vesktop"));
        Assert.False(new GameInfo { Name = "Chat", Processes = ["Vesktop.exe"] }.MatchesSearch("vesktop"));
        Assert.Equal([valorant, tracker], new[] { tracker, valorant }.OrderBy(g => g.GetSortOrder("valorant")));
    }

    [Fact]
    public void The_best_server_weighs_loss_and_jitter_over_latency_and_an_untested_one_never_wins()
    {
        var clean = new RouteEntry { LatencyMs = 45, JitterMs = 2, PacketLossPercent = 0 };
        var lossy = new RouteEntry { LatencyMs = 30, JitterMs = 2, PacketLossPercent = 1 };
        var untested = new RouteEntry { LatencyMs = 20 };

        Assert.True(clean.RouteScore < lossy.RouteScore);
        Assert.False(untested.HasDeepTestResult);
        Assert.Equal(double.MaxValue, untested.RouteScore);
    }
}
