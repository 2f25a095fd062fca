using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client
{
public partial class MainWindow
    {
        private void InsertOverlay()
        {
            try
            {
                if (HomePage.Parent is not Grid shell) return;

                contentHost = new ContentControl
                {
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };
                contentHost2 = new Grid
                {
                    Visibility = Visibility.Collapsed,
                    Background = new SolidColorBrush(Color.FromArgb(208, 0, 0, 0))
                };

                var scroll = new ScrollViewer
                {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                    Content = contentHost
                };

                var branded = TryFindResource(StringTable.TextAt13080()) as Style;
                if (branded != null)
                    scroll.Resources.Add(typeof(ScrollBar), new Style(typeof(ScrollBar), branded));

                connectedPageGrid = new Grid
                {
                    Visibility = Visibility.Collapsed,
                    Background = ThemeBrushes.Background
                };
                connectedPageGrid.Children.Add(scroll);
                connectedPageGrid.Children.Add(contentHost2);
                EnsureOverlay();
                Panel.SetZIndex(connectedPageGrid, 50);
                shell.Children.Add(connectedPageGrid);

                HomePage.IsVisibleChanged += OnLayoutPropertyChanged;

                pingTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
                pingTimer.Tick += OnPollTimerTick;
                pingTimer.Start();
            }
            catch (Exception ex)
            {
                FileLogger.LogError(StringTable.TextAt13032(), StringTable.TextAt13105(), ex.GetType().Name, null);
            }
        }

        private void UpdateOverlayVisibility()
        {
            RefreshSiteRoutingState();

            if (connectedPageGrid == null) return;
            bool showOverlay = IsDiscordEngineSelected() && HomePage.Visibility == Visibility.Visible;

            if (showOverlay && connectedPageGrid.Visibility != Visibility.Visible)
            {
                try
                {
                    if (PrimaryToken == StringTable.TextAt13120() &&
                        contentHost?.Content != null && isBusy == discordConnected &&
                        isTrayHidden == settings.PlexaPaused)
                        RefreshCollectionViews();
                    else
                        RebuildView();
                    connectedPageGrid.Visibility = Visibility.Visible;
                    var pending = pendingView;
                    if (pending != null)
                    {
                        pendingView = null;
                        ShowResult(pending);
                    }
                }
                catch (Exception ex)
                {
                    FileLogger.LogError(StringTable.TextAt13032(), StringTable.TextAt13123(), FormatExceptionChain(ex), null);
                    connectedPageGrid.Visibility = Visibility.Collapsed;
                }
            }
            else if (!showOverlay)
            {
                loadCts?.Cancel();
                connectedPageGrid.Visibility = Visibility.Collapsed;
                HideOverlay();
                StopTour();
            }
        }

        private static string FormatExceptionChain(Exception exception)
        {
            var parts = new List<string>();
            for (Exception current = exception; current != null && parts.Count < 4; current = current.InnerException)
            {
                parts.Add(current.GetType().Name + StringTable.TextAt13138() + current.Message);
            }
            return string.Join(StringTable.TextAt13140(), parts);
        }

        private CancellationToken ResetLoadToken()
        {
            loadCts?.Cancel();
            loadCts = new CancellationTokenSource();
            PrimaryToken = StringTable.EmptyTextAt9382();
            onCompleted = null;
            ElementsByKey.Clear();
            return loadCts.Token;
        }

        private void ShowContent(UIElement content)
        {
            if (contentHost == null) return;
            contentHost.Content = content;
            HideOverlay();
        }

        private Style FindStyle(string key)
        {
            return TryFindResource(key) as Style;
        }

        private Style PxPrimaryStyle
        {
            get { return defaultButtonStyle ?? (defaultButtonStyle = (Style)XamlReader.Parse(StringTable.TextAt13143())); }
        }

        private Style PxSecondaryStyle
        {
            get { return accentButtonStyle ?? (accentButtonStyle = (Style)XamlReader.Parse(StringTable.TextAt15013())); }
        }

        private static TextBlock CreateText(string text, double size = 12.5, bool bold = false, Brush fg = null, bool wrap = false)
        {
            return new TextBlock
            {
                Text = text,
                FontSize = size,
                FontWeight = bold ? FontWeights.SemiBold : FontWeights.Normal,
                Foreground = fg ?? ThemeBrushes.Text,
                TextWrapping = wrap ? TextWrapping.Wrap : TextWrapping.NoWrap,
                TextTrimming = wrap ? TextTrimming.None : TextTrimming.CharacterEllipsis
            };
        }

        private static TextBlock CreateText(string text, double size = 11.5, Brush fg = null)
        {
            TextBlock label = CreateText(text, size, false, fg ?? ThemeBrushes.Muted, false);
            label.VerticalAlignment = VerticalAlignment.Center;
            return label;
        }

        private static TextBlock CreateSectionLabel(string text)
        {
            return CreateText(text.ToUpperInvariant(), 10.5, true, ThemeBrushes.AccentBright, false);
        }

        private Button CreatePrimaryButton(string text, Action onClick, double width = 150d)
        {
            var button = new Button
            {
                Content = text,
                Padding = new Thickness(22, 0, 22, 0),
                MinWidth = 130,
                Height = 40,
                Margin = new Thickness(0, 0, 10, 0),
                Style = PxPrimaryStyle
            };
            button.Click += (_, _) => onClick?.Invoke();
            return button;
        }

        private Button CreateSecondaryButton(string text, Action onClick, double width = 110d)
        {
            var button = new Button
            {
                Content = text,
                Padding = new Thickness(22, 0, 22, 0),
                MinWidth = 130,
                Height = 40,
                Margin = new Thickness(0, 0, 10, 0),
                Style = PxSecondaryStyle
            };
            button.Click += (_, _) => onClick?.Invoke();
            return button;
        }

        private Button CreateIconButton(string glyph, string toolTip, Action onClick, double size = 38d, Brush fg = null)
        {
            var button = new Button
            {
                Content = new TextBlock
                {
                    Text = glyph,
                    FontSize = size > 34 ? 20 : 15,
                    FontWeight = FontWeights.Bold,
                    Foreground = fg ?? ThemeBrushes.Text,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, -2, 0, 0)
                },
                Width = size,
                Height = size,
                Padding = new Thickness(0),
                ToolTip = toolTip,
                Margin = new Thickness(0, 0, 8, 0),
                Style = PxSecondaryStyle
            };
            button.Click += (_, _) => onClick?.Invoke();
            return button;
        }

        private ComboBox CreateComboBox(double minWidth = 260d)
        {
            var combo = new ComboBox
            {
                MinWidth = minWidth,
                Height = 40,
                FontSize = 12.5,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            Style style = FindStyle(StringTable.TextAt16991());
            if (style != null) combo.Style = style;
            Style itemStyle = FindStyle(StringTable.TextAt17012());
            if (itemStyle != null) combo.ItemContainerStyle = itemStyle;
            return combo;
        }

        private ProgressBar CreateProgressBar()
        {
            var bar = new ProgressBar
            {
                Height = 8,
                Minimum = 0,
                Maximum = 100,
                Foreground = ThemeBrushes.AccentBright,
                FlowDirection = FlowDirection.LeftToRight
            };
            Style style = FindStyle(StringTable.TextAt17037());
            if (style != null)
            {
                bar.Style = style;
                bar.FlowDirection = FlowDirection.LeftToRight;
                bar.Foreground = ThemeBrushes.AccentBright;
            }
            bar.Background = ThemeBrushes.Card;
            return bar;
        }

        private static Border CreateStatusBadge(string text, Brush color)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(new Ellipse
            {
                Width = 8,
                Height = 8,
                Fill = color,
                Margin = new Thickness(0, 0, 7, 0),
                VerticalAlignment = VerticalAlignment.Center
            });
            row.Children.Add(CreateText(text, 11.5, true, ThemeBrushes.Text, false));
            return new Border
            {
                Background = ThemeBrushes.Card,
                BorderBrush = color,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(15),
                Padding = new Thickness(12, 6, 12, 6),
                Margin = new Thickness(0, 0, 10, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Child = row
            };
        }

        private static Border CreateTagChip(string text, Brush brush)
        {
            return new Border
            {
                Background = ThemeBrushes.Card,
                BorderBrush = brush,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(9, 3, 9, 3),
                Margin = new Thickness(0, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Child = CreateText(text, 11, true, brush, false)
            };
        }

        private static Border CreateCard(UIElement content, double padding = 18d)
        {
            return new Border
            {
                Background = ThemeBrushes.Panel,
                BorderBrush = ThemeBrushes.Card,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(padding),
                Child = content
            };
        }

        private static Brush StatusBrush(string status)
        {
            if (status == StringTable.TextAt13071()) return ThemeBrushes.Success;
            if (status == StringTable.TextAt13067()) return ThemeBrushes.Info;
            if (status == StringTable.TextAt13063()) return ThemeBrushes.Warning;
            return ThemeBrushes.Danger;
        }

        private static string FormatOptionalNumber(double? value)
        {
            if (value.HasValue)
                return $"{Math.Round(value.Value)}{StringTable.TextAt12666()}";
            return StringTable.TextAt17060();
        }

        private static Border CreateAppTile(string title, string sub, double width = 200d, ImageSource flag = null)
        {
            var stack = new StackPanel();
            var header = new Grid();
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var titleRow = new StackPanel { Orientation = Orientation.Horizontal };
            if (flag != null)
            {
                titleRow.Children.Add(new Image
                {
                    Source = flag,
                    Width = 24,
                    Height = 17,
                    Stretch = Stretch.Uniform,
                    Margin = new Thickness(0, 0, 9, 0),
                    VerticalAlignment = VerticalAlignment.Center
                });
            }
            titleRow.Children.Add(CreateText(title, 13.5, true, null, false));
            header.Children.Add(titleRow);

            var check = new TextBlock
            {
                Text = StringTable.TextAt9676(),
                FontSize = 14,
                FontWeight = FontWeights.Bold,
                Foreground = ThemeBrushes.AccentBright,
                Visibility = Visibility.Collapsed,
                Name = StringTable.TextAt17068()
            };
            Grid.SetColumn(check, 1);
            header.Children.Add(check);
            stack.Children.Add(header);

            if (!string.IsNullOrWhiteSpace(sub))
            {
                TextBlock subText = CreateText(sub, 11, false, ThemeBrushes.Muted, false);
                subText.Margin = new Thickness(0, 3, 0, 0);
                stack.Children.Add(subText);
            }

            return new Border
            {
                Width = width,
                MinHeight = 56,
                Padding = new Thickness(14, 10, 14, 10),
                Margin = new Thickness(0, 0, 10, 10),
                CornerRadius = new CornerRadius(9),
                BorderThickness = new Thickness(1),
                BorderBrush = ThemeBrushes.Card,
                Background = ThemeBrushes.Panel,
                Cursor = Cursors.Hand,
                Child = stack,
                Tag = check
            };
        }

        private static void SetSelected(Border tile, bool selected)
        {
            tile.BorderBrush = selected ? ThemeBrushes.AccentBright : ThemeBrushes.Card;
            tile.BorderThickness = new Thickness(selected ? 1.6 : 1);
            tile.Background = selected ? ThemeBrushes.AccentSoft : ThemeBrushes.Panel;
            if (tile.Tag is TextBlock check)
                check.Visibility = selected ? Visibility.Visible : Visibility.Collapsed;
        }

        private Grid CreateHeader(string title, string subtitle, Action back, ImageSource icon = null, params UIElement[] right)
        {
            var grid = new Grid { Margin = new Thickness(0, 0, 0, 18) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            if (back != null)
            {
                Button backButton = CreateIconButton(StringTable.TextAt17079(), StringTable.TextAt17082(), back, 38, null);
                backButton.Margin = new Thickness(0, 0, 14, 0);
                grid.Children.Add(backButton);
            }

            var titleRow = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            if (icon != null)
            {
                titleRow.Children.Add(new Image { Source = icon, Width = 40, Height = 40, Margin = new Thickness(0, 0, 12, 0) });
            }
            var texts = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            texts.Children.Add(CreateText(title, 20, true, null, false));
            if (!string.IsNullOrWhiteSpace(subtitle))
                texts.Children.Add(CreateText(subtitle, 12, false, ThemeBrushes.Muted, false));
            titleRow.Children.Add(texts);
            Grid.SetColumn(titleRow, 1);
            grid.Children.Add(titleRow);

            var actions = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            foreach (UIElement element in right)
                actions.Children.Add(element);
            Grid.SetColumn(actions, 2);
            grid.Children.Add(actions);
            return grid;
        }

        private StackPanel CreateContentPanel()
        {
            return new StackPanel
            {
                Margin = new Thickness(26, 20, 26, 26),
                MaxWidth = 980,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
        }

        private static Border CreateStepper(IReadOnlyList<string> steps)
        {
            string[] icons = { StringTable.TextAt17086(), StringTable.TextAt17196(), StringTable.TextAt17305(), StringTable.TextAt17562() };
            Brush[] brushes = { SecondaryBrush, PrimaryBrush, ThemeBrushes.Success, dangerBrush };

            var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };
            for (int i = 0; i < steps.Count; i++)
            {
                Brush brush = brushes[i % brushes.Length];
                var item = new StackPanel { Orientation = Orientation.Horizontal };
                FrameworkElement icon = CreateIcon(icons[i % icons.Length], brush, 17);
                icon.Margin = new Thickness(0, 0, 8, 0);
                item.Children.Add(icon);
                item.Children.Add(CreateText(steps[i], 12.5, true, null, false));
                row.Children.Add(new Border
                {
                    Background = WithAlpha(brush, 34),
                    BorderBrush = WithAlpha(brush, 153),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(10),
                    Padding = new Thickness(13, 8, 14, 8),
                    Child = item
                });
                if (i < steps.Count - 1)
                {
                    Brush next = brushes[(i + 1) % brushes.Length];
                    row.Children.Add(new Border
                    {
                        Width = 34,
                        Height = 3,
                        CornerRadius = new CornerRadius(2),
                        VerticalAlignment = VerticalAlignment.Center,
                        Background = new LinearGradientBrush(GetColor(brush), GetColor(next), 0)
                    });
                }
            }
            return new Border { Child = row, HorizontalAlignment = HorizontalAlignment.Left };
        }

        private List<ServerItem> GetProgramItems()
        {
            return DownloadSnapshot
                .Where(DelegateCache2.Instance.HasProcesses)
                .Select(DelegateCache2.Instance.CreateServerItem)
                .ToList();
        }

        private List<ServerItem> GetAppItems()
        {
            return AppEntries
                .Where(DelegateCache2.Instance.HasSelectedProcesses)
                .Select(DelegateCache2.Instance.CreateSelectedItem)
                .ToList();
        }

        private ServerItem FindItemByKey(string key)
        {
            int signature = DownloadSnapshot.Count * 100003 + AppEntries.Count;
            if (itemsByKey == null || signature != SelectedTabIndex)
            {
                var map = new Dictionary<string, ServerItem>(StringComparer.OrdinalIgnoreCase);
                foreach (ServerItem item in GetProgramItems().Concat(GetAppItems()))
                    map.TryAdd(item.Key, item);
                itemsByKey = map;
                SelectedTabIndex = signature;
            }
            return itemsByKey.TryGetValue(key, out ServerItem found) ? found : null;
        }

        private ServerItem ResolveItem(object source)
        {
            if (source is GameInfo game)
            {
                return FindItemByKey(TargetStore.MakeKey(game.Id))
                    ?? new ServerItem(TargetStore.MakeKey(game.Id), game.Name, false, game.Processes ?? new List<string>(), game.IconImage);
            }
            if (source is Application2 app)
            {
                return FindItemByKey(TargetStore.MakeAltKey(app.Id))
                    ?? new ServerItem(TargetStore.MakeAltKey(app.Id), app.Name, true, app.Processes, app.IconImage);
            }
            return null;
        }

        private static HashSet<string> GetRunningProcessNames()
        {
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (Process process in Process.GetProcesses())
                {
                    try
                    {
                        names.Add(process.ProcessName);
                    }
                    catch { }
                    finally
                    {
                        process.Dispose();
                    }
                }
            }
            catch { }
            return names;
        }

        private static string GetProcessNameFromKey(ServerItem item)
        {
            if (item == null) return null;
            if (!item.IsApp && item.Key.StartsWith(StringTable.TextAt17908(), StringComparison.OrdinalIgnoreCase))
                return item.Key.Substring(5);
            return null;
        }

        private IReadOnlyList<string> ResolveProcesses(ServerItem item)
        {
            IReadOnlyList<string> processes = item?.Processes ?? Array.Empty<string>();
            string name = GetProcessNameFromKey(item);
            if (name == null) return processes;
            string[] found = BrowserFinder.GetCachedResult(name);
            if (found.Length != 0)
                return processes.Concat(found).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            return processes;
        }
    }
}
