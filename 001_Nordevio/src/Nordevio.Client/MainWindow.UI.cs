using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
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
                overlayHost = new Grid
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
                connectedPageGrid.Children.Add(overlayHost);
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
    

        private ContentControl contentHost;
        private Grid overlayHost;
        private Grid connectedPageGrid;
        private Grid setupGrid;
        private DispatcherTimer pingTimer;
        private CancellationTokenSource loadCts;
        private Action onCompleted;
        private bool isBusy;
        private bool isTrayHidden;
        private ServerItem? pendingView;
        private Style defaultButtonStyle;
        private Style accentButtonStyle;
        private Dictionary<string, ServerItem> itemsByKey;

        private void EnsureOverlay()
        {
            setupGrid = new Grid { Visibility = Visibility.Hidden };
            setupGrid.SizeChanged += OnChartSizeChanged;
            Panel.SetZIndex(setupGrid, 10);
            connectedPageGrid.Children.Add(setupGrid);
        }

        private void OnPollTimerTick(object sender, EventArgs e)
        {
            if (!IsDiscordEngineSelected())
            {
                return;
            }
            if (discordConnected)
            {
                OnPeriodicRefresh(sender, e);
            }
            if (!settings.PlexaPaused)
            {
                _ = WatchTrafficAsync();
            }
        }

        private void RebuildView()
        {
            ResetLoadToken();
            PrimaryToken = StringTable.TextAt13120();
            isBusy = discordConnected;
            isTrayHidden = settings.PlexaPaused;
            collectionViews.Clear();
            StackPanel panel = CreateContentPanel();
            Button pause = CreatePauseButton();
            Grid header = CreateHeader(
                settings.PlexaPaused ? StringTable.PausedTitle() : discordConnected ? StringTable.ConnectedTargetsTitle() : StringTable.TargetsTitle(),
                settings.PlexaPaused ? StringTable.PausedSubtitle() : StringTable.TargetsSubtitle(),
                null,
                null,
                pause);
            AddTourHelpButton(header, StringTable.TextAt13120());
            RegisterAnchor(StringTable.TextAt20439(), pause);
            panel.Children.Add(header);

            List<SavedSelection> saved = TargetStore.GetAll();
            var routesRow = new Grid();
            routesRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            routesRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var routesText = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            routesText.Children.Add(CreateText(StringTable.TextAt20131(), 14.5, true, null, false));
            routesText.Children.Add(CreateText($"{saved.Count(IsTargetConnected)}{StringTable.CountSeparator()}{saved.Count}", 12, false, ThemeBrushes.Muted, false));
            routesRow.Children.Add(routesText);
            var routesButtons = new StackPanel { Orientation = Orientation.Horizontal };
            if (discordConnected && bandwidthHistory != null)
                routesButtons.Children.Add(CreateButton(StringTable.Re(), StringTable.TextAt20746(), () => ShowResult(null), SecondaryBrush, false, 0, 40));
            routesButtons.Children.Add(CreateButton(StringTable.BrowseButtonLabel(), StringTable.GetString6362(), ShowTargetsPage, PrimaryBrush, true, 0, 40));
            Grid.SetColumn(routesButtons, 1);
            routesRow.Children.Add(routesButtons);
            Border routesCard = CreateCard(routesRow, 16);
            RegisterAnchor(StringTable.TextAt20433(), routesCard);
            panel.Children.Add(routesCard);

            var search = new TextBox
            {
                Text = SearchText,
                Height = 40,
                FontSize = 13,
                Padding = new Thickness(12, 0, 12, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 18, 0, 0),
                Tag = Localizer.TranslateText(StringTable.TextAt20379())
            };
            search.TextChanged += (_, _) =>
            {
                SearchText = search.Text;
                RefreshCollectionViews();
            };
            RegisterAnchor(StringTable.TextAt20429(), search);
            panel.Children.Add(search);
            AddHubSection(panel, StringTable.TextAt20374(), StringTable.TextAt20420(), GetProgramItems());
            AddHubSection(panel, StringTable.TextAt20394(), StringTable.TextAt20425(), GetAppItems());
            ShowContent(panel);
            QueueTour(StringTable.TextAt13120(), panel);
        }

        private void AddHubSection(StackPanel panel, string title, string anchorKey, List<ServerItem> items)
        {
            var tiles = new List<Border>();
            foreach (ServerItem item in items.OrderBy(entry => TargetStore.Get(entry.Key) == null).ThenBy(entry => entry.Name, StringComparer.OrdinalIgnoreCase))
            {
                SavedSelection saved = TargetStore.Get(item.Key);
                Border tile = CreateAppTile(item.Name, saved == null ? null : ServerRecordsByName.ContainsKey(item.Key) ? StringTable.TextAt12791() : saved.ExitName, 210, item.Icon);
                SetSelected(tile, saved != null);
                tile.DataContext = item;
                tile.MouseLeftButtonUp += (_, _) => BuildServerPanel(item);
                tiles.Add(tile);
            }
            var view = new ListCollectionView(tiles) { Filter = MatchesHubSearch };
            collectionViews.Add(view);
            var section = new StackPanel { Margin = new Thickness(0, 18, 0, 0) };
            TextBlock label = CreateSectionLabel(title);
            label.Margin = new Thickness(0, 0, 0, 10);
            section.Children.Add(label);
            section.Children.Add(new ItemsControl
            {
                ItemsSource = view,
                ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)))
            });
            RegisterAnchor(anchorKey, section);
            panel.Children.Add(section);
        }

        private bool MatchesHubSearch(object tile)
        {
            return string.IsNullOrWhiteSpace(SearchText)
                || tile is FrameworkElement { DataContext: ServerItem item } && item.Name.Contains(SearchText.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private void ShowResult(ServerItem? item)
        {
            if (connectedPageGrid == null || connectedPageGrid.Visibility != Visibility.Visible)
            {
                pendingView = item;
                return;
            }
            TrafficSession session = bandwidthHistory;
            if (session == null || !discordConnected)
            {
                RebuildView();
                return;
            }

            ResetLoadToken();
            PrimaryToken = StringTable.ec();
            currentResult = item;
            string title = item?.Name ?? StringTable.Re();
            var stats = new UniformGrid { Columns = 4 };
            var shown = new List<(string Label, TextBlock Value)>();
            TextBlock AddStat(string label)
            {
                var (card, value) = CreateStatCard(label, StringTable.TextAt12313());
                card.Margin = new Thickness(0, 0, 10, 10);
                stats.Children.Add(card);
                shown.Add((label, value));
                return value;
            }
            var live = new ResultPanelContext
            {
                Window = this,
                UptimeText = AddStat("Uptime"),
                PeakDownloadText = AddStat("Peak download"),
                PeakUploadText = AddStat("Peak upload"),
                DownloadedText = AddStat("Downloaded"),
                UploadedText = AddStat("Uploaded"),
                TotalBytesText = AddStat("Total bytes"),
                PingText = AddStat("Ping"),
                LossText = AddStat("Loss"),
                ServerTextBlocks = new Dictionary<string, TextBlock>(StringComparer.OrdinalIgnoreCase)
            };
            var details = new DetailsContext { Owner = this, Grid = stats };

            StackPanel panel = CreateContentPanel();
            Button help = CreateIconButton("?", StringTable.QM(), details.ShowInfoPage, 38, null);
            Button copy = CreateButton(StringTable.RI(), null, details.CopyStatsToClipboard, SecondaryBrush, false, 0, 38);
            panel.Children.Add(CreateHeader(title, string.Join(StringTable.TextAt20504(), ServerRecordsByName.Values.Select(DelegateCache2.Instance.SelectTargetLabel)), RebuildView, item?.Icon, copy, help));
            RegisterAnchor(StringTable.eA(), copy);
            RegisterAnchor(StringTable.TextAt20445(), help);

            var quality = new StackPanel();
            quality.Children.Add(stats);
            foreach (SavedSelection target in ServerRecordsByName.Values.OrderByDescending(target => target.TargetKey == item?.Key))
            {
                var row = new Grid { Margin = new Thickness(0, 0, 0, 8) };
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                row.Children.Add(CreateText(target.TargetName + StringTable.TextAt9444() + target.ExitName, 13, true, null, false));
                TextBlock traffic = CreateText(StringTable.TextAt12313(), 12, ThemeBrushes.Muted);
                Grid.SetColumn(traffic, 1);
                row.Children.Add(traffic);
                live.ServerTextBlocks[target.TargetKey] = traffic;
                quality.Children.Add(row);
            }
            Border qualityCard = CreateCard(quality, 16);
            RegisterAnchor(StringTable.EV(), qualityCard);
            panel.Children.Add(qualityCard);

            var canvas = new Canvas { Height = 160, ClipToBounds = true };
            var chart = new LatencyChartUpdater
            {
                SampleSource = live.GetLatencySamples,
                ChartCanvas = canvas,
                ChartHeight = 160,
                MaxPoints = 120,
                EmptyLabel = CreateText(StringTable.TrafficEmptyText(), 12, false, ThemeBrushes.Muted, false),
                Line = new Polyline { Stroke = ThemeBrushes.AccentBright, StrokeThickness = 2 },
                AverageLine = new Polyline { Stroke = SecondaryBrush, StrokeThickness = 1.5 },
                Area = new Polygon { Fill = WithAlpha(ThemeBrushes.AccentBright, 40) },
                StatusLabel = CreateText(string.Empty, 11.5, false, ThemeBrushes.Muted, false)
            };
            canvas.Children.Add(chart.Area);
            canvas.Children.Add(chart.Line);
            canvas.Children.Add(chart.AverageLine);
            canvas.Children.Add(chart.EmptyLabel);
            canvas.SizeChanged += chart.OnChartSizeChanged;
            live.OnUpdated = chart.RedrawChart;
            var chartPanel = new StackPanel();
            chartPanel.Children.Add(chart.StatusLabel);
            chartPanel.Children.Add(canvas);
            Border graph = CreateCard(chartPanel, 16);
            graph.Margin = new Thickness(0, 14, 0, 0);
            RegisterAnchor(StringTable.Ez(), graph);
            panel.Children.Add(graph);

            onCompleted = () =>
            {
                live.UpdateStatusTexts();
                details.Snapshot = new ConnectionReport(title, shown.Select(stat => (stat.Label, stat.Value.Text)).ToList(), session.samples);
            };
            ShowContent(panel);
            onCompleted();
        }

        private void RegisterAnchor(string key, FrameworkElement element)
        {
            ElementsByKey[key] = element;
        }

        private void AddTourHelpButton(Grid header, string key)
        {
            Button help = CreateIconButton("?", StringTable.QM(), new DeferredConnect { Owner = this, ServerKey = key }.ConnectByKey, 38, null);
            AppendToPanel(header, help);
            RegisterAnchor(StringTable.TextAt20445(), help);
        }

        private void QueueTour(string key, FrameworkElement page)
        {
            reconnectTimer?.Stop();
            if (!groupsByKey.TryGetValue(key, out GuideSection section) || !section.AutoStart || IsTourSeen(key))
            {
                return;
            }
            reconnectTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(600) };
            reconnectTimer.Tick += new ReconnectCheckHandler { Owner = this, ServerKey = key, Element = page }.OnRetryTimerTick;
            reconnectTimer.Start();
        }

        private static void AppendToPanel(Grid header, UIElement element)
        {
            header.Children.OfType<StackPanel>().Last().Children.Add(element);
        }

        private Button CreateButton(string text, string icon, Action onClick, Brush accent, bool primary, double width, double height)
        {
            var button = new Button
            {
                Content = CreateIconLabel(text, icon, primary ? Brushes.White : ThemeBrushes.Text, primary ? Brushes.White : accent),
                Height = height,
                MinWidth = width,
                Padding = new Thickness(16, 0, 16, 0),
                Margin = new Thickness(0, 0, 10, 0),
                Style = primary ? PxPrimaryStyle : PxSecondaryStyle
            };
            if (primary)
                button.Background = accent;
            else
                button.BorderBrush = WithAlpha(accent, 136);
            button.Click += (_, _) => onClick?.Invoke();
            return button;
        }

        private static UIElement CreateIconLabel(string text, string icon, Brush foreground, Brush iconBrush)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            if (!string.IsNullOrWhiteSpace(icon))
            {
                FrameworkElement glyph = CreateIcon(icon, iconBrush, 16);
                glyph.Margin = new Thickness(0, 0, 8, 0);
                row.Children.Add(glyph);
            }
            TextBlock label = CreateText(text, 13, true, foreground, false);
            label.VerticalAlignment = VerticalAlignment.Center;
            row.Children.Add(label);
            return row;
        }

        private static FrameworkElement CreateIcon(string data, Brush brush, double size)
        {
            var canvas = new Canvas { Width = 24, Height = 24 };
            canvas.Children.Add(new System.Windows.Shapes.Path
            {
                Data = Geometry.Parse(data),
                Stroke = brush,
                StrokeThickness = 1.8,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                StrokeLineJoin = PenLineJoin.Round
            });
            return new Viewbox { Width = size, Height = size, Child = canvas, VerticalAlignment = VerticalAlignment.Center };
        }

        private static Color GetColor(Brush brush)
        {
            return brush is SolidColorBrush solid ? solid.Color : Colors.Gray;
        }

        private static Brush WithAlpha(Brush brush, byte alpha)
        {
            Color color = GetColor(brush);
            var result = new SolidColorBrush(Color.FromArgb(alpha, color.R, color.G, color.B));
            result.Freeze();
            return result;
        }

        private static FrameworkElement CenterElement(UIElement element)
        {
            return new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Children = { element }
            };
        }

        private static FrameworkElement CenterVertically(FrameworkElement element)
        {
            element.VerticalAlignment = VerticalAlignment.Center;
            return element;
        }

        private static Grid CreateIconSlot()
        {
            return new Grid { Width = 18, Height = 18, Margin = new Thickness(0, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center };
        }

        private static void SetStatusIcon(Grid slot, int state)
        {
            slot.Children.Clear();
            slot.Children.Add(state switch
            {
                2 => CreateIcon(StringTable.TextAt21581(), ThemeBrushes.Success, 18),
                1 => CreateIcon(StringTable.TextAt21291(), ThemeBrushes.AccentBright, 18),
                _ => new Ellipse { Width = 8, Height = 8, Fill = ThemeBrushes.Muted }
            });
        }

        private static UIElement CreateStatRow(double? ms, double jitterMs, double loss, string quality)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            TextBlock ping = CreateText(FormatOptionalNumber(ms), 13, true, StatusBrush(quality), false);
            ping.VerticalAlignment = VerticalAlignment.Center;
            row.Children.Add(ping);
            TextBlock extra = CreateText($"  ±{jitterMs.ToString(StringTable.TextAt7241())}{StringTable.TextAt12666()}  {(loss * 100).ToString(StringTable.TextAt7241())}{StringTable.TextAt12669()}  ", 11.5, ThemeBrushes.Muted);
            row.Children.Add(extra);
            row.Children.Add(CreateTagChip(quality, StatusBrush(quality)));
            return row;
        }

        private FrameworkElement CreateAvatar(string title, string caption, int? number, double size)
        {
            return new Border
            {
                Width = size,
                Height = size,
                CornerRadius = new CornerRadius(size / 2),
                Background = WithAlpha(PrimaryBrush, 40),
                BorderBrush = PrimaryBrush,
                BorderThickness = new Thickness(1),
                ToolTip = number.HasValue ? $"{caption} {number}" : caption,
                VerticalAlignment = VerticalAlignment.Center,
                Child = CenterElement(CreateText(number?.ToString() ?? title.Substring(0, 1), size * 0.4, true, PrimaryBrush, false))
            };
        }

        private UIElement CreateEntryRow(string relayName, double size, double fontSize)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            FrameworkElement badge = string.Equals(relayName, StringTable.AutoRelayKey(), StringComparison.OrdinalIgnoreCase)
                ? CreateIcon(StringTable.TextAt20746(), SecondaryBrush, size * 0.7)
                : CreateAvatar(StringTable.RelayAvatarTitle(), StringTable.RelayAvatarCaption(), ParseLeadingNumber(relayName), size);
            badge.Margin = new Thickness(0, 0, 8, 0);
            row.Children.Add(badge);
            TextBlock name = CreateText(relayName, fontSize, true, null, false);
            name.VerticalAlignment = VerticalAlignment.Center;
            row.Children.Add(name);
            return row;
        }

        private UIElement CreateRoomRow(string exitId, string exitName, string country, double size, double fontSize)
        {
            ConnectionsByKey.TryGetValue(exitId ?? string.Empty, out ExitNode exit);
            ImageSource flag = GetServerImage(country ?? exit?.Country, exit?.CountryCode);
            var row = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            FrameworkElement badge = flag == null
                ? CreateIcon(StringTable.TextAt17305(), ThemeBrushes.Success, size * 0.7)
                : new Image { Source = flag, Width = size, Height = size * 0.7, Stretch = Stretch.Uniform };
            badge.Margin = new Thickness(0, 0, 8, 0);
            row.Children.Add(badge);
            TextBlock name = CreateText(exitName, fontSize, true, null, false);
            name.VerticalAlignment = VerticalAlignment.Center;
            row.Children.Add(name);
            return row;
        }

        private static UIElement CreateCapacityBadge(ExitNode exit, bool compact)
        {
            if (exit == null || exit.MaxUsers <= 0)
            {
                return null;
            }
            Brush tone = exit.Full ? ThemeBrushes.Danger : exit.CurrentUsers * 5 >= exit.MaxUsers * 4 ? ThemeBrushes.Warning : ThemeBrushes.Muted;
            return CreateTagChip(compact ? exit.CurrentUsers.ToString() : $"{exit.CurrentUsers}{StringTable.Fh()}{exit.MaxUsers}", tone);
        }

        private Border CreateActionCard(string title, string description, string buttonText, string icon, Brush accent, Action onClick, bool primary)
        {
            var panel = new StackPanel();
            panel.Children.Add(CreateText(title, 15, true, null, true));
            TextBlock text = CreateText(description, 12, false, ThemeBrushes.Muted, true);
            text.Margin = new Thickness(0, 4, 0, 14);
            panel.Children.Add(text);
            Button button = CreateButton(buttonText, icon, onClick, accent, primary, 0, 42);
            button.HorizontalAlignment = HorizontalAlignment.Left;
            panel.Children.Add(button);
            Border card = CreateCard(panel, 20);
            card.BorderBrush = WithAlpha(accent, 102);
            return card;
        }

        private sealed partial class DelegateCache2
        {
            internal bool HasProcesses(GameInfo game) => game.Processes is { Count: > 0 };

            internal ServerItem CreateServerItem(GameInfo game) => new ServerItem(TargetStore.MakeKey(game.Id), game.Name, false, game.Processes, game.IconImage);

            internal bool HasSelectedProcesses(Application2 app) => app.Processes.Count > 0;

            internal ServerItem CreateSelectedItem(Application2 app) => new ServerItem(TargetStore.MakeAltKey(app.Id), app.Name, true, app.Processes, app.IconImage);

            internal string SelectRelayLabel(RelayInfo relay) => relay.Name;

            internal int ParseCountryNumber(ExitNode exit) => ParseLeadingNumber(exit.Name) ?? 0;

            internal string SelectCountryName(ExitNode exit) => exit.Name;

            internal bool IsNotFullCountry(ExitNode exit) => !exit.Full;

            internal bool IsFullCountry(ExitNode exit) => exit.Full;

            internal bool IsNotFull(ExitNode exit) => !exit.Full;

            internal bool IsFull(ExitNode exit) => exit.Full;

            internal int CountRelayEntries(ExitNode exit) => exit.Relays.Count + (exit.AllowDirect ? 1 : 0);

            internal bool HasLatencyValue(ConnectionState state) => state.Ms.HasValue;

            internal bool HasLatencyMeasure(ConnectionState state) => state.Ms.HasValue;

            internal bool HasLatencyFlag(ConnectionState state) => state.Ms.HasValue;

            internal string SelectTargetName(SavedSelection target) => target.TargetName;

            internal string SelectTargetLabel(SavedSelection target) => target.TargetName;

            internal string SelectExitLabel(SavedSelection target) => target.ExitName;

            internal string PassThroughString(string value) => value;

            internal long SumTraffic(KeyValuePair<string, AppTraffic> entry) => entry.Value.baseDown + entry.Value.baseUp;

            internal IEnumerable<string> SelectSiteDomains(Application2 app) => app.SiteDomains;

            internal IEnumerable<string> SelectSiteDomainsOfServer(GameInfo game) => Array.Empty<string>();

            internal void NoOp()
            {
            }
        }
    }
}
