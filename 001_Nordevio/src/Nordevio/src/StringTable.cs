using System.Runtime.InteropServices;
using System.Text;

namespace Resources
{
  [StructLayout (LayoutKind.Auto, CharSet=CharSet.Auto)]
  partial class StringTable
  {
    /// <summary>
    /// One shared buffer holding every entry's UTF-8 bytes back to back. Each accessor reads a
    /// fixed slice starting at its offset and running for its length. Each slice starts exactly
    /// where the previous one ends. Inserting, removing or resizing one entry therefore shifts
    /// every later offset, and all later accessors must change with it. The last slice ends at
    /// 21695 + 114 = 21809, so the array must hold at least 21809 bytes. Nothing here assigns it,
    /// and it must be set before the first accessor runs. Replacing it afterwards does not change
    /// strings already cached.
    /// </summary>
    internal static byte[]       Utf8Data;

    /// <summary>
    /// One slot per accessor, indexed by the accessor's ordinal position (0 through 362), not by
    /// its byte offset. The array therefore needs at least 363 elements. A shorter array makes the
    /// highest accessors throw IndexOutOfRangeException before any decoding happens. A null slot
    /// means the entry has not been decoded yet. Any non-null value, including the empty string, is
    /// treated as final and returned unchanged. Nothing in this file allocates or clears the array.
    /// It must exist, with its slots null, before the first accessor runs.
    /// </summary>
    internal static string[]     CachedStrings;

    /// <summary>
    /// Decodes one slice and stores it in the given slot. The caller supplies slot, offset and
    /// length, and nothing checks that they belong together. A mismatched triple caches the wrong
    /// text under a slot that every later caller then reads. It returns the string it just decoded
    /// rather than re-reading the slot, so the caller gets its own result even if another thread
    /// overwrites the slot in between.
    /// </summary>
    private static string DecodeAndCache(int index, int offset, int length)
    {
      // length counts bytes, not characters, so a slice containing multi-byte sequences yields a
      // string shorter than length. Slice boundaries must fall between whole UTF-8 sequences. A
      // split sequence raises no error here, because Encoding.UTF8 replaces malformed bytes with
      // U+FFFD. A null Utf8Data throws ArgumentNullException. An offset plus length past the end
      // of the array throws ArgumentOutOfRangeException. In both cases nothing is stored, so the
      // next call tries again.
      string text = Encoding.UTF8.GetString(StringTable.Utf8Data, offset, length);
      // Written without a lock. Two threads that both find the slot empty each decode the slice
      // and each store it, and the last store wins. Reference writes are atomic, so a reader sees
      // either null or a complete string, never a partial one. Both results hold the same
      // characters, but different callers may briefly hold different instances. Compare these
      // values with string equality, not by reference.
      StringTable.CachedStrings[index] = text;
      return (text);
    }

    /// <summary>
    /// The number in each accessor's name is the byte offset into Utf8Data, not the slot index. The
    /// two coincide only here, where both are 0. From the next accessor on they diverge: TextAt33
    /// uses slot 1 and TextAt7069 uses slot 21. To find an entry, go by the slot passed to
    /// DecodeAndCache, not by the name.
    /// </summary>
    public static string TextAt0()
    {
      // Reads the slot once into retVal and uses only that local afterwards. A store by another
      // thread between the null test and the return cannot change what this call returns. Only the
      // first successful call per slot pays for decoding; every later call is a single array read.
      // Every accessor below repeats this shape with its own slot, offset and byte count. Those
      // three numbers are the only thing that differs between them.
      string retVal; if ((retVal = StringTable.CachedStrings[0]) == (null)) retVal = StringTable.DecodeAndCache(0, 0, 33);
      // Once both arrays are set, the result is never null. Either the cached value or the freshly
      // decoded one is returned, and GetString does not return null.
      return (retVal);
    }

    public static string TextAt33()
    {
      // Offset 33 is where the previous entry ended: 0 + 33 = 33. The same rule links every
      // neighbouring pair. Here 33 + 28 = 61 gives the next accessor's offset. A changed length
      // can be checked this way against the offset that follows it.
      string retVal; if ((retVal = StringTable.CachedStrings[1]) == (null)) retVal = StringTable.DecodeAndCache(1, 33, 28);
      return (retVal);
    }

