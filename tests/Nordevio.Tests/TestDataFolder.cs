using System.Runtime.CompilerServices;

namespace Nordevio.Tests;

static class TestDataFolder
{
    // The client keeps its files under LocalApplicationData, which .NET reads from XDG_DATA_HOME here:
    // the tests point it at a temporary folder before any class reads it.
    [ModuleInitializer]
    internal static void Init()
    {
        var folder = Path.Combine(Path.GetTempPath(), "nordevio-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        AppDomain.CurrentDomain.ProcessExit += (_, _) => { try { Directory.Delete(folder, true); } catch (IOException) { } };
    }
}
