using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Nordevio.ProbeHelper;

/// <summary>
/// Режим «только домены»: HTTP-прокси на 127.0.0.1. Отдаёт PAC, который
/// направляет whitelist по PROXY к этому порту, остальной трафик — по запасному
/// маршруту. Туннелирует только разрешённые домены.
/// </summary>
internal sealed class SiteProxy
{
    private const int MaxHeaderBytes = 16 * 1024;
    private const int ConnectTimeoutMs = 10000;

    private readonly string[] _domains;
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);

    public SiteProxy(IEnumerable<string> domains)
    {
        // Entries are trimmed, lowercased and stripped of a leading dot, with empties and
        // duplicates dropped, so ".Example.com " becomes "example.com".
        _domains = domains
            .Select(d => d.Trim().TrimStart('.').ToLowerInvariant())
            .Where(d => d.Length > 0)
            .Distinct()
            .ToArray();
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public void Start()
    {
        _listener.Start();
        _ = AcceptLoopAsync();
    }

    public void Stop()
    {
        try { _listener.Stop(); } catch { }
    }

    private bool IsAllowed(string host)
    {
        host = host.TrimEnd('.').ToLowerInvariant();
        foreach (var d in _domains)
            if (host == d || host.EndsWith("." + d, StringComparison.Ordinal)) return true;
        return false;
    }

    private string BuildPac()
    {
        var sb = new StringBuilder();
        sb.Append("function FindProxyForURL(url, host) {\n  host = host.toLowerCase();\n  var d = [");
        sb.Append(string.Join(",", _domains.Select(d => "\"" + d + "\"")));
        sb.Append("];\n  for (var i = 0; i < d.length; i++) {\n");
        // Mirrors IsAllowed inside the PAC so the browser sends only whitelisted hosts here.
        sb.Append("    if (host === d[i] || host.substring(host.length - d[i].length - 1) === \".\" + d[i])\n");
        // Doubled braces are literal braces in the interpolated string; DIRECT is the browser's
        // choice if this proxy does not answer.
        sb.Append($"      return \"PROXY 127.0.0.1:{Port}; DIRECT\";\n  }}\n  return \"{PacServer.FallbackRoute()}\";\n}}\n");
        return sb.ToString();
    }

    private async Task AcceptLoopAsync()
    {
        while (true)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(); }
            catch { break; }
            client.NoDelay = true;
            _ = Task.Run(() => HandleAsync(client));
        }
    }

    private async Task HandleAsync(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                // Bytes read past the header belong to the body or tunnel and are forwarded
                // upstream before piping.
                var (header, leftover) = await ReadHeaderAsync(stream);
                if (header == null) return;
                string[] lines = header.Split("\r\n");
                string[] first = lines[0].Split(' ');
                // A request line needs method, target and version; anything shorter closes the
                // connection without a reply.
                if (first.Length < 3) return;
                string method = first[0], target = first[1];

                // StartsWith also accepts the PAC path with a query string.
                if (method == "GET" && target.StartsWith("/nordevio.pac", StringComparison.Ordinal))
                {
                    byte[] body = Encoding.ASCII.GetBytes(BuildPac());
                    byte[] head = Encoding.ASCII.GetBytes(
                        "HTTP/1.1 200 OK\r\nContent-Type: application/x-ns-proxy-autoconfig\r\n" +
                        $"Content-Length: {body.Length}\r\nCache-Control: no-store\r\nConnection: close\r\n\r\n");
                    await stream.WriteAsync(head);
                    await stream.WriteAsync(body);
                    return;
                }

                if (method == "CONNECT") // target = host:port
                {
                    // The last colon is used so that bracketed IPv6 literals such as "[::1]:443"
                    // split correctly; colon at index 0 means an empty host.
                    int colon = target.LastIndexOf(':');
                    if (colon <= 0 || !int.TryParse(target[(colon + 1)..], out int port)
                        || port <= 0 || port > 65535)
                    { await WriteStatusAsync(stream, "400 Bad Request"); return; }
                    string host = target[..colon].Trim('[', ']');
                    if (!IsAllowed(host)) { await WriteStatusAsync(stream, "403 Forbidden"); return; }
                    using TcpClient? upstream = await ConnectAsync(host, port);
                    if (upstream == null) { await WriteStatusAsync(stream, "502 Bad Gateway"); return; }
                    await stream.WriteAsync(Encoding.ASCII.GetBytes(
                        "HTTP/1.1 200 Connection Established\r\n\r\n"));
                    NetworkStream up = upstream.GetStream();
                    if (leftover.Length > 0) await up.WriteAsync(leftover);
                    await PipeAsync(stream, up);
                    return;
                }

                // Обычный HTTP через прокси: абсолютный URL в request-line.
                if (!Uri.TryCreate(target, UriKind.Absolute, out Uri? uri)
                    || uri.Scheme != Uri.UriSchemeHttp || !IsAllowed(uri.Host))
                { await WriteStatusAsync(stream, "403 Forbidden"); return; }

                using TcpClient? http = await ConnectAsync(uri.Host, uri.Port);
                if (http == null) { await WriteStatusAsync(stream, "502 Bad Gateway"); return; }
                var sb = new StringBuilder();
                // The absolute URL is rewritten to origin form (path and query) while the client's
                // HTTP version is kept.
                sb.Append(method).Append(' ').Append(uri.PathAndQuery).Append(' ').Append(first[2]).Append("\r\n");
                bool hasConnection = false;
                for (int i = 1; i < lines.Length; i++)
                {
                    string lineH = lines[i];
                    if (lineH.Length == 0) continue;
                    // Proxy-* headers are addressed to this proxy and are not passed upstream.
                    if (lineH.StartsWith("Proxy-", StringComparison.OrdinalIgnoreCase)) continue;
                    if (lineH.StartsWith("Connection:", StringComparison.OrdinalIgnoreCase))
                    { hasConnection = true; sb.Append("Connection: close\r\n"); continue; }
                    sb.Append(lineH).Append("\r\n");
                }
                if (!hasConnection) sb.Append("Connection: close\r\n");
                sb.Append("\r\n");
                NetworkStream upstreamStream = http.GetStream();
                await upstreamStream.WriteAsync(Encoding.ASCII.GetBytes(sb.ToString()));
                if (leftover.Length > 0) await upstreamStream.WriteAsync(leftover);
                await PipeAsync(stream, upstreamStream);
            }
            catch { }
        }
    }

    private static async Task<(string? Header, byte[] Leftover)> ReadHeaderAsync(NetworkStream stream)
    {
        var buffer = new byte[MaxHeaderBytes];
        int total = 0;
        // 15 seconds for the whole header, not per read.
        using var cts = new CancellationTokenSource(15000);
        // A header that does not end within 16 KiB returns null and the connection is closed
        // without a reply.
        while (total < buffer.Length)
        {
            int n = await stream.ReadAsync(buffer.AsMemory(total), cts.Token);
            if (n == 0) return (null, Array.Empty<byte>());
            total += n;
            // end indexes the CRLFCRLF; with total 100 and end 80 the header is bytes 0–79 and the
            // leftover is bytes 84–99.
            int end = IndexOfHeaderEnd(buffer, total);
            if (end >= 0)
                return (Encoding.ASCII.GetString(buffer, 0, end),
                    buffer.AsSpan(end + 4, total - end - 4).ToArray());
        }
        return (null, Array.Empty<byte>());
    }

    private static int IndexOfHeaderEnd(byte[] buf, int len)
    {
        for (int i = 0; i + 3 < len; i++)
            if (buf[i] == '\r' && buf[i + 1] == '\n' && buf[i + 2] == '\r' && buf[i + 3] == '\n')
                return i;
        return -1;
    }

    private static async Task<TcpClient?> ConnectAsync(string host, int port)
    {
        IPAddress[] addresses;
        try { addresses = await Dns.GetHostAddressesAsync(host); }
        catch { return null; }
        // IPv4 addresses are tried first; IPv6 gets only 3 seconds so an unreachable IPv6 route
        // fails fast.
        foreach (IPAddress address in addresses.OrderBy(a => a.AddressFamily == AddressFamily.InterNetwork ? 0 : 1))
        {
            var tcp = new TcpClient(address.AddressFamily) { NoDelay = true };
            try
            {
                using var cts = new CancellationTokenSource(
                    address.AddressFamily == AddressFamily.InterNetwork ? ConnectTimeoutMs : 3000);
                await tcp.ConnectAsync(address, port, cts.Token);
                tcp.Client.SetSocketOption(
                    SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                return tcp;
            }
            catch { tcp.Dispose(); }
        }
        return null;
    }

    private static async Task WriteStatusAsync(NetworkStream stream, string status)
        => await stream.WriteAsync(Encoding.ASCII.GetBytes(
            "HTTP/1.1 " + status + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));

    private static async Task PipeAsync(Stream a, Stream b)
    {
        Task up = CopyAsync(a, b), down = CopyAsync(b, a);
        await Task.WhenAll(up, down);
    }

    private static async Task CopyAsync(Stream from, Stream to)
    {
        var buf = new byte[32 * 1024];
        // Таймаут бездействия: зависший пир не держит сокет вечно.
        try
        {
            while (true)
            {
                // A fresh token per iteration makes ten minutes an idle limit per direction,
                // covering both the read and the write.
                using var cts = new CancellationTokenSource(TimeSpan.FromMinutes(10));
                int n = await from.ReadAsync(buf.AsMemory(), cts.Token);
                if (n == 0) break;
                await to.WriteAsync(buf.AsMemory(0, n), cts.Token);
            }
        }
        catch { }
        finally
        {
            // Half-close so the other side sees end of stream while the reverse copy continues.
            try { if (to is NetworkStream ns) ns.Socket.Shutdown(SocketShutdown.Send); }
            catch { }
        }
    }
}
