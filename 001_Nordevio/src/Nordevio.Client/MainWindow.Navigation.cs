/*
 * Builds the reward quest cards, switches the visible page and the highlighted navigation button,
 * handles the custom title bar, and packages recent log output into a zip file. Each navigation
 * handler calls ShowOnlyPage and then SelectNavButton, and some then load data for the page they
 * just revealed. CreateRewardCard derives every state-dependent color, label and enabled flag from
 * the quest's Completed and Claimed flags. Its claim button carries the quest in Tag for
 * OnEventRewardClaim. CreateLogArchive writes to a temporary file, uses CreateBadge to add a
 * filtered copy of each top-level log file, and replaces the destination only when at least one
 * entry was written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using App.Models;
using ApiClient;
using Resources;

namespace Nordevio.Client
{
    public partial class MainWindow
    {
        /// <summary>
        /// Returns a two-column card. Column 0 holds the claim button. Column 1 holds the title
        /// row, the description, the progress line, the progress bar and, for multi-rule quests, a
        /// rule list. Only a completed but unclaimed quest gets an enabled button and the
        /// highlighted border brush. In every three-way choice below, Claimed is checked before
        /// Completed, so a claimed quest always takes the claimed variant.
        /// </summary>
        private Border CreateRewardCard(Quest item)
        {
            var completed = item.Completed;
            var claimed = item.Claimed;
            // statusValue is later passed to ColorConverter.ConvertFromString for the progress
            // text and bar. Each of the three strings must therefore parse as a color, or building
            // the card throws.
            var statusValue = claimed ? StringTable.LoadCachedString1041() : completed ? StringTable.LoadCachedString1022() : StringTable.oK();

            var root = new Grid();
            root.FlowDirection = FlowDirection.LeftToRight;
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Tag holds the quest itself, so the shared click handler can tell which card's button
            // was pressed without a lookup.
            var actionButton = new Button
            {
                Width = 112,
                Height = 38,
                Margin = new Thickness(0, 0, 15, 0),
                Tag = item,
                Content = claimed ? Localize(StringTable.LoadCachedString998()) : completed ? Localize(StringTable.oL()) : Localize(StringTable.ok()),
                IsEnabled = completed && !claimed,
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317()),
                FontSize = 10.5,
                FlowDirection = RtlFlow,
                Style = (Style)FindResource(completed && !claimed ? StringTable.LoadCachedString992() : StringTable.LoadCachedString991()),
                VerticalAlignment = VerticalAlignment.Center
            };
            actionButton.Click += OnEventRewardClaim;

            var text = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            var titleRow = new Grid { FlowDirection = FlowDirection.LeftToRight };
            titleRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The badge icon depends only on whether GameKey is blank. Its color follows
            // statusValue, the same claim state used for the progress text.
            var statusBadge = CreateIconBadge(string.IsNullOrWhiteSpace(item.GameKey) ? StringTable.KZ() : StringTable.TextAt13045(), statusValue, 34, 14);
            statusBadge.Margin = new Thickness(0, 0, 10, 0);

            var title = new TextBlock
            {
                Text = GetTitle(item),
                Foreground = Brushes.White,
                FontSize = 12.3,
                FontWeight = FontWeights.Bold,
                FlowDirection = RtlFlow,
                TextAlignment = TextAlignment.Left,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317()),
                VerticalAlignment = VerticalAlignment.Center
            };

            Grid.SetColumn(statusBadge, 0);
            Grid.SetColumn(title, 1);
            titleRow.Children.Add(statusBadge);
            titleRow.Children.Add(title);

            text.Children.Add(titleRow);
            text.Children.Add(new TextBlock
            {
                Text = GetDescription(item),
                Foreground = new SolidColorBrush(Color.FromRgb(151, 173, 174)),
                FontSize = 10.7,
                Margin = new Thickness(0, 6, 0, 0),
                TextWrapping = TextWrapping.Wrap,
                FlowDirection = RtlFlow,
                TextAlignment = TextAlignment.Left,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317())
            });

            // The suffix is empty when Provider is blank or equals the comparison string, ignoring
            // case. Otherwise GetProviderKey is tried first, and the raw Provider is the fallback
            // when it returns null.
            var providerSuffix = string.IsNullOrWhiteSpace(item.Provider) || item.Provider.Equals(StringTable.ns(), StringComparison.OrdinalIgnoreCase)
                ? string.Empty
                : StringTable.LoadCachedString1035() + Localize(StringTable.ol() + GetProviderLabel(GetProviderKey(item) ?? item.Provider));
            // Progress, target and reward are each formatted with the same format string and
            // joined with separators before a single Localize call. The provider suffix is
            // appended afterwards, since its own inner part was already localized separately.
            text.Children.Add(new TextBlock
            {
                Text = Localize(StringTable.ky()
                                + item.Progress.ToString(StringTable.LoadCachedString996())
                                + StringTable.LoadCachedString1002()
                                + item.Target.ToString(StringTable.LoadCachedString996())
                                + StringTable.kZ()
                                + item.Reward.ToString(StringTable.LoadCachedString996())
                                + StringTable.LoadCachedString1000()) + providerSuffix,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(statusValue)),
                FontSize = 10.5,
                FontWeight = FontWeights.SemiBold,
                Margin = new Thickness(0, 7, 0, 0),
                TextWrapping = TextWrapping.Wrap,
                FlowDirection = RtlFlow,
                TextAlignment = TextAlignment.Left,
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317())
            });

            // Progress is shown as a percentage of Target. Progress 3 with Target 4 gives 75.
            // Progress 6 with Target 4 gives 150, which is clamped to 100. A Target of zero or
            // below gives 0 instead of dividing by zero.
            text.Children.Add(new ProgressBar
            {
                Height = 6,
                Margin = new Thickness(0, 8, 0, 0),
                Minimum = 0,
                Maximum = 100,
                Value = item.Target <= 0 ? 0 : Math.Clamp((item.Progress / (double)item.Target) * 100, 0, 100),
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(statusValue)),
                Style = (Style)FindResource(StringTable.TextAt17037())
            });

            // A rule list is shown only for two or more rules. A single-rule quest relies on the
            // summary progress line above.
            if (item.Rules.Count > 1)
            {
                var rulesPanel = new StackPanel
                {
                    Margin = new Thickness(0, 7, 0, 0),
                    FlowDirection = RtlFlow,
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };

                // When RuleMode matches the comparison string, ignoring case, the heading embeds
                // the required rule count, raised to at least 1. A RequiredRuleCount of 0 or below
                // therefore shows as 1.
                var rulesTitle = item.RuleMode.Equals(StringTable.oM(), StringComparison.OrdinalIgnoreCase)
                    ? Localize($"{StringTable.oN()}{Math.Max(1, item.RequiredRuleCount)}{StringTable.on()}")
                    : Localize(StringTable.om());
                rulesPanel.Children.Add(new TextBlock
                {
                    Text = rulesTitle,
                    Foreground = new SolidColorBrush(Color.FromRgb(127, 150, 152)),
                    FontSize = 10.2,
                    Margin = new Thickness(0, 0, 0, 4),
                    TextWrapping = TextWrapping.Wrap,
                    FlowDirection = RtlFlow,
                    TextAlignment = TextAlignment.Right,
                    FontFamily = (FontFamily)FindResource(StringTable.TextAt7317())
                });

                foreach (var rule in item.Rules)
                {
                    // Each rule gets its own line with text from BuildProgressText, prefixed by
                    // the same marker string.
                    rulesPanel.Children.Add(new TextBlock
                    {
                        Text = StringTable.oO() + BuildProgressText(rule),
                        Foreground = new SolidColorBrush(Color.FromRgb(127, 150, 152)),
                        FontSize = 10,
                        Margin = new Thickness(0, 1, 0, 1),
                        TextWrapping = TextWrapping.Wrap,
                        FlowDirection = RtlFlow,
                        TextAlignment = TextAlignment.Right,
                        FontFamily = (FontFamily)FindResource(StringTable.TextAt7317())
                    });
                }

                text.Children.Add(rulesPanel);
            }

            Grid.SetColumn(actionButton, 0);
            Grid.SetColumn(text, 1);

            root.Children.Add(actionButton);
            root.Children.Add(text);

            // The card background has three variants chosen by claim state. The border brush has
            // only two: highlighted when the quest is claimable, plain otherwise.
            return new Border
            {
                Child = root,
                Margin = new Thickness(0, 0, 0, 8),
                Padding = new Thickness(15, 13, 15, 13),
                CornerRadius = new CornerRadius(13),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(claimed ? StringTable.op() : completed ? StringTable.oP() : StringTable.oo())),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(completed && !claimed ? StringTable.oQ() : StringTable.LD())),
                BorderThickness = new Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                FlowDirection = FlowDirection.LeftToRight
            };
        }

        /// <summary>
        /// Routing state is refreshed before the page is shown, so the settings controls reflect
        /// current values when they appear.
        /// </summary>
        private void SettingsNavButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshSiteRoutingState();
            ShowOnlyPage(SettingsPage);
            SelectNavButton(SettingsNavButton);
        }

        /// <summary>
        /// The page is shown and highlighted first, and only then is RefreshAccounts called.
        /// </summary>
        private void AboutNavButton_Click(object sender, RoutedEventArgs e)
        {
            ShowOnlyPage(AboutPage);
            SelectNavButton(AboutNavButton);
            RefreshAccounts();
        }

        /// <summary>
        /// The download page becomes visible before its server list is refreshed.
        /// </summary>
        private void DownloadNavButton_Click(object sender, RoutedEventArgs e)
        {
            ShowOnlyPage(DownloadPage);
            SelectNavButton(DownloadNavButton);
            RefreshDownloadServers();
        }

        /// <summary>
        /// The connect action shows the console route page and highlights the console navigation
        /// button, then fills the server list.
        /// </summary>
        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            ShowOnlyPage(ConsoleRoutePage);
            SelectNavButton(ConsoleNavButton);
            PopulateServerList();
        }

        /// <summary>
        /// The page is switched before the await, so it becomes visible immediately while the
        /// analyzer tool information loads asynchronously.
        /// </summary>
        private async void NetworkAnalyzerNavButton_Click(object sender, RoutedEventArgs e)
        {
            ShowOnlyPage(NetworkAnalyzerPage);
            SelectNavButton(NetworkAnalyzerNavButton);
            await LoadAnalyzerToolInfoAsync();
        }

        private void PcBoostNavButton_Click(object sender, RoutedEventArgs e)
        {
            ShowOnlyPage(PcBoostPage);
            SelectNavButton(PcBoostNavButton);
        }

        /// <summary>
        /// The URL comes from the sender button's Tag. Senders that are not buttons, and tags that
        /// are missing, not strings or blank, are ignored.
        /// </summary>
        private void OpenExternalUrl_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button button)
                return;
            var url = button.Tag as string;
            if (url == null || string.IsNullOrWhiteSpace(url))
                return;
            try
            {
                // UseShellExecute lets the operating system open the URL with its default handler.
                // Any launch failure is swallowed, so the click produces no error.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Collapses every page in this fixed list and then shows the requested one. A page not in
        /// the list keeps whatever visibility it had, so a new page must be added here. Because the
        /// requested page is set last, it ends up visible even though it is one of the collapsed
        /// pages.
        /// </summary>
        private void ShowOnlyPage(UIElement page)
        {
            HomePage.Visibility                = Visibility.Collapsed;
            ServerPage.Visibility              = Visibility.Collapsed;
            ConnectingPage.Visibility          = Visibility.Collapsed;
            ConnectedPage.Visibility           = Visibility.Collapsed;
            ProfilePage.Visibility             = Visibility.Collapsed;
            SettingsPage.Visibility            = Visibility.Collapsed;
            NetworkAnalyzerPage.Visibility     = Visibility.Collapsed;
            PcBoostPage.Visibility             = Visibility.Collapsed;
            RewardsPage.Visibility             = Visibility.Collapsed;
            RewardsAchievementsPage.Visibility = Visibility.Collapsed;
            RewardsShopPage.Visibility         = Visibility.Collapsed;
            AboutPage.Visibility               = Visibility.Collapsed;
            DownloadPage.Visibility            = Visibility.Collapsed;
            DownloadConnectedPage.Visibility   = Visibility.Collapsed;
            ConsoleRoutePage.Visibility        = Visibility.Collapsed;
            DnsPage.Visibility                 = Visibility.Collapsed;
            VlanPage.Visibility                = Visibility.Collapsed;
            page.Visibility                    = Visibility.Visible;
        }

        /// <summary>
        /// Resets all eleven navigation buttons to a transparent background and the shared
        /// foreground resource, then gives activeButton the highlight brush and white text. As with
        /// ShowOnlyPage, a button missing from this list would keep a stale highlight.
        /// </summary>
        private void SelectNavButton(Button activeButton)
        {
            HomeNavButton.Background          = Brushes.Transparent;
            ProfileNavButton.Background       = Brushes.Transparent;
            SettingsNavButton.Background      = Brushes.Transparent;
            NetworkAnalyzerNavButton.Background = Brushes.Transparent;
            PcBoostNavButton.Background       = Brushes.Transparent;
            RewardsNavButton.Background       = Brushes.Transparent;
            AboutNavButton.Background         = Brushes.Transparent;
            DownloadNavButton.Background      = Brushes.Transparent;
            ConsoleNavButton.Background       = Brushes.Transparent;
            DnsNavButton.Background           = Brushes.Transparent;
            VlanNavButton.Background          = Brushes.Transparent;
            HomeNavButton.Foreground          = (Brush)FindResource(StringTable.oq());
            ProfileNavButton.Foreground       = (Brush)FindResource(StringTable.oq());
            SettingsNavButton.Foreground      = (Brush)FindResource(StringTable.oq());
            NetworkAnalyzerNavButton.Foreground = (Brush)FindResource(StringTable.oq());
            PcBoostNavButton.Foreground       = (Brush)FindResource(StringTable.oq());
            RewardsNavButton.Foreground       = (Brush)FindResource(StringTable.oq());
            AboutNavButton.Foreground         = (Brush)FindResource(StringTable.oq());
            DownloadNavButton.Foreground      = (Brush)FindResource(StringTable.oq());
            ConsoleNavButton.Foreground       = (Brush)FindResource(StringTable.oq());
            DnsNavButton.Foreground           = (Brush)FindResource(StringTable.oq());
            VlanNavButton.Foreground          = (Brush)FindResource(StringTable.oq());
            activeButton.Background           = (Brush)FindResource(StringTable.TextAt9224());
            activeButton.Foreground           = Brushes.White;
        }

        /// <summary>
        /// A double click toggles between maximized and normal, then returns without starting a
        /// drag. A single press starts a window drag.
        /// </summary>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                WindowState = WindowState == WindowState.Maximized
                    ? WindowState.Normal
                    : WindowState.Maximized;
                return;
            }

            // DragMove throws InvalidOperationException when the left mouse button is no longer
            // pressed. The empty catch swallows such failures.
            try
            {
                DragMove();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only when at least one entry went into the archive. Otherwise the
        /// destination is left untouched and the method returns false. Only content from the last
        /// 60 minutes is kept; for example, with local time 14:30 the cutoff is 13:30.
        /// </summary>
        private static bool CreateLogArchive(string destinationPath)
        {
            var cutoff = DateTimeOffset.Now - TimeSpan.FromMinutes(60);
            // Building into a separate suffixed path keeps a partly written archive from ever
            // replacing the destination. Any leftover file from an earlier run is removed first.
            var tempPath = destinationPath + StringTable.oR();
            if (File.Exists(tempPath))
                File.Delete(tempPath);

            var entryAdded = false;
            // The nested using blocks dispose the archive, which writes the zip central directory,
            // and then the file stream before File.Move runs. The file must be complete and closed
            // before it is moved.
            using (var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
            {
                using (var zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Create))
                {
                    if (Directory.Exists(FileLogger.LogDirectory))
                    {
                        // Top-level log files are filtered line by line through CreateBadge. It
                        // adds an entry only when some line is recent enough.
                        foreach (var file in Directory.GetFiles(FileLogger.LogDirectory, StringTable.@or(), SearchOption.TopDirectoryOnly))
                        {
                            if (CreateBadge(zipArchive, file, Path.GetFileName(file), cutoff))
                                entryAdded = true;
                        }

                        // Files in this subdirectory are judged by last write time alone and
                        // copied whole. Their entry names are prefixed with a fixed string.
                        var directory = Path.Combine(FileLogger.LogDirectory, StringTable.oS());
                        if (Directory.Exists(directory))
                        {
                            foreach (var file in Directory.GetFiles(directory, StringTable.os(), SearchOption.TopDirectoryOnly))
                            {
                                // Both sides of the comparison are in UTC, so the local time
                                // offset cannot shift the cutoff.
                                if (File.GetLastWriteTimeUtc(file) < cutoff.UtcDateTime)
                                    continue;

                                zipArchive.CreateEntryFromFile(file, StringTable.oT() + Path.GetFileName(file));
                                entryAdded = true;
                            }
                        }
                    }
                }
            }

            // With nothing added, the temporary zip is removed. A failed delete is ignored because
            // the result is false either way.
            if (!entryAdded)
            {
                try
                {
                    File.Delete(tempPath);
                }
                catch
                {
                }

                return false;
            }

            // overwrite: true replaces any existing destination file.
            File.Move(tempPath, destinationPath, overwrite: true);
            return true;
        }

        /// <summary>
        /// Adds one entry holding only the lines of sourcePath whose timestamp is at or after
        /// cutoff. The timestamp is taken from the first group of hostPattern and parsed with an
        /// exact invariant-culture format. Lines that do not match, fail to parse or are older are
        /// skipped.
        /// </summary>
        private static bool CreateBadge(ZipArchive archive, string sourcePath, string entryName, DateTimeOffset cutoff)
        {
            var linesToWrite = new List<string>();
            // All qualifying lines are collected before any entry is created. A read error
            // therefore returns false without leaving an empty entry in the archive.
            try
            {
                foreach (var line in File.ReadLines(sourcePath, Encoding.UTF8))
                {
                    var match = hostPattern.Match(line);
                    if (!match.Success || !DateTimeOffset.TryParseExact(match.Groups[1].Value, StringTable.ot(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var timestamp) || timestamp < cutoff)
                        continue;

                    linesToWrite.Add(line);
                }
            }
            catch
            {
                return false;
            }

            // No entry is created when no line qualifies, so the caller's entryAdded flag is not
            // set by this file.
            if (linesToWrite.Count == 0)
                return false;

            var entry = archive.CreateEntry(entryName, CompressionLevel.Optimal);
            // The writer uses UTF-8 without a byte order mark. Disposing it at the end of the
            // method flushes and closes the entry stream.
            using var writer = new StreamWriter(entry.Open(), new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
            foreach (var line in linesToWrite)
                writer.WriteLine(line);
            return true;
        }

        /// <summary>
        /// Only minimizes. The maximize and restore toggle lives in the title bar's double-click
        /// handling.
        /// </summary>
        private void MinimizeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
    }
}
