/*
 * Reads and writes raw IPv4 packets: it parses UDP and TCP/UDP/ICMP headers from byte spans,
 * builds UDP datagrams with both checksums filled in, validates UDP checksums, lowers the TCP MSS
 * option of SYN packets in place and classifies addresses. ComputeChecksum is the shared
 * one's-complement sum, and the builder and validator seed it with a pseudo-header sum. Fields are
 * read and written big-endian, and both parsers reject fragments and non-IPv4 input.
 */
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;

namespace Tunnel
{
    internal static class PacketCodec
    {
        public static bool TryParseUdp(ReadOnlySpan<byte> data, out ParsedPacket packet)
        {
            packet = default;

            // 28 bytes is the smallest IPv4 header (20) plus a UDP header (8), and the upper
            // nibble of byte 0 must be version 4.
            if (data.Length < 28 || (data[0] >> 4) != 4)
                return false;

            // The low nibble counts 32-bit words, so 0x45 gives 5 × 4 = 20 bytes; byte 9 must be
            // protocol 17 (UDP).
            int ipHeaderLen = (data[0] & 0x0F) * 4;
            if (ipHeaderLen < 20 || data.Length < ipHeaderLen + 8 || data[9] != 17)
                return false;

            // The 0x3FFF mask keeps the more-fragments bit and the 13-bit offset but drops DF, so
            // DF packets pass and any fragment is rejected.
            if ((BinaryPrimitives.ReadUInt16BigEndian(data[6..]) & 0x3FFF) != 0)
                return false;

            int totalLen = BinaryPrimitives.ReadUInt16BigEndian(data[2..]);
            if (totalLen < ipHeaderLen + 8 || totalLen > data.Length)
                totalLen = data.Length;

            int srcPort = BinaryPrimitives.ReadUInt16BigEndian(data[ipHeaderLen..]);
            int dstPort = BinaryPrimitives.ReadUInt16BigEndian(data[(ipHeaderLen + 2)..]);
            int udpLen = BinaryPrimitives.ReadUInt16BigEndian(data[(ipHeaderLen + 4)..]);

            // The UDP length must cover its own 8-byte header and stay within the clamped total;
            // for example, a 20-byte header with udpLen 108 needs totalLen of at least 128.
            if (udpLen < 8 || ipHeaderLen + udpLen > totalLen)
                return false;

            packet = new ParsedPacket(
                new IPAddress(data.Slice(12, 4)), (ushort)srcPort,
                new IPAddress(data.Slice(16, 4)), (ushort)dstPort,
                ipHeaderLen + 8, udpLen - 8);
            return true;
        }

        public static byte[] BuildUdpPacket(IPAddress srcIp, ushort srcPort, IPAddress dstIp, ushort dstPort, ReadOnlySpan<byte> payload, ushort ipId = 0)
        {
            // Always emits a 20-byte header with no options; because of the ushort casts, the
            // payload must stay within 65507 bytes for the length fields to hold.
            int total = 28 + payload.Length;
            var buf = new byte[total];
            buf[0] = 0x45;
            BinaryPrimitives.WriteUInt16BigEndian(buf.AsSpan(2), (ushort)total);
            BinaryPrimitives.WriteUInt16BigEndian(buf.AsSpan(4), ipId);
            BinaryPrimitives.WriteUInt16BigEndian(buf.AsSpan(6), 0x4000);   // DF
            buf[8] = 64;                                                    // TTL
            buf[9] = 17;                                                    // UDP
            srcIp.TryWriteBytes(buf.AsSpan(12, 4), out _);
            dstIp.TryWriteBytes(buf.AsSpan(16, 4), out _);
            // The header checksum is taken after both addresses are written and while bytes 10–11
            // are still zero from the new array.
            BinaryPrimitives.WriteUInt16BigEndian(buf.AsSpan(10), ComputeChecksum(buf.AsSpan(0, 20)));
            BinaryPrimitives.WriteUInt16BigEndian(buf.AsSpan(20), srcPort);
            BinaryPrimitives.WriteUInt16BigEndian(buf.AsSpan(22), dstPort);
            BinaryPrimitives.WriteUInt16BigEndian(buf.AsSpan(24), (ushort)(8 + payload.Length));   // UDP length
            payload.CopyTo(buf.AsSpan(28));
            // This must run last: the payload is in place and the checksum field at 26 is still
            // zero, so the sum covers the final datagram.
            BinaryPrimitives.WriteUInt16BigEndian(buf.AsSpan(26), UdpTcpChecksum(buf));   // UDP pseudo-header
            return buf;
        }

