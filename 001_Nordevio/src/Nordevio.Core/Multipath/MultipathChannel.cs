using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Tunnel;

/// <summary>Отправка по N путям (UDP-сокетам) одновременно: каждый пакет дублируется на все пути,
/// принимающая сторона отбрасывает повторы по окну последовательностей.</summary>
internal sealed class MultiPathSocket : IDisposable
{
    /// <summary>
    /// These are wire type codes, and both ends must use the same values.
    /// </summary>
    private const byte TypeData = 1;
    private const byte TypeRaw = 3;
    private const byte TypeProbe = 16;
    private const byte TypeProbeReply = 17;
    private const byte TypeHeartbeat = 32;

    public IReadOnlyList<PathChannel> Paths => _paths;
    private readonly List<PathChannel> _paths = new();

    public sealed class PathChannel
    {
        public int Index;
        public IPEndPoint? RemoteEndPoint;      // адрес противоположной стороны для этого пути
        public Socket Socket = null!;
        public long SentCount;                  // отправленные по пути пакеты
        public long ReceivedCount;              // принятые по пути пакеты этой сессии
        public long AcceptedCount;              // принятые блоки, прошедшие окно повторов
        public long DuplicateCount;             // повторы, отброшенные окном
        public double LossRate;                 // смоделированные сетевые потери: доля исходящих пакетов, которые сразу теряются (0..1)
    }

    public sealed record PathStats(int Path, double? AvgMs, double JitterMs, double Loss, int Sent);

    public long PacketsSent;
    public long PacketsAccepted;
    public long PacketsDropped;
    public long PacketsForeign;
    public long PayloadsSent;
    public long PayloadsAccepted;

    [DllImport("winmm.dll", EntryPoint = "timeBeginPeriod")]
    private static extern uint TimeBeginPeriod(uint period);

    [DllImport("winmm.dll", EntryPoint = "timeEndPeriod")]
    private static extern uint TimeEndPeriod(uint period);

    /// <summary>Сетевые потери пути (смоделированные, относятся только к исходящему трафику с этого хоста):
    /// доля отправляемых пакетов, которые сразу теряются. 0 = без изменения.</summary>
    public void SetPathLoss(int path, double rate)
        => _paths[path].LossRate = rate;
    public event Action<IPAddress, ushort, byte[], int>? PacketReceived;   // dstIp, dstPort, payload, индекс пути
    public event Action<byte[], int>? IpReceived;          // полезная нагрузка блока данных, индекс пути

    /// <summary>Максимальная полезная нагрузка одного отправляемого блока при текущих настройках
    /// (с учётом режима IP и ограничения размера).</summary>
    public int MaxPayload
    {
        get
        {
            // The IP mode cap is 16 bytes smaller. A positive pmtuDiscovery can only lower the
            // cap: 1200 gives 1200, while 1500 still gives 1400.
            int cap = _ipMode ? 1384 : 1400;
            return _pathMtuPayload > 0 ? Math.Min(_pathMtuPayload, cap) : cap;
        }
    }
    private readonly ReplayWindow _replay = new(2048);
    // PATH-PROBE: sid -> (индекс пути, время отправки, ожидание ответа).
    private readonly ConcurrentDictionary<string, (int Path, long SentTicks, TaskCompletionSource<double> Tcs)> _pendingProbes = new();

    private readonly uint _session;
    private readonly byte[] _key;
    private long _seq;
    private long _keepSeq;
    private bool _running;
    private bool _timerPeriodSet;
    private readonly System.Threading.Timer? _keepTimer;
    private readonly CancellationTokenSource _cts = new();
    private readonly bool _ipMode;
    private readonly int _pathMtuPayload;    // > 0: ограничение полезной нагрузки блока
    private bool[]? _linkMask;               // true = путь пропускается при отправке с маской; null → маски нет

