/*
 * Holds the small helper classes that carry captured state, such as the owning window, an id, a
 * search text or a lobby code, into predicates, event handlers, timer ticks and async callbacks
 * for MainWindow, along with static formatting helpers and the tour-start logic they share. Most
 * filters compare ids, keys or countries case-insensitively, and several read window fields such
 * as CachedVersion or isRiotLinked when they run rather than when they are created.
 * LatencyChartUpdater downsamples traffic samples into polylines, and ResultPanelContext refreshes
 * the status texts from the bandwidth history. The tray-menu builders route WinForms menu clicks
 * back onto the window's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Models;
using App.Multimedia;
using Resources;
using Tunnel;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using DrawingColor = System.Drawing.Color;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    /// <summary>
    /// Working values for one chart redraw, passed by ref to the position helpers. Go by the
    /// assignments, not the names: Offset holds the horizontal extent (the canvas width), Width
    /// holds the vertical pixel extent (ChartHeight), and Height holds the data ceiling used for
    /// vertical scaling.
    /// </summary>
    private struct ChartLayout
    {
        public double Offset;
        public double Width;
        public double Height;
        public List<(double Up, double Down)> Points;
    }

    private sealed record ConnectionReport(string Title, IReadOnlyList<(string Label, string Value)> Stats, IReadOnlyList<(double, double)> Samples);

    private static string FormatDuration(TimeSpan duration)
    {
        // Hours come from TotalHours truncated to int, so durations past a day keep counting
        // rather than wrapping; 1 day 2 h 5 min 3 s gives "26:05:03".
        return $"{(int)duration.TotalHours:00}:{duration.Minutes:00}:{duration.Seconds:00}";
    }

    private static string FormatReport(ConnectionReport report)
    {
        // The title becomes the first line and each stat follows as "Label: Value", all joined by
        // Environment.NewLine; a report titled T with one stat (Ping, 20) gives two lines, "T" and
        // "Ping: 20".
        return string.Join(Environment.NewLine, report.Stats.Select(stat => $"{stat.Label}: {stat.Value}").Prepend(report.Title));
    }

    /// <summary>
    /// Returns the value TextBlock alongside the card so a caller can update the number later
    /// without searching the visual tree.
    /// </summary>
    private static (Border, TextBlock) CreateStatCard(string label, string value, Brush color = null)
    {
        var valueText = CreateText(value, 16, true, color);
        var panel = new StackPanel();
        panel.Children.Add(CreateSectionLabel(label));
        panel.Children.Add(valueText);
        return (CreateCard(panel, 12), valueText);
    }

    private static UIElement CreateImageIcon(int size)
    {
        var path = System.IO.Path.Combine(AppContext.BaseDirectory, StringTable.Oo(), StringTable.Pj(), StringTable.PK());
        // Bitmaps are cached per decode size in the static iconCache, so a file is read once per
        // size. If the file is missing and nothing is cached, icon stays null and the Image keeps
        // its size but shows nothing.
        if (!iconCache.TryGetValue(size, out var icon) && System.IO.File.Exists(path))
        {
            icon = new System.Windows.Media.Imaging.BitmapImage();
            icon.BeginInit();
            icon.UriSource = new Uri(path);
            icon.DecodePixelWidth = size;
            // OnLoad reads the whole file during EndInit, and Freeze makes the bitmap immutable so
            // one cached instance can back many Image elements.
            icon.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            icon.EndInit();
            icon.Freeze();
            iconCache[size] = icon;
        }
        // A new Image is created on every call, even on a cache hit, because a WPF element can
        // have only one visual parent.
        return new Image { Source = icon, Width = size, Height = size };
    }

    private bool IsTourSeen(string key)
    {
        return settings.PlexaToursSeen.Contains(key, StringComparer.OrdinalIgnoreCase);
    }

    private void StartTour(string key)
    {
        // Unknown keys are ignored, so none of the state below changes for a key that is not in
        // groupsByKey.
        if (!groupsByKey.ContainsKey(key))
        {
            return;
        }

        BuildChannel = key;
        isChartReady = true;
        // The key is added only when it is not already present (compared case-insensitively), so
        // PlexaToursSeen gets no duplicates.
        if (!IsTourSeen(key))
        {
            settings.PlexaToursSeen.Add(key);
            // The save is not awaited, so the first step is highlighted without waiting for the
            // settings to reach storage.
            _ = SaveSettingsAsync();
        }

        HighlightStep(0, 1);
    }

    private sealed class EntryFilter
    {
        public string ExpectedId;

        /// <summary>
        /// Applications are keyed through MakeAltKey and games through MakeKey, so ExpectedId has
        /// to be in the form that matches the entity being tested.
        /// </summary>
        internal bool MatchesApplicationId(Application2 application)
        {
            return string.Equals(TargetStore.MakeAltKey(application.Id), ExpectedId, StringComparison.OrdinalIgnoreCase);
        }

        internal bool MatchesServerId(GameInfo game)
        {
            return string.Equals(TargetStore.MakeKey(game.Id), ExpectedId, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class ExitOptions
    {
        public string TargetKey;

        internal bool MatchesTargetKey(SavedSelection selection)
        {
            return string.Equals(selection.TargetKey, TargetKey, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class ServerRowBuilder
    {
        public SavedSelection Target;
        public MainWindow Owner;

        internal bool MatchesServerTarget(GameInfo game)
        {
            return string.Equals(TargetStore.MakeKey(game.Id), Target.TargetKey, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Uses the target argument rather than the Target field; when FindItemByKey finds nothing,
        /// the row gets a null icon instead of throwing.
        /// </summary>
        internal NavItem BuildServerRow(SavedSelection target)
        {
            return new NavItem
            {
                Name = target.TargetName,
                IconImage = Owner.FindItemByKey(target.TargetKey)?.Icon
            };
        }
    }

    private sealed class TargetSelection
    {
        public SavedSelection Target;

        internal bool MatchesTargetServer(GameInfo game)
        {
            return string.Equals(TargetStore.MakeKey(game.Id), Target.TargetKey, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class LatencyChartUpdater
    {
        /// <summary>
        /// Invoked at the start of every redraw, so the chart always reflects the source's current
        /// samples.
        /// </summary>
        public Func<IReadOnlyList<(double Up, double Down)>> SampleSource;
        public Canvas ChartCanvas;
        public double ChartHeight;
        public int MaxPoints;
        public TextBlock EmptyLabel;
        public Polyline Line;
        public Polyline AverageLine;
        public Polygon Area;
        public TextBlock StatusLabel;

        internal void RedrawChart()
        {
            var layout = default(ChartLayout);
            var source = SampleSource();
            // A canvas 20 pixels wide or less, as before the first layout pass, is treated as 600
            // wide so the points still get usable x positions.
            layout.Offset = ChartCanvas.ActualWidth > 20 ? ChartCanvas.ActualWidth : 600;
            layout.Width = ChartHeight;

            // Above MaxPoints, the samples are averaged into MaxPoints buckets. With 250 samples
            // and MaxPoints 100, bucket is 2.5: point 0 averages samples 0 to 1, point 1 averages
            // 2 to 4, and point 99 averages 247 to 249.
            if (source.Count <= MaxPoints)
            {
                layout.Points = source.ToList();
            }
            else
            {
                layout.Points = new List<(double Up, double Down)>(MaxPoints);
                var bucket = (double)source.Count / MaxPoints;
                for (var i = 0; i < MaxPoints; i++)
                {
                    var start = (int)(i * bucket);
                    // Math.Max keeps at least one sample per bucket when the truncated bounds
                    // would coincide; the inner loop also stops at source.Count, and an empty
                    // bucket yields (0, 0).
                    var end = Math.Max(start + 1, (int)((i + 1) * bucket));
                    double sumUp = 0, sumDown = 0;
                    var n = 0;
                    for (var j = start; j < end && j < source.Count; j++)
                    {
                        sumUp += source[j].Up;
                        sumDown += source[j].Down;
                        n++;
                    }
                    layout.Points.Add(n == 0 ? (0, 0) : (sumUp / n, sumDown / n));
                }
            }

            // A line needs at least two points. With fewer, all three shapes are cleared and the
            // empty label is shown instead, placed 14 px from the left and 9 px above the vertical
            // middle.
            var hasActivity = layout.Points.Count >= 2;
            EmptyLabel.Visibility = hasActivity ? Visibility.Collapsed : Visibility.Visible;
            Canvas.SetLeft(EmptyLabel, 14);
            Canvas.SetTop(EmptyLabel, (layout.Width / 2) - 9);
            if (!hasActivity)
            {
                Line.Points = [];
                AverageLine.Points = [];
                Area.Points = [];
                StatusLabel.Text = StringTable.EmptyTextAt9382();
                return;
            }
            // The ceiling is the larger of the peak upload and download values, but never below
            // 125000, so light traffic does not stretch to fill the whole chart. The status label
            // shows this ceiling.
            layout.Height = Math.Max(125000, layout.Points.Max(item => Math.Max(item.Item1, item.Item2)));
            StatusLabel.Text = StringTable.BFi() + FormatBitsPerSecond(layout.Height);

            var uploadPointsLocal = new PointCollection();
            var downloadPointsLocal = new PointCollection();
            var fillPointsLocal = new PointCollection();
            // The fill polygon starts at the bottom-left corner, follows the Up series and ends at
            // the bottom-right corner (the canvas width at chart height), so its closing edge runs
            // along the baseline.
            fillPointsLocal.Add(new Point(0, layout.Width));
            for (var i = 0; i < layout.Points.Count; i++)
            {
                uploadPointsLocal.Add(new Point(ComputeXPosition(i, ref layout), ComputeYPosition(layout.Points[i].Item1, ref layout)));
                downloadPointsLocal.Add(new Point(ComputeXPosition(i, ref layout), ComputeYPosition(layout.Points[i].Item2, ref layout)));
                fillPointsLocal.Add(new Point(ComputeXPosition(i, ref layout), ComputeYPosition(layout.Points[i].Item1, ref layout)));
            }
            fillPointsLocal.Add(new Point(layout.Offset, layout.Width));

            // Line receives the Up series, and AverageLine receives the Down series.
            Line.Points = uploadPointsLocal;
            AverageLine.Points = downloadPointsLocal;
            Area.Points = fillPointsLocal;
        }

        /// <summary>
        /// The x positions depend on the canvas's ActualWidth, so every resize triggers a full
        /// redraw.
        /// </summary>
        internal void OnChartSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RedrawChart();
        }
    }

    private sealed class ResultPanelContext
    {
        public MainWindow Window;
        public TextBlock UptimeText;
        public TextBlock PeakDownloadText;
        public TextBlock PeakUploadText;
        public TextBlock DownloadedText;
        public TextBlock UploadedText;
        public TextBlock TotalBytesText;
        public TextBlock PingText;
        public TextBlock LossText;
        public Dictionary<string, TextBlock> ServerTextBlocks;
        public Action OnUpdated;

        internal void RefreshSelected()
        {
            Window.ShowResult(Window.currentResult);
        }

        internal IReadOnlyList<(double, double)> GetLatencySamples()
        {
            var samples = Window.bandwidthHistory?.samples;
            // With no bandwidth history, an empty array is returned, which makes the chart show
            // its empty state.
            return samples ?? Array.Empty<(double, double)>();
        }

        internal void UpdateStatusTexts()
        {
            var session = Window.bandwidthHistory;
            if (session is null)
            {
                // Without a session nothing changes, and OnUpdated is not called either.
                return;
            }

            UptimeText.Text = FormatDuration(DateTime.UtcNow - session.startedUtc);
            PeakDownloadText.Text = FormatBitsPerSecond(session.peakDownRate);
            PeakUploadText.Text = FormatBitsPerSecond(session.peakUpRate);
            DownloadedText.Text = FormatByteCount(session.lastDownBytes);
            UploadedText.Text = FormatByteCount(session.lastUpBytes);
            // The raw byte total is printed with invariant culture, so it has no culture-specific
            // formatting.
            TotalBytesText.Text = session.totalBytes.ToString(CultureInfo.InvariantCulture);

            double? lastPing;
            double? firstPing;
            // Both ping values are copied inside one lock on the session object, so they form a
            // consistent pair relative to any other code that locks the same object.
            lock (session)
            {
                lastPing = session.lastPingValue;
                firstPing = session.firstPingValue;
            }

            // Ping is rounded to a whole number before its suffix is added; a missing value shows
            // the placeholder text.
            PingText.Text = lastPing is { } ping
                ? $"{Math.Round(ping)}{StringTable.TextAt12666()}"
                : StringTable.TextAt12313();
            // ToString uses the current culture, so commas are replaced with dots afterwards to
            // keep the decimal separator a dot everywhere.
            LossText.Text = firstPing is { } first
                ? (first.ToString(StringTable.TextAt7241()) + StringTable.TextAt12669()).Replace(',', '.')
                : StringTable.TextAt12313();

            // Only keys found in appStats are rewritten; a label whose key is missing keeps its
            // previous text.
            foreach (var (key, label) in ServerTextBlocks)
            {
                if (session.appStats.TryGetValue(key, out var traffic))
                {
                    label.Text = StringTable.eB() + FormatByteCount(traffic.baseDown) + StringTable.eb() + FormatByteCount(traffic.baseUp);
                }
            }

            OnUpdated();
        }
    }

    private sealed class DetailsContext
    {
        public MainWindow Owner;
        public UniformGrid Grid;
        public ConnectionReport Snapshot;

        internal void ShowInfoPage()
        {
            Owner.StartTour(StringTable.ec());
        }

        internal void AddStatRow(string label, string value, Brush col = null)
        {
            // The value TextBlock returned by CreateStatCard is dropped, because these rows are
            // not updated after they are added.
            Grid.Children.Add(CreateStatCard(label, value, col).Item1);
        }

        internal IReadOnlyList<(double, double)> GetSampleList()
        {
            return Snapshot.Samples;
        }

        internal void CopyStatsToClipboard()
        {
            // Clipboard.SetText can throw, for example when another process holds the clipboard.
            // The failure is logged with only the exception type name, and the copy is skipped.
            try
            {
                Clipboard.SetText(FormatReport(Snapshot));
            }
            catch (Exception exception)
            {
                FileLogger.LogError(StringTable.TextAt13032(), StringTable.BFJ(), exception.GetType().Name, null);
            }
        }
    }

    private sealed class ActionCallbackState
    {
        public Action Callback;

        /// <summary>
        /// Lets a parameterless Action be attached where a RoutedEventHandler is required; sender
        /// and args are ignored.
        /// </summary>
        internal void OnInvoke(object sender, RoutedEventArgs e)
        {
            Callback();
        }
    }

    private sealed class ReconnectCheckHandler
    {
        public MainWindow Owner;
        public string ServerKey;
        public FrameworkElement Element;

        internal void OnRetryTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped before any check, so this tick runs once and does not retry
            // even when the conditions below fail.
            Owner.reconnectTimer?.Stop();
            // Nothing starts when a tour is already active (isChartReady) or this key's tour has
            // already been seen.
            if (Owner.isChartReady || Owner.IsTourSeen(ServerKey))
            {
                return;
            }

            // The tour starts only while the connected page is visible and the target element is
            // loaded, so it is not attached to a hidden or unloaded element.
            if (Owner.connectedPageGrid is null || Owner.connectedPageGrid.Visibility != Visibility.Visible || !Element.IsLoaded)
            {
                return;
            }

            Owner.StartTour(ServerKey);
        }
    }

    private sealed class DeferredConnect
    {
        public MainWindow Owner;
        public string ServerKey;

        internal void ConnectByKey()
        {
            Owner.StartTour(ServerKey);
        }
    }

    private sealed class DelayedStateUpdater
    {
        public MainWindow Owner;
        public int ExpectedIndex;

        internal void ApplyPendingSelection()
        {
            // Applies only if a tour is still active and the active index has not moved since this
            // update was scheduled, so stale callbacks do nothing.
            if (Owner.isChartReady && Owner.ActiveIndex == ExpectedIndex)
            {
                Owner.HighlightStep(ExpectedIndex, Owner.UpdateBatchSize);
            }
        }
    }

    private sealed class PreviousNextNavigator
    {
        public MainWindow Owner;
        public int Index;

        internal void SelectPrevious()
        {
            // The second argument gives the direction of travel (-1 back, +1 forward); Index is
            // not range-checked here.
            Owner.HighlightStep(Index - 1, -1);
        }

        internal void SelectNext()
        {
            Owner.HighlightStep(Index + 1, 1);
        }
    }

    private sealed class ConnectionEventHandlers
    {
        public MainWindow Owner;
        public DiagnosticsWindow2 Connection;

        internal void OnConnectingStarted(object sender, EventArgs e)
        {
            Owner.CloseConnectionWindow(true);
        }

        internal void OnReconnectRequested(object sender, EventArgs e)
        {
            // The connection window is closed before the disconnect button handler runs, which is
            // invoked directly with the owner as sender.
            Owner.CloseConnectionWindow(true);
            Owner.ConnectedDisconnectButton_Click(Owner, new RoutedEventArgs());
        }

        internal void OnDisconnectChecked(object sender, EventArgs e)
        {
            // Reference comparison: the window closes only if the owner's current networkInfo is
            // the same instance this handler was created for, so events from an older window leave
            // a newer one alone.
            if ((object)Owner.networkInfo == Connection)
            {
                Owner.CloseConnectionWindow(true);
            }
        }

        internal void OnRefreshRequested(object sender, EventArgs e)
        {
            Owner.UpdateStatusView();
        }
    }

    private sealed class ContextMenuOpeningHandler
    {
        public MainWindow Owner;
        public ContextMenuStrip Menu;

        internal void OnMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The tray menu is rebuilt on every opening, so its items reflect the state at the
            // moment it opens.
            Owner.PopulateTrayMenu(Menu);
        }
    }

    private sealed class ContextMenuBuilder
    {
        public MainWindow Owner;
        public ContextMenuStrip MenuStrip;
        public DrawingColor MenuColor;
        public bool MenuEnabled;

        internal ToolStripMenuItem CreateMenuItem(string text, string iconName, DrawingColor color, Action action, bool enabled = true)
        {
            var clickHandler = new MenuItemClickHandler
            {
                Parent = this,
                Action = action
            };
            var item = new ToolStripMenuItem(Localizer.TranslateText(text));
            // Disabled items take the muted colour for both their text and their rendered icon,
            // whatever colour is passed in.
            item.ForeColor = enabled ? color : ToDrawingColor(ThemePalette.MutedDark);
            item.Image = RenderTextIcon(iconName, enabled ? color : ToDrawingColor(ThemePalette.MutedDark));
            item.Padding = new System.Windows.Forms.Padding(2, 6, 10, 6);
            item.Enabled = enabled;
            // WinForms raises Click outside WPF, so the handler routes the action through the
            // window's Dispatcher.
            item.Click += clickHandler.OnItemClick;
            return item;
        }

        internal void OnDisconnectClick()
        {
            Owner.ConnectedDisconnectButton_Click(Owner, new RoutedEventArgs());
        }

        internal void AddMenuButton(string text, string iconName, RoutedEventHandler handler, Button button)
        {
            var clickAction = new ButtonClickAction
            {
                Parent = this,
                Handler = handler,
                Button = button
            };
            // Every button added through this builder uses the builder's shared MenuColor and
            // MenuEnabled values.
            MenuStrip.Items.Add(CreateMenuItem(text, iconName, MenuColor, clickAction.RunButtonAction, MenuEnabled));
        }

        internal void OnRefreshMenu()
        {
            // The task from ConfirmAndExitAsync is not awaited, so this returns before the
            // confirmation finishes.
            Owner.ConfirmAndExitAsync();
        }
    }

    private sealed class MenuItemClickHandler
    {
        public Action Action;
        public ContextMenuBuilder Parent;

        internal void OnItemClick(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the action synchronously on the window's thread, and the menu
            // click waits until it completes.
            Parent.Owner.Dispatcher.Invoke(Action);
        }
    }

    private sealed class ButtonClickAction
    {
        public RoutedEventHandler Handler;
        public Button Button;
        public ContextMenuBuilder Parent;

        internal void RunButtonAction()
        {
            // The window is restored before the button's handler runs, and the handler receives
            // the stored button as its sender.
            Parent.Owner.RestoreWindow();
            Handler(Button, new RoutedEventArgs());
        }
    }

    private sealed class RemoteLookupByName
    {
        public MainWindow Owner;
        public string LobbyId;

        internal Task<ConnectResult> LookupByName(string code, CancellationToken cancellationToken)
        {
            // Joins through LobbyId and passes null in the join-code position; RemoteLookupByOwner
            // does the reverse.
            return Owner.ApiClient.JoinLobbyAsync(Owner.activityDetails, code, null, LobbyId, cancellationToken);
        }
    }

    private sealed class RemoteLookupByOwner
    {
        public MainWindow Owner;
        public string JoinCode;

        internal Task<ConnectResult> LookupByOwner(string code, CancellationToken cancellationToken)
        {
            return Owner.ApiClient.JoinLobbyAsync(Owner.activityDetails, code, JoinCode, null, cancellationToken);
        }
    }

    private sealed class GameSearchFilter
    {
        public string Text;

        internal bool NameContains(GameInfo game)
        {
            // An empty Text matches every game; otherwise the match is a case-insensitive
            // substring of the name.
            return Text.Length == 0 || game.Name.Contains(Text, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class RemoteLookupById
    {
        public MainWindow Owner;
        public GameInfo Server;
        public int Count;
        public bool IsPublic;

        internal Task<ConnectResult> LookupById(string code, CancellationToken cancellationToken)
        {
            return Owner.ApiClient.CreateLobbyAsync(Owner.activityDetails, code, Server.Id, Count, IsPublic, cancellationToken);
        }
    }

    private sealed class ErrorDispatcher
    {
        public MainWindow Owner;
        public string Stage;

        internal void ReloadCurrent()
        {
            // isRiotLinked is read when this runs, not when the dispatcher was created, while
            // Stage is fixed at creation.
            Owner.BuildBusySteps(Stage, Owner.isRiotLinked);
        }
    }

    private sealed class AsyncButtonHandler
    {
        public MainWindow Owner;
        public string MemberAction;
        public LobbyMember Member;

        /// <summary>
        /// As an async void handler, the caller does not wait for it, and an exception escaping the
        /// await is raised on the dispatcher rather than returned.
        /// </summary>
        internal async void OnAsyncClick(object sender, RoutedEventArgs e)
        {
            await Owner.ApplyMemberActionAsync(MemberAction, Member);
        }
    }

    private sealed class BanListFilter
    {
        public string Text;

        internal bool UsernameContains(BanListEntry entry)
        {
            return Text.Length == 0 || entry.Username.Contains(Text, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class EntryFilter2
    {
        public string UserId;

        internal bool HasUserId(BanListEntry entry)
        {
            // Uses an exact ordinal ==, unlike the case-insensitive comparisons used by most of
            // the other filters.
            return entry.UserId == UserId;
        }
    }

    private sealed class BackgroundTaskRunner
    {
        public bool Enabled;

        internal Task RunBackgroundTask()
        {
            return NetworkStateManager.SetEnabledAsync(Enabled);
        }
    }

    private sealed class LoginClosure
    {
        public MainWindow Owner;
        public string Username;
        public string Password;

        /// <summary>
        /// The three warnings mark progress. If LoginAsync or ApplyAuthenticatedSessionAsync
        /// throws, the later warnings are skipped and the exception reaches the awaiting caller. No
        /// cancellation token is passed.
        /// </summary>
        internal async Task RunAsync()
        {
            FileLogger.LogWarning(StringTable.asv(), StringTable.BvE(), null, null);
            var response = await Owner.ApiClient.LoginAsync(Username, Password, default);
            FileLogger.LogWarning(StringTable.asv(), StringTable.Bve(), null, null);
            await Owner.ApplyAuthenticatedSessionAsync(response, true);
            FileLogger.LogWarning(StringTable.asv(), StringTable.BvF(), null, null);
        }
    }

    private sealed class GameSelection
    {
        public string Id;

        internal bool IdEquals(GameInfo game)
        {
            // Case-insensitive, whereas SelectedGameHolder.SameId and SameServerFilter compare ids
            // with an exact ==.
            return string.Equals(game.Id, Id, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class SelectedGameHolder
    {
        public GameInfo Server;

        internal bool SameId(GameInfo game)
        {
            return game.Id == Server.Id;
        }
    }

    private sealed class MultiListSubmitter
    {
        public string AccessToken;
        public List<IRouteModel> Games;
        public List<IRouteModel> Apps;
        public List<IRouteModel> Servers;
        public MainWindow Owner;

        internal Task SubmitLists()
        {
            // CancellationToken.None means this prefetch cannot be cancelled from here.
            return ImageCache.PrefetchAllAsync(Owner.ApiClient, AccessToken, Games, Apps, Servers, CancellationToken.None);
        }
    }

    private sealed class CancellableLookup
    {
        public string GameExeName;
        public List<string> Items;
        public CancellationTokenSource TokenSource;

        internal string[] LookupWithToken()
        {
            // Cancellation depends entirely on the caller's TokenSource; ProcessLoader uses a
            // fixed timeout instead.
            return BrowserFinder.FindInstallPaths(GameExeName, Items, TokenSource.Token);
        }
    }

    private sealed class ProcessLoader
    {
        public string GameExeName;
        public List<string> Items;

        internal string[] LookupWithTimeout()
        {
            // The search gets 8 seconds. The token source is disposed when the method returns,
            // which happens after the synchronous search has finished with the token.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(8));
            return BrowserFinder.FindInstallPaths(GameExeName, Items, timeout.Token);
        }
    }

    private sealed class CountryFilter2
    {
        public string Value;
        public MainWindow Owner;
        public string Id;

        internal bool MatchesValue(object value)
        {
            // A null value becomes a null string, which equals Value only when Value is also null.
            return string.Equals(value?.ToString(), Value, StringComparison.OrdinalIgnoreCase);
        }

        internal bool MatchesExitCountry(RouteEntry route)
        {
            // Reads Owner.CachedChannel on each call, so changes to it apply to later matches.
            return string.Equals(route.ExitCountry, Owner.CachedChannel, StringComparison.OrdinalIgnoreCase);
        }

        internal bool MatchesIdValue(RouteEntry route)
        {
            return route.Id == Id;
        }
    }

    private sealed class ServerCountryFilterState
    {
        public string Text;

        internal bool MatchesText(object value)
        {
            return string.Equals(value?.ToString(), Text, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class ExitCountryIdFilter
    {
        public MainWindow Owner;
        public string Id;

        internal bool MatchesCountry(RouteEntry route)
        {
            // Compares against Owner.CachedVersion, read on each call.
            return string.Equals(route.ExitCountry, Owner.CachedVersion, StringComparison.OrdinalIgnoreCase);
        }

        internal bool MatchesIdOnly(RouteEntry route)
        {
            return route.Id == Id;
        }
    }

    private sealed class LocationTextFilter
    {
        public string Text;
        public MainWindow Owner;

        internal bool MatchesSearchText(RouteEntry route)
        {
            // A null country or city is treated as an empty string, so it matches only when Text
            // is empty; the name is used as is.
            return route.Name.Contains(Text, StringComparison.OrdinalIgnoreCase)
                   || (route.ExitCountry ?? string.Empty).Contains(Text, StringComparison.OrdinalIgnoreCase)
                   || (route.ExitCity ?? string.Empty).Contains(Text, StringComparison.OrdinalIgnoreCase);
        }

        internal bool MatchesLocation(RouteEntry route)
        {
            // Compares the country from GetServerFilterCountry against Owner.vlanLobbyName, read
            // on each call.
            return string.Equals(GetServerFilterCountry(route), Owner.vlanLobbyName, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class CountryCityFilter
    {
        public MainWindow Owner;
        public string Text;

        internal bool MatchesCountryName(RouteEntry route)
        {
            return string.Equals(route.ExitCountry, Owner.CachedVersion, StringComparison.OrdinalIgnoreCase);
        }

        internal bool MatchesLocationName(RouteEntry route)
        {
            // The location match uses GetServerFilterCountry, while MatchesCountryName compares
            // ExitCountry directly against Owner.CachedVersion.
            return string.Equals(GetServerFilterCountry(route), Text, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class SameServerFilter
    {
        public GameInfo Server;

        internal bool IsSameServer(GameInfo game)
        {
            return game.Id == Server.Id;
        }
    }

    private sealed class GameAppsFilterContext
    {
        public GameInfo Server;
        public Func<Application2, bool> Predicate;

        internal bool IsUnselectedLinked(Application2 application)
        {
            // Matches applications that are not yet selected and whose id appears in the server's
            // LinkedApplicationIds, compared case-insensitively.
            return !application.IsSelected && Server.LinkedApplicationIds.Contains(application.Id, StringComparer.OrdinalIgnoreCase);
        }
    }

    private sealed class AppIdMatcher
    {
        public Application2 Application;

        internal bool MatchesAppId(string id)
        {
            return string.Equals(id, Application.Id, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class GameSearchContext
    {
        public string Text;
        public MainWindow Owner;
        public GameInfo Server;

        internal bool MatchesSearch(GameInfo game)
        {
            // Games pass null in the last argument, where applications pass their Processes.
            return TextMatcher.IsMatch(Text, game.Name, game.Slug, null);
        }

        internal int IndexOfServer(GameInfo game)
        {
            // The position is looked up in the owner's current DownloadSnapshot on each call.
            return Owner.DownloadSnapshot.IndexOf(game);
        }

        internal bool IsSameServerId(GameInfo game)
        {
            return game.Id == Server.Id;
        }
    }

    private sealed class ServerIdTextMatcher
    {
        public GameInfo Server;

        internal bool MatchesServerIdText(string id)
        {
            return string.Equals(id, Server.Id, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class AppSearchContext
    {
        public string Text;
        public MainWindow Owner;

        internal bool MatchesAppSearch(Application2 application)
        {
            return TextMatcher.IsMatch(Text, application.Name, application.Slug, application.Processes);
        }

        internal int IndexOfApp(Application2 application)
        {
            return Owner.AppEntries.IndexOf(application);
        }
    }

    private sealed class CountryValueFilter
    {
        public MainWindow Owner;
        public string Id;

        internal bool MatchesCountryValue(object value)
        {
            // The value is matched against Owner.StatusLabel, read on each call;
            // MatchesCountryCode applies the same comparison to a route's ExitCountry.
            return string.Equals(value?.ToString(), Owner.StatusLabel, StringComparison.OrdinalIgnoreCase);
        }

        internal bool MatchesCountryCode(RouteEntry route)
        {
            return string.Equals(route.ExitCountry, Owner.StatusLabel, StringComparison.OrdinalIgnoreCase);
        }

        internal bool MatchesIdOnlyValue(RouteEntry route)
        {
            return route.Id == Id;
        }
    }

    private sealed class AppIdTextMatcher
    {
        public Application2 Application;

        internal bool MatchesAppIdText(string id)
        {
            return string.Equals(id, Application.Id, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class LastGameContext
    {
        public GameInfo Server;

        internal bool MatchesServerIdIgnoreCase(GameInfo game)
        {
            return string.Equals(game.Id, Server.Id, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed partial class ApplicationFilterState
    {
        /// <summary>
        /// Holds the id list and the predicate together as one shared state object.
        /// </summary>
        public List<string> Ids;
        public Func<Application2, bool> Predicate;
    }
}
