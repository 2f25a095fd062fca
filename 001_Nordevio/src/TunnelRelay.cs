/*
 * Bridges a loopback UDP socket and a TCP connection: datagrams received locally are queued in a
 * bounded channel, framed with a two-byte big-endian length and batched onto the TCP stream, while
 * frames read back from TCP are unwrapped and sent as datagrams to the most recent local sender.
 * StartRelay binds the UDP socket and launches two long-running tasks that share static state: the
 * UDP receive loop and a supervisor that dials TCP, runs a send loop and a read loop per
 * connection, and redials with backoff. Stop cancels the shared token and closes the UDP socket so
 * both tasks unwind; StartRelay calls it first, so a new start replaces any previous run. Static
 * counters feed GetStatus and EntryRefusedNeverConnected.
 */
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Channels;

namespace Tunnel;

/// <summary>
/// Relays datagrams between a local UDP socket and a remote TCP tunnel.
///
/// Each payload crosses the tunnel as a 2-byte big-endian length followed by
/// the payload; an empty frame is sent as a keepalive when the queue is idle.
///
/// The relay owns the tunnel socket and the pair of forwarder tasks. If the
/// TCP link drops, it re-dials with exponential backoff and reinstalls the
/// forwarders. Takedown is driven from the owner via Stop().
/// </summary>
public static class TunnelRelay
{
    /// <summary>
    /// Largest payload per frame; it sizes the UDP receive buffer, so no queued payload is longer
    /// than this, and the read loop rejects any incoming frame whose length exceeds it.
    /// </summary>
    private const int MaxPayloadSize = 0x800;
    private const string LogArea = "snail";

    private static Socket? client_sock;
    private static CancellationTokenSource? pulse_cts;
    private static Channel<byte[]>? payload_queue;
    /// <summary>
    /// Address of the most recent local UDP sender; the read loop sends every tunnel payload there,
    /// and while it is null incoming payloads are counted as frames but not sent.
    /// </summary>
    private static EndPoint? endpoint_creator;
    private static Task? client_to_server;
    private static Task? server_to_client;
    private static long frames_to_server = 0;
    private static long frames_from_server = 0;
    private static long bytes_to_server = 0;
    private static long bytes_from_server = 0;
    private static long udp_recv = 0;
    private static long udp_send = 0;
    private static long udp_discard = 0;
    /// <summary>
    /// Incremented on each successful TCP connect, so it counts connects in the current run rather
    /// than acting as a flag.
    /// </summary>
    private static long connected_once = 0;
    private static long dial_failed = 0;
    private static long keepalives_sent = 0;
    /// <summary>
    /// Volatile because the supervisor task writes it while GetStatus may read it from any thread.
    /// </summary>
    private static volatile bool are_we_connected = false;
    /// <summary>
    /// Dials that failed with ConnectionRefused; always a subset of dial_failed.
    /// </summary>
    private static long dial_refused = 0;

    /// <summary>
    /// True when the tunnel never connected and at least three dials were refused.
    /// </summary>
    public static bool EntryRefusedNeverConnected =>
        Interlocked.Read(ref connected_once) == 0 &&
        Interlocked.Read(ref dial_refused) >= 3;

    public static string GetStatus()
    {
        // Each counter is read separately, so the line is not an atomic snapshot and values may
        // come from slightly different moments.
        return $"SNAIL_DIAG " +
            $"connected={are_we_connected} " +
            $"connects={Interlocked.Read(ref connected_once)} dial_failed={Interlocked.Read(ref dial_failed)} " +
            $"last_err=\"{last_error}\" " +
            $"udp: recv={Interlocked.Read(ref udp_recv)} " +
            $"tcp: frames_out={Interlocked.Read(ref frames_to_server)} " +
            $"out={Interlocked.Read(ref bytes_to_server)}B " +
            $"keepalive={Interlocked.Read(ref keepalives_sent)} " +
            $"frames_in={Interlocked.Read(ref frames_from_server)} " +
            $"in={Interlocked.Read(ref bytes_from_server)}B " +
            $"udp: send={Interlocked.Read(ref udp_send)} " +
            $"discard={Interlocked.Read(ref udp_discard)} " +
            $"queue={payload_queue?.Reader.Count ?? 0} " +
            $"endpoint={endpoint_creator != null}";
    }