    /// <summary>Задаёт маску путей для SendData(..., useMask: true): true — путь пропускается.
    /// Маска, в которой не отмечен ни один путь или отмечены все, сбрасывается.</summary>
    public void SetPathMask(IReadOnlyList<bool>? mask)
    {
        // A wrong-length mask is dropped. So is an all-true mask, which would skip every path, so
        // sending goes back to using all paths.
        if (mask == null || mask.Count != _paths.Count
            || !mask.Any(v => v)                     // ни один путь не отмечен — сбросить
            || mask.All(v => v))                     // отмечены все пути — сбросить
            _linkMask = null;
        else
            _linkMask = mask.ToArray();
    }

    public MultiPathSocket(uint session, byte[] key, IReadOnlyList<IPEndPoint> remotes,
        TimeSpan? keepAlive = null, bool ipMode = false, int pmtuDiscovery = 0)
    {
        _ipMode = ipMode; _pathMtuPayload = pmtuDiscovery;
        if (remotes.Count is < 1 or > 8) throw new ArgumentException(Resources.StringTable.BDX());
        _session = session; _key = key;
        for (int i = 0; i < remotes.Count; i++) _paths.Add(new PathChannel { Index = i, RemoteEndPoint = remotes[i] });
        // The first tick fires after one interval. Start also sends heartbeats immediately, and
        // ticks before Start skip paths that have no socket.
        if (keepAlive is { } ka && ka > TimeSpan.Zero)
            _keepTimer = new System.Threading.Timer(_ => SendKeepAlives(), null, ka, ka);
    }

    public void Start()
    {
        if (_running) return;
        _running = true;
        // A zero result means the 1 ms timer period was granted. The flag ensures Dispose calls
        // TimeEndPeriod only after a successful call. The catch covers systems without winmm.dll.
        try { if (TimeBeginPeriod(1) == 0) _timerPeriodSet = true; } catch { }
        foreach (var path in _paths)
        {
            var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            path.Socket = s;
            try { s.ReceiveBufferSize = 4 * 1024 * 1024; s.SendBufferSize = 4 * 1024 * 1024; } catch { }
            s.Bind(new IPEndPoint(IPAddress.Any, 0));
            // Windows: запрет WSAECONNRESET на connectionless-сокете (иначе ICMP port-unreachable рвёт receive)
            try { s.IOControl(unchecked((int)0x9800000C), new byte[] { 0 }, null); } catch { }
            _ = Task.Run(() => ReceiveLoopAsync(path));
        }
        SendKeepAlives();
    }

    /// <summary>Локальные порты путей (после Start; привязаны к Any).</summary>
    public IReadOnlyList<int> LocalPorts => _paths.Select(p => ((IPEndPoint)p.Socket.LocalEndPoint!).Port).ToList();

    private void SendOn(PathChannel path, byte[] pkt)
    {
        // Simulated loss is drawn independently for each path copy. A dropped copy does not
        // increase SentCount.
        if (path.LossRate > 0 && Random.Shared.NextDouble() < path.LossRate) return;   // сеть "потеряла" пакет
        try { path.Socket.SendTo(pkt, path.RemoteEndPoint!); Interlocked.Increment(ref path.SentCount); }
        catch (SocketException) { /* отдельные пути могут временно не уметь отправлять — не страшно */ }
        catch (ObjectDisposedException) { }
    }

    /// <summary>Отправляет блок на КАЖДЫЙ путь (дубликат) с номером пути в маршруте.</summary>
    public uint SendIp(IPAddress dstIp, ushort port, ReadOnlySpan<byte> data)
    {
        // SendIp and SendData share _seq, which starts at 0. Data and raw blocks therefore form
        // one sequence space, checked by the single receive-side replay window.
        uint seq = (uint)Interlocked.Increment(ref _seq) - 1;
        var pkt = PacketCodec2.BuildPacket(TypeData, 0, _session, 0, seq,
            dstIp, port, data, _key, _ipMode ? 0 : -1);
        for (int i = 0; i < _paths.Count; i++)
            SendOn(_paths[i], PacketCodec2.WithRoute(pkt, (byte)i, i > 0));
        Interlocked.Increment(ref PacketsSent);
        return seq;
    }

