using System.Buffers.Binary;
using System.Net;
using System.Text;
using Tunnel;
using Xunit;

namespace Nordevio.Tests;

public class PacketTests
{
    [Fact]
    public void Ipv4_udp_packet_is_built_and_parsed_back()
    {
        var src = IPAddress.Parse("127.0.0.1");
        var dst = IPAddress.Parse("127.0.0.2");
        var payload = Encoding.ASCII.GetBytes("hello");
        var raw = PacketCodec.BuildUdpPacket(src, 40000, dst, 27015, payload, 7);

        Assert.True(PacketCodec.IsValidUdpChecksum(raw));
        Assert.True(PacketCodec.TryParseUdp(raw, out var parsed));
        Assert.Equal(new ParsedPacket(src, 40000, dst, 27015, 28, payload.Length), parsed);
        Assert.Equal(payload, raw.AsSpan(parsed.PayloadOffset, parsed.PayloadLength).ToArray());
    }

    [Fact]
    public void Dns_reply_is_parsed_and_its_source_rewritten_with_a_valid_checksum()
    {
        var dns = new byte[12];
        BinaryPrimitives.WriteUInt16BigEndian(dns, 0xBEEF);
        dns[2] = 0x81;
        dns[3] = 0x80;
        var reply = PacketCodec.BuildUdpPacket(IPAddress.Parse("127.0.0.53"), 53, IPAddress.Loopback, 51000, dns);

        Assert.True(UdpDnsPacket.TryParseUdpReply(reply, out var port, out var txId, out var source));
        Assert.Equal((51000, 0xBEEF, IPAddress.Parse("127.0.0.53")), ((int)port, (int)txId, source));

        UdpDnsPacket.SetIpv4Destination(reply, IPAddress.Parse("127.0.0.9"));
        Assert.True(PacketCodec.IsValidUdpChecksum(reply));
        Assert.True(UdpDnsPacket.TryParseUdpReply(reply, out _, out _, out source));
        Assert.Equal(IPAddress.Parse("127.0.0.9"), source);
    }
}
