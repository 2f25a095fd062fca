/*
 * Fills the subscription panel and the end-of-session report overlay of the main window.
 * UpdateSubscriptionPanel picks one of four display states from isAppRequestOpen and
 * VlanSessionState, and uses the static formatters for byte counts, plan traffic and remaining
 * time. ShowSessionReport writes a SessionReport into the overlay and calls UpdateIssueButton,
 * which resets the star rating and starts or stops the pulsing issue button.
 * SessionIssueButton_Click reads lastReport and opens a modal ReasonsDialog.
 * BuildAdapterStatsPayload turns two adapter counter snapshots into a dictionary of deltas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ApiModels;
using ApiClient;
using App.Applications;
using App.Multimedia;
using Resources;

namespace Nordevio.Client;

public partial class MainWindow
{
    /// <summary>
    /// Report that SessionIssueButton_Click reads its diagnosis from; when it is null, that click
    /// does nothing.
    /// </summary>
    private SessionReport? lastReport;
    /// <summary>
    /// Holds the context passed to the latest ShowSessionReport call, or null when the default game
    /// and server context was used.
    /// </summary>
    private string? reportContextOverride;

    /// <summary>
    /// Branches are checked in order: request not open, then inactive session with VPN use allowed
    /// and a plan, then any other inactive session, then active session. Only the last two show
    /// ExpiresAt, and only the active branch shows the remaining time.
    /// </summary>
    private void UpdateSubscriptionPanel()
    {
        // Returns before writing anything while this control is null, so none of the other
        // controls are touched either.
        if (ProfileSubscriptionStatusText == null)
        {
            return;
        }

        if (!isAppRequestOpen)
        {
            ProfileSubscriptionStatusText.Text = StringTable.fz();
            ProfileSubscriptionStatusText.Foreground = ThemeBrushes.Warning;
            ProfileSubscriptionRemainingText.Text = StringTable.GA();
            ProfileSubscriptionExpiresText.Text = string.Empty;
            SidebarSubscriptionText.Text = StringTable.Ga();
        }
        else if (!VlanSessionState.Active && VlanSessionState.CanUseVpn && VlanSessionState.Plan != null)
        {
            PlanInfo plan = VlanSessionState.Plan;
            ProfileSubscriptionStatusText.Text = (plan.IsFree ? StringTable.GB() : plan.Title.ToUpperInvariant());
            ProfileSubscriptionStatusText.Foreground = ThemeBrushes.Success;
            ProfileSubscriptionRemainingText.Text = FormatPlanTraffic(plan);
            // The period end is shown in local time only when the plan has usage data with a
            // PeriodEnd; otherwise the line stays empty.
            ProfileSubscriptionExpiresText.Text = plan.Usage?.PeriodEnd != null
                ? $"{StringTable.Gb()}{plan.Usage.PeriodEnd.Value.ToLocalTime().ToString(StringTable.GC())}"
                : string.Empty;

            SidebarSubscriptionText.Text = (plan.IsFree ? StringTable.Gc() : plan.Title);
        }
        else if (!VlanSessionState.Active)
        {
            ProfileSubscriptionStatusText.Text = StringTable.GD();
            ProfileSubscriptionStatusText.Foreground = ThemeBrushes.Danger;
            ProfileSubscriptionRemainingText.Text = StringTable.Gd();
            // With no ExpiresAt a fixed text is shown instead of an empty line, unlike the active
            // branch below.
            ProfileSubscriptionExpiresText.Text = ((!VlanSessionState.ExpiresAt.HasValue) ? StringTable.GE() : $"{StringTable.Ge()}{VlanSessionState.ExpiresAt.Value.ToLocalTime().ToString(StringTable.GF())}");
            SidebarSubscriptionText.Text = StringTable.Gd();
        }
        else
        {
            ProfileSubscriptionStatusText.Text = StringTable.Gf();
            ProfileSubscriptionStatusText.Foreground = ThemeBrushes.Success;
            ProfileSubscriptionRemainingText.Text = FormatRemainingTime(VlanSessionState.RemainingSeconds);
            ProfileSubscriptionExpiresText.Text = ((!VlanSessionState.ExpiresAt.HasValue) ? string.Empty : $"{StringTable.GG()}{VlanSessionState.ExpiresAt.Value.ToLocalTime().ToString(StringTable.GF())}");
            SidebarSubscriptionText.Text = FormatRemainingTime(VlanSessionState.RemainingSeconds);
        }
    }

    /// <summary>
    /// 1073741824 is 2^30 and 1048576 is 2^20. For example, 1610612736 bytes gives 1.5 with the
    /// first suffix, and 524288000 bytes falls below the threshold and gives 500 with the second
    /// suffix.
    /// </summary>
    private static string FormatBytes2(long bytes)
    {
        if (bytes >= 1073741824)
        {
            return $"{((double)bytes / 1073741824.0).ToString(StringTable.eF())}{StringTable.TextAt7238()}";
        }

        return $"{((double)bytes / 1048576.0).ToString(StringTable.TextAt12665())}{StringTable.TextAt7244()}";
    }

    /// <summary>
    /// Without a limit, the used amount is followed by a fixed trailing text. With a limit, it
    /// shows used, a separator and the limit.
    /// </summary>
    private static string FormatUsageLine(string label, long usedBytes, long? limitBytes)
    {
        if (!limitBytes.HasValue)
        {
            return label + StringTable.TextAt7070() + FormatBytes2(usedBytes) + StringTable.Gg();
        }

        return $"{label}{StringTable.TextAt7070()}{FormatBytes2(usedBytes)}{StringTable.TextAt12545()}{FormatBytes2(limitBytes.Value)}";
    }

    /// <summary>
    /// Uses a new UsageStats when the plan has none, so the additions below never dereference null.
    /// </summary>
    private static string FormatPlanTraffic(PlanInfo plan)
    {
        UsageStats usage = plan.Usage ?? new UsageStats();
        // One combined line is shown only when a total limit exists and neither per-category limit
        // does. It adds games, apps and download bytes. Otherwise games and apps get separate
        // lines and download bytes are not shown.
        if (plan.TrafficLimitBytes.HasValue && !plan.GamesLimitBytes.HasValue && !plan.AppsLimitBytes.HasValue)
        {
            return FormatUsageLine(StringTable.GH(), usage.GamesBytes + usage.AppsBytes + usage.DownloadBytes, plan.TrafficLimitBytes);
        }

        return FormatUsageLine(StringTable.TextAt20374(), usage.GamesBytes, plan.GamesLimitBytes) + StringTable.@do() + FormatUsageLine(StringTable.Gh(), usage.AppsBytes, plan.AppsLimitBytes);
    }

    private static string FormatRemainingTime(long seconds)
    {
        // Negative input is clamped to zero. For example, -30 becomes 0 and ends in the minutes
        // branch showing 0.
        TimeSpan timeSpan = TimeSpan.FromSeconds(Math.Max(0L, seconds));
        // For 90061 seconds TotalDays is about 1.04, giving 1 day and 1 hour. Minutes are dropped
        // in this branch. Each count adds the extra suffix from da() only when it is not 1.
        if (timeSpan.TotalDays >= 1.0)
        {
            int num = (int)Math.Floor(timeSpan.TotalDays);
            return $"{num}{StringTable.GI()}{((num == 1) ? "" : StringTable.da())}{StringTable.TextAt7070()}{timeSpan.Hours}{StringTable.Gi()}{((timeSpan.Hours == 1) ? "" : StringTable.da())}{StringTable.GJ()}";
        }

        // For 3700 seconds this gives 1 hour and 1 minute, both without the suffix.
        if (timeSpan.TotalHours >= 1.0)
        {
            return $"{timeSpan.Hours}{StringTable.Gi()}{((timeSpan.Hours == 1) ? "" : StringTable.da())}{StringTable.TextAt7070()}{timeSpan.Minutes}{StringTable.Gj()}{((timeSpan.Minutes == 1) ? "" : StringTable.da())}{StringTable.GJ()}";
        }

        return $"{Math.Max(0, timeSpan.Minutes)}{StringTable.Gj()}{((timeSpan.Minutes == 1) ? "" : StringTable.da())}{StringTable.GJ()}";
    }

    /// <summary>
    /// Acts only for the one key compared below. Any other key returns without changing any image.
    /// </summary>
    private void UpdateConnectedGameImages(string key)
    {
        if (key != StringTable.TextAt20420())
        {
            return;
        }

        if (GameComboBox.SelectedItem is GameInfo game)
        {
            SelectedGameIconImage.Source = game.IconImage;
        }

        if (isConnected && connectedGame != null)
        {
            ConnectedGameImage.Source = connectedGame.IconImage;
            ConnectedGameBannerImage.Source = connectedGame.BannerImage;
            // The banner is collapsed when the connected game has no banner image, so no empty box
            // takes space.
            ConnectedGameBannerImage.Visibility = ((connectedGame.BannerImage != null) ? Visibility.Visible : Visibility.Collapsed);
        }
    }

    /// <summary>
    /// Returns null when either snapshot is missing. Type, link speed, gateway RTT and CPU come
    /// from the second snapshot. The error and discard counts are second minus first, clamped at
    /// zero: 7 receive errors after 10 gives 0, not -3. CPU is rounded to one decimal, so 12.345
    /// becomes 12.3.
    /// </summary>
    private Dictionary<string, object> BuildAdapterStatsPayload()
    {
        global::Tunnel.AdapterCounters first = currentStreak;
        global::Tunnel.AdapterCounters second = bestStreak;
        if (first == null || second == null)
        {
            return null;
        }

        return new Dictionary<string, object>
        {
            [StringTable.GK()] = second.AdapterType,
            [StringTable.Gk()] = second.PhysicalLinkMbps,
            [StringTable.GL()] = Math.Max(0L, second.ReceiveErrors - first.ReceiveErrors),
            [StringTable.Gl()] = Math.Max(0L, second.SendErrors - first.SendErrors),
            [StringTable.GM()] = Math.Max(0L, second.ReceiveDiscards - first.ReceiveDiscards),
            [StringTable.Gm()] = Math.Max(0L, second.SendDiscards - first.SendDiscards),
            [StringTable.GN()] = second.GatewayRttMs,
            [StringTable.Gn()] = Math.Round(second.NordevioCpuPercent, 1)
        };
    }

    private void CloseSessionReportButton_Click(object sender, RoutedEventArgs e)
    {
        // Passing null removes the running opacity animation, so the pulse does not keep running
        // while the overlay is hidden.
        SessionIssueButton.BeginAnimation(UIElement.OpacityProperty, null);
        SessionReportOverlay.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Clears the stars and the thanks text for each new report. It also drops any earlier
    /// animation before deciding whether to show the button.
    /// </summary>
    private void UpdateIssueButton(SessionReport report)
    {
        SetStarRating(0);
        SessionRatingThanksText.Text = string.Empty;
        SessionIssueButton.BeginAnimation(UIElement.OpacityProperty, null);
        if (report.Diagnosis?.ShowToUser ?? false)
        {
            SessionIssueButton.Visibility = Visibility.Visible;
            // Fades from full to quarter opacity in 650 ms, then reverses. One full pulse takes
            // 1.3 s and repeats until removed.
            DoubleAnimation animation = new DoubleAnimation(1.0, 0.25, new Duration(TimeSpan.FromMilliseconds(650.0)))
            {
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever
            };
            SessionIssueButton.BeginAnimation(UIElement.OpacityProperty, animation);
            return;
        }

        SessionIssueButton.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Highlights the first rating stars and mutes the rest. 0 mutes all five, 3 highlights stars 1
    /// to 3, and any value of 5 or more highlights all.
    /// </summary>
    private void SetStarRating(int rating)
    {
        Button[] array = new Button[5] { SessionStar1, SessionStar2, SessionStar3, SessionStar4, SessionStar5 };
        for (int i = 0; i < array.Length; i++)
        {
            array[i].Foreground = ((i < rating) ? new SolidColorBrush(Color.FromRgb(245, 197, 66)) : new SolidColorBrush(Color.FromRgb(90, 110, 112)));
        }
    }

    /// <summary>
    /// A non-null contextOverride replaces the game and server line and also switches the network
    /// line to one fixed text.
    /// </summary>
    private void ShowSessionReport(SessionReport report, string contextOverride = null)
    {
        reportContextOverride = contextOverride;
        SessionReportScoreText.Text = report.NordevioScore.ToString();
        SessionReportRatingText.Text = report.Rating;
        SessionReportDurationText.Text = report.Duration.ToString(StringTable.GO());
        // Each nullable metric falls back to the same placeholder text when it has no value.
        // Min/max needs both values.
        SessionReportPingText.Text = ((!report.AverageLatencyMs.HasValue) ? StringTable.TextAt12313() : $"{report.AverageLatencyMs.Value.ToString(StringTable.TextAt12665())}{StringTable.TextAt12666()}");
        SessionReportMinMaxPingText.Text = ((report.MinimumLatencyMs.HasValue && report.MaximumLatencyMs.HasValue) ? $"{report.MinimumLatencyMs.Value.ToString(StringTable.TextAt12665())}{StringTable.TextAt12545()}{report.MaximumLatencyMs.Value.ToString(StringTable.TextAt12665())}{StringTable.TextAt12666()}" : StringTable.TextAt12313());
        SessionReportJitterText.Text = ((!report.AverageJitterMs.HasValue) ? StringTable.TextAt12313() : $"{report.AverageJitterMs.Value.ToString(StringTable.TextAt7241())}{StringTable.TextAt12666()}");
        SessionReportLossText.Text = ((!report.PacketLossPercent.HasValue) ? StringTable.TextAt12313() : $"{report.PacketLossPercent.Value.ToString(StringTable.TextAt7241())}{StringTable.TextAt12669()}");
        SessionReportStabilityText.Text = $"{report.StabilityScore}{StringTable.TextAt12669()}";
        SessionReportSpikesText.Text = report.PingSpikeCount.ToString();
        SessionReportDisconnectsText.Text = report.DisconnectCount.ToString();
        SessionReportContextText.Text = contextOverride ?? ((connectedGame?.Name ?? StringTable.dx()) + StringTable.@do() + (connectedServer?.Name ?? StringTable.Go()));
        // Score bands: 85 and above gets the first text and success colour, 70 to 84 the warning
        // style, below 70 the danger style. For example, 84 is warning and 69 is danger.
        SessionReportHealthText.Text = ((report.NordevioScore >= 85) ? StringTable.GQ() : ((report.NordevioScore >= 70) ? StringTable.Gp() : StringTable.GP()));
        SessionReportHealthText.Foreground = ((report.NordevioScore >= 85) ? ThemeBrushes.Success : ((report.NordevioScore >= 70) ? ThemeBrushes.Warning : ThemeBrushes.Danger));
        SessionReportNetworkText.Text = ((contextOverride != null) ? StringTable.GS() : (string.IsNullOrWhiteSpace(networkLabel) ? StringTable.Gr() : (StringTable.Gq() + networkLabel + StringTable.GR())));

        UpdateIssueButton(report);
        SessionReportOverlay.Visibility = Visibility.Visible;
        // Layout is updated before BringIntoView so the now-visible overlay has measured positions
        // to scroll to.
        SessionReportOverlay.UpdateLayout();
        // Raises the close button within its parent panel so it draws above overlapping siblings
        // before it takes focus.
        Panel.SetZIndex(SessionReportCloseButton, 50);
        SessionReportCloseButton.BringIntoView();
        SessionReportCloseButton.Focus();
    }

    private void SessionIssueButton_Click(object sender, RoutedEventArgs e)
    {
        SessionReport report = lastReport;
        DiagnosisInfo diagnosis = report?.Diagnosis;
        // Mirrors UpdateIssueButton: without a diagnosis marked ShowToUser, no dialog opens.
        if (diagnosis == null || !diagnosis.ShowToUser)
        {
            return;
        }

        List<string> reasons = new List<string>();
        // Values are rounded before being passed to DiagnosticsWindow.ToPersianDigits. For
        // example, a gateway average of 41.6 ms becomes 42.
        if (diagnosis.ReasonCodes.Contains(StringTable.Gs()) && diagnosis.GatewayAverageMs.HasValue)
        {
            double gatewayMs = diagnosis.GatewayAverageMs.GetValueOrDefault();
            reasons.Add(StringTable.GT() + DiagnosticsWindow.ToPersianDigits((long)Math.Round(gatewayMs)) + StringTable.Gt());
        }

        // Packet loss is listed from the report whenever it is 1% or more, with no reason code
        // needed. 0.9 is skipped and 1.4 shows as 1.
        if (report.PacketLossPercent.HasValue)
        {
            double packetLoss = report.PacketLossPercent.GetValueOrDefault();
            if (packetLoss >= 1.0)
            {
                reasons.Add(StringTable.GU() + DiagnosticsWindow.ToPersianDigits((long)Math.Round(packetLoss)) + StringTable.Gu());
            }
        }

        if (diagnosis.ReasonCodes.Contains(StringTable.GV()))
        {
            reasons.Add(StringTable.Gv());
        }

        if (diagnosis.ReasonCodes.Contains(StringTable.GW()))
        {
            string entryLossText = string.Empty;
            // The loss figure is added only above 0.5. At 0.5 or below, the reason line is still
            // added without it.
            if (diagnosis.EntryLossPercent.HasValue && diagnosis.EntryLossPercent.GetValueOrDefault() > 0.5)
            {
                entryLossText = StringTable.Gw() + DiagnosticsWindow.ToPersianDigits((long)Math.Round(diagnosis.EntryLossPercent.Value)) + StringTable.GX();
            }

            reasons.Add(StringTable.Gx() + entryLossText + StringTable.GY());
        }

        if (diagnosis.ReasonCodes.Contains(StringTable.Gy()) && diagnosis.EntryUdpLossPercent.HasValue)
        {
            double entryUdpLoss = diagnosis.EntryUdpLossPercent.GetValueOrDefault();
            reasons.Add(StringTable.GZ() + DiagnosticsWindow.ToPersianDigits((long)Math.Round(entryUdpLoss)) + StringTable.Gz());
        }

        if (diagnosis.ReasonCodes.Contains(StringTable.gA()) && report.AverageJitterMs.HasValue)
        {
            double jitter = report.AverageJitterMs.GetValueOrDefault();
            reasons.Add(StringTable.ga() + DiagnosticsWindow.ToPersianDigits((long)Math.Round(jitter)) + StringTable.gB());
        }

        // This closing line is always appended, so the dialog never opens with an empty list.
        reasons.Add(StringTable.gb());
        // Failures while creating or showing the modal dialog are logged and not rethrown, so the
        // click handler does not propagate them.
        try
        {
            ReasonsDialog dialog = new ReasonsDialog(reasons);
            dialog.Owner = this;
            dialog.ShowDialog();
        }
        catch (Exception exception)
        {
            FileLogger.LogEventInformation(StringTable.TextAt10921(), StringTable.gC(), exception, null, null);
        }
    }
}
