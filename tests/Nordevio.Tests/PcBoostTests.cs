using System.Diagnostics;
using ApiClient;
using App.Multimedia;
using Microsoft.Win32;
using Resources;
using Xunit;

namespace Nordevio.Tests;

// One class: the tweak tests share the backup file.
public class PcBoostTests
{
    [Fact]
    public async Task Recommended_preset_chooses_its_tweaks_and_the_backup_gives_their_prior_values_back()
    {
        var chosen = TweakApplier.ChooseCategory(StringTable.LoadString5269()).ToList();
        Assert.Equal(Enum.GetValues<TweakId>().Distinct(), chosen.Select(c => c.Tweak));
        Assert.Equal(new[] { TweakId.FullscreenOptimizations, TweakId.MouseAcceleration, TweakId.GamesTaskPriority, TweakId.SystemResponsiveness,
            TweakId.PowerThrottling, TweakId.GameCapture, TweakId.PerformancePlan, TweakId.PowerScheme }, chosen.Where(c => c.Enable).Select(c => c.Tweak));
        Assert.DoesNotContain(TweakApplier.ChooseCategory("balanced"), c => c.Enable);

        var backup = new TweakApplier.SettingsState { PowerScheme = "381b4222-f694-41f0-9685-ff5bb260df2e" };
        backup.Registry["HKCU|Control Panel\\Mouse|MouseSpeed"] = TweakApplier.RecordValue("1", RegistryValueKind.String);
        backup.Registry["HKLM|SOFTWARE\\Profile|SystemResponsiveness"] = TweakApplier.RecordValue(20, RegistryValueKind.DWord);
        backup.Registry["HKLM|SOFTWARE\\Profile|Lines"] = TweakApplier.RecordValue(new[] { "a", "b" }, RegistryValueKind.MultiString);
        backup.Registry["HKCU|System\\GameConfigStore|GameDVR_FSEBehaviorMode"] = null;
        backup.ServiceStart["SysMain"] = "auto";
        await TweakApplier.SaveBackupAsync(backup);

        var read = await TweakApplier.LoadBackupAsync();
        Assert.NotNull(read);
        Assert.Equal(backup.PowerScheme, read.PowerScheme);
        Assert.Equal("auto", read.ServiceStart["SysMain"]);
        Assert.Null(read.Registry["HKCU|System\\GameConfigStore|GameDVR_FSEBehaviorMode"]);
        Assert.Equal<(object, RegistryValueKind)?>(("1", RegistryValueKind.String), TweakApplier.ReadRecorded(read.Registry["HKCU|Control Panel\\Mouse|MouseSpeed"]!));
        Assert.Equal<(object, RegistryValueKind)?>((20, RegistryValueKind.DWord), TweakApplier.ReadRecorded(read.Registry["HKLM|SOFTWARE\\Profile|SystemResponsiveness"]!));
        Assert.Equal(new[] { "a", "b" }, TweakApplier.ReadRecorded(read.Registry["HKLM|SOFTWARE\\Profile|Lines"]!)!.Value.Data);
    }

    // Each tweak the switch handles calls the registry or a Windows tool, which Linux refuses; the default branch returns quietly.
    [Fact]
    public async Task Every_pc_boost_toggle_reaches_a_tweak_that_changes_windows()
    {
        TweakId[] toggles = { TweakId.ReduceInputLag, TweakId.ReduceKeyboardInputTime, TweakId.DisablePerformanceCounters, TweakId.MaximumGamePerformance,
            TweakId.MinimumBackgroundPriority, TweakId.DisableNetworkPowerSaving, TweakId.DisableGameBarRecording, TweakId.KeepAllCoresActive,
            TweakId.DisableNtfsLastAccess, TweakId.DisableSysMain, TweakId.DisableWindowsSearch, TweakId.UltimatePerformanceMode };
        foreach (var toggle in toggles)
            await Assert.ThrowsAnyAsync<SystemException>(() => TweakApplier.ApplyTweakAsync(toggle, false));
    }

    [Fact]
    public async Task Missing_or_damaged_backup_restores_nothing_and_says_so()
    {
        File.Delete(TweakApplier.BackupPathNew);
        var missing = await Assert.ThrowsAsync<InvalidOperationException>(TweakApplier.RestoreDefaultsAsync);
        Assert.Equal(StringTable.TweakBackupUnreadableText(), missing.Message);

        Directory.CreateDirectory(Path.GetDirectoryName(TweakApplier.BackupPathNew)!);
        await File.WriteAllTextAsync(TweakApplier.BackupPathNew, "{\"Registry\": {\"HKCU|");
        var damaged = await Assert.ThrowsAsync<InvalidOperationException>(TweakApplier.RestoreDefaultsAsync);
        Assert.Equal(StringTable.TweakBackupUnreadableText(), damaged.Message);
    }

    [Fact]
    public void Ram_cleaner_spares_itself_and_the_allow_list_kept_in_the_settings()
    {
        using var child = Process.Start("sleep", "30");
        try
        {
            var settings = new AppSettings();
            Assert.Contains(child.Id, Ids(RamCleaner.Targets(settings.RamCleanerAllowList)));
            settings.RamCleanerAllowList.Add("SLEEP");
            var targets = Ids(RamCleaner.Targets(settings.RamCleanerAllowList));
            Assert.DoesNotContain(child.Id, targets);
            Assert.DoesNotContain(Environment.ProcessId, targets);
            Assert.NotEmpty(targets);
        }
        finally
        {
            child.Kill();
        }
    }

    [Fact]
    public void Dns_servers_to_restore_are_remembered_per_adapter()
    {
        DnsStatus.RememberPrevious(new List<DnsStatus.AdapterDns>
        {
            new() { Name = "Ethernet", Servers = { "192.168.1.1", "9.9.9.9" } },
            new() { Name = "Wi-Fi" },
        });

        var remembered = DnsStatus.LoadPrevious();
        Assert.NotNull(remembered);
        Assert.Equal(new[] { "Ethernet", "Wi-Fi" }, remembered.Select(a => a.Name));
        Assert.Equal(new[] { "192.168.1.1", "9.9.9.9" }, remembered[0].Servers);
        Assert.Empty(remembered[1].Servers);
    }

    private static List<int> Ids(List<Process> processes)
    {
        var ids = processes.Select(p => p.Id).ToList();
        processes.ForEach(p => p.Dispose());
        return ids;
    }
}
