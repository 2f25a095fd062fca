/*
 * Drives the main window's connected-session view: it switches between the home, connecting and
 * connected pages, fills the connected and download-mode panels from the chosen route and game,
 * and tracks tunnel traffic while the session lasts. BeginConnectionSession first calls
 * ResetConnectedState, which tears down the prior session, then records baseline counters and the
 * route's probed latency, loss and jitter, and starts ConnectAsync with a fresh cancellation
 * token. UpdateTrafficStats turns successive tunnel counter samples into totals and rates.
 * RefreshTrafficOverlay splits those totals across the selected game and app process groups using
 * an AnalyzerHistory that RebuildTrafficSources builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client;

public partial class MainWindow
{
/// <summary>
/// Start of the current session in UTC, set by BeginConnectionSession and cleared to null by
/// ResetConnectedState.
/// </summary>
private DateTime? connectedSince;
private bool isDownloadMode;
/// <summary>
/// Token source passed to ConnectAsync; ResetConnectedState cancels and disposes it so a new
/// session stops the previous one's work.
/// </summary>
private CancellationTokenSource? toastCancelSource;
/// <summary>
/// Most recent tunnel counter sample, which UpdateTrafficStats uses as the "previous" point for
/// rate calculation.
/// </summary>
private AnalyzerTarget? primaryAnalyzerTarget;
/// <summary>
/// Baseline sample that session totals are measured from; it is replaced whenever counters drop
/// below it.
/// </summary>
private AnalyzerTarget? secondaryAnalyzerTarget;
private long? lastBytesReceived;
/// <summary>
/// Per-process traffic history for the current groups; null in download mode or after
/// ClearTrafficSources.
/// </summary>
private AnalyzerHistory? analyzerLog;
/// <summary>
/// GetLoadBrush reads this value as the link capacity in Mbps; zero or less turns load colouring
/// off.
/// </summary>
private double packetLossValue;

private void ShowHomePage()
{
    HomePage.Visibility = Visibility.Visible;
    ServerPage.Visibility = Visibility.Collapsed;
    ConnectingPage.Visibility = Visibility.Collapsed;
    ConnectedPage.Visibility = Visibility.Collapsed;
    DownloadPage.Visibility = Visibility.Collapsed;
    DownloadConnectedPage.Visibility = Visibility.Collapsed;
    ConsoleRoutePage.Visibility = Visibility.Collapsed;
    DnsPage.Visibility = Visibility.Collapsed;
    VlanPage.Visibility = Visibility.Collapsed;
    UpdateContinueButton();
}

/// <summary>
/// Same page switch as ShowHomePage, but ends with RestoreLastGame instead of UpdateContinueButton.
/// </summary>
private void ShowHomeAndRefresh()
{
    HomePage.Visibility = Visibility.Visible;
    ServerPage.Visibility = Visibility.Collapsed;
    ConnectingPage.Visibility = Visibility.Collapsed;
    ConnectedPage.Visibility = Visibility.Collapsed;
    DownloadPage.Visibility = Visibility.Collapsed;
    DownloadConnectedPage.Visibility = Visibility.Collapsed;
    ConsoleRoutePage.Visibility = Visibility.Collapsed;
    DnsPage.Visibility = Visibility.Collapsed;
    VlanPage.Visibility = Visibility.Collapsed;
    RestoreLastGame();
}

private void ShowConnectingPage()
{
    HomePage.Visibility = Visibility.Collapsed;
    ServerPage.Visibility = Visibility.Collapsed;
    ConnectingPage.Visibility = Visibility.Visible;
    ConnectedPage.Visibility = Visibility.Collapsed;
    DownloadPage.Visibility = Visibility.Collapsed;
    DownloadConnectedPage.Visibility = Visibility.Collapsed;
    ConsoleRoutePage.Visibility = Visibility.Collapsed;
    DnsPage.Visibility = Visibility.Collapsed;
    VlanPage.Visibility = Visibility.Collapsed;
    // Resets the progress display to zero so a new attempt does not show the previous attempt's
    // progress.
    SetConnectProgress(0, StringTable.ConnectingProgressText(), 0);
}

private void ConnectedHeroBannerBorder_SizeChanged(object sender, SizeChangedEventArgs e)
{
    // Insets the clip by 2 pixels, clamped at zero, because a WPF Rect with negative width or
    // height throws while the border is still being laid out.
    var width = Math.Max(0, ConnectedHeroBannerBorder.ActualWidth - 2);
    var height = Math.Max(0, ConnectedHeroBannerBorder.ActualHeight - 2);
    ConnectedHeroBannerContent.Clip = new RectangleGeometry(new Rect(0, 0, width, height), 11, 11);
}

/// <summary>
/// The isDownloadMode flag picks which of the two connected pages is shown, but both control sets
/// are filled, so either page is current if the mode flips.
/// </summary>
private void ShowConnectedPage(GameInfo? game, RouteEntry server)
{
    isConnectButtonActive = false;
    SetBrowseButtonText(StringTable.ConnectedBrowseText());
    ConnectedHeroBannerBorder.Background = ThemeBrushes.Panel;
    HomePage.Visibility = Visibility.Collapsed;
    ServerPage.Visibility = Visibility.Collapsed;
    ConnectingPage.Visibility = Visibility.Collapsed;
    RefreshFriendListVisibility(null);
    StartPollTimer();
    ConnectedPage.Visibility = isDownloadMode ? Visibility.Collapsed : Visibility.Visible;
    DownloadPage.Visibility = Visibility.Collapsed;
    DownloadConnectedPage.Visibility = isDownloadMode ? Visibility.Visible : Visibility.Collapsed;
    if (game is not null)
    {
        ConnectedGameImage.Source = game.IconImage;
        ConnectedGameBannerImage.Source = game.BannerImage;
        ConnectedGameBannerImage.Visibility = game.BannerImage == null ? Visibility.Collapsed : Visibility.Visible;
        ConnectedGameNameText.Text = game.Name;
    }
    else
    {
        ConnectedGameImage.Source = null;
        ConnectedGameBannerImage.Source = null;
        ConnectedGameBannerImage.Visibility = Visibility.Collapsed;
        // With no game, the label depends on whether the route's ServerMode matches the global
        // mode string, compared case-insensitively.
        ConnectedGameNameText.Text = string.Equals(server.ServerMode, StringTable.GlobalServerMode(), StringComparison.OrdinalIgnoreCase) ? StringTable.GlobalServerLabel() : StringTable.TextAt20394();
    }

    ConnectedServerFlagImage.Source = server.ServerImage;
    ConnectedServerNameText.Text = server.Name;
    ConnectedServerRegionText.Text = server.ExitCountry + (string.IsNullOrWhiteSpace(server.ExitCity) ? string.Empty : StringTable.TextAt12545() + server.ExitCity);
    ConnectedPingText.Text = server.LatencyText;
    ConnectedLossText.Text = server.LossText;
    ConnectedJitterText.Text = server.JitterText;
    ConnectedQualityText.Text = server.RouteQualityText;
    // Three outcomes: the alternate label when WireGuardNt is not in use, the TCP-fallback label
    // when the last connect fell back, otherwise the primary label.
    ConnectedTransportText.Text = !TunnelManager.IsUsingWireGuardNt
        ? StringTable.TransportLabelAlternate()
        : TunnelManager.LastConnectFellBackToTcp
            ? StringTable.TransportLabelTcpFallback()
            : StringTable.TransportLabelPrimary();
    // The same materialised list backs both app lists, so they always show the same selection.
    var protectedApps = AppEntries.Where(DelegateCache2.Instance.IsSelectedValue).ToList();
    ConnectedAppsList.ItemsSource = protectedApps;
    DownloadConnectedAppsList.ItemsSource = protectedApps;
    DownloadConnectedServerFlagImage.Source = server.ServerImage;
    DownloadConnectedServerNameText.Text = server.Name;
    DownloadConnectedServerRegionText.Text = server.ExitCountry + (string.IsNullOrWhiteSpace(server.ExitCity) ? string.Empty : StringTable.TextAt12545() + server.ExitCity);
    DownloadConnectedPingText.Text = server.LatencyText;
    DownloadConnectedLossText.Text = server.LossText;
    DownloadConnectedJitterText.Text = server.JitterText;
    DownloadConnectedQualityText.Text = server.RouteQualityText;
    UpdateSidebarStatusDot();
    SidebarConnectionStatusDot.Fill = ThemeBrushes.Success;
    BeginConnectionSession(server);
}

/// <summary>
/// Sets up per-session state. ResetConnectedState runs first, so the previous session's log,
/// traffic snapshot and token are finished before anything new is recorded.
/// </summary>
private void BeginConnectionSession(RouteEntry server)
{
    ResetConnectedState();
    connectedSince = DateTime.UtcNow;
    // The process traffic monitor is started only outside download mode, which matches
    // RebuildTrafficSources building no groups in that mode.
    if (!isDownloadMode)
    {
        TrafficMonitor.Start(null);
    }
    isStreakSaved = false;
    ReferralExpiry = DateTime.MinValue;
    currentStreak = null;
    bestStreak = null;
    ProfileName = TunnelManager.IsUsingWireGuardNt ? StringTable.ProfileNameNative() : StringTable.ProfileNameAlternate();
    ProfileEmail = settings.RoutingProtocol ?? StringTable.EmptyTextAt9382();
    CpuSamples.Clear();
    MemorySamples.Clear();
    NetworkSamples.Clear();
    // The first counter sample serves as both the previous point and the baseline. If the tunnel
    // reports no stats yet, the baseline stays null and UpdateTrafficStats adopts the first found
    // sample.
    primaryAnalyzerTarget = TunnelManager.GetTrafficStats();
    var firstSample = primaryAnalyzerTarget;
    secondaryAnalyzerTarget = firstSample != null && firstSample.Found ? primaryAnalyzerTarget : null;
    lastBytesSent = null;
    lastBytesReceived = null;
    latencyPeak = 0d;
    jitterValue = 0d;
    LastSyncOffset = DateTimeOffset.MinValue;
    HealthLog.Reset();
    HealthLog.Log(StringTable.SessionStartLogText());
    ConnectedIranPingText.Text = StringTable.TextAt12313();
    ConnectedTunnelPingText.Text = StringTable.TextAt12313();
    ConnectedDownloadText.Text = StringTable.TextAt12670();
    ConnectedUploadText.Text = StringTable.TextAt12670();
    DownloadConnectedDownloadText.Text = StringTable.TextAt12670();
    DownloadConnectedUploadText.Text = StringTable.TextAt12670();
    ApplyStatusBrush();
    ConnectedTotalDownloadText.Text = StringTable.TextAt12679();
    ConnectedTotalUploadText.Text = StringTable.TextAt12679();
    DownloadConnectedTotalDownloadText.Text = StringTable.TextAt12679();
    DownloadConnectedTotalUploadText.Text = StringTable.TextAt12679();
    RebuildTrafficSources();
    // Null probe values count as zero and negatives are clamped, so the graphs start with one
    // valid point each. For example, latency null, loss 1.5 and jitter -2 give the points 0, 1.5
    // and 0.
    var latency = Math.Max(0L, server.LatencyMs ?? 0);
    var lossPercent = Math.Max(0d, server.PacketLossPercent ?? 0d);
    var jitterMs = Math.Max(0d, server.JitterMs ?? 0d);
    AddSample(CpuSamples, latency);
    AddSample(MemorySamples, lossPercent);
    AddSample(NetworkSamples, jitterMs);
    ConnectedPingText.Text = latency.ToString(StringTable.TextAt12665()) + StringTable.TextAt12666();
    ConnectedLossText.Text = lossPercent.ToString(StringTable.TextAt7241()) + StringTable.TextAt12669();
    ConnectedJitterText.Text = jitterMs.ToString(StringTable.TextAt7241()) + StringTable.TextAt12666();
    ConnectedQualityText.Text = GetQualityLabel(latency, lossPercent, jitterMs);
    ConnectedHealthText.Text = StringTable.HealthyStatusText();
    SidebarConnectionStatusDot.Fill = ThemeBrushes.Success;
    UpdateSidebarStatusDot();
    UpdateUptimeText();
    RefreshGraphs();
    toastCancelSource = new CancellationTokenSource();
    // Runs without being awaited; the only way to stop it is the token, which the next
    // ResetConnectedState cancels.
    _ = ConnectAsync(server, toastCancelSource.Token);
    // Presence updating is also not awaited and only runs when the setting is on; the game passed
    // is whatever the combo box currently holds.
    if (settings.DiscordStatus)
    {
        _ = new DiscordPresenceUpdater { Owner = this, Route = server, Group = GameComboBox.SelectedItem as GameInfo, Settings = settings }.UpdatePresenceAsync();
    }
}

/// <summary>
/// Logging and token teardown are each wrapped in try/catch so a failure in one does not stop the
/// rest of the reset.
/// </summary>
private void ResetConnectedState()
{
    try
    {
        HealthLog.Log(StringTable.SessionEndLogText());
        HealthLog.FlushSamples();
    }
    catch
    {
    }

    try
    {
        toastCancelSource?.Cancel();
        toastCancelSource?.Dispose();
    }
    catch
    {
    }

    toastCancelSource = null;
    connectedSince = null;
    CpuSamples.Clear();
    MemorySamples.Clear();
    NetworkSamples.Clear();
    ConnectedPingPolyline.Points.Clear();
    ConnectedLossPolyline.Points.Clear();
    ConnectedJitterPolyline.Points.Clear();
    DownloadConnectedPingPolyline.Points.Clear();
    DownloadConnectedLossPolyline.Points.Clear();
    DownloadConnectedJitterPolyline.Points.Clear();
    ConnectedUptimeText.Text = StringTable.TextAt12682();
    DownloadConnectedUptimeText.Text = StringTable.TextAt12682();
    primaryAnalyzerTarget = null;
    secondaryAnalyzerTarget = null;
    lastBytesSent = null;
    lastBytesReceived = null;
    // Writes the traffic summary log before clearing groups, because the summary needs the
    // analyzer and groups that ClearTrafficSources then discards.
    ClearTrafficSources();
    ConnectedIranPingText.Text = StringTable.TextAt12313();
    ConnectedTunnelPingText.Text = StringTable.TextAt12313();
    ConnectedDownloadText.Text = StringTable.TextAt12670();
    ConnectedUploadText.Text = StringTable.TextAt12670();
    DownloadConnectedDownloadText.Text = StringTable.TextAt12670();
    DownloadConnectedUploadText.Text = StringTable.TextAt12670();
    ApplyStatusBrush();
    ConnectedTotalDownloadText.Text = StringTable.TextAt12679();
    ConnectedTotalUploadText.Text = StringTable.TextAt12679();
    DownloadConnectedTotalDownloadText.Text = StringTable.TextAt12679();
    DownloadConnectedTotalUploadText.Text = StringTable.TextAt12679();
}

/// <summary>
/// Converts bytes per second to decimal megabits. For example, 1,250,000 B/s × 8 / 1,000,000 gives
/// 10, formatted with the table's number format and speed suffix.
/// </summary>
private static string FormatBitsPerSecond(double bytesPerSecond)
{
    bytesPerSecond = Math.Max(0, bytesPerSecond);
    var mbps = bytesPerSecond * 8d / 1_000_000d;
    return mbps.ToString(StringTable.TextAt7234()) + StringTable.SpeedUnitSuffix();
}

/// <summary>
/// Chooses a tier by powers of 1024 with the largest first. For example, 1,536 bytes is 1.5 in the
/// 1024 tier and 3,221,225,472 bytes is 3 in the top tier. Anything under 1024 is printed as a
/// whole number, and negative values are clamped to zero.
/// </summary>
private static string FormatByteCount(long bytes)
{
    bytes = Math.Max(0, bytes);
    if (bytes >= 1024L * 1024L * 1024L) return (bytes / 1024d / 1024d / 1024d).ToString(StringTable.TextAt7234()) + StringTable.TextAt7238();
    if (bytes >= 1024L * 1024L) return (bytes / 1024d / 1024d).ToString(StringTable.TextAt7234()) + StringTable.TextAt7244();
    if (bytes >= 1024L) return (bytes / 1024d).ToString(StringTable.TextAt7241()) + StringTable.TextAt7247();
    return $"{bytes}{StringTable.TextAt7250()}";
}

/// <summary>
/// Resets the four rate labels to the theme's default brush, undoing any load colour from
/// GetLoadBrush.
/// </summary>
private void ApplyStatusBrush()
{
    var defaultBrush = (Brush)FindResource(StringTable.TextAt7511());
    ConnectedDownloadText.Foreground = defaultBrush;
    ConnectedUploadText.Foreground = defaultBrush;
    DownloadConnectedDownloadText.Foreground = defaultBrush;
    DownloadConnectedUploadText.Foreground = defaultBrush;
}

/// <summary>
/// Rebuilds the process groups from scratch. The selected game comes first if it has processes,
/// then each app with selected processes. The analyzer is created over every group's process names
/// plus the friend watcher's allowed IPs, which are null when there is no watcher.
/// </summary>
private void RebuildTrafficSources()
{
    ClearTrafficSources();
    // In download mode no groups or analyzer exist, so the overlay later shows its empty-state
    // text.
    if (isDownloadMode)
    {
        return;
    }

    if (GameComboBox.SelectedItem is GameInfo game && game.Processes.Count > 0)
    {
        PendingActions.Add(new ProcessGroup(game.Name, StringTable.GameGroupKind(), game.IconImage, game.Processes.ToList()));
    }

    foreach (var app in AppEntries.Where(DelegateCache2.Instance.HasSelectedProcesses2))
    {
        PendingActions.Add(new ProcessGroup(app.Name, StringTable.LoadCachedString727(), app.IconImage, app.Processes.ToList()));
    }

    analyzerLog = AnalyzerHistory.Create(PendingActions.SelectMany(DelegateCache2.Instance.GetProcessNames), friendWatcher?.AllowedIps);
}

/// <summary>
/// Order matters: the snapshot is logged while the analyzer and groups still exist, then the
/// analyzer is disposed and the groups are cleared.
/// </summary>
private void ClearTrafficSources()
{
    LogTrafficSnapshot();
    try
    {
        analyzerLog?.Dispose();
    }
    catch
    {
    }

    analyzerLog = null;
    PendingActions.Clear();
    // Guards against being called before the overlay elements exist.
    if (TrafficStatusOverlay != null)
    {
        TrafficStatusOverlay.Visibility = Visibility.Collapsed;
        TrafficStatusList.ItemsSource = null;
    }
}

/// <summary>
/// Returns (received, sent) bytes since the baseline, each clamped at zero, or null unless both the
/// latest and baseline samples were found.
/// </summary>
private (long, long)? ComputeByteDeltas()
{
    var current = primaryAnalyzerTarget;
    var baseline = secondaryAnalyzerTarget;
    if (current == null || !current.Found || baseline == null || !baseline.Found)
    {
        return null;
    }

    return (Math.Max(0L, current.BytesReceived - baseline.BytesReceived), Math.Max(0L, current.BytesSent - baseline.BytesSent));
}

/// <summary>
/// Writes one warning entry with "name=received/sent" per group and the tunnel totals. When deltas
/// are unavailable a fallback string replaces the totals. Any exception is swallowed so teardown is
/// never interrupted.
/// </summary>
private void LogTrafficSnapshot()
{
    try
    {
        var logger = new ProcessLogger();
        logger.Monitor = analyzerLog;
        if (logger.Monitor == null || PendingActions.Count == 0)
        {
            return;
        }

        var summaries = PendingActions.Select(logger.Summarize);
        var deltas = ComputeByteDeltas();
        var category = StringTable.LoadCachedString728();
        var title = StringTable.LoadCachedString729();
        var received = deltas?.Item1.ToString() ?? StringTable.LoadCachedString732();
        var sent = deltas?.Item2.ToString() ?? StringTable.LoadCachedString732();
        var message = StringTable.LoadCachedString730()
            + string.Join(StringTable.TextAt20504(), summaries)
            + StringTable.LoadCachedString731()
            + received
            + StringTable.LoadCachedString733()
            + sent;
        FileLogger.LogWarning(category, title, message, null);
    }
    catch
    {
    }
}

private void RefreshTrafficOverlay()
{
    // Does nothing unless the overlay is visible, so the periodic refresh is cheap while it is
    // closed.
    var overlayState = new OverlayRowState();
    if (TrafficStatusOverlay == null || TrafficStatusOverlay.Visibility != Visibility.Visible)
    {
        return;
    }

    // While that flag is set, the list comes from UpdateTrafficList instead of the per-process
    // analyzer.
    if (SolvotecOnConnectedPage)
    {
        UpdateTrafficList();
        return;
    }

    overlayState.Monitor = analyzerLog;
    if (overlayState.Monitor == null || PendingActions.Count == 0)
    {
        TrafficStatusList.ItemsSource = null;
        // Distinguishes having no groups at all from having groups but no analyzer.
        TrafficStatusEmptyText.Text = PendingActions.Count == 0 ? StringTable.NoTrafficSourcesText() : StringTable.LoadCachedString734();
        TrafficStatusEmptyText.Visibility = Visibility.Visible;
        return;
    }

    TrafficStatusEmptyText.Visibility = Visibility.Collapsed;
    // Each row holds (group, sent, received) in that order, as produced by Measure2.
    var rows = PendingActions.Select(overlayState.Measure2).ToList();
    overlayState.SecondaryScale = 1d;
    overlayState.PrimaryScale = 1d;
    // Per-process sums can exceed the tunnel's own totals, so each direction is scaled down to
    // fit. For example, a download sum of 4,000 against a tunnel total of 1,000 gives a scale of
    // 0.25. Scales never go above 1.
    var deltas = ComputeByteDeltas();
    if (deltas.HasValue)
    {
        var totals = deltas.Value;
        var downloadSum = rows.Sum(DelegateCache2.Instance.GetLatencySortKey);
        var uploadSum = rows.Sum(DelegateCache2.Instance.GetCount);
        if (downloadSum > totals.Item1 && downloadSum > 0L)
        {
            overlayState.SecondaryScale = (double)totals.Item1 / downloadSum;
        }
        if (uploadSum > totals.Item2 && uploadSum > 0L)
        {
            overlayState.PrimaryScale = (double)totals.Item2 / uploadSum;
        }
    }

    // The scaled rows are sorted by the delegate's label key in descending order and then turned
    // into display rows.
    TrafficStatusList.ItemsSource = rows
        .Select(overlayState.ApplyScale)
        .OrderByDescending(DelegateCache2.Instance.GetLabel)
        .Select(DelegateCache2.Instance.BuildTrafficRow)
        .ToList();
}

private void TrafficStatusButton_Click(object sender, RoutedEventArgs e)
{
    TrafficStatusOverlay.Visibility = Visibility.Visible;
    RefreshTrafficOverlay();
}

private void CloseTrafficStatusButton_Click(object sender, RoutedEventArgs e)
{
    TrafficStatusOverlay.Visibility = Visibility.Collapsed;
}

/// <summary>
/// Closes only when the click lands on the overlay backdrop itself, not on its child controls.
/// </summary>
private void TrafficStatusOverlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
{
    if (e.OriginalSource == (object)TrafficStatusOverlay)
    {
        TrafficStatusOverlay.Visibility = Visibility.Collapsed;
    }
}

/// <summary>
/// Called repeatedly while connected. It refreshes the overlay, then computes totals against the
/// baseline and rates against the previous sample.
/// </summary>
private void UpdateTrafficStats()
{
    RefreshTrafficOverlay();

    var sample = TunnelManager.GetTrafficStats();
    // With no stats, every label shows the placeholder and the previous sample is dropped, so the
    // next found sample starts a new rate interval.
    if (!sample.Found)
    {
        ConnectedDownloadText.Text = StringTable.TextAt12313();
        ConnectedUploadText.Text = StringTable.TextAt12313();
        ConnectedTotalDownloadText.Text = StringTable.TextAt12313();
        ConnectedTotalUploadText.Text = StringTable.TextAt12313();
        DownloadConnectedDownloadText.Text = StringTable.TextAt12313();
        DownloadConnectedUploadText.Text = StringTable.TextAt12313();
        DownloadConnectedTotalDownloadText.Text = StringTable.TextAt12313();
        DownloadConnectedTotalUploadText.Text = StringTable.TextAt12313();
        ApplyStatusBrush();
        primaryAnalyzerTarget = null;
        return;
    }

    // A missing baseline, or counters lower than the baseline, means the counters were reset, so
    // the current sample becomes the new baseline and totals restart from zero.
    if (secondaryAnalyzerTarget is null || !secondaryAnalyzerTarget.Found || sample.BytesReceived < secondaryAnalyzerTarget.BytesReceived || sample.BytesSent < secondaryAnalyzerTarget.BytesSent)
    {
        secondaryAnalyzerTarget = sample;
    }

    var baseline = secondaryAnalyzerTarget;
    ConnectedTotalDownloadText.Text = FormatByteCount(Math.Max(0, sample.BytesReceived - baseline.BytesReceived));
    DownloadConnectedTotalDownloadText.Text = ConnectedTotalDownloadText.Text;
    ConnectedTotalUploadText.Text = FormatByteCount(Math.Max(0, sample.BytesSent - baseline.BytesSent));
    DownloadConnectedTotalUploadText.Text = ConnectedTotalUploadText.Text;

    // The previous sample is replaced before the checks below, so even a skipped tick moves the
    // rate interval forward.
    var previous = primaryAnalyzerTarget;
    primaryAnalyzerTarget = sample;
    // Without a usable previous sample, or if counters went backwards, no rate can be computed, so
    // the placeholder is shown.
    if (previous is null || !previous.Found || sample.BytesReceived < previous.BytesReceived || sample.BytesSent < previous.BytesSent)
    {
        ConnectedDownloadText.Text = StringTable.TextAt12670();
        ConnectedUploadText.Text = StringTable.TextAt12670();
        DownloadConnectedDownloadText.Text = StringTable.TextAt12670();
        DownloadConnectedUploadText.Text = StringTable.TextAt12670();
        ApplyStatusBrush();
        return;
    }

    var elapsedSeconds = (sample.TimestampUtc - previous.TimestampUtc).TotalSeconds;
    // Intervals of 50 ms or less are skipped and the labels keep their last values, which avoids
    // huge spikes from tiny divisors.
    if (elapsedSeconds <= 0.05) return;

    var rxDelta = Math.Max(0, sample.BytesReceived - previous.BytesReceived);
    var txDelta = Math.Max(0, sample.BytesSent - previous.BytesSent);
    // For example, 5,000,000 bytes received over 2 s is 2,500,000 B/s, which is 20 Mbps.
    double rxBytesPerSecond = rxDelta / elapsedSeconds;
    double txBytesPerSecond = txDelta / elapsedSeconds;
    ConnectedDownloadText.Text = FormatBitsPerSecond(rxBytesPerSecond);
    ConnectedUploadText.Text = FormatBitsPerSecond(txBytesPerSecond);
    DownloadConnectedDownloadText.Text = ConnectedDownloadText.Text;
    DownloadConnectedUploadText.Text = ConnectedUploadText.Text;
    double downloadMbps = rxBytesPerSecond * 8d / 1_000_000d;
    double uploadMbps = txBytesPerSecond * 8d / 1_000_000d;
    // These two fields receive the current download and upload Mbps.
    latencyPeak = downloadMbps;
    jitterValue = uploadMbps;
    var downloadBrush = GetLoadBrush(downloadMbps);
    var uploadBrush = GetLoadBrush(uploadMbps);
    ConnectedDownloadText.Foreground = downloadBrush;
    ConnectedUploadText.Foreground = uploadBrush;
    DownloadConnectedDownloadText.Foreground = downloadBrush;
    DownloadConnectedUploadText.Foreground = uploadBrush;
}

/// <summary>
/// Colours by load relative to packetLossValue. With a capacity of 100, a rate of 60 gives a ratio
/// of 0.6, which returns Warning, and a rate of 96 gives Danger. Download mode and a capacity of
/// zero or less always return the default brush.
/// </summary>
private Brush GetLoadBrush(double mbps)
{
    var defaultBrush = (Brush)FindResource(StringTable.TextAt7511());
    if (isDownloadMode) return defaultBrush;

    var portCapacityMbps = packetLossValue;
    if (portCapacityMbps <= 0) return defaultBrush;

    var usageRatio = Math.Max(0, mbps) / portCapacityMbps;
    if (usageRatio >= 0.95) return ThemeBrushes.Danger;
    if (usageRatio >= 0.50) return ThemeBrushes.Warning;
    return defaultBrush;
}

/// <summary>
/// Sorts by the key the delegate returns, then takes the middle value, or the mean of the two
/// middle values for even counts. For example, 1, 3, 5, 7 gives (3 + 5) / 2 = 4. An empty input
/// gives 0.
/// </summary>
private static double ComputeMedian(IEnumerable<double> values)
{
    var sorted = values.OrderBy(DelegateCache2.Instance.GetAbsoluteValue).ToArray();
    if (sorted.Length == 0) return 0;
    var mid = sorted.Length / 2;
    if ((sorted.Length & 1) == 1) return sorted[mid];
    return (sorted[mid - 1] + sorted[mid]) / 2d;
}

/// <summary>
/// Keeps a rolling window of at most 60 non-negative values and drops the oldest first.
/// </summary>
private static void AddSample(Queue<double> values, double value)
{
    values.Enqueue(Math.Max(0, value));
    while (values.Count > 60) values.Dequeue();
}

/// <summary>
/// Holds the analyzer so Summarize can be passed as a method group to Select. Callers must set
/// Monitor to a non-null value first, as LogTrafficSnapshot checks.
/// </summary>
private sealed class ProcessLogger
{
    public AnalyzerHistory? Monitor;

    internal string Summarize(ProcessGroup group)
    {
        var (received, sent) = Monitor!.GetBytes(group.Processes);
        return $"{group.Name}={received}/{sent}";
    }
}

/// <summary>
/// Carries the analyzer and per-direction scales for the overlay. Measure2 and ApplyScale depend on
/// Monitor and the scales being set before rows are projected.
/// </summary>
private sealed class OverlayRowState
{
    public AnalyzerHistory? Monitor;
    public double PrimaryScale = 1d;
    public double SecondaryScale = 1d;

    internal (ProcessGroup, long, long) Measure2(ProcessGroup group)
    {
        var (received, sent) = Monitor!.GetBytes(group.Processes);
        return (group, sent, received);
    }

    /// <summary>
    /// Item2 (sent) is scaled by PrimaryScale, which is derived from upload totals, and Item3
    /// (received) by SecondaryScale, from download totals. Both are truncated toward zero by the
    /// long cast.
    /// </summary>
    internal (ProcessGroup, long, long) ApplyScale((ProcessGroup, long, long) row)
    {
        return (row.Item1, (long)(row.Item2 * PrimaryScale), (long)(row.Item3 * SecondaryScale));
    }
}
}
