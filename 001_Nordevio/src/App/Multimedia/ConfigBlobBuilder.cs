/*
 * Builds the binary configuration blob for WireGuard-NT, covering one interface, one peer and that
 * peer's list of allowed IPs. BuildConfig checks key lengths and the endpoint family, then sizes a
 * zeroed buffer. It fills the interface section, then the peer section at offset 80, then one
 * 24-byte entry per allowed IP from offset 216. Integers go in host byte order through
 * BitConverter, except the endpoint port. AllowedIp is an immutable address-and-prefix pair with
 * value equality.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using Resources;

namespace App.Multimedia;
internal static class ConfigBlobBuilder
{
    /// ساخت کانفیگ باینری لحظه‌ای برای WireGuard-NT
    public static byte[] BuildConfig(byte[] privateKey, byte[] peerPublicKey, byte[] presharedKey, ushort keepAlive, IPEndPoint endpoint, IReadOnlyList<AllowedIp> allowedIps)
    {
        // Each key must be exactly 32 bytes, and a null key array throws when its Length is read.
        if (privateKey.Length != 32)
            throw new ArgumentException(StringTable.BbK(), StringTable.Bbk());


        if (peerPublicKey.Length != 32)
            throw new ArgumentException(StringTable.BbL(), StringTable.Bbl());


        // The preshared key is optional: null leaves its 32 bytes zero and its flag unset.
        if (presharedKey != null && presharedKey.Length != 32)
            throw new ArgumentException(StringTable.BbM(), StringTable.Bbm());


        // Only IPv4 endpoints are accepted, because WriteEndpoint copies exactly four address
        // bytes.
        if (endpoint.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
            throw new NotSupportedException(StringTable.BbN());

        // 216 is the 80-byte interface section plus the 136-byte peer section. With two allowed
        // IPs the buffer is 216 + 48 = 264 bytes. Every field not written stays zero.
        byte[] buffer = new byte[216 + allowedIps.Count * 24];

        // The only interface field flagged as present is the private key.
        WriteUInt32(buffer, 0, InterfaceHasPrivateKey);

        /// Private Key
        Array.Copy(privateKey, 0, buffer, 6, 32);

        /// AddressCount
        WriteUInt32(buffer, 72, 1u);

        // The peer section starts right after the 80-byte interface section.
        int peerOffset = 80;



        /// طبق جدول Flags
        uint peerFlags = PeerHasPublicKey | PeerHasEndpoint;

        // Flag example: with a preshared key and keepAlive 25 the flags are 0x1|0x8|0x2|0x4 = 0xF.
        // With neither they are 0x9.
        if (presharedKey != null)
            peerFlags |= PeerHasPresharedKey;


        if (keepAlive > 0)
            peerFlags |= PeerHasPersistentKeepalive;


        /// Peer: Flags
        WriteUInt32(buffer, peerOffset, peerFlags);

        // The peer public key lands at 80 + 8 = 88.
        Array.Copy(peerPublicKey, 0, buffer, peerOffset + 8, 32);

        if (presharedKey != null)
            Array.Copy(presharedKey, 0, buffer, peerOffset + 40, 32);


        /// Endpoint بعد KeepAlive
        WriteUInt16(buffer, peerOffset + 72, keepAlive);
        // The keepalive sits at 152 and the endpoint at 156, inside the peer section.
        WriteEndpoint(buffer, peerOffset + 76, endpoint);

        /// AllowedIPsCount
        WriteUInt32(buffer, peerOffset + 128, (uint)allowedIps.Count);

        /// AllowedIPs
        int allowedIpOffset = peerOffset + 136;
        // Entries are written in list order, so the first is at 216 and the second at 240.
        foreach (AllowedIp allowedIp in allowedIps)
        {
            WriteAllowedIp(buffer, allowedIpOffset, allowedIp.Network, allowedIp.Cidr);

            allowedIpOffset += 24;
        }

        return buffer;
    }

    /// نوشتن SOCKADDR_INET برای IPv4
    private static void WriteEndpoint(byte[] buffer, int offset, IPEndPoint endpoint)
    {
        // The family field is in host order, the port in network order, and the IPv4 address at
        // +4.
        WriteUInt16(buffer, offset, AddressFamilyInet);

        /// Port (BigEndian)
        WriteUInt16BigEndian(buffer, offset + 2, (ushort)endpoint.Port);

        // GetAddressBytes returns the four IPv4 bytes already in network order.
        Array.Copy(endpoint.Address.GetAddressBytes(), 0, buffer, offset + 4, 4);
    }

    /// نوشتن WG_ALLOWED_IP (24 بایت) شامل SOCKADDR_INET و پیشوند
    private static void WriteAllowedIp(byte[] buffer, int offset, IPAddress address, byte cidr)
    {
        byte[] addressBytes = address.GetAddressBytes();

        // A 4-byte address fills the start of the 16-byte address area, and any other address is
        // copied as 16 bytes. The family goes at +16 and the prefix length at +18.
        if (addressBytes.Length == 4)
        {
            Array.Copy(addressBytes, 0, buffer, offset, 4);
            WriteUInt16(buffer, offset + 16, AddressFamilyInet);
        } else
        {
            Array.Copy(addressBytes, 0, buffer, offset, 16);
            WriteUInt16(buffer, offset + 16, AddressFamilyInet6);
        }

        buffer[offset + 18] = cidr;
    }

    /// <summary>
    /// BitConverter uses the machine's byte order.
    /// </summary>
    private static void WriteUInt16(byte[] buffer, int offset, ushort value) => BitConverter.GetBytes(value).CopyTo(buffer, offset);

    private static void WriteUInt32(byte[] buffer, int offset, uint value) => BitConverter.GetBytes(value).CopyTo(buffer, offset);

    /// <summary>
    /// Example: port 51820 (0xCA6C) becomes the bytes 0xCA then 0x6C.
    /// </summary>
    private static void WriteUInt16BigEndian(byte[] buffer, int offset, ushort value)
    {
        buffer[offset] = (byte)(value >> 8);
        buffer[offset + 1] = (byte)(value);
    }


    /// <summary>
    /// These sizes match the literals 80, 136 and 24 used for offsets in BuildConfig.
    /// </summary>
    private const int InterfaceSize = (0x0050);
    private const int PeerSize = (0x0088);
    private const int AllowedIpSize = (0x0018);
    private const uint InterfaceHasPrivateKey = (0x2);
    private const uint PeerHasPublicKey = (0x1);
    private const uint PeerHasPresharedKey = (0x2);
    private const uint PeerHasPersistentKeepalive = (0x4);
    private const uint PeerHasEndpoint = (0x8);

    /// <summary>
    /// 2 and 0x17 (23) are the Windows AF_INET and AF_INET6 values.
    /// </summary>
    private const ushort AddressFamilyInet = (0x2);
    private const ushort AddressFamilyInet6 = (0x17);

    /// <summary>
    /// Holds a network address and prefix length. Equality compares the type contract, the address
    /// value and the prefix.
    /// </summary>
    public sealed class AllowedIp : IEquatable<AllowedIp>
    {
        private readonly IPAddress network;

        private readonly byte cidr;
        public AllowedIp(IPAddress network, byte cidr)
        {
            this.network = network;
            this.cidr = cidr;
        }

        public IPAddress Network
        {
            get { return network; }
            init => network = value;
        }

        public byte Cidr
        {
            get { return cidr; }
            init => cidr = value;
        }

        /// <summary>
        /// Joins table strings with the PrintMembers output and a closing brace.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(StringTable.BSl());
            builder.Append(StringTable.TextAt9509());
            if (PrintMembers(builder))
                builder.Append(' ');

            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            // Throws InsufficientExecutionStackException instead of overflowing the stack when it
            // runs low.
            RuntimeHelpers.EnsureSufficientExecutionStack();

            builder.Append(StringTable.BSM());
            builder.Append((object)(this.Network));
            builder.Append(StringTable.BSm());
            builder.Append(this.Cidr.ToString());
            return true;
        }

        public static bool operator ==(AllowedIp left, AllowedIp right)
        {
            // Equal references, including two nulls, are equal, and a null left operand is never
            // equal to a non-null one.
            return (object)left == (object)right || (object)left != null && left.Equals(right);
        }

        public static bool operator !=(AllowedIp left, AllowedIp right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            // Combines the same three parts that Equals compares, so equal instances hash equally.
            return (EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + EqualityComparer<IPAddress>.Default.GetHashCode(this.Network)) * -1521134295 + EqualityComparer<byte>.Default.GetHashCode(this.Cidr);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AllowedIp);
        }

        public bool Equals(AllowedIp other)
        {
            return (object)this == (object)other || (object)other != null && this.EqualityContract == other.EqualityContract && EqualityComparer<IPAddress>.Default.Equals(this.Network, other.Network) && EqualityComparer<byte>.Default.Equals(this.Cidr, other.Cidr);
        }

        public AllowedIp Clone()
        {
            // The copy shares the same IPAddress reference.
            return new AllowedIp(this);
        }

        private AllowedIp(AllowedIp original)
        {
            this.network = original.network;
            this.cidr = original.cidr;
        }

        public void Deconstruct(out IPAddress network, out byte cidr)
        {
            network = this.Network;
            cidr = this.Cidr;
        }
        private Type EqualityContract => typeof(AllowedIp);
    }
}
