using System.IO;
using System.Text;
using ApiClient;

namespace Tunnel;

/// <summary>
/// The log of one connect: a file per session id in the log folder's sessions folder, the last 40 kept.
/// WriteServerInfo marks a line the server side caused or must see; the caller sanitizes what it passes.
/// </summary>
public static class SessionLogger
{
    private const int KeptSessions = 40;
    private static readonly object SyncRoot = new();
    private static readonly string SessionDirectory = Path.Combine(FileLogger.LogDirectory, "sessions");

    public static string StartSession(string? serverName, string? serverCode, string? gameName, string? gameCode, int appCount)
    {
        string sessionId = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Write(sessionId, "INFO", "session", "start",
            $"server={serverName} code={serverCode} game={gameName} gameCode={gameCode} apps={appCount} client={FileLogger.SessionId}");
        Prune();
        return sessionId;
    }

    public static void WriteInfo(string? sessionId, string category, string eventName, string? detail)
        => Write(sessionId, "INFO", category, eventName, detail);

    public static void WriteServerInfo(string? sessionId, string category, string eventName, string? detail)
        => Write(sessionId, "SERVER", category, eventName, detail);

    public static void WriteMessage(string? sessionId, string category, string message)
        => Write(sessionId, "NATIVE", category, null, message);

    public static void EndSession(string? sessionId, string? detail)
        => Write(sessionId, "INFO", "session", "connected", detail);

    public static void EndSessionWithError(string? sessionId, string category, Exception exception, string? detail)
        => Write(sessionId, "ERROR", category, "failed", exception.GetType().Name + ": " + Sanitize(exception.Message) + " " + detail);

    public static void AbandonSession(string? sessionId, string reason)
        => Write(sessionId, "INFO", "session", "closed", reason);

    public static string Sanitize(string text) => FileLogger.Sanitize(text);

    internal static string GetLogPath(string sessionId) => Path.Combine(SessionDirectory, string.Concat(sessionId.Split(Path.GetInvalidFileNameChars())) + ".log");

    private static void Write(string? sessionId, string level, string category, string? eventName, string? detail)
    {
        if (string.IsNullOrWhiteSpace(sessionId))
        {
            return;
        }

        var line = new StringBuilder()
            .Append(DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss.fff zzz")).Append(' ')
            .Append(level).Append(' ').Append(category);
        if (!string.IsNullOrEmpty(eventName))
        {
            line.Append(' ').Append(eventName);
        }

        if (!string.IsNullOrWhiteSpace(detail))
        {
            line.Append(" | ").Append(detail.ReplaceLineEndings(" "));
        }

        try
        {
            lock (SyncRoot)
            {
                Directory.CreateDirectory(SessionDirectory);
                File.AppendAllText(GetLogPath(sessionId), line.AppendLine().ToString());
            }
        }
        catch
        {
        }
    }

    private static void Prune()
    {
        try
        {
            lock (SyncRoot)
            {
                foreach (var old in new DirectoryInfo(SessionDirectory).GetFiles("*.log").OrderByDescending(f => f.LastWriteTimeUtc).Skip(KeptSessions))
                {
                    old.Delete();
                }
            }
        }
        catch
        {
        }
    }
}