    /// <summary>Отправляет блок данных по всем путям (дубликат); при useMask пути, отмеченные маской,
    /// пропускаются. false — пустой блок или блок больше MaxPayload.</summary>
    public bool SendData(ReadOnlySpan<byte> data, bool useMask = false)
    {
        if (data.Length == 0 || data.Length > MaxPayload) return false;
        uint seq = (uint)Interlocked.Increment(ref _seq) - 1;
        var pkt = PacketCodec2.BuildPacket(TypeRaw, 0, _session, 0, seq,
            IPAddress.Any, 0, data, _key, _ipMode ? 0 : -1);
        // The mask reference is read once. SetPathMask replaces the array rather than editing it,
        // so a concurrent change cannot alter this loop midway. A non-null mask always matches the
        // path count.
        bool[]? mask = useMask ? _linkMask : null;
        bool first = true;
        for (int i = 0; i < _paths.Count; i++)
        {
            if (mask != null && mask[i]) continue;
            // The route flag is false only for the first path actually used. If path 0 is masked,
            // the next unmasked path gets false.
            SendOn(_paths[i], PacketCodec2.WithRoute(pkt, (byte)i, !first));
            first = false;
        }
        // PacketsSent counts logical blocks once. Per-path copies are counted in SentCount.
        Interlocked.Increment(ref PacketsSent);
        Interlocked.Increment(ref PayloadsSent);
        return true;
    }

    private void SendKeepAlives()
    {
        foreach (var path in _paths)
        {
            if (path.Socket == null) continue;   // путь ещё не запущен (до Start)
            // Heartbeats and probes draw from _keepSeq, separate from _seq, so they never consume
            // data sequence numbers. Their numbers start at 1 and are not checked against the
            // replay window.
            uint seq = (uint)Interlocked.Increment(ref _keepSeq);
            SendOn(path, PacketCodec2.BuildPacket(TypeHeartbeat, 0, _session, (byte)path.Index, seq,
                IPAddress.Any, 0, ReadOnlySpan<byte>.Empty, _key, -1));
        }
    }

    private async Task ReceiveLoopAsync(PathChannel path)
    {
        var buffer = new byte[2048];
        EndPoint any = new IPEndPoint(IPAddress.Any, 0);
        do
        {
            int received;
            try
            {
                var result = await path.Socket.ReceiveFromAsync(buffer, SocketFlags.None, any, _cts.Token).ConfigureAwait(false);
                received = result.ReceivedBytes;
            }
            catch (OperationCanceledException) { return; }
            catch (ObjectDisposedException) { return; }
            catch (SocketException) { continue; }

            // Undecodable packets and packets from another session count as foreign and are not
            // added to ReceivedCount.
            if (!PacketCodec2.TryParse(buffer.AsSpan(0, received), _key, out var packet, 1) || packet.Session != _session)
            {
                Interlocked.Increment(ref PacketsForeign);
                continue;
            }
            Interlocked.Increment(ref path.ReceivedCount);
            if (packet.Type == TypeProbeReply)
            {
                // The entry is removed before the path check, so a reply that arrives on a
                // different path discards the probe. MeasureRttAsync then times out and returns
                // null for it.
                if (_pendingProbes.TryRemove(Convert.ToHexString(packet.Body), out var pending) && pending.Path == path.Index)
                    pending.Tcs.TrySetResult(Stopwatch.GetElapsedTime(pending.SentTicks).TotalMilliseconds);
            }
            else if (packet.Type == TypeRaw)
            {
                // One replay window serves all paths. The first copy of a sequence number from any
                // path is delivered, and later copies are counted as duplicates on whichever path
                // brought them.
                if (_replay.Accept(packet.Seq))
                {
                    Interlocked.Increment(ref path.AcceptedCount);
                    Interlocked.Increment(ref PacketsAccepted);
                    Interlocked.Increment(ref PayloadsAccepted);
                    // A throwing handler is ignored so the receive loop keeps running.
                    try { IpReceived?.Invoke(packet.Body, path.Index); } catch { }
                }
                else
                {
                    Interlocked.Increment(ref path.DuplicateCount);
                    Interlocked.Increment(ref PacketsDropped);
                }
            }
            else if (packet.Type == TypeData)
            {
                if (_replay.Accept(packet.Seq))
                {
                    Interlocked.Increment(ref path.AcceptedCount);
                    Interlocked.Increment(ref PacketsAccepted);
                    try { PacketReceived?.Invoke(packet.DstIp, packet.DstPort, packet.Body, path.Index); } catch { }
                }
                else
                {
                    Interlocked.Increment(ref path.DuplicateCount);
                    Interlocked.Increment(ref PacketsDropped);
                }
            }
        } while (!_cts.IsCancellationRequested);
    }

