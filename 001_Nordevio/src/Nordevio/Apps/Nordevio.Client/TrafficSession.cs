using System;
using System.Collections.Generic;
using System.Linq;

namespace Nordevio.Client;

/// <summary>What one Plexa target (a game, or an app) has received and sent over its route.</summary>
internal sealed class AppTraffic
{
    public string label = string.Empty;
    public bool hasBaseline;
    public long baseDown;
    public long baseUp;
}

/// <summary>
/// The traffic and path quality of the Plexa routes since the first of them started: per target the bytes so far
/// (<see cref="appStats"/>) and the rate of its last sample (<see cref="appTotals"/>, bytes per second), the summed rates
/// over time (<see cref="samples"/>), and the sums of the path measurements (ping, jitter, loss in percent).
/// </summary>
internal sealed class TrafficSession
{
    private const int MaxSamples = 600;

    public readonly DateTime startedUtc;
    public readonly Dictionary<string, AppTraffic> appStats = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, (double Down, double Up)> appTotals = new(StringComparer.OrdinalIgnoreCase);
    public IReadOnlyList<(double Down, double Up)> samples = Array.Empty<(double, double)>();
    public double peakDownRate;
    public double peakUpRate;
    public long lastDownBytes;
    public long lastUpBytes;
    public long totalBytes;
    public double peakPing;
    public double totalPing;
    public double minPing;
    public int sampleCount;
    public double minimumPing = double.MaxValue;
    public double maxPing;
    public double? lastPingValue;
    public double? firstPingValue;
    public bool isWarm;
    public bool isConnected;

    public TrafficSession(DateTime startedUtc)
    {
        this.startedUtc = startedUtc;
    }

    public void AddTraffic(string key, string label, bool isGame, long down, long up, double seconds)
    {
        if (!appStats.TryGetValue(key, out AppTraffic? traffic))
        {
            appStats[key] = traffic = new AppTraffic { label = label, hasBaseline = isGame };
        }
        traffic.baseDown += down;
        traffic.baseUp += up;
        appTotals[key] = seconds > 0 ? (down / seconds, up / seconds) : (0, 0);
    }

    public void CompleteSample()
    {
        double down = appTotals.Values.Sum(rate => rate.Down);
        double up = appTotals.Values.Sum(rate => rate.Up);
        samples = samples.Skip(Math.Max(0, samples.Count + 1 - MaxSamples)).Append((down, up)).ToArray();
        peakDownRate = Math.Max(peakDownRate, down);
        peakUpRate = Math.Max(peakUpRate, up);
        lastDownBytes = appStats.Values.Sum(traffic => traffic.baseDown);
        lastUpBytes = appStats.Values.Sum(traffic => traffic.baseUp);
        totalBytes = lastDownBytes + lastUpBytes;
    }
}

