using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Nordevio.Tests;

public class ProbeHelperTests
{
    internal static Process StartHelper(params string[] args)
    {
        var dll = Path.Combine(AppContext.BaseDirectory, "NordevioProbeHelper.dll");
        var host = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";
        var info = new ProcessStartInfo(host, $"\"{dll}\" " + string.Join(" ", args))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
            StandardInputEncoding = Encoding.ASCII,
            StandardOutputEncoding = Encoding.ASCII,
        };
        return Process.Start(info)!;
    }

    static async Task<string?> AskAsync(Process helper, string line)
    {
        await helper.StandardInput.WriteLineAsync(line);
        await helper.StandardInput.FlushAsync();
        return await helper.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Helper_answers_udp_echo_with_latency_then_failures_and_keeps_answering()
    {
        using var echo = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        int port = ((IPEndPoint)echo.Client.LocalEndPoint!).Port;
        using var stop = new CancellationTokenSource();
        // On its own thread: the helper waits only a second for the echo, even while the thread pool is busy.
        _ = Task.Factory.StartNew(() =>
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (!stop.IsCancellationRequested)
                echo.Send(echo.Receive(ref from), from);
        }, TaskCreationOptions.LongRunning);
        using var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        int silentPort = ((IPEndPoint)silent.Client.LocalEndPoint!).Port;

        using var helper = StartHelper();
        try
        {
            var ok = await AskAsync(helper, $"127.0.0.1:{port}");
            var parts = ok!.Split(' ');
            Assert.Equal("OK", parts[0]);
            Assert.True(long.Parse(parts[1]) >= 1);

            Assert.NotEqual("OK", (await AskAsync(helper, $"127.0.0.1:{silentPort}"))!.Split(' ')[0]);
            Assert.NotEqual("OK", (await AskAsync(helper, "127.0.0.1"))!.Split(' ')[0]);
            Assert.StartsWith("OK ", await AskAsync(helper, $"127.0.0.1:{port}"));

            helper.StandardInput.Close();
            Assert.True(helper.WaitForExit(10000));
        }
        finally
        {
            stop.Cancel();
            if (!helper.HasExited) helper.Kill();
        }
    }
}
