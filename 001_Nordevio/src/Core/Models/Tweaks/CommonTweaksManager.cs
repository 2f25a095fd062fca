using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Win32;
using Resources;

namespace App.Multimedia
{
    /// <summary>
    /// Applies and reverts the system tweaks, and keeps their original state in a JSON backup
    /// file so that every change can be put back later.
    /// </summary>
    public static class TweakApplier
    {
        /// <summary>Snapshot of the pre-apply state, recorded the first time each value is touched.</summary>
        internal sealed class SettingsState
        {
            /// <summary>Original registry values; a null value means the value did not exist.</summary>
            public Dictionary<string, string?> Registry { get; set; } = new();

            /// <summary>Service start types to restore, keyed by service name.</summary>
            public Dictionary<string, string?> ServiceStart { get; set; } = new();

            /// <summary>Active power scheme, captured before the power tweaks switch it.</summary>
            public string? PowerScheme { get; set; }
        }

        /// <summary>
        /// Recorded "original" value for one registry named value. <see cref="Value"/> is the
        /// stored value as text; MULTI_SZ lines are joined by newlines.
        /// </summary>
        internal sealed class RegistryValueEntry
        {
            /// <summary>
            /// Null only when the JSON holds no value; ReadRecorded then writes the fallback text.
            /// </summary>
            public string? Value { get; set; }
            public RegistryValueKind Kind { get; set; }

            /// <summary>
            /// JsonSerializer uses this constructor when reading entries back.
            /// </summary>
            public RegistryValueEntry() { }

            public RegistryValueEntry(string? value, RegistryValueKind kind)
            {
                Value = value;
                Kind = kind;
            }
        }

        /// <summary>Backup file in the older data folder; still read and removed on restore.</summary>
        private static readonly string BackupPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            StringTable.LegacyDataFolder(), StringTable.LoadString5272());

