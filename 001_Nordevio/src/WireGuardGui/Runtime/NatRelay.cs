using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Resources;
using Tunnel;

namespace Nordevio.Client.Services;

/// <summary>
/// Split routing for apps whose games have IP ranges. The probe helper's RelayProxy (started as
/// <c>NordevioProbeHelper.exe --relay &lt;NAT table name&gt;</c>, answering one line <c>PORT n</c>) is in the tunnel's
/// apps; WinDivert reflects the other apps' outbound TCP to those ranges onto it (A:sp→B:dp becomes B:sp→A:relay) and
/// writes the ushort dp at sp * 2 in the shared NAT table, where RelayProxy reads where the connection was going.
/// </summary>
public static class NatRelay
{
    private const string NatTableName = "NordevioNatRelay";
    private const int NatTableBytes = 65536 * 2;
    private const string DivertDll = "WinDivert.dll";

    private static readonly object SyncRoot = new();
    private static Process? _helper;
    private static MemoryMappedFile? _table;
    private static MemoryMappedViewAccessor? _nat;
    private static int _relayPort;
    private static nint _divert;
    private static Thread? _loop;

    public static async Task<bool> StartAsync(string sessionId)
    {
        Stop();
        try
        {
            var table = MemoryMappedFile.CreateOrOpen(NatTableName, NatTableBytes);
            lock (SyncRoot)
            {
                _table = table;
                _nat = table.CreateViewAccessor();
            }

            string helperPath = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath) ?? AppContext.BaseDirectory, StringTable.LoadString5392());
            var start = new ProcessStartInfo(helperPath) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.ASCII };
            start.ArgumentList.Add("--relay");
            start.ArgumentList.Add(NatTableName);
            var helper = Process.Start(start) ?? throw new InvalidOperationException("The probe helper did not start.");
            lock (SyncRoot)
            {
                _helper = helper;
            }

            string? line = await helper.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(5));
            if (line == null || !line.StartsWith("PORT ", StringComparison.Ordinal) || !int.TryParse(line.AsSpan(5), out int port))
            {
                throw new InvalidOperationException("The probe helper's relay did not report its port.");
            }

            _relayPort = port;
            SessionLogger.WriteInfo(sessionId, "relay", "helper_started", "port=" + port);
            return true;
        }
        catch (Exception ex)
        {
            SessionLogger.WriteServerInfo(sessionId, "relay", "helper_failed", ex.GetType().Name + ": " + ex.Message);
            Stop();
            return false;
        }
    }

    /// <summary>Starts reflecting TCP to <paramref name="routes"/> (CIDR); the ports of <paramref name="apps"/> stay as they are.</summary>
    public static Task StartRelayAsync(IReadOnlyList<string> routes, IReadOnlyList<string> apps, string sessionId)
    {
        var ranges = routes.Select(ParseRange).OfType<(uint First, uint Last)>().ToList();
        if (ranges.Count == 0 || _relayPort == 0)
        {
            return Task.CompletedTask;
        }

        string filter = $"tcp and outbound and !loopback and (tcp.SrcPort == {_relayPort} or "
            + string.Join(" or ", ranges.Select(r => $"(ip.DstAddr >= {new IPAddress(BinaryPrimitives.ReverseEndianness(r.First))} and ip.DstAddr <= {new IPAddress(BinaryPrimitives.ReverseEndianness(r.Last))})"))
            + ")";
        nint handle = WinDivertOpen(filter, 0, 0, 0);
        if (handle is 0 or -1)
        {
            SessionLogger.WriteServerInfo(sessionId, "relay", "divert_failed", "error=" + Marshal.GetLastWin32Error());
            return Task.CompletedTask;
        }

        var excluded = new ProcessPortFilter(apps, includeSelf: true);
        lock (SyncRoot)
        {
            _divert = handle;
            _loop = new Thread(() => Reflect(handle, excluded, _relayPort)) { IsBackground = true, Name = "nat-relay" };
            _loop.Start();
        }

        SessionLogger.WriteInfo(sessionId, "relay", "divert_started", "ranges=" + ranges.Count);
        return Task.CompletedTask;
    }

    public static void Stop()
    {
        Process? helper;
        Thread? loop;
        MemoryMappedViewAccessor? nat;
        MemoryMappedFile? table;
        lock (SyncRoot)
        {
            if (_divert != 0)
            {
                WinDivertClose(_divert);
                _divert = 0;
            }

            loop = _loop;
            _loop = null;
            helper = _helper;
            _helper = null;
            nat = _nat;
            table = _table;
            _nat = null;
            _table = null;
            _relayPort = 0;
        }

        if (loop == null || loop.Join(2000))
        {
            nat?.Dispose();
            table?.Dispose();
        }

        try
        {
            if (helper != null && !helper.HasExited)
            {
                helper.Kill(true);
            }

            helper?.Dispose();
        }
        catch
        {
        }
    }

    private static void Reflect(nint handle, ProcessPortFilter excluded, int relayPort)
    {
        var packet = new byte[65535];
        var address = new DivertAddress();
        while (WinDivertRecv(handle, packet, (uint)packet.Length, out uint length, ref address))
        {
            int ipHeader = (packet[0] & 0x0F) * 4;
            if ((packet[0] >> 4) == 4 && length >= ipHeader + 20)
            {
                ushort sourcePort = BinaryPrimitives.ReadUInt16BigEndian(packet.AsSpan(ipHeader));
                ushort destinationPort = BinaryPrimitives.ReadUInt16BigEndian(packet.AsSpan(ipHeader + 2));
                var nat = _nat;
                if (sourcePort == relayPort && nat != null)
                {
                    // The relay's answer to B:sp goes back to the app as B:dp -> A:sp.
                    ushort original = nat.ReadUInt16(destinationPort * 2L);
                    if (original != 0)
                    {
                        SwapAddresses(packet, ipHeader, original, destinationPort, ref address);
                    }
                }
                else if (nat != null && !excluded.IsTargetPort(sourcePort, tcp: true, warm: true))
                {
                    nat.Write(sourcePort * 2L, destinationPort);
                    SwapAddresses(packet, ipHeader, sourcePort, (ushort)relayPort, ref address);
                }
            }

            WinDivertHelperCalcChecksums(packet, length, ref address, 0);
            WinDivertSend(handle, packet, length, out _, ref address);
        }
    }

    private static void SwapAddresses(byte[] packet, int ipHeader, ushort sourcePort, ushort destinationPort, ref DivertAddress address)
    {
        Span<byte> source = stackalloc byte[4];
        packet.AsSpan(12, 4).CopyTo(source);
        packet.AsSpan(16, 4).CopyTo(packet.AsSpan(12, 4));
        source.CopyTo(packet.AsSpan(16, 4));
        BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(ipHeader), sourcePort);
        BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(ipHeader + 2), destinationPort);
        address.Flags &= ~(1u << 17);
    }

    private static (uint First, uint Last)? ParseRange(string route)
    {
        string[] parts = route.Trim().Split('/');
        if (!IPAddress.TryParse(parts[0], out var network) || network.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
        {
            return null;
        }

        int bits = parts.Length > 1 && int.TryParse(parts[1], out int cidr) ? Math.Clamp(cidr, 0, 32) : 32;
        uint mask = bits == 0 ? 0 : uint.MaxValue << (32 - bits);
        uint first = BinaryPrimitives.ReadUInt32BigEndian(network.GetAddressBytes()) & mask;
        return (first, first | ~mask);
    }

    [StructLayout(LayoutKind.Sequential, Size = 80)]
    private struct DivertAddress
    {
        public long Timestamp;
        public uint Flags;
    }

    [DllImport(DivertDll, CharSet = CharSet.Ansi, SetLastError = true)]
    private static extern nint WinDivertOpen(string filter, uint layer, short priority, ulong flags);

    [DllImport(DivertDll, SetLastError = true)]
    private static extern bool WinDivertRecv(nint handle, byte[] packet, uint length, out uint received, ref DivertAddress address);

    [DllImport(DivertDll, SetLastError = true)]
    private static extern bool WinDivertSend(nint handle, byte[] packet, uint length, out uint sent, ref DivertAddress address);

    [DllImport(DivertDll, SetLastError = true)]
    private static extern bool WinDivertClose(nint handle);

    [DllImport(DivertDll)]
    private static extern bool WinDivertHelperCalcChecksums(byte[] packet, uint length, ref DivertAddress address, ulong flags);
}
