/*
 * Parses and patches raw IPv4 packets that carry UDP DNS traffic. TryGetUdpBounds checks the IPv4
 * and UDP framing that both parse methods rely on. TryParseReply then accepts a DNS query sent to
 * port 53 and reads its name through TryReadName, while TryParseUdpReply accepts a DNS response
 * sent from port 53 and returns its addressing. The Set…Destination methods overwrite an address
 * inside a caller-owned array and then rebuild both checksums through RecalculateUdpChecksum and
 * ComputeChecksum. All multi-byte fields are read and written big-endian, as on the wire.
 */
using System.Buffers.Binary;
using System.Net;
using System.Text;
using Resources;

namespace Tunnel;

/// <summary>
/// Минимальный разбор и сборка IPv4 DNS payload для userspace WireSock-туннеля.
/// </summary>
internal static class UdpDnsPacket
{
    /// <summary>
    /// Holds what TryParseReply extracts: the UDP source port, the DNS transaction id, the
    /// lowercased query name and the IPv4 header length in bytes. Equality compares all four
    /// fields, so two queries for the same name from different ports are different values.
    /// </summary>
    public readonly struct DnsReplyInfo : IEquatable<DnsReplyInfo>
    {
        public DnsReplyInfo(ushort srcPort, ushort txId, string name, int ihl)
        {
            SrcPort = srcPort;
            TxId = txId;
            Name = name;
            Ihl = ihl;
        }

        public ushort SrcPort { get; init; }
        public ushort TxId { get; init; }
        public string Name { get; init; }
        public int Ihl { get; init; }

        /// <summary>
        /// Builds record-style text from StringTable fragments and PrintMembers; because
        /// PrintMembers always returns true, a space is always added before the closing brace.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(StringTable.BVe());
            stringBuilder.Append(StringTable.TextAt9509());
            if (this.PrintMembers(stringBuilder))
            {
                stringBuilder.Append(" ");
            }
            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }

        private bool PrintMembers(StringBuilder stringBuilder)
        {
            stringBuilder.Append(StringTable.BVF());
            stringBuilder.Append(this.SrcPort.ToString());
            stringBuilder.Append(StringTable.BVf());
            stringBuilder.Append(this.TxId.ToString());
            stringBuilder.Append(StringTable.BeF());
            stringBuilder.Append(this.Name);
            stringBuilder.Append(StringTable.BVG());
            stringBuilder.Append(this.Ihl.ToString());
            return true;
        }

        public static bool operator !=(DnsReplyInfo left, DnsReplyInfo right)
        {
            return !(left == right);
        }

        public static bool operator ==(DnsReplyInfo left, DnsReplyInfo right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Folds the four field hashes in a fixed order with the same multiplier, so values that
        /// are Equal always hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            return ((((EqualityComparer<ushort>.Default.GetHashCode(this.SrcPort) * -1521134295) + EqualityComparer<ushort>.Default.GetHashCode(this.TxId)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Name)) * -1521134295) + EqualityComparer<int>.Default.GetHashCode(this.Ihl);
        }

        public override bool Equals(object obj)
        {
            return obj is DnsReplyInfo other && this.Equals(other);
        }

        public bool Equals(DnsReplyInfo other)
        {
            return EqualityComparer<ushort>.Default.Equals(this.SrcPort, other.SrcPort) && EqualityComparer<ushort>.Default.Equals(this.TxId, other.TxId) && EqualityComparer<string>.Default.Equals(this.Name, other.Name) && EqualityComparer<int>.Default.Equals(this.Ihl, other.Ihl);
        }

