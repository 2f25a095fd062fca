using App.Multimedia;
using Xunit;

namespace Nordevio.Tests;

public class GameFinderTests
{
    [Fact]
    public void Game_is_found_in_a_library_named_by_steams_library_file()
    {
        var root = Directory.CreateTempSubdirectory("steam-").FullName;
        var steam = Path.Combine(root, "Steam");
        var library = Path.Combine(root, "Library2");
        var game = Path.Combine(library, "steamapps", "common", "Orbit Racer");
        Directory.CreateDirectory(Path.Combine(steam, "steamapps"));
        Directory.CreateDirectory(Path.Combine(game, "bin"));
        File.WriteAllText(Path.Combine(steam, "steamapps", "libraryfolders.vdf"),
            $"\"libraryfolders\"\n{{\n\t\"0\"\n\t{{\n\t\t\"path\"\t\t\"{steam}\"\n\t}}\n\t\"1\"\n\t{{\n\t\t\"path\"\t\t\"{library}\"\n\t}}\n}}\n");
        File.WriteAllText(Path.Combine(game, "OrbitRacer.exe"), "");
        File.WriteAllText(Path.Combine(game, "bin", "OrbitRacerWorker.exe"), "");
        try
        {
            BrowserFinder.BuildIndex(steam);

            Assert.Equal(new[] { "OrbitRacerWorker.exe" }, BrowserFinder.FindInstallPaths("OrbitRacer.exe", new[] { "OrbitRacer" }));
            Assert.Equal(new[] { "OrbitRacerWorker.exe" }, BrowserFinder.GetCachedResult("OrbitRacer.exe"));
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }
}
