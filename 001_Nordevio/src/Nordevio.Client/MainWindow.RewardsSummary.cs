/*
 * Renders the rewards panel of the main window from an AchievementSet snapshot: ShowSnapshot fans
 * the snapshot out to one renderer per section (daily combo, weekly chest, season tiers, period
 * summaries, leaderboard, cosmetics) and then derives the state of the claim-all button.
 * StartTimers sets up a one-second tick that refreshes the reset countdown from the cached
 * currentSnapshot, plus a slower thirty-second tick. ShowChangeToast compares the previous
 * snapshot with the new one and raises at most one short toast, which a lazily created timer hides
 * again after four seconds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using App.Models;
using Resources;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    #region Rewards And Quests
    /// <summary>
    /// Created once by StartTimers; its existence is the guard that keeps StartTimers from stacking
    /// duplicate timers.
    /// </summary>
    private DispatcherTimer clockTimer2;
    private DispatcherTimer dnsTimer;
    /// <summary>
    /// Despite its name, only ShowToast and HideToast use this timer, to auto-hide the toast; it
    /// stays null until the first toast.
    /// </summary>
    private DispatcherTimer pcBoostTimer;

    /// <summary>
    /// Writes to the first of two named TextBlocks that FindName resolves; if neither exists, the
    /// text is silently dropped.
    /// </summary>
    private void SetStatusText(string text)
    {
        if (FindName(StringTable.LoadCachedString986()) is System.Windows.Controls.TextBlock primary)
        {
            primary.Text = text;
            return;
        }
        if (FindName(StringTable.LoadCachedString987()) is System.Windows.Controls.TextBlock secondary)
        {
            secondary.Text = text;
        }
    }

    /// <summary>
    /// Idempotent: the early return on an existing clockTimer2 means a second call neither restarts
    /// nor duplicates either timer.
    /// </summary>
    private void StartTimers()
    {
        if (clockTimer2 != null) return;
        clockTimer2 = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        clockTimer2.Tick += (_, _) => UpdateResetCountdown();
        clockTimer2.Start();
        dnsTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(30) };
        dnsTimer.Tick += (_, _) => TimerTickAsync();
        dnsTimer.Start();
    }

    /// <summary>
    /// Each section renderer is called with its slice of the snapshot, and only afterwards is the
    /// claim-all button derived from the same data.
    /// </summary>
    private void ShowSnapshot(AchievementSet summary)
    {
        if (RewardsClockText != null)
        {
            RewardsClockText.Text = $"{summary.Clock.Timezone} - reset {summary.Clock.ResetHour:00}:00";
        }

        UpdateResetCountdown();
        ShowDailyCombo(summary.DailyCombo);
        ShowWeeklyChest(summary.WeeklyChest);
        ShowSeason(summary.Seasons.FirstOrDefault());
        ShowPeriodSummaries(summary.Insights);
        RenderLeaderboard(summary.Leaderboard);
        RenderRewards(summary.Cosmetics, summary.Inventory);

        // Quests are preferred, and Missions are used only when the Quests list is empty; the same
        // fallback appears in ShowChangeToast.
        var hasQuestReward = (summary.Quests.Count > 0 ? summary.Quests : summary.Missions).Any(q => q.Ready && !q.Claimed);
        var hasAchievementReward = summary.Achievements.Any(a => a.Ready && !a.Claimed);
        var hasDailyCombo = summary.DailyCombo.Ready && !summary.DailyCombo.Claimed;
        var hasWeeklyChest = summary.WeeklyChest.Ready && !summary.WeeklyChest.Claimed;
        var hasSeasonalReward = summary.Seasons.Any(s => s.Tiers.Any(t => t.Unlocked && !t.Claimed));
        // The button is enabled when any one source holds a ready, unclaimed reward, and its label
        // and style follow that enabled state.
        if (RewardsClaimAllButton != null)
        {
            RewardsClaimAllButton.IsEnabled = hasQuestReward || hasAchievementReward || hasDailyCombo || hasWeeklyChest || hasSeasonalReward;
            RewardsClaimAllButton.Content = RewardsClaimAllButton.IsEnabled ? Localize("Claim") : Localize("All rewards claimed");
            RewardsClaimAllButton.Style = (Style)FindResource(RewardsClaimAllButton.IsEnabled ? "AccentButtonStyle" : "SecondaryButtonStyle");
        }
    }

    /// <summary>
    /// Reads currentSnapshot rather than taking a parameter, so the one-second timer can call it;
    /// it does nothing until a snapshot exists.
    /// </summary>
    private void UpdateResetCountdown()
    {
        var summary = currentSnapshot;
        if (summary == null || RewardsResetCountdownText == null) return;
        // The current time is UtcNow shifted by ElapsedTime before the remaining time to each
        // reset is measured.
        var localNow = DateTimeOffset.UtcNow + ElapsedTime;
        RewardsResetCountdownText.Text = Localize("Daily reset: " + FormatElapsedSince(summary.Clock.NextDailyResetAt, localNow) + "    Weekly reset: " + FormatElapsedSince(summary.Clock.NextWeeklyResetAt, localNow));
    }

    /// <summary>
    /// Despite its name, this returns the time left until resetAt. For example, 1d 5h 30m gives "1d
    /// 5h", 2h 15m gives "2h 15m", and 30 seconds gives "1m" because of the Math.Max floor.
    /// </summary>
    private static string FormatElapsedSince(DateTimeOffset resetAt, DateTimeOffset now)
    {
        var left = resetAt - now;
        // A reset time that has already passed, or is exactly now, shows "0m" and never a negative
        // value.
        if (left <= TimeSpan.Zero) return "0m";
        return left.TotalDays >= 1 ? $"{(int)left.TotalDays}d {left.Hours}h" : left.TotalHours >= 1 ? $"{(int)left.TotalHours}h {left.Minutes}m" : $"{Math.Max(1, left.Minutes)}m";
    }

    /// <summary>
    /// Does nothing unless all three controls exist; this keeps the progress bar, text and button
    /// consistent with one another.
    /// </summary>
    private void ShowDailyCombo(DailyComboState combo)
    {
        if (RewardsDailyComboProgress == null || RewardsDailyComboText == null || RewardsDailyComboButton == null) return;

        // The requirement is floored at 1 so the progress bar never gets a zero Maximum. With
        // Required 0 and Completed 3, Maximum is 1, Value is 1, and the text reads "3 of 1".
        var required = Math.Max(1, combo.Required);
        RewardsDailyComboProgress.Maximum = required;
        RewardsDailyComboProgress.Value = Math.Min(required, Math.Max(0, combo.Completed));

        // Claimed is tested before Ready, so a combo that is both shows as claimed with a disabled
        // button.
        if (combo.Claimed)
        {
            RewardsDailyComboText.Text = Localize($"Daily Combo complete: {combo.Completed.ToString(StringTable.LoadCachedString996())} of {required.ToString(StringTable.LoadCachedString996())} missions done.");
            RewardsDailyComboButton.Content = Localize("Claimed");
            RewardsDailyComboButton.Style = (Style)FindResource("SecondaryButtonStyle");
            RewardsDailyComboButton.IsEnabled = false;
        }
        else if (combo.Ready)
        {
            RewardsDailyComboText.Text = Localize($"Ready: {combo.RewardCoins.ToString(StringTable.LoadCachedString996())} coins bonus.");
            RewardsDailyComboButton.Content = Localize("Claim");
            RewardsDailyComboButton.Style = (Style)FindResource("AccentButtonStyle");
            RewardsDailyComboButton.IsEnabled = true;
        }
        else
        {
            RewardsDailyComboText.Text = Localize($"{combo.Completed.ToString(StringTable.LoadCachedString996())} of {required.ToString(StringTable.LoadCachedString996())} missions today for the coin bonus.");
            // The remaining count is floored at 0, so completing more than required shows "0 to
            // go" rather than a negative number.
            RewardsDailyComboButton.Content = Localize($"{Math.Max(0, required - combo.Completed).ToString(StringTable.LoadCachedString996())} to go");
            RewardsDailyComboButton.Style = (Style)FindResource("SecondaryButtonStyle");
            RewardsDailyComboButton.IsEnabled = false;
        }
    }

    /// <summary>
    /// Blank messages are ignored. A new toast replaces the current text and restarts the
    /// four-second countdown, so it gets its full display time.
    /// </summary>
    private void ShowToast(string message)
    {
        if (RewardsToastPanel == null || RewardsToastText == null || string.IsNullOrWhiteSpace(message)) return;
        RewardsToastText.Text = message;
        RewardsToastPanel.Visibility = Visibility.Visible;
        pcBoostTimer ??= new DispatcherTimer { Interval = TimeSpan.FromSeconds(4) };
        pcBoostTimer.Stop();
        // Removing the handler before adding it keeps exactly one HideToast subscription, however
        // many toasts have been shown.
        pcBoostTimer.Tick -= HideToast;
        pcBoostTimer.Tick += HideToast;
        pcBoostTimer.Start();
    }

    private void HideToast(object sender, EventArgs e)
    {
        // The timer is stopped so it does not keep firing every four seconds after the toast is
        // hidden.
        pcBoostTimer?.Stop();
        if (RewardsToastPanel != null) RewardsToastPanel.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Shows at most one toast per call, in priority order: quest, then achievement, then daily
    /// combo, then weekly chest. With no previous snapshot nothing is shown, so the first load
    /// stays silent.
    /// </summary>
    private void ShowChangeToast(AchievementSet? previous, AchievementSet current)
    {
        if (previous == null) return;
        // Ids must be unique within the list, because ToDictionary throws on a repeated key.
        var oldQuests = (previous.Quests.Count > 0 ? previous.Quests : previous.Missions).ToDictionary(q => q.Id, q => q);
        // A quest counts as newly ready when it is ready and unclaimed now and was either absent
        // before or not Completed in the previous snapshot.
        var newlyReadyQuest = (current.Quests.Count > 0 ? current.Quests : current.Missions)
            .FirstOrDefault(q => q.Ready && !q.Claimed && (!oldQuests.TryGetValue(q.Id, out var old) || !old.Completed));
        if (newlyReadyQuest != null)
        {
            ShowToast(Localize($"Quest complete: {GetTitle(newlyReadyQuest)} (+{newlyReadyQuest.Reward.ToString(StringTable.LoadCachedString996())} coins)"));
            return;
        }
        var oldAchievements = previous.Achievements.ToDictionary(a => a.Id, a => a);
        var newlyReadyAchievement = current.Achievements
            .FirstOrDefault(a => a.Ready && !a.Claimed && (!oldAchievements.TryGetValue(a.Id, out var old) || !old.Completed));
        if (newlyReadyAchievement != null)
        {
            ShowToast(Localize("Achievement complete: " + GetOptionTitle(newlyReadyAchievement) + "."));
            return;
        }
        // The combo and chest toasts fire only on a transition from not ready to ready, so a
        // reward left unclaimed does not toast again on every refresh.
        if (current.DailyCombo.Ready && !current.DailyCombo.Claimed && !previous.DailyCombo.Ready)
        {
            ShowToast(Localize("Daily Combo complete: claim your bonus coins."));
            return;
        }
        if (current.WeeklyChest.Ready && !current.WeeklyChest.Claimed && !previous.WeeklyChest.Ready)
        {
            ShowToast(Localize("Weekly Chest complete: claim your 3-mission bonus."));
        }
    }

    /// <summary>
    /// Mirrors ShowDailyCombo: the requirement is floored at 1, progress is clamped to 0..required,
    /// and Claimed takes precedence over Ready.
    /// </summary>
    private void ShowWeeklyChest(WeeklyChestState chest)
    {
        if (RewardsWeeklyChestProgress == null || RewardsWeeklyChestText == null || RewardsWeeklyChestButton == null) return;
        var required = Math.Max(1, chest.Required);
        RewardsWeeklyChestProgress.Maximum = required;
        RewardsWeeklyChestProgress.Value = Math.Min(required, Math.Max(0, chest.Completed));
        if (chest.Claimed)
        {
            RewardsWeeklyChestText.Text = Localize($"Weekly Chest complete: {chest.Completed.ToString(StringTable.LoadCachedString996())} of {required.ToString(StringTable.LoadCachedString996())} missions done.");
            RewardsWeeklyChestButton.Content = Localize("Claimed");
            RewardsWeeklyChestButton.Style = (Style)FindResource("SecondaryButtonStyle");
            RewardsWeeklyChestButton.IsEnabled = false;
        }
        else if (chest.Ready)
        {
            RewardsWeeklyChestText.Text = Localize($"Ready: {chest.RewardCoins.ToString(StringTable.LoadCachedString996())} coins bonus.");
            RewardsWeeklyChestButton.Content = Localize("Claim");
            RewardsWeeklyChestButton.Style = (Style)FindResource("AccentButtonStyle");
            RewardsWeeklyChestButton.IsEnabled = true;
        }
        else
        {
            RewardsWeeklyChestText.Text = Localize($"{chest.Completed.ToString(StringTable.LoadCachedString996())} of {required.ToString(StringTable.LoadCachedString996())} missions this week.");
            RewardsWeeklyChestButton.Content = Localize($"{Math.Max(0, required - chest.Completed).ToString(StringTable.LoadCachedString996())} to go");
            RewardsWeeklyChestButton.Style = (Style)FindResource("SecondaryButtonStyle");
            RewardsWeeklyChestButton.IsEnabled = false;
        }
    }

    /// <summary>
    /// Only the first season from the snapshot reaches this method; null resets the header to
    /// placeholder text and leaves the tier panel empty.
    /// </summary>
    private void ShowSeason(ItemRecord? season)
    {
        if (RewardsSeasonTiersPanel == null) return;
        // Tier controls are rebuilt from scratch on every call, so old buttons and badges never
        // accumulate.
        RewardsSeasonTiersPanel.Children.Clear();
        if (season == null)
        {
            RewardsSeasonTitleText.Text = Localize("Connection Battle Pass");
            RewardsSeasonCoinsText.Text = Localize("0 Season Coins");
            RewardsSeasonTierText.Text = Localize("Tier 0");
            RewardsSeasonProgress.Value = 0;
            return;
        }

        RewardsSeasonTitleText.Text = PickText(season.TitleEn, season.Title);
        RewardsSeasonCoinsText.Text = Localize($"{season.CoinsEarned.ToString(StringTable.LoadCachedString996())} Season Coins");
        RewardsSeasonTierText.Text = Localize($"Tier {Math.Max(0, season.CurrentTier).ToString(StringTable.LoadCachedString996())}");
        // The last reached threshold is the largest CoinsRequired among unlocked tiers, or 0 when
        // none is unlocked.
        var previousThreshold = season.Tiers.Where(t => t.Unlocked).Select(t => t.CoinsRequired).DefaultIfEmpty(0).Max();
        // Without a positive NextTierCoins, the next threshold falls back to the earned coins,
        // capped at int.MaxValue and never below the last threshold.
        var nextThreshold = season.NextTierCoins > 0 ? season.NextTierCoins : Math.Max(previousThreshold, (int)Math.Min(int.MaxValue, season.CoinsEarned));
        // With unlocked tiers at 0, 100 and 250 coins, 310 earned and a next tier at 400, needed
        // is 150 and the bar shows (310 - 250) / 150 = 40 percent.
        var needed = Math.Max(1, nextThreshold - previousThreshold);
        // When there is no next tier (NextTierCoins of 0 or less), the bar is shown full.
        RewardsSeasonProgress.Value = season.NextTierCoins <= 0
            ? 100
            : Math.Clamp(((double)(season.CoinsEarned - previousThreshold) / needed) * 100, 0, 100);

        // At most 20 tiers are rendered; any tiers past the twentieth are not shown.
        foreach (var tier in season.Tiers.Take(20))
        {
            // Unlocked, unclaimed tiers become claim buttons; every other tier, claimed or still
            // locked, becomes a static badge.
            if (tier.Unlocked && !tier.Claimed)
            {
                // The Tag carries the season Id and tier number, which is how the shared click
                // handler knows which tier was clicked.
                var claimButton = new System.Windows.Controls.Button
                {
                    Content = Localize($"Tier {tier.Tier} claim"),
                    Tag = Tuple.Create(season.Id, tier.Tier),
                    Height = 34,
                    MinWidth = 104,
                    Margin = new Thickness(5, 4, 0, 4),
                    FontFamily = (FontFamily)FindResource(StringTable.TextAt7317()),
                    FontSize = 10.5,
                    FlowDirection = RtlFlow,
                    Style = (Style)FindResource("AccentButtonStyle")
                };
                claimButton.Click += HandleDailyChestPurchaseAsync;
                RewardsSeasonTiersPanel.Children.Add(claimButton);
                continue;
            }

            // One claimed flag picks the icon, text colour, font weight, border and background, so
            // claimed and locked badges differ in every visual.
            var claimed = tier.Claimed;
            var markColor = claimed ? "#A8DF7F" : "#8C6193";
            // The grid is laid out left to right so the icon stays before the label, while the
            // label itself uses RtlFlow.
            var grid = new Grid { FlowDirection = FlowDirection.LeftToRight };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var iconBadge = CreateTypeIcon(claimed ? StringTable.LoadCachedString1024() : StringTable.LoadCachedString1023(), markColor, 12);
            iconBadge.Margin = new Thickness(0, 0, 6, 0);
            var labelText = new System.Windows.Controls.TextBlock
            {
                Text = Localize($"Tier {tier.Tier}"),
                Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString(markColor),
                FontSize = 10.5,
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317()),
                FontWeight = claimed ? System.Windows.FontWeights.SemiBold : System.Windows.FontWeights.Normal,
                FlowDirection = RtlFlow,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(iconBadge, 0);
            Grid.SetColumn(labelText, 1);
            grid.Children.Add(iconBadge);
            grid.Children.Add(labelText);
            RewardsSeasonTiersPanel.Children.Add(new System.Windows.Controls.Border
            {
                Child = grid,
                Padding = new Thickness(10, 7, 10, 7),
                Margin = new Thickness(5, 4, 0, 4),
                CornerRadius = new CornerRadius(9),
                BorderThickness = new Thickness(1),
                BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString(claimed ? "#596A43" : "#3C2847"),
                Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString(claimed ? "#162108" : "#0B0812"),
                FlowDirection = FlowDirection.LeftToRight
            });
        }
    }

    /// <summary>
    /// The week line ends with active days and the month line with coins spent; each line is
    /// skipped if its TextBlock is missing.
    /// </summary>
    private void ShowPeriodSummaries(PeriodSummaries insights)
    {
        if (RewardsWeekSummaryText != null)
        {
            // Minutes become hours with at most one decimal place, so 90 minutes shows "1.5" and
            // 120 shows "2".
            RewardsWeekSummaryText.Text = Localize($"{insights.Week.ConnectionMinutes / 60.0:0.#} hrs online | {insights.Week.QuestsClaimed.ToString(StringTable.LoadCachedString996())} quests claimed | {insights.Week.CoinsEarned.ToString(StringTable.LoadCachedString996())} coins | {insights.Week.ActiveDays.ToString(StringTable.LoadCachedString996())} active days");
        }

        if (RewardsMonthSummaryText != null)
        {
            RewardsMonthSummaryText.Text = Localize($"{insights.Month.ConnectionMinutes / 60.0:0.#} hrs online | {insights.Month.QuestsClaimed.ToString(StringTable.LoadCachedString996())} quests claimed | {insights.Month.CoinsEarned.ToString(StringTable.LoadCachedString996())} coins | {insights.Month.CoinsSpent.ToString(StringTable.LoadCachedString996())} spent");
        }
    }
    #endregion
}