        /// <summary>Backup file in the current data folder; this is where the snapshot is written.</summary>
        internal static readonly string BackupPathNew = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            StringTable.TextAt624(), StringTable.LoadString5272());

        /// <summary>
        /// Applies every tweak: the default set is switched on when <paramref name="category"/>
        /// is the default category, all other tweaks are switched off.
        /// </summary>
        public static async Task ApplyCategoryAsync(string category)
        {
            foreach (var (tweak, enable) in ChooseCategory(category))
            {
                await ApplyTweakAsync(tweak, enable);
            }
        }

        /// <summary>Each tweak with whether <paramref name="category"/> switches it on.</summary>
        internal static IEnumerable<(TweakId Tweak, bool Enable)> ChooseCategory(string category)
        {
            // The category name is matched case-insensitively; any other name switches every tweak
            // off.
            bool isDefault = string.Equals(category, StringTable.LoadString5269(), StringComparison.OrdinalIgnoreCase);
            TweakId[] defaultTweaks =
            {
                TweakId.FullscreenOptimizations,
                TweakId.MouseAcceleration,
                TweakId.GamesTaskPriority,
                TweakId.SystemResponsiveness,
                TweakId.PowerThrottling,
                TweakId.GameCapture,
                TweakId.PerformancePlan,
                TweakId.PowerScheme,
            };
            // Enum.GetValues lists each alias of a shared value, so Distinct keeps every tweak
            // value once and no tweak is applied twice.
            return Enum.GetValues<TweakId>().Distinct().Select(tweak => (tweak, isDefault && defaultTweaks.Contains(tweak)));
        }

        /// <summary>Applies the default category.</summary>
        public static Task ApplyDefaultAsync()
        {
            return ApplyCategoryAsync(StringTable.LoadString5269());
        }

        /// <summary>
        /// Switches one tweak on or off. Switching off puts back the value recorded before the
        /// first change. The snapshot is saved afterwards.
        /// </summary>
        public static async Task ApplyTweakAsync(TweakId tweak, bool enable)
        {
            // The snapshot is loaded and saved once per tweak, so within a category each tweak
            // sees what earlier ones recorded. This matters where tweaks share a value, such as
            // the game config key or the power scheme.
            var backup = await LoadBackupAsync() ?? new SettingsState();

            switch (tweak)
            {
                case TweakId.FullscreenOptimizations:
                    // A null value means "put back the recorded original" rather than "write
                    // nothing".
                    ApplyRegistry(backup, RegistryHive.CurrentUser, StringTable.GameConfigKeyPath(), StringTable.FullscreenBehaviorValueName(), enable ? 2 : null, RegistryValueKind.DWord);
                    ApplyRegistry(backup, RegistryHive.CurrentUser, StringTable.GameConfigKeyPath(), StringTable.FullscreenHonorValueName(), enable ? 1 : null, RegistryValueKind.DWord);
                    break;
                case TweakId.MouseAcceleration:
                    ApplyRegistry(backup, RegistryHive.CurrentUser, StringTable.MouseKeyPath(), StringTable.MouseSpeedValueName(), enable ? StringTable.TextAt12665() : null, RegistryValueKind.String);
                    ApplyRegistry(backup, RegistryHive.CurrentUser, StringTable.MouseKeyPath(), StringTable.MouseThresholdValueName(), enable ? StringTable.MouseThresholdData() : null, RegistryValueKind.String);
                    break;
                case TweakId.TimerResolution:
                    ApplyRegistry(backup, RegistryHive.LocalMachine, StringTable.TimerKeyPath(), StringTable.TimerValueName(), enable ? 1 : null, RegistryValueKind.DWord);
                    break;
                case TweakId.GamesTaskPriority:
                    ApplyRegistry(backup, RegistryHive.LocalMachine, StringTable.GamesTaskKeyPath(), StringTable.GpuPriorityValueName(), enable ? 8 : null, RegistryValueKind.DWord);
                    ApplyRegistry(backup, RegistryHive.LocalMachine, StringTable.GamesTaskKeyPath(), StringTable.CpuPriorityValueName(), enable ? 6 : null, RegistryValueKind.DWord);
                    break;
                case TweakId.SystemResponsiveness:
                    ApplyRegistry(backup, RegistryHive.LocalMachine, StringTable.ResponsivenessKeyPath(), StringTable.ResponsivenessValueName(), enable ? 10 : null, RegistryValueKind.DWord);
                    break;
                case TweakId.PowerThrottling:
                    ApplyRegistry(backup, RegistryHive.LocalMachine, StringTable.ThrottlingKeyPath(), StringTable.ThrottlingValueName(), enable ? 0 : null, RegistryValueKind.DWord);
                    break;
                case TweakId.GameCapture:
                    ApplyRegistry(backup, RegistryHive.CurrentUser, StringTable.GameCaptureKeyPath(), StringTable.GameCaptureValueName(), enable ? 0 : null, RegistryValueKind.DWord);
                    ApplyRegistry(backup, RegistryHive.CurrentUser, StringTable.GameConfigKeyPath(), StringTable.GameCaptureStoreValueName(), enable ? 0 : null, RegistryValueKind.DWord);
                    break;
                case TweakId.PerformancePlan:
                    // The scheme must be captured before the switch, or the switched scheme would
                    // be recorded as the original.
                    await EnsurePowerSchemeRecordedAsync(backup);
                    await RunProcessAsync(StringTable.PowerToolFile(), enable ? StringTable.PerformancePlanEnableArguments() : StringTable.PerformancePlanDisableArguments(), true);
                    await RunProcessAsync(StringTable.PowerToolFile(), StringTable.PerformancePlanFollowUpArguments(), true);
                    break;
                case TweakId.DynamicTick:
                    await RunProcessAsync(StringTable.BootToolFile(), enable ? StringTable.DynamicTickEnableArguments() : StringTable.DynamicTickDisableArguments(), true);
                    break;
                case TweakId.PrimaryService:
                    await ApplyServiceStartAsync(backup, StringTable.PrimaryServiceName(), enable);
                    break;
                case TweakId.SecondaryService:
                    await ApplyServiceStartAsync(backup, StringTable.SecondaryServiceName(), enable);
                    break;
                case TweakId.PowerScheme:
                    await EnsurePowerSchemeRecordedAsync(backup);
                    // Switching off goes back to the scheme recorded before the first power
                    // change.
                    await RunProcessAsync(StringTable.PowerToolFile(), enable ? StringTable.SchemeActivateArguments() : StringTable.SetActiveSchemePrefix() + backup.PowerScheme, true);
                    break;
                default:
                    break;
            }

            // The snapshot is written even for tweaks that record nothing.
            await SaveBackupAsync(backup);
        }

        /// <summary>
        /// Puts every recorded registry value, service start type and the power scheme back,
        /// then removes the backup files. Without a readable backup nothing is restored and it throws.
        /// </summary>
        public static async Task RestoreDefaultsAsync()
        {
            // Without a snapshot there is nothing to put back, so restore throws instead of
            // guessing.
            var backup = await LoadBackupAsync() ?? throw new InvalidOperationException(StringTable.TweakBackupUnreadableText());

            foreach (var entry in backup.Registry)
            {
                RestoreRegistryValue(entry.Key, entry.Value);
            }

            foreach (var entry in backup.ServiceStart)
            {
                // Services with a blank start type are left as they are.
                if (string.IsNullOrWhiteSpace(entry.Value))
                    continue;

                await RunProcessAsync(StringTable.ServiceToolFile(),
                    string.Concat(StringTable.ServiceConfigPrefix(), entry.Key, StringTable.ServiceStartSeparator(), entry.Value), true);
            }

            if (!string.IsNullOrWhiteSpace(backup.PowerScheme))
            {
                await RunProcessAsync(StringTable.PowerToolFile(), string.Concat(StringTable.SetActiveSchemePrefix(), backup.PowerScheme), true);
                // The plan commands run only when a scheme was recorded.
                await RunProcessAsync(StringTable.PowerToolFile(), StringTable.PerformancePlanDisableArguments(), true);
                await RunProcessAsync(StringTable.PowerToolFile(), StringTable.PerformancePlanFollowUpArguments(), true);
            }

            // Both files are removed after restoring, so the next apply records the current state
            // afresh. Delete errors are ignored.
            try { File.Delete(BackupPathNew); } catch { }
            try { File.Delete(BackupPath); } catch { }
        }

        /// <summary>
        /// Switches the primary service tweak.
        /// </summary>
        public static Task ApplyPresetEAsync(bool enable)
        {
            return ApplyTweakAsync(TweakId.PrimaryService, enable);
        }

        /// <summary>
        /// Switches the secondary service tweak.
        /// </summary>
        public static Task ApplyPresetFAsync(bool enable)
        {
            return ApplyTweakAsync(TweakId.SecondaryService, enable);
        }

        /// <summary>
        /// Records the value's original state, then writes <paramref name="enabledValue"/>; a null
        /// <paramref name="enabledValue"/> puts the recorded value back instead.
        /// </summary>
        private static void ApplyRegistry(SettingsState backup, RegistryHive hive, string keyPath, string valueName, object? enabledValue, RegistryValueKind kind)
        {
            EnsureRecorded(backup, hive, keyPath, valueName);
            if (enabledValue != null)
            {
                WriteValue(hive, keyPath, valueName, enabledValue, kind);
                return;
            }
            // EnsureRecorded ran just above, so this key is always present in the snapshot.
            var key = RegistryBackupKey(hive, keyPath, valueName);
            RestoreRegistryValue(key, backup.Registry[key]);
        }

        /// <summary>
        /// Records the service's start type to restore once, then either stops and disables the
        /// service or sets the recorded start type and starts it again.
        /// </summary>
        private static async Task ApplyServiceStartAsync(SettingsState backup, string serviceName, bool enable)
        {
            // The start type to restore is taken from fixed strings rather than read from the
            // system, and only the first call stores it.
            if (!backup.ServiceStart.ContainsKey(serviceName))
            {
                backup.ServiceStart[serviceName] = serviceName == StringTable.PrimaryServiceName()
                    ? StringTable.TextAt21105()
                    : StringTable.ServiceDefaultStart();
            }

            // Here "enable" means stop and disable the service. Switching off sets the recorded
            // start type first, then starts the service.
            if (enable)
            {
                await RunProcessAsync(StringTable.ServiceToolFile(), StringTable.ServiceStopPrefix() + serviceName, true);
                await RunProcessAsync(StringTable.ServiceToolFile(), StringTable.ServiceConfigPrefix() + serviceName + StringTable.ServiceDisabledSuffix(), true);
                return;
            }

            await RunProcessAsync(StringTable.ServiceToolFile(), StringTable.ServiceConfigPrefix() + serviceName + StringTable.ServiceStartSeparator() + backup.ServiceStart[serviceName], true);
            await RunProcessAsync(StringTable.ServiceToolFile(), StringTable.ServiceStartPrefix() + serviceName, true);
        }

        /// <summary>Captures the active power scheme once, before it is switched.</summary>
        private static async Task EnsurePowerSchemeRecordedAsync(SettingsState backup)
        {
            // Captured only while blank, so a failed read leaves it null and the next power tweak
            // tries again.
            if (string.IsNullOrWhiteSpace(backup.PowerScheme))
            {
                backup.PowerScheme = await ReadActiveSchemeAsync();
            }
        }

        /// <summary>
        /// Records a registry value's current state, once. Later tweaks that control the same
        /// value add no entries, so the very first recorded value is what restore puts back.
        /// </summary>
        private static void EnsureRecorded(SettingsState backup, RegistryHive hive, string keyPath, string valueName)
        {
            var key = RegistryBackupKey(hive, keyPath, valueName);
            if (backup.Registry.ContainsKey(key))
                return;

            // Reads and writes both use the 64-bit view, so they refer to the same keys whatever
            // the process bitness.
            using var view = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
            using var subKey = view.OpenSubKey(keyPath);
            // Expandable strings are read unexpanded so they are written back as they were stored.
            var data = subKey?.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            // Null data means the value or its key was absent, and restore then deletes the value.
            // When data is non-null, subKey was opened, so GetValueKind is reached only on an open
            // key.
            backup.Registry[key] = data != null ? RecordValue(data, subKey!.GetValueKind(valueName)) : null;
        }

        /// <summary>The recorded JSON entry of a value read from the registry.</summary>
        internal static string RecordValue(object data, RegistryValueKind kind)
        {
            // ReadRecorded splits MULTI_SZ text on '\n', so this join separator and that split
            // must stay matched.
            return JsonSerializer.Serialize(new RegistryValueEntry(
                data is string[] multi ? string.Join(StringTable.TextAt9960(), multi) : Convert.ToString(data, CultureInfo.InvariantCulture),
                kind));
        }

        /// <summary>"hive|keyPath|valueName" — the key under which a registry value is recorded.</summary>
        private static string RegistryBackupKey(RegistryHive hive, string keyPath, string valueName)
        {
            var prefix = hive == RegistryHive.LocalMachine ? StringTable.LoadString5271() : StringTable.LoadString5270();
            return $"{prefix}{StringTable.KeySeparator()}{keyPath}{StringTable.KeySeparator()}{valueName}";
        }

        /// <summary>
        /// Restores one recorded value: writes it back with its original kind, or deletes it
        /// when it didn't exist before.
        /// </summary>
        private static void RestoreRegistryValue(string key, string? json)
        {
            // Only keys that split into three parts are restored. Anything after the second '|'
            // stays in the value name, so the hive and key path must not contain '|'.
            var parts = key.Split('|', 3, StringSplitOptions.None);
            if (parts.Length != 3)
                return;

            // Any prefix other than the local-machine one is treated as the current user.
            var hive = parts[0] == StringTable.LoadString5271() ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            using var view = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
            // CreateSubKey makes the key if it is missing, even when the value is about to be
            // deleted.
            using var subKey = view.CreateSubKey(parts[1], true);
            if (json is null)
            {
                // With false, deleting an already absent value throws nothing.
                subKey.DeleteValue(parts[2], false);
                return;
            }
            var recorded = ReadRecorded(json);
            if (recorded is null)
                return;
            subKey.SetValue(parts[2], recorded.Value.Data, recorded.Value.Kind);
        }

        /// <summary>The value and kind a recorded JSON entry writes back; null when it holds no entry.</summary>
        internal static (object Data, RegistryValueKind Kind)? ReadRecorded(string json)
        {
            var entry = JsonSerializer.Deserialize<RegistryValueEntry>(json);
            if (entry is null)
                return null;
            // Numbers are parsed back from the text RecordValue wrote.
            var data = entry.Kind switch
            {
                RegistryValueKind.DWord when int.TryParse(entry.Value, out var number) => (object)number,
                RegistryValueKind.QWord when long.TryParse(entry.Value, out var number) => number,
                RegistryValueKind.MultiString => (entry.Value ?? StringTable.EmptyTextAt9382()).Split('\n', StringSplitOptions.None),
                _ => entry.Value ?? StringTable.EmptyTextAt9382(),
            };
            return (data, entry.Kind);
        }

        /// <summary>Writes a value under the given hive via the Win32 registry API.</summary>
        private static void WriteValue(RegistryHive hive, string keyPath, string valueName,
            object data, RegistryValueKind kind)
        {
            using var view = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
            using var key = view.CreateSubKey(keyPath, true);
            key.SetValue(valueName, data, kind);
        }

        /// <summary>Queries the active power scheme; null when it can't be found in the output.</summary>
        private static async Task<string?> ReadActiveSchemeAsync()
        {
            var output = await RunProcessAsync(StringTable.PowerToolFile(), StringTable.ActiveSchemeQueryArguments(), true);
            var match = Regex.Match(output ?? StringTable.EmptyTextAt9382(), StringTable.SchemeIdPattern());
            return match.Success ? match.Value : null;
        }

        /// <summary>
        /// Runs a console tool without a window and returns its standard output, or null when
        /// the process could not be started.
        /// </summary>
        internal static async Task<string?> RunProcessAsync(string fileName, string arguments, bool ignoreExitCode)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Process.Start can return null when no process is started.
            using var process = Process.Start(startInfo);
            if (process == null)
                return null;

            var output = await process.StandardOutput.ReadToEndAsync();
            var error = await process.StandardError.ReadToEndAsync();
            await process.WaitForExitAsync();
            // Every call in this class passes true, so exit codes never raise here.
            if (!ignoreExitCode && process.ExitCode != 0)
                throw new InvalidOperationException(error);
            return output;
        }

        /// <summary>Reads the snapshot from the current file, else the older one; null when neither can be read.</summary>
        internal static async Task<SettingsState?> LoadBackupAsync()
        {
            // Any read or parse error ends in null. A corrupt current file does not fall back to
            // the older one, and a file holding the JSON literal null also yields null.
            try
            {
                // The current file takes precedence; the older one is read only when the current
                // one is absent.
                if (File.Exists(BackupPathNew))
                    return JsonSerializer.Deserialize<SettingsState>(await File.ReadAllTextAsync(BackupPathNew));
                if (File.Exists(BackupPath))
                    return JsonSerializer.Deserialize<SettingsState>(await File.ReadAllTextAsync(BackupPath));
            }
            catch
            {
            }
            return null;
        }

        /// <summary>Writes the snapshot as indented JSON to the current backup file.</summary>
        internal static async Task SaveBackupAsync(SettingsState backup)
        {
            // The folder is created first because WriteAllTextAsync does not create missing
            // directories.
            Directory.CreateDirectory(Path.GetDirectoryName(BackupPathNew)!);
            await File.WriteAllTextAsync(BackupPathNew, JsonSerializer.Serialize(backup, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