    /// <summary>
    /// Start the UDP->TCP relay bound to 127.0.0.1.
    ///
    /// Takedown is driven exclusively by Stop(). The relay supervises the
    /// tunnel and reconnects on its own.
    /// </summary>
    /// <returns>UDP endpoint of the local listener, or null on failure.</returns>
    public static IPEndPoint? StartRelay(string tunnel_name, IPEndPoint tunnel_endpoint)
    {
        var name = tunnel_name;

        // All state is static, so any previous run is torn down before its fields and counters are
        // reused.
        Stop();

        // reset per-run state
        Interlocked.Exchange(ref frames_to_server, 0);
        Interlocked.Exchange(ref frames_from_server, 0);
        Interlocked.Exchange(ref bytes_to_server, 0);
        Interlocked.Exchange(ref bytes_from_server, 0);
        Interlocked.Exchange(ref dial_failed, 0);
        Interlocked.Exchange(ref dial_refused, 0);
        Interlocked.Exchange(ref keepalives_sent, 0);
        Interlocked.Exchange(ref connected_once, 0);
        Interlocked.Exchange(ref udp_recv, 0);
        Interlocked.Exchange(ref udp_send, 0);
        Interlocked.Exchange(ref udp_discard, 0);
        are_we_connected = false; last_error = string.Empty;

        try
        {
            Socket udp = new(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Port 0 lets the OS pick a free port; the resulting endpoint is what the method
            // returns.
            udp.Bind(new IPEndPoint(IPAddress.Loopback, 0));

            // Optional socket control call; any failure is ignored and the relay still starts.
            try { udp.IOControl(unchecked((int)0x9800000C), new byte[] { 0 }, null); }
            catch { }

            try { udp.ReceiveBufferSize = 4 * 1024 * 1024; udp.SendBufferSize = 4 * 1024 * 1024; }
            catch { }

            client_sock = udp;
            pulse_cts = new();
            // Holds at most 128 payloads; when full, TryWrite discards the oldest instead of
            // blocking the UDP receive loop, so a stalled tunnel loses the stalest datagrams
            // first. Client2Server is the only writer; the send loop and the post-session drain
            // read it, never at the same time.
            payload_queue = Channel.CreateBounded<byte[]>(new BoundedChannelOptions(128)
            {
                FullMode = BoundedChannelFullMode.DropOldest,
                SingleReader = true,
                SingleWriter = true
            });
            endpoint_creator = null;

            CancellationToken ct = pulse_cts.Token;
            IPEndPoint bound = (IPEndPoint)udp.LocalEndPoint!;

            // Both tasks capture the local socket and token, not the static fields, so Stop
            // nulling those fields does not change what the running loops use.
            client_to_server = Task.Run(() => Client2Server(name, udp, ct));
            server_to_client = Task.Run(() => Server2Client(name, tunnel_endpoint, udp, ct));

            SessionLogger.WriteInfo(name, LogArea, "SNAIL_START",
                "listen=" + bound + " target=" + tunnel_endpoint);

            return bound;
        }
        catch (Exception ex)
        {
            SessionLogger.WriteServerInfo(name, LogArea, "SNAIL_START_FAIL", ex.GetType().Name + ": " + ex.Message);
            // Releases whatever was created before the failure.
            Stop();
            return null;
        }
    }

    /// <summary>
    /// Order matters: cancelling stops the supervisor and TCP loops, closing the UDP socket
    /// unblocks the synchronous ReceiveFrom in Client2Server, and completing the writer makes a
    /// pending WaitToReadAsync return false. Each task then gets up to two seconds before the
    /// fields are cleared; one still running is not waited for further.
    /// </summary>
    public static void Stop()
    {
        var cts = pulse_cts;
        // Fields are swapped to null before acting, so a repeated Stop finds nothing left to
        // cancel or close.
        pulse_cts = null;
        try { cts?.Cancel(); } catch { }

        var udp = client_sock;
        client_sock = null;
        try { udp?.Close(); } catch { }

        payload_queue?.Writer.TryComplete();
        try { client_to_server?.Wait(TimeSpan.FromSeconds(2)); } catch { }
        try { server_to_client?.Wait(TimeSpan.FromSeconds(2)); } catch { }
        client_to_server = null;
        server_to_client = null;
        payload_queue = null;
        endpoint_creator = null;
        try { cts?.Dispose(); } catch { }
    }

    /// <summary>
    /// Reads datagrams from the local client, remembers the sender as the
    /// return endpoint and queues each datagram for the tunnel.
    /// </summary>
    private static void Client2Server(string g, Socket u, CancellationToken ct)
    {
        byte[] buff = new byte[MaxPayloadSize];
        long n = 0;
        ChannelWriter<byte[]> writer = payload_queue!.Writer;

        while (!ct.IsCancellationRequested)
        {
            int r;
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                // Blocks until a datagram arrives; a datagram too large for the 2048-byte buffer
                // that raises MessageSize is counted as a discard and skipped.
                r = u.ReceiveFrom(buff, ref from);
            }
            catch (SocketException se) when (se.SocketErrorCode == SocketError.MessageSize && !ct.IsCancellationRequested)
            {
                Interlocked.Increment(ref udp_discard);
                continue;
            }
            catch
            {
                // Any other error, including the one raised when Stop closes the socket, ends the
                // loop.
                break;
            }

            if (r > 0)
            {
                // Replies go to whichever sender spoke last, so with several local clients only
                // the latest receives tunnel traffic.
                endpoint_creator = from;
                Interlocked.Increment(ref udp_recv);
                // Copies the bytes out because buff is reused for the next receive.
                writer.TryWrite(buff.AsSpan(0, r).ToArray());

                if (++n <= 3)
                    SessionLogger.WriteInfo(g, LogArea, "SNAIL_DBG", $"udp_in#{n} len={r} from={from}");
            }
        }
    }

