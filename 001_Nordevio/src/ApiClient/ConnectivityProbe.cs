using System.Buffers.Binary;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Resources;
using Tunnel;

namespace ApiClient
{
    /// <summary>The console route's probe endpoint (UDP echo at the server's probe host), its state and shared helpers.</summary>
    public static partial class ConnectivityProbe
    {
        private const string LogSource = "console";
        private const int txWindow = 32768;
        private static readonly string[] FallbackHosts = { "1.1.1.1", "8.8.8.8" };

        private static volatile IPAddress? proxyAddress;
        private static int ListenPort;
        private static volatile bool running;
        private static volatile bool isPaused;
        private static int pendingSends;
        private static long probesOk, probesFailed;
        private static long? lastLatencyMs;

        public static string? Version { get; private set; }

        public static bool IsRunning => running;

        public static void SetProxyEndpoint(string? host, int? port)
        {
            var address = (string.IsNullOrWhiteSpace(host) ? StringTable.DefaultProbeHost() : host).Split('/')[0].Trim();
            proxyAddress = IPAddress.TryParse(address, out var parsed) ? parsed : null;
            ListenPort = port ?? 29999;
            Interlocked.Exchange(ref pendingSends, 0);
            running = true;
        }

        public static void Stop2()
        {
            running = false;
            isPaused = false;
            proxyAddress = null;
        }

        public static Task<long?> PollStatsAsync(CancellationToken cancellation) => MeasureLatencyAsync(cancellation);

        public static void RecordProbeResult(bool alive, long? latencyMs)
        {
            Interlocked.Increment(ref alive ? ref probesOk : ref probesFailed);
            if (latencyMs.HasValue) lastLatencyMs = latencyMs;
        }

        /// <summary>Bytes sent and received on the tunnel adapter since it came up.</summary>
        public static bool TryGetInterfaceBytes(out long bytesSent, out long bytesReceived)
        {
            bytesSent = bytesReceived = 0;
            try
            {
                var adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                    n.Name.Contains(StringTable.NativeAdapterName(), StringComparison.OrdinalIgnoreCase)
                    || n.Description.Contains(StringTable.NativeAdapterName(), StringComparison.OrdinalIgnoreCase));
                if (adapter == null) return false;
                var stats = adapter.GetIPStatistics();
                (bytesSent, bytesReceived) = (stats.BytesSent, stats.BytesReceived);
                return true;
            }
            catch { return false; }
        }

        private static async Task SendQueryAsync(TunnelSettings tunnel, string label, CancellationToken cancellation, bool healthcheck)
        {
            isPaused = healthcheck;
            await ProbeMtuAsync(tunnel.TraceId, label, cancellation);
            await RunStunBindingAsync(tunnel.TraceId, label, cancellation);
            await WaitForHostAsync(tunnel.TraceId, cancellation);
        }

        private static Socket CreateBoundSocket(SocketType type, ProtocolType protocol)
        {
            var socket = new Socket(AddressFamily.InterNetwork, type, protocol);
            socket.Bind(new IPEndPoint(IPAddress.Any, 0));
            return socket;
        }

        private static async Task<IPEndPoint?> ResolveEndpointAsync(string host, int port)
        {
            try
            {
                var address = (await Dns.GetHostAddressesAsync(host).ConfigureAwait(false))
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                return address == null ? null : new IPEndPoint(address, port);
            }
            catch { return null; }
        }

        /// <summary>STUN binding success: (XOR-)MAPPED-ADDRESS for IPv4, transaction id of the request.</summary>
        private static bool TryParseDiscoveryReply(byte[] reply, int length, byte[] request, out uint mappedAddress, out int mappedPort)
        {
            mappedAddress = 0;
            mappedPort = 0;
            if (length < 20 || reply[0] != 0x01 || reply[1] != 0x01 || !reply.AsSpan(4, 16).SequenceEqual(request.AsSpan(4, 16))) return false;
            int end = Math.Min(length, 20 + BinaryPrimitives.ReadUInt16BigEndian(reply.AsSpan(2)));
            for (int pos = 20; pos + 4 <= end;)
            {
                int type = BinaryPrimitives.ReadUInt16BigEndian(reply.AsSpan(pos));
                int size = BinaryPrimitives.ReadUInt16BigEndian(reply.AsSpan(pos + 2));
                if (pos + 4 + size > end) break;
                if ((type == 0x0020 || type == 0x0001) && size >= 8 && reply[pos + 5] == 0x01)
                {
                    mappedPort = BinaryPrimitives.ReadUInt16BigEndian(reply.AsSpan(pos + 6));
                    mappedAddress = BinaryPrimitives.ReadUInt32BigEndian(reply.AsSpan(pos + 8));
                    if (type == 0x0020)
                    {
                        mappedPort ^= 0x2112;
                        mappedAddress ^= 0x2112A442;
                    }
                    return true;
                }
                pos += 4 + ((size + 3) & ~3);
            }
            return false;
        }

        private static uint ToUInt32Address(IPAddress address)
            => BinaryPrimitives.ReadUInt32BigEndian(address.MapToIPv4().GetAddressBytes());

        /// <summary>An address for the log: the first two octets kept, the rest masked.</summary>
        private static string FormatAddress(uint address) => $"{address >> 24}.{(address >> 16) & 0xFF}.x.x";

        private static int ParsePort(string? endpoint)
        {
            int colon = endpoint?.LastIndexOf(':') ?? -1;
            return colon >= 0 && int.TryParse(endpoint.AsSpan(colon + 1), out int port) ? port : 0;
        }

        private static string Truncate(string text, int max) => text.Length <= max ? text : text[..max];

        private static string RunProcess(string commandLine)
        {
            try
            {
                int space = commandLine.IndexOf(' ');
                var info = new ProcessStartInfo(space < 0 ? commandLine : commandLine[..space], space < 0 ? string.Empty : commandLine[(space + 1)..])
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                };
                using var process = Process.Start(info)!;
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit(10000);
                return output;
            }
            catch (Exception ex) { return "error=" + ex.GetType().Name; }
        }

        private static bool? GetInterfaceForwardingState(int ifIndex)
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Select(n => n.GetIPProperties().GetIPv4Properties())
                    .FirstOrDefault(p => p?.Index == ifIndex)?.IsForwardingEnabled;
            }
            catch { return null; }
        }

        /// <summary>IPv4 gateways of the interfaces that are up: the neighbours worth naming in the log.</summary>
        private static HashSet<string> GetArpEntries()
            => NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().GatewayAddresses)
                .Where(g => g.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(g => g.Address.ToString())
                .ToHashSet();

        private static string GetAdapterStatsText()
            => TryGetInterfaceBytes(out long sent, out long received)
                ? $"ok={Interlocked.Read(ref probesOk)} fail={Interlocked.Read(ref probesFailed)} last={lastLatencyMs} tx={sent} rx={received}"
                : $"ok={Interlocked.Read(ref probesOk)} fail={Interlocked.Read(ref probesFailed)} last={lastLatencyMs} adapter=none";

        private static void RecordBytes(ClientWriter sink, int count, bool upstream)
            => Interlocked.Add(ref upstream ? ref sink.BytesUp : ref sink.BytesDown, count);
    }

    /// <summary>Byte counts of one relayed console connection.</summary>
    public sealed class ClientWriter
    {
        public long BytesUp;
        public long BytesDown;
    }

    /// <summary>Count of the machine's open TCP connections.</summary>
    public static class TickSource
    {
        public static uint GetValue() => (uint)IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Length;
    }
}
