/*
 * Holds the main window's shared static tables, cached helpers and small event handlers, most of
 * which forward to other members of the window. The tables are a case-insensitive map of country
 * labels, a set of frozen brushes, and guide sections made of ordered steps that each end with one
 * shared fallback step. The helpers build server labels from an ExitNode's name and counts, add
 * callouts and status rows to a caller-supplied canvas or panel, and map chart indices and values
 * to pixel positions. Handlers that use Dispatcher.BeginInvoke queue their work on the window's UI
 * thread instead of running it inline. The window-close handler and the periodic monitor tick
 * carry most of the order-dependent logic.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    /// <summary>
    /// Alpha 38 of 255 makes this fill about 15% opaque, so it tints the content behind it rather
    /// than covering it.
    /// </summary>
    private static readonly Brush activeBrush = new SolidColorBrush(Color.FromArgb(38, 255, 77, 94));
    /// <summary>
    /// Keys match case-insensitively. Two keys share the same label pair. Because the initializer
    /// uses indexer syntax, a repeated key would overwrite the earlier entry instead of throwing.
    /// </summary>
    private static readonly Dictionary<string, (string Primary, string Secondary)> countryNames = new Dictionary<string, (string Primary, string Secondary)>(StringComparer.OrdinalIgnoreCase)
    {
        [StringTable.pp()] = (StringTable.pQ(), StringTable.pq()),
        [StringTable.pR()] = (StringTable.pr(), StringTable.pS()),
        [StringTable.ps()] = (StringTable.pT(), StringTable.pt()),
        [StringTable.pU()] = (StringTable.pu(), StringTable.pV()),
        [StringTable.EA()] = (StringTable.pv(), StringTable.pW()),
        [StringTable.pw()] = (StringTable.pv(), StringTable.pW()),
        [StringTable.pX()] = (StringTable.px(), StringTable.pY()),
        [StringTable.py()] = (StringTable.pZ(), StringTable.pz()),
        [StringTable.QA()] = (StringTable.Qa(), StringTable.QB()),
        [StringTable.Qb()] = (StringTable.QC(), StringTable.Qc()),
        [StringTable.QD()] = (StringTable.Qd(), StringTable.QE()),
        [StringTable.Qe()] = (StringTable.QF(), StringTable.Qf()),
        [StringTable.QG()] = (StringTable.Qg(), StringTable.QH()),
        [StringTable.Qh()] = (StringTable.QI(), StringTable.Qi()),
        [StringTable.QJ()] = (StringTable.Qj(), StringTable.QK()),
        [StringTable.Qk()] = (StringTable.LoadCachedString905(), StringTable.QL())
    };
    /// <summary>
    /// The colour brushes below are built once and frozen by CreateBrush, so every window instance
    /// can share them.
    /// </summary>
    private static readonly Brush PrimaryBrush = CreateBrush(167, 139, 250);
    private static readonly Brush SecondaryBrush = CreateBrush(34, 211, 238);
    private static readonly Brush dangerBrush = CreateBrush(251, 191, 36);
    private static readonly Brush secondaryBrush = CreateBrush(148, 163, 184);
    private static readonly Brush pinkBrush = CreateBrush(244, 114, 182);
    /// <summary>
    /// A dark fill that is about 69% opaque (alpha 176), built by CreateScrimBrush.
    /// </summary>
    private static readonly Brush defaultBrush = CreateScrimBrush();
    /// <summary>
    /// One shared instance that closes every step list in groupsByKey, so each section ends with
    /// the same final step.
    /// </summary>
    private static readonly ChartSeriesStyle fallbackChartStyle = CreateTour(StringTable.Ql(), StringTable.QM(), StringTable.Qm(), StringTable.TextAt20445());
    /// <summary>
    /// Unlike countryNames, this map uses the default case-sensitive comparer, so a lookup must
    /// match the key's exact casing. The bool argument of each GuideSection fills its AutoStart
    /// flag.
    /// </summary>
    private static readonly Dictionary<string, GuideSection> groupsByKey = new Dictionary<string, GuideSection>()
    {
        [StringTable.TextAt13120()] = new GuideSection(StringTable.QN(), StringTable.Qn(), true, new ChartSeriesStyle[]
        {
            CreateTour(StringTable.TextAt20374(), StringTable.QO(), StringTable.Qo(), StringTable.TextAt20420()),
            CreateTour(StringTable.TextAt20394(), StringTable.QP(), StringTable.Qp(), StringTable.TextAt20425()),
            CreateTour(StringTable.QQ(), StringTable.Qq(), StringTable.QR(), StringTable.TextAt20429()),
            CreateTour(StringTable.TextAt20131(), StringTable.Qr(), StringTable.QS(), StringTable.TextAt20433()),
            CreateTour(StringTable.Qs(), StringTable.QT(), StringTable.Qt(), StringTable.TextAt20439()),
            fallbackChartStyle
        }),
        [StringTable.TextAt20486()] = new GuideSection(StringTable.QU(), StringTable.Qu(), true, new ChartSeriesStyle[]
        {
            CreateTour(StringTable.TextAt20491(), StringTable.QV(), StringTable.Qv(), StringTable.TextAt20595()),
            CreateTour(StringTable.QW(), StringTable.Qw(), StringTable.QX(), StringTable.TextAt20637()),
            CreateTour(StringTable.Qx(), StringTable.QY(), StringTable.Qy(), StringTable.TextAt21105()),
            CreateTour(StringTable.QZ(), StringTable.Qz(), StringTable.qA(), StringTable.TextAt21109()),
            fallbackChartStyle
        }),
        [StringTable.TextAt21105()] = new GuideSection(StringTable.qa(), StringTable.qB(), false, new ChartSeriesStyle[]
        {
            CreateTour(StringTable.qb(), StringTable.qC(), StringTable.qc(), StringTable.qD()),
            CreateTour(StringTable.qd(), StringTable.qE(), StringTable.qe(), StringTable.qF()),
            fallbackChartStyle
        }),
        [StringTable.TextAt21195()] = new GuideSection(StringTable.qf(), StringTable.qG(), false, new ChartSeriesStyle[]
        {
            CreateTour(StringTable.TextAt21508(), StringTable.qg(), StringTable.qH(), StringTable.TextAt21533()),
            CreateTour(StringTable.qh(), StringTable.qI(), StringTable.qi(), StringTable.TextAt21661()),
            CreateTour(StringTable.qJ(), StringTable.qj(), StringTable.qK(), StringTable.dC()),
            CreateTour(StringTable.qk(), StringTable.qL(), StringTable.ql(), StringTable.dc()),
            fallbackChartStyle
        }),
        [StringTable.TextAt21109()] = new GuideSection(StringTable.qM(), StringTable.qm(), true, new ChartSeriesStyle[]
        {
            CreateTour(StringTable.TextAt20614(), StringTable.qC(), StringTable.qN(), StringTable.qn()),
            CreateTour(StringTable.qO(), StringTable.qo(), StringTable.qP(), StringTable.qp()),
            CreateTour(StringTable.qQ(), StringTable.qq(), StringTable.qR(), StringTable.qr()),
            CreateTour(StringTable.qS(), StringTable.qs(), StringTable.qT(), StringTable.qt()),
            CreateTour(StringTable.TextAt21281(), StringTable.qU(), StringTable.qu(), StringTable.qV()),
            CreateTour(StringTable.df(), StringTable.qv(), StringTable.qW(), StringTable.TextAt20637()),
            CreateTour(StringTable.qw(), StringTable.QY(), StringTable.qX(), StringTable.qx()),
            CreateTour(StringTable.qh(), StringTable.qY(), StringTable.qy(), StringTable.qZ()),
            fallbackChartStyle
        }),
        [StringTable.TextAt20433()] = new GuideSection(StringTable.qz(), StringTable.RA(), false, new ChartSeriesStyle[]
        {
            CreateTour(StringTable.TextAt9578(), StringTable.Ra(), StringTable.RB(), StringTable.Rb()),
            CreateTour(StringTable.RC(), StringTable.Rc(), StringTable.RD(), StringTable.Rd()),
            CreateTour(StringTable.Qs(), StringTable.QT(), StringTable.RE(), StringTable.TextAt20439()),
            fallbackChartStyle
        }),
        [StringTable.ec()] = new GuideSection(StringTable.Re(), StringTable.RF(), false, new ChartSeriesStyle[]
        {
            CreateTour(StringTable.Rf(), StringTable.Eu(), StringTable.RG(), StringTable.EV()),
            CreateTour(StringTable.Rg(), StringTable.RH(), StringTable.Rh(), StringTable.Ez()),
            CreateTour(StringTable.RI(), StringTable.Ri(), StringTable.RJ(), StringTable.eA()),
            CreateTour(StringTable.Gh(), StringTable.Rj(), StringTable.RK(), StringTable.TextAt20425()),
            fallbackChartStyle
        })
    };
    /// <summary>
    /// A thread-safe cache keyed case-insensitively by host name, so it can be filled from
    /// concurrent async lookups.
    /// </summary>
    private static readonly ConcurrentDictionary<string, IPAddress> resolvedAddresses = new ConcurrentDictionary<string, IPAddress>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// One client shared by all callers. Any request that takes longer than 12 seconds is cancelled
    /// and throws.
    /// </summary>
    private static readonly HttpClient httpClient = new HttpClient
    {
        Timeout = TimeSpan.FromSeconds(12)
    };

    /// <summary>
    /// A plain Dictionary with no locking, so it should only be read and written from one thread.
    /// </summary>
    private static readonly Dictionary<int, BitmapImage> iconCache = new Dictionary<int, BitmapImage>();

    /// <summary>
    /// Compiled once because it is static and may be matched repeatedly.
    /// </summary>
    private static readonly Regex hostPattern = new Regex(StringTable.Rk(), RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Queues RefreshServers on the UI thread and returns the pending operation, so the caller can
    /// be on any thread.
    /// </summary>
    private DispatcherOperation ScheduleRefresh(Task task)
    {
        return Dispatcher.BeginInvoke(new Action(RefreshServers));
    }

    private void OnReconnectRequested(object sender, EventArgs e)
    {
        this.OnUptimeTick();
    }

    /// <summary>
    /// While the console is locked this returns before touching the button, so the button keeps
    /// both its enabled state and its text.
    /// </summary>
    private void SetConsoleButtonText(string text)
    {
        if (this.isConsoleLocked)
        {
            return;
        }

        ConsoleConnectButton.IsEnabled = true;
        ConsoleConnectButton.Content = text;
    }

    /// <summary>
    /// Unlike SetConsoleButtonText, this ignores the lock. It re-enables the button, restores the
    /// default caption and rebuilds the server list.
    /// </summary>
    private void ResetConsoleButton()
    {
        ConsoleConnectButton.IsEnabled = true;
        ConsoleConnectButton.Content = StringTable.TextAt12800();
        this.PopulateServerList();
    }

    private void QueueMainRefresh()
    {
        Dispatcher.BeginInvoke(new Action(UpdateDnsStatus));
    }

    /// <summary>
    /// ShowDialog blocks until the selection window closes, and only then is the chosen engine
    /// applied. An exception is logged by its type name only. The finally block clears
    /// isAutoLoginEnabled whether the choice succeeded or failed.
    /// </summary>
    private void ChooseEngine()
    {
        try
        {
            var engineWindow = new EngineSelectionWindow(settings.ConnectionEngine)
            {
                Owner = this
            };

            engineWindow.ShowDialog();
            this.ApplyEngineChoice(engineWindow.SelectedEngine);
        }
        catch (Exception ex)
        {
            FileLogger.LogError(StringTable.RL(), StringTable.Rl(), ex.GetType().Name, null);
        }
        finally
        {
            this.isAutoLoginEnabled = false;
        }
    }

    private void OnLayoutPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        UpdateOverlayVisibility();
    }

    private void ShowHomePage2()
    {
        StartTour(StringTable.TextAt13120());
    }

    private void SetGameSearchText(string text)
    {
        GameSearchTextBox.Text = text;
    }

    private void SetAppSearchText(string text)
    {
        AppSearchTextBox.Text = text;
    }

    /// <summary>
    /// The number segment is added only when the name contains digits, and the rest segment only
    /// when text is left after stripping. The user count is added only when MaxUsers is above zero,
    /// and a marker is added when the node is full. For the name "Alpha-02 #x", ParseLeadingNumber
    /// gives 2 and NormalizeText gives "Alpha x". If the country label is "Alpha", the rest becomes
    /// "x".
    /// </summary>
    internal static string FormatServerLabel(ExitNode exit)
    {
        int? number = ParseLeadingNumber(exit.Name);
        string country = GetCountryLabel(exit);
        string rest = NormalizeText(exit.Name);
        // Removes a leading copy of the country label so the label does not appear twice in the
        // result.
        if (rest.StartsWith(country, StringComparison.OrdinalIgnoreCase))
        {
            rest = rest.Substring(country.Length).Trim();
        }
        return country
            + (number.HasValue ? $"{StringTable.RM()}{number}" : StringTable.EmptyTextAt9382())
            + (rest.Length > 0 ? StringTable.TextAt9444() + rest : StringTable.EmptyTextAt9382())
            + (exit.MaxUsers > 0 ? $"{StringTable.TextAt9444()}{exit.CurrentUsers}{StringTable.Fh()}{exit.MaxUsers}" : StringTable.EmptyTextAt9382())
            + (exit.Full ? StringTable.Rm() : StringTable.EmptyTextAt9382());
    }

    internal static List<string> GetRouteNames(ExitNode exit)
    {
        // Relay labels have duplicates removed and keep their first-seen order. One extra entry is
        // appended when the node allows direct connection.
        return exit.Relays.Select<RelayInfo, string>(DelegateCache2.Instance.SelectRelayLabel).Distinct().Concat(exit.AllowDirect ? new[] { StringTable.ek() } : Array.Empty<string>()).ToList();
    }

    /// <summary>
    /// Returns null when nothing is selected, when the item is not a ComboBoxItem, or when its Tag
    /// is not a string.
    /// </summary>
    internal static string GetSelectedComboTag(ComboBox comboBox)
    {
        return (comboBox.SelectedItem as ComboBoxItem)?.Tag as string;
    }

    /// <summary>
    /// Gives 0 exactly when IsTargetConnected is true and 1 otherwise, so an ascending sort puts
    /// connected targets first.
    /// </summary>
    private int GetTargetSortRank(SavedSelection target)
    {
        if (!discordConnected || !this.ServerRecordsByName.ContainsKey(target.TargetKey))
        {
            return 1;
        }

        return 0;
    }

    private bool IsTargetConnected(SavedSelection target)
    {
        return discordConnected && this.ServerRecordsByName.ContainsKey(target.TargetKey);
    }

    private static void ShowCalloutAt(Point position, string title, string text, Brush accent, bool compact, ref CalloutHost host)
    {
        Border callout = new Border
        {
            Background = ThemeBrushes.Card,
            BorderBrush = ThemeBrushes.Border,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(10, 6, 12, 6),
            MaxWidth = compact ? 170 : 210,
            Child = CreateLabeledValue(title, text, accent)
        };
        // Measures with unlimited space so DesiredSize is known before the callout is placed.
        // Subtracting half of each dimension centres it on position.
        callout.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        Canvas.SetLeft(callout, position.X - callout.DesiredSize.Width / 2);
        Canvas.SetTop(callout, position.Y - callout.DesiredSize.Height / 2);
        // A z-index of 5 draws the callout above canvas children that have a lower z-index.
        Panel.SetZIndex(callout, 5);
        host.Canvas.Children.Add(callout);
    }

    /// <summary>
    /// Builds a three-column row: the dot and label in a fixed 96-pixel column, the bar in the
    /// remaining width, and the status text at its natural width.
    /// </summary>
    private static void AddStatusRow(string label, Brush brush, bool warning, ref DialogContentHolder holder)
    {
        Grid row = new Grid
        {
            Margin = new Thickness(0, 0, 0, 8)
        };
        row.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = new GridLength(96)
        });
        row.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = new GridLength(1, GridUnitType.Star)
        });
        row.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = GridLength.Auto
        });
        Ellipse dot = new Ellipse
        {
            Width = 9,
            Height = 9,
            Fill = brush,
            Margin = new Thickness(0, 0, 8, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        StackPanel labelPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Center
        };
        labelPanel.Children.Add(dot);
        labelPanel.Children.Add(CreateText(label, 12, true, warning ? ThemeBrushes.Warning : ThemeBrushes.Text, false));
        row.Children.Add(labelPanel);
        // A warning row uses alpha 64 (about 25%) and a 1.5-pixel warning-coloured border. A
        // normal row uses alpha 153 (60%) and no border.
        Border bar = new Border
        {
            Height = 14,
            CornerRadius = new CornerRadius(7),
            VerticalAlignment = VerticalAlignment.Center,
            Background = WithAlpha(brush, (byte)(warning ? 64 : 153)),
            BorderBrush = warning ? ThemeBrushes.Warning : Brushes.Transparent,
            BorderThickness = new Thickness(warning ? 1.5 : 0)
        };
        Grid.SetColumn(bar, 1);
        row.Children.Add(bar);
        TextBlock status = CreateText(warning ? StringTable.Rn() : StringTable.RN(), 11, true, warning ? ThemeBrushes.Warning : ThemeBrushes.Muted, false);
        status.Margin = new Thickness(10, 0, 0, 0);
        status.VerticalAlignment = VerticalAlignment.Center;
        Grid.SetColumn(status, 2);
        row.Children.Add(status);
        holder.Panel.Children.Add(row);
    }

    /// <summary>
    /// Total is upload plus download. IconImage is null when no item matches the key or its icon is
    /// not a BitmapImage.
    /// </summary>
    private TrafficRow CreateTrafficRow(KeyValuePair<string, AppTraffic> entry)
    {
        return new TrafficRow
        {
            Name = entry.Value.label,
            Kind = entry.Value.hasBaseline ? StringTable.RO() : StringTable.dx(),
            IconImage = this.FindItemByKey(entry.Key)?.Icon as BitmapImage,
            DownloadText = FormatByteCount(entry.Value.baseDown),
            UploadText = FormatByteCount(entry.Value.baseUp),
            TotalText = FormatByteCount(entry.Value.baseUp + entry.Value.baseDown)
        };
    }

    internal static bool MatchesTargetPrefix(SavedSelection target)
    {
        return target.TargetKey.StartsWith(StringTable.dn(), StringComparison.OrdinalIgnoreCase);
    }

    private void ResetGameFilter()
    {
        this.StopVpnAsync(false);
    }

    private void ApplyGameFilter()
    {
        this.StopVpnAsync(true);
    }

    private void ResetAppFilter()
    {
        this.StopVpnAsync(false);
    }

    private void ApplyAppFilter()
    {
        this.StopVpnAsync(true);
    }

    /// <summary>
    /// Catches and logs any exception from the tick by its type name, so one failing tick does not
    /// escape the event handler.
    /// </summary>
    private void OnPeriodicRefresh(object sender, EventArgs e)
    {
        try
        {
            this.OnMonitorTick();
        }
        catch (Exception ex)
        {
            FileLogger.LogError(StringTable.TextAt13032(), StringTable.Ro(), ex.GetType().Name, null);
        }
    }

    /// <summary>
    /// Spaces the points evenly across Offset. With Offset 300 and 4 points the step is 100, so
    /// index 2 lands at 200.
    /// </summary>
    private static double ComputeXPosition(int index, ref ChartLayout layout)
    {
        return index * (layout.Offset / (layout.Points.Count - 1));
    }

    /// <summary>
    /// Maps a value between 0 and Height onto a range between Width-4 and 18. With Width 100 and
    /// Height 50, value 0 gives 96, value 25 gives 57, and value 50 gives 18.
    /// </summary>
    private static double ComputeYPosition(double value, ref ChartLayout layout)
    {
        return layout.Width - 4 - value / layout.Height * (layout.Width - 22);
    }

    private void OnChartSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // A negative ActiveIndex means no step is active, and a chart that is not ready is
        // skipped. Only a live highlight is redrawn at its current index.
        if (isChartReady && this.ActiveIndex >= 0)
        {
            this.HighlightStep(this.ActiveIndex, this.UpdateBatchSize);
        }
    }

    private void ResetChartView()
    {
        this.HighlightStep(0, 1);
    }

    private void QueueChartRedraw()
    {
        Dispatcher.BeginInvoke(new Action(SetSearchBoxTags));
    }

    private Task TrackAnalyticsEventAsync(string eventName, object metadata)
    {
        // Returns an already completed task when analytics is off or there are no activity
        // details, so callers can always await the result.
        if (!settings.BasicAnalytics || string.IsNullOrEmpty(this.activityDetails))
        {
            return Task.CompletedTask;
        }

        return ApiClient.SendEventAsync(activityDetails, eventName, null, null, metadata, default);
    }

    private void OnSettingsPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        ScheduleDiagnosticsCheck();
    }

    private void OnRefreshClicked(object sender, RoutedEventArgs e)
    {
        ScheduleDiagnosticsCheck();
    }

    private void OnConnectedStatusUpdate(object sender, EventArgs e)
    {
        if (!isConnected)
        {
            return;
        }
        UpdateUptimeText();

        SidebarConnectionStatusDot.Fill = ThemeBrushes.Success;
    }

    private void OnCardRefresh(object sender, EventArgs e)
    {
        RefreshDownloadServers();
    }

    private void OnConnectionLost(object sender, EventArgs e)
    {
        PopulateServerList();
    }

    private void OnWindowClosed(object sender, EventArgs e)
    {
        // When a connect is still in progress, the shutdown blocks with 2500 as its limit before
        // the DNS state is restored.
        if (TunnelManager.ConnectInProgress)
        {
            TunnelManager.ShutdownBlocking(2500);
        }
        DnsStatus.Restore();
        // Exceptions from cleanup and from disposing the log are swallowed separately, so a
        // failure in one does not stop the other during close.
        try
        {
            ResourceCleanup.Run();
        }
        catch
        {
        }
        try
        {
            analyzerLog?.Dispose();
        }
        catch
        {
        }
    }

    private void RegisterWithApp()
    {
        App.ActivateWindow(this);
    }

    private IReadOnlyList<RouteEntry> GetEngineSnapshot()
    {
        return ServerSnapshot.ToList();
    }

    private bool IsOnline()
    {
        return isConnected;
    }

    private Task<List<GameInfo>> FetchServerDetailsAsync(string id)
    {
        return ApiClient.GetGamesAsync(id, default);
    }

    private Task<List<Application2>> FetchRelayListAsync(string id)
    {
        return ApiClient.GetApplicationsAsync(id, default);
    }

    private Task<List<Application2>> FetchPeerListAsync(string id)
    {
        return ApiClient.GetApplicationsAsync(id, default);
    }

    private Task<List<RouteEntry>> FetchEngineListAsync(string id)
    {
        return ApiClient.GetServerListAsync(id, default);
    }

    /// <summary>
    /// Cleared in ChooseEngine's finally block after the engine dialog closes.
    /// </summary>
    private bool isAutoLoginEnabled;

    /// <summary>
    /// A record, so two styles with the same four strings compare equal.
    /// </summary>
    private sealed record ChartSeriesStyle(string Label, string Title, string Body, string Key);

    /// <summary>
    /// Steps holds the section's ordered steps. In groupsByKey each array ends with
    /// fallbackChartStyle.
    /// </summary>
    private sealed record GuideSection(string Title, string Subtitle, bool AutoStart, ChartSeriesStyle[] Steps);

    /// <summary>
    /// Passed by ref so the callee reads the caller's Canvas field directly instead of a copied
    /// struct.
    /// </summary>
    private struct CalloutHost
    {
        public Canvas Canvas;
    }

    private struct DialogContentHolder
    {
        public StackPanel Panel;
    }

    private static Brush CreateBrush(byte red, byte green, byte blue)
    {
        var brush = new SolidColorBrush(Color.FromRgb(red, green, blue));
        // A frozen brush cannot be changed and can be used from any thread, which lets it live in
        // a static field.
        brush.Freeze();
        return brush;
    }

    private static Brush CreateScrimBrush()
    {
        var brush = new SolidColorBrush(Color.FromArgb(176, 2, 6, 23));
        brush.Freeze();
        return brush;
    }

    private static ChartSeriesStyle CreateTour(string label, string title, string body, string key) => new(label, title, body, key);

    internal static int? ParseLeadingNumber(string name)
    {
        // Takes the first run of digits anywhere in the name, not only at the start, so "x12y34"
        // gives 12. A null name is treated as empty.
        Match match = Regex.Match(name ?? string.Empty, @"\d+");
        // Returns null when there are no digits or when the digits overflow int. For example,
        // "99999999999" fails TryParse.
        return match.Success && int.TryParse(match.Value, out int number) ? number : null;
    }

    /// <summary>
    /// First turns each run of digits, '#', '_' and '-' into one space, then collapses repeated
    /// whitespace and trims the ends.
    /// </summary>
    private static string NormalizeText(string name) => Regex.Replace(Regex.Replace(name ?? string.Empty, @"[\d#_\-]+", " "), @"\s+", " ").Trim();

    private void RefreshServers() => HandleOverlayAction();

    private void OnUptimeTick()
    {
        // The pattern match copies bandwidthHistory into session only when it is non-null, so the
        // uptime uses one session's start time.
        if (SolvotecOnConnectedPage && bandwidthHistory is { } session)
        {
            ConnectedUptimeText.Text = FormatDuration(DateTime.UtcNow - session.startedUtc);
        }
    }

    /// <summary>
    /// The steps run in a fixed order: sample totals, start app resolution once, save history once,
    /// notify, then refresh the visible views.
    /// </summary>
    private void OnMonitorTick()
    {
        // Reads the field once so the whole tick works on one session even if the field is
        // replaced meanwhile.
        TrafficSession session = bandwidthHistory;
        if (!discordConnected || session == null)
        {
            return;
        }

        SampleTrafficTotals();
        // isWarm makes ResolveAppsAsync start only once per session. The task is discarded, so the
        // tick does not wait for it.
        if (!session.isWarm)
        {
            session.isWarm = true;
            _ = ResolveAppsAsync(session, GetPlexaKeys());
        }
        // The save starts at most once per session, and only when at least one minute has passed
        // since LastRefreshTime. Setting the flag before starting the save stops later ticks from
        // starting it again.
        if (!session.isConnected && DateTime.UtcNow - LastRefreshTime >= TimeSpan.FromMinutes(1))
        {
            LastRefreshTime = DateTime.UtcNow;
            session.isConnected = true;
            _ = SaveTrafficHistoryAsync(session);
        }
        onCompleted?.Invoke();
        if (SolvotecOnConnectedPage)
        {
            RefreshConnectedView();
            // The traffic list is rebuilt only while its overlay is visible, so hidden overlays do
            // no extra work.
            if (TrafficStatusOverlay.Visibility == Visibility.Visible)
            {
                UpdateTrafficList();
            }
        }
    }
}