    /// <summary>
    /// Dials the tunnel, runs the forwarders until the link drops, then
    /// re-dials with backoff until cancelled.
    /// </summary>
    private static async Task Server2Client(string g, IPEndPoint remote, Socket udp, CancellationToken ct)
    {
        // The same reader serves every connection; payloads arriving during backoff or dialling
        // stay queued, up to 128, and go out once the next link is up.
        ChannelReader<byte[]> reader = payload_queue!.Reader;
        int delay_ms = 300;
        int dial_n = 0;
        while (!ct.IsCancellationRequested)
        {
            // A fresh socket per dial attempt; the finally block disposes it whether the attempt
            // failed or the session ended.
            Socket t = new(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
            {
                NoDelay = true
            };

            try
            {
                t.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                t.SendBufferSize = 128 * 1024;
                t.ReceiveBufferSize = 1024 * 1024;

                try
                {
                    dial_n++;
                    using (CancellationTokenSource dial = CancellationTokenSource.CreateLinkedTokenSource(ct))
                    {
                        // A dial exceeding six seconds throws OperationCanceledException while ct
                        // is still live, so it falls to the general catch and counts as a failed
                        // dial instead of stopping the loop.
                        dial.CancelAfter(TimeSpan.FromSeconds(6));
                        await t.ConnectAsync(remote, dial.Token);
                    }
                    Interlocked.Increment(ref connected_once);
                    are_we_connected = true;
                    SessionLogger.WriteInfo(g, LogArea, "SNAIL_TCP", "dial#" + dial_n + " local=" + t.LocalEndPoint + " remote=" + t.RemoteEndPoint);
                    // A successful connect resets the backoff to its starting value.
                    delay_ms = 300;

                    using CancellationTokenSource session = CancellationTokenSource.CreateLinkedTokenSource(ct);
                    Task parse = Task.Run(() => SocketReadLoop(g, t, udp, session.Token));
                    Task send = Task.Run(() => SocketSendLoop(g, t, reader, session.Token));
                    // The session ends as soon as either loop finishes, for example the read loop
                    // throwing on peer close or a bad frame length; cancelling and shutting down
                    // the socket then stops the other loop.
                    await Task.WhenAny(parse, send);
                    session.Cancel();
                    try { t.Shutdown(SocketShutdown.Both); } catch { }
                    try { await Task.WhenAll(parse, send); }
                    catch { /* await both so no faulted task is left unobserved */ }
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    Interlocked.Increment(ref dial_failed);
                    // Refusals are counted separately so EntryRefusedNeverConnected can single out
                    // an endpoint that actively refuses.
                    if (ex is SocketException se && se.SocketErrorCode == SocketError.ConnectionRefused)
                        Interlocked.Increment(ref dial_refused);
                    last_error = ex.GetType().Name + ": " + ex.Message;
                    SessionLogger.WriteInfo(g, LogArea, "SNAIL_TCP_FAIL", "dial#" + dial_n + " " + ex.GetType().Name + ": " + ex.Message);
                }

                // Session-end exceptions are swallowed above, so a link that drops after
                // connecting reaches here without counting as a dial failure.
                if (are_we_connected)
                    SessionLogger.WriteInfo(g, LogArea, "SNAIL_TCP_CLOSED", GetStatus());
                are_we_connected = false;

                // Drop payloads queued for the link that just closed.
                while (reader.TryRead(out _))
                {
                }

                // Back off before redialing. Interrupted cleanly by Stop().
                try { await Task.Delay(delay_ms, ct); }
                catch { break; }
                // Doubling from 300 ms gives waits of 300, 600, 1200, 2400, then 3000 ms for every
                // later attempt until a connect succeeds.
                delay_ms = Math.Min(delay_ms * 2, 3000);
            }
            finally
            {
                t.Dispose();
            }
        }

        are_we_connected = false;
        SessionLogger.WriteInfo(g, LogArea, "SNAIL_STOP", GetStatus());
    }

    /// <summary>
    /// Moves queued payloads onto the TCP stream, packing as many frames as fit into one buffer per
    /// send; when the queue stays empty for ServerKeepaliveInterval it sends a zero-length frame
    /// instead.
    /// </summary>
    private static async Task SocketSendLoop(string g, Socket tcp, ChannelReader<byte[]> queue, CancellationToken ct)
    {
        byte[] batch = new byte[65536];
        long n = 0;
        byte[]? next = null;

        while (!ct.IsCancellationRequested)
        {
            next = null;
            if (!queue.TryRead(out next))
            {
                try
                {
                    using CancellationTokenSource wait = CancellationTokenSource.CreateLinkedTokenSource(ct);
                    // After 15 idle seconds the linked token fires; that cancellation is caught
                    // below because ct itself is live, leaving next null so a keepalive goes out.
                    // WaitToReadAsync returning false means Stop completed the writer.
                    wait.CancelAfter(ServerKeepaliveInterval);
                    if (!await queue.WaitToReadAsync(wait.Token))
                        break;
                    queue.TryRead(out next);
                }
                catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                {
                }

                if (next == null)
                {
                    // The keepalive is only a zero length prefix; SocketReadLoop likewise consumes
                    // incoming zero-length frames without forwarding anything.
                    await SendAll(tcp, [0, 0], 2, ct);
                    Interlocked.Increment(ref keepalives_sent);
                    continue;
                }
            }

            int pos = 0;
            int batch_n = 0;
            while (next != null)
            {
                int n2 = next.Length;
                // Payloads are at most 2048 bytes, so the ushort length never truncates.
                BinaryPrimitives.WriteUInt16BigEndian(batch.AsSpan(pos), (ushort)n2);
                Buffer.BlockCopy(next, 0, batch, pos + 2, n2);
                pos += 2 + n2;
                batch_n++;

                Interlocked.Add(ref bytes_to_server, n2);
                if (++n <= 3)
                    SessionLogger.WriteInfo(g, LogArea, "SNAIL_DBG", $"tcp_out#{n} len={n2}");

                next = null;
                // Packing stops when the space left could not hold a maximum-size frame of 2050
                // bytes; 65536 bytes thus always takes at least 31 full frames, since 31 × 2050 =
                // 63550 leaves 1986 free.
                if (batch.Length - pos < 2 + MaxPayloadSize || !queue.TryRead(out next))
                    break;
            }

            await SendAll(tcp, batch, pos, ct);
            Interlocked.Add(ref frames_to_server, batch_n);
        }
    }

    /// <summary>
    /// Reassembles length-prefixed frames from the TCP stream and sends each non-empty payload as
    /// one datagram; it throws on peer close or an oversized length, which ends the session in
    /// Server2Client.
    /// </summary>
    private static async Task SocketReadLoop(string g, Socket tcp, Socket u, CancellationToken ct)
    {
        // 262144 bytes; after each pass at most one incomplete frame, under 2050 bytes, stays
        // buffered, so the receive below always has room.
        byte[] read_buff = new byte[MaxPayloadSize * 128];
        int read_len = 0;
        long packets = 0;

        while (!ct.IsCancellationRequested)
        {
            int received = await tcp.ReceiveAsync(read_buff.AsMemory(read_len), SocketFlags.None, ct);
            if (received <= 0)
                throw new IOException("tcp receive closed by peer");

            read_len += received;

            int offset = 0;
            while (read_len - offset >= 2)
            {
                ushort msg_len = BinaryPrimitives.ReadUInt16BigEndian(read_buff.AsSpan(offset));
                if (msg_len > MaxPayloadSize)
                    throw new InvalidDataException("server msg len too big: " + msg_len);

                // Example: with read_len 4 and bytes 00 03 aa bb, the header asks for 3 bytes but
                // only 2 follow, so parsing stops and those 4 bytes wait for the next receive.
                if (read_len - offset - 2 < msg_len)
                    break;

                if (msg_len > 0)
                {
                    Interlocked.Increment(ref frames_from_server);
                    Interlocked.Add(ref bytes_from_server, msg_len);

                    EndPoint? ep = endpoint_creator;
                    if (ep != null)
                    {
                        // Sends straight from the receive buffer; a failed send counts as a
                        // discard and does not end the session.
                        try { u.SendTo(read_buff, offset + 2, msg_len, SocketFlags.None, ep); Interlocked.Increment(ref udp_send); }
                        catch { Interlocked.Increment(ref udp_discard); }
                    }

                    if (++packets <= 3)
                        SessionLogger.WriteInfo(g, LogArea, "SNAIL_DBG", $"udp_out#{packets} len={msg_len}");
                }

                offset += 2 + msg_len;
            }

            if (offset > 0)
            {
                // Moves the unparsed tail to the front so the next pass starts parsing at offset
                // 0.
                Buffer.BlockCopy(read_buff, offset, read_buff, 0, read_len - offset);
                read_len -= offset;
            }
        }
    }

    private static readonly TimeSpan ServerKeepaliveInterval = TimeSpan.FromSeconds(15);
    /// <summary>
    /// Volatile because the supervisor writes it while GetStatus may read it from another thread.
    /// </summary>
    private static volatile string last_error = string.Empty;

    /// <summary>
    /// Loops because SendAsync may accept fewer bytes than asked; a zero return is treated as a
    /// closed connection and thrown as IOException, ending the session like a read failure.
    /// </summary>
    private static async Task SendAll(Socket socket, byte[] buffer, int length, CancellationToken ct)
    {
        int sent = 0;
        while (sent < length)
        {
            int n = await socket.SendAsync(buffer.AsMemory(sent, length - sent), SocketFlags.None, ct);
            if (n <= 0)
                throw new IOException("tcp send closed");
            sent += n;
        }
    }
}
