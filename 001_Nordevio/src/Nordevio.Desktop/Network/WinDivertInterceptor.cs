using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Tunnel;

namespace PacketDivert;

/// <summary>Intercettazione con WinDivert: i pacchetti catturati vanno al callback, quelli non consumati vengono reiniettati.</summary>
internal sealed class WinDivertInterceptor : IDriver, IDisposable
{
    [StructLayout(LayoutKind.Sequential)]
    private struct WinDivertAddress
    {
        public long Timestamp;
        public uint Flags;
        public uint Reserved0;
        public uint IfIdx;
        public uint SubIfIdx;
        public ulong Reserved1, Reserved2, Reserved3, Reserved4, Reserved5, Reserved6, Reserved7;

        public bool Outbound
        {
            get => (Flags & (1u << 17)) != 0;
            set => Flags = value ? Flags | (1u << 17) : Flags & ~(1u << 17); // resto dei flag preservato
        }
    }

    private const string Dll = "WinDivert.dll";
    private const uint LayerNetwork = 0;
    private const ulong Priority = 8;

    [DllImport(Dll, CharSet = CharSet.Ansi, SetLastError = true)]
    private static extern nint WinDivertOpen(string filter, uint layer, short priority, ulong flags);
    [DllImport(Dll, SetLastError = true)]
    private static extern bool WinDivertRecv(nint handle, byte[] buf, uint len, out uint read, ref WinDivertAddress addr);
    [DllImport(Dll, SetLastError = true)]
    private static extern bool WinDivertSend(nint handle, byte[] buf, uint len, out uint sent, ref WinDivertAddress addr);
    [DllImport(Dll, SetLastError = true)]
    private static extern bool WinDivertClose(nint handle);
    [DllImport(Dll, SetLastError = true)]
    private static extern bool WinDivertHelperCalcChecksums(byte[] buf, uint len, ref WinDivertAddress addr, ulong flags);

    public string Name => ApiClient.Localizer.Translate("Auto");
    public long Captured => Interlocked.Read(ref _captured);
    public long Reinjected => Interlocked.Read(ref _reinjected);
    public long Injected => Interlocked.Read(ref _injected);

    private readonly string _driverPath;
    private nint _handle, _keepaliveHandle;
    private Thread? _thread;
    private volatile bool _running;
    private Func<PacketInfo, bool>? _onOutbound;
    private Func<IpPacket, bool>? _onOutboundIp;
    private HashSet<int> _serverPorts = [];
    private HashSet<uint> _serverV4 = [];
    // sorgenti catturate (ip:porta) → interfaccia WinDivert, per iniettare le risposte
    private readonly ConcurrentDictionary<(uint ExternalIp, ushort ExternalPort), (uint IfIdx, uint SubIfIdx, long TickMs)> _knownClients = new();
    private readonly object _injectLock = new();

    // interfaccia dell'ultimo pacchetto catturato (IfIdx | SubIfIdx << 32), usata da InjectPacket
    private long _kaSnapshot;
    private long _forwarded;
    private long _lastHousekeepingMs;
    private long _captured;
    private long _reinjected;
    private long _injected;

    public WinDivertInterceptor(string driverPath) => _driverPath = driverPath;

    /// <summary>Inietta in ingresso un pacchetto IP gia' costruito sull'interfaccia dell'ultimo pacchetto catturato.</summary>
    public bool InjectPacket(ReadOnlySpan<byte> udpPacket)
    {
        var h = _keepaliveHandle;
        var snap = Interlocked.Read(ref _kaSnapshot);
        if (h == nint.Zero || snap == 0 || udpPacket.Length < 20) return false;
        var data = udpPacket.ToArray();
        var addr = new WinDivertAddress { IfIdx = (uint)(snap & 0xFFFFFFFF), SubIfIdx = (uint)(snap >> 32), Outbound = false };
        lock (_injectLock)
        {
            WinDivertHelperCalcChecksums(data, (uint)data.Length, ref addr, 0);
            if (!WinDivertSend(h, data, (uint)data.Length, out _, ref addr)) return false;
        }
        Interlocked.Increment(ref _injected);
        return true;
    }

    private bool TrySendInbound(byte[] buf, uint len, ref WinDivertAddress target)
    {
        if (_onOutboundIp == null) return false;
        var pkt = buf.AsSpan(0, (int)len);
        if (!PacketCodec.TryParseIpv4Header(pkt, out var proto, out var srcIp, out var srcPort,
            out var dstIp, out var dstPort, out _, out int packetLen))
            return false;
        if (proto == 17 && (_serverPorts.Contains(srcPort) || _serverV4.Contains(BitConverter.ToUInt32(dstIp.GetAddressBytes(), 0)))) return false;

        var pkt2 = pkt.Slice(0, packetLen).ToArray();
        var br = new WinDivertAddress { Flags = target.Flags, IfIdx = target.IfIdx, SubIfIdx = target.SubIfIdx };
        WinDivertHelperCalcChecksums(pkt2, (uint)pkt2.Length, ref br, 0);
        if (!_onOutboundIp(new IpPacket(proto, srcIp, srcPort, dstIp, dstPort, pkt2))) return false;
        Interlocked.Increment(ref _forwarded);
        return true;
    }

