/*
 * Queues sanitized log lines and appends them to per-category files on disk from a single
 * background thread. The public log methods funnel into Write, which cleans every field, builds
 * one line and hands it to QueueWrite with the category file and a combined file as targets.
 * QueueWrite lazily starts the writer thread, and WriterLoop drains the bounded queue into
 * AppendLine, which rotates a file once it reaches the size limit. SyncRoot serializes writer
 * startup, every append and rotation, and the rewrite of existing files done when the session
 * header is written. Shutdown closes the queue and waits briefly for the writer to finish.
 */
#nullable enable

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ApiClient
{
    public static class FileLogger
    {
        /// <summary>
        /// One queued write: the same line is appended to each path in Paths, and WriterLoop skips
        /// paths that differ only by case.
        /// </summary>
        private sealed record LogEntry(
            string[] Paths,
            string Line);

        /// <summary>
        /// Size threshold for rotation, 4 MiB (4 × 1024 × 1024). A file is rotated before the next
        /// append once its length is at or above this.
        /// </summary>
        private const long MaxFileBytes = 4194304;

        /// <summary>
        /// Highest rotation index kept; RotateIfNeeded deletes the file with this suffix before
        /// shifting the others up.
        /// </summary>
        private const int MaxRotatedFiles = 6;

        /// <summary>
        /// Bound of the queue. When it is full, QueueWrite drops the oldest pending entry to make
        /// room for the new one.
        /// </summary>
        private const int QueueCapacity = 5000;

        /// <summary>
        /// Lock shared by StartWriter, AppendLine and the rewrite in DeleteLegacyLogs, so a
        /// rotation or a file rewrite never interleaves with an append.
        /// </summary>
        private static readonly object SyncRoot = new object();

        private static readonly Stopwatch Uptime = Stopwatch.StartNew();

        /// <summary>
        /// FIFO queue between the callers and the single writer thread; CompleteAdding in Shutdown
        /// is what lets WriterLoop's enumeration end.
        /// </summary>
        private static readonly BlockingCollection<LogEntry> Queue = new BlockingCollection<LogEntry>(new ConcurrentQueue<LogEntry>(), QueueCapacity);

        private static Thread? writerThread;

        /// <summary>
        /// Set to 1 under SyncRoot just before the thread starts; read with Volatile.Read for the
        /// lock-free fast path.
        /// </summary>
        private static int writerStarted;

        /// <summary>
        /// Flipped once from 0 to 1 by Shutdown; after that QueueWrite ignores new entries.
        /// </summary>
        private static int shutdownRequested;

        /// <summary>
        /// Count of entries that could not be queued or appended, updated with Interlocked from
        /// callers and the writer; WriterLoop reports it once when the queue is finished.
        /// </summary>
        private static long droppedCount;

        /// <summary>
        /// Guards DeleteLegacyLogs so its background pass is queued at most once per process.
        /// </summary>
        private static int legacyCleanupStarted;

        /// <summary>
        /// Case-insensitive whitelist for the category argument. Write lowercases an accepted
        /// category and replaces any other value with the first entry, so the category, and with it
        /// the file name, comes only from this set.
        /// </summary>
        private static readonly HashSet<string> AllowedCategories = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            Resources.StringTable.TextAt10921(), Resources.StringTable.asv(), Resources.StringTable.asW(), Resources.StringTable.og(), Resources.StringTable.LoadCachedString744(), Resources.StringTable.asw(), Resources.StringTable.LoadCachedString761(), Resources.StringTable.asX(), Resources.StringTable.gl(), Resources.StringTable.asx(),
            Resources.StringTable.asY(), Resources.StringTable.TextAt7199(), Resources.StringTable.asy(), Resources.StringTable.asZ(), Resources.StringTable.asz(), Resources.StringTable.fX(), Resources.StringTable.aTA(), Resources.StringTable.aTa(), Resources.StringTable.TextAt11475()
        };

        /// <summary>
        /// Each pattern below is built once from a table string with Compiled and CultureInvariant;
        /// only SensitiveTextPattern also ignores case. The order in which they are applied is
        /// fixed in Sanitize, not by the declaration order here.
        /// </summary>
        private static readonly Regex KeyedValuePattern1 = new Regex(Resources.StringTable.aTB(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex RedactionPattern1 = new Regex(Resources.StringTable.aTb(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex RedactionPattern2 = new Regex(Resources.StringTable.aTC(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex KeyedValuePattern3 = new Regex(Resources.StringTable.aTc(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex SensitiveTextPattern = new Regex(Resources.StringTable.aTD(), RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        private static readonly Regex TokenPattern = new Regex(Resources.StringTable.aTd(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex AddressPattern = new Regex(Resources.StringTable.aTE(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex Ipv6CandidatePattern = new Regex(Resources.StringTable.aTe(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex RedactionPattern4 = new Regex(Resources.StringTable.aTF(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex RedactionPattern5 = new Regex(Resources.StringTable.aTf(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex RedactionPattern3 = new Regex(Resources.StringTable.aTG(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex KeyedValuePattern2 = new Regex(Resources.StringTable.aTg(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex IdentifierPattern = new Regex(Resources.StringTable.aTH(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Case-insensitive set of path segments. In SanitizeUri, a segment that follows one of
        /// these is masked unless it is itself in KnownSegments.
        /// </summary>
        private static readonly HashSet<string> IdentifierParentSegments = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            Resources.StringTable.eH(), Resources.StringTable.aTh(), Resources.StringTable.aTI(), Resources.StringTable.aTi(), Resources.StringTable.aSy(), Resources.StringTable.aTJ(), Resources.StringTable.aTj(), Resources.StringTable.gl(), Resources.StringTable.Nk(), Resources.StringTable.aTK(),
            Resources.StringTable.aTk(), Resources.StringTable.aTL(), Resources.StringTable.aTl(), Resources.StringTable.fO(), Resources.StringTable.aTM(), Resources.StringTable.aTm(), Resources.StringTable.aTN(), Resources.StringTable.aTn(), Resources.StringTable.aTO(), Resources.StringTable.aTo()
        };

        /// <summary>
        /// Case-insensitive set of segments that are never masked for following an
        /// IdentifierParentSegments entry. SanitizePathSegment still checks them on its own.
        /// </summary>
        private static readonly HashSet<string> KnownSegments = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            Resources.StringTable.aTP(), Resources.StringTable.aTp(), Resources.StringTable.aTQ(), Resources.StringTable.aTq(), Resources.StringTable.aTR(), Resources.StringTable.aTr(), Resources.StringTable.aTS(), Resources.StringTable.aTs(), Resources.StringTable.og(), Resources.StringTable.aTT(),
            Resources.StringTable.aTt(), Resources.StringTable.TextAt20433(), Resources.StringTable.aTU(), Resources.StringTable.aTu(), Resources.StringTable.aTV(), Resources.StringTable.aTv(), Resources.StringTable.aTW(), Resources.StringTable.aTw(), Resources.StringTable.LoadCachedString761(), Resources.StringTable.asz(), Resources.StringTable.TextAt10921(), Resources.StringTable.asW(), Resources.StringTable.asv(),
            Resources.StringTable.LoadCachedString744(), Resources.StringTable.aSY(), Resources.StringTable.TextAt20420(), Resources.StringTable.aSy(), Resources.StringTable.aTX(), Resources.StringTable.aTx(), Resources.StringTable.aTY(), Resources.StringTable.aTy(), Resources.StringTable.aTZ(), Resources.StringTable.aTz(), Resources.StringTable.me()
        };

        /// <summary>
        /// Takes the first 12 characters of a new Guid's text form, so each process run gets its
        /// own value for tagging its lines.
        /// </summary>
        private static readonly string SessionIdText = Guid.NewGuid().ToString(Resources.StringTable.atA()).Substring(0, 12);

        /// <summary>
        /// Logs go under the user's local application data folder, in two nested subfolders.
        /// </summary>
        private static readonly string LogDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Resources.StringTable.TextAt624(), Resources.StringTable.TextAt7106());

        public static string SessionId => SessionIdText;

        public static string LogDirectory => LogDirectoryPath;

        /// <summary>
        /// Creates the log directory, starts the writer and the background pass over existing
        /// files, then logs one header line. The header carries the version text, the session id,
        /// the OS version string cleaned and capped at 80 characters, and a 64-bit or 32-bit
        /// marker. Any failure is swallowed, so logging can never stop startup.
        /// </summary>
        public static void WriteSessionHeader()
        {
            try
            {
                Directory.CreateDirectory(LogDirectory);
                StartWriter();
                DeleteLegacyLogs();
                string category = Resources.StringTable.TextAt10921();
                string eventCode = Resources.StringTable.asB();
                // The two constructor numbers are only capacity hints for the builder and do not
                // limit the output.
                DefaultInterpolatedStringHandler defaultInterpolatedStringHandler = new DefaultInterpolatedStringHandler(27, 4);
                defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asb());
                defaultInterpolatedStringHandler.AppendFormatted(GetVersionText());
                defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asC());
                defaultInterpolatedStringHandler.AppendFormatted(SessionId);
                defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asc());
                defaultInterpolatedStringHandler.AppendFormatted(CleanToken(Environment.OSVersion.VersionString, 80));
                defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asD());
                defaultInterpolatedStringHandler.AppendFormatted(Environment.Is64BitProcess ? Resources.StringTable.asE() : Resources.StringTable.asd());
                // The header goes through the normal Write path, so it lands in the default
                // category file and in the combined file.
                LogWarning(category, eventCode, defaultInterpolatedStringHandler.ToStringAndClear(), null);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only the first call does anything, thanks to the Interlocked.Exchange guard.
        /// CompleteAdding lets WriterLoop drain what is queued and then leave its loop. The Join
        /// waits at most two seconds, so entries still pending after that may never be written
        /// before the process exits.
        /// </summary>
        public static void Shutdown()
        {
            if (Interlocked.Exchange(ref shutdownRequested, 1) != 0)
            {
                return;
            }
            try
            {
                Queue.CompleteAdding();
                writerThread?.Join(TimeSpan.FromSeconds(2));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each of the five public entry points differs only in the severity string it passes to
        /// Write. The plain variants always pass a null exception.
        /// </summary>
        public static void LogInformation(
            string category,
            string eventCode,
            string? details = null,
            string? correlationId = null)
        {
            Write(Resources.StringTable.ase(), category, eventCode, details, null, correlationId);
        }

        public static void LogWarning(
            string category,
            string eventCode,
            string? details = null,
            string? correlationId = null)
        {
            Write(Resources.StringTable.asF(), category, eventCode, details, null, correlationId);
        }

        public static void LogError(
            string category,
            string eventCode,
            string? details = null,
            string? correlationId = null)
        {
            Write(Resources.StringTable.asf(), category, eventCode, details, null, correlationId);
        }

        /// <summary>
        /// This variant and LogEventWarning also accept an exception, which DescribeException
        /// reduces to type names and codes.
        /// </summary>
        public static void LogEventInformation(
            string category,
            string eventCode,
            Exception? exception = null,
            string? details = null,
            string? correlationId = null)
        {
            Write(Resources.StringTable.asG(), category, eventCode, details, exception, correlationId);
        }

        public static void LogEventWarning(
            string category,
            string eventCode,
            Exception? exception = null,
            string? details = null,
            string? correlationId = null)
        {
            Write(Resources.StringTable.asg(), category, eventCode, details, exception, correlationId);
        }

        /// <summary>
        /// Builds one log line and queues it for two files. Every field is cleaned first: the
        /// category is whitelisted, the event code and correlation id are cut to safe characters,
        /// and details are sanitized and capped at 900. Any exception is swallowed, so callers
        /// never see logging failures.
        /// </summary>
        private static void Write(
            string severity,
            string category,
            string eventCode,
            string? details,
            Exception? exception,
            string? correlationId)
        {
            try
            {
                // An unknown or mismatched-case category never reaches the file name as the caller
                // wrote it. Accepted values are lowercased, and anything else falls back to the
                // default category.
                category = (AllowedCategories.Contains(category) ? category.ToLowerInvariant() : Resources.StringTable.TextAt10921());
                eventCode = CleanToken(eventCode, 96);
                // A blank correlation id becomes null so it is left off the line; a non-blank one
                // is cleaned and capped at 80 characters.
                correlationId = (string.IsNullOrWhiteSpace(correlationId) ? null : CleanToken(correlationId, 80));
                details = SanitizeDetails(details, 900);
                string exceptionText = DescribeException(exception);
                // The category file name is built only from the whitelisted category, so callers
                // cannot steer writes to other paths. The second path is one shared file that
                // receives every entry.
                string path = Path.Combine(LogDirectory, category + Resources.StringTable.asH());
                string path2 = Path.Combine(LogDirectory, Resources.StringTable.ash());
                DateTimeOffset now = DateTimeOffset.Now;
                string line;
                DefaultInterpolatedStringHandler defaultInterpolatedStringHandler = new DefaultInterpolatedStringHandler(16, 5);
                defaultInterpolatedStringHandler.AppendFormatted(now, Resources.StringTable.ot());
                defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asI());
                defaultInterpolatedStringHandler.AppendFormatted(severity);
                defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asi());
                defaultInterpolatedStringHandler.AppendFormatted(category);
                defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.TextAt7145());
                defaultInterpolatedStringHandler.AppendFormatted(eventCode);
                defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asC());
                defaultInterpolatedStringHandler.AppendFormatted(SessionId);
                line = defaultInterpolatedStringHandler.ToStringAndClear();
                // Optional parts are appended in a fixed order, correlation id, then details, then
                // exception text, and each only when it is non-blank.
                if (!string.IsNullOrWhiteSpace(correlationId))
                {
                    line = line + Resources.StringTable.asJ() + correlationId;
                }
                if (!string.IsNullOrWhiteSpace(details))
                {
                    line = line + Resources.StringTable.TextAt7070() + details;
                }
                if (!string.IsNullOrWhiteSpace(exceptionText))
                {
                    line = line + Resources.StringTable.TextAt7070() + exceptionText;
                }
                QueueWrite(line, path, path2);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes a line to a separate file without the category whitelist or severity. The event
        /// code is cleaned to 96 characters and the details are sanitized to 600. This is the same
        /// file WriterLoop uses for the dropped-entry count.
        /// </summary>
        internal static void WriteProbe(string eventCode, string? details = null)
        {
            try
            {
                DateTimeOffset now = DateTimeOffset.Now;
                string line;
                DefaultInterpolatedStringHandler defaultInterpolatedStringHandler = new DefaultInterpolatedStringHandler(29, 3);
                defaultInterpolatedStringHandler.AppendFormatted(now, Resources.StringTable.ot());
                defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asj());
                defaultInterpolatedStringHandler.AppendFormatted(CleanToken(eventCode, 96));
                defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asC());
                defaultInterpolatedStringHandler.AppendFormatted(SessionId);
                line = defaultInterpolatedStringHandler.ToStringAndClear();
                string safeDetails = SanitizeDetails(details, 600);
                if (!string.IsNullOrWhiteSpace(safeDetails))
                {
                    line = line + Resources.StringTable.TextAt7070() + safeDetails;
                }
                QueueWrite(line, Path.Combine(LogDirectory, Resources.StringTable.asK()));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Masks sensitive content in free text and returns at most maximumLength characters plus a
        /// suffix marker. Blank or null input yields an empty string. The replacements run in a
        /// fixed order, so a later pattern sees the already-masked output of the earlier ones.
        /// </summary>
        public static string Sanitize(string? value, int maximumLength = 1200)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }
            // Two table strings are replaced first, one with the text used as the line separator
            // elsewhere and the other removed, before any pattern runs.
            string text = value.Replace(Resources.StringTable.SZ(), Resources.StringTable.TextAt7070()).Replace(Resources.StringTable.ask(), string.Empty);
            text = RedactionPattern1.Replace(text, Resources.StringTable.asL());
            text = RedactionPattern2.Replace(text, Resources.StringTable.asl());
            // These three keyed patterns keep capture group 1 and replace the rest of the match
            // with a fixed mask, so the key stays readable while its value is hidden.
            text = KeyedValuePattern1.Replace(text, match => match.Groups[1].Value + Resources.StringTable.BlY());
            text = KeyedValuePattern2.Replace(text, match => match.Groups[1].Value + Resources.StringTable.BlY());
            text = KeyedValuePattern3.Replace(text, match => match.Groups[1].Value + Resources.StringTable.BlY());
            text = RedactionPattern3.Replace(text, Resources.StringTable.asM());
            text = RedactionPattern4.Replace(text, Resources.StringTable.asm());
            text = RedactionPattern5.Replace(text, Resources.StringTable.asm());
            text = TokenPattern.Replace(text, Resources.StringTable.asN());
            text = SensitiveTextPattern.Replace(text, Resources.StringTable.asn());
            text = AddressPattern.Replace(text, Resources.StringTable.asO());
            // Candidate matches are replaced only when IPAddress.TryParse accepts them as IPv6.
            // Other text that happens to match the candidate pattern is left as it was.
            text = Ipv6CandidatePattern.Replace(text, match => IPAddress.TryParse(match.Value, out IPAddress? address) && address.AddressFamily == AddressFamily.InterNetworkV6 ? Resources.StringTable.Bly() : match.Value);
            text = IdentifierPattern.Replace(text, Resources.StringTable.aso());
            // For example, a 1300-character result with the default maximum of 1200 becomes its
            // first 1200 characters followed by the suffix marker.
            if (text.Length > maximumLength)
            {
                return text.Substring(0, maximumLength) + Resources.StringTable.TextAt9685();
            }
            return text;
        }

        /// <summary>
        /// Reduces a URI to a masked path with no query string, capped at 180 characters. A null
        /// URI yields the placeholder text. Absolute URIs use AbsolutePath, and relative ones keep
        /// only the part before the first '?'.
        /// </summary>
        public static string SanitizeUri(Uri? uri)
        {
            if (uri == null)
            {
                return Resources.StringTable.asP();
            }
            string text = (uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString.Split('?', 2, StringSplitOptions.None)[0]);
            string value;
            try
            {
                // Unescaping lets encoded identifiers be seen by the checks below. If it throws,
                // the raw path text is used instead.
                value = Uri.UnescapeDataString(text);
            }
            catch
            {
                value = text;
            }
            // Empty entries are removed, so repeated slashes collapse and the rebuilt path has no
            // empty segments.
            string[] segments = value.Split('/', StringSplitOptions.RemoveEmptyEntries);
            string[] cleanedSegments = new string[segments.Length];
            for (int i = 0; i < segments.Length; i++)
            {
                string segment = SanitizePathSegment(segments[i]);
                // The parent and known checks compare the raw segments, not the sanitized ones. A
                // segment after a listed parent is masked even when SanitizePathSegment kept it,
                // unless it is in KnownSegments.
                if (i > 0 && IdentifierParentSegments.Contains(segments[i - 1]) && !KnownSegments.Contains(segments[i]))
                {
                    segment = Resources.StringTable.asp();
                }
                cleanedSegments[i] = segment;
            }
            string result = Resources.StringTable.Fh() + string.Join('/', cleanedSegments);
            // The cut is a plain truncation with no marker, unlike Sanitize.
            if (result.Length > 180)
            {
                return result.Substring(0, 180);
            }
            return result;
        }

        /// <summary>
        /// Checks run in order and the first hit wins. A Guid, a multi-digit integer or an
        /// identifier-pattern match gets the identifier placeholder. A token-pattern match or any
        /// segment longer than 64 characters gets a second placeholder. For example, "123" is
        /// masked as numeric, while "7" fails the length test and goes on to the pattern checks.
        /// </summary>
        private static string SanitizePathSegment(string segment)
        {
            if (string.IsNullOrWhiteSpace(segment))
            {
                return string.Empty;
            }
            if (Guid.TryParse(segment, out Guid _))
            {
                return Resources.StringTable.asp();
            }
            if (long.TryParse(segment, out long _) && segment.Length > 1)
            {
                return Resources.StringTable.asp();
            }
            if (TokenPattern.IsMatch(segment))
            {
                return Resources.StringTable.asQ();
            }
            if (IdentifierPattern.IsMatch(segment))
            {
                return Resources.StringTable.asp();
            }
            if (segment.Length > 64)
            {
                return Resources.StringTable.asQ();
            }
            return segment;
        }

        /// <summary>
        /// Runs Sanitize with twice the final limit, then applies the sensitive-text pattern again.
        /// It drops every control character except tab, trims, and truncates to maximumLength with
        /// the suffix marker. For example, with maximumLength 900, Sanitize may return up to 1800
        /// characters plus its marker before the final cut to 900.
        /// </summary>
        private static string SanitizeDetails(string? details, int maximumLength)
        {
            if (string.IsNullOrWhiteSpace(details))
            {
                return string.Empty;
            }
            string text = Sanitize(details, maximumLength * 2);
            text = SensitiveTextPattern.Replace(text, Resources.StringTable.asn());
            StringBuilder stringBuilder = new StringBuilder(text.Length);
            // Removing control characters other than tab keeps each entry on a single physical
            // line in the file.
            foreach (char c in text)
            {
                if (!char.IsControl(c) || c == '\t')
                {
                    stringBuilder.Append(c);
                }
            }
            text = stringBuilder.ToString().Trim();
            if (text.Length > maximumLength)
            {
                return text.Substring(0, maximumLength) + Resources.StringTable.TextAt9685();
            }
            return text;
        }

        /// <summary>
        /// Describes an exception as space-joined parts: the cleaned type name, then the HResult in
        /// a table-given format. For ApiException it adds the status code and the cleaned error
        /// code, and it adds the inner exception's type name when there is one. The exception
        /// message and stack trace are never included. A null exception yields an empty string,
        /// which Write then omits.
        /// </summary>
        private static string DescribeException(Exception? exception)
        {
            if (exception == null)
            {
                return string.Empty;
            }
            DefaultInterpolatedStringHandler defaultInterpolatedStringHandler;
            List<string> list = new List<string>
            {
                Resources.StringTable.TextAt12339() + CleanToken(exception.GetType().Name, 80)
            };
            defaultInterpolatedStringHandler = new DefaultInterpolatedStringHandler(10, 1);
            defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asq());
            defaultInterpolatedStringHandler.AppendFormatted(exception.HResult, Resources.StringTable.asR());
            list.Add(defaultInterpolatedStringHandler.ToStringAndClear());
            if (exception is ApiException apiException)
            {
                defaultInterpolatedStringHandler = new DefaultInterpolatedStringHandler(7, 1);
                defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asr());
                defaultInterpolatedStringHandler.AppendFormatted(apiException.StatusCode);
                list.Add(defaultInterpolatedStringHandler.ToStringAndClear());
                list.Add(Resources.StringTable.asS() + CleanToken(apiException.ErrorCode, 100));
            }
            if (exception.InnerException != null)
            {
                list.Add(Resources.StringTable.ass() + CleanToken(exception.InnerException.GetType().Name, 80));
            }
            return string.Join(' ', list);
        }

        /// <summary>
        /// Double-checked start. The volatile read skips the lock once the writer exists, and the
        /// second check inside the lock stops two racing callers from each creating a thread. The
        /// thread is a background thread, so it does not keep the process alive.
        /// </summary>
        private static void StartWriter()
        {
            if (Volatile.Read(ref writerStarted) != 0)
            {
                return;
            }
            lock (SyncRoot)
            {
                if (writerStarted != 0)
                {
                    return;
                }
                writerThread = new Thread(new ThreadStart(WriterLoop))
                {
                    IsBackground = true,
                    Name = Resources.StringTable.asT()
                };
                writerStarted = 1;
                writerThread.Start();
            }
        }

        /// <summary>
        /// Never blocks the caller and never throws. After Shutdown it returns without queuing. If
        /// the queue is full it removes one entry, the oldest given the FIFO queue, and retries
        /// once. Only a failed retry or an exception increments droppedCount; the removed entry is
        /// not counted.
        /// </summary>
        private static void QueueWrite(string line, params string[] paths)
        {
            try
            {
                if (Volatile.Read(ref shutdownRequested) != 0)
                {
                    return;
                }
                StartWriter();
                LogEntry item = new LogEntry(paths, line);
                if (Queue.TryAdd(item))
                {
                    return;
                }
                Queue.TryTake(out var _);
                if (!Queue.TryAdd(item))
                {
                    Interlocked.Increment(ref droppedCount);
                }
            }
            catch
            {
                Interlocked.Increment(ref droppedCount);
            }
        }

        /// <summary>
        /// Sole consumer of the queue. GetConsumingEnumerable blocks until items arrive and ends
        /// only after CompleteAdding once the queue is empty. A failed append to one path counts as
        /// a drop but does not stop writes to the other paths or later entries.
        /// </summary>
        private static void WriterLoop()
        {
            try
            {
                Directory.CreateDirectory(LogDirectory);
                foreach (LogEntry item in Queue.GetConsumingEnumerable())
                {
                    string[] paths = item.Paths;
                    // Distinct with an ordinal case-insensitive comparer keeps an entry from being
                    // appended twice when both target paths name the same file.
                    foreach (string path in paths.Distinct(StringComparer.OrdinalIgnoreCase))
                    {
                        try
                        {
                            AppendLine(path, item.Line);
                        }
                        catch
                        {
                            Interlocked.Increment(ref droppedCount);
                        }
                    }
                }
                // The drop count is reported only after the queue is completed. A process that
                // exits without Shutdown, or where the two-second Join times out, may never write
                // it.
                long num = Interlocked.Read(ref droppedCount);
                if (num > 0)
                {
                    try
                    {
                        string path2 = Path.Combine(LogDirectory, Resources.StringTable.asK());
                        DefaultInterpolatedStringHandler defaultInterpolatedStringHandler = new DefaultInterpolatedStringHandler(51, 2);
                        defaultInterpolatedStringHandler.AppendFormatted(DateTimeOffset.Now, Resources.StringTable.ot());
                        defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.ast());
                        defaultInterpolatedStringHandler.AppendFormatted(num);
                        AppendLine(path2, defaultInterpolatedStringHandler.ToStringAndClear());
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rotation and append happen under one lock, so the size check and the write cannot be
        /// separated by another append or by the rewrite in DeleteLegacyLogs. Files are written as
        /// UTF-8 without a byte-order mark.
        /// </summary>
        private static void AppendLine(string path, string line)
        {
            lock (SyncRoot)
            {
                RotateIfNeeded(path);
                File.AppendAllText(path, line + Environment.NewLine, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
            }
        }

        /// <summary>
        /// Runs once per process on a thread-pool thread. It rewrites every top-level file in the
        /// log directory that matches a table-given search pattern, passing each line through
        /// Sanitize with a 4096-character limit. Files that fail to read or write are skipped
        /// silently, and a missing directory ends the pass.
        /// </summary>
        private static void DeleteLegacyLogs()
        {
            if (Interlocked.Exchange(ref legacyCleanupStarted, 1) != 0)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (!Directory.Exists(LogDirectory))
                    {
                        return;
                    }
                    foreach (string item in Directory.EnumerateFiles(LogDirectory, Resources.StringTable.BlZ(), SearchOption.TopDirectoryOnly))
                    {
                        try
                        {
                            // Holding SyncRoot during the read and rewrite stops the writer from
                            // appending to a file between the two steps, which would lose those
                            // appended lines.
                            lock (SyncRoot)
                            {
                                string[] contents = File.ReadAllLines(item, Encoding.UTF8).Select((string line) => Sanitize(line, 4096)).ToArray();
                                File.WriteAllLines(item, contents, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Keeps only letters, digits and the characters '-', '.', ':' and '_', then caps the
        /// length. Null, empty or fully filtered input becomes the placeholder text. For example,
        /// "ab c!d" with limit 3 filters to "abcd" and returns "abc".
        /// </summary>
        private static string CleanToken(string? value, int maximumLength)
        {
            string text = new string((value ?? string.Empty).Where((char c) => char.IsLetterOrDigit(c) || c == '-' || c == '.' || c == ':' || c == '_').ToArray());
            if (string.IsNullOrWhiteSpace(text))
            {
                text = Resources.StringTable.asP();
            }
            if (text.Length > maximumLength)
            {
                return text.Substring(0, maximumLength);
            }
            return text;
        }

        /// <summary>
        /// Shifts the rotated copies only when the file exists and has reached MaxFileBytes. The
        /// oldest copy, at suffix 6, is deleted first. Indexes then move from 5 down to 1, each to
        /// the next number, so no copy is overwritten before it has moved. Last, the live file
        /// moves to a name built from another table string, leaving AppendLine to create a fresh
        /// file.
        /// </summary>
        private static void RotateIfNeeded(string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            if (!fileInfo.Exists || fileInfo.Length < MaxFileBytes)
            {
                return;
            }
            string oldest = path + GetRotationSuffix(MaxRotatedFiles);
            if (File.Exists(oldest))
            {
                File.Delete(oldest);
            }
            for (int index = MaxRotatedFiles - 1; index >= 1; index--)
            {
                string rotated = path + GetRotationSuffix(index);
                if (File.Exists(rotated))
                {
                    File.Move(rotated, path + GetRotationSuffix(index + 1), overwrite: true);
                }
            }
            File.Move(path, path + Resources.StringTable.asu(), overwrite: true);
        }

        /// <summary>
        /// Joins a table literal prefix and the index, so each index maps to a distinct file name
        /// next to the live file.
        /// </summary>
        private static string GetRotationSuffix(int index)
        {
            DefaultInterpolatedStringHandler defaultInterpolatedStringHandler = new DefaultInterpolatedStringHandler(1, 1);
            defaultInterpolatedStringHandler.AppendLiteral(Resources.StringTable.asU());
            defaultInterpolatedStringHandler.AppendFormatted(index);
            return defaultInterpolatedStringHandler.ToStringAndClear();
        }

        /// <summary>
        /// Any exception while reading the version text gives the placeholder text, so the session
        /// header is still written.
        /// </summary>
        private static string GetVersionText()
        {
            try
            {
                return Resources.StringTable.asV();
            }
            catch
            {
                return Resources.StringTable.asP();
            }
        }
    }
}
