/*
 * Keeps one shared named-pipe connection to a local presence endpoint and pushes activity frames
 * over it. StartAsync tries pipe names ending in 0 to 9, in two cycles. On each pipe it sends an
 * opcode-0 handshake and keeps the connection only if the reply is type 1 and contains a marker
 * string. UpdatePresenceAsync and UpdateProgressAsync store details, state and progress in static
 * fields, then SendPresenceAsync serializes them into an opcode-1 frame; ClearPresenceAsync resets
 * the fields and sends a null activity. A background loop, started by updates and stopped by
 * clear, retries StartAsync every 30 seconds while details are non-blank. Any failed write
 * disposes the pipe, so the next call reconnects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

using ApiClient;
using Resources;

namespace App.Multimedia
{
    public static class PresenceClient
    {
        /// <summary>
        /// The live connection, or null. StartAsync, DisposePipe and failed sends all replace it,
        /// so methods copy it to a local before use.
        /// </summary>
        private static NamedPipeClientStream? pipe;
        /// <summary>
        /// Incremented atomically for each opcode-1 frame, so every request carries a distinct
        /// value.
        /// </summary>
        private static int nonce;
        private static string currentApplicationId = string.Empty;
        private static string currentLargeImageKey = StringTable.ns();
        private static readonly SemaphoreSlim connectLock = new(1, 1);
        private static readonly SemaphoreSlim sendLock = new(1, 1);
        private static string details = string.Empty;
        private static string state = string.Empty;
        /// <summary>
        /// Null means no progress is known. SendPresenceAsync then uses fallback text, and
        /// UpdateProgressAsync skips its throttle.
        /// </summary>
        private static double? progressSeconds;
        /// <summary>
        /// Read by the 10-second throttle in UpdateProgressAsync.
        /// </summary>
        private static DateTimeOffset lastSendTime = DateTimeOffset.MinValue;
        /// <summary>
        /// Set at the first update after a clear and kept across later updates, so the shown start
        /// time does not move with each update.
        /// </summary>
        private static long? startTimestamp;
        private static readonly object workerLock = new();
        private static CancellationTokenSource? workerCts;
        private static Task? workerTask;
        /// <summary>
        /// Limits the failure warning at the end of StartAsync to once per FailureLogInterval. The
        /// summary line before it is logged on every failed run.
        /// </summary>
        private static DateTimeOffset lastFailureLogTime = DateTimeOffset.MinValue;
        private static readonly TimeSpan FailureLogInterval = TimeSpan.FromMinutes(30);

        public static bool IsConnected => pipe?.IsConnected ?? false;

        /// <summary>
        /// Inputs are normalized before comparing: the id is trimmed, and the key is trimmed and
        /// lowercased, or replaced by the default when blank. A call with the same values while
        /// connected returns at once.
        /// </summary>
        public static async Task StartAsync(string applicationId, string? largeImageKey = null)
        {
            // The reconnect loop and UpdatePresenceAsync can both call this concurrently; the lock
            // lets only one connection attempt run at a time.
            await connectLock.WaitAsync();

            try
            {
                var requestedApplicationId = applicationId?.Trim() ?? string.Empty;
                var requestedLargeImageKey = string.IsNullOrWhiteSpace(largeImageKey) ? StringTable.ns() : largeImageKey.Trim().ToLowerInvariant();

                if (IsConnected && requestedApplicationId == currentApplicationId && requestedLargeImageKey == currentLargeImageKey)
                {
                    return;
                }

                currentApplicationId = requestedApplicationId;
                currentLargeImageKey = requestedLargeImageKey;

                // An existing pipe is dropped first, so a change of id or key always goes through
                // a fresh handshake.
                DisposePipe();

                // A blank id stays stored as currentApplicationId, so UpdatePresenceAsync and the
                // reconnect loop will not retry until a non-blank id is passed in.
                if (string.IsNullOrWhiteSpace(currentApplicationId))
                {
                    FileLogger.LogError(StringTable.aTA(), StringTable.Boj(), null, null);
                    return;
                }

                var stopwatch = Stopwatch.StartNew();
                var timedOutAttempts = 0;
                var cancelledAttempts = 0;
                var errorAttempts = 0;
                string? lastErrorType = null;

                // At most 20 attempts. If every connect runs to its timeout, one run lasts about 2
                // × (3000 + 9 × 1200) + 1500 = 29,100 ms.
                for (var cycle = 0; cycle < 2; cycle++)
                {
                    for (var attempt = 0; attempt < 10; attempt++)
                    {
                        NamedPipeClientStream? client = null;
                        var handshakeSucceeded = false;

                        try
                        {
                            // The attempt index is appended to a fixed name, so indexes 0 through
                            // 9 are tried in order.
                            client = new NamedPipeClientStream(StringTable.asU(), StringTable.BoK() + attempt, PipeDirection.InOut, PipeOptions.Asynchronous);
                            var connectTimeoutMs = attempt == 0 ? 3_000 : 1_200;
                            await client.ConnectAsync(connectTimeoutMs);

                            // This must be set before the handshake, because WriteFrameAsync and
                            // ReadFrameAsync read the static field, not this local.
                            pipe = client;

                            await WriteFrameAsync(0, new Dictionary<string, object?>
                            {
                                [StringTable.Bok()] = 1,
                                [StringTable.BoL()] = currentApplicationId
                            });

                            // The reply gets 4 seconds. Expiry surfaces as
                            // OperationCanceledException, counted apart from connect timeouts.
                            using var timeoutSource = new CancellationTokenSource(TimeSpan.FromSeconds(4));
                            var response = await ReadFrameAsync(timeoutSource.Token);

                            // Any other reply becomes an IOException, counted as an error, and the
                            // next index is tried.
                            if (response.Type != 1 || !response.Json.Contains(StringTable.Bol(), StringComparison.OrdinalIgnoreCase))
                            {
                                throw new IOException(StringTable.BoM());
                            }

                            handshakeSucceeded = true;

                            FileLogger.LogWarning(
                                StringTable.aTA(),
                                StringTable.Bom(),
                                StringTable.BoN() + attempt + StringTable.Bon() + (cycle + 1) + StringTable.BoO() + stopwatch.ElapsedMilliseconds,
                                null);

                            // Returning leaves pipe set, because the finally block disposes only
                            // when handshakeSucceeded is false.
                            return;
                        }
                        catch (TimeoutException)
                        {
                            timedOutAttempts++;
                        }
                        catch (OperationCanceledException)
                        {
                            cancelledAttempts++;
                        }
                        catch (Exception ex)
                        {
                            errorAttempts++;
                            lastErrorType = ex.GetType().Name;
                        }
                        finally
                        {
                            // A failed attempt disposes its client, and clears pipe only if pipe
                            // still points at that client. This keeps a half-handshaked stream out
                            // of the shared field.
                            if (!handshakeSucceeded)
                            {
                                try
                                {
                                    client?.Dispose();
                                }
                                catch
                                {
                                }

                                if (ReferenceEquals(pipe, client))
                                {
                                    pipe = null;
                                }
                            }
                        }

                        client = null;
                    }

                    if (cycle == 0)
                    {
                        await Task.Delay(1500);
                    }
                }

                // Reached only after all 20 attempts failed. It logs the per-kind counts, the last
                // exception type and the elapsed time.
                FileLogger.LogInformation(
                    StringTable.aTA(),
                    StringTable.Boo(),
                    StringTable.BoP() + timedOutAttempts + StringTable.Bop() + cancelledAttempts + StringTable.BoQ() +
                    errorAttempts + StringTable.Boq() + (lastErrorType ?? StringTable.pg()) + StringTable.BCX() + stopwatch.ElapsedMilliseconds,
                    null);

                var now = DateTimeOffset.UtcNow;
                if (now - lastFailureLogTime >= FailureLogInterval)
                {
                    lastFailureLogTime = now;

                    FileLogger.LogWarning(
                        StringTable.aTA(),
                        StringTable.BoR(),
                        null,
                        null);
                }
            }
            finally
            {
                connectLock.Release();
            }
        }

        /// <summary>
        /// Details and state are stored even when disconnected, so a later reconnect can send them.
        /// A null seconds keeps the previous progress value.
        /// </summary>
        public static async Task UpdatePresenceAsync(
            string details,
            string state,
            double? seconds = null)
        {
            PresenceClient.details = details?.Trim() ?? string.Empty;
            PresenceClient.state = state?.Trim() ?? string.Empty;

            if (seconds is not null)
            {
                progressSeconds = seconds;
            }

            // Only the first update after a clear sets this; later updates keep it.
            startTimestamp ??= DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            // The worker starts before connecting, so if this call fails to connect, retries go on
            // every 30 seconds.
            StartReconnectWorker();

            if (!IsConnected && !string.IsNullOrWhiteSpace(currentApplicationId))
            {
                await StartAsync(currentApplicationId, currentLargeImageKey);
            }

            if (!IsConnected)
            {
                return;
            }

            await SendPresenceAsync();
        }

        /// <summary>
        /// Does nothing without details, and after ClearPresenceAsync details are empty. When
        /// disconnected it only makes sure the reconnect worker runs and drops this value.
        /// </summary>
        public static async Task UpdateProgressAsync(
            double seconds)
        {
            if (string.IsNullOrWhiteSpace(details))
            {
                return;
            }

            if (!IsConnected)
            {
                StartReconnectWorker();
                return;
            }

            // Negative input becomes 0, e.g. -3 becomes 0.
            var clamped = Math.Max(0, seconds);
            var previous = progressSeconds;
            progressSeconds = clamped;

            var now = DateTimeOffset.UtcNow;

            // Sends at most once per 10 seconds, unless no progress was known before. Skipped
            // values are still stored. Example: a send at t=0, a call at t=4 stores but returns,
            // and a call at t=11 sends the latest value.
            if (previous is not null && now - lastSendTime < TimeSpan.FromSeconds(10))
            {
                return;
            }

            await SendPresenceAsync();
        }

        /// <summary>
        /// The worker is stopped first. The fields are then emptied, and a null activity replaces
        /// the shown one.
        /// </summary>
        public static async Task ClearPresenceAsync()
        {
            StopReconnectWorker();

            details = string.Empty;
            state = string.Empty;
            progressSeconds = null;
            lastSendTime = DateTimeOffset.MinValue;
            startTimestamp = null;

            if (!IsConnected)
            {
                return;
            }

            try
            {
                // This frame has the same shape as in SendPresenceAsync but a null activity. A
                // failed write disposes the pipe and the exception is swallowed.
                await WriteFrameAsync(1, new Dictionary<string, object?>
                {
                    [StringTable.Bog()] = StringTable.BoH(),
                    [StringTable.Boh()] = new Dictionary<string, object?>
                    {
                        [StringTable.BoI()] = Environment.ProcessId,
                        [StringTable.Boi()] = null
                    },
                    [StringTable.BoJ()] = Interlocked.Increment(ref nonce).ToString()
                });
            }
            catch
            {
                DisposePipe();
            }
        }

        /// <summary>
        /// Builds the activity from the shared fields under sendLock, so concurrent callers send
        /// whole frames one after another. Returns early when disconnected.
        /// </summary>
        private static async Task SendPresenceAsync()
        {
            if (!IsConnected)
            {
                return;
            }

            await sendLock.WaitAsync();

            try
            {
                // The progress number uses a format string and suffix from StringTable; null
                // progress falls back to fixed text.
                var progressText = progressSeconds.HasValue
                    ? progressSeconds.Value.ToString(StringTable.TextAt12665()) + StringTable.TextAt12666()
                    : StringTable.LoadCachedString788();

                // Blank state falls back to default text. The details entry is the progress text
                // alone, or the progress text, a separator and the details.
                var activity = new Dictionary<string, object?>
                {
                    [StringTable.Bor()] = string.IsNullOrWhiteSpace(state) ? StringTable.BoS() : state,
                    [StringTable.Bos()] = string.IsNullOrWhiteSpace(details) ? progressText : progressText + StringTable.gc() + details,
                    [StringTable.BoT()] = new Dictionary<string, object?>
                    {
                        [StringTable.BNk()] = startTimestamp ?? DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                    },
                    [StringTable.Bot()] = new object[]
                    {
                        new Dictionary<string, object?>
                        {
                            [StringTable.aSN()] = StringTable.aHn(),
                            [StringTable.BoU()] = StringTable.Bou()
                        },
                        new Dictionary<string, object?>
                        {
                            [StringTable.aSN()] = StringTable.aHV(),
                            [StringTable.BoU()] = StringTable.kt()
                        }
                    }
                };

                // StartAsync replaces a blank key with the default, so this entry is skipped only
                // when that default is blank.
                if (!string.IsNullOrWhiteSpace(currentLargeImageKey))
                {
                    activity[StringTable.BoV()] = new Dictionary<string, object>
                    {
                        [StringTable.Bov()] = currentLargeImageKey,
                        [StringTable.BoW()] = StringTable.TextAt529()
                    };
                }

                await WriteFrameAsync(1, new Dictionary<string, object?>
                {
                    [StringTable.Bog()] = StringTable.BoH(),
                    [StringTable.Boh()] = new Dictionary<string, object?>
                    {
                        [StringTable.BoI()] = Environment.ProcessId,
                        [StringTable.Boi()] = activity
                    },
                    [StringTable.BoJ()] = Interlocked.Increment(ref nonce).ToString()
                });

                lastSendTime = DateTimeOffset.UtcNow;

                // On success the failure counter under this key is reset, so the next failure run
                // counts from the start again.
                RateLimiter.Reset(StringTable.Bow());
            }
            catch (Exception ex)
            {
                // Failure logging is gated by RateLimiter under the same key, with the limit
                // argument 3. The count it reports is appended to the message.
                if (RateLimiter.TryAcquire(StringTable.Bow(), out var count, 3))
                {
                    FileLogger.LogEventInformation(
                        StringTable.aTA(),
                        StringTable.BoX(),
                        ex,
                        StringTable.GetString6217() + count,
                        null);
                }

                // Disposing makes IsConnected false, so the next update or the worker reconnects.
                DisposePipe();
            }
            finally
            {
                sendLock.Release();
            }
        }

        /// <summary>
        /// Every 30 seconds, if disconnected, calls StartAsync and resends the stored presence. The
        /// loop ends when details become blank or the token is cancelled.
        /// </summary>
        private static async Task RunReconnectLoopAsync(CancellationToken token)
        {
            FileLogger.LogWarning(
                StringTable.aTA(),
                StringTable.BoZ(),
                null,
                null);

            try
            {
                while (!token.IsCancellationRequested)
                {
                    if (string.IsNullOrWhiteSpace(details))
                    {
                        return;
                    }

                    if (!IsConnected && !string.IsNullOrWhiteSpace(currentApplicationId))
                    {
                        try
                        {
                            await StartAsync(currentApplicationId, currentLargeImageKey);

                            if (IsConnected && !string.IsNullOrWhiteSpace(details))
                            {
                                await SendPresenceAsync();

                                FileLogger.LogWarning(
                                    StringTable.aTA(),
                                    StringTable.Boz(),
                                    null,
                                    null);
                            }
                        }
                        catch (Exception ex)
                        {
                            FileLogger.LogInformation(
                                StringTable.aTA(),
                                StringTable.BPA(),
                                StringTable.TextAt12339() + ex.GetType().Name,
                                null);
                        }
                    }

                    // The delay observes the token, so StopReconnectWorker ends the wait at once;
                    // the resulting OperationCanceledException is swallowed below.
                    await Task.Delay(TimeSpan.FromSeconds(30), token);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Logged on every exit: cancellation, cleared details, or an unexpected exception.
                FileLogger.LogWarning(
                    StringTable.aTA(),
                    StringTable.BPa(),
                    null,
                    null);
            }
        }

        /// <summary>
        /// Does nothing when disconnected. A frame is an 8-byte header, then UTF-8 JSON. The header
        /// holds the opcode and the body length as 4-byte ints in platform byte order. Example:
        /// opcode 1 with a 50-byte body gives 01 00 00 00 32 00 00 00 on little-endian.
        /// </summary>
        private static async Task WriteFrameAsync(int opcode, object? payload)
        {
            var client = pipe;

            if (client is null || !client.IsConnected)
            {
                return;
            }

            var body =
            Encoding.UTF8.GetBytes(JsonSerializer.Serialize(payload));

            var header = new byte[8];
            BitConverter.GetBytes(opcode).CopyTo(header, 0);
            BitConverter.GetBytes(body.Length).CopyTo(header, 4);

            await client.WriteAsync(header);
            await client.WriteAsync(body);
            await client.FlushAsync();
        }

        /// <summary>
        /// Reads the header, then exactly length bytes of body. A negative length, or one over
        /// 1,048,576 bytes, throws before the buffer is allocated.
        /// </summary>
        private static async Task<(int Type, string Json)> ReadFrameAsync(CancellationToken token)
        {
            var client = pipe ?? throw new IOException(StringTable.BoY());

            var header = new byte[8];
            await ReadExactAsync(client, header, token);

            var type = BitConverter.ToInt32(header, 0);
            var length = BitConverter.ToInt32(header, 4);

            if (length < 0 || length > 1024 * 1024)
            {
                throw new IOException(StringTable.Boy());
            }

            var body = new byte[length];
            await ReadExactAsync(client, body, token);

            return (type, Encoding.UTF8.GetString(body));
        }

        /// <summary>
        /// ReadAsync may return fewer bytes than asked, so this loops until the buffer is full. A
        /// read of 0 means the pipe closed and throws EndOfStreamException.
        /// </summary>
        private static async Task ReadExactAsync(
            Stream stream,
            byte[] buffer,
            CancellationToken token)
        {
            var offset = 0;

            while (offset < buffer.Length)
            {
                var read = await stream.ReadAsync(buffer.AsMemory(offset), token);

                if (read == 0) throw new EndOfStreamException(StringTable.Box());

                offset += read;
            }
        }

        /// <summary>
        /// Does nothing while a worker is still running. Otherwise it replaces the token source and
        /// starts a new loop.
        /// </summary>
        private static void StartReconnectWorker()
        {
            lock (workerLock)
            {
                var running = workerTask;

                if (running is { IsCompleted: false })
                {
                    return;
                }

                workerCts?.Dispose();
                workerCts = new CancellationTokenSource();
                var token = workerCts.Token;

                // The token passed to Task.Run also keeps the loop from starting if it was
                // cancelled first.
                workerTask = Task.Run(() => RunReconnectLoopAsync(token), token);
            }
        }

        /// <summary>
        /// Cancels the loop and drops the references without waiting for it. The loop may still
        /// finish an in-progress StartAsync.
        /// </summary>
        private static void StopReconnectWorker()
        {
            lock (workerLock)
            {
                try
                {
                    workerCts?.Cancel();
                }
                catch
                {
                }

                workerCts?.Dispose();
                workerCts = null;
                workerTask = null;
            }
        }

        /// <summary>
        /// The field is set to null before disposing, so other callers see a disconnected state at
        /// once. Dispose errors are swallowed.
        /// </summary>
        private static void DisposePipe()
        {
            var client = pipe;
            pipe = null;

            try
            {
                client?.Dispose();
            }
            catch
            {
            }
        }
    }
}
