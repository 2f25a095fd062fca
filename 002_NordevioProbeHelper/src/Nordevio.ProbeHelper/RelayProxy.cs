using System;
using System.IO.MemoryMappedFiles;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Nordevio.ProbeHelper;

/// <summary>
/// Ретранслятор: принимает входящий сокет и по его remote-порту читает из общей
/// таблицы NAT порт апстрима. Затем соединяется с апстримом с локального порта
/// из пула 30000–39999 и перекачивает данные в обе стороны.
/// </summary>
internal sealed class RelayProxy
{
    /// <summary>
    /// The pool spans 10000 ports, 30000 to 39999 inclusive; NextLocalPort wraps within it.
    /// </summary>
    internal const int PortPoolStart = 30000;
    internal const int PortPoolEnd = 39999;
    private const int ConnectTimeoutMs = 10000;
    private const int BufferSize = 65536;

    private readonly MemoryMappedViewAccessor _nat;
    private TcpListener _listener = null!;
    private volatile bool _stopped;
    /// <summary>
    /// Starts one below the pool so that the first Interlocked.Increment yields PortPoolStart.
    /// </summary>
    private int _nextPort = PortPoolStart - 1;

    public RelayProxy(MemoryMappedViewAccessor nat) => _nat = nat;

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public void Start()
    {
        _listener = new TcpListener(IPAddress.Any, 0);
        // Backlog of 512 pending connections.
        _listener.Start(512);
        _ = Task.Run(AcceptLoopAsync);
    }

    public void Stop()
    {
        _stopped = true;
        try { _listener?.Stop(); } catch { }
    }

    private async Task AcceptLoopAsync()
    {
        while (!_stopped)
        {
            Socket client;
            try { client = await _listener.AcceptSocketAsync(); }
            catch
            {
                // A failing accept after Stop ends the loop; any other failure waits briefly so
                // the loop does not spin.
                if (_stopped) break;
                await Task.Delay(50);
                continue;
            }
            _ = Task.Run(() => HandleAsync(client));
        }
    }

    private async Task HandleAsync(Socket client)
    {
        Socket? server = null;
        try
        {
            client.NoDelay = true;
            if (client.RemoteEndPoint is not IPEndPoint remote) return;
            // The NAT table holds one UInt16 per remote port, so the offset is port * 2; remote
            // port 50000 reads offset 100000. A zero entry means no mapping and the connection is
            // dropped.
            ushort natPort = _nat.ReadUInt16((long)remote.Port * 2);
            if (natPort == 0) return;
            server = await ConnectUpstreamAsync(remote.Address, natPort);
            if (server == null) return;
            // The streams do not own the sockets; both sockets are disposed only in finally.
            using var clientStream = new NetworkStream(client, false);
            using var serverStream = new NetworkStream(server, false);
            await Task.WhenAll(
                PumpAsync(clientStream, server, serverStream),
                PumpAsync(serverStream, client, clientStream));
        }
        catch { }
        finally
        {
            try { client.Dispose(); } catch { }
            try { server?.Dispose(); } catch { }
        }
    }

    private static async Task PumpAsync(NetworkStream from, Socket toSocket, NetworkStream to)
    {
        var buffer = new byte[BufferSize];
        try
        {
            while (true)
            {
                int n = await from.ReadAsync(buffer);
                if (n <= 0) break;
                await to.WriteAsync(buffer.AsMemory(0, n));
            }
        }
        catch { }
        // Half-close: the peer sees end of stream while the opposite direction keeps flowing.
        try { toSocket.Shutdown(SocketShutdown.Send); } catch { }
    }

    private async Task<Socket?> ConnectUpstreamAsync(IPAddress address, int port)
    {
        // Only a failed bind moves on to the next pool port, at most 64 times; a failed connect
        // ends the attempt.
        for (int attempt = 0; attempt < 64 && !_stopped; attempt++)
        {
            int localPort = NextLocalPort();
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
            {
                NoDelay = true,
            };
            try
            {
                // ReuseAddress lets a pool port be bound again while an earlier connection on it
                // is still closing.
                socket.SetSocketOption(
                    SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(new IPEndPoint(IPAddress.Any, localPort));
            }
            catch (SocketException)
            {
                socket.Dispose();
                continue;                                      // порт занят → следующий
            }
            try
            {
                using var cts = new CancellationTokenSource(ConnectTimeoutMs);
                await socket.ConnectAsync(new IPEndPoint(address, port), cts.Token);
                return socket;
            }
            catch
            {
                socket.Dispose();
                return null;                                   // апстрим мёртв — не спамить новыми портами
            }
        }
        return null;
    }

    private int NextLocalPort()
    {
        int raw = Interlocked.Increment(ref _nextPort);
        // The uint cast keeps the remainder non-negative even after the counter wraps past
        // int.MaxValue; raw 40000 gives 30000.
        return PortPoolStart + (int)((uint)(raw - PortPoolStart) % (PortPoolEnd - PortPoolStart + 1));
    }
}