        public void Deconstruct(out ushort srcPort, out ushort txId, out string name, out int ihl)
        {
            srcPort = this.SrcPort;
            txId = this.TxId;
            name = this.Name;
            ihl = this.Ihl;
        }
    }

    /// <summary>
    /// Succeeds only for an unfragmented IPv4/UDP packet to destination port 53 whose DNS header is
    /// a standard query (QR bit clear, opcode 0) with at least one question and a readable first
    /// name. On any failure, info stays default.
    /// </summary>
    public static bool TryParseReply(ReadOnlySpan<byte> packet, out DnsReplyInfo info)
    {
        info = default;
        if (!TryGetUdpBounds(packet, out var ihl, out var udpEnd))
        {
            return false;
        }

        // Reads the UDP destination port, two bytes after the start of the UDP header.
        if (BinaryPrimitives.ReadUInt16BigEndian(packet[(ihl + 2)..]) != 53)
        {
            return false;
        }

        var dns = packet[(ihl + 8)..udpEnd];
        // Requires at least five bytes beyond the 12-byte DNS header before the name is read.
        if (dns.Length < 17)
        {
            return false;
        }

        var flags = BinaryPrimitives.ReadUInt16BigEndian(dns[2..]);
        // The top flag bit is QR; a set bit marks a response, which this method rejects.
        if ((flags & 0x8000) != 0)
        {
            return false;
        }

        // Bits 11–14 hold the opcode; anything other than 0 (a standard query) is rejected.
        if (((flags >> 11) & 0x0F) != 0)
        {
            return false;
        }

        // QDCOUNT at offset 4 must be at least 1, otherwise no name follows the header.
        if (BinaryPrimitives.ReadUInt16BigEndian(dns[4..]) < 1)
        {
            return false;
        }

        if (!TryReadName(dns, 12, out var name))
        {
            return false;
        }

        // SrcPort comes from the first UDP field and TxId from the first two DNS bytes.
        info = new DnsReplyInfo(BinaryPrimitives.ReadUInt16BigEndian(packet[ihl..]), BinaryPrimitives.ReadUInt16BigEndian(dns), name, ihl);
        return true;
    }

    /// <summary>
    /// Mirror of TryParseReply for the other direction: the UDP source port must be 53 and the QR
    /// bit must be set. It returns the UDP destination port, the transaction id and the IPv4 source
    /// address, and does not read the question section.
    /// </summary>
    public static bool TryParseUdpReply(ReadOnlySpan<byte> packet, out ushort destinationPort, out ushort txId, out IPAddress src)
    {
        destinationPort = 0;
        txId = 0;
        src = IPAddress.None;
        if (!TryGetUdpBounds(packet, out var ihl, out var udpEnd))
        {
            return false;
        }

        if (BinaryPrimitives.ReadUInt16BigEndian(packet[ihl..]) != 53)
        {
            return false;
        }

        var dns = packet[(ihl + 8)..udpEnd];
        // Only the 12-byte header is needed here, because only the id and flags are read.
        if (dns.Length < 12 || (BinaryPrimitives.ReadUInt16BigEndian(dns[2..]) & 0x8000) == 0)
        {
            return false;
        }

        destinationPort = BinaryPrimitives.ReadUInt16BigEndian(packet[(ihl + 2)..]);
        txId = BinaryPrimitives.ReadUInt16BigEndian(dns);
        // Bytes 12–15 of an IPv4 header are the source address.
        src = new IPAddress(packet.Slice(12, 4));
        return true;
    }

    /// <summary>
    /// Copies the address bytes from offset 16, the destination field of an IPv4 header (4 bytes
    /// for an IPv4 address, 16 for an IPv6 one), then rebuilds the checksums, since both cover that
    /// field.
    /// </summary>
    public static void SetIpv6Destination(byte[] packet, IPAddress address)
    {
        address.GetAddressBytes().CopyTo(packet, 16);
        RecalculateUdpChecksum(packet);
    }

    /// <summary>
    /// Copies the address bytes from offset 12, the source-address field of an IPv4 header, then
    /// rebuilds both checksums.
    /// </summary>
    public static void SetIpv4Destination(byte[] packet, IPAddress address)
    {
        address.GetAddressBytes().CopyTo(packet, 12);
        RecalculateUdpChecksum(packet);
    }

    /// <summary>
    /// Rewrites the IPv4 header checksum and the UDP checksum in place. It trusts the header's
    /// length fields, so the array must hold at least the IPv4 total length.
    /// </summary>
    public static void RecalculateUdpChecksum(byte[] packet)
    {
        var ihl = (packet[0] & 0x0F) * 4;
        // Bytes 2–3 hold the IPv4 total length, which counts the IP header as well as the UDP
        // part.
        var udpLength = BinaryPrimitives.ReadUInt16BigEndian(packet.AsSpan(2));

        packet[10] = 0;
        packet[11] = 0;
        BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(10), ComputeChecksum(packet.AsSpan(0, ihl), 0));

        // UDP length is the total length minus the header, for example 60 − 20 = 40 bytes; the
        // checksum field is zeroed first so it does not feed into its own sum.
        var l4 = udpLength - ihl;
        packet[ihl + 6] = 0;
        packet[ihl + 7] = 0;

        var sum = 0u;
        // The UDP pseudo-header adds the source and destination addresses (bytes 12–19) as four
        // 16-bit words, then the protocol number 17 and the UDP length.
        for (var i = 12; i < 20; i += 2)
        {
            sum += (uint)((packet[i] << 8) | packet[i + 1]);
        }

        sum += 17;
        sum += (uint)l4;

        var udpChecksum = ComputeChecksum(packet.AsSpan(ihl, l4), sum);
        // In UDP a zero checksum means "not computed", so a computed zero is sent as its
        // one's-complement equivalent 0xFFFF.
        if (udpChecksum == 0)
        {
            udpChecksum = 0xFFFF;
        }

        BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(ihl + 6), udpChecksum);
    }

    /// <summary>
    /// Validates framing and returns the IP header length and the end of the packet as given by the
    /// IP total length. Trailing bytes past that length are ignored.
    /// </summary>
    private static bool TryGetUdpBounds(
        ReadOnlySpan<byte> packet,
        out int ihl,
        out int udpEnd)
    {
        ihl = 0;
        udpEnd = 0;
        // 28 bytes is the smallest IPv4 header (20) plus a UDP header (8); version must be 4 and
        // protocol 17 (UDP).
        if (packet.Length < 28 || (packet[0] >> 4) != 4 || packet[9] != 17)
        {
            return false;
        }

        ihl = (packet[0] & 0x0F) * 4;
        if (ihl < 20 || packet.Length < ihl + 8)
        {
            return false;
        }

        // Masking out only the DF bit rejects any fragment: the MF flag set or a nonzero fragment
        // offset.
        if ((BinaryPrimitives.ReadUInt16BigEndian(packet[6..]) & 0x3FFF) != 0)
        {
            return false;
        }

        udpEnd = BinaryPrimitives.ReadUInt16BigEndian(packet[2..]);
        // The total length must cover the IP and UDP headers and must not run past the bytes
        // actually supplied.
        if (udpEnd < ihl + 8 || udpEnd > packet.Length)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads uncompressed DNS labels from offset and joins them with dots in lowercase, so 3 'A'
    /// 'b' 'c' 2 'd' 'e' 0 gives "abc.de". It fails on compression pointers, on non-printable or
    /// space bytes, on a label running past the end, on the bare root name, and when no terminating
    /// zero is found.
    /// </summary>
    private static bool TryReadName(ReadOnlySpan<byte> dns, int offset, out string name)
    {
        name = string.Empty;
        var labels = new List<string>();
        var i = offset;
        var jumps = 0;

        // The counter caps the loop at 64 labels, so a malformed packet cannot make it loop on and
        // on.
        while (i < dns.Length && jumps++ < 64)
        {
            var len = dns[i++];
            if (len == 0)
            {
                name = string.Join('.', labels).ToLowerInvariant();
                return labels.Count > 0;
            }

            // A length byte with either top bit set is a compression pointer or a reserved form;
            // neither is followed.
            if ((len & 0xC0) != 0 || i + len > dns.Length)
            {
                return false;
            }

            var chars = new char[len];
            for (var j = 0; j < len; j++)
            {
                var b = dns[i + j];
                // Only printable ASCII from '!' to '~' is accepted, which also excludes spaces and
                // dots inside a label.
                if (b < 33 || b > 126)
                {
                    return false;
                }

                chars[j] = (char)b;
            }

            labels.Add(new string(chars));
            i += len;
        }

        return false;
    }

    /// <summary>
    /// Internet one's-complement checksum over data, seeded with initial so a pseudo-header sum can
    /// be included. For example, words 0xFFFF and 0x0001 sum to 0x10000, fold to 0x0001 and return
    /// 0xFFFE.
    /// </summary>
    public static ushort ComputeChecksum(ReadOnlySpan<byte> data, uint initial)
    {
        var sum = initial;
        var i = 0;
        for (; i + 1 < data.Length; i += 2)
        {
            sum += (uint)((data[i] << 8) | data[i + 1]);
        }

        // An odd final byte is treated as the high half of a word whose low byte is zero.
        if (i < data.Length)
        {
            sum += (uint)(data[i] << 8);
        }

        // Carries above 16 bits are added back until none remain.
        while ((sum >> 16) != 0)
        {
            sum = (sum & 0xFFFF) + (sum >> 16);
        }

        return (ushort)~sum;
    }
}
