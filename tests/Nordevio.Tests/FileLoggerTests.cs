using ApiClient;
using Xunit;

namespace Nordevio.Tests;

public class FileLoggerTests
{
    [Fact]
    public async Task Log_line_is_written_to_its_category_file_with_secrets_redacted()
    {
        Assert.StartsWith(Environment.GetEnvironmentVariable("XDG_DATA_HOME")!, FileLogger.LogDirectory);
        var code = "test.redaction." + Guid.NewGuid().ToString("N")[..8];
        FileLogger.LogError("Auth", code, "login failed password: hunter2 from 203.0.113.7 mail bob@example.com Bearer abc.def-123");

        var path = Path.Combine(FileLogger.LogDirectory, "auth.log");
        string? line = null;
        for (var i = 0; i < 100 && line is null; i++)
        {
            await Task.Delay(50);
            line = File.Exists(path) ? File.ReadLines(path).FirstOrDefault(l => l.Contains(code)) : null;
        }

        Assert.NotNull(line);
        Assert.Contains("[ERROR] [auth] " + code + " session=" + FileLogger.SessionId, line);
        Assert.Contains("password: [redacted]", line);
        Assert.Contains("[ip]", line);
        Assert.Contains("[email]", line);
        Assert.Contains("Bearer [redacted]", line);
        Assert.DoesNotContain("hunter2", line);
        Assert.DoesNotContain("203.0.113.7", line);
        Assert.DoesNotContain("bob@example.com", line);
        Assert.Contains(File.ReadLines(Path.Combine(FileLogger.LogDirectory, "nordevio.log")), l => l.Contains(code));
    }
}
