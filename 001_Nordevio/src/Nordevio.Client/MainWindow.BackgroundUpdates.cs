/*
 * Runs the main window's background work: a timed rewards refresh, the traffic watch, settings
 * saves, the Discord presence and path update, the blocking-rule recheck and the reaction to a
 * lost connection. The async void methods are fire-and-forget entry points that no caller awaits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ApiClient;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        private async void TimerTickAsync()
        {
            if (RewardsPage.Visibility != Visibility.Visible || isRamCleanRunning) return;

            await LoadRewardsAsync(true);
        }

        private async void StartTrafficWatch()
        {
            await WatchTrafficAsync();
        }

        private async Task SaveConfigAsync()
        {
            try
            {
                await SettingsStore.SaveAsync(settings);
            }
            catch (Exception ex)
            {
                // A failed save is logged with only the exception type name and then swallowed, so
                // the caller carries on.
                FileLogger.LogError(StringTable.RL(), StringTable.BFa(), ex.GetType().Name, null);
            }
        }

        private async Task SaveConfigFallbackAsync()
        {
            try
            {
                await SettingsStore.SaveAsync(settings);
            }
            catch (Exception ex)
            {
                FileLogger.LogError(StringTable.TextAt13032(), StringTable.BFB(), ex.GetType().Name, null);
            }
        }

        private async Task WriteConfigAsync()
        {
            try
            {
                await SettingsStore.SaveAsync(settings);
            }
            catch (Exception ex)
            {
                FileLogger.LogError(StringTable.aTT(), StringTable.BFb(), ex.GetType().Name, null);
            }
        }

        /// <summary>
        /// Guards against overlapping presence updates: it is set before the first await and
        /// cleared in the finally block, so a call arriving mid-update returns at once.
        /// </summary>
        private bool isGraphVisible;

        private async void UpdateRichPresence()
        {
            if (!discordConnected || isGraphVisible) return;
            isGraphVisible = true;

            try
            {
                if (settings.DiscordStatus && discordConnected)
                {
                    double? latency = await GetLowestPingAsync();
                    if (latency.HasValue) PresenceClient.UpdateProgressAsync(latency.Value);
                }

                List<TunnelManager.PathSample> nodes = await ProbePathsAsync((string?)null);
                // The connection flag is checked again because it can change while the probes are
                // awaited.
                if (!discordConnected || nodes.Count == 0) return;

                // Picks the lowest timed sample, e.g. Ms values 40, null and 25 give 25; this is
                // null when no sample has a time.
                TunnelManager.PathSample? best = nodes.Where(sample => sample.Ms.HasValue).OrderBy(sample => sample.Ms!.Value).FirstOrDefault();
                ShowMultipathStats(best, nodes);
            }
            finally
            {
                isGraphVisible = false;
            }
        }

        private async void RefreshBlockedState()
        {
            // The rule is probed only when connected or when the Discord engine is selected;
            // otherwise blocked stays false.
            bool blocked = isConnected || IsDiscordEngineSelected();
            if (blocked)
                blocked = await Task.Run(AccountBlocker.IsRuleInPlace);

            // Redraws when the state changed, and also on every call while the blocker reports
            // blocked.
            if (blocked != isAnalyzerRunning || AccountBlocker.IsBlocked)
            {
                isAnalyzerRunning = blocked;
                RefreshFriendListVisibility(null);
            }
        }

        private async Task HandleDisconnectedAsync()
        {
            // Makes repeated disconnect notifications a no-op after the first.
            if (isConnected)
            {
                isConnected = false;
                isDownloadMode = false;
                UpdateConnectButton();
                ConnectButton.IsEnabled = true;

                // When closing to tray, the status is muted and no reconnect is attempted.
                if (isClosingToTray)
                {
                    SetConnectionStatus(StringTable.aBC(), ThemePalette.MutedHex, StringTable.aeL());
                }
                else
                {
                    SetConnectionStatus(StringTable.aBC(), ThemePalette.DangerHex, StringTable.akq());

                    if (settings.AutoSwitchEnabled)
                    {
                        // A successful server switch ends here, skipping both the reconnect and
                        // the service check.
                        if (await AutoSwitchServerAsync(false, StringTable.pF())) return;
                    }

                    if (settings.AutoReconnect)
                        await RestartSessionAsync();
                    else
                        await CheckServicesAsync();
                }
            }
        }
    }
}
