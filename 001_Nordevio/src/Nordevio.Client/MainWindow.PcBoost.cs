/*
 * Handles the PC Boost page of the main window: single tweak toggles, the recommended and default
 * presets, switching among the system, RAM and DNS panels, and the DNS reset. Every tweak change
 * follows the same order: the system change goes through TweakApplier first, then the matching
 * flag on the shared settings object is updated, then settings are saved and the status text is
 * set. The same partial class also picks an auto-switch route by measured latency, finds the
 * lowest probe ping, caches exit nodes by id and reports a finished traffic session to the API.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;
using Tunnel;
using Forms = System.Windows.Forms;

namespace Nordevio.Client;
public partial class MainWindow : Window
{
    private async void PcTweakToggle_Changed(object? sender, RoutedEventArgs e)
    {
        // While isRewardsLoaded is true the handler does nothing, so checkbox changes in that
        // state apply no tweak and save nothing.
        if (isRewardsLoaded) return;
        if (sender is not CheckBox checkBox) return;
        Dictionary<CheckBox, (TweakId Tweak, Action<bool> Apply)> toggleBindings = new()
        {
            [ReduceInputLagCheckBox] = (TweakId.ReduceInputLag, SetReduceInputLag),
            [ReduceKeyboardCheckBox] = (TweakId.ReduceKeyboardInputTime, SetReduceKeyboardInputTime),
            [DisablePerfCountersCheckBox] = (TweakId.DisablePerformanceCounters, SetDisablePerformanceCounters),
            [MaxGamePerfCheckBox] = (TweakId.MaximumGamePerformance, SetMaximumGamePerformance),
            [MinBackgroundCheckBox] = (TweakId.MinimumBackgroundPriority, SetMinimumBackgroundPriority),
            [DisableNetworkPowerCheckBox] = (TweakId.DisableNetworkPowerSaving, SetDisableNetworkPowerSaving),
            [DisableGameBarCheckBox] = (TweakId.DisableGameBarRecording, SetDisableGameBarRecording),
            [KeepCoresCheckBox] = (TweakId.KeepAllCoresActive, SetKeepAllCoresActive),
            [DisableNtfsCheckBox] = (TweakId.DisableNtfsLastAccess, SetDisableNtfsLastAccess),
            [DisableSysMainCheckBox] = (TweakId.DisableSysMain, SetDisableSysMain),
            [DisableWindowsSearchCheckBox] = (TweakId.DisableWindowsSearch, SetDisableWindowsSearch),
            [UltimatePerformanceCheckBox] = (TweakId.UltimatePerformanceMode, SetUltimatePerformanceMode)
        };
        // The table holds twelve checkboxes; a sender that is not one of them is ignored.
        if (!toggleBindings.TryGetValue(checkBox, out var bindings)) return;
        try
        {
            bool isChecked = checkBox.IsChecked == true;
            // The settings flag is set only after the tweak call returns. If it throws, the setter
            // and the save are skipped and the saved flag keeps its old value.
            await TweakApplier.ApplyTweakAsync(bindings.Tweak, isChecked);
            bindings.Apply(isChecked);
            await SettingsStore.SaveAsync(settings);
            PcBoostStatusText.Text = "PC Boost is updated.";
        }
        catch (Exception ex)
        {
            MessageBoxHelper.Show(ex.Message, "PC Boost Error", MessageBoxButton.OK, MessageBoxImage.Warning, null);
        }
    }

    private async void PcHighPreset_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            PcBoostStatusText.Text = "Applying recommended set...";
            // The category name comes from StringTable, and every tweak in that category is
            // applied in one call. The eight flags below plus PcBoostRecommendedEnabled are then
            // set true. DisablePerformanceCounters, DisableNtfsLastAccess, DisableSysMain and
            // DisableWindowsSearch are left as they were.
            await TweakApplier.ApplyCategoryAsync(StringTable.LoadString5269());
            settings.KeepAllCoresActive = true;
            settings.UltimatePerformanceMode = true;
            settings.DisableGameBarRecording = true;
            settings.DisableNetworkPowerSaving = true;
            settings.MinimumBackgroundPriority = true;
            settings.MaximumGamePerformance = true;
            settings.ReduceKeyboardInputTime = true;
            settings.ReduceInputLag = true;
            settings.PcBoostRecommendedEnabled = true;
            // The UI is refreshed from settings before the save, so the checkboxes reflect the
            // preset even if saving then fails.
            ApplySettingsToUi();
            await SettingsStore.SaveAsync(settings);
            PcBoostStatusText.Text = "Recommended boost set is applied.";
        }
        catch (Exception ex)
        {
            MessageBoxHelper.Show(ex.Message, "PC Boost Error", MessageBoxButton.OK, MessageBoxImage.Warning, null);
        }
    }

    private async void PcDefaultPreset_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Defaults are restored on the system first. All twelve tweak flags and the
            // recommended flag are cleared only if that call succeeds.
            await TweakApplier.RestoreDefaultsAsync();
            ResetOptimizationSettings();
            ApplySettingsToUi();
            await SettingsStore.SaveAsync(settings);
            PcBoostStatusText.Text = "Low Power mode applied.";
        }
        catch (Exception ex)
        {
            MessageBoxHelper.Show(ex.Message, "PC Boost Error", MessageBoxButton.OK, MessageBoxImage.Warning, null);
        }
    }

    private void SetReduceInputLag(bool value) => settings.ReduceInputLag = value;
    private void SetReduceKeyboardInputTime(bool value) => settings.ReduceKeyboardInputTime = value;
    private void SetDisablePerformanceCounters(bool value) => settings.DisablePerformanceCounters = value;
    private void SetMaximumGamePerformance(bool value) => settings.MaximumGamePerformance = value;
    private void SetMinimumBackgroundPriority(bool value) => settings.MinimumBackgroundPriority = value;
    private void SetDisableNetworkPowerSaving(bool value) => settings.DisableNetworkPowerSaving = value;
    private void SetDisableGameBarRecording(bool value) => settings.DisableGameBarRecording = value;
    private void SetKeepAllCoresActive(bool value) => settings.KeepAllCoresActive = value;
    private void SetDisableNtfsLastAccess(bool value) => settings.DisableNtfsLastAccess = value;
    private void SetDisableSysMain(bool value) => settings.DisableSysMain = value;
    private void SetDisableWindowsSearch(bool value) => settings.DisableWindowsSearch = value;
    private void SetUltimatePerformanceMode(bool value) => settings.UltimatePerformanceMode = value;

    /// <summary>
    /// Clears the recommended flag and all twelve tweak flags, the same twelve that the toggle
    /// table binds. The chained assignments set each property in a line to false.
    /// </summary>
    private void ResetOptimizationSettings()
    {
        settings.PcBoostRecommendedEnabled = false;
        settings.ReduceInputLag = settings.ReduceKeyboardInputTime = settings.DisablePerformanceCounters = settings.MaximumGamePerformance = false;
        settings.MinimumBackgroundPriority = settings.DisableNetworkPowerSaving = settings.DisableGameBarRecording = settings.KeepAllCoresActive = false;
        settings.DisableNtfsLastAccess = settings.DisableSysMain = settings.DisableWindowsSearch = settings.UltimatePerformanceMode = false;
    }

    /// <summary>
    /// Shows the given panel and collapses the other two. A panel that is none of the three leaves
    /// all of them collapsed.
    /// </summary>
    private void ShowPcBoostPanel(FrameworkElement panel)
    {
        PcSystemPanel.Visibility = panel == PcSystemPanel ? Visibility.Visible : Visibility.Collapsed;
        PcRamPanel.Visibility = panel == PcRamPanel ? Visibility.Visible : Visibility.Collapsed;
        PcDnsPanel.Visibility = panel == PcDnsPanel ? Visibility.Visible : Visibility.Collapsed;
    }

    private void PcSystemTabButton_Click(object sender, RoutedEventArgs e)
    {
        ShowPcBoostPanel(PcSystemPanel);
    }

    private void PcRamTabButton_Click(object sender, RoutedEventArgs e)
    {
        ShowPcBoostPanel(PcRamPanel);
        // RAM usage and the allow list are re-read on each visit to the tab, so the panel never
        // shows stale values from an earlier visit.
        RefreshRamUsage();
        RefreshAllowList();
    }

    private void PcDnsTabButton_Click(object sender, RoutedEventArgs e)
    {
        ShowPcBoostPanel(PcDnsPanel);
        RefreshDnsCurrent();
    }

    private void DnsBenchmarkButton_Click(object sender, RoutedEventArgs e)
    {
        UpdateDnsServersAsync();
    }

    private async void DnsResetButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // After the reset, the current DNS display is re-read so it shows the restored
            // servers. On failure the display is left untouched and the error is shown.
            await DnsStatus.ResetAsync();
            RefreshDnsCurrent();
        }
        catch (Exception ex)
        {
            MessageBoxHelper.Show(ex.Message, StringTable.ErrorTitle(), MessageBoxButton.OK, MessageBoxImage.Error, null);
        }
    }

    private void DnsResultsList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Sends wheel input to the outer page instead of the list. A positive Delta, such as 120
        // for one notch up, lowers the offset by 120 and scrolls the page up. Marking the event
        // handled keeps the list from scrolling as well.
        PcBoostPage.ScrollToVerticalOffset(PcBoostPage.VerticalOffset - e.Delta);
        e.Handled = true;
    }

    private async Task<RouteEntry?> FindAutoSwitchTargetAsync(RouteEntry current)
    {
        FilterContext context = new FilterContext();
        context.Route = current;
        context.Owner = this;
        // The cutoff is the current UTC time, fixed once per search, and the freshness filter
        // reads it from the context.
        context.Cutoff = DateTime.UtcNow;
        IEnumerable<RouteEntry> candidates = ServerSnapshot.Where(context.IsFreshSibling);
        string mode = settings.AutoSwitchMode;
        IEnumerable<RouteEntry> filtered;
        // The configured mode selects one extra filter. Any mode that matches none of the three
        // named strings falls back to the node-only sibling filter.
        if (mode == StringTable.AutoSwitchModeIndirect())
        {
            filtered = candidates.Where(context.IsIndirectSibling);
        }
        else if (mode == StringTable.AutoSwitchModeSameCountry())
        {
            filtered = candidates.Where(context.HasSameExitCountry);
        }
        else if (mode == StringTable.AutoSwitchModeAny())
        {
            filtered = candidates;
        }
        else
        {
            filtered = candidates.Where(context.IsNodeOnlySibling);
        }
        // At most 12 candidates are probed, which limits how many latency measurements run at
        // once.
        List<RouteEntry> shortlist = filtered.Take(12).ToList();
        if (shortlist.Count == 0) return null;
        // Task.WhenAll returns results in input order, so each entry in Latencies lines up with
        // the shortlist entry at the same index.
        context.Latencies = await Task.WhenAll(shortlist.Select(DelegateCache2.Instance.MeasureLatencyAsync));
        // Candidates are ordered by three keys in turn: the latency sort key, then the count key,
        // then the label. The route from the first tuple is returned.
        return shortlist
            .Select(context.BuildLatencyTuple)
            .OrderBy(DelegateCache2.Instance.GetLatencySortKey)
            .ThenBy(DelegateCache2.Instance.GetCount)
            .ThenBy(DelegateCache2.Instance.GetLabel)
            .First()
            .Item1;
    }

    private async Task<double?> GetLowestPingAsync()
    {
        List<string> names = ServerRecordsByName.Keys.ToList();
        double? best = null;
        // With no named records, a single probe with a null name is used instead of per-name
        // probes.
        if (names.Count == 0)
        {
            foreach (TunnelManager.PathSample sample in await ProbePathsAsync(null))
            {
                // Samples without a value are skipped. For example, samples of 40, no value and 25
                // leave best at 25; if no sample has a value the result stays null.
                if (sample.Ms.HasValue && (!best.HasValue || sample.Ms < best))
                {
                    best = sample.Ms;
                }
            }
            return best;
        }
        foreach (string name in names)
        {
            // Names are probed one after another, not concurrently, and the minimum is kept across
            // all of them.
            foreach (TunnelManager.PathSample sample in await ProbePathsAsync(name))
            {
                if (sample.Ms.HasValue && (!best.HasValue || sample.Ms < best))
                {
                    best = sample.Ms;
                }
            }
        }
        return best;
    }

    private async Task LoadDashboardAsync()
    {
        // The VPN is stopped before the home view refreshes, so the dashboard never shows a
        // running connection.
        await StopVpnAsync(true);
        ShowHomeAndRefresh();
    }

    private async Task<IReadOnlyList<ExitNode>> LoadRoomsAsync(CancellationToken cancellationToken)
    {
        IReadOnlyList<ExitNode> exits = await RouteSelector.GetExitsAsync(ApiClient, activityDetails, cancellationToken);
        foreach (ExitNode exit in exits)
        {
            // Each exit is stored under its id. A repeated id overwrites the earlier entry, so the
            // last exit with that id wins.
            ConnectionsByKey[exit.Id] = exit;
        }
        return exits;
    }

    private async Task SaveTrafficHistoryAsync(TrafficSession session)
    {
        try
        {
            try
            {
                TargetSelection selection = new TargetSelection();
                // This early return still passes through the outer finally, so the session is
                // marked disconnected even when nothing is reported.
                if (string.IsNullOrWhiteSpace(activityDetails)) return;
                selection.Target = ServerRecordsByName.Values.OrderBy(MatchesTargetPrefix).FirstOrDefault();
                uint? sessionPort = selection.Target != null
                    ? TunnelManager.GetSessionId(selection.Target.TargetKey)
                    : TunnelManager.GetSessionId(StringTable.DefaultTargetKey());
                // Without a session id there is nothing to report, so the method stops here.
                if (!sessionPort.HasValue) return;
                string? slug = null;
                // The slug depends on the target. A target whose key does not start with the game
                // prefix (compared ignoring case) takes its slug from the matching download entry.
                // With no target, the selected region's slug is used if it is not blank. A game
                // target sends no slug.
                if (selection.Target != null && !selection.Target.TargetKey.StartsWith(StringTable.GameTargetPrefix(), StringComparison.OrdinalIgnoreCase))
                {
                    slug = DownloadSnapshot.FirstOrDefault(selection.MatchesTargetServer)?.Slug;
                }
                else if (selection.Target == null)
                {
                    slug = string.IsNullOrWhiteSpace(selectedRegions?.Slug) ? null : selectedRegions.Slug;
                }
                bool retry = false;
                try
                {
                    await ApiClient.ReportSessionAsync(activityDetails, sessionPort.Value, slug, default);
                }
                catch (ApiException ex) when (ex.StatusCode == 401 && !string.IsNullOrWhiteSpace(shopCategory))
                {
                    // Only a 401 qualifies for a retry, and only when shopCategory is not blank.
                    // Other API errors reach the outer catch.
                    retry = true;
                }
                // The second report runs only if the session refresh succeeds and activityDetails
                // is still non-blank. If that second call fails, the error is logged below.
                if (retry && await RefreshSessionAsync() && !string.IsNullOrWhiteSpace(activityDetails))
                {
                    await ApiClient.ReportSessionAsync(activityDetails, sessionPort.Value, slug, default);
                }
            }
            catch (Exception ex)
            {
                // Only the exception type name is logged, not its message.
                FileLogger.LogError(StringTable.TextAt13032(), StringTable.SessionReportFailed(), ex.GetType().Name, null);
            }
        }
        finally
        {
            // Runs on every path, including early returns and logged failures, so isConnected
            // always ends false.
            session.isConnected = false;
        }
    }
}
