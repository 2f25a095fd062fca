/*
 * Carries one server pair's benchmark outcome with settable Rank and IsFastest, and builds address
 * and latency display text from StringTable entries.
 */
using Resources;

namespace App.Multimedia
{
    /// <summary>
    /// 普通DNSクエリのベンチマーク結果(内部レコード)
    /// </summary>
    public sealed record class ProbeResult(string Name, string Primary, string Secondary, double AverageMs, int Successes)
    {
        public int Rank { get; set; }

        public bool IsFastest { get; set; }

        public string AddressDisplay => Primary + StringTable.TextAt12545() + Secondary;

        public string LatencyDisplay
        {
            get
            {
                // NaN and either infinity return fixed texts first, so only finite averages reach
                // the numeric format.
                if (double.IsNaN(AverageMs))
                    return StringTable.NotMeasuredText();
                if (double.IsInfinity(AverageMs) || double.IsNegativeInfinity(AverageMs))
                    return StringTable.LoadCachedString959();
                return AverageMs.ToString(StringTable.TextAt12665()) + StringTable.TextAt12666();
            }
        }
    }
}
