using ApiClient;
using Xunit;

namespace Nordevio.Tests;

public class SettingsStoreTests
{
    static readonly string SettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Nordevi", "settings.json");

    [Fact]
    public async Task Settings_are_saved_and_read_back_and_a_missing_or_damaged_file_reads_as_defaults()
    {
        Assert.False(File.Exists(SettingsPath));
        Assert.Equal("", SettingsStore.ReadMode());
        Assert.True((await SettingsStore.LoadAsync()).MinimizeToTray);

        SettingsStore.SaveSetting("fa");
        var settings = await SettingsStore.LoadAsync();
        Assert.Equal("fa", settings.Language);
        settings.MinimizeToTray = false;
        settings.AutoSwitchLossPercent = 7.5;
        settings.PinnedGameIds.Add("game-1");
        await SettingsStore.SaveAsync(settings);

        var read = await SettingsStore.LoadAsync();
        Assert.Equal("fa", SettingsStore.ReadMode());
        Assert.False(read.MinimizeToTray);
        Assert.Equal(7.5, read.AutoSwitchLossPercent);
        Assert.Equal(new[] { "game-1" }, read.PinnedGameIds);

        File.WriteAllText(SettingsPath, "{\"MinimizeToTray\": fal");
        Assert.True((await SettingsStore.LoadAsync()).MinimizeToTray);
        Assert.Equal("", SettingsStore.ReadMode());
    }
}
