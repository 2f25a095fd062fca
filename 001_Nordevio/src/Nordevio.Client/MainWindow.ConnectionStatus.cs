/*
 * Keeps the main window's connection indicators in step with its connection flags: the sidebar
 * dot, the connect button's text and colors, the status text, and which friend-list panels are
 * shown. A five-second dispatcher timer, started once, calls RefreshBlockedState on each tick.
 * When the tunnel exits, the exit is logged by case, a traffic switch may be recorded, connected
 * state is reset and settings are saved through the dispatcher. ShouldAutoSwitch gates automatic
 * switching by time spacing and a cap on recent requests, and LocalizeLabel maps fixed labels to
 * display strings.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created lazily by StartPollTimer and null until its first call.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer? analyzerTimer;
        private CheckBox? autoStartCheckBox;
        private FrameworkElement? friendListPanel;
        /// <summary>
        /// True only while SetFriendListChecked assigns the two check boxes.
        /// </summary>
        private bool isAnalyzerTargetSet;
        private bool isAnalyzerRunning;
        private bool isClosingToTray;

        private void UpdateSidebarStatusDot()
        {
            // The dot is green when either connection flag is set and red otherwise; each branch
            // skips the update when the dot element is null.
            if (isConnected || discordConnected)
            {
                if (SidebarConnectionStatusDot != null)
                {
                    SidebarConnectionStatusDot.Fill = ThemeBrushes.Success;
                }
            }
            else if (SidebarConnectionStatusDot != null)
            {
                SidebarConnectionStatusDot.Fill = ThemeBrushes.Danger;
            }
        }

        private void StartPollTimer()
        {
            // Only the first call creates and starts the timer, so repeated calls never attach a
            // second Tick handler.
            if (analyzerTimer == null)
            {
                analyzerTimer = new System.Windows.Threading.DispatcherTimer();
                analyzerTimer.Interval = TimeSpan.FromSeconds(5.0);
                analyzerTimer.Tick += OnCloseRequestedAsync;
                analyzerTimer.Start();
            }
        }

        private void OnCloseRequestedAsync(object? sender, EventArgs e)
        {
            RefreshBlockedState();
        }

        private void SetFriendListChecked(bool isChecked)
        {
            // The flag is raised before both assignments and cleared after them.
            isAnalyzerTargetSet = true;
            RiotFriendListCheckBox.IsChecked = isChecked;
            if (autoStartCheckBox != null)
            {
                autoStartCheckBox.IsChecked = isChecked;
            }
            isAnalyzerTargetSet = false;
        }

        private void RefreshFriendListVisibility(GameInfo game)
        {
            // The game slug falls back to connectedGame when game is null, which is how
            // UpdateConnectButton calls this method.
            bool showFriendList = isConnected && !isDownloadMode && (isAnalyzerRunning || AccountBlocker.IsRiotGame(game?.Slug ?? connectedGame?.Slug));
            bool showDiscordPanel = IsDiscordEngineSelected() && isAnalyzerRunning;
            RiotFriendListPanel.Visibility = (showFriendList ? Visibility.Visible : Visibility.Collapsed);
            if (friendListPanel != null)
            {
                friendListPanel.Visibility = (showDiscordPanel ? Visibility.Visible : Visibility.Collapsed);
            }
            // While either panel is visible, the block and check-box state are left unchanged.
            if (showFriendList || showDiscordPanel)
            {
                return;
            }
            // With both panels hidden, any active block is lifted first.
            if (AccountBlocker.IsBlocked)
            {
                AccountBlocker.Unblock();
            }
            // Both boxes are reset to checked unless the friend-list box is already checked and
            // the other box is missing or checked; a null IsChecked counts as not unchecked.
            if (RiotFriendListCheckBox.IsChecked == true && autoStartCheckBox?.IsChecked != false)
            {
                return;
            }
            SetFriendListChecked(isChecked: true);
        }

        private void UpdateConnectButton()
        {
            // When disconnected, panel visibility is rechecked with no game, so connectedGame
            // decides.
            if (!isConnected)
            {
                RefreshFriendListVisibility(null);
            }
            bool showCurrent = isConnected && ServerPage != null && ServerPage.Visibility == Visibility.Visible;
            if (CurrentConnectionButton != null)
            {
                CurrentConnectionButton.Visibility = (showCurrent ? Visibility.Visible : Visibility.Collapsed);
            }
            // There are three states: server page shown while connected (teal, button active),
            // connected elsewhere (red), and disconnected (teal, inactive).
            if (showCurrent)
            {
                isConnectButtonActive = true;
                ConnectButton.Content = StringTable.pd();
                ConnectButton.Background = new SolidColorBrush(Color.FromRgb(12, 44, 50));
                ConnectButton.BorderBrush = new SolidColorBrush(Color.FromRgb(92, 131, 116));
                ConnectButton.Foreground = Brushes.White;
            }
            else if (isConnected)
            {
                isConnectButtonActive = false;
                ConnectButton.Content = StringTable.TextAt12781();
                ConnectButton.Background = new SolidColorBrush(Color.FromRgb(168, 45, 62));
                ConnectButton.BorderBrush = new SolidColorBrush(Color.FromRgb(204, 75, 91));
                ConnectButton.Foreground = Brushes.White;
            }
            else
            {
                isConnectButtonActive = false;
                ConnectButton.Content = StringTable.TextAt12800();
                ConnectButton.Background = new SolidColorBrush(Color.FromRgb(12, 44, 50));
                ConnectButton.BorderBrush = new SolidColorBrush(Color.FromRgb(92, 131, 116));
                ConnectButton.Foreground = Brushes.White;
            }
            // The sidebar dot is refreshed last, from the same flags.
            UpdateSidebarStatusDot();
        }

        private void SetConnectionStatus(string state, string color, string details)
        {
            ConnectionStateText.Text = state;
            ConnectionDetailsText.Text = details;
            // The color string must be something ColorConverter accepts, such as "#RRGGBB" or a
            // named color, or the conversion throws; text and dot share the one brush.
            SolidColorBrush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            ConnectionStateText.Foreground = brush;
            ConnectionStateDot.Fill = brush;
        }

        private void OnTunnelExited(object sender, int exitCode)
        {
            // The log level depends on the case: a warning while closing to tray, an error when a
            // live connection drops (with the auto-reconnect setting and server id), and a warning
            // otherwise.
            if (isClosingToTray)
            {
                FileLogger.LogWarning(StringTable.LoadCachedString744(), StringTable.pE(), StringTable.pe() + exitCode, null);
            }
            else if (isConnected)
            {
                FileLogger.LogError(StringTable.LoadCachedString744(), StringTable.pF(), StringTable.pe() + exitCode + StringTable.pf() + settings.AutoReconnect + StringTable.pG() + (connectedServer?.Id ?? StringTable.pg()), null);
            }
            else
            {
                FileLogger.LogWarning(StringTable.LoadCachedString744(), StringTable.pH(), StringTable.pe() + exitCode, null);
            }
            // A switch is recorded only for an exit outside tray closing and download mode while
            // the monitor is active.
            if (!isClosingToTray && !isDownloadMode && TrafficMonitor.IsActive)
            {
                TrafficMonitor.RecordSwitch();
            }
            ResetConnectedState();
            // SaveSettingsAsync is started on the dispatcher thread; the task it returns is not
            // awaited here.
            base.Dispatcher.Invoke(new Func<Task>(SaveSettingsAsync));
        }

        private bool ShouldAutoSwitch()
        {
            // Any one of these conditions blocks switching.
            if (!settings.AutoSwitchEnabled || isAboutVisible || isClosingToTray || isPaused || isDownloadMode || connectedServer == null || string.IsNullOrWhiteSpace(activityDetails))
            {
                return false;
            }
            DateTime utcNow = DateTime.UtcNow;
            // For example, if LastCheckTime was 45 seconds ago, this returns false.
            if (utcNow - LastCheckTime < TimeSpan.FromSeconds(60.0))
            {
                return false;
            }
            // Timestamps are removed from the front while older than ten minutes: with entries 12,
            // 5 and 2 minutes old, only the first is dropped.
            while (RequestTimestamps.Count > 0 && utcNow - RequestTimestamps.Peek() > TimeSpan.FromMinutes(10.0))
            {
                RequestTimestamps.Dequeue();
            }
            // In that example two remain, so this returns true; this method never adds a timestamp
            // itself.
            return RequestTimestamps.Count < 3;
        }

        private static string LocalizeLabel(string label)
        {
            // Labels are compared in order and the first match wins; an unmatched label is
            // returned after a fixed prefix string.
            if (label == StringTable.ph())
            {
                return StringTable.pL();
            }
            if (label == StringTable.pI())
            {
                return StringTable.pl();
            }
            if (label == StringTable.pi())
            {
                return StringTable.pM();
            }
            if (label == StringTable.pJ())
            {
                return StringTable.pm();
            }
            if (label == StringTable.pj())
            {
                return StringTable.pN();
            }
            if (label == StringTable.pK())
            {
                return StringTable.pn();
            }
            if (label == StringTable.pk())
            {
                return StringTable.pO();
            }
            return StringTable.po() + label;
        }
    }
}
