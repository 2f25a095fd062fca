/*
 * Holds one IPv4 packet's protocol number, endpoints and raw bytes as an immutable value with
 * member-wise equality, hashing, formatting and deconstruction. Equality, the == and != operators
 * and GetHashCode all compare the same six members, so instances can serve as dictionary or set
 * keys. The byte array takes part in all of them by reference, not by content.
 */
using System.Net;

namespace Tunnel
{
    internal readonly struct IpPacket : IEquatable<IpPacket>
    {
        /// <summary>
        /// The array reference is stored as given, so any later writes to it by the caller show
        /// through Packet.
        /// </summary>
        public IpPacket(byte protocol, IPAddress srcIp, ushort srcPort, IPAddress dstIp, ushort dstPort, byte[] packet)
        {
            Protocol = protocol;
            SrcIp = srcIp;
            SrcPort = srcPort;
            DstIp = dstIp;
            DstPort = dstPort;
            Packet = packet;
        }

        public byte Protocol { get; init; }

        public IPAddress SrcIp { get; init; }

        public ushort SrcPort { get; init; }

        public IPAddress DstIp { get; init; }

        public ushort DstPort { get; init; }

        public byte[] Packet { get; init; }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(nameof(IpPacket));
            sb.Append(" { ");
            // PrintMembers always returns true, so a space always comes before the closing brace,
            // giving for example "IpPacket { Protocol = 17, ... }".
            if (PrintMembers(sb))
                sb.Append(' ');
            sb.Append('}');
            return sb.ToString();
        }

        private bool PrintMembers(System.Text.StringBuilder sb)
        {
            sb.Append(nameof(Protocol));
            sb.Append(" = ");
            sb.Append(Protocol.ToString());
            sb.Append(", ");
            sb.Append(nameof(SrcIp));
            sb.Append(" = ");
            sb.Append(SrcIp);
            sb.Append(", ");
            sb.Append(nameof(SrcPort));
            sb.Append(" = ");
            sb.Append(SrcPort.ToString());
            sb.Append(", ");
            sb.Append(nameof(DstIp));
            sb.Append(" = ");
            sb.Append(DstIp);
            sb.Append(", ");
            sb.Append(nameof(DstPort));
            sb.Append(" = ");
            sb.Append(DstPort.ToString());
            sb.Append(", ");
            sb.Append(nameof(Packet));
            sb.Append(" = ");
            // Packet is appended as an object, so the array's own ToString text appears here
            // rather than its bytes.
            sb.Append(Packet);
            return true;
        }

        public static bool operator !=(IpPacket left, IpPacket right)
        {
            return !(left == right);
        }

        public static bool operator ==(IpPacket left, IpPacket right)
        {
            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            // Packet hashes by array identity, matching Equals, so two arrays holding equal bytes
            // usually give different hash codes.
            return HashCode.Combine(Protocol, SrcIp, SrcPort, DstIp, DstPort, Packet);
        }

        public override bool Equals(object? obj)
        {
            return obj is IpPacket key && Equals(key);
        }

        public bool Equals(IpPacket other)
        {
            // The default comparers handle null addresses and compare IPAddress by value but
            // byte[] by reference, so packets copied into separate arrays are unequal even when
            // their bytes match.
            return Protocol == other.Protocol &&
                   EqualityComparer<IPAddress>.Default.Equals(SrcIp, other.SrcIp) &&
                   SrcPort == other.SrcPort &&
                   EqualityComparer<IPAddress>.Default.Equals(DstIp, other.DstIp) &&
                   DstPort == other.DstPort &&
                   EqualityComparer<byte[]>.Default.Equals(Packet, other.Packet);
        }

        public void Deconstruct(out byte protocol, out IPAddress srcIp, out ushort srcPort, out IPAddress dstIp, out ushort dstPort, out byte[] packet)
        {
            protocol = Protocol;
            srcIp = SrcIp;
            srcPort = SrcPort;
            dstIp = DstIp;
            dstPort = DstPort;
            packet = Packet;
        }
    }
}
