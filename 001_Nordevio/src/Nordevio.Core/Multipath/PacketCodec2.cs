using System;
using System.Buffers.Binary;
using System.Net;
using System.Security.Cryptography;

namespace Tunnel;

/// <summary>
/// The datagram of a multipath session: a 20-byte header (version, type, flags, route, session, sequence, destination
/// IPv4 and port), the body, and a 16-byte HMAC-SHA256 tag under the session key over all of it but the flags and the
/// route, which each path rewrites.
/// </summary>
internal static class PacketCodec2
{
    internal const byte Version = 1;
    internal const byte DuplicateFlag = 0x01;
    private const int HeaderBytes = 20;
    private const int TagBytes = 16;

    internal readonly record struct Packet(byte Type, byte Flags, uint Session, byte Route, uint Seq, IPAddress DstIp, ushort DstPort, byte[] Body);

    /// <param name="ipOffset">Where the body holds an IPv4 packet whose destination the header carries when
    /// <paramref name="dstIp"/> names none; -1 when it holds no IP packet.</param>
    public static byte[] BuildPacket(byte type, byte flags, uint session, byte route, uint seq, IPAddress dstIp, ushort dstPort, ReadOnlySpan<byte> body, byte[] key, int ipOffset)
    {
        if (ipOffset >= 0 && dstIp.Equals(IPAddress.Any)
            && PacketCodec.TryParseIpv4Header(body[ipOffset..], out _, out _, out _, out IPAddress ipDestination, out ushort ipPort, out _, out _))
        {
            dstIp = ipDestination;
            dstPort = ipPort;
        }

        var packet = new byte[HeaderBytes + body.Length + TagBytes];
        packet[0] = Version;
        packet[1] = type;
        packet[2] = flags;
        packet[3] = route;
        BinaryPrimitives.WriteUInt32BigEndian(packet.AsSpan(4), session);
        BinaryPrimitives.WriteUInt32BigEndian(packet.AsSpan(8), seq);
        (dstIp.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork ? dstIp : IPAddress.Any).TryWriteBytes(packet.AsSpan(12, 4), out _);
        BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(16), dstPort);
        body.CopyTo(packet.AsSpan(HeaderBytes));
        Tag(packet, key).CopyTo(packet.AsSpan(packet.Length - TagBytes));
        return packet;
    }

    /// <summary>A copy sent on path <paramref name="route"/>, marked as a duplicate when another path carries it too.</summary>
    public static byte[] WithRoute(byte[] packet, byte route, bool duplicate)
    {
        var copy = (byte[])packet.Clone();
        copy[3] = route;
        copy[2] = duplicate ? (byte)(copy[2] | DuplicateFlag) : (byte)(copy[2] & ~DuplicateFlag);
        return copy;
    }

    public static bool TryParse(ReadOnlySpan<byte> data, byte[] key, out Packet packet, int minVersion)
    {
        packet = default;
        if (data.Length < HeaderBytes + TagBytes || data[0] < minVersion || data[0] > Version
            || !CryptographicOperations.FixedTimeEquals(Tag(data, key), data[^TagBytes..]))
        {
            return false;
        }

        packet = new Packet(data[1], data[2], BinaryPrimitives.ReadUInt32BigEndian(data[4..]), data[3], BinaryPrimitives.ReadUInt32BigEndian(data[8..]),
            new IPAddress(data.Slice(12, 4)), BinaryPrimitives.ReadUInt16BigEndian(data[16..]), data[HeaderBytes..^TagBytes].ToArray());
        return true;
    }

    private static byte[] Tag(ReadOnlySpan<byte> packet, byte[] key)
    {
        Span<byte> signed = packet.Length <= 2048 ? stackalloc byte[packet.Length - TagBytes] : new byte[packet.Length - TagBytes];
        packet[..^TagBytes].CopyTo(signed);
        signed[2] = 0;
        signed[3] = 0;
        return HMACSHA256.HashData(key, signed)[..TagBytes];
    }
}
