/*
 * Builds the rewards screen of the main window from leaderboard, cosmetic and inventory data,
 * recreating every visual in code instead of binding. RenderLeaderboard and RenderRewards each
 * clear their target panel and refill it, so calling them again replaces the earlier content
 * rather than adding to it. Cosmetic buttons carry their item in Tag, and the click handler is
 * picked per button from the inventory; one path awaits EquipItemAsync with the item key. Shared
 * helpers turn type and rarity strings into labels and icon keys, and build the vector icons and
 * badges used by both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using App.Models;

namespace Nordevio.Client
{
    public partial class MainWindow
    {
        /// <summary>
        /// Fills the leaderboard panel with at most the first five entries in the order given, plus
        /// a summary line for the current user, and shows a message row when there are no entries.
        /// </summary>
        private void RenderLeaderboard(Leaderboard board)
        {
            // When the panel field is null, nothing is rendered, including the summary text.
            if (RewardsLeaderboardPanel == null) return;
            RewardsLeaderboardPanel.Children.Clear();
            // A null board.Me selects the first message; otherwise rank and coins are formatted
            // with N0, so 12345 becomes "12,345" under an English culture.
            RewardsLeaderboardMeText.Text = board.Me == null
                    ? Localize("?? ????? ???? ???? ??? ?????? ?????? ???????.")
                    : Localize($"?? ???? ???: #{board.Me.Rank:N0} | ??? ???: {board.Me.CoinsEarned:N0}");

            foreach (var entry in board.Entries.Take(5))
            {
                // Ranks 1 to 3 get fixed border colors whatever IsMe is; from rank 4 on, the color
                // depends only on whether the row is the current user's.
                var accent = entry.Rank switch
                {
                    1 => "#F1C46C",
                    2 => "#D9E1E0",
                    3 => "#D58A61",
                    _ => entry.IsMe ? "#7FD8C4" : "#3A5A57"
                };
                // The row grid is forced left-to-right so the column order stays coins, name, rank
                // pill even though the text inside uses RtlFlow.
                var row = new Grid { FlowDirection = FlowDirection.LeftToRight };
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // The star column lets the name take the remaining width between the two
                // auto-sized columns.
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var coins = new TextBlock
                {
                    Text = Localize($"{entry.CoinsEarned:N0} ???"),
                    Foreground = new SolidColorBrush(Color.FromRgb(164, 186, 187)),
                    FontSize = 10.5,
                    VerticalAlignment = VerticalAlignment.Center,
                    FlowDirection = RtlFlow,
                    FontFamily = (FontFamily)FindResource("UserFontFamily")
                };

                var nameText = new TextBlock
                {
                    Text = entry.IsMe ? Localize(entry.Username + " (??)") : entry.Username,
                    Foreground = entry.IsMe ? new SolidColorBrush(Color.FromRgb(112, 224, 198)) : Brushes.White,
                    FontSize = 11.2,
                    FontWeight = entry.IsMe ? FontWeights.Bold : FontWeights.SemiBold,
                    TextAlignment = TextAlignment.Left,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Center,
                    FlowDirection = RtlFlow,
                    FontFamily = (FontFamily)FindResource("UserFontFamily"),
                    Margin = new Thickness(12, 0, 12, 0)
                };

                // MinWidth gives the rank pills a common minimum width so short texts such as "#1"
                // still form an even column.
                var rankPill = new Border
                {
                    MinWidth = 38,
                    Padding = new Thickness(8, 5, 8, 5),
                    CornerRadius = new CornerRadius(9),
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#173B39")),
                    BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(accent)),
                    BorderThickness = new Thickness(1),
                    Child = new TextBlock
                    {
                        Text = "#" + entry.Rank,
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(accent)),
                        FontWeight = FontWeights.Bold,
                        FontSize = 10.5,
                        TextAlignment = TextAlignment.Center,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        FontFamily = (FontFamily)FindResource("UserFontFamily")
                    }
                };

                Grid.SetColumn(coins, 0);
                Grid.SetColumn(nameText, 1);
                Grid.SetColumn(rankPill, 2);
                row.Children.Add(coins);
                row.Children.Add(nameText);
                row.Children.Add(rankPill);

                // The outer border gives the current user's row its own background and border
                // colors; each row is 7 units apart through the bottom margin.
                RewardsLeaderboardPanel.Children.Add(new Border
                {
                    Child = row,
                    Padding = new Thickness(11, 9, 11, 9),
                    Margin = new Thickness(0, 0, 0, 7),
                    CornerRadius = new CornerRadius(10),
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(entry.IsMe ? "#132A31" : "#0F1D2B")),
                    BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(entry.IsMe ? "#2C7B77" : "#253A49")),
                    BorderThickness = new Thickness(1),
                    FlowDirection = FlowDirection.LeftToRight
                });
            }

            // This check runs after the loop, so the message only appears when Entries is empty,
            // not when it has items that were all skipped.
            if (board.Entries.Count == 0)
            {
                RewardsLeaderboardPanel.Children.Add(CreateMessageText(Localize("?? ???? ???? ???? ?????")));
            }
        }

        /// <summary>
        /// Renders the equipped title, the hero border state, up to 12 cosmetic buttons and up to
        /// 10 inventory rows. Each section is skipped on its own when its panel is null.
        /// </summary>
        private void RenderRewards(IReadOnlyCollection<CosmeticItem> cosmetics, IReadOnlyCollection<InventoryItem> inventory)
        {
            // Only the first equipped cosmetic whose Type is "title" (any case) is used; if none
            // is equipped the title text is emptied and collapsed.
            var equippedTitle = cosmetics.FirstOrDefault(c => c.Equipped && string.Equals(c.Type, "title", StringComparison.OrdinalIgnoreCase));
            if (RewardsEquippedTitleText != null)
            {
                RewardsEquippedTitleText.Text = equippedTitle == null ? string.Empty : PickText(equippedTitle.TitleEn, equippedTitle.Title);
                RewardsEquippedTitleText.Visibility = equippedTitle == null ? Visibility.Collapsed : Visibility.Visible;
            }

            var equippedTheme = cosmetics.FirstOrDefault(c => c.Equipped && string.Equals(c.Type, "theme", StringComparison.OrdinalIgnoreCase));
            if (RewardsHeroBorder != null)
            {
                // An equipped theme only changes the hero border color and raises its thickness
                // from 1 to 1.5.
                RewardsHeroBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(equippedTheme == null ? "#35524F" : "#4A7C78"));
                RewardsHeroBorder.BorderThickness = equippedTheme == null ? new Thickness(1) : new Thickness(1.5);
            }

            if (RewardsCosmeticsPanel != null)
            {
                RewardsCosmeticsPanel.Children.Clear();
                // Equipped items sort first because true orders after false in a descending sort;
                // Type and Rarity then sort as plain strings, so rarities come in text order such
                // as "common", "legendary", "rare", "uncommon", not by rarity level.
                foreach (var cosmetic in cosmetics
                             .OrderByDescending(c => c.Equipped)
                             .ThenBy(c => c.Type)
                             .ThenBy(c => c.Rarity)
                             .Take(12))
                {
                    var accentColor = cosmetic.Equipped ? "#7FD8C4" : "#A4BABB";
                    var panel = new StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                        FlowDirection = FlowDirection.LeftToRight
                    };

                    // Equipped items use the "equipped" icon; others use the key returned by
                    // GetIconKey.
                    var icon = CreateTypeIcon(cosmetic.Equipped ? "equipped" : GetIconKey(cosmetic.Type), accentColor, 13);
                    icon.Margin = new Thickness(0, 0, 7, 0);
                    panel.Children.Add(icon);

                    panel.Children.Add(new TextBlock
                    {
                        Text = PickText(cosmetic.TitleEn, cosmetic.Title),
                        VerticalAlignment = VerticalAlignment.Center,
                        Foreground = cosmetic.Equipped ? new SolidColorBrush(Color.FromRgb(112, 224, 198)) : Brushes.White,
                        FontFamily = (FontFamily)FindResource("UserFontFamily"),
                        FontSize = 10.7,
                        FlowDirection = RtlFlow
                    });

                    // The button keeps its cosmetic in Tag for the click handler, and equipped
                    // items are disabled so they cannot be clicked again.
                    var button = new Button
                    {
                        Tag = cosmetic,
                        Content = panel,
                        ToolTip = GetTypeLabel(cosmetic.Type) + " • " + GetRarityLabel(cosmetic.Rarity),
                        IsEnabled = !cosmetic.Equipped,
                        MinWidth = 110,
                        Height = 36,
                        Margin = new Thickness(5, 4, 0, 4),
                        Style = (Style)FindResource(cosmetic.Equipped ? "GhostButtonStyle" : "PrimaryButtonStyle")
                    };
                    // If any inventory item has an ItemKey equal to the cosmetic's Key
                    // (case-sensitive ==), the click equips it; otherwise OnCosmeticClaim is used.
                    // Each button is new, so handlers are never attached twice.
                    button.Click += inventory.Any(i => i.ItemKey == cosmetic.Key) ? OnSecondaryActionClick2 : OnCosmeticClaim;
                    RewardsCosmeticsPanel.Children.Add(button);
                }

                // The empty message depends on the full cosmetics count, which the Take(12) limit
                // does not affect.
                if (cosmetics.Count == 0)
                {
                    RewardsCosmeticsPanel.Children.Add(CreateMessageText(Localize("???? ??????? ??????? ?????? ???.")));
                }
            }

            if (RewardsInventoryPanel != null)
            {
                RewardsInventoryPanel.Children.Clear();
                // Items with zero or negative quantity are dropped before the limit of 10 is
                // applied.
                foreach (var item in inventory.Where(i => i.Quantity > 0).Take(10))
                {
                    // Only "repair_kit" (any case) gets a localized label; other keys only have
                    // underscores replaced, so "speed_boost" shows as "speed boost".
                    var itemLabel = item.ItemKey.Equals("repair_kit", StringComparison.OrdinalIgnoreCase)
                        ? Localize("??? ?????") : item.ItemKey.Replace('_', ' ');
                    var row = new Grid { FlowDirection = FlowDirection.LeftToRight };
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    // The badge icon key is "repair" for repair kits and "inventory" for every
                    // other item, in a 30-unit badge with a 12-unit icon.
                    var iconBorder = CreateIconBadge(
                        item.ItemKey.Equals("repair_kit", StringComparison.OrdinalIgnoreCase) ? "repair" : "inventory",
                        "#9AA9B1", 30, 12);

                    var nameText = new TextBlock
                    {
                        Text = $"{itemLabel} • {item.Quantity:N0}",
                        Foreground = new SolidColorBrush(Color.FromRgb(194, 211, 212)),
                        FontSize = 10.8,
                        FontWeight = FontWeights.SemiBold,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                        TextAlignment = TextAlignment.Left,
                        FlowDirection = RtlFlow,
                        FontFamily = (FontFamily)FindResource("UserFontFamily"),
                        VerticalAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(10, 0, 0, 0)
                    };

                    Grid.SetColumn(iconBorder, 0);
                    Grid.SetColumn(nameText, 1);
                    row.Children.Add(iconBorder);
                    row.Children.Add(nameText);

                    RewardsInventoryPanel.Children.Add(new Border
                    {
                        Child = row,
                        Padding = new Thickness(10, 7, 10, 7),
                        Margin = new Thickness(0, 3, 0, 3),
                        CornerRadius = new CornerRadius(10),
                        Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0D1B29")),
                        BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#22384F")),
                        BorderThickness = new Thickness(1),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                        FlowDirection = FlowDirection.LeftToRight
                    });
                }

                // This runs over the whole inventory, so the message shows when no item has a
                // positive quantity, even if zero-quantity items exist.
                if (!inventory.Any(i => i.Quantity > 0))
                {
                    RewardsInventoryPanel.Children.Add(CreateMessageText(Localize("??? ????? ????? ???? ????.")));
                }
            }
        }

        /// <summary>
        /// Click handler for cosmetics the inventory already holds: reads the cosmetic from the
        /// button's Tag and waits for it to be equipped. A sender that is not a Button, or a Tag of
        /// another type, does nothing.
        /// </summary>
        private async void OnSecondaryActionClick2(object sender, RoutedEventArgs e)
        {
            if ((sender as Button)?.Tag is CosmeticItem cosmetic)
            {
                await EquipItemAsync(cosmetic.Key);
            }
        }

        /// <summary>
        /// Maps a cosmetic type to a localized label; null becomes an empty string and the match
        /// ignores case, so unknown or missing types get the fallback label.
        /// </summary>
        private static string GetTypeLabel(string type) => (type ?? string.Empty).ToLowerInvariant() switch
        {
            "theme" => Localize("???"),
            "title" => Localize("????"),
            "aura" => Localize("????"),
            _ => Localize("?????")
        };

        /// <summary>
        /// Same mapping for the four known rarity names, with the fallback label for anything else,
        /// null included.
        /// </summary>
        private static string GetRarityLabel(string rarity) => (rarity ?? string.Empty).ToLowerInvariant() switch
        {
            "common" => Localize("????"),
            "uncommon" => Localize("??? ????"),
            "rare" => Localize("???"),
            "legendary" => Localize("??????"),
            _ => Localize("?????")
        };

        /// <summary>
        /// Shared placeholder row for empty lists; wrapping keeps long messages inside the panel
        /// width.
        /// </summary>
        private TextBlock CreateMessageText(string message) => new()
        {
            Text = message,
            FontFamily = (FontFamily)FindResource("UserFontFamily"),
            FontSize = 11.2,
            FlowDirection = RtlFlow,
            TextAlignment = TextAlignment.Left,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            Foreground = new SolidColorBrush(Color.FromRgb(145, 169, 171)),
            Margin = new Thickness(2, 8, 2, 10),
            TextWrapping = TextWrapping.Wrap
        };

        /// <summary>
        /// Draws an icon from path mini-language data that Geometry.Parse turns into geometry. Keys
        /// are matched case-insensitively, and any key not listed, "theme", "title", "aura" and
        /// "material" among them, uses the last, default path.
        /// </summary>
        private FrameworkElement CreateTypeIcon(string iconKey, string accentColor, double size = 18)
        {
            var pathData = (iconKey ?? string.Empty).ToLowerInvariant() switch
            {
                "equipped" => "M4.5 10.5 8 14l7.5-7.5M5.5 4.5h9M7 19.5h6M9 4.5v15M15 4.5v15",
                "craft" => "M6 18L18 6M15 6h3v3M4.5 20h15M7 16l-2.5 2.5M14.5 5.5l4 4",
                "boost" => "M4 14.5V6.5A1.5 1.5 0 0 1 5.5 5h7A1.5 1.5 0 0 1 14 6.5v8A1.5 1.5 0 0 1 12.5 16h-1.25v3h-3.5v-3H6A2 2 0 0 1 4 14.5ZM16 9l3-3m0 0 1.5 4m-1.5-4-4 1.5m4 0V18",
                "period" => "M12 2v20M16 5h-4v4h6M8 13h4v6H6v-4",
                "upgrade" => "M12 3v18M5 12h14M7 8l5-5 5 5m-10 8 5 5 5-5",
                "repair" => "M14 6l4 4M4 20l6-6m2-8 4 4M7 17l-2 2 2 2 2-2M16 4h4v4",
                "inventory" => "M4.5 7.5A1.5 1.5 0 0 1 6 6h12a1.5 1.5 0 0 1 1.5 1.5v10A1.5 1.5 0 0 1 18 19H6a1.5 1.5 0 0 1-1.5-1.5ZM8 6V4.5A1.5 1.5 0 0 1 9.5 3h5A1.5 1.5 0 0 1 16 4.5V6M4.5 10.5h15M10 14h4",
                _ => "M12 4l2.2 4.8 5.3.7-3.8 3.7.9 5.3L12 16l-4.6 2.5.9-5.3L4.5 9.5l5.3-.7Z"
            };

            // Fill is transparent so only the outline strokes are drawn, with rounded caps and
            // joins.
            var path = new System.Windows.Shapes.Path
            {
                Data = Geometry.Parse(pathData),
                Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(accentColor)),
                Fill = Brushes.Transparent,
                StrokeThickness = 1.7,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                StrokeLineJoin = PenLineJoin.Round,
                Stretch = Stretch.Uniform
            };

            // The Viewbox scales the path uniformly into a size-by-size square, so each path can
            // use its own coordinate range.
            return new Viewbox { Width = size, Height = size, Child = path, Stretch = Stretch.Uniform };
        }

        /// <summary>
        /// Wraps a type icon in a square rounded badge whose border and icon stroke share the same
        /// accent color.
        /// </summary>
        private Border CreateIconBadge(string iconKey, string accentColor, double size = 40, double innerSize = 17)
        {
            var border = new Border
            {
                Width = size,
                Height = size,
                CornerRadius = new CornerRadius(Math.Max(8, size * 0.28)),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#132A31")),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(accentColor)),
                BorderThickness = new Thickness(1),
                Child = CreateTypeIcon(iconKey, accentColor, innerSize),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center
            };

            return border;
        }

        /// <summary>
        /// Normalizes a cosmetic type to an icon key: the three known types keep their lowercase
        /// name, and null or any other type becomes "material".
        /// </summary>
        private static string GetIconKey(string type) => (type ?? string.Empty).ToLowerInvariant() switch
        {
            "theme" => "theme",
            "title" => "title",
            "aura" => "aura",
            _ => "material"
        };
    }
}
