using System;
using System.Buffers.Binary;
using System.Net;
using System.Security.Cryptography;

namespace Tunnel;

/// <summary>Кадр мультипути: заголовок 20 байт (версия, тип, флаги, ключ, сессия, номер, адрес, порт, путь, метка копии),
/// затем тело — открытое или зашифрованное AES-GCM (тег 16 байт). Путь и метка копии не входят в проверяемую часть.</summary>
internal static class PacketCodec2
{
    private const byte Version = 1;
    private const int HeaderSize = 20;
    private const int AuthenticatedSize = 18;
    private const int TagSize = 16;
    private const byte ClearKey = 0xFF;

    internal readonly record struct Packet(byte Type, uint Session, uint Seq, IPAddress DstIp, ushort DstPort, byte[] Body);

    /// <summary>keyId &lt; 0 — тело открытое; иначе тело шифруется ключом key под этим номером.</summary>
    public static byte[] BuildPacket(byte type, byte flags, uint session, byte route, uint seq,
        IPAddress dstIp, ushort dstPort, ReadOnlySpan<byte> body, byte[] key, int keyId)
    {
        bool sealedBody = keyId >= 0;
        var pkt = new byte[HeaderSize + body.Length + (sealedBody ? TagSize : 0)];
        pkt[0] = Version; pkt[1] = type; pkt[2] = flags; pkt[3] = sealedBody ? (byte)keyId : ClearKey;
        BinaryPrimitives.WriteUInt32BigEndian(pkt.AsSpan(4), session);
        BinaryPrimitives.WriteUInt32BigEndian(pkt.AsSpan(8), seq);
        dstIp.MapToIPv4().TryWriteBytes(pkt.AsSpan(12, 4), out _);
        BinaryPrimitives.WriteUInt16BigEndian(pkt.AsSpan(16), dstPort);
        pkt[18] = route;
        if (!sealedBody) body.CopyTo(pkt.AsSpan(HeaderSize));
        else
        {
            using var gcm = new AesGcm(key, TagSize);
            gcm.Encrypt(Nonce(pkt), body, pkt.AsSpan(HeaderSize, body.Length), pkt.AsSpan(HeaderSize + body.Length), pkt.AsSpan(0, AuthenticatedSize));
        }
        return pkt;
    }

    /// <summary>Копия кадра с номером пути; duplicate помечает повторную копию того же кадра.</summary>
    public static byte[] WithRoute(byte[] pkt, byte route, bool duplicate)
    {
        var copy = (byte[])pkt.Clone();
        copy[18] = route;
        copy[19] = duplicate ? (byte)1 : (byte)0;
        return copy;
    }

    public static bool TryParse(ReadOnlySpan<byte> data, byte[] key, out Packet packet, int version)
    {
        packet = default;
        if (data.Length < HeaderSize || data[0] != version) return false;
        byte[] body;
        if (data[3] == ClearKey) body = data[HeaderSize..].ToArray();
        else
        {
            if (data.Length < HeaderSize + TagSize) return false;
            body = new byte[data.Length - HeaderSize - TagSize];
            try
            {
                using var gcm = new AesGcm(key, TagSize);
                gcm.Decrypt(Nonce(data), data.Slice(HeaderSize, body.Length), data[(HeaderSize + body.Length)..], body, data[..AuthenticatedSize]);
            }
            catch (Exception ex) when (ex is CryptographicException or ArgumentException) { return false; }
        }
        packet = new Packet(data[1], BinaryPrimitives.ReadUInt32BigEndian(data[4..]), BinaryPrimitives.ReadUInt32BigEndian(data[8..]),
            new IPAddress(data.Slice(12, 4)), BinaryPrimitives.ReadUInt16BigEndian(data[16..]), body);
        return true;
    }

    private static byte[] Nonce(ReadOnlySpan<byte> header)
    {
        var nonce = new byte[12];
        header.Slice(1, 11).CopyTo(nonce);
        return nonce;
    }
}

/// <summary>Окно повторов: номер принимается один раз, если он не старше size номеров от наибольшего принятого.</summary>
internal sealed class ReplayWindow
{
    private readonly ulong[] _bits;
    private readonly int _size;
    private uint _top;
    private bool _any;

    public ReplayWindow(int size)
    {
        _size = size;
        _bits = new ulong[(size + 63) / 64];
    }

    public bool Accept(uint seq)
    {
        lock (_bits)
        {
            int capacity = _bits.Length * 64;
            if (!_any || (int)(seq - _top) > 0)
            {
                uint ahead = _any ? seq - _top : uint.MaxValue;
                if (ahead >= capacity) Array.Clear(_bits);
                else for (uint i = 1; i <= ahead; i++) Mark(_top + i, capacity, false);
                _top = seq;
                _any = true;
                Mark(seq, capacity, true);
                return true;
            }
            if (_top - seq >= _size) return false;
            int bit = (int)(seq % (uint)capacity);
            if ((_bits[bit / 64] & (1UL << (bit % 64))) != 0) return false;
            Mark(seq, capacity, true);
            return true;
        }
    }

    private void Mark(uint seq, int capacity, bool on)
    {
        int bit = (int)(seq % (uint)capacity);
        if (on) _bits[bit / 64] |= 1UL << (bit % 64);
        else _bits[bit / 64] &= ~(1UL << (bit % 64));
    }
}
