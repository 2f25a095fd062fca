/*
 * Moves user settings between a settings object and the main window's controls, and also runs the
 * install-status indicator, accent color, tray icon, window closing and warning dialogs.
 * ApplySettingsToUi fills the controls while a flag is raised. The selection-changed and
 * packet-loss handlers check that flag, and otherwise call SaveSettingsFromUi and then
 * SaveSettingsAsync. Several values are also copied into static members of Tunnel and
 * App.Multimedia in both directions, so those stay in step with the controls. Window closing is
 * cancelled and turned into hiding to the tray or an exit confirmation, unless isTrayVisible is
 * already set.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using StringTable = Resources.StringTable;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Maps the install status to three levels. SDK and adapter both found gives the success
        /// brush. SDK alone gives warning. Anything else gives danger, including an adapter found
        /// without the SDK. The detail line always shows status.Message, whichever branch ran.
        /// </summary>
        private void RefreshWireSockStatus()
        {
            global::Tunnel.SdkStatus status = global::Tunnel.RemovalTasks.GetInstallStatus();

            if (status.SdkFound && status.AdapterFound)
            {
                WireSockStatusText.Text = StringTable.oU();
                WireSockStatusDot.Fill = global::ApiModels.ThemeBrushes.Success;
            }
            else if (status.SdkFound)
            {
                WireSockStatusText.Text = StringTable.ou();
                WireSockStatusDot.Fill = global::ApiModels.ThemeBrushes.Warning;
            }
            else
            {
                WireSockStatusText.Text = StringTable.oV();
                WireSockStatusDot.Fill = global::ApiModels.ThemeBrushes.Danger;
            }

            WireSockStatusDetailText.Text = status.Message;
        }

        /// <summary>
        /// Sets a warning-coloured interim state first, then queues the real check with
        /// Dispatcher.BeginInvoke. The check runs in a later dispatcher pass instead of inside this
        /// click handler, so the interim texts are applied before RefreshWireSockStatus overwrites
        /// them.
        /// </summary>
        private void CheckWireSockButton_Click(object sender, RoutedEventArgs e)
        {
            WireSockStatusText.Text = StringTable.ov();
            WireSockStatusDetailText.Text = StringTable.oW();
            WireSockStatusDot.Fill = global::ApiModels.ThemeBrushes.Warning;

            Dispatcher.BeginInvoke(new Action(RefreshWireSockStatus));
        }

        /// <summary>
        /// Raised only while ApplySettingsToUi runs. Handlers that save return early when it is
        /// set, so events raised by programmatic assignments to the controls do not write
        /// half-populated state back.
        /// </summary>
        private bool isRewardsLoaded;

        private System.Windows.Forms.NotifyIcon? trayIcon;

        /// <summary>
        /// Read-only alias: any use of StatusText reads or writes ConnectStageText.
        /// </summary>
        private TextBlock StatusText => ConnectStageText;

        /// <summary>
        /// Copies every stored setting into its control and mirrors some into static engine
        /// members. The finally block lowers the loading flag even if an assignment throws, so
        /// later user edits are still saved.
        /// </summary>
        private void ApplySettingsToUi()
        {
            isRewardsLoaded = true;

            try
            {
                StartWithWindowsCheckBox.IsChecked = settings.StartWithWindows;
                MinimizeToTrayCheckBox.IsChecked = settings.MinimizeToTray;
                RememberApplicationsCheckBox.IsChecked = settings.RememberApplications;
                AutoReconnectCheckBox.IsChecked = settings.AutoReconnect;
                KillSwitchCheckBox.IsChecked = settings.KillSwitch;
                // The tunnel's static flag is set here as well as on save, so it matches the
                // stored value from startup and not only after the first edit.
                global::Tunnel.TunnelManager.KillSwitchEnabled = settings.KillSwitch;
                PlexaTunnelDnsCheckBox.IsChecked = settings.PlexaTunnelDns;
                BlockIpv6CheckBox.IsChecked = settings.BlockIpv6WhileConnected;
                SiteRoutingCheckBox.IsChecked = settings.SiteRoutingEnabled;
                global::App.Multimedia.ProxyController.Enabled = settings.SiteRoutingEnabled;
                RefreshSiteRoutingState();
                AboutVersionButton.Content = StringTable.ow();
                // Combo items are matched on their Tag string, ignoring case. If no Tag matches,
                // for example a null or unknown stored value, the first item is selected below so
                // SelectedItem is never left null.
                foreach (ComboBoxItem comboBoxItem in RoutingProtocolComboBox.Items)
                {
                    if (string.Equals(comboBoxItem.Tag as string, settings.RoutingProtocol, StringComparison.OrdinalIgnoreCase))
                    {
                        RoutingProtocolComboBox.SelectedItem = comboBoxItem;
                        break;
                    }
                }

                if (RoutingProtocolComboBox.SelectedItem == null)
                {
                    RoutingProtocolComboBox.SelectedIndex = 0;
                }

                foreach (ComboBoxItem comboBoxItem in TunnelMethodComboBox.Items)
                {
                    if (string.Equals(comboBoxItem.Tag as string, settings.TunnelMethod, StringComparison.OrdinalIgnoreCase))
                    {
                        TunnelMethodComboBox.SelectedItem = comboBoxItem;
                        break;
                    }
                }

                if (TunnelMethodComboBox.SelectedItem == null)
                {
                    TunnelMethodComboBox.SelectedIndex = 0;
                }

                global::App.Multimedia.EndpointSelector.PreferredMethod = settings.TunnelMethod;
                PulseCheckBox.IsChecked = settings.PulseEnabled;
                global::App.Multimedia.EndpointSelector.PulseEnabled = settings.PulseEnabled;
                UpdateTunnelMethodHint();
                // Each of these three combos has two positions. Index 1 is chosen only when the
                // stored string equals one specific table string, ignoring case, and every other
                // value, null included, gives index 0.
                ConsoleCaptureEngineComboBox.SelectedIndex = string.Equals(settings.ConsoleCaptureEngine, StringTable.TextAt12349(), StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                ConnectionEngineComboBox.SelectedIndex = string.Equals(settings.ConnectionEngine, StringTable.TextAt10251(), StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                PlexaCaptureDriverComboBox.SelectedIndex = string.Equals(settings.PlexaCaptureDriver, StringTable.oX(), StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                AutoSwitchCheckBox.IsChecked = settings.AutoSwitchEnabled;

                foreach (ComboBoxItem comboBoxItem in AutoSwitchModeComboBox.Items)
                {
                    if (string.Equals(comboBoxItem.Tag as string, settings.AutoSwitchMode, StringComparison.OrdinalIgnoreCase))
                    {
                        AutoSwitchModeComboBox.SelectedItem = comboBoxItem;
                        break;
                    }
                }

                if (AutoSwitchModeComboBox.SelectedItem == null)
                {
                    AutoSwitchModeComboBox.SelectedIndex = 0;
                }

                AutoSwitchModeComboBox.IsEnabled = settings.AutoSwitchEnabled;
                AutoSwitchLossCheckBox.IsChecked = settings.AutoSwitchOnPacketLoss;
                // The stored percent is normalized before display. For example, 3.6 rounds to 4
                // and is then clamped up to 5, so the box shows 5 while the stored value is
                // unchanged until the next commit.
                AutoSwitchLossTextBox.Text = ClampPacketLossPercent(settings.AutoSwitchLossPercent).ToString(StringTable.TextAt12665(), CultureInfo.InvariantCulture);
                AutoSwitchLossCheckBox.IsEnabled = settings.AutoSwitchEnabled;
                // The percent box is editable only when both auto-switch and switch-on-loss are
                // on. SaveSettingsFromUi applies the same rule.
                AutoSwitchLossTextBox.IsEnabled = settings.AutoSwitchEnabled && settings.AutoSwitchOnPacketLoss;
                AutoMtuCheckBox.IsChecked = settings.AutoMtuOptimization;
                AutoLinkedAppsCheckBox.IsChecked = settings.AutoAddLinkedApps;
                DiscordStatusCheckBox.IsChecked = settings.DiscordStatus;
                BasicAnalyticsCheckBox.IsChecked = settings.BasicAnalytics;
                AutoRamCleanCheckBox.IsChecked = settings.AutoRamCleanOnConnect;
                DisableSysMainCheckBox.IsChecked = settings.DisableSysMain;
                DisableWindowsSearchCheckBox.IsChecked = settings.DisableWindowsSearch;
                ReduceInputLagCheckBox.IsChecked = settings.ReduceInputLag;
                ReduceKeyboardCheckBox.IsChecked = settings.ReduceKeyboardInputTime;
                DisablePerfCountersCheckBox.IsChecked = settings.DisablePerformanceCounters;
                MaxGamePerfCheckBox.IsChecked = settings.MaximumGamePerformance;
                MinBackgroundCheckBox.IsChecked = settings.MinimumBackgroundPriority;
                DisableNetworkPowerCheckBox.IsChecked = settings.DisableNetworkPowerSaving;
                DisableGameBarCheckBox.IsChecked = settings.DisableGameBarRecording;
                KeepCoresCheckBox.IsChecked = settings.KeepAllCoresActive;
                DisableNtfsCheckBox.IsChecked = settings.DisableNtfsLastAccess;
                UltimatePerformanceCheckBox.IsChecked = settings.UltimatePerformanceMode;
                PcBoostStatusText.Text = settings.PcBoostRecommendedEnabled ? StringTable.oY() : StringTable.ox();
            }
            finally
            {
                isRewardsLoaded = false;
            }
        }

        /// <summary>
        /// Reads the controls back into settings but does not persist them; every caller here
        /// follows it with SaveSettingsAsync. A null combo selection falls back to a fixed table
        /// string. The packet-loss percent is not read here; only CommitPacketLossInput writes it.
        /// </summary>
        private void SaveSettingsFromUi()
        {
            settings.StartWithWindows = StartWithWindowsCheckBox.IsChecked == true;
            settings.MinimizeToTray = MinimizeToTrayCheckBox.IsChecked == true;
            settings.RememberApplications = RememberApplicationsCheckBox.IsChecked == true;
            settings.AutoReconnect = AutoReconnectCheckBox.IsChecked == true;
            settings.KillSwitch = KillSwitchCheckBox.IsChecked == true;
            global::Tunnel.TunnelManager.KillSwitchEnabled = settings.KillSwitch;
            settings.PlexaTunnelDns = PlexaTunnelDnsCheckBox.IsChecked == true;
            settings.BlockIpv6WhileConnected = BlockIpv6CheckBox.IsChecked == true;
            settings.SiteRoutingEnabled = SiteRoutingCheckBox.IsChecked == true;
            global::App.Multimedia.ProxyController.Enabled = settings.SiteRoutingEnabled;
            settings.RoutingProtocol = (RoutingProtocolComboBox.SelectedItem as ComboBoxItem)?.Tag as string ?? StringTable.oy();
            settings.TunnelMethod = (TunnelMethodComboBox.SelectedItem as ComboBoxItem)?.Tag as string ?? StringTable.oy();
            global::App.Multimedia.EndpointSelector.PreferredMethod = settings.TunnelMethod;
            settings.PulseEnabled = PulseCheckBox.IsChecked == true;
            global::App.Multimedia.EndpointSelector.PulseEnabled = settings.PulseEnabled;
            settings.ConsoleCaptureEngine = (ConsoleCaptureEngineComboBox.SelectedItem as ComboBoxItem)?.Tag as string ?? StringTable.oX();
            settings.ConnectionEngine = (ConnectionEngineComboBox.SelectedItem as ComboBoxItem)?.Tag as string ?? StringTable.TextAt10256();
            settings.PlexaCaptureDriver = (PlexaCaptureDriverComboBox.SelectedItem as ComboBoxItem)?.Tag as string ?? StringTable.TextAt12349();
            // Called after the three engine and driver values are stored, so
            // UpdateOverlayVisibility sees the new values.
            UpdateOverlayVisibility();
            settings.AutoSwitchEnabled = AutoSwitchCheckBox.IsChecked == true;
            settings.AutoSwitchMode = (AutoSwitchModeComboBox.SelectedItem as ComboBoxItem)?.Tag as string ?? StringTable.oZ();
            AutoSwitchModeComboBox.IsEnabled = settings.AutoSwitchEnabled;
            settings.AutoSwitchOnPacketLoss = AutoSwitchLossCheckBox.IsChecked == true;
            AutoSwitchLossCheckBox.IsEnabled = settings.AutoSwitchEnabled;
            AutoSwitchLossTextBox.IsEnabled = settings.AutoSwitchEnabled && settings.AutoSwitchOnPacketLoss;
            settings.AutoMtuOptimization = AutoMtuCheckBox.IsChecked == true;
            settings.AutoAddLinkedApps = AutoLinkedAppsCheckBox.IsChecked == true;
            settings.DiscordStatus = DiscordStatusCheckBox.IsChecked == true;
            settings.BasicAnalytics = BasicAnalyticsCheckBox.IsChecked == true;
            // The theme is overwritten with the same fixed value on every save, whatever was
            // stored before.
            settings.Theme = StringTable.oz();
            // When remembering is on, LogLines is copied into a new list. When it is off, the
            // existing list is emptied in place rather than replaced.
            if (settings.RememberApplications)
            {
                settings.SelectedApplications = LogLines.ToList();
            }
            else
            {
                settings.SelectedApplications.Clear();
            }
        }

        /// <summary>
        /// Shared by the settings checkboxes; the work of saving happens in OnSettingsChanged.
        /// </summary>
        private void SettingsCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            OnSettingsChanged();
        }

        /// <summary>
        /// NaN, which CommitPacketLossInput uses for unparsable text, becomes the default 20. Other
        /// values are rounded with Math.Round's default to-even rule and then clamped to 5–90. For
        /// example, 12.5 becomes 12, 97 becomes 90 and 2.4 becomes 5.
        /// </summary>
        private static double ClampPacketLossPercent(double value)
        {
            return double.IsNaN(value) ? 20d : Math.Clamp(Math.Round(value), 5d, 90d);
        }

        private void AutoSwitchLossTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks the input handled, which discards it, when any typed character is not an ASCII
            // digit. A decimal point is therefore refused, so typed values are whole numbers.
            e.Handled = e.Text.Any(static ch => !char.IsAsciiDigit(ch));
        }

        /// <summary>
        /// Enter commits immediately, and losing focus commits as well, so a value is applied
        /// without leaving the box.
        /// </summary>
        private void AutoSwitchLossTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                CommitPacketLossInput();
            }
        }

        private void AutoSwitchLossTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            CommitPacketLossInput();
        }

        /// <summary>
        /// Parses with the invariant culture and turns a parse failure into NaN, so
        /// ClampPacketLossPercent substitutes 20. The box is rewritten with the normalized value,
        /// for example "150" becomes 90. The full settings are then re-read from the UI and saved.
        /// The method is async void, so callers do not wait for the save.
        /// </summary>
        private async void CommitPacketLossInput()
        {
            if (isRewardsLoaded)
            {
                return;
            }

            double value = double.TryParse(AutoSwitchLossTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed) ? parsed : double.NaN;
            settings.AutoSwitchLossPercent = ClampPacketLossPercent(value);
            AutoSwitchLossTextBox.Text = settings.AutoSwitchLossPercent.ToString(StringTable.TextAt12665(), CultureInfo.InvariantCulture);
            SaveSettingsFromUi();
            await SaveSettingsAsync();
        }

        /// <summary>
        /// Saves only for user changes, because selections made during ApplySettingsToUi are
        /// skipped by the flag.
        /// </summary>
        private async void AutoSwitchModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isRewardsLoaded)
            {
                return;
            }

            SaveSettingsFromUi();
            await SaveSettingsAsync();
        }

        /// <summary>
        /// Chooses a hint key from the selected Tag by exact, case-sensitive comparison with five
        /// table strings. Any other value, including a null selection, gets the last key. The key
        /// goes through Localizer.TranslateText before display.
        /// </summary>
        private void UpdateTunnelMethodHint()
        {
            string method = (TunnelMethodComboBox.SelectedItem as ComboBoxItem)?.Tag as string;
            string key;

            if (method == StringTable.PA())
            {
                key = StringTable.Pc();
            }
            else if (method == StringTable.Pa())
            {
                key = StringTable.PD();
            }
            else if (method == StringTable.PB())
            {
                key = StringTable.Pd();
            }
            else if (method == StringTable.Pb())
            {
                key = StringTable.PE();
            }
            else if (method == StringTable.PC())
            {
                key = StringTable.Pe();
            }
            else
            {
                key = StringTable.PF();
            }

            TunnelMethodHintText.Text = global::ApiClient.Localizer.TranslateText(key);
        }

        /// <summary>
        /// Saving comes before the hint update, so settings.TunnelMethod and
        /// EndpointSelector.PreferredMethod already hold the new method when the hint and the
        /// persisted file are updated.
        /// </summary>
        private async void TunnelMethodComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isRewardsLoaded)
            {
                return;
            }

            SaveSettingsFromUi();
            UpdateTunnelMethodHint();
            await SaveSettingsAsync();
        }

        private async void RoutingProtocolComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isRewardsLoaded)
            {
                return;
            }

            SaveSettingsFromUi();
            await SaveSettingsAsync();
        }

        /// <summary>
        /// Runs the reset handler and then re-applies whatever accent color settings holds
        /// afterwards, so the brushes match the restored value.
        /// </summary>
        private void RestoreDefaultsButton_Click(object sender, RoutedEventArgs e)
        {
            ResetSettingsButton_Click(sender, e);
            ApplyAccentColor(settings.AccentColor);
        }

        /// <summary>
        /// Only buttons whose Tag is a string act here. That string becomes the stored accent, is
        /// applied at once, and is then persisted.
        /// </summary>
        private async void AccentColorButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button button || button.Tag is not string hex)
            {
                return;
            }

            settings.AccentColor = hex;
            ApplyAccentColor(hex);
            await SaveSettingsAsync();
        }

        /// <summary>
        /// A blank value or one of four rejected strings (compared ignoring case) is replaced by
        /// ThemePalette.AccentHex, and that replacement is written back to settings. A lighter
        /// variant adds 22 to each channel, capped at 255: R 100 becomes 122, and R 240 becomes
        /// 255. The lighter variant is built with FromRgb and so is fully opaque. Two brushes go
        /// into four keys in both the window and application resources. If conversion throws, the
        /// exception is swallowed and the existing brushes stay.
        /// </summary>
        private void ApplyAccentColor(string hex)
        {
            try
            {
                HashSet<string> rejected = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    StringTable.Pf(),
                    StringTable.PG(),
                    StringTable.Pg(),
                    StringTable.PH()
                };
                if (string.IsNullOrWhiteSpace(hex) || rejected.Contains(hex))
                {
                    hex = ThemePalette.AccentHex;
                    settings.AccentColor = hex;
                }

                Color color = (Color)ColorConverter.ConvertFromString(hex);
                Color color2 = Color.FromRgb((byte)Math.Min(255, color.R + 22), (byte)Math.Min(255, color.G + 22), (byte)Math.Min(255, color.B + 22));
                SolidColorBrush solidColorBrush = new SolidColorBrush(color);
                SolidColorBrush solidColorBrush2 = new SolidColorBrush(color2);
                base.Resources[StringTable.Ph()] = solidColorBrush;
                base.Resources[StringTable.PI()] = solidColorBrush2;
                base.Resources[StringTable.Pi()] = solidColorBrush;
                base.Resources[StringTable.PJ()] = solidColorBrush2;
                Application.Current.Resources[StringTable.Ph()] = solidColorBrush;
                Application.Current.Resources[StringTable.PI()] = solidColorBrush2;
                Application.Current.Resources[StringTable.Pi()] = solidColorBrush;
                Application.Current.Resources[StringTable.PJ()] = solidColorBrush2;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Icon source order: the file under the base directory loaded at 32×32, else the icon
        /// associated with the running executable, else the system application icon. Any exception
        /// along the way also ends in the system icon.
        /// </summary>
        private void CreateTrayIcon()
        {
            System.Drawing.Icon icon;
            string iconPath = Path.Combine(AppContext.BaseDirectory, StringTable.Oo(), StringTable.Pj(), StringTable.PK());
            try
            {
                icon = File.Exists(iconPath)
                    ? new System.Drawing.Icon(iconPath, new System.Drawing.Size(32, 32))
                    : (string.IsNullOrWhiteSpace(Environment.ProcessPath)
                        ? System.Drawing.SystemIcons.Application
                        : (System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath) ?? System.Drawing.SystemIcons.Application));
            }
            catch
            {
                icon = System.Drawing.SystemIcons.Application;
            }

            trayIcon = new System.Windows.Forms.NotifyIcon
            {
                Text = StringTable.TextAt624(),
                Icon = icon,
                Visible = true
            };
            // Double-clicking the tray icon restores the main window.
            trayIcon.DoubleClick += OnRefreshTick;
            trayIcon.ContextMenuStrip = BuildTrayMenu();
        }

        /// <summary>
        /// Does nothing until CreateTrayIcon has run, so the window is never hidden without a tray
        /// icon to bring it back.
        /// </summary>
        private void MinimizeToTrayIcon()
        {
            if (trayIcon == null)
            {
                return;
            }

            trayIcon.Visible = true;
            Hide();
        }

        private void OnRefreshTick(object? sender, EventArgs e)
        {
            RestoreWindow();
        }

        /// <summary>
        /// Closes the connection window with false before showing the main window, then
        /// un-minimizes it and brings it to the front.
        /// </summary>
        private void RestoreWindow()
        {
            CloseConnectionWindow(false);
            Show();
            WindowState = WindowState.Normal;
            Activate();
        }

        /// <summary>
        /// When isTrayVisible is set, the close goes ahead after the connection window is closed.
        /// Otherwise the close is always cancelled and becomes either hiding to the tray or
        /// ConfirmAndExitAsync, depending on MinimizeToTray.
        /// </summary>
        private void HandleWindowClosing(object sender, CancelEventArgs e)
        {
            if (isTrayVisible)
            {
                CloseConnectionWindow(false);
                return;
            }

            e.Cancel = true;
            if (settings.MinimizeToTray)
            {
                MinimizeToTrayIcon();
                return;
            }

            ConfirmAndExitAsync();
        }

        /// <summary>
        /// True while the counter read through Volatile.Read is positive or while either
        /// cancellation source exists. Volatile.Read keeps the counter read fresh if other threads
        /// update it.
        /// </summary>
        private bool ServerTestsRunning
        {
            get
            {
                return Volatile.Read(ref selectedIndex) > 0 || sessionCancelSource != null || reportCancelSource != null;
            }
        }

        /// <summary>
        /// Picks the message by comparing the code with three table strings; any other code gets
        /// the generic text. DecorateText wraps the inserted terms. The dialog's result is ignored.
        /// </summary>
        private void ShowErrorDialog(string code)
        {
            string title = StringTable.Pk() + DecorateText(StringTable.gv()) + StringTable.PL();
            string message;
            if (code == StringTable.Pl())
            {
                message = StringTable.Pm() + DecorateText(StringTable.gv()) + StringTable.PN();
            }
            else if (code == StringTable.PM())
            {
                message = StringTable.Pn() + DecorateText(StringTable.PO()) + StringTable.Po() + DecorateText(StringTable.gv()) + StringTable.PP() + DecorateText(StringTable.Pp()) + StringTable.PQ() + DecorateText(StringTable.gw()) + StringTable.Pq();
            }
            else if (code == StringTable.gV())
            {
                message = StringTable.PR() + DecorateText(StringTable.gv()) + StringTable.Pr();
            }
            else
            {
                message = StringTable.PS() + DecorateText(StringTable.gv()) + StringTable.Ps() + DecorateText(StringTable.PO()) + StringTable.PT();
            }

            global::ApiModels.MessageBoxHelper.ShowConfirm(title, message, StringTable.TextAt7330(), null, MessageBoxImage.Warning, null);
        }

        /// <summary>
        /// isManual takes precedence over isAuto, and with neither flag set a third text is used.
        /// The dialog is shown through BeginInvoke, so it opens after the current handler returns.
        /// </summary>
        private void ApplyConnectionState(bool isAuto, bool isManual)
        {
            ConnectionDialog dialog = new ConnectionDialog();
            if (isManual)
            {
                dialog.Title = DecorateText(StringTable.gw()) + StringTable.Pt();
                dialog.Message = StringTable.PU() + DecorateText(StringTable.gw()) + StringTable.TextAt13056() + DecorateText(StringTable.TextAt10256()) + StringTable.Pu() + DecorateText(StringTable.gv()) + StringTable.PV() + DecorateText(StringTable.gv()) + StringTable.Pv() + DecorateText(StringTable.gw()) + StringTable.PW() + DecorateText(StringTable.gw()) + StringTable.Pw() + DecorateText(StringTable.TextAt10256()) + StringTable.PX();
            }
            else if (isAuto)
            {
                dialog.Title = DecorateText(StringTable.gw()) + StringTable.Px();
                dialog.Message = StringTable.PY() + DecorateText(StringTable.gw()) + StringTable.Py() + DecorateText(StringTable.gv()) + StringTable.PZ() + DecorateText(StringTable.Pz()) + StringTable.pA() + DecorateText(StringTable.gv()) + StringTable.Pv() + DecorateText(StringTable.gw()) + StringTable.pa();
            }
            else
            {
                dialog.Title = DecorateText(StringTable.gw()) + StringTable.Px();
                dialog.Message = StringTable.PY() + DecorateText(StringTable.gw()) + StringTable.pB() + DecorateText(StringTable.gv()) + StringTable.PV() + DecorateText(StringTable.gv()) + StringTable.Pv() + DecorateText(StringTable.gw()) + StringTable.pb() + DecorateText(StringTable.gw()) + StringTable.pC();
            }

            Dispatcher.BeginInvoke(new Action(dialog.ShowError));
        }

        /// <summary>
        /// Wraps text between a fixed prefix and suffix from the string table, for use inside
        /// dialog messages.
        /// </summary>
        private static string DecorateText(string text)
        {
            return StringTable.pc() + text + StringTable.pD();
        }
    }
}