    /// <summary>Замер RTT пути: проба со случайным идентификатором, ожидание ответа по тому же пути.
    /// null — ответа не было за timeoutMs.</summary>
    public async Task<double?> MeasureRttAsync(int path, int timeoutMs = 1000)
    {
        var channel = _paths[path];
        byte[] body = RandomNumberGenerator.GetBytes(8);
        string id = Convert.ToHexString(body);
        // The receive loop completes this task. Asynchronous continuations keep the caller's code
        // from running on the receive loop.
        var tcs = new TaskCompletionSource<double>(TaskCreationOptions.RunContinuationsAsynchronously);
        _pendingProbes[id] = (path, Stopwatch.GetTimestamp(), tcs);
        uint seq = (uint)Interlocked.Increment(ref _keepSeq);
        SendOn(channel, PacketCodec2.BuildPacket(TypeProbe, 0, _session, (byte)path, seq,
            IPAddress.Any, 0, body, _key, -1));
        // After a timeout the entry is removed, so a late reply finds no match and is ignored.
        if (await Task.WhenAny(tcs.Task, Task.Delay(timeoutMs)).ConfigureAwait(false) == tcs.Task)
            return await tcs.Task.ConfigureAwait(false);
        _pendingProbes.TryRemove(id, out _);
        return null;
    }

    /// <summary>Замеряет все пути параллельно: count проб на путь с интервалом intervalMs.</summary>
    public async Task<PathStats[]> ProbeAllPathsAsync(int count = 20, int intervalMs = 20, int timeoutMs = 1000)
        => await Task.WhenAll(_paths.Select(p => ProbePathAsync(p, count, intervalMs, timeoutMs))).ConfigureAwait(false);

    private async Task<PathStats> ProbePathAsync(PathChannel path, int count, int intervalMs, int timeoutMs)
    {
        var probes = new List<Task<double?>>();
        for (int i = 0; i < count; i++)
        {
            probes.Add(MeasureRttAsync(path.Index, timeoutMs));
            // Probes are sent every intervalMs without waiting for replies. With 20 probes at 20
            // ms, sending takes about 400 ms, plus up to timeoutMs for the last reply.
            await Task.Delay(intervalMs).ConfigureAwait(false);
        }
        var results = await Task.WhenAll(probes).ConfigureAwait(false);
        var rtts = results.Where(r => r.HasValue).Select(r => r!.Value).ToList();
        double? avg = rtts.Count > 0 ? rtts.Average() : null;
        double jitter = 0;
        // Jitter is the mean absolute difference between consecutive successful RTTs. For 10, 14
        // and 12 ms it is (4 + 2) / 2 = 3.
        for (int i = 1; i < rtts.Count; i++) jitter += Math.Abs(rtts[i] - rtts[i - 1]);
        jitter = rtts.Count > 1 ? jitter / (rtts.Count - 1) : 0;
        // Loss counts unanswered probes, including simulated drops. For 17 replies out of 20 it is
        // 0.15.
        return new PathStats(path.Index, avg, jitter, 1 - (double)rtts.Count / count, count);
    }

    public void Dispose()
    {
        if (_timerPeriodSet)
        {
            _timerPeriodSet = false;
            try { TimeEndPeriod(1); } catch { }
        }
        _keepTimer?.Dispose();
        // Cancelling before disposing sockets lets the receive loops exit. A timer callback still
        // running hits disposed sockets, which SendOn ignores.
        _cts.Cancel();
        foreach (var path in _paths)
        {
            try { path.Socket?.Dispose(); } catch { }
        }
        _cts.Dispose();
    }
}
