/*
 * Builds the Rewards area of the main window in code. It maps raw keys, names, statuses and
 * category strings to display text by comparing them against string-table entries and passing the
 * result through Localize. It switches which quest list and tab look active, and moves between the
 * rewards page and its achievements and shop subpages. It also creates the visual cards those
 * pages show: badge tiles, labeled rows, quest cards, achievement cards with claim buttons, and
 * offer cards. Achievement cards depend on CreateLabeledRow's two-column Grid, because
 * AddCardButton adds a third column to it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Threading.Channels;
using Microsoft.Win32;
using System.Text.Json;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.IO.Compression;
using App.Models;
using StringTable = global::Resources.StringTable;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Turns a raw name into a display label. The input is trimmed and then compared
        /// case-sensitively against a fixed set of string-table entries. The first match returns
        /// the localized text paired with it. If nothing matches, a null or blank name gets a
        /// localized fallback, and any other name comes back trimmed but not passed through
        /// Localize.
        /// </summary>
        private static string ResolveLabel(string name)
        {
            // Null becomes empty here, so the switch never sees null. Surrounding whitespace is
            // removed before comparing, so " x " matches the same case as "x".
            var normalized = (name ?? string.Empty).Trim();
            return normalized switch
            {
                var value when value == StringTable.MI() => Localize(StringTable.MO()),
                var value when value == StringTable.MJ() => Localize(StringTable.Mo()),
                var value when value == StringTable.Mj() => Localize(StringTable.MP()),
                var value when value == StringTable.MK() => Localize(StringTable.Mp()),
                var value when value == StringTable.Mk() => Localize(StringTable.MQ()),
                var value when value == StringTable.ML() => Localize(StringTable.lt()),
                var value when value == StringTable.MM() => Localize(StringTable.lU()),
                var value when value == StringTable.Mi() => Localize(StringTable.Mq()),
                var value when value == StringTable.Mm() => Localize(StringTable.MR()),
                var value when value == StringTable.MN() => Localize(StringTable.Mr()),
                var value when value == StringTable.Mn() => Localize(StringTable.MS()),
                var value when value == StringTable.Ml() => Localize(StringTable.Ms()),
                _ => string.IsNullOrWhiteSpace(name) ? Localize(StringTable.MT()) : name.Trim(),
            };
        }

        /// <summary>
        /// Badge keys take priority over the badge name. The key is lowercased with the invariant
        /// culture and compared against five entries. These are the same five keys CreateBadgeTile
        /// uses to pick colours. Any other key falls back to ResolveLabel on the name.
        /// </summary>
        private static string ResolveDisplayName(string key, string name)
        {
            return key.ToLowerInvariant() switch
            {
                var value when value == StringTable.Mt() => Localize(StringTable.Mq()),
                var value when value == StringTable.MU() => Localize(StringTable.MR()),
                var value when value == StringTable.Mu() => Localize(StringTable.Mr()),
                var value when value == StringTable.MV() => Localize(StringTable.MS()),
                var value when value == StringTable.Mv() => Localize(StringTable.Ms()),
                _ => ResolveLabel(name),
            };
        }

        /// <summary>
        /// Maps a status to one of five localized texts by comparing its invariant-lowercased form.
        /// Null is treated as empty. Anything unmatched, including empty, gets one shared localized
        /// default.
        /// </summary>
        private static string LocalizeStatus(string status)
        {
            return (status ?? string.Empty).ToLowerInvariant() switch
            {
                var value when value == StringTable.MW() => Localize(StringTable.My()),
                var value when value == StringTable.Mw() => Localize(StringTable.MZ()),
                var value when value == StringTable.MX() => Localize(StringTable.Mz()),
                var value when value == StringTable.Mx() => Localize(StringTable.mA()),
                var value when value == StringTable.MY() => Localize(StringTable.ma()),
                _ => Localize(StringTable.mB()),
            };
        }

        /// <summary>
        /// Produces a localized category label. The order of the checks decides the result. Blank
        /// input is handled first. Next come three substring checks that ignore case and return as
        /// soon as one hits. Then a substring check that also looks for a mode name inside the
        /// value. Only values that pass none of these reach the exact, case-sensitive switch at the
        /// end.
        /// </summary>
        private static string ClassifyCategory(string value)
        {
            var normalized = (value ?? string.Empty).Trim();
            // Null, empty and whitespace-only values all get the same localized label here. Their
            // later substring checks are never run.
            if (string.IsNullOrWhiteSpace(normalized))
            {
                return Localize(StringTable.mb());
            }

            if (normalized.Contains(StringTable.fs(), StringComparison.OrdinalIgnoreCase))
            {
                return Localize(StringTable.mC());
            }

            if (normalized.Contains(StringTable.KZ(), StringComparison.OrdinalIgnoreCase) || normalized.Contains(StringTable.mc(), StringComparison.OrdinalIgnoreCase))
            {
                return Localize(StringTable.mD());
            }

            if (normalized.Contains(StringTable.md(), StringComparison.OrdinalIgnoreCase))
            {
                return Localize(StringTable.mE());
            }

            // When this marker is present, the result becomes either a mode-specific label or a
            // generic one. The exact switch below is never reached for such values.
            if (normalized.Contains(StringTable.me(), StringComparison.OrdinalIgnoreCase))
            {
                // The array is scanned in order and the first mode contained in the value wins. If
                // two mode entries both occur in the value, the one listed earlier decides the
                // label.
                foreach (var mode in new[] { StringTable.Mk(), StringTable.MK(), StringTable.Mj(), StringTable.MJ(), StringTable.MI(), StringTable.ML(), StringTable.MM(), StringTable.Ml(), StringTable.Mn(), StringTable.MN(), StringTable.Mm(), StringTable.Mi() })
                {
                    if (normalized.Contains(mode, StringComparison.OrdinalIgnoreCase))
                    {
                        // ResolveLabel already returns localized text, and that text is joined to
                        // the prefix before Localize runs again on the combined string.
                        return Localize(StringTable.mF() + ResolveLabel(mode));
                    }
                }
                // The marker was present but no listed mode was found, so a generic label is
                // returned.
                return Localize(StringTable.mf());
            }

            // Here equality is exact and case-sensitive on the trimmed value, unlike the substring
            // checks above. Unmatched values get a catch-all label.
            return normalized switch
            {
                var category when category == StringTable.Ld() => Localize(StringTable.mC()),
                var category when category == StringTable.mg() => Localize(StringTable.mk()),
                var category when category == StringTable.mH() => Localize(StringTable.mN()),
                var category when category == StringTable.mh() => Localize(StringTable.mn()),
                var category when category == StringTable.mI() => Localize(StringTable.mO()),
                var category when category == StringTable.mG() => Localize(StringTable.mE()),
                var category when category == StringTable.mi() => Localize(StringTable.mD()),
                var category when category == StringTable.mJ() => Localize(StringTable.mL()),
                var category when category == StringTable.mj() => Localize(StringTable.ml()),
                var category when category == StringTable.mK() => Localize(StringTable.mM()),
                var category when category == StringTable.LoadCachedString1084() => Localize(StringTable.mm()),
                var category when category == StringTable.mc() => Localize(StringTable.mD()),
                _ => Localize(StringTable.mo()),
            };
        }

        /// <summary>
        /// Shows one quest list and styles its tab as active. A name that is not one of the five
        /// known tab entries is replaced by the same entry the daily tab button passes in. This
        /// means exactly one of the five views is visible after every call.
        /// </summary>
        private void SelectQuestTab(string tabName)
        {
            var normalized = tabName == StringTable.mP() ||
                             tabName == StringTable.mp() ||
                             tabName == StringTable.Ky() ||
                             tabName == StringTable.TextAt20420()
                ? tabName
                : StringTable.fs();
            // The chosen tab is stored in DefaultAppName. All the visibility and style comparisons
            // below read it back from there.
            DefaultAppName = normalized;

            // Each view and tab is set from the same stored value. Every view not selected is
            // collapsed, not just hidden, so it takes no layout space.
            RewardsGameQuestsView.Visibility = DefaultAppName == StringTable.TextAt20420() ? Visibility.Visible : Visibility.Collapsed;
            ApplyTabStyle(RewardsGameQuestsTabButton, DefaultAppName == StringTable.TextAt20420());

            RewardsDailyQuestsView.Visibility = DefaultAppName == StringTable.fs() ? Visibility.Visible : Visibility.Collapsed;
            RewardsWeeklyQuestsView.Visibility = DefaultAppName == StringTable.mP() ? Visibility.Visible : Visibility.Collapsed;
            RewardsMonthlyQuestsView.Visibility = DefaultAppName == StringTable.mp() ? Visibility.Visible : Visibility.Collapsed;
            RewardsEventQuestsView.Visibility = DefaultAppName == StringTable.Ky() ? Visibility.Visible : Visibility.Collapsed;
            ApplyTabStyle(RewardsDailyQuestsTabButton, DefaultAppName == StringTable.fs());
            ApplyTabStyle(RewardsWeeklyQuestsTabButton, DefaultAppName == StringTable.mP());
            ApplyTabStyle(RewardsMonthlyQuestsTabButton, DefaultAppName == StringTable.mp());
            ApplyTabStyle(RewardsEventQuestsTabButton, DefaultAppName == StringTable.Ky());
        }

        /// <summary>
        /// Restyles a tab button for the active or inactive state. Both colour strings come from
        /// the string table and go through ColorConverter.ConvertFromString. A string that is not a
        /// colour makes that call throw. FindResource also throws if the font resource key is
        /// missing.
        /// </summary>
        private void ApplyTabStyle(Button button, bool isActive)
        {
            // Inactive tabs are slightly faded, at 0.88 opacity, and get a thinner border (1.0
            // against 1.2).
            button.Opacity = isActive ? 1.0 : 0.88;
            button.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isActive ? StringTable.mq() : StringTable.mQ()));
            button.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isActive ? StringTable.LoadCachedString1022() : StringTable.mR()));
            button.BorderThickness = new Thickness(isActive ? 1.2 : 1.0);
            // A new brush is allocated on every call for inactive foregrounds. Active tabs use the
            // shared white brush.
            button.Foreground = isActive ? Brushes.White : new SolidColorBrush(Color.FromRgb(174, 199, 199));
            button.FontFamily = (FontFamily)FindResource(StringTable.TextAt7317());
            button.FontWeight = isActive ? FontWeights.Bold : FontWeights.SemiBold;
        }

        /// <summary>
        /// The tab click handlers just pass their tab's entry to SelectQuestTab, which does all the
        /// view and style updates.
        /// </summary>
        private void RewardsDailyQuestsTabButton_Click(object sender, RoutedEventArgs e)
        {
            SelectQuestTab(StringTable.fs());
        }

        private void RewardsWeeklyQuestsTabButton_Click(object sender, RoutedEventArgs e)
        {
            SelectQuestTab(StringTable.mP());
        }

        private void RewardsMonthlyQuestsTabButton_Click(object sender, RoutedEventArgs e)
        {
            SelectQuestTab(StringTable.mp());
        }

        private void RewardsEventQuestsTabButton_Click(object sender, RoutedEventArgs e)
        {
            SelectQuestTab(StringTable.Ky());
        }

        private void RewardsGameQuestsTabButton_Click(object sender, RoutedEventArgs e)
        {
            SelectQuestTab(StringTable.TextAt20420());
        }

        /// <summary>
        /// Each subpage open or close shows a single page and resets its scroll position. It also
        /// keeps the Rewards nav button selected, because both subpages belong to the rewards
        /// section.
        /// </summary>
        private void OpenRewardsAchievementsButton_Click(object sender, RoutedEventArgs e)
        {
            ShowOnlyPage(RewardsAchievementsPage);
            RewardsAchievementsPage.ScrollToTop();
            SelectNavButton(RewardsNavButton);
        }

        private void CloseRewardsAchievementsButton_Click(object sender, RoutedEventArgs e)
        {
            ShowOnlyPage(RewardsPage);
            RewardsPage.ScrollToTop();
            SelectNavButton(RewardsNavButton);
        }

        private void OpenRewardsShopButton_Click(object sender, RoutedEventArgs e)
        {
            ShowOnlyPage(RewardsShopPage);
            RewardsShopPage.ScrollToTop();
            SelectNavButton(RewardsNavButton);
        }

        private void CloseRewardsShopButton_Click(object sender, RoutedEventArgs e)
        {
            ShowOnlyPage(RewardsPage);
            RewardsPage.ScrollToTop();
            SelectNavButton(RewardsNavButton);
        }

        /// <summary>
        /// Builds a fixed-width tile for one badge with three lines: icon, name and acquired date.
        /// The lowercased key picks the border colour, background colour and icon from five known
        /// cases plus a default. The border colour is reused for the icon text.
        /// </summary>
        private Border CreateBadgeTile(BadgeRecord badge)
        {
            // A null key becomes empty, so the lowercasing below and the call to
            // ResolveDisplayName never receive null.
            var key = badge.BadgeKey ?? string.Empty;
            var (borderColor, backgroundColor, icon) = key.ToLowerInvariant() switch
            {
                var value when value == StringTable.Mt() => (StringTable.mr(), StringTable.mS(), StringTable.ms()),
                var value when value == StringTable.MU() => (StringTable.mT(), StringTable.mt(), StringTable.mU()),
                var value when value == StringTable.Mu() => (StringTable.mu(), StringTable.mV(), StringTable.mv()),
                var value when value == StringTable.MV() => (StringTable.mW(), StringTable.mw(), StringTable.mX()),
                var value when value == StringTable.Mv() => (StringTable.mx(), StringTable.mY(), StringTable.my()),
                _ => (StringTable.mZ(), StringTable.mz(), StringTable.NA()),
            };

            // At 138 units wide, long names are cut off with an ellipsis by the TextBlock below.
            // The tooltip set later shows the full name.
            var container = new Border
            {
                Width = 138,
                MinHeight = 84,
                Margin = new Thickness(0, 0, 9, 9),
                Padding = new Thickness(11),
                CornerRadius = new CornerRadius(12),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(backgroundColor)),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(borderColor)),
                BorderThickness = new Thickness(1),
                FlowDirection = RtlFlow
            };

            var details = new StackPanel();
            details.Children.Add(new TextBlock
            {
                Text = icon,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(borderColor)),
                FontSize = 18,
                FontWeight = FontWeights.Bold,
                TextAlignment = TextAlignment.Left
            });

            details.Children.Add(new TextBlock
            {
                Text = ResolveDisplayName(key, badge.Name),
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317()),
                Foreground = Brushes.White,
                FontSize = 11,
                FontWeight = FontWeights.SemiBold,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Margin = new Thickness(0, 5, 0, 0),
                TextAlignment = TextAlignment.Left
            });

            // AcquiredAt is converted to local time before formatting. BuildOfferCard uses the
            // same format entry, so badge dates and offer end dates look alike.
            details.Children.Add(new TextBlock
            {
                Text = badge.AcquiredAt.ToLocalTime().ToString(StringTable.Na()),
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317()),
                Foreground = new SolidColorBrush(Color.FromRgb(145, 165, 167)),
                FontSize = 10.2,
                Margin = new Thickness(0, 3, 0, 0),
                TextAlignment = TextAlignment.Left
            });

            // ResolveDisplayName is called a second time with the same arguments. Because it is
            // static and looks only at key and name, the tooltip matches the visible name.
            container.ToolTip = ResolveDisplayName(key, badge.Name);
            container.Child = details;
            return container;
        }

        /// <summary>
        /// Builds a bordered row with an icon pill on the left and a title and wrapping detail text
        /// on the right. The returned Border's Child is always a two-column Grid. AddCardButton
        /// casts to that Grid and adds a column, so changing this structure would break achievement
        /// cards.
        /// </summary>
        private Border CreateLabeledRow(string title, string details, string icon)
        {

            // The grid and outer border are forced left-to-right so the icon stays in the first
            // column. The individual TextBlocks use RtlFlow for their own text direction.
            var row = new Grid
            {
                FlowDirection = FlowDirection.LeftToRight,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            // The first column is as wide as its content, the icon pill. The second, a star
            // column, takes all the remaining width, so the title can trim and the details can
            // wrap.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var iconBorder = new Border
            {
                Padding = new Thickness(8, 5, 8, 5),
                CornerRadius = new CornerRadius(8),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.NB())),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.Nb())),
                BorderThickness = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 12, 0),
                Child = new TextBlock
                {
                    Text = icon,
                    FontFamily = (FontFamily)FindResource(StringTable.TextAt7317()),
                    Foreground = new SolidColorBrush(Color.FromRgb(145, 190, 180)),
                    FontSize = 9.9,
                    FlowDirection = RtlFlow,
                    TextAlignment = TextAlignment.Center
                }
            };

            var info = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            info.Children.Add(new TextBlock
            {
                Text = title,
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317()),
                Foreground = Brushes.White,
                FontWeight = FontWeights.SemiBold,
                FontSize = 11.2,
                FlowDirection = RtlFlow,
                TextAlignment = TextAlignment.Left,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                TextTrimming = TextTrimming.CharacterEllipsis
            });

            info.Children.Add(new TextBlock
            {
                Text = details,
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317()),
                Foreground = new SolidColorBrush(Color.FromRgb(143, 164, 166)),
                FontSize = 10.2,
                Margin = new Thickness(0, 3, 0, 0),
                FlowDirection = RtlFlow,
                TextAlignment = TextAlignment.Left,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                TextWrapping = TextWrapping.Wrap
            });

            Grid.SetColumn(iconBorder, 0);
            Grid.SetColumn(info, 1);

            row.Children.Add(iconBorder);
            row.Children.Add(info);

            var container = new Border
            {
                Child = row,
                Margin = new Thickness(0, 0, 0, 7),
                Padding = new Thickness(10, 9, 10, 9),
                CornerRadius = new CornerRadius(10),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.NC())),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.Nc())),
                BorderThickness = new Thickness(1),
                FlowDirection = FlowDirection.LeftToRight
            };

            return container;
        }

        /// <summary>
        /// Builds a quest card with an icon badge and three text lines: title, reward and
        /// description. The lowercased quest key picks the badge icon and a highlight colour. That
        /// colour is shared by the badge and the reward line.
        /// </summary>
        private Border CreateQuestCard(EarnSource quest)
        {
            var (icon, highlight) = (quest.Key ?? string.Empty).ToLowerInvariant() switch
            {
                var value when value == StringTable.fs() => (StringTable.LoadCachedString1081(), StringTable.LoadCachedString1038()),
                var value when value == StringTable.mJ() => (StringTable.Kx(), StringTable.LoadCachedString1022()),
                var value when value == StringTable.mj() => (StringTable.kB(), StringTable.ND()),
                var value when value == StringTable.mK() => (StringTable.kB(), StringTable.lJ()),
                var value when value == StringTable.LoadCachedString1084() => (StringTable.LoadCachedString1084(), StringTable.Nd()),
                var value when value == StringTable.mc() => (StringTable.KZ(), StringTable.LoadCachedString1022()),
                _ => (StringTable.LoadCachedString1080(), StringTable.lj()),
            };
            // The highlight brush is created once and reused for the reward line. CreateIconBadge
            // gets the raw colour string instead.
            var highlightBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(highlight));

            var content = new Grid
            {
                FlowDirection = FlowDirection.LeftToRight
            };

            content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The badge is 40 units with 17 as its second size. Its right margin of 12 matches the
            // gap used by CreateLabeledRow's icon pill.
            var rewardBadge = CreateIconBadge(icon, highlight, 40, 17);
            rewardBadge.Margin = new Thickness(0, 1, 12, 0);

            var text = new StackPanel();
            text.Children.Add(new TextBlock
            {
                Text = PickText(quest.TitleEn, quest.Title),
                Foreground = Brushes.White,
                FontWeight = FontWeights.Bold,
                FontSize = 12,
                FlowDirection = RtlFlow,
                TextAlignment = TextAlignment.Left,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317())
            });

            // With positive Coins, the text is prefix, the Coins value formatted with a
            // string-table format, a separator, and then the unit. With zero or negative Coins, a
            // different prefix is followed directly by the unit. For example, Coins 50 gives the
            // first shape and Coins 0 the second. The whole composed string goes through Localize.
            text.Children.Add(new TextBlock
            {
                Text = quest.Coins > 0 ? Localize($"{StringTable.Ne()}{quest.Coins.ToString(StringTable.LoadCachedString996())}{StringTable.NF()}{quest.Unit}") : Localize(StringTable.NE() + quest.Unit),
                Foreground = highlightBrush,
                FontWeight = FontWeights.Bold,
                FontSize = 10.8,
                Margin = new Thickness(0, 4, 0, 0),
                FlowDirection = RtlFlow,
                TextAlignment = TextAlignment.Left,
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317())
            });

            text.Children.Add(new TextBlock
            {
                Text = PickText(quest.DescriptionEn, quest.Description),
                Foreground = new SolidColorBrush(Color.FromRgb(145, 165, 167)),
                FontSize = 10.4,
                Margin = new Thickness(0, 5, 0, 0),
                TextWrapping = TextWrapping.Wrap,
                FlowDirection = RtlFlow,
                TextAlignment = TextAlignment.Left,
                FontFamily = (FontFamily)FindResource(StringTable.TextAt7317())
            });

            Grid.SetColumn(rewardBadge, 0);
            Grid.SetColumn(text, 1);

            content.Children.Add(rewardBadge);
            content.Children.Add(text);

            // MinHeight 124 and the 5-unit margin on every side keep cards a similar size and
            // evenly spaced in whatever panel holds them.
            var card = new Border
            {
                Child = content,
                MinHeight = 124,
                Padding = new Thickness(14),
                Margin = new Thickness(5),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.Nf())),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(StringTable.NG())),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(13),
                FlowDirection = FlowDirection.LeftToRight
            };

            return card;
        }

        /// <summary>
        /// Builds an achievement row with a claim button. The title and description come from the
        /// achievement. The icon text comes from ClassifyCategory on one fixed entry, so it is the
        /// same for every achievement card.
        /// </summary>
        private Border CreateAchievementCard(Achievement achievement)
        {
            // An achievement is claimable only when it is marked Ready and has not been Claimed
            // yet.
            var ready = achievement.Ready && !achievement.Claimed;
            // A claimed achievement shows one label, a claimable one the claim label, and any
            // other a third label. The button is enabled only when claimable, and its style
            // switches between two resources on the same condition.
            var claimButton = new Button
            {
                Tag = achievement,
                Content = achievement.Claimed ? Localize(StringTable.LoadCachedString998()) : ready ? Localize(StringTable.oL()) : Localize(StringTable.ok()),
                IsEnabled = ready,
                Style = (Style)FindResource(ready ? StringTable.LoadCachedString992() : StringTable.LoadCachedString991())
            };
            // Tag holds the achievement object, so the shared OnAchievementClaim handler can tell
            // which card's button raised the event.
            claimButton.Click += OnAchievementClaim;
            return AddCardButton(CreateLabeledRow(GetOptionTitle(achievement), GetOptionDescription(achievement), ClassifyCategory(StringTable.md())), claimButton);
        }

        /// <summary>
        /// Mutates the given card and returns the same instance. It expects card.Child to be a Grid
        /// with exactly two columns, as built by CreateLabeledRow. Any other child makes the cast
        /// throw InvalidCastException.
        /// </summary>
        private Border AddCardButton(Border card, Button button)
        {
            button.MinWidth = 112;
            button.Height = 36;
            button.Margin = new Thickness(12, 0, 0, 0);
            button.FontFamily = (FontFamily)FindResource(StringTable.TextAt7317());
            button.FontSize = 10.5;
            button.FlowDirection = RtlFlow;
            var row = (Grid)card.Child;
            // The new auto-width column becomes index 2, which is why the button is placed in
            // column 2. The star column before it shrinks to leave room for the button.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(button, 2);
            row.Children.Add(button);
            return card;
        }

        private Border BuildOfferCard(Campaign campaign)
        {
            // The details line prefixes "Ends in " to FormatElapsedSince between EndsAt and the
            // current UTC time shifted by ElapsedTime. The icon slot shows the end date in local
            // time, using the badge date format.
            return CreateLabeledRow(PickText(campaign.TitleEn, campaign.Title), Localize("Ends in " + FormatElapsedSince(campaign.EndsAt, DateTimeOffset.UtcNow + ElapsedTime)), campaign.EndsAt.ToLocalTime().ToString(StringTable.Na()));
        }

        /// <summary>
        /// Rebuilds the badge area from a dashboard. Clearing first means repeated calls replace
        /// tiles instead of adding more. The badges go into a single WrapPanel in the order the
        /// dashboard gives them.
        /// </summary>
        private void RenderRewardHighlights(AchievementSet dashboard)
        {
            RewardsCommunityPanel.Children.Clear();
            var tiles = new WrapPanel { FlowDirection = RtlFlow };
            foreach (var badge in dashboard.Badges)
            {
                tiles.Children.Add(CreateBadgeTile(badge));
            }
            RewardsCommunityPanel.Children.Add(tiles);
            // The empty WrapPanel is still added when there are no badges. Only the surrounding
            // container is collapsed, so the section disappears when the count is zero.
            RewardsCommunityContainer.Visibility = dashboard.Badges.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
