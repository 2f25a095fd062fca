/*
 * Defines private data shapes for process groups, traffic table rows, analyzer server endpoints
 * and their results, plus thin entry points that each forward to awaited window operations. Most
 * entry points are async void, so callers start them without waiting and cannot observe when they
 * finish.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using ApiClient;
using App.Multimedia;
using Resources;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    private sealed partial record ProcessGroup;

    private sealed partial record ProcessGroup(string Name, string Kind, BitmapImage? Icon, List<string> Processes);

    /// <summary>
    /// Init-only properties make rows immutable once built, and the three text columns fall back to
    /// the same StringTable entry when an initializer omits them.
    /// </summary>
    private sealed class TrafficRow
    {
        public string Name { get; init; } = string.Empty;

        public string Kind { get; init; } = string.Empty;

        public BitmapImage? IconImage { get; init; }

        public string DownloadText { get; init; } = StringTable.TextAt12679();

        public string UploadText { get; init; } = StringTable.TextAt12679();

        public string TotalText { get; init; } = StringTable.TextAt12679();
    }

    private sealed record AnalyzerCheckBox(string Name, IReadOnlyList<ServerEndpoint> Endpoints);

    private sealed record ServerEndpoint(
        string Region,
        string Name,
        string Host,
        string Provider,
        int? Port = null);

    private sealed record EndpointStats(ServerEndpoint Endpoint, ApiResult Stats);

    private async void StartRouting()
    {
        await RefreshNotificationsAsync(true);
    }

    /// <summary>
    /// The two refreshes run in order, so statistics start only after access status finishes, and
    /// the catalog load follows both.
    /// </summary>
    private async void RefreshProfile()
    {
        await RefreshAccessStatusAsync();
        await RefreshStatisticsAsync();
        LoadCachedCatalogAsync(false);
    }

    private async void StartConnectionPolling()
    {
        await PollConnectionHealthAsync();
    }

    private async Task SaveSettingsAsync()
    {
        // Failures are logged by exception type name only and swallowed, so callers carry on as if
        // saving succeeded.
        try
        {
            await SettingsStore.SaveAsync(settings);
        }
        catch (Exception ex)
        {
            FileLogger.LogError(StringTable.SettingsLogSource(), StringTable.SettingsSaveFailed(), ex.GetType().Name, null);
        }
    }

    private async void RefreshRewards()
    {
        await LoadRewardsAsync(false);
    }

    private async void RefreshAccounts()
    {
        await LoadAccountsAsync();
    }

    private async void StartConnect()
    {
        await StopVpnAsync(false);
    }
}
