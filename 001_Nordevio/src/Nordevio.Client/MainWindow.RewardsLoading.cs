/*
 * Fetches the rewards dashboard for the current activity from the API client and rebuilds every
 * rewards view from it: balances, next affordable unlock, daily claim button, campaigns, quest
 * tabs, earn sources, achievements, the filtered shop, recent activity and redemptions. A single
 * load runs at a time, guarded by a flag that is set before the fetch and cleared in a finally
 * block. The previous snapshot is kept so the change toast can compare old and new data. Failures
 * are logged through a rate limiter keyed by a value that a successful load resets, and status
 * messages are skipped when the caller forces a reload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ApiClient;
using App.Models;
using App.Multimedia;
using Resources;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reentrancy guard for LoadRewardsAsync: true while a load is in flight, so overlapping
        /// calls return at once instead of racing to rebuild the same panels.
        /// </summary>
        private bool isRamCleanRunning;
        /// <summary>
        /// Last dashboard that loaded successfully; null until the first success and left unchanged
        /// when a load fails.
        /// </summary>
        private AchievementSet? currentSnapshot;

        /// <summary>
        /// When forceReload is true the load is quiet: no "loading" or failure status text is
        /// shown, though the summary status at the end is still set on success.
        /// </summary>
        private async Task LoadRewardsAsync(bool forceReload)
        {
            // Nothing happens without activity details or the balance text control, or while
            // another load holds the guard; in that case the flag is not touched.
            if (string.IsNullOrWhiteSpace(this.activityDetails) || this.RewardsBalanceText is null || this.isRamCleanRunning)
            {
                return;
            }

            this.isRamCleanRunning = true;
            if (!forceReload)
            {
                // Only non-forced loads announce themselves in the status bar.
                this.SetStatusText(Localize(StringTable.Bhb()));
            }

            try
            {
                // Captured before currentSnapshot is overwritten, so ShowChangeToast gets the old
                // and new dashboards together; on the first load it is null.
                var previousDashboard = this.currentSnapshot;
                var dashboard = await this.ApiClient.GetAchievementsAsync(this.activityDetails);
                // One number format string used for every count and amount in the rewards views.
                var countFormat = StringTable.LoadCachedString996();

                // A successful fetch resets the failure rate limiter key, so the next failure
                // after a success is logged again rather than suppressed.
                RateLimiter.Reset(StringTable.BhC());
                this.currentSnapshot = dashboard;
                // Offset of server time from local UTC; for example, a server clock at 12:00:05
                // against a local 12:00:00 gives +5 seconds. An unset server time gives zero
                // rather than a huge negative offset.
                this.ElapsedTime = dashboard.Clock.ServerNow == default
                    ? TimeSpan.Zero
                    : dashboard.Clock.ServerNow - DateTimeOffset.UtcNow;

                // Timers start after the snapshot and offset are set, so they start with the new
                // data.
                this.StartTimers();
                this.ShowSnapshot(dashboard);
                this.ShowChangeToast(previousDashboard, dashboard);

                this.RewardsBalanceText.Text = Localize($"{dashboard.Wallet.Balance.ToString(countFormat)}{StringTable.LoadCachedString1000()}");
                this.TopCoinBalanceText.Text = Localize($"{dashboard.Wallet.Balance.ToString(countFormat)}{StringTable.LoadCachedString1000()}");
                if (this.RewardsShopBalanceText is not null)
                {
                    this.RewardsShopBalanceText.Text = Localize($"{StringTable.Bhc()}{dashboard.Wallet.Balance.ToString(countFormat)}{StringTable.LoadCachedString1000()}");
                }

                if (this.RewardsAchievementsSummaryText is not null)
                {
                    var unlockedCount = dashboard.Achievements.Count(achievement => achievement.Completed);
                    var claimedCount = dashboard.Achievements.Count(achievement => achievement.Claimed);
                    this.RewardsAchievementsSummaryText.Text = Localize($"{unlockedCount.ToString(countFormat)}{StringTable.BhD()}{claimedCount.ToString(countFormat)}{StringTable.Bhd()}{dashboard.Achievements.Count.ToString(countFormat)}{StringTable.BhE()}");
                }
                this.RewardsLifetimeEarnedText.Text = Localize($"{dashboard.Wallet.LifetimeEarned.ToString(countFormat)}{StringTable.LoadCachedString1000()}");
                this.RewardsLifetimeSpentText.Text = Localize($"{dashboard.Wallet.LifetimeSpent.ToString(countFormat)}{StringTable.LoadCachedString1000()}");

                // The next unlock is the cheapest shop item that costs more than the current
                // balance; items already affordable are ignored.
                var nextItem = dashboard.Shop
                    .Where(item => item.PriceCoins > dashboard.Wallet.Balance)
                    .OrderBy(item => item.PriceCoins)
                    .FirstOrDefault();
                if (nextItem is null)
                {
                    // No such item means either an empty shop or one where every item is
                    // affordable, and these get different messages; the bar is shown full in both
                    // cases.
                    this.RewardsNextUnlockText.Text = Localize(dashboard.Shop.Count > 0 ? StringTable.BhF() : StringTable.Bhe());
                    this.RewardsNextUnlockProgress.Value = 100;
                }
                else
                {
                    // With a balance of 30 and a price of 120, progress is 25 and remaining is 90;
                    // the zero-price check keeps the division from running on a price of 0.
                    var progress = nextItem.PriceCoins > 0 ? Math.Min(100d, (double)dashboard.Wallet.Balance / nextItem.PriceCoins * 100d) : 0d;
                    var remaining = Math.Max(0, nextItem.PriceCoins - dashboard.Wallet.Balance);
                    this.RewardsNextUnlockText.Text = Localize($"{remaining.ToString(countFormat)}{StringTable.Bhf()}{GetItemTitle(nextItem)}");
                    this.RewardsNextUnlockProgress.Value = progress;
                }

                this.RewardsDailyText.Text = Localize(dashboard.Daily.CanClaim
                    ? $"{dashboard.Daily.Amount.ToString(countFormat)}{StringTable.BhG()}"
                    : StringTable.sd());
                // Quests take priority; the mission list is used only when there are no quests.
                // The same fallback picks the quest list below.
                var claimableCount = (dashboard.Quests.Count > 0 ? dashboard.Quests : dashboard.Missions).Count(quest => quest.Completed && !quest.Claimed);
                // The claim button works if the daily reward is claimable or any quest is
                // completed but not yet claimed.
                var buttonEnabled = dashboard.Daily.CanClaim || claimableCount > 0;
                this.RewardsDailyClaimButton.IsEnabled = buttonEnabled;
                // Four labels: daily only, daily plus N quests, N quests only, or nothing to
                // claim.
                this.RewardsDailyClaimButton.Content = Localize(dashboard.Daily.CanClaim
                    ? (claimableCount <= 0 ? StringTable.se() : $"{StringTable.BhH()}{claimableCount.ToString(countFormat)}{StringTable.Bhg()}")
                    : (claimableCount <= 0 ? StringTable.LoadCachedString998() : $"{StringTable.mF()}{claimableCount.ToString(countFormat)}{StringTable.Bhg()}"));
                // The looked-up resource is cast with as, so a missing or non-Style resource
                // leaves the button with a null Style.
                this.RewardsDailyClaimButton.Style = FindResource(buttonEnabled ? StringTable.LoadCachedString992() : StringTable.LoadCachedString991()) as Style;
                this.RewardsStreakText.Text = Localize(dashboard.Streak > 0 ? $"{dashboard.Streak.ToString(countFormat)}{StringTable.Bhh()}" : StringTable.sG());

                this.RenderRewardHighlights(dashboard);

                this.RewardsCampaignsPanel.Children.Clear();
                // Events and seasons are merged into one list, soonest ending first; the container
                // is hidden when both are empty.
                var campaigns = dashboard.Campaigns.Events
                    .Concat(dashboard.Campaigns.Seasons)
                    .OrderBy(campaign => campaign.EndsAt)
                    .ToList();
                this.RewardsCampaignsContainer.Visibility = campaigns.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                foreach (var campaign in campaigns)
                {
                    this.RewardsCampaignsPanel.Children.Add(this.BuildOfferCard(campaign));
                }

                var quests = dashboard.Quests.Count > 0
                    ? dashboard.Quests
                    : dashboard.Missions;
                // Null account and character lists become empty lists, so code that reads these
                // properties does not have to check for null.
                this.TunnelList = dashboard.GameAccounts ?? new List<LinkedAccount>();
                this.LinkRecords = dashboard.WowCharacters ?? new List<WowCharacter>();
                this.UpdateSteamStatus();
                this.SelectQuestTab(this.DefaultAppName);
                this.RewardsDailyQuestsPanel.Children.Clear();
                this.RewardsWeeklyQuestsPanel.Children.Clear();
                this.RewardsMonthlyQuestsPanel.Children.Clear();
                this.RewardsEventQuestsPanel.Children.Clear();
                this.RewardsGameQuestsPanel.Children.Clear();
                var focusGame = dashboard.FocusGame;
                // The options card is added first, so it sits above all mission cards in the game
                // panel.
                if (focusGame?.Options is { Count: > 0 })
                {
                    this.RewardsGameQuestsPanel.Children.Add(this.BuildOptionsCard(focusGame));
                }

                foreach (var mission in quests)
                {
                    // Missions for which this link check returns true always go to the game panel,
                    // whatever their period.
                    if (RequiresRiotLink(mission))
                    {
                        this.RewardsGameQuestsPanel.Children.Add(this.BuildRewardCard(mission));
                        continue;
                    }

                    // The period is compared in lower case; any period that matches none of the
                    // three compared values, including a missing one, lands in the weekly panel.
                    switch (mission.Period?.ToLowerInvariant())
                    {
                        case var period when period == StringTable.fs():
                            this.RewardsDailyQuestsPanel.Children.Add(this.BuildRewardCard(mission));
                            break;
                        case var period when period == StringTable.mp():
                            this.RewardsMonthlyQuestsPanel.Children.Add(this.BuildRewardCard(mission));
                            break;
                        case var period when period == StringTable.Ky():
                            this.RewardsEventQuestsPanel.Children.Add(this.BuildRewardCard(mission));
                            break;
                        default:
                            this.RewardsWeeklyQuestsPanel.Children.Add(this.BuildRewardCard(mission));
                            break;
                    }
                }

                // Placeholders are added only after all cards are placed, so an empty tab shows a
                // message instead of a blank panel.
                if (this.RewardsDailyQuestsPanel.Children.Count == 0)
                {
                    this.RewardsDailyQuestsPanel.Children.Add(this.CreateMessageText(Localize(StringTable.BhI())));
                }

                if (this.RewardsWeeklyQuestsPanel.Children.Count == 0)
                {
                    this.RewardsWeeklyQuestsPanel.Children.Add(this.CreateMessageText(Localize(StringTable.Bhi())));
                }

                if (this.RewardsMonthlyQuestsPanel.Children.Count == 0)
                {
                    this.RewardsMonthlyQuestsPanel.Children.Add(this.CreateMessageText(Localize(StringTable.GetString6206())));
                }

                if (this.RewardsEventQuestsPanel.Children.Count == 0)
                {
                    this.RewardsEventQuestsPanel.Children.Add(this.CreateMessageText(Localize(StringTable.sK())));
                }

                if (this.RewardsGameQuestsPanel.Children.Count == 0)
                {
                    this.RewardsGameQuestsPanel.Children.Add(this.CreateMessageText(Localize(StringTable.GetString6207())));
                }

                this.RewardsEarnSourcesPanel.Children.Clear();
                foreach (var source in dashboard.EarnSources)
                {
                    this.RewardsEarnSourcesPanel.Children.Add(this.CreateQuestCard(source));
                }

                this.RewardsAchievementsPanel.Children.Clear();
                foreach (var achievement in dashboard.Achievements)
                {
                    this.RewardsAchievementsPanel.Children.Add(this.CreateAchievementCard(achievement));
                }
                if (dashboard.Achievements.Count == 0)
                {
                    this.RewardsAchievementsPanel.Children.Add(
                        this.CreateMessageText(Localize(StringTable.GetString6208())));
                }

                this.RewardsShopPanel.Children.Clear();
                var category = this.RewardsShopCategoryCombo?.SelectedItem is ComboBoxItem categoryItem
                    ? categoryItem.Tag?.ToString()?.ToLowerInvariant() ?? StringTable.rT()
                    : StringTable.rT();
                var shopItems = dashboard.Shop
                    .Where(item => category == StringTable.rT() || string.Equals(item.Category, category, StringComparison.OrdinalIgnoreCase))
                    .ToList();
                this.RewardsShopEmptyText.Visibility = shopItems.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                foreach (var item in shopItems)
                {
                    // The balance is passed so each item card can reflect whether it is
                    // affordable.
                    this.RewardsShopPanel.Children.Add(this.BuildItemCard(item, dashboard.Wallet.Balance));
                }

                this.RewardsTransactionsPanel.Children.Clear();
                // Activity entries are preferred; if there are none, up to 10 transactions are
                // mapped into the same shape, with a null Id becoming 0 and Source filling the
                // description.
                var activity = (dashboard.Activity.Count > 0
                        ? dashboard.Activity.Take(10).ToList()
                        : dashboard.Transactions.Take(10).Select(t => new ActivityEntry
                        {
                            Id = t.Id ?? 0,
                            Description = t.Source,
                            Amount = t.Amount,
                            CreatedAt = t.CreatedAt,
                            Source = t.Source,
                            Note = t.Note
                        }).ToList());
                foreach (var entry in activity)
                {
                    // Only positive amounts get the extra prefix; negative amounts already carry
                    // their own minus sign, and zero is shown bare.
                    var amountText = entry.Amount > 0
                        ? Localize($"{StringTable.Ne()}{entry.Amount.ToString(countFormat)}{StringTable.LoadCachedString1000()}")
                        : Localize($"{entry.Amount.ToString(countFormat)}{StringTable.LoadCachedString1000()}");
                    this.RewardsTransactionsPanel.Children.Add(this.CreateLabeledRow(
                        amountText,
                        ClassifyCategory(!string.IsNullOrWhiteSpace(entry.Note) ? entry.Note! : entry.Source),
                        entry.CreatedAt.ToLocalTime().ToString(StringTable.GetString6209())));
                }

                if (activity.Count == 0)
                {
                    this.RewardsTransactionsPanel.Children.Add(this.CreateMessageText(Localize(StringTable.sN())));
                }

                this.RewardsRedemptionsPanel.Children.Clear();
                // At most 10 redemptions are shown, but the empty check below uses the full count.
                foreach (var redemption in dashboard.Redemptions.Take(10))
                {
                    // A digital code, a recipient name and submitted shipping each add a segment
                    // to the status, in that order.
                    var statusText = !string.IsNullOrWhiteSpace(redemption.DigitalCode)
                        ? Localize($"{LocalizeStatus(redemption.Status)}{StringTable.GetString6210()}{redemption.DigitalCode}")
                        : LocalizeStatus(redemption.Status);
                    if (!string.IsNullOrWhiteSpace(redemption.RecipientUsername))
                    {
                        statusText += Localize($"{StringTable.GetString6211()}{redemption.RecipientUsername}");
                    }

                    if (redemption.ShippingSubmitted)
                    {
                        statusText += Localize(StringTable.GetString6212());
                    }

                    this.RewardsRedemptionsPanel.Children.Add(this.CreateLabeledRow(
                        ResolveLabel(redemption.ItemName),
                        statusText,
                        Localize($"{StringTable.TextAt7069()}{redemption.PriceCoins.ToString(countFormat)}{StringTable.LoadCachedString1000()}")));
                }
                if (dashboard.Redemptions.Count == 0)
                {
                    this.RewardsRedemptionsPanel.Children.Add(this.CreateMessageText(Localize(StringTable.GetString6213())));
                }

                // The success status shows lifetime earned and spent; it is set even on forced
                // reloads.
                this.SetStatusText(Localize($"{StringTable.GetString6214()}{dashboard.Wallet.LifetimeEarned.ToString(countFormat)}{StringTable.GetString6215()}{dashboard.Wallet.LifetimeSpent.ToString(countFormat)}{StringTable.LoadCachedString1033()}"));
                // Layout is applied last, after every panel has its final children.
                this.ApplyRewardsLayout();
            }
            catch (Exception ex)
            {
                // Failures are logged through the rate limiter under the same key reset on
                // success, so repeated failures are not all logged; the count it returns is
                // written into the log message.
                if (RateLimiter.TryAcquire(StringTable.BhC(), out var suppressedCount, 3, null))
                {
                    FileLogger.LogEventInformation(StringTable.og(), StringTable.GetString6216(), ex, $"{StringTable.GetString6217()}{suppressedCount}", null);
                }

                if (!forceReload)
                {
                    this.SetStatusText(Localize(StringTable.GetString6218()));
                }
            }
            finally
            {
                // Runs on success and failure alike; without it one exception would leave the
                // guard set and every later load would return at the first check.
                this.isRamCleanRunning = false;
            }
        }
    }
}