    public static string TextAt61()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[2]) == (null)) retVal = StringTable.DecodeAndCache(2, 61, 36);
      return (retVal);
    }

    public static string TextAt97()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[3]) == (null)) retVal = StringTable.DecodeAndCache(3, 97, 24);
      return (retVal);
    }

    public static string TextAt121()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[4]) == (null)) retVal = StringTable.DecodeAndCache(4, 121, 24);
      return (retVal);
    }

    public static string TextAt145()
    {
      // Slot 5 spans 148 bytes, 145 through 292. The next entry starts at 145 + 148 = 293.
      string retVal; if ((retVal = StringTable.CachedStrings[5]) == (null)) retVal = StringTable.DecodeAndCache(5, 145, 148);
      return (retVal);
    }

    public static string TextAt293()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[6]) == (null)) retVal = StringTable.DecodeAndCache(6, 293, 26);
      return (retVal);
    }

    public static string TextAt319()
    {
      // Slot 7 spans 117 bytes, 319 through 435. The next offset is 319 + 117 = 436.
      string retVal; if ((retVal = StringTable.CachedStrings[7]) == (null)) retVal = StringTable.DecodeAndCache(7, 319, 117);
      return (retVal);
    }

    public static string TextAt436()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[8]) == (null)) retVal = StringTable.DecodeAndCache(8, 436, 93);
      return (retVal);
    }

    public static string TextAt529()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[9]) == (null)) retVal = StringTable.DecodeAndCache(9, 529, 39);
      return (retVal);
    }

    public static string TextAt568()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[10]) == (null)) retVal = StringTable.DecodeAndCache(10, 568, 56);
      return (retVal);
    }

    public static string TextAt624()
    {
      // Slots 11 and 12 are both 7 bytes long and adjacent (624 + 7 = 631). Equal lengths say
      // nothing about equal content, and each keeps its own cache entry.
      string retVal; if ((retVal = StringTable.CachedStrings[11]) == (null)) retVal = StringTable.DecodeAndCache(11, 624, 7);
      return (retVal);
    }

    public static string TextAt631()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[12]) == (null)) retVal = StringTable.DecodeAndCache(12, 631, 7);
      return (retVal);
    }

    public static string TextAt638()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[13]) == (null)) retVal = StringTable.DecodeAndCache(13, 638, 44);
      return (retVal);
    }

    public static string TextAt682()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[14]) == (null)) retVal = StringTable.DecodeAndCache(14, 682, 15);
      return (retVal);
    }

    public static string TextAt697()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[15]) == (null)) retVal = StringTable.DecodeAndCache(15, 697, 13);
      return (retVal);
    }

    public static string TextAt710()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[16]) == (null)) retVal = StringTable.DecodeAndCache(16, 710, 25);
      return (retVal);
    }

    public static string TextAt735()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[17]) == (null)) retVal = StringTable.DecodeAndCache(17, 735, 24);
      return (retVal);
    }

    public static string TextAt759()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[18]) == (null)) retVal = StringTable.DecodeAndCache(18, 759, 26);
      return (retVal);
    }

    public static string TextAt785()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[19]) == (null)) retVal = StringTable.DecodeAndCache(19, 785, 8);
      return (retVal);
    }

    public static string TextAt793()
    {
      // Slot 20 holds the largest slice in the table: 6276 bytes, from 793 through 7068. That is
      // more than a quarter of the 21809-byte buffer. Its first call allocates a string of up to
      // 6276 characters, fewer if any sequence spans several bytes. The cache keeps that string
      // referenced, since nothing here clears a slot.
      string retVal; if ((retVal = StringTable.CachedStrings[20]) == (null)) retVal = StringTable.DecodeAndCache(20, 793, 6276);
      return (retVal);
    }

    public static string TextAt7069()
    {
      // One-byte slice directly after the largest entry (793 + 6276 = 7069). A single byte decodes
      // to one character only if it is below 0x80. Any other lone byte is malformed UTF-8 and
      // comes back as U+FFFD.
      string retVal; if ((retVal = StringTable.CachedStrings[21]) == (null)) retVal = StringTable.DecodeAndCache(21, 7069, 1);
      return (retVal);
    }

    public static string TextAt7070()
    {
      // Another single byte, immediately after the previous one: 7069 + 1 = 7070. Adjacent
      // one-byte entries keep separate slots (21 and 22), so each is decoded and cached on its
      // own.
      string retVal; if ((retVal = StringTable.CachedStrings[22]) == (null)) retVal = StringTable.DecodeAndCache(22, 7070, 1);
      return (retVal);
    }

    public static string TextAt7071()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[23]) == (null)) retVal = StringTable.DecodeAndCache(23, 7071, 2);
      return (retVal);
    }

    public static string TextAt7073()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[24]) == (null)) retVal = StringTable.DecodeAndCache(24, 7073, 18);
      return (retVal);
    }

    public static string TextAt7091()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[25]) == (null)) retVal = StringTable.DecodeAndCache(25, 7091, 15);
      return (retVal);
    }

    public static string TextAt7106()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[26]) == (null)) retVal = StringTable.DecodeAndCache(26, 7106, 4);
      return (retVal);
    }

    public static string TextAt7110()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[27]) == (null)) retVal = StringTable.DecodeAndCache(27, 7110, 11);
      return (retVal);
    }

    public static string TextAt7121()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[28]) == (null)) retVal = StringTable.DecodeAndCache(28, 7121, 1);
      return (retVal);
    }

    public static string TextAt7122()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[29]) == (null)) retVal = StringTable.DecodeAndCache(29, 7122, 23);
      return (retVal);
    }

    public static string TextAt7145()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[30]) == (null)) retVal = StringTable.DecodeAndCache(30, 7145, 2);
      return (retVal);
    }

    public static string TextAt7147()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[31]) == (null)) retVal = StringTable.DecodeAndCache(31, 7147, 6);
      return (retVal);
    }

    public static string TextAt7153()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[32]) == (null)) retVal = StringTable.DecodeAndCache(32, 7153, 5);
      return (retVal);
    }

    public static string TextAt7158()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[33]) == (null)) retVal = StringTable.DecodeAndCache(33, 7158, 7);
      return (retVal);
    }

    public static string TextAt7165()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[34]) == (null)) retVal = StringTable.DecodeAndCache(34, 7165, 7);
      return (retVal);
    }

    public static string TextAt7172()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[35]) == (null)) retVal = StringTable.DecodeAndCache(35, 7172, 9);
      return (retVal);
    }

    public static string TextAt7181()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[36]) == (null)) retVal = StringTable.DecodeAndCache(36, 7181, 18);
      return (retVal);
    }

    public static string TextAt7199()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[37]) == (null)) retVal = StringTable.DecodeAndCache(37, 7199, 7);
      return (retVal);
    }

    public static string TextAt7206()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[38]) == (null)) retVal = StringTable.DecodeAndCache(38, 7206, 15);
      return (retVal);
    }

    public static string TextAt7221()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[39]) == (null)) retVal = StringTable.DecodeAndCache(39, 7221, 13);
      return (retVal);
    }

    public static string TextAt7234()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[40]) == (null)) retVal = StringTable.DecodeAndCache(40, 7234, 4);
      return (retVal);
    }

    public static string TextAt7238()
    {
      // First of four consecutive 3-byte entries at 7238, 7241, 7244 and 7247, in slots 41 to 44.
      // Each offset is the previous one plus 3.
      string retVal; if ((retVal = StringTable.CachedStrings[41]) == (null)) retVal = StringTable.DecodeAndCache(41, 7238, 3);
      return (retVal);
    }

    public static string TextAt7241()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[42]) == (null)) retVal = StringTable.DecodeAndCache(42, 7241, 3);
      return (retVal);
    }

    public static string TextAt7244()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[43]) == (null)) retVal = StringTable.DecodeAndCache(43, 7244, 3);
      return (retVal);
    }

    public static string TextAt7247()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[44]) == (null)) retVal = StringTable.DecodeAndCache(44, 7247, 3);
      return (retVal);
    }

    public static string TextAt7250()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[45]) == (null)) retVal = StringTable.DecodeAndCache(45, 7250, 2);
      return (retVal);
    }

    public static string TextAt7252()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[46]) == (null)) retVal = StringTable.DecodeAndCache(46, 7252, 6);
      return (retVal);
    }

    public static string TextAt7258()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[47]) == (null)) retVal = StringTable.DecodeAndCache(47, 7258, 36);
      return (retVal);
    }

    public static string TextAt7294()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[48]) == (null)) retVal = StringTable.DecodeAndCache(48, 7294, 1);
      return (retVal);
    }

    public static string TextAt7295()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[49]) == (null)) retVal = StringTable.DecodeAndCache(49, 7295, 2);
      return (retVal);
    }

    public static string TextAt7297()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[50]) == (null)) retVal = StringTable.DecodeAndCache(50, 7297, 20);
      return (retVal);
    }

    public static string TextAt7317()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[51]) == (null)) retVal = StringTable.DecodeAndCache(51, 7317, 13);
      return (retVal);
    }

    public static string TextAt7330()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[52]) == (null)) retVal = StringTable.DecodeAndCache(52, 7330, 8);
      return (retVal);
    }

    public static string TextAt7338()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[53]) == (null)) retVal = StringTable.DecodeAndCache(53, 7338, 12);
      return (retVal);
    }

    public static string TextAt7350()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[54]) == (null)) retVal = StringTable.DecodeAndCache(54, 7350, 6);
      return (retVal);
    }

    public static string TextAt7356()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[55]) == (null)) retVal = StringTable.DecodeAndCache(55, 7356, 6);
      return (retVal);
    }

    public static string TextAt7362()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[56]) == (null)) retVal = StringTable.DecodeAndCache(56, 7362, 20);
      return (retVal);
    }

    public static string TextAt7382()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[57]) == (null)) retVal = StringTable.DecodeAndCache(57, 7382, 18);
      return (retVal);
    }

    public static string TextAt7400()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[58]) == (null)) retVal = StringTable.DecodeAndCache(58, 7400, 14);
      return (retVal);
    }

    public static string TextAt7414()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[59]) == (null)) retVal = StringTable.DecodeAndCache(59, 7414, 24);
      return (retVal);
    }

    public static string TextAt7438()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[60]) == (null)) retVal = StringTable.DecodeAndCache(60, 7438, 8);
      return (retVal);
    }

    public static string TextAt7446()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[61]) == (null)) retVal = StringTable.DecodeAndCache(61, 7446, 30);
      return (retVal);
    }

    public static string TextAt7476()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[62]) == (null)) retVal = StringTable.DecodeAndCache(62, 7476, 1);
      return (retVal);
    }

    public static string TextAt7477()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[63]) == (null)) retVal = StringTable.DecodeAndCache(63, 7477, 16);
      return (retVal);
    }

    public static string TextAt7493()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[64]) == (null)) retVal = StringTable.DecodeAndCache(64, 7493, 17);
      return (retVal);
    }

    public static string TextAt7510()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[65]) == (null)) retVal = StringTable.DecodeAndCache(65, 7510, 1);
      return (retVal);
    }

    public static string TextAt7511()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[66]) == (null)) retVal = StringTable.DecodeAndCache(66, 7511, 22);
      return (retVal);
    }

    public static string TextAt7533()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[67]) == (null)) retVal = StringTable.DecodeAndCache(67, 7533, 1);
      return (retVal);
    }

    public static string TextAt7534()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[68]) == (null)) retVal = StringTable.DecodeAndCache(68, 7534, 29);
      return (retVal);
    }

    public static string TextAt7563()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[69]) == (null)) retVal = StringTable.DecodeAndCache(69, 7563, 49);
      return (retVal);
    }

    public static string TextAt7612()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[70]) == (null)) retVal = StringTable.DecodeAndCache(70, 7612, 20);
      return (retVal);
    }

    public static string TextAt7632()
    {
      // Slot 71 spans 145 bytes, 7632 through 7776. The next offset is 7632 + 145 = 7777.
      string retVal; if ((retVal = StringTable.CachedStrings[71]) == (null)) retVal = StringTable.DecodeAndCache(71, 7632, 145);
      return (retVal);
    }

    public static string TextAt7777()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[72]) == (null)) retVal = StringTable.DecodeAndCache(72, 7777, 11);
      return (retVal);
    }

    public static string TextAt7788()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[73]) == (null)) retVal = StringTable.DecodeAndCache(73, 7788, 14);
      return (retVal);
    }

    public static string TextAt7802()
    {
      // Slot 74 spans 608 bytes, 7802 through 8409. The next entry begins at 7802 + 608 = 8410.
      string retVal; if ((retVal = StringTable.CachedStrings[74]) == (null)) retVal = StringTable.DecodeAndCache(74, 7802, 608);
      return (retVal);
    }

    public static string TextAt8410()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[75]) == (null)) retVal = StringTable.DecodeAndCache(75, 8410, 12);
      return (retVal);
    }

    public static string TextAt8422()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[76]) == (null)) retVal = StringTable.DecodeAndCache(76, 8422, 2);
      return (retVal);
    }

    public static string TextAt8424()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[77]) == (null)) retVal = StringTable.DecodeAndCache(77, 8424, 6);
      return (retVal);
    }

    public static string TextAt8430()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[78]) == (null)) retVal = StringTable.DecodeAndCache(78, 8430, 2);
      return (retVal);
    }

    public static string TextAt8432()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[79]) == (null)) retVal = StringTable.DecodeAndCache(79, 8432, 3);
      return (retVal);
    }

    public static string TextAt8435()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[80]) == (null)) retVal = StringTable.DecodeAndCache(80, 8435, 15);
      return (retVal);
    }

    public static string TextAt8450()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[81]) == (null)) retVal = StringTable.DecodeAndCache(81, 8450, 13);
      return (retVal);
    }

    public static string TextAt8463()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[82]) == (null)) retVal = StringTable.DecodeAndCache(82, 8463, 48);
      return (retVal);
    }

    public static string TextAt8511()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[83]) == (null)) retVal = StringTable.DecodeAndCache(83, 8511, 15);
      return (retVal);
    }

    public static string TextAt8526()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[84]) == (null)) retVal = StringTable.DecodeAndCache(84, 8526, 20);
      return (retVal);
    }

    public static string TextAt8546()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[85]) == (null)) retVal = StringTable.DecodeAndCache(85, 8546, 18);
      return (retVal);
    }

    public static string TextAt8564()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[86]) == (null)) retVal = StringTable.DecodeAndCache(86, 8564, 52);
      return (retVal);
    }

    public static string TextAt8616()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[87]) == (null)) retVal = StringTable.DecodeAndCache(87, 8616, 11);
      return (retVal);
    }

    public static string TextAt8627()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[88]) == (null)) retVal = StringTable.DecodeAndCache(88, 8627, 14);
      return (retVal);
    }

    public static string TextAt8641()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[89]) == (null)) retVal = StringTable.DecodeAndCache(89, 8641, 14);
      return (retVal);
    }

    public static string TextAt8655()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[90]) == (null)) retVal = StringTable.DecodeAndCache(90, 8655, 2);
      return (retVal);
    }

    public static string TextAt8657()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[91]) == (null)) retVal = StringTable.DecodeAndCache(91, 8657, 15);
      return (retVal);
    }

    public static string TextAt8672()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[92]) == (null)) retVal = StringTable.DecodeAndCache(92, 8672, 10);
      return (retVal);
    }

    public static string TextAt8682()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[93]) == (null)) retVal = StringTable.DecodeAndCache(93, 8682, 30);
      return (retVal);
    }

    public static string TextAt8712()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[94]) == (null)) retVal = StringTable.DecodeAndCache(94, 8712, 180);
      return (retVal);
    }

    public static string TextAt8892()
    {
      // Slot 95 spans 309 bytes, 8892 through 9200. It follows the 180-byte entry at 8712 (8712 +
      // 180 = 8892).
      string retVal; if ((retVal = StringTable.CachedStrings[95]) == (null)) retVal = StringTable.DecodeAndCache(95, 8892, 309);
      return (retVal);
    }

    public static string TextAt9201()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[96]) == (null)) retVal = StringTable.DecodeAndCache(96, 9201, 23);
      return (retVal);
    }

    public static string TextAt9224()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[97]) == (null)) retVal = StringTable.DecodeAndCache(97, 9224, 20);
      return (retVal);
    }

    public static string TextAt9244()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[98]) == (null)) retVal = StringTable.DecodeAndCache(98, 9244, 22);
      return (retVal);
    }

    public static string TextAt9266()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[99]) == (null)) retVal = StringTable.DecodeAndCache(99, 9266, 14);
      return (retVal);
    }

    public static string TextAt9280()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[100]) == (null)) retVal = StringTable.DecodeAndCache(100, 9280, 24);
      return (retVal);
    }

    public static string TextAt9304()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[101]) == (null)) retVal = StringTable.DecodeAndCache(101, 9304, 21);
      return (retVal);
    }

    public static string TextAt9325()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[102]) == (null)) retVal = StringTable.DecodeAndCache(102, 9325, 53);
      return (retVal);
    }

    public static string TextAt9378()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[103]) == (null)) retVal = StringTable.DecodeAndCache(103, 9378, 4);
      return (retVal);
    }

    public static string EmptyTextAt9382()
    {
      // Zero-length entry sharing its offset with TextAt9382. Decoding zero bytes gives an empty
      // string. That string is non-null, so the first call caches it and later calls never decode
      // again. It occupies no bytes, so the next entry also starts at 9382: the previous entry
      // ends at 9378 + 4 = 9382, and 9382 + 0 = 9382. It is the only accessor whose slice does not
      // advance through the buffer. A null buffer still makes it throw, even though no bytes are
      // read.
      string retVal; if ((retVal = StringTable.CachedStrings[104]) == (null)) retVal = StringTable.DecodeAndCache(104, 9382, 0);
      return (retVal);
    }

    public static string TextAt9382()
    {
      // Shares offset 9382 with EmptyTextAt9382 but uses its own slot (105, against 104). The two
      // entries are cached independently, and neither can return the other's value. Its bytes run
      // from 9382 to 9388, and the next entry starts at 9382 + 7 = 9389. Changing either entry's
      // length moves this one or the one after it, not both.
      string retVal; if ((retVal = StringTable.CachedStrings[105]) == (null)) retVal = StringTable.DecodeAndCache(105, 9382, 7);
      return (retVal);
    }

    public static string TextAt9389()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[106]) == (null)) retVal = StringTable.DecodeAndCache(106, 9389, 10);
      return (retVal);
    }

    public static string TextAt9399()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[107]) == (null)) retVal = StringTable.DecodeAndCache(107, 9399, 6);
      return (retVal);
    }

    public static string TextAt9405()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[108]) == (null)) retVal = StringTable.DecodeAndCache(108, 9405, 12);
      return (retVal);
    }

    public static string TextAt9417()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[109]) == (null)) retVal = StringTable.DecodeAndCache(109, 9417, 6);
      return (retVal);
    }

    public static string TextAt9423()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[110]) == (null)) retVal = StringTable.DecodeAndCache(110, 9423, 6);
      return (retVal);
    }

    public static string TextAt9429()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[111]) == (null)) retVal = StringTable.DecodeAndCache(111, 9429, 15);
      return (retVal);
    }

    public static string TextAt9444()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[112]) == (null)) retVal = StringTable.DecodeAndCache(112, 9444, 6);
      return (retVal);
    }

    public static string TextAt9450()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[113]) == (null)) retVal = StringTable.DecodeAndCache(113, 9450, 41);
      return (retVal);
    }

    public static string TextAt9491()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[114]) == (null)) retVal = StringTable.DecodeAndCache(114, 9491, 18);
      return (retVal);
    }

    public static string TextAt9509()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[115]) == (null)) retVal = StringTable.DecodeAndCache(115, 9509, 3);
      return (retVal);
    }

    public static string TextAt9512()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[116]) == (null)) retVal = StringTable.DecodeAndCache(116, 9512, 6);
      return (retVal);
    }

    public static string TextAt9518()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[117]) == (null)) retVal = StringTable.DecodeAndCache(117, 9518, 16);
      return (retVal);
    }

    public static string TextAt9534()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[118]) == (null)) retVal = StringTable.DecodeAndCache(118, 9534, 13);
      return (retVal);
    }

    public static string TextAt9547()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[119]) == (null)) retVal = StringTable.DecodeAndCache(119, 9547, 15);
      return (retVal);
    }

    public static string TextAt9562()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[120]) == (null)) retVal = StringTable.DecodeAndCache(120, 9562, 16);
      return (retVal);
    }

    public static string TextAt9578()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[121]) == (null)) retVal = StringTable.DecodeAndCache(121, 9578, 5);
      return (retVal);
    }

    public static string TextAt9583()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[122]) == (null)) retVal = StringTable.DecodeAndCache(122, 9583, 5);
      return (retVal);
    }

    public static string TextAt9588()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[123]) == (null)) retVal = StringTable.DecodeAndCache(123, 9588, 10);
      return (retVal);
    }

    public static string TextAt9598()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[124]) == (null)) retVal = StringTable.DecodeAndCache(124, 9598, 13);
      return (retVal);
    }

    public static string TextAt9611()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[125]) == (null)) retVal = StringTable.DecodeAndCache(125, 9611, 6);
      return (retVal);
    }

    public static string TextAt9617()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[126]) == (null)) retVal = StringTable.DecodeAndCache(126, 9617, 4);
      return (retVal);
    }

    public static string TextAt9621()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[127]) == (null)) retVal = StringTable.DecodeAndCache(127, 9621, 14);
      return (retVal);
    }

    public static string TextAt9635()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[128]) == (null)) retVal = StringTable.DecodeAndCache(128, 9635, 13);
      return (retVal);
    }

    public static string TextAt9648()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[129]) == (null)) retVal = StringTable.DecodeAndCache(129, 9648, 18);
      return (retVal);
    }

    public static string TextAt9666()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[130]) == (null)) retVal = StringTable.DecodeAndCache(130, 9666, 10);
      return (retVal);
    }

    public static string TextAt9676()
    {
      // First of four consecutive 3-byte entries at 9676, 9679, 9682 and 9685, in slots 131 to
      // 134. Each offset is the previous one plus 3. Resizing any of them moves all the ones after
      // it.
      string retVal; if ((retVal = StringTable.CachedStrings[131]) == (null)) retVal = StringTable.DecodeAndCache(131, 9676, 3);
      return (retVal);
    }

    public static string TextAt9679()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[132]) == (null)) retVal = StringTable.DecodeAndCache(132, 9679, 3);
      return (retVal);
    }

    public static string TextAt9682()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[133]) == (null)) retVal = StringTable.DecodeAndCache(133, 9682, 3);
      return (retVal);
    }

    public static string TextAt9685()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[134]) == (null)) retVal = StringTable.DecodeAndCache(134, 9685, 3);
      return (retVal);
    }

    public static string TextAt9688()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[135]) == (null)) retVal = StringTable.DecodeAndCache(135, 9688, 2);
      return (retVal);
    }

    public static string TextAt9690()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[136]) == (null)) retVal = StringTable.DecodeAndCache(136, 9690, 23);
      return (retVal);
    }

    public static string TextAt9713()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[137]) == (null)) retVal = StringTable.DecodeAndCache(137, 9713, 39);
      return (retVal);
    }

    public static string TextAt9752()
    {
      // Slot 138 spans 70 bytes, 9752 through 9821. The next offset is 9752 + 70 = 9822.
      string retVal; if ((retVal = StringTable.CachedStrings[138]) == (null)) retVal = StringTable.DecodeAndCache(138, 9752, 70);
      return (retVal);
    }

    public static string TextAt9822()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[139]) == (null)) retVal = StringTable.DecodeAndCache(139, 9822, 44);
      return (retVal);
    }

    public static string TextAt9866()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[140]) == (null)) retVal = StringTable.DecodeAndCache(140, 9866, 42);
      return (retVal);
    }

    public static string TextAt9908()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[141]) == (null)) retVal = StringTable.DecodeAndCache(141, 9908, 34);
      return (retVal);
    }

    public static string TextAt9942()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[142]) == (null)) retVal = StringTable.DecodeAndCache(142, 9942, 14);
      return (retVal);
    }

    public static string TextAt9956()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[143]) == (null)) retVal = StringTable.DecodeAndCache(143, 9956, 4);
      return (retVal);
    }

    public static string TextAt9960()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[144]) == (null)) retVal = StringTable.DecodeAndCache(144, 9960, 1);
      return (retVal);
    }

    public static string TextAt9961()
    {
      // Slot 145 spans 105 bytes, 9961 through 10065. It comes right after the one-byte entry at
      // 9960.
      string retVal; if ((retVal = StringTable.CachedStrings[145]) == (null)) retVal = StringTable.DecodeAndCache(145, 9961, 105);
      return (retVal);
    }

    public static string TextAt10066()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[146]) == (null)) retVal = StringTable.DecodeAndCache(146, 10066, 53);
      return (retVal);
    }

    public static string TextAt10119()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[147]) == (null)) retVal = StringTable.DecodeAndCache(147, 10119, 44);
      return (retVal);
    }

    public static string TextAt10163()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[148]) == (null)) retVal = StringTable.DecodeAndCache(148, 10163, 38);
      return (retVal);
    }

    public static string TextAt10201()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[149]) == (null)) retVal = StringTable.DecodeAndCache(149, 10201, 50);
      return (retVal);
    }

    public static string TextAt10251()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[150]) == (null)) retVal = StringTable.DecodeAndCache(150, 10251, 5);
      return (retVal);
    }

    public static string TextAt10256()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[151]) == (null)) retVal = StringTable.DecodeAndCache(151, 10256, 8);
      return (retVal);
    }

    public static string TextAt10264()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[152]) == (null)) retVal = StringTable.DecodeAndCache(152, 10264, 47);
      return (retVal);
    }

    public static string TextAt10311()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[153]) == (null)) retVal = StringTable.DecodeAndCache(153, 10311, 18);
      return (retVal);
    }

    public static string TextAt10329()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[154]) == (null)) retVal = StringTable.DecodeAndCache(154, 10329, 27);
      return (retVal);
    }

    public static string TextAt10356()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[155]) == (null)) retVal = StringTable.DecodeAndCache(155, 10356, 46);
      return (retVal);
    }

    public static string TextAt10402()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[156]) == (null)) retVal = StringTable.DecodeAndCache(156, 10402, 32);
      return (retVal);
    }

    public static string TextAt10434()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[157]) == (null)) retVal = StringTable.DecodeAndCache(157, 10434, 3);
      return (retVal);
    }

    public static string TextAt10437()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[158]) == (null)) retVal = StringTable.DecodeAndCache(158, 10437, 75);
      return (retVal);
    }

    public static string TextAt10512()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[159]) == (null)) retVal = StringTable.DecodeAndCache(159, 10512, 8);
      return (retVal);
    }

    public static string TextAt10520()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[160]) == (null)) retVal = StringTable.DecodeAndCache(160, 10520, 23);
      return (retVal);
    }

    public static string TextAt10543()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[161]) == (null)) retVal = StringTable.DecodeAndCache(161, 10543, 3);
      return (retVal);
    }

    public static string TextAt10546()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[162]) == (null)) retVal = StringTable.DecodeAndCache(162, 10546, 37);
      return (retVal);
    }

    public static string TextAt10583()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[163]) == (null)) retVal = StringTable.DecodeAndCache(163, 10583, 17);
      return (retVal);
    }

    public static string TextAt10600()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[164]) == (null)) retVal = StringTable.DecodeAndCache(164, 10600, 3);
      return (retVal);
    }

    public static string TextAt10603()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[165]) == (null)) retVal = StringTable.DecodeAndCache(165, 10603, 18);
      return (retVal);
    }

    public static string TextAt10621()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[166]) == (null)) retVal = StringTable.DecodeAndCache(166, 10621, 35);
      return (retVal);
    }

    public static string TextAt10656()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[167]) == (null)) retVal = StringTable.DecodeAndCache(167, 10656, 3);
      return (retVal);
    }

    public static string TextAt10659()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[168]) == (null)) retVal = StringTable.DecodeAndCache(168, 10659, 44);
      return (retVal);
    }

    public static string TextAt10703()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[169]) == (null)) retVal = StringTable.DecodeAndCache(169, 10703, 3);
      return (retVal);
    }

    public static string TextAt10706()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[170]) == (null)) retVal = StringTable.DecodeAndCache(170, 10706, 26);
      return (retVal);
    }

    public static string TextAt10732()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[171]) == (null)) retVal = StringTable.DecodeAndCache(171, 10732, 10);
      return (retVal);
    }

    public static string TextAt10742()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[172]) == (null)) retVal = StringTable.DecodeAndCache(172, 10742, 3);
      return (retVal);
    }

    public static string TextAt10745()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[173]) == (null)) retVal = StringTable.DecodeAndCache(173, 10745, 19);
      return (retVal);
    }

    public static string TextAt10764()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[174]) == (null)) retVal = StringTable.DecodeAndCache(174, 10764, 44);
      return (retVal);
    }

    public static string TextAt10808()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[175]) == (null)) retVal = StringTable.DecodeAndCache(175, 10808, 33);
      return (retVal);
    }

    public static string TextAt10841()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[176]) == (null)) retVal = StringTable.DecodeAndCache(176, 10841, 37);
      return (retVal);
    }

    public static string TextAt10878()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[177]) == (null)) retVal = StringTable.DecodeAndCache(177, 10878, 3);
      return (retVal);
    }

    public static string TextAt10881()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[178]) == (null)) retVal = StringTable.DecodeAndCache(178, 10881, 36);
      return (retVal);
    }

    public static string TextAt10917()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[179]) == (null)) retVal = StringTable.DecodeAndCache(179, 10917, 2);
      return (retVal);
    }

    public static string TextAt10919()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[180]) == (null)) retVal = StringTable.DecodeAndCache(180, 10919, 2);
      return (retVal);
    }

    public static string TextAt10921()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[181]) == (null)) retVal = StringTable.DecodeAndCache(181, 10921, 6);
      return (retVal);
    }

    public static string TextAt10927()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[182]) == (null)) retVal = StringTable.DecodeAndCache(182, 10927, 16);
      return (retVal);
    }

    public static string TextAt10943()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[183]) == (null)) retVal = StringTable.DecodeAndCache(183, 10943, 9);
      return (retVal);
    }

    public static string TextAt10952()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[184]) == (null)) retVal = StringTable.DecodeAndCache(184, 10952, 7);
      return (retVal);
    }

    public static string TextAt10959()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[185]) == (null)) retVal = StringTable.DecodeAndCache(185, 10959, 2);
      return (retVal);
    }

    public static string TextAt10961()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[186]) == (null)) retVal = StringTable.DecodeAndCache(186, 10961, 17);
      return (retVal);
    }

    public static string TextAt10978()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[187]) == (null)) retVal = StringTable.DecodeAndCache(187, 10978, 49);
      return (retVal);
    }

    public static string TextAt11027()
    {
      // Slot 188 spans 84 bytes, 11027 through 11110. The next offset is 11027 + 84 = 11111.
      string retVal; if ((retVal = StringTable.CachedStrings[188]) == (null)) retVal = StringTable.DecodeAndCache(188, 11027, 84);
      return (retVal);
    }

    public static string TextAt11111()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[189]) == (null)) retVal = StringTable.DecodeAndCache(189, 11111, 3);
      return (retVal);
    }

    public static string TextAt11114()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[190]) == (null)) retVal = StringTable.DecodeAndCache(190, 11114, 4);
      return (retVal);
    }

    public static string TextAt11118()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[191]) == (null)) retVal = StringTable.DecodeAndCache(191, 11118, 6);
      return (retVal);
    }

    public static string TextAt11124()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[192]) == (null)) retVal = StringTable.DecodeAndCache(192, 11124, 19);
      return (retVal);
    }

    public static string TextAt11143()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[193]) == (null)) retVal = StringTable.DecodeAndCache(193, 11143, 72);
      return (retVal);
    }

    public static string TextAt11215()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[194]) == (null)) retVal = StringTable.DecodeAndCache(194, 11215, 17);
      return (retVal);
    }

    public static string TextAt11232()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[195]) == (null)) retVal = StringTable.DecodeAndCache(195, 11232, 80);
      return (retVal);
    }

    public static string TextAt11312()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[196]) == (null)) retVal = StringTable.DecodeAndCache(196, 11312, 21);
      return (retVal);
    }

    public static string TextAt11333()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[197]) == (null)) retVal = StringTable.DecodeAndCache(197, 11333, 63);
      return (retVal);
    }

    public static string TextAt11396()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[198]) == (null)) retVal = StringTable.DecodeAndCache(198, 11396, 19);
      return (retVal);
    }

    public static string TextAt11415()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[199]) == (null)) retVal = StringTable.DecodeAndCache(199, 11415, 53);
      return (retVal);
    }

    public static string TextAt11468()
    {
      // Slots 200 and 201 are adjacent 7-byte entries (11468 + 7 = 11475). Slots 203 and 204
      // repeat the pattern at 11497 and 11504.
      string retVal; if ((retVal = StringTable.CachedStrings[200]) == (null)) retVal = StringTable.DecodeAndCache(200, 11468, 7);
      return (retVal);
    }

    public static string TextAt11475()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[201]) == (null)) retVal = StringTable.DecodeAndCache(201, 11475, 7);
      return (retVal);
    }

    public static string TextAt11482()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[202]) == (null)) retVal = StringTable.DecodeAndCache(202, 11482, 15);
      return (retVal);
    }

    public static string TextAt11497()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[203]) == (null)) retVal = StringTable.DecodeAndCache(203, 11497, 7);
      return (retVal);
    }

    public static string TextAt11504()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[204]) == (null)) retVal = StringTable.DecodeAndCache(204, 11504, 7);
      return (retVal);
    }

    public static string TextAt11511()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[205]) == (null)) retVal = StringTable.DecodeAndCache(205, 11511, 12);
      return (retVal);
    }

    public static string TextAt11523()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[206]) == (null)) retVal = StringTable.DecodeAndCache(206, 11523, 9);
      return (retVal);
    }

    public static string TextAt11532()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[207]) == (null)) retVal = StringTable.DecodeAndCache(207, 11532, 6);
      return (retVal);
    }

    public static string TextAt11538()
    {
      // Slot 208 spans 126 bytes, 11538 through 11663. The next four entries are also long: 76,
      // 80, 95 and 112 bytes at 11664, 11740, 11820 and 11915. This stretch decodes far more text
      // per first call than the short entries around it.
      string retVal; if ((retVal = StringTable.CachedStrings[208]) == (null)) retVal = StringTable.DecodeAndCache(208, 11538, 126);
      return (retVal);
    }

    public static string TextAt11664()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[209]) == (null)) retVal = StringTable.DecodeAndCache(209, 11664, 76);
      return (retVal);
    }

    public static string TextAt11740()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[210]) == (null)) retVal = StringTable.DecodeAndCache(210, 11740, 80);
      return (retVal);
    }

    public static string TextAt11820()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[211]) == (null)) retVal = StringTable.DecodeAndCache(211, 11820, 95);
      return (retVal);
    }

    public static string TextAt11915()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[212]) == (null)) retVal = StringTable.DecodeAndCache(212, 11915, 112);
      return (retVal);
    }

    public static string TextAt12027()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[213]) == (null)) retVal = StringTable.DecodeAndCache(213, 12027, 53);
      return (retVal);
    }

    public static string TextAt12080()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[214]) == (null)) retVal = StringTable.DecodeAndCache(214, 12080, 107);
      return (retVal);
    }

    public static string TextAt12187()
    {
      // Slot 215 spans 110 bytes, 12187 through 12296. The next offset is 12187 + 110 = 12297.
      string retVal; if ((retVal = StringTable.CachedStrings[215]) == (null)) retVal = StringTable.DecodeAndCache(215, 12187, 110);
      return (retVal);
    }

    public static string TextAt12297()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[216]) == (null)) retVal = StringTable.DecodeAndCache(216, 12297, 2);
      return (retVal);
    }

    public static string TextAt12299()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[217]) == (null)) retVal = StringTable.DecodeAndCache(217, 12299, 4);
      return (retVal);
    }

    public static string TextAt12303()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[218]) == (null)) retVal = StringTable.DecodeAndCache(218, 12303, 7);
      return (retVal);
    }

    public static string TextAt12310()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[219]) == (null)) retVal = StringTable.DecodeAndCache(219, 12310, 3);
      return (retVal);
    }

    public static string TextAt12313()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[220]) == (null)) retVal = StringTable.DecodeAndCache(220, 12313, 2);
      return (retVal);
    }

    public static string TextAt12315()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[221]) == (null)) retVal = StringTable.DecodeAndCache(221, 12315, 24);
      return (retVal);
    }

    public static string TextAt12339()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[222]) == (null)) retVal = StringTable.DecodeAndCache(222, 12339, 10);
      return (retVal);
    }

    public static string TextAt12349()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[223]) == (null)) retVal = StringTable.DecodeAndCache(223, 12349, 4);
      return (retVal);
    }

    public static string TextAt12353()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[224]) == (null)) retVal = StringTable.DecodeAndCache(224, 12353, 33);
      return (retVal);
    }

    public static string TextAt12386()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[225]) == (null)) retVal = StringTable.DecodeAndCache(225, 12386, 28);
      return (retVal);
    }

    public static string TextAt12414()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[226]) == (null)) retVal = StringTable.DecodeAndCache(226, 12414, 3);
      return (retVal);
    }

    public static string TextAt12417()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[227]) == (null)) retVal = StringTable.DecodeAndCache(227, 12417, 60);
      return (retVal);
    }

    public static string TextAt12477()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[228]) == (null)) retVal = StringTable.DecodeAndCache(228, 12477, 13);
      return (retVal);
    }

    public static string TextAt12490()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[229]) == (null)) retVal = StringTable.DecodeAndCache(229, 12490, 4);
      return (retVal);
    }

    public static string TextAt12494()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[230]) == (null)) retVal = StringTable.DecodeAndCache(230, 12494, 15);
      return (retVal);
    }

    public static string TextAt12509()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[231]) == (null)) retVal = StringTable.DecodeAndCache(231, 12509, 13);
      return (retVal);
    }

    public static string TextAt12522()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[232]) == (null)) retVal = StringTable.DecodeAndCache(232, 12522, 23);
      return (retVal);
    }

    public static string TextAt12545()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[233]) == (null)) retVal = StringTable.DecodeAndCache(233, 12545, 3);
      return (retVal);
    }

    public static string TextAt12548()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[234]) == (null)) retVal = StringTable.DecodeAndCache(234, 12548, 26);
      return (retVal);
    }

    public static string TextAt12574()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[235]) == (null)) retVal = StringTable.DecodeAndCache(235, 12574, 22);
      return (retVal);
    }

    public static string TextAt12596()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[236]) == (null)) retVal = StringTable.DecodeAndCache(236, 12596, 24);
      return (retVal);
    }

    public static string TextAt12620()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[237]) == (null)) retVal = StringTable.DecodeAndCache(237, 12620, 45);
      return (retVal);
    }

    public static string TextAt12665()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[238]) == (null)) retVal = StringTable.DecodeAndCache(238, 12665, 1);
      return (retVal);
    }

    public static string TextAt12666()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[239]) == (null)) retVal = StringTable.DecodeAndCache(239, 12666, 3);
      return (retVal);
    }

    public static string TextAt12669()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[240]) == (null)) retVal = StringTable.DecodeAndCache(240, 12669, 1);
      return (retVal);
    }

    public static string TextAt12670()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[241]) == (null)) retVal = StringTable.DecodeAndCache(241, 12670, 9);
      return (retVal);
    }

    public static string TextAt12679()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[242]) == (null)) retVal = StringTable.DecodeAndCache(242, 12679, 3);
      return (retVal);
    }

    public static string TextAt12682()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[243]) == (null)) retVal = StringTable.DecodeAndCache(243, 12682, 8);
      return (retVal);
    }

    public static string TextAt12690()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[244]) == (null)) retVal = StringTable.DecodeAndCache(244, 12690, 28);
      return (retVal);
    }

    public static string TextAt12718()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[245]) == (null)) retVal = StringTable.DecodeAndCache(245, 12718, 14);
      return (retVal);
    }

    public static string TextAt12732()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[246]) == (null)) retVal = StringTable.DecodeAndCache(246, 12732, 39);
      return (retVal);
    }

    public static string TextAt12771()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[247]) == (null)) retVal = StringTable.DecodeAndCache(247, 12771, 2);
      return (retVal);
    }

    public static string TextAt12773()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[248]) == (null)) retVal = StringTable.DecodeAndCache(248, 12773, 1);
      return (retVal);
    }

    public static string TextAt12774()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[249]) == (null)) retVal = StringTable.DecodeAndCache(249, 12774, 7);
      return (retVal);
    }

    public static string TextAt12781()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[250]) == (null)) retVal = StringTable.DecodeAndCache(250, 12781, 10);
      return (retVal);
    }

    public static string TextAt12791()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[251]) == (null)) retVal = StringTable.DecodeAndCache(251, 12791, 9);
      return (retVal);
    }

    public static string TextAt12800()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[252]) == (null)) retVal = StringTable.DecodeAndCache(252, 12800, 7);
      return (retVal);
    }

    public static string TextAt12807()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[253]) == (null)) retVal = StringTable.DecodeAndCache(253, 12807, 13);
      return (retVal);
    }

    public static string TextAt12820()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[254]) == (null)) retVal = StringTable.DecodeAndCache(254, 12820, 16);
      return (retVal);
    }

    public static string TextAt12836()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[255]) == (null)) retVal = StringTable.DecodeAndCache(255, 12836, 15);
      return (retVal);
    }

    public static string TextAt12851()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[256]) == (null)) retVal = StringTable.DecodeAndCache(256, 12851, 16);
      return (retVal);
    }

    public static string TextAt12867()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[257]) == (null)) retVal = StringTable.DecodeAndCache(257, 12867, 53);
      return (retVal);
    }

    public static string TextAt12920()
    {
      // Slot 258 spans 101 bytes, 12920 through 13020. The next offset is 12920 + 101 = 13021.
      string retVal; if ((retVal = StringTable.CachedStrings[258]) == (null)) retVal = StringTable.DecodeAndCache(258, 12920, 101);
      return (retVal);
    }

    public static string TextAt13021()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[259]) == (null)) retVal = StringTable.DecodeAndCache(259, 13021, 5);
      return (retVal);
    }

    public static string TextAt13026()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[260]) == (null)) retVal = StringTable.DecodeAndCache(260, 13026, 6);
      return (retVal);
    }

    public static string TextAt13032()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[261]) == (null)) retVal = StringTable.DecodeAndCache(261, 13032, 5);
      return (retVal);
    }

    public static string TextAt13037()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[262]) == (null)) retVal = StringTable.DecodeAndCache(262, 13037, 8);
      return (retVal);
    }

    public static string TextAt13045()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[263]) == (null)) retVal = StringTable.DecodeAndCache(263, 13045, 4);
      return (retVal);
    }

    public static string TextAt13049()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[264]) == (null)) retVal = StringTable.DecodeAndCache(264, 13049, 7);
      return (retVal);
    }

    public static string TextAt13056()
    {
      // A 2-byte entry followed by a 1-byte entry (13056 + 2 = 13058, then 13059). Very short
      // slices are the most sensitive to a boundary that splits a multi-byte sequence. One
      // misplaced byte turns both neighbours into U+FFFD replacements instead of raising an error.
      string retVal; if ((retVal = StringTable.CachedStrings[265]) == (null)) retVal = StringTable.DecodeAndCache(265, 13056, 2);
      return (retVal);
    }

    public static string TextAt13058()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[266]) == (null)) retVal = StringTable.DecodeAndCache(266, 13058, 1);
      return (retVal);
    }

    public static string TextAt13059()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[267]) == (null)) retVal = StringTable.DecodeAndCache(267, 13059, 4);
      return (retVal);
    }

    public static string TextAt13063()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[268]) == (null)) retVal = StringTable.DecodeAndCache(268, 13063, 4);
      return (retVal);
    }

    public static string TextAt13067()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[269]) == (null)) retVal = StringTable.DecodeAndCache(269, 13067, 4);
      return (retVal);
    }

    public static string TextAt13071()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[270]) == (null)) retVal = StringTable.DecodeAndCache(270, 13071, 9);
      return (retVal);
    }

    public static string TextAt13080()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[271]) == (null)) retVal = StringTable.DecodeAndCache(271, 13080, 25);
      return (retVal);
    }

    public static string TextAt13105()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[272]) == (null)) retVal = StringTable.DecodeAndCache(272, 13105, 15);
      return (retVal);
    }

    public static string TextAt13120()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[273]) == (null)) retVal = StringTable.DecodeAndCache(273, 13120, 3);
      return (retVal);
    }

    public static string TextAt13123()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[274]) == (null)) retVal = StringTable.DecodeAndCache(274, 13123, 15);
      return (retVal);
    }

    public static string TextAt13138()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[275]) == (null)) retVal = StringTable.DecodeAndCache(275, 13138, 2);
      return (retVal);
    }

    public static string TextAt13140()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[276]) == (null)) retVal = StringTable.DecodeAndCache(276, 13140, 3);
      return (retVal);
    }

    public static string TextAt13143()
    {
      // Slot 277 spans 1870 bytes, 13143 through 15012. The 1978-byte entry follows directly at
      // 13143 + 1870 = 15013. Together these two neighbours cover 3848 bytes, each decoded in a
      // single GetString call on first use.
      string retVal; if ((retVal = StringTable.CachedStrings[277]) == (null)) retVal = StringTable.DecodeAndCache(277, 13143, 1870);
      return (retVal);
    }

    public static string TextAt15013()
    {
      // Slot 278 spans 1978 bytes, 15013 through 16990, the second-largest slice. The following
      // entry starts at 15013 + 1978 = 16991.
      string retVal; if ((retVal = StringTable.CachedStrings[278]) == (null)) retVal = StringTable.DecodeAndCache(278, 15013, 1978);
      return (retVal);
    }

    public static string TextAt16991()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[279]) == (null)) retVal = StringTable.DecodeAndCache(279, 16991, 21);
      return (retVal);
    }

    public static string TextAt17012()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[280]) == (null)) retVal = StringTable.DecodeAndCache(280, 17012, 25);
      return (retVal);
    }

    public static string TextAt17037()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[281]) == (null)) retVal = StringTable.DecodeAndCache(281, 17037, 23);
      return (retVal);
    }

    public static string TextAt17060()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[282]) == (null)) retVal = StringTable.DecodeAndCache(282, 17060, 8);
      return (retVal);
    }

    public static string TextAt17068()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[283]) == (null)) retVal = StringTable.DecodeAndCache(283, 17068, 11);
      return (retVal);
    }

    public static string TextAt17079()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[284]) == (null)) retVal = StringTable.DecodeAndCache(284, 17079, 3);
      return (retVal);
    }

    public static string TextAt17082()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[285]) == (null)) retVal = StringTable.DecodeAndCache(285, 17082, 4);
      return (retVal);
    }

    public static string TextAt17086()
    {
      // Slot 286 spans 110 bytes, 17086 through 17195. Slot 287 follows with 109 bytes at 17086 +
      // 110 = 17196.
      string retVal; if ((retVal = StringTable.CachedStrings[286]) == (null)) retVal = StringTable.DecodeAndCache(286, 17086, 110);
      return (retVal);
    }

    public static string TextAt17196()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[287]) == (null)) retVal = StringTable.DecodeAndCache(287, 17196, 109);
      return (retVal);
    }

    public static string TextAt17305()
    {
      // Slot 288 spans 257 bytes, 17305 through 17561. The next entry begins at 17305 + 257 =
      // 17562.
      string retVal; if ((retVal = StringTable.CachedStrings[288]) == (null)) retVal = StringTable.DecodeAndCache(288, 17305, 257);
      return (retVal);
    }

    public static string TextAt17562()
    {
      // Slot 289 spans 346 bytes, 17562 through 17907. The next offset is 17562 + 346 = 17908.
      string retVal; if ((retVal = StringTable.CachedStrings[289]) == (null)) retVal = StringTable.DecodeAndCache(289, 17562, 346);
      return (retVal);
    }

    public static string TextAt17908()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[290]) == (null)) retVal = StringTable.DecodeAndCache(290, 17908, 5);
      return (retVal);
    }

    public static string TextAt17913()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[291]) == (null)) retVal = StringTable.DecodeAndCache(291, 17913, 9);
      return (retVal);
    }

    public static string TextAt17922()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[292]) == (null)) retVal = StringTable.DecodeAndCache(292, 17922, 3);
      return (retVal);
    }

    public static string TextAt17925()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[293]) == (null)) retVal = StringTable.DecodeAndCache(293, 17925, 14);
      return (retVal);
    }

    public static string TextAt17939()
    {
      // Slot 294 spans 867 bytes, 17939 through 18805. The next accessor begins at 17939 + 867 =
      // 18806.
      string retVal; if ((retVal = StringTable.CachedStrings[294]) == (null)) retVal = StringTable.DecodeAndCache(294, 17939, 867);
      return (retVal);
    }

    public static string TextAt18806()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[295]) == (null)) retVal = StringTable.DecodeAndCache(295, 18806, 4);
      return (retVal);
    }

    public static string TextAt18810()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[296]) == (null)) retVal = StringTable.DecodeAndCache(296, 18810, 22);
      return (retVal);
    }

    public static string TextAt18832()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[297]) == (null)) retVal = StringTable.DecodeAndCache(297, 18832, 3);
      return (retVal);
    }

    public static string TextAt18835()
    {
      // Slot 298 spans 1109 bytes, 18835 through 19943, so the next entry begins at 18835 + 1109 =
      // 19944.
      string retVal; if ((retVal = StringTable.CachedStrings[298]) == (null)) retVal = StringTable.DecodeAndCache(298, 18835, 1109);
      return (retVal);
    }

    public static string TextAt19944()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[299]) == (null)) retVal = StringTable.DecodeAndCache(299, 19944, 17);
      return (retVal);
    }

    public static string TextAt19961()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[300]) == (null)) retVal = StringTable.DecodeAndCache(300, 19961, 21);
      return (retVal);
    }

    public static string TextAt19982()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[301]) == (null)) retVal = StringTable.DecodeAndCache(301, 19982, 12);
      return (retVal);
    }

    public static string TextAt19994()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[302]) == (null)) retVal = StringTable.DecodeAndCache(302, 19994, 83);
      return (retVal);
    }

    public static string TextAt20077()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[303]) == (null)) retVal = StringTable.DecodeAndCache(303, 20077, 10);
      return (retVal);
    }

    public static string TextAt20087()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[304]) == (null)) retVal = StringTable.DecodeAndCache(304, 20087, 13);
      return (retVal);
    }

    public static string TextAt20100()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[305]) == (null)) retVal = StringTable.DecodeAndCache(305, 20100, 18);
      return (retVal);
    }

    public static string TextAt20118()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[306]) == (null)) retVal = StringTable.DecodeAndCache(306, 20118, 13);
      return (retVal);
    }

    public static string TextAt20131()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[307]) == (null)) retVal = StringTable.DecodeAndCache(307, 20131, 17);
      return (retVal);
    }

    public static string TextAt20148()
    {
      // Slot 308 spans 226 bytes, 20148 through 20373. The next offset is 20148 + 226 = 20374.
      string retVal; if ((retVal = StringTable.CachedStrings[308]) == (null)) retVal = StringTable.DecodeAndCache(308, 20148, 226);
      return (retVal);
    }

    public static string TextAt20374()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[309]) == (null)) retVal = StringTable.DecodeAndCache(309, 20374, 5);
      return (retVal);
    }

    public static string TextAt20379()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[310]) == (null)) retVal = StringTable.DecodeAndCache(310, 20379, 15);
      return (retVal);
    }

    public static string TextAt20394()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[311]) == (null)) retVal = StringTable.DecodeAndCache(311, 20394, 12);
      return (retVal);
    }

    public static string TextAt20406()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[312]) == (null)) retVal = StringTable.DecodeAndCache(312, 20406, 14);
      return (retVal);
    }

    public static string TextAt20420()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[313]) == (null)) retVal = StringTable.DecodeAndCache(313, 20420, 5);
      return (retVal);
    }

    public static string TextAt20425()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[314]) == (null)) retVal = StringTable.DecodeAndCache(314, 20425, 4);
      return (retVal);
    }

    public static string TextAt20429()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[315]) == (null)) retVal = StringTable.DecodeAndCache(315, 20429, 4);
      return (retVal);
    }

    public static string TextAt20433()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[316]) == (null)) retVal = StringTable.DecodeAndCache(316, 20433, 6);
      return (retVal);
    }

    public static string TextAt20439()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[317]) == (null)) retVal = StringTable.DecodeAndCache(317, 20439, 6);
      return (retVal);
    }

    public static string TextAt20445()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[318]) == (null)) retVal = StringTable.DecodeAndCache(318, 20445, 4);
      return (retVal);
    }

    public static string TextAt20449()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[319]) == (null)) retVal = StringTable.DecodeAndCache(319, 20449, 19);
      return (retVal);
    }

    public static string TextAt20468()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[320]) == (null)) retVal = StringTable.DecodeAndCache(320, 20468, 18);
      return (retVal);
    }

    public static string TextAt20486()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[321]) == (null)) retVal = StringTable.DecodeAndCache(321, 20486, 5);
      return (retVal);
    }

    public static string TextAt20491()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[322]) == (null)) retVal = StringTable.DecodeAndCache(322, 20491, 13);
      return (retVal);
    }

    public static string TextAt20504()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[323]) == (null)) retVal = StringTable.DecodeAndCache(323, 20504, 2);
      return (retVal);
    }

    public static string TextAt20506()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[324]) == (null)) retVal = StringTable.DecodeAndCache(324, 20506, 12);
      return (retVal);
    }

    public static string TextAt20518()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[325]) == (null)) retVal = StringTable.DecodeAndCache(325, 20518, 77);
      return (retVal);
    }

    public static string TextAt20595()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[326]) == (null)) retVal = StringTable.DecodeAndCache(326, 20595, 7);
      return (retVal);
    }

    public static string TextAt20602()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[327]) == (null)) retVal = StringTable.DecodeAndCache(327, 20602, 7);
      return (retVal);
    }

    public static string TextAt20609()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[328]) == (null)) retVal = StringTable.DecodeAndCache(328, 20609, 5);
      return (retVal);
    }

    public static string TextAt20614()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[329]) == (null)) retVal = StringTable.DecodeAndCache(329, 20614, 11);
      return (retVal);
    }

    public static string TextAt20625()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[330]) == (null)) retVal = StringTable.DecodeAndCache(330, 20625, 12);
      return (retVal);
    }

    public static string TextAt20637()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[331]) == (null)) retVal = StringTable.DecodeAndCache(331, 20637, 7);
      return (retVal);
    }

    public static string TextAt20644()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[332]) == (null)) retVal = StringTable.DecodeAndCache(332, 20644, 26);
      return (retVal);
    }

    public static string TextAt20670()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[333]) == (null)) retVal = StringTable.DecodeAndCache(333, 20670, 61);
      return (retVal);
    }

    public static string TextAt20731()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[334]) == (null)) retVal = StringTable.DecodeAndCache(334, 20731, 15);
      return (retVal);
    }

    public static string TextAt20746()
    {
      // Slot 335 spans 151 bytes, 20746 through 20896. The next offset is 20746 + 151 = 20897.
      string retVal; if ((retVal = StringTable.CachedStrings[335]) == (null)) retVal = StringTable.DecodeAndCache(335, 20746, 151);
      return (retVal);
    }

    public static string TextAt20897()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[336]) == (null)) retVal = StringTable.DecodeAndCache(336, 20897, 16);
      return (retVal);
    }

    public static string TextAt20913()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[337]) == (null)) retVal = StringTable.DecodeAndCache(337, 20913, 58);
      return (retVal);
    }

    public static string TextAt20971()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[338]) == (null)) retVal = StringTable.DecodeAndCache(338, 20971, 15);
      return (retVal);
    }

    public static string TextAt20986()
    {
      // Slot 339 spans 119 bytes, 20986 through 21104. The next offset is 20986 + 119 = 21105.
      string retVal; if ((retVal = StringTable.CachedStrings[339]) == (null)) retVal = StringTable.DecodeAndCache(339, 20986, 119);
      return (retVal);
    }

    public static string TextAt21105()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[340]) == (null)) retVal = StringTable.DecodeAndCache(340, 21105, 4);
      return (retVal);
    }

    public static string TextAt21109()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[341]) == (null)) retVal = StringTable.DecodeAndCache(341, 21109, 6);
      return (retVal);
    }

    public static string TextAt21115()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[342]) == (null)) retVal = StringTable.DecodeAndCache(342, 21115, 5);
      return (retVal);
    }

    public static string TextAt21120()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[343]) == (null)) retVal = StringTable.DecodeAndCache(343, 21120, 57);
      return (retVal);
    }

    public static string TextAt21177()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[344]) == (null)) retVal = StringTable.DecodeAndCache(344, 21177, 18);
      return (retVal);
    }

    public static string TextAt21195()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[345]) == (null)) retVal = StringTable.DecodeAndCache(345, 21195, 7);
      return (retVal);
    }

    public static string TextAt21202()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[346]) == (null)) retVal = StringTable.DecodeAndCache(346, 21202, 17);
      return (retVal);
    }

    public static string TextAt21219()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[347]) == (null)) retVal = StringTable.DecodeAndCache(347, 21219, 62);
      return (retVal);
    }

    public static string TextAt21281()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[348]) == (null)) retVal = StringTable.DecodeAndCache(348, 21281, 10);
      return (retVal);
    }

    public static string TextAt21291()
    {
      // Slot 349 spans 202 bytes, 21291 through 21492. The next offset is 21291 + 202 = 21493.
      string retVal; if ((retVal = StringTable.CachedStrings[349]) == (null)) retVal = StringTable.DecodeAndCache(349, 21291, 202);
      return (retVal);
    }

    public static string TextAt21493()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[350]) == (null)) retVal = StringTable.DecodeAndCache(350, 21493, 15);
      return (retVal);
    }

    public static string TextAt21508()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[351]) == (null)) retVal = StringTable.DecodeAndCache(351, 21508, 10);
      return (retVal);
    }

    public static string TextAt21518()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[352]) == (null)) retVal = StringTable.DecodeAndCache(352, 21518, 15);
      return (retVal);
    }

    public static string TextAt21533()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[353]) == (null)) retVal = StringTable.DecodeAndCache(353, 21533, 7);
      return (retVal);
    }

    public static string TextAt21540()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[354]) == (null)) retVal = StringTable.DecodeAndCache(354, 21540, 26);
      return (retVal);
    }

    public static string TextAt21566()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[355]) == (null)) retVal = StringTable.DecodeAndCache(355, 21566, 15);
      return (retVal);
    }

    public static string TextAt21581()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[356]) == (null)) retVal = StringTable.DecodeAndCache(356, 21581, 49);
      return (retVal);
    }

    public static string TextAt21630()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[357]) == (null)) retVal = StringTable.DecodeAndCache(357, 21630, 17);
      return (retVal);
    }

    public static string TextAt21647()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[358]) == (null)) retVal = StringTable.DecodeAndCache(358, 21647, 14);
      return (retVal);
    }

    public static string TextAt21661()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[359]) == (null)) retVal = StringTable.DecodeAndCache(359, 21661, 4);
      return (retVal);
    }

    public static string TextAt21665()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[360]) == (null)) retVal = StringTable.DecodeAndCache(360, 21665, 14);
      return (retVal);
    }

    public static string TextAt21679()
    {
      string retVal; if ((retVal = StringTable.CachedStrings[361]) == (null)) retVal = StringTable.DecodeAndCache(361, 21679, 16);
      return (retVal);
    }

    public static string TextAt21695()
    {
      // Last entry: slot 362, bytes 21695 through 21808. Its end, 21695 + 114 = 21809, is the
      // minimum length of Utf8Data. Its slot sets the minimum CachedStrings length at 363. A new
      // entry appended after it would take offset 21809 and slot 363, and both arrays would then
      // need room for it.
      string retVal; if ((retVal = StringTable.CachedStrings[362]) == (null)) retVal = StringTable.DecodeAndCache(362, 21695, 114);
      return (retVal);
    }
  }
}
