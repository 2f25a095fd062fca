/*
 * Runs a tunnel probe in a separate copy of the current executable and carries its result back as
 * JSON. The parent side, RunProbeAsync, stops any running tunnel, starts the child with redirected
 * standard streams, writes a ProbeRequest to its stdin and reads a ProbeResult line from its
 * stdout. The child side, RunStdinProbeAsync, reads that request, runs TunnelManager.RunProbeAsync
 * in its own process and prints the result. The nested ProbeRequest and ProbeResult classes are
 * the JSON contract shared by both sides. Every failure on the parent side becomes a ProbeResult
 * through CreateFailure.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;

namespace Tunnel;

public static class WireSockProbe
{
    public const string TestFlag = "--wg-test";

    /// <summary>
    /// Limits only how long the parent waits for the child to exit.
    /// </summary>
    private static readonly TimeSpan probeTimeout = TimeSpan.FromSeconds(60);

    /// <summary>
    /// Child entry point. The return value is the process exit code: 0 when a result was printed,
    /// even if the probe itself failed; 2 when the JSON is the literal null; and 3 on any
    /// exception, including malformed JSON.
    /// </summary>
    public static async Task<int> RunStdinProbeAsync()
    {
        try
        {
            var jsonPayload = await Console.In.ReadToEndAsync();
            var request = JsonSerializer.Deserialize<ProbeRequest>(jsonPayload);
            if (request == null)
            {
                return 2;
            }

            // The result goes out as a single JSON line, which is the shape the parent searches
            // stdout for.
            var result = await TunnelManager.RunProbeAsync(request.Keys, request.Connection, request.Server);
            Console.Out.WriteLine(JsonSerializer.Serialize(ProbeResult.FromProbeResult(result)));
            Console.Out.Flush();
            return 0;
        }
        catch
        {
            return 3;
        }
    }

    /// <summary>
    /// Parent side. When the executable path cannot be found, the probe runs in this process
    /// instead. Otherwise it is isolated in a child process, and this method returns a failure
    /// result rather than throwing.
    /// </summary>
    public static async Task<global::Tunnel.ProbeResult> RunProbeAsync(KeyPair keys, ConnectionConfig connection, RouteEntry server)
    {
        var executablePath = Environment.ProcessPath;
        if (string.IsNullOrWhiteSpace(executablePath) || !File.Exists(executablePath))
        {
            return await TunnelManager.RunProbeAsync(keys, connection, server);
        }

        // Any running tunnel is stopped before the child starts; errors here are swallowed so that
        // the probe still runs.
        try
        {
            await TunnelManager.StopTunnelWithLockAsync();
        }
        catch
        {
        }

        try
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = executablePath,
                Arguments = StringTable.BDZ(),
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            };

            using var process = Process.Start(startInfo) ?? throw new InvalidOperationException(StringTable.BVa());
            var payload = JsonSerializer.Serialize(new ProbeRequest
            {
                Keys = keys,
                Connection = connection,
                Server = server
            });

            await process.StandardInput.WriteAsync(payload);
            // Closing stdin ends the child's ReadToEndAsync; without it the child would wait for
            // input until the timeout.
            process.StandardInput.Close();

            // Both streams are drained before waiting for exit so the child cannot block writing
            // to a full pipe.
            var stdoutTask = process.StandardOutput.ReadToEndAsync();
            var stderrTask = process.StandardError.ReadToEndAsync();
            using var timeout = new CancellationTokenSource(probeTimeout);

            try
            {
                await process.WaitForExitAsync(timeout.Token);
            }
            catch (OperationCanceledException)
            {
                // On timeout, the whole process tree is killed, so no helper process the child
                // started is left running.
                try
                {
                    process.Kill(entireProcessTree: true);
                }
                catch
                {
                }

                FileLogger.LogError(StringTable.LoadCachedString761(), StringTable.BVB(), StringTable.BVb(), null);
                return CreateFailure(StringTable.BVC());
            }

            var stdout = await stdoutTask;
            // The child may print other text, so the last trimmed line that starts with '{' is
            // taken as the result.
            var jsonLine = stdout
                .Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Trim())
                .Where(line => line.StartsWith('{'))
                .LastOrDefault();

            // The result is used only when the exit code is 0 and the line deserializes; every
            // other outcome is logged with the exit code.
            if (process.ExitCode == 0 && jsonLine != null)
            {
                var envelope = JsonSerializer.Deserialize<ProbeResult>(jsonLine);
                if (envelope != null)
                {
                    return envelope.ToDto();
                }
            }

            FileLogger.LogError(StringTable.LoadCachedString761(), StringTable.BVc(), $"{StringTable.BVD()}{process.ExitCode.ToString(StringTable.BTm())}", null);
            return CreateFailure($"{StringTable.BVd()}{process.ExitCode.ToString(StringTable.BTm())}{StringTable.LoadString5320()}");
        }
        catch (Exception ex)
        {
            FileLogger.LogError(StringTable.LoadCachedString761(), StringTable.BVE(), ex.GetType().Name, null);
            return CreateFailure(ex.Message);
        }
    }

    /// <summary>
    /// Reports total failure: 100 percent loss over 10 samples, with zero successful samples and no
    /// latency or jitter left at their defaults, and WireSockUnavailable set.
    /// </summary>
    private static global::Tunnel.ProbeResult CreateFailure(string message)
    {
        return new global::Tunnel.ProbeResult
        {
            Success = false,
            WireSockUnavailable = true,
            PacketLossPercent = 100,
            TotalSamples = 10,
            Message = message,
            Diagnostics = message
        };
    }

    /// <summary>
    /// Property defaults make a request whose JSON omits a member deserialize to an empty object
    /// rather than null.
    /// </summary>
    private sealed class ProbeRequest
    {
        public KeyPair Keys { get; set; } = new();
        public ConnectionConfig Connection { get; set; } = new();
        public RouteEntry Server { get; set; } = new();
    }

    /// <summary>
    /// This nested class hides Tunnel.ProbeResult by name, which is why the outer type is written
    /// with global::. It copies all nine properties in both directions, so a property added to one
    /// type must be added here too.
    /// </summary>
    private sealed class ProbeResult
    {
        public bool Success { get; set; }
        public bool WireSockUnavailable { get; set; }
        public long? LatencyMs { get; set; }
        public double? JitterMs { get; set; }
        public double PacketLossPercent { get; set; }
        public int SuccessfulSamples { get; set; }
        public int TotalSamples { get; set; }
        public string Message { get; set; } = string.Empty;
        public string Diagnostics { get; set; } = string.Empty;

        public static ProbeResult FromProbeResult(global::Tunnel.ProbeResult source)
        {
            return new ProbeResult
            {
                Success = source.Success,
                WireSockUnavailable = source.WireSockUnavailable,
                LatencyMs = source.LatencyMs,
                JitterMs = source.JitterMs,
                PacketLossPercent = source.PacketLossPercent,
                SuccessfulSamples = source.SuccessfulSamples,
                TotalSamples = source.TotalSamples,
                Message = source.Message,
                Diagnostics = source.Diagnostics
            };
        }

        public global::Tunnel.ProbeResult ToDto()
        {
            return new global::Tunnel.ProbeResult
            {
                Success = Success,
                WireSockUnavailable = WireSockUnavailable,
                LatencyMs = LatencyMs,
                JitterMs = JitterMs,
                PacketLossPercent = PacketLossPercent,
                SuccessfulSamples = SuccessfulSamples,
                TotalSamples = TotalSamples,
                Message = Message,
                Diagnostics = Diagnostics
            };
        }
    }
}
