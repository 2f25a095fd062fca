/*
 * Measures connection quality for the analyzer panel and handles several window buttons: saving
 * the region, saving logs, removing an app and rating a session. PerformPingAsync probes one or
 * two targets and feeds the results into shared rolling queues (LatencySamples, JitterSamples,
 * LossSamples, ThroughputSamples, EventTimestamps). It derives loss, jitter and a health grade
 * from those queues, writes throttled log entries and appends a line to ErrorMessages. The button
 * handlers change settings, selection lists and UI text, then persist or submit the change through
 * SettingsStore or ApiClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;
namespace Nordevio.Client;
public partial class MainWindow : Window
{
    /// <summary>
    /// Incremented by PerformPingAsync whenever a latency sample spikes above the recent baseline;
    /// shown as the spikes figure in AnalyzerSpikesText.
    /// </summary>
    private int lobbyMemberCount;

    /// <summary>
    /// Probes the active route, updates analyzer metrics and chart, and keeps a rolling result log.
    /// </summary>
    private async Task PerformPingAsync()
    {
        try
        {
            var routeInfo = Probe.GetActiveNetwork();
            string? secondaryTarget = null;
            string? secondaryName = null;
            string activeTarget;
            string activeName;
            // When RegionLabel matches this entry, only the gateway is probed, with fixed
            // replacements used when the gateway equals a specific entry; otherwise the configured
            // address and a second target are probed.
            if (RegionLabel == StringTable.TextAt12303())
            {
                activeTarget = routeInfo.Gateway == StringTable.TextAt7069()
                    ? StringTable.TextAt11468()
                    : routeInfo.Gateway;
                activeName = routeInfo.Gateway == StringTable.TextAt7069()
                    ? StringTable.FallbackGatewayName()
                    : StringTable.LoadCachedString770();
            }
            else
            {
                activeTarget = AddressLabel;
                activeName = PortLabel;
                secondaryTarget = MtuLabel;
                secondaryName = DnsLabel;
            }

            // Both probes are started before either is awaited, so they run concurrently; default
            // means no cancellation token is passed.
            var mainProbeTask = Probe.ProbeConnectAsync(ProtocolLabel, activeTarget, 1100, default);
            Task<ApiResult>? secondaryProbeTask = null;
            if (secondaryTarget is not null)
                secondaryProbeTask =
                    Probe.ProbeConnectAsync(ProtocolLabel, secondaryTarget, 1100, default);

            var primaryResult = await mainProbeTask;
            var secondaryResult = secondaryProbeTask is null
                ? null
                : await secondaryProbeTask;

            // A probe without an average becomes NaN rather than being skipped, so failed probes
            // still take a slot in the rolling window and are filtered out later by
            // double.IsFinite.
            double averageLatency = primaryResult.AverageMs.HasValue ? primaryResult.AverageMs.Value : double.NaN;
            double secondaryLatency = secondaryResult?.AverageMs is long secondaryMs ? secondaryMs : double.NaN;

            var filteredLatencyHistory = LatencySamples.Where(double.IsFinite).ToArray();
            // The check runs before the new sample is enqueued, so a sample is never part of its
            // own baseline. Example: a history average of 100 gives threshold max(120, 135) = 135,
            // so 140 counts as a spike; with an average of 50 the floor of 120 applies.
            if (double.IsFinite(averageLatency) &&
                filteredLatencyHistory.Length > 0 &&
                averageLatency > Math.Max(120, filteredLatencyHistory.Average() + 35))
                lobbyMemberCount++;

            LatencySamples.Enqueue(averageLatency);
            // With no secondary target the secondary queue is emptied, so the chart and statistics
            // never mix in stale secondary samples.
            if (secondaryTarget is not null)
                JitterSamples.Enqueue(secondaryLatency);
            else
                JitterSamples.Clear();

            // Loss is averaged across both probes when both exist. Example: 10 and 0 give 5.
            var packetLoss = secondaryResult is null
                ? primaryResult.PacketLossPercent
                : (primaryResult.PacketLossPercent + secondaryResult.PacketLossPercent) / 2d;
            // Stability is the percentage of probes with at least one success. Example: primary
            // succeeds and secondary fails gives (1 + 0) / 2 * 100 = 50.
            var stability = ((primaryResult.SuccessCount > 0 ? 1 : 0) +
                            (secondaryResult is null ? 0 : secondaryResult.SuccessCount > 0 ? 1 : 0)) /
                           (secondaryResult is null ? 1d : 2d) * 100;
            LossSamples.Enqueue(packetLoss);
            ThroughputSamples.Enqueue(stability);
            EventTimestamps.Enqueue(DateTime.Now);

            // Window size is ReconnectDelaySeconds divided by RetryLimit, never below 30; the
            // divisor is floored at 1 to avoid dividing by zero. Example: 600 / 5 keeps 120
            // points. All five queues are trimmed from the oldest end to that size.
            var maxPointsPerMinute = Math.Max(30, ReconnectDelaySeconds / Math.Max(1, RetryLimit));
            while (LatencySamples.Count > maxPointsPerMinute) LatencySamples.Dequeue();
            while (JitterSamples.Count > maxPointsPerMinute) JitterSamples.Dequeue();
            while (LossSamples.Count > maxPointsPerMinute) LossSamples.Dequeue();
            while (ThroughputSamples.Count > maxPointsPerMinute) ThroughputSamples.Dequeue();
            while (EventTimestamps.Count > maxPointsPerMinute) EventTimestamps.Dequeue();

            var chartedPrimary = LatencySamples.Where(double.IsFinite).ToArray();
            var chartedSecondary = JitterSamples.Where(double.IsFinite).ToArray();

            // The displayed latency falls back to the secondary average when the primary has none;
            // if both are missing, the health grade drops to critical.
            var analyzerLatency = primaryResult.AverageMs ?? secondaryResult?.AverageMs;

            // Jitter is the mean absolute difference between consecutive finite primary samples.
            // Example: 10, 20, 15 gives differences 10 and 5, so jitter is 7.5. With fewer than
            // two samples it is 0.
            var jitterCandidates = chartedPrimary.Length > 1
                ? chartedPrimary.Zip(chartedPrimary.Skip(1), (a, b) => Math.Abs(b - a))
                : Array.Empty<double>();
            var jitter = jitterCandidates.Any() ? jitterCandidates.Average() : 0;

            AnalyzerLatencyText.Text = analyzerLatency is not null
                ? $"{analyzerLatency}{StringTable.TextAt12666()}"
                : StringTable.LoadCachedString959();
            AnalyzerLossText.Text = $"{packetLoss.ToString(StringTable.OneDecimalFormat())}{StringTable.TextAt12669()}";
            AnalyzerJitterText.Text = $"{jitter.ToString(StringTable.OneDecimalFormat())}{StringTable.TextAt12666()}";
            AnalyzerSpikesText.Text = lobbyMemberCount.ToString();
            // Stable requires loss under 2 and jitter under 15. Weak loosens this to loss under 8
            // and jitter under 35. Anything else, or no latency at all, is critical. Example: loss
            // 5 and jitter 20 is weak.
            var isStable = analyzerLatency is not null && packetLoss < 2 && jitter < 15;
            var isWeak = analyzerLatency is not null && packetLoss < 8 && jitter < 35;
            AnalyzerHealthText.Text = isStable
                ? StringTable.GetString6332()
                : isWeak
                    ? StringTable.UnstableStatusText()
                    : StringTable.CriticalStatusText();
            AnalyzerHealthText.Foreground = isStable
                ? ThemeBrushes.Success
                : isWeak
                    ? ThemeBrushes.Warning
                    : ThemeBrushes.Danger;

            var now = DateTimeOffset.UtcNow;
            // SessionStartedAt is used here as a throttle, so the summary warning is written at
            // most once every 30 seconds; a missing latency is logged as -1.
            if (now - SessionStartedAt >= TimeSpan.FromSeconds(30))
            {
                SessionStartedAt = now;
                FileLogger.LogWarning(
                    StringTable.LoadCachedString761(),
                    StringTable.GetString6333(),
                    $"{StringTable.LoadCachedString763()}{ProtocolLabel}{StringTable.LoadCachedString764()}{RegionLabel}" +
                    $"{StringTable.GetString6334()}{analyzerLatency ?? -1}" +
                    $"{StringTable.GetString6335()}{packetLoss.ToString(StringTable.TextAt7241())}" +
                    $"{StringTable.GetString6336()}{jitter.ToString(StringTable.TextAt7241())}" +
                    $"{StringTable.LoadCachedString768()}{lobbyMemberCount}",
                    null);
            }

            // Non-stable readings write an error at most once every 45 seconds, tracked through
            // SessionEndedAt. The issue code distinguishes weak from critical.
            if (!isStable && now - SessionEndedAt >= TimeSpan.FromSeconds(45))
            {
                SessionEndedAt = now;
                var issueCode = isWeak
                    ? StringTable.GetString6338()
                    : StringTable.GetString6337();
                FileLogger.LogError(
                    StringTable.LoadCachedString761(),
                    issueCode,
                    $"{StringTable.LoadCachedString763()}{ProtocolLabel}" +
                    $"{StringTable.GetString6334()}{analyzerLatency ?? -1}" +
                    $"{StringTable.GetString6335()}{packetLoss.ToString(StringTable.TextAt7241())}" +
                    $"{StringTable.GetString6336()}{jitter.ToString(StringTable.TextAt7241())}" +
                    $"{StringTable.LoadCachedString768()}{lobbyMemberCount}",
                    null);
            }

            var chartedValues = chartedPrimary
                .Concat(chartedSecondary)
                .ToArray();
            // Statistics combine primary and secondary finite samples; they are skipped when none
            // exist because Average, Min and Max throw on an empty sequence.
            if (chartedValues.Length > 0)
                AnalyzerChartStatsText.Text =
                    $"{StringTable.GetString6339()}{chartedValues.Average().ToString(StringTable.TextAt12665())}" +
                    $"{StringTable.GetString6340()}{chartedValues.Min().ToString(StringTable.TextAt12665())}" +
                    $"{StringTable.GetString6341()}{chartedValues.Max().ToString(StringTable.TextAt12665())}" +
                    $"{StringTable.TextAt12666()}";
            RedrawChart();

            var timestamp =
                $"{DateTime.Now.ToString(StringTable.LoadCachedString783())}{StringTable.TextAt7070()}{activeName}" +
                $"{StringTable.LogLabelSeparator()}{primaryResult.AverageMs?.ToString() ?? StringTable.LoadCachedString784()}" +
                $"{StringTable.LogLatencyUnit()}";
            if (secondaryResult is not null)
                timestamp += $"{StringTable.TextAt7070()}{secondaryName}{StringTable.LogLabelSeparator()}" +
                             $"{secondaryResult.AverageMs?.ToString() ?? StringTable.LoadCachedString784()}" +
                             $"{StringTable.LogLatencyUnit()}";
            timestamp += $"{StringTable.GetString6342()}{packetLoss.ToString(StringTable.OneDecimalFormat())}{StringTable.TextAt12669()}";
            // ErrorMessages is capped at 1000 entries by removing the oldest ones in a single
            // range.
            ErrorMessages.Add(timestamp);
            if (ErrorMessages.Count > 1000)
                ErrorMessages.RemoveRange(0, ErrorMessages.Count - 1000);
        }
        catch (Exception ex)
        {
            // Any failure during probing or UI updates is recorded in the same list and logged, so
            // the exception does not escape the caller.
            ErrorMessages.Add($"{DateTime.Now.ToString(StringTable.LoadCachedString783())}{StringTable.GetString6343()}{ex.Message}");
            FileLogger.LogEventInformation(StringTable.LoadCachedString761(), StringTable.GetString6344(), ex, null, null);
        }
    }

    /// <summary>
    /// Sends the chosen region to the service, retrying once after reloading the profile.
    /// </summary>
    private async Task<bool> SaveRegionAsync(bool silent)
    {
        // Nothing is sent without activityDetails, and the method returns false without showing a
        // message.
        if (string.IsNullOrWhiteSpace(activityDetails))
            return false;
        // For this DefaultRegion value a specific region must be chosen; the user is told and
        // nothing is sent.
        if (DefaultRegion == StringTable.TextAt13021() && string.IsNullOrWhiteSpace(selectedRegion))
        {
            ShowDnsDetail(Localizer.TranslateText(StringTable.RegionRequiredKey()), true);
            return false;
        }

        try
        {
            var failed = false;
            // The first failure is swallowed on purpose. The catalog is reloaded with
            // LoadCachedCatalogAsync(true) and the call is retried once. A second failure reaches
            // the outer catch, which logs only the exception type name.
            try
            {
                await ApiClient.SetRegionAsync(activityDetails, DefaultRegion, selectedRegion, default);
            }
            catch
            {
                failed = true;
            }

            if (failed)
            {
                await LoadCachedCatalogAsync(true);
                await ApiClient.SetRegionAsync(activityDetails, DefaultRegion, selectedRegion, default);
            }

            // silent suppresses only the success message; failure messages are always shown.
            if (!silent)
                ShowDnsDetail(Localizer.TranslateText(StringTable.RegionSavedKey()), false);
            return true;
        }
        catch (Exception ex)
        {
            FileLogger.LogWarning(StringTable.TextAt12310(), StringTable.GetString6345(), ex.GetType().Name, null);
            ShowDnsDetail(Localizer.TranslateText(StringTable.RegionSaveFailedKey()), true);
            return false;
        }
    }

    private async void SaveLogsButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new SaveFileDialog
        {
            Title = StringTable.SaveLogDialogTitle(),
            Filter = StringTable.GetString6346(),
            FileName = $"{StringTable.GetString6347()}{DateTime.Now.ToString(StringTable.LoadCachedString794())}{StringTable.LogFileExtension()}",
            AddExtension = true,
            DefaultExt = StringTable.LogFileExtension()
        };
        // A cancelled or closed dialog yields null or false, and both end the handler.
        if (!dialog.ShowDialog(this).GetValueOrDefault())
            return;

        try
        {
            var fileCheck = new FileCheckHelper { FilePath = dialog.FileName };
            // IsNameValid runs on a thread-pool thread so the UI stays responsive. Its result only
            // chooses which message is shown.
            var saved = await Task.Run(() => fileCheck.IsNameValid());
            if (saved)
                MessageBoxHelper.Show(StringTable.LogSavedText(), StringTable.SaveLogCaption(), MessageBoxButton.OK, MessageBoxImage.Information, null);
            else
                MessageBoxHelper.Show(StringTable.LogNotSavedText(), StringTable.SaveLogCaption(), MessageBoxButton.OK, MessageBoxImage.Information, null);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.TextAt10921(), StringTable.GetString6348(), ex, null, null);
            MessageBoxHelper.Show(StringTable.LogSaveErrorText(), StringTable.SaveLogCaption(), MessageBoxButton.OK, MessageBoxImage.Error, null);
        }
    }

    /// <summary>
    /// Holds the removed application so Matches can serve as the predicate for List.RemoveAll,
    /// comparing ids case-insensitively.
    /// </summary>
    private sealed class AppSelectionClosure
    {
        public Application2 Target;

        internal bool Matches(string id) => string.Equals(id, Target.Id, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Only buttons whose Tag is an Application2 are handled; anything else is ignored.
    /// </summary>
    private async void ServerPageRemoveAppButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button button || button.Tag is not Application2 app)
            return;

        var selection = new AppSelectionClosure { Target = app };
        selection.Target.IsSelected = false;
        settings.AutoAddedAppIds.RemoveAll(selection.Matches);
        // LogLines is rebuilt from scratch from the entries the cached IsSelectedSecondary
        // predicate accepts. Process names are de-duplicated case-insensitively, so "App.exe" and
        // "app.exe" count once.
        LogLines.Clear();
        foreach (var entry in AppEntries.Where(DelegateCache2.Instance.IsSelectedSecondary))
        {
            foreach (var process in entry.Processes)
            {
                if (!LogLines.Contains(process, StringComparer.OrdinalIgnoreCase))
                    LogLines.Add(process);
            }
        }

        // The list boxes are refreshed by hand because IsSelected was changed on an existing item
        // rather than by replacing the collection.
        AppsListBox.Items.Refresh();
        DownloadAppsListBox.Items.Refresh();
        UpdateAppCounts();
        var selectedApps = AppEntries.Where(DelegateCache2.Instance.IsSelectedTertiary).ToList();
        ServerPageSelectedAppsList.ItemsSource = selectedApps;
        ServerPageSelectedAppsCountText.Text = $"{StringTable.TextAt13056()}{selectedApps.Count}{StringTable.TextAt13058()}";
        // The rebuilt process list is persisted only when the user chose to remember applications.
        if (settings.RememberApplications)
        {
            settings.SelectedApplications = LogLines.ToList();
            await SettingsStore.SaveAsync(settings);
        }
    }

    private async void SessionStarButton_Click(object sender, RoutedEventArgs e)
    {
        // The star value comes from the button's Tag, which must parse as an integer; any other
        // tag is ignored.
        if (sender is not Button button || button.Tag is not string tag || !int.TryParse(tag, out var rating))
            return;

        // The rating and thank-you text are shown even when nothing can be submitted, since the
        // early return comes after them.
        SetStarRating(rating);
        SessionRatingThanksText.Text = StringTable.GetString6349();
        var link = referralLink;
        if (link == null || string.IsNullOrWhiteSpace(activityDetails))
            return;

        try
        {
            // The submission is limited to 5 seconds. A timeout or any other error is logged by
            // type name only and is never shown to the user.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            await ApiClient.SubmitRatingAsync(activityDetails, link, rating, timeout.Token);
        }
        catch (Exception ex)
        {
            FileLogger.LogWarning(StringTable.RatingLogCategory(), StringTable.GetString6350(), ex.GetType().Name, null);
        }
    }
}
