/*
 * Runs network diagnostics for the tunnel client and copies relay traffic in one direction.
 * ProbeMtuAsync and MeasureLatencyAsync send UDP datagrams to proxyAddress on ListenPort and count
 * a probe as good only when the exact bytes come back. MeasureLatencyAsync then falls back to
 * timed TCP connects to FallbackHosts. RunStunBindingAsync asks three STUN servers, all from one
 * socket, for the socket's mapped address and stores a verdict in ConnectivityProbe.Version. Each
 * wait uses a linked token with a fixed timeout, so a timeout is told apart from caller
 * cancellation, which the two public probes rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace ApiClient
{
    public static partial class ConnectivityProbe
    {
        /// <summary>
        /// Sends datagrams of rising sizes to the proxy and logs which sizes were echoed intact and
        /// which were not; logs and returns early when no proxy address is known.
        /// </summary>
        public static async Task ProbeMtuAsync(string target, string label, CancellationToken cancellation)
        {
            // Reading the field once means the null check and Connect below see the same value
            // even if the field is changed meanwhile.
            var address = proxyAddress;
            if (address == null)
            {
                Tunnel.SessionLogger.WriteInfo(target, Resources.StringTable.aum(), Resources.StringTable.BNU(), Resources.StringTable.BNm() + label + Resources.StringTable.BNu());
                return;
            }
            var successSizes = new List<int>();
            var failedSizes = new List<int>();
            try
            {
                using var socket = CreateBoundSocket(SocketType.Dgram, ProtocolType.Udp);
                // A connected UDP socket only delivers datagrams from this endpoint, so stray
                // traffic cannot be taken for an echo.
                socket.Connect(address, ListenPort);
                // Each size is tried once and on its own, so a lost 1252-byte probe still lets
                // 1372 and 1472 be tested.
                int[] sizes = { 100, 600, 1000, 1200, 1252, 1372, 1472 };
                for (int index = 0; index < sizes.Length; index++)
                {
                    int payloadSize = sizes[index];
                    cancellation.ThrowIfCancellationRequested();
                    var payload = new byte[payloadSize];
                    // Random content keeps a late echo of an earlier, smaller probe from matching
                    // this one.
                    Random.Shared.NextBytes(payload);
                    bool received = false;
                    try
                    {
                        await socket.SendAsync((ReadOnlyMemory<byte>)payload, SocketFlags.None, cancellation).ConfigureAwait(false);
                        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
                        // Each size gets 1200 ms; a timeout here is swallowed as a failed size,
                        // while caller cancellation escapes and is rethrown. Seven lost sizes take
                        // about 8.4 s.
                        linkedCts.CancelAfter(1200);
                        // The 64 spare bytes let an oversized reply arrive whole, so it fails the
                        // length check instead of being cut to a false match.
                        var receiveBuffer = new byte[payloadSize + 64];
                        int bytesReceived = await socket.ReceiveAsync((Memory<byte>)receiveBuffer, SocketFlags.None, linkedCts.Token).ConfigureAwait(false);
                        received = bytesReceived == payloadSize && receiveBuffer.AsSpan(0, bytesReceived).SequenceEqual(payload);
                    }
                    catch (OperationCanceledException) when (!cancellation.IsCancellationRequested) { }
                    catch (SocketException) { }
                    (received ? successSizes : failedSizes).Add(payloadSize);
                }
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                // Errors outside the per-size handling, such as a failed Connect, end the probe
                // with no size summary.
                Tunnel.SessionLogger.WriteServerInfo(target, Resources.StringTable.aum(), Resources.StringTable.BNV(), Resources.StringTable.BNm() + label + Resources.StringTable.TextAt7070() + ex.GetType().Name);
                return;
            }
            Tunnel.SessionLogger.WriteInfo(target, Resources.StringTable.aum(), Resources.StringTable.BNU(), Resources.StringTable.BNm() + label + Resources.StringTable.BNv() + string.Join(Resources.StringTable.atu(), successSizes) + Resources.StringTable.BNW() + string.Join(Resources.StringTable.atu(), failedSizes) + Resources.StringTable.aVu());
        }
        /// <summary>
        /// Sends a binding request to each server, collects one status message per server,
        /// classifies the mapped addresses and stores the result in ConnectivityProbe.Version.
        /// </summary>
        public static async Task RunStunBindingAsync(string logTarget, string label, CancellationToken cancellation)
        {
            var servers = new[] {
                (name: Resources.StringTable.BNw(), host: Resources.StringTable.BNX(), port: 19302),
                (name: Resources.StringTable.BNx(), host: Resources.StringTable.BNY(), port: 19302),
                (name: Resources.StringTable.BNy(), host: Resources.StringTable.BNZ(), port: 3478),
            };
            var messages = new List<string>();
            var routes = new List<(uint, int)>();
            try
            {
                using var socket = CreateBoundSocket(SocketType.Dgram, ProtocolType.Udp);
                // All servers are queried from this one socket, so their answers describe the same
                // local port, which is reported at the end.
                var localEndPoint = (IPEndPoint)socket.LocalEndPoint;
                foreach (var (name, host, port) in servers)
                {
                    var serverName = name;
                    cancellation.ThrowIfCancellationRequested();
                    // An unresolved server gets its own message and is skipped without any send.
                    var resolvedServer = await ResolveEndpointAsync(host, port).ConfigureAwait(false);
                    if (resolvedServer == null)
                    {
                        messages.Add(serverName + Resources.StringTable.BNz());
                        continue;
                    }
                    // STUN Binding Request header: message type, zero attribute length, the fixed
                    // magic cookie, then a random 12-byte transaction ID filled in below.
                    var request = new byte[20];
                    request[0] = 0x00; request[1] = 0x01; request[2] = 0x00; request[3] = 0x00;
                    request[4] = 0x21; request[5] = 0x12; request[6] = 0xA4; request[7] = 0x42;
                    Random.Shared.NextBytes(request.AsSpan(8, 12));
                    bool gotResponse = false;
                    int attempt = 0;
                    // At most two sends per server; a reply that fails parsing still uses up an
                    // attempt.
                    while (attempt < 2 && !gotResponse)
                    {
                        // Restarted on each attempt, so the reported time covers only the attempt
                        // that succeeded.
                        var stopwatch = Stopwatch.StartNew();
                        try
                        {
                            await socket.SendToAsync((ReadOnlyMemory<byte>)request, SocketFlags.None, resolvedServer, cancellation).ConfigureAwait(false);
                            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
                            linkedCts.CancelAfter(1500);
                            var responseBuffer = new byte[600];
                            // Replies are accepted from any source; TryParseDiscoveryReply is
                            // given the request to judge the reply.
                            var result = await socket.ReceiveFromAsync((Memory<byte>)responseBuffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0), linkedCts.Token).ConfigureAwait(false);
                            if (TryParseDiscoveryReply(responseBuffer, result.ReceivedBytes, request, out uint mappedAddress, out int mappedPort))
                            {
                                routes.Add((mappedAddress, mappedPort));
                                var message = serverName + Resources.StringTable.BNO() + stopwatch.ElapsedMilliseconds + Resources.StringTable.BnA() + FormatAddress(mappedAddress) + Resources.StringTable.TextAt12773() + mappedPort;
                                messages.Add(message);
                                gotResponse = true;
                            }
                        }
                        catch (OperationCanceledException) when (!cancellation.IsCancellationRequested) { }
                        catch (SocketException ex)
                        {
                            // A socket error records its code and ends the retries for this server
                            // at once.
                            messages.Add(serverName + Resources.StringTable.BNp() + (int)ex.SocketErrorCode);
                            break;
                        }
                        attempt++;
                    }
                    // Adds a no-reply message only when this server has no message yet, so a
                    // socket-error entry is not doubled.
                    if (!gotResponse && !messages.Any(entry => entry.StartsWith(serverName))) messages.Add(serverName + Resources.StringTable.Bna());
                }
                string res = routes.Count == 0 ? Resources.StringTable.BnB()
                    : routes.Count == 1 ? Resources.StringTable.Bnb()
                    : routes.All(route => route.Item1 == routes[0].Item1 && route.Item2 == routes[0].Item2) ? Resources.StringTable.Bnc() : Resources.StringTable.BnC();
                ConnectivityProbe.Version = res + Resources.StringTable.LoadString5207() + routes.Count + Resources.StringTable.BnD() + localEndPoint.Port;
                Tunnel.SessionLogger.WriteInfo(logTarget, Resources.StringTable.aum(), Resources.StringTable.Bnd(), Resources.StringTable.BNm() + label + Resources.StringTable.TextAt7070() + ConnectivityProbe.Version + Resources.StringTable.TextAt7070() + string.Join(Resources.StringTable.TextAt7070(), messages));
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex) { ConnectivityProbe.Version = Resources.StringTable.BnE() + ex.GetType().Name; Tunnel.SessionLogger.WriteServerInfo(logTarget, Resources.StringTable.aum(), Resources.StringTable.Bne(), Resources.StringTable.BNm() + label + Resources.StringTable.TextAt7070() + ex.GetType().Name + Resources.StringTable.TextAt13138() + ex.Message); }
        }
        /// <summary>
        /// Returns a round-trip time in milliseconds from a UDP echo to the proxy, else the first
        /// successful TCP connect time to a fallback host, else null.
        /// </summary>
        private static async Task<long?> MeasureLatencyAsync(CancellationToken cancellation)
        {
            if (proxyAddress != null)
            {
                try
                {
                    using var socket = CreateBoundSocket(SocketType.Dgram, ProtocolType.Udp);
                    using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
                    // One 1500 ms budget covers the send and the receive together.
                    linkedCts.CancelAfter(TimeSpan.FromMilliseconds(1500));
                    socket.Connect(proxyAddress, ListenPort);
                    var probeBytes = Encoding.ASCII.GetBytes(Resources.StringTable.BnF() + Guid.NewGuid().ToString(Resources.StringTable.atA()));
                    var receiveBuffer = new byte[probeBytes.Length + 64];
                    var stopwatch = Stopwatch.StartNew();
                    await socket.SendAsync((ReadOnlyMemory<byte>)probeBytes, SocketFlags.None, linkedCts.Token).ConfigureAwait(false);
                    int bytesReceived = await socket.ReceiveAsync((Memory<byte>)receiveBuffer, SocketFlags.None, linkedCts.Token).ConfigureAwait(false);
                    // A short or mismatched echo is not an error; it falls through to the TCP
                    // fallback hosts.
                    if (bytesReceived == probeBytes.Length && receiveBuffer.AsSpan(0, bytesReceived).SequenceEqual(probeBytes)) return stopwatch.ElapsedMilliseconds;
                }
                catch (Exception error)
                {
                    // The shared counter caps failure logging at six entries across both paths and
                    // all calls; later failures are silent.
                    if (Interlocked.Increment(ref pendingSends) <= 6) Tunnel.SessionLogger.WriteServerInfo(LogSource, Resources.StringTable.aUV(), Resources.StringTable.Bnf(), Resources.StringTable.BnG() + (error is SocketException ex ? Resources.StringTable.Bng() + ((int)ex.SocketErrorCode) : error.GetType().Name) + Resources.StringTable.TextAt7070() + GetAdapterStatsText());
                }
            }
            // Hosts are tried in order and the first connect that completes gives the result;
            // caller cancellation caught above is seen on the first loop check and ends the
            // search.
            foreach (var host in FallbackHosts)
            {
                string currentHost = host;
                // Stops trying hosts once the probe is no longer running or the caller has
                // cancelled.
                if (!running || cancellation.IsCancellationRequested) break;
                try
                {
                    using var socket = CreateBoundSocket(SocketType.Stream, ProtocolType.Tcp);
                    using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
                    // Each host gets 1000 ms, so a list of three unreachable hosts costs about
                    // three seconds.
                    linkedCts.CancelAfter(TimeSpan.FromMilliseconds(1000));
                    var stopwatch = Stopwatch.StartNew();
                    // Entries must be literal IP addresses; a bad entry throws inside the try and
                    // is logged like a failed connect.
                    await socket.ConnectAsync((EndPoint)new IPEndPoint(IPAddress.Parse(currentHost), 443), linkedCts.Token).ConfigureAwait(false);
                    return stopwatch.ElapsedMilliseconds;
                }
                catch (Exception error)
                {
                    if (Interlocked.Increment(ref pendingSends) <= 6) Tunnel.SessionLogger.WriteServerInfo(LogSource, Resources.StringTable.aUV(), Resources.StringTable.Bnf(), Resources.StringTable.BgY() + currentHost + Resources.StringTable.TextAt7070() + (error is SocketException ex ? Resources.StringTable.Bng() + ((int)ex.SocketErrorCode) : error.GetType().Name) + Resources.StringTable.TextAt7070() + GetAdapterStatsText());
                }
            }
            return null;
        }
        /// <summary>
        /// Copies readStream into writeStream until end of stream, error or cancellation, counting
        /// forwarded bytes through RecordBytes, then half-closes the given socket.
        /// </summary>
        private static async Task RelayStreamAsync(System.Net.Sockets.NetworkStream readStream, System.Net.Sockets.NetworkStream writeStream, System.Net.Sockets.Socket socket, CancellationToken cancellation, ClientWriter sink)
        {
            // A 32 KB buffer is reused for every read, and each write finishes before the next
            // read overwrites it.
            var buffer = new byte[32768];
            try
            {
                int bytesRead;
                // A read of zero bytes means the source has closed its side, which ends the loop
                // normally.
                while ((bytesRead = await readStream.ReadAsync((Memory<byte>)buffer, cancellation).ConfigureAwait(false)) > 0)
                {
                    await writeStream.WriteAsync((ReadOnlyMemory<byte>)buffer.AsMemory(0, bytesRead), cancellation).ConfigureAwait(false);
                    // Bytes are counted only after the write succeeds, so the total reflects data
                    // actually forwarded.
                    RecordBytes(sink, bytesRead, false);
                }
            }
            catch { }
            // Shutting down only the send direction signals end of stream to the far side while
            // receiving can go on; errors are ignored because the socket may already be closed.
            try { socket.Shutdown(SocketShutdown.Send); } catch { }
        }
    }
}