        // ─── Checksums ────────────────────────────────────────────────────

        public static ushort ComputeChecksum(ReadOnlySpan<byte> data, uint seed = 0)
        {
            // Adds big-endian 16-bit words onto the seed, pads an odd last byte as a high byte,
            // folds carries back into 16 bits and complements the result. For example, 0x0001 +
            // 0xFFFF = 0x10000 folds to 0x0001 and returns 0xFFFE.
            uint sum = seed;
            int i = 0;
            for (; i + 1 < data.Length; i += 2)
                sum += ((uint)data[i] << 8) | data[i + 1];
            if (i < data.Length)
                sum += (uint)data[i] << 8;
            while (sum >> 16 != 0)
                sum = (sum & 0xFFFF) + (sum >> 16);
            return (ushort)~sum;
        }

        // UDP checksum over the pseudo-header + datagram of a packet with a 20-byte IP header.
        private static ushort UdpTcpChecksum(byte[] ip)
        {
            int segLen = ip.Length - 20;
            uint sum = 0;
            for (int i = 12; i < 20; i += 2)                                 // src+dst addrs
                sum += ((uint)ip[i] << 8) | ip[i + 1];
            sum += 17;                                                      // proto field
            sum += (uint)segLen;                                            // UDP length
            var v = ComputeChecksum(ip.AsSpan(20), sum);
            // A computed zero is sent as 0xFFFF, because a zero UDP checksum field means no
            // checksum was sent; both values are equal in one's-complement arithmetic.
            if (v != 0)
                return v;
            return 0xFFFF;
        }

        // ─── TryParseIpv4Header ──────────────────────────────────────────────
        // Parse the IPv4 header and the transport ports out of ip (ports stay 0 for ICMP).
        // Accepts only unfragmented TCP, UDP and ICMP packets. Returns false on truncated/invalid input.
        public static bool TryParseIpv4Header(
            ReadOnlySpan<byte> ip,
            out byte protocol,
            out IPAddress srcIp,
            out ushort srcPort,
            out IPAddress dstIp,
            out ushort dstPort,
            out int ipHeaderLen,
            out int totalLen)
        {
            protocol = 0;
            srcIp = dstIp = IPAddress.None;
            srcPort = dstPort = 0;
            ipHeaderLen = 0;
            totalLen = 0;

            if (ip.Length < 20 || ip[0] >> 4 != 4)
                return false;

            ipHeaderLen = (ip[0] & 0x0F) * 4;
            if (ipHeaderLen < 20 || ip.Length < ipHeaderLen)
                return false;

            if ((BinaryPrimitives.ReadUInt16BigEndian(ip[6..]) & 0x3FFF) != 0)
                return false;

            totalLen = BinaryPrimitives.ReadUInt16BigEndian(ip[2..]);
            if (totalLen < ipHeaderLen || totalLen > ip.Length)
                totalLen = ip.Length;

            protocol = ip[9];

            // Minimum transport header check
            if (protocol == 6)
            {
                // TCP needs its 20-byte header and UDP its 8-byte header within totalLen, while
                // ICMP (1) gets no length check and any other protocol fails.
                if (totalLen < ipHeaderLen + 20)
                    return false;
            }
            else if (protocol == 17)
            {
                if (totalLen < ipHeaderLen + 8)
                    return false;
            }
            else if (protocol != 1)
                return false;

            srcIp = new IPAddress(ip.Slice(12, 4));
            dstIp = new IPAddress(ip.Slice(16, 4));

            if (protocol != 1)
            {
                srcPort = BinaryPrimitives.ReadUInt16BigEndian(ip[ipHeaderLen..]);
                dstPort = BinaryPrimitives.ReadUInt16BigEndian(ip[(ipHeaderLen + 2)..]);
            }

            return true;
        }