    public void Start(Func<PacketInfo, bool>? onOutbound, IReadOnlyCollection<int> serverPorts,
        IReadOnlyCollection<IPAddress> serverV4, Func<IpPacket, bool>? onOutboundIp = null)
    {
        _ = NativeLibrary.Load(_driverPath); // carica il driver prima di WinDivertOpen/HelperCalc
        _onOutbound = onOutbound;
        _onOutboundIp = onOutboundIp;
        _serverPorts = [.. serverPorts];
        _serverV4 = [.. serverV4.Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).Select(a => BitConverter.ToUInt32(a.GetAddressBytes(), 0))];
        var sb = new StringBuilder(onOutboundIp == null ? WinDivert.DivertFilter : WinDivert.DivertFilterOutbound);
        foreach (var p in serverPorts) sb.Append(" || udp.SrcPort == ").Append(p);
        foreach (var a in serverV4.Distinct().Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)) sb.Append(" || ip.DstAddr == ").Append(a);
        if (onOutboundIp != null) sb.Append(" || ip");
        _handle = WinDivertOpen(sb.ToString(), LayerNetwork, 0, 0);
        if (_handle is 0 or -1) throw new InvalidOperationException($"WinDivert open fallito: {Marshal.GetLastWin32Error()}");
        _keepaliveHandle = WinDivertOpen(WinDivert.DivertKeepaliveFilter, LayerNetwork, 0, Priority);
        if (_keepaliveHandle is 0 or -1)
        {
            var kaErr = Marshal.GetLastWin32Error();
            _ = WinDivertClose(_handle);
            _handle = nint.Zero;
            throw new InvalidOperationException($"WinDivert keepalive open fallito: {kaErr}");
        }
        _running = true;
        _thread = new Thread(Loop) { IsBackground = true, Name = WinDivert.MitigationWifiHandleGuardDebugString, Priority = ThreadPriority.AboveNormal };
        _thread.Start();
    }

    private void Loop()
    {
        var buf = new byte[65535];
        var target = new WinDivertAddress(); // indirizzo restituito dal driver per l'ultimo pacchetto ricevuto
        while (_running)
        {
            if (!WinDivertRecv(_handle, buf, (uint)buf.Length, out uint len, ref target))
            {
                if (!_running) break;
                continue;
            }
            bool send = false;
            try
            {
                // snapshot dell'adattatore logico dell'ultimo pacchetto: IfIdx + SubIfIdx come un'unica uint64
                Interlocked.Exchange(ref _kaSnapshot, ((long)target.SubIfIdx << 32) | target.IfIdx);
                if (PacketCodec.TryParseUdp(buf.AsSpan(0, (int)len), out ParsedPacket np))
                {
                    Interlocked.Increment(ref _captured);
                    _knownClients[((uint)BitConverter.ToUInt32(np.SrcIp.GetAddressBytes(), 0), np.SrcPort)]
                        = (target.IfIdx, target.SubIfIdx, Environment.TickCount64);
                    var payload = buf.AsSpan(np.PayloadOffset, np.PayloadLength).ToArray();
                    send = _onOutbound != null && _onOutbound(new PacketInfo(np.SrcIp, np.SrcPort, np.DstIp, np.DstPort, payload));
                    if (!send) send = TrySendInbound(buf, len, ref target);
                }
                else
                    send = TrySendInbound(buf, len, ref target);
            }
            catch { send = false; }
            if (!send)
            {
                Interlocked.Increment(ref _reinjected);
                _ = WinDivertSend(_handle, buf, len, out _, ref target);
            }

            var now = Environment.TickCount64;
            if (now - _lastHousekeepingMs > 60_000)
            {
                _lastHousekeepingMs = now;
                foreach (var (k, v) in _knownClients)
                    if (now - v.TickMs > 600_000) _knownClients.TryRemove(k, out _);
            }
        }
    }

    /// <summary>Inietta una risposta IPv4/UDP verso il client noto (solo se la sua sessione e' stata catturata).</summary>
    public bool InjectResponse(IPAddress extSrcIp, ushort extSrcPort, IPAddress extDstIp, ushort extDstPort, ReadOnlySpan<byte> payload)
    {
        if (_keepaliveHandle == nint.Zero) return false;
        if (!_knownClients.TryGetValue((BitConverter.ToUInt32(extDstIp.GetAddressBytes(), 0), extDstPort), out var ext)) return false;
        var data = PacketCodec.BuildUdpPacket(extSrcIp, extSrcPort, extDstIp, extDstPort, payload, 0);
        var addr = new WinDivertAddress { IfIdx = ext.IfIdx, SubIfIdx = ext.SubIfIdx, Outbound = false };
        lock (_injectLock)
        {
            WinDivertHelperCalcChecksums(data, (uint)data.Length, ref addr, 0);
            if (!WinDivertSend(_keepaliveHandle, data, (uint)data.Length, out _, ref addr)) return false;
        }
        Interlocked.Increment(ref _injected);
        return true;
    }

    public void Dispose()
    {
        _running = false;
        var handle0 = _handle;
        _handle = nint.Zero;
        if (handle0 != nint.Zero) _ = WinDivertClose(handle0);
        _thread?.Join(2000);
        // handle di iniezione chiuso dopo il join del thread di cattura
        var h = _keepaliveHandle;
        _keepaliveHandle = nint.Zero;
        if (h != nint.Zero) _ = WinDivertClose(h);
    }
}
