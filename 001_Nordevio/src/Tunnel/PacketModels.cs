using System.Net;

namespace Tunnel
{
    internal interface IDriver
    {
    }

    internal sealed record PacketInfo(IPAddress SrcIp, ushort SrcPort, IPAddress DstIp, ushort DstPort, byte[] Payload);

    internal readonly record struct ParsedPacket(IPAddress SrcIp, ushort SrcPort, IPAddress DstIp, ushort DstPort, int PayloadOffset, int PayloadLength);
}
