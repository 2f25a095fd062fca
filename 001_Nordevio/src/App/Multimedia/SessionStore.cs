/*
 * Stores a refresh token and user profile as JSON encrypted with DPAPI for the current Windows
 * user, under local application data. Saving writes a temporary file, then moves it over the
 * session file. Loading falls back to a legacy path and migrates it, and any read, decrypt or
 * parse failure deletes both files and returns null.
 */
using System.IO;
using System.Text.Json;
using System.Security.Cryptography;
using System.Text;
 
namespace App.Multimedia;
 
public static class SessionStore
{
    /// <summary>
    /// Mixed into both Protect and Unprotect, so the two calls must use the same bytes or
    /// decryption throws.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes(Resources.StringTable.LoadString5389());
    private static readonly string LegacySessionPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Resources.StringTable.LegacyAppFolderName(), Resources.StringTable.LoadString5390());
    private static readonly string SessionPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Resources.StringTable.TextAt624(), Resources.StringTable.LoadString5390());
 
    public static async Task SaveSessionAsync(string refreshToken, ApiModels.UserProfile user)
    {
        var json = JsonSerializer.SerializeToUtf8Bytes(new SessionCredentials { RefreshToken = refreshToken, User = user });
        var protectedBytes = ProtectedData.Protect(json, Entropy, DataProtectionScope.CurrentUser);
        Directory.CreateDirectory(Path.GetDirectoryName(SessionPath)!);
        var tempPath = SessionPath + Resources.StringTable.TempFileSuffix();
        await File.WriteAllBytesAsync(tempPath, protectedBytes);
        // Replacing via move means an interrupted write leaves the previous session file intact.
        File.Move(tempPath, SessionPath, overwrite: true);
    }
 
    public static async Task<SessionCredentials?> LoadSessionAsync()
    {
        // When both files exist, the current path wins.
        var path = File.Exists(SessionPath) ? SessionPath : File.Exists(LegacySessionPath) ? LegacySessionPath : null;
        if (path is null) return null;
 
        try
        {
            var protectedBytes = await File.ReadAllBytesAsync(path);
            var json = ProtectedData.Unprotect(protectedBytes, Entropy, DataProtectionScope.CurrentUser);
            var session = JsonSerializer.Deserialize<SessionCredentials>(json);
 
            // one-time migrate
            if (path == LegacySessionPath && session is not null)
            {
                // Migration errors are swallowed, so the legacy session is still returned and
                // migration retries on the next load.
                try { await SaveSessionAsync(session.RefreshToken, session.User); File.Delete(LegacySessionPath); } catch { }
            }
 
            return session;
        }
        catch { DeleteSessionFiles(); return null; }
    }
 
    public static void DeleteSessionFiles()
    {
        // Separate try blocks let the legacy delete run even if this one fails.
        try { if (File.Exists(SessionPath)) File.Delete(SessionPath); } catch { }
        try { if (File.Exists(LegacySessionPath)) File.Delete(LegacySessionPath); } catch { }
    }
}
