/*
 * Holds a provider's name and addresses; the display shows Primary alone when Secondary is blank,
 * else both joined by a separator.
 */
using Resources;

namespace App.Multimedia
{
    /// <summary>
    /// DNS解決ベンチマーク結果(内部レコード)
    /// </summary>
    public sealed record class ProviderInfo(string Name, string Primary, string Secondary, bool IsKnownProvider)
    {
        public string AddressDisplay =>
            string.IsNullOrWhiteSpace(Secondary)
            ? Primary
            : Primary + StringTable.TextAt12545() + Secondary;
    }
}
