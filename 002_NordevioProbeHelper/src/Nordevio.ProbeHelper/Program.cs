using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Nordevio.ProbeHelper;

/// <summary>
/// Вспомогательный процесс клиента. Без аргументов: цикл проб — по строке
/// «host:port» на stdin, UDP-эхо с nonce, одна строка ответа на stdout
/// («OK &lt;ms&gt;» или «FAIL &lt;причина&gt;»). Конец stdin завершает процесс.
/// «--relay &lt;имя таблицы NAT&gt;» (NatRelay) и «--site домен...» (ProxyController): поднимают RelayProxy или SiteProxy,
/// пишут одну строку «PORT n» и работают, пока клиент не завершит процесс.
/// </summary>
internal static class Program
{
    private const int ProbeTimeoutMs = 1000;

    private static async Task<int> Main(string[] args)
    {
        if (args.Length > 0 && args[0] is "--relay" or "--site")
        {
            int port;
            if (args[0] == "--relay")
            {
                var relay = new RelayProxy(MemoryMappedFile.OpenExisting(args[1]).CreateViewAccessor());
                relay.Start();
                port = relay.Port;
            }
            else
            {
                var site = new SiteProxy(args.Skip(1));
                site.Start();
                port = site.Port;
            }
            Console.Out.WriteLine("PORT " + port);
            Console.Out.Flush();
            await Task.Delay(Timeout.Infinite);
        }
        using var input = new StreamReader(Console.OpenStandardInput(), Encoding.ASCII);
        using var output = new StreamWriter(Console.OpenStandardOutput(), Encoding.ASCII) { AutoFlush = true };
        string? line;
        while ((line = await input.ReadLineAsync()) != null)
        {
            await output.WriteLineAsync(await ProbeAsync(line.Trim()));
        }
        return 0;
    }

    private static async Task<string> ProbeAsync(string request)
    {
        int colon = request.LastIndexOf(':');
        if (colon <= 0 || !int.TryParse(request.AsSpan(colon + 1), out int port) || port is < 1 or > 65535)
            return "FAIL bad-request";
        string host = request[..colon].Trim('[', ']');
        try
        {
            using var cts = new CancellationTokenSource(ProbeTimeoutMs);
            if (!IPAddress.TryParse(host, out var address))
            {
                var addresses = await Dns.GetHostAddressesAsync(host, cts.Token);
                address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.FirstOrDefault();
                if (address == null) return "FAIL unresolved";
            }
            using var client = new UdpClient(address.AddressFamily);
            client.Connect(address, port);
            var nonce = Encoding.ASCII.GetBytes("NDV" + Guid.NewGuid().ToString("N")[..12]);
            var timer = Stopwatch.StartNew();
            await client.SendAsync(nonce, cts.Token);
            while (true)
            {
                var response = await client.ReceiveAsync(cts.Token);
                if (response.Buffer.AsSpan().SequenceEqual(nonce))
                    return "OK " + Math.Max(1, timer.ElapsedMilliseconds);
            }
        }
        catch (OperationCanceledException)
        {
            return "FAIL timeout";
        }
        catch (Exception ex)
        {
            return "FAIL " + ex.GetType().Name;
        }
    }
}