        // ─── TryClampTcpMss ──────────────────────────────────────────────────
        // Scans TCP options in the packet buffer; if MSS option present, clamps it down to `max` in-place.
        // Returns false when the buffer is too short or the packet is not a SYN.
        public static bool TryClampTcpMss(Span<byte> ip, int ipHeaderLen, ushort max)
        {
            if (ip.Length < ipHeaderLen + 20)
                return false;

            // Byte 13 of the TCP header holds the flags; 0x02 is SYN.
            if ((ip[ipHeaderLen + 13] & 0x02) == 0)   // SYN flag not set
                return false;

            int tcpDataOffset = (ip[ipHeaderLen + 12] >> 4) * 4;       // upper nibble × 4 = header bytes
            // Options run from byte 20 of the TCP header up to its data offset, capped at the
            // buffer end.
            int optEnd = Math.Min(ip.Length, ipHeaderLen + tcpDataOffset);
            int pos = ipHeaderLen + 20;

            while (pos < optEnd)
            {
                byte kind = ip[pos];
                if (kind == 0)
                    break;                   // End of options
                if (kind == 1) { pos++; continue; }  // NOP

                if (pos + 1 >= optEnd)
                    break;
                int len = ip[pos + 1];
                // Every option other than End and NOP is kind, length, data; a length below 2
                // would leave pos from advancing, so the scan stops.
                if (len < 2)
                    break;                   // Malformed

                if (kind == 2 && len == 4 && pos + 3 < optEnd)   // MSS option
                {
                    // MSS is in network byte order
                    if (BinaryPrimitives.ReadUInt16BigEndian(ip[(pos + 2)..]) <= max)
                        break;
                    BinaryPrimitives.WriteUInt16BigEndian(ip[(pos + 2)..], max);
                    break;
                }
                pos += len;
            }
            return true;
        }

        public static bool IsValidUdpChecksum(ReadOnlySpan<byte> raw)
        {
            if (raw.Length < 28)
                return false;

            int ipHl = (raw[0] & 0x0F) * 4;

            // A header that carries a correct checksum folds to 0 over itself.
            if (ComputeChecksum(raw[..ipHl]) != 0)
                return false;

            // The pseudo-header length is the whole buffer after the IP header, not the UDP length
            // field, and the protocol is taken as 17 without reading byte 9.
            int segLen = raw.Length - ipHl;
            uint pseudoSum = 0;
            for (int i = 12; i < 20; i += 2)
                pseudoSum += ((uint)raw[i] << 8) | raw[i + 1];
            pseudoSum += 17;
            pseudoSum += (uint)segLen;

            const uint Expected = 0x0000;

            uint sum = ComputeChecksum(raw[ipHl..], pseudoSum);
            return sum == Expected;
        }

        // ─── Address classification ───────────────────────────────────────

        public static bool IsPublicAddress(IPAddress addr)
        {
            if (addr.AddressFamily != AddressFamily.InterNetwork)
                return false;
            Span<byte> b = stackalloc byte[4];
            addr.TryWriteBytes(b, out _);

            // Rejects 0/8, 10/8, loopback 127/8 and everything from 224 up, which covers multicast
            // and the reserved range through 255.255.255.255.
            if (b[0] == 0 || b[0] == 10 || b[0] == 127 || b[0] >= 224)
                return false;
            if (b[0] == 169 && b[1] == 254)
                return false;
            if (b[0] == 172 && b[1] >= 16 && b[1] <= 31)
                return false;
            if (b[0] == 192 && b[1] == 168)
                return false;
            if (b[0] == 100 && b[1] >= 64 && b[1] <= 127)
                return false;
            return true;
        }
    }
}
