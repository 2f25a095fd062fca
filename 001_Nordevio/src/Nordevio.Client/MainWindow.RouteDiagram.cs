/*
 * Builds the main window's overlay cards and drives the connected-session page. BuildRouteDiagram
 * draws one dashed curve per route hop, with a dot animated along each curve. ShowActionDialog
 * shows a confirmation card whose accept button runs a caller-supplied action. Both cards replace
 * whatever overlayHost holds and make it visible, and HideOverlay collapses and empties it. When
 * discordConnected and bandwidthHistory are both set, ShowConnectedPage fills the connected page
 * from bandwidthHistory and ServerRecordsByName; otherwise ReloadAsync awaits WatchTrafficAsync
 * and then picks the connected page or the home page.
 */
using ApiModels;
using ApiClient;
using App.Applications;
using Resources;
using global::System.Runtime.CompilerServices;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Media;
using global::System.Windows.Media.Animation;
using global::System.Windows.Shapes;
using Path = global::System.Windows.Shapes.Path;

namespace Nordevio.Client;

public partial class MainWindow
{
    /// <summary>
    /// True only while discordConnected is set, isConnected is not, and the connected page is the
    /// visible one.
    /// </summary>
    private bool SolvotecOnConnectedPage => discordConnected && !isConnected && ConnectedPage.Visibility == Visibility.Visible;

    /// <summary>
    /// Does nothing without an overlay host. Every hop gets a row, a curve, a callout and a dot;
    /// the mesh, server and disconnect callouts are added once after the loop, so they still appear
    /// when routeHops is empty.
    /// </summary>
    private void BuildRouteDiagram(string serverRegion, IReadOnlyList<string> routeHops)
    {
        if (overlayHost is null) return;
        const double topologyWidth = 820;
        var topPadding = 70;
        var rowHeight = 70;
        // Height is 70 + 70 * max(count, 1): three hops give 280, and zero hops still give 140 so
        // the fixed callouts have room.
        var svgHeight = topPadding + rowHeight * Math.Max(routeHops.Count, 1);
        CalloutHost host;
        host.Canvas = new Canvas
        {
            Width = topologyWidth,
            Height = svgHeight,
            ClipToBounds = false
        };
        // The three fixed points share the vertical centre (140 for three hops), at x = 70, 540
        // and 750 on the 820-wide canvas.
        var centerY = host.Canvas.Height / 2;
        var meshPoint = new Point(70, centerY);
        var serverPoint = new Point(topologyWidth - 280, centerY);
        var disconnectPoint = new Point(topologyWidth - 70, centerY);
        var nodeBrushes = new Brush[]
        {
            ThemeBrushes.AccentBright,
            SecondaryBrush,
            PrimaryBrush
        };
        var animationsEnabled = SystemParameters.ClientAreaAnimation;
        for (var i = 0; i < routeHops.Count; i++)
        {
            // Hop nodes sit at x = 350 and y = 60 + 70 * i, so three hops land at 60, 130 and 200.
            var nodeY = 50 + (rowHeight * i) + 10;
            var nodePoint = new Point(topologyWidth / 2 - 60, nodeY);
            // Brushes repeat every three hops, so the fourth hop reuses the first colour.
            var nodeBrush = nodeBrushes[i % nodeBrushes.Length];
            // The path text is built from a format filled with the mesh, hop, server and
            // disconnect coordinates in that order. Formatting uses the invariant culture so
            // decimals keep a '.' that Geometry.Parse accepts whatever the user's culture is.
            var geom = Geometry.Parse(
                                                     System.FormattableString.Invariant(FormattableStringFactory.Create(StringTable.RouteCurvePathFormat(), meshPoint.X, meshPoint.Y, nodePoint.X, nodePoint.Y, serverPoint.X, serverPoint.Y, disconnectPoint.X, disconnectPoint.Y)));
            host.Canvas.Children.Add(new Path
            {
                Data = geom,
                Stroke = nodeBrush,
                StrokeThickness = 1.6,
                Opacity = 0.45,
                StrokeDashArray = new DoubleCollection { 3, 3 }
            });
            // CalloutHost is a struct (a bare local whose field is assigned), so it is passed by
            // ref for ShowCalloutAt to work on this same instance rather than a copy.
            ShowCalloutAt(nodePoint, routeHops[i], StringTable.TextAt17196(), PrimaryBrush, false, ref host);
            var dot = new Ellipse { Width = 9, Height = 9, Fill = nodeBrush };
            // Offsetting by half the 9px size centres the dot on the point the transform moves it
            // to. The transform starts at the mesh point, and z-index 10 draws the dot above the
            // dashed curves.
            Canvas.SetLeft(dot, -4.5); Canvas.SetTop(dot, -4.5);
            Panel.SetZIndex(dot, 10);
            var transform = new TranslateTransform(meshPoint.X, meshPoint.Y);
            dot.RenderTransform = transform;
            host.Canvas.Children.Add(dot);
            // Dots move only when the system client-area animation setting is on; otherwise each
            // stays at the mesh point.
            if (animationsEnabled)
            {
            var flattened = geom.GetFlattenedPathGeometry();
            // X and Y are animated separately from the same flattened path with identical timing,
            // so they stay in step. Each loop lasts 2.6 s and repeats forever; starts are
            // staggered by 450 ms per hop, so the third hop (i = 2) starts at 900 ms.
            foreach (var (d, s) in new[] { (TranslateTransform.XProperty, PathAnimationSource.X), (TranslateTransform.YProperty, PathAnimationSource.Y) })
                transform.BeginAnimation(d, new DoubleAnimationUsingPath
                { PathGeometry = flattened, Source = s, Duration = TimeSpan.FromSeconds(2.6), BeginTime = TimeSpan.FromMilliseconds(i * 450), RepeatBehavior = RepeatBehavior.Forever });
            }
        }
        ShowCalloutAt(meshPoint, StringTable.TextAt20602(), StringTable.TextAt17086(), SecondaryBrush, false, ref host);
        ShowCalloutAt(serverPoint, serverRegion, StringTable.TextAt17305(), ThemeBrushes.Success, true, ref host);
        ShowCalloutAt(disconnectPoint, StringTable.TextAt20625(), StringTable.TextAt17562(), dangerBrush, true, ref host);
        var panel = new StackPanel { Margin = new Thickness(22) };
        var header = new Grid();
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        header.Children.Add(CreateText(StringTable.RouteDiagramTitle(), 17, true, null, false));
        var closeBtn = CreateIconButton(StringTable.TextAt9679(), StringTable.CloseIconGlyph(), HideOverlay, 32, null);
        closeBtn.Margin = new Thickness(0);
        Grid.SetColumn(closeBtn, 1);
        header.Children.Add(closeBtn);
        panel.Children.Add(header);
        var desc = CreateText(StringTable.RouteDiagramDescription(), 12, false, ThemeBrushes.Muted, true);
        desc.Margin = new Thickness(0, 2, 0, 12);
        panel.Children.Add(desc);
        // DownOnly lets the Viewbox shrink the fixed 820-wide canvas to fit a narrow window but
        // never enlarge it.
        panel.Children.Add(new Viewbox
        {
            Child = host.Canvas,
            StretchDirection = StretchDirection.DownOnly,
            Stretch = Stretch.Uniform
        });
        var card = CreateCard(panel, 4);
        card.MaxWidth = 900;
        card.VerticalAlignment = VerticalAlignment.Center;
        card.HorizontalAlignment = HorizontalAlignment.Center;
        card.Margin = new Thickness(24);
        // Clearing first keeps one card at a time, so any dialog already showing is replaced.
        overlayHost.Children.Clear();
        overlayHost.Children.Add(card);
        overlayHost.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Lays out the icon glyph given by label, tinted with brush, then the caption in bold 12pt
    /// text, with a 7px gap between them.
    /// </summary>
    private static UIElement CreateLabeledValue(string caption, string label, Brush brush)
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal };
        var icon = CreateIcon(label, brush, 16);
        icon.Margin = new Thickness(0, 0, 7, 0);
        panel.Children.Add(icon);
        panel.Children.Add(CreateText(caption, 12, true, null, false));
        return panel;
    }

    /// <summary>
    /// Without an overlay host, onAccept runs immediately with no confirmation. The close icon and
    /// the decline button both call HideOverlay. The accept button is handed onAccept itself, so
    /// whether the card closes on accept depends on that action.
    /// </summary>
    private void ShowActionDialog(Action onAccept)
    {
        if (overlayHost is null) { onAccept(); return; }
        var panel = new StackPanel { Margin = new Thickness(24) };
        // DialogContentHolder is filled through ref by AddStatusRow, so all three rows land in the
        // same holder.Panel, which is then wrapped in a card.
        DialogContentHolder holder;
        var headerRow = new Grid();
        headerRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        headerRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        headerRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        var iconBadge = new Border
        {
            Width = 42, Height = 42,
            CornerRadius = new CornerRadius(12),
            Margin = new Thickness(0, 0, 14, 0),
            Background = WithAlpha(ThemeBrushes.Warning, 38),
            BorderBrush = WithAlpha(ThemeBrushes.Warning, 119),
            BorderThickness = new Thickness(1),
            Child = CenterElement(CreateIcon(StringTable.WarningIconGlyph(), ThemeBrushes.Warning, 22))
        };
        headerRow.Children.Add(iconBadge);
        var titleStack = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        titleStack.Children.Add(CreateSectionLabel(StringTable.RouteDialogCaption()));
        var title = CreateText(StringTable.RouteDialogTitle(), 17, true, null, false);
        title.Margin = new Thickness(0, 2, 0, 0);
        titleStack.Children.Add(title);
        Grid.SetColumn(titleStack, 1);
        headerRow.Children.Add(titleStack);
        var cancelBtn = CreateIconButton(StringTable.TextAt9679(), StringTable.CloseIconGlyph(), HideOverlay, 30, null);
        cancelBtn.Margin = new Thickness(0);
        Grid.SetColumn(cancelBtn, 2);
        headerRow.Children.Add(cancelBtn);
        panel.Children.Add(headerRow);
        var desc = CreateText(StringTable.RouteDialogDescription(), 12.5, false, ThemeBrushes.Muted, true);
        desc.Margin = new Thickness(0, 14, 0, 14);
        panel.Children.Add(desc);
        holder.Panel = new StackPanel();
        AddStatusRow(StringTable.RouteStepFirst(), ThemeBrushes.AccentBright, false, ref holder);
        AddStatusRow(StringTable.RouteStepSecond(), SecondaryBrush, false, ref holder);
        // Only this third row passes true to AddStatusRow; the first two pass false.
        AddStatusRow(StringTable.RouteStepThird(), PrimaryBrush, true, ref holder);
        panel.Children.Add(CreateCard(holder.Panel, 16));
        var flowGrid = new Grid { Margin = new Thickness(0, 14, 0, 0) };
        flowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        flowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        var flowText = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        flowText.Children.Add(CreateText(StringTable.RouteSummaryTitle(), 12.5, true, null, false));
        var flowDesc = CreateText(StringTable.RouteSummaryDescription(), 11.5, false, ThemeBrushes.Muted, false);
        flowDesc.Margin = new Thickness(0, 2, 0, 0);
        flowText.Children.Add(flowDesc);
        flowGrid.Children.Add(flowText);
        var lockBadge = new Border
        {
            Background = WithAlpha(ThemeBrushes.Warning, 28),
            BorderBrush = WithAlpha(ThemeBrushes.Warning, 102),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(14, 6, 14, 6),
            VerticalAlignment = VerticalAlignment.Center,
            Child = CreateText(StringTable.RouteRequiredBadge(), 18, true, ThemeBrushes.Warning, false)
        };
        Grid.SetColumn(lockBadge, 1);
        flowGrid.Children.Add(lockBadge);
        panel.Children.Add(flowGrid);
        var actionButtons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 20, 0, 0)
        };
        // The decline button is the one given the success brush, and the accept button is placed
        // after it on the right.
        var cancelLabel = CreateButton(StringTable.DeclineButtonText(), StringTable.TextAt21581(), HideOverlay, ThemeBrushes.Success, true, 150, 40);
        var acceptLabel = CreateButton(StringTable.AcceptButtonText(), StringTable.AcceptButtonIcon(), onAccept, secondaryBrush, false, 150, 40);
        acceptLabel.Margin = new Thickness(0);
        actionButtons.Children.Add(cancelLabel);
        actionButtons.Children.Add(acceptLabel);
        panel.Children.Add(actionButtons);
        var card = CreateCard(panel, 2);
        card.Width = 480;
        card.MaxWidth = 540;
        card.VerticalAlignment = VerticalAlignment.Center;
        card.HorizontalAlignment = HorizontalAlignment.Center;
        card.Margin = new Thickness(24);
        card.BorderBrush = WithAlpha(ThemeBrushes.Warning, 102);
        overlayHost.Children.Clear();
        overlayHost.Children.Add(card);
        overlayHost.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Collapsing and clearing together also removes the card's elements from the visual tree, so
    /// the next overlay starts empty.
    /// </summary>
    private void HideOverlay()
    {
        if (overlayHost is null) return;
        overlayHost.Visibility = Visibility.Collapsed;
        overlayHost.Children.Clear();
    }

    /// <summary>
    /// Returns the number already held by key. Otherwise it gives key the smallest positive number
    /// no other key holds: with values {1, 2, 4} a new key gets 3. The lock on the dictionary
    /// serializes concurrent callers. ContainsValue scans every entry, so each new assignment is
    /// linear in the number of keys.
    /// </summary>
    private int GetOrAssignNumber(string key)
    {
        lock (AttemptCountByKey)
        {
            if (AttemptCountByKey.TryGetValue(key, out var existingIndex)) return existingIndex;
            var index = 1;
            while (AttemptCountByKey.ContainsValue(index)) index++;
            AttemptCountByKey[key] = index;
            return index;
        }
    }

    /// <summary>
    /// Ids starting with the application prefix (case-insensitive) are matched against AppEntries
    /// by application id; any other id is matched against DownloadSnapshot by server id. Site
    /// domains of all matches are flattened into one list, which is empty when nothing matches.
    /// </summary>
    private IReadOnlyList<string> SearchEntries(string id)
    {
        var filter = new EntryFilter();
        filter.ExpectedId = id;
        if (filter.ExpectedId.StartsWith(StringTable.ApplicationIdPrefix(), StringComparison.OrdinalIgnoreCase))
            return AppEntries.Where(filter.MatchesApplicationId).SelectMany<Application2, string>(DelegateCache2.Instance.SelectSiteDomains).ToList();
        return DownloadSnapshot.Where(filter.MatchesServerId).SelectMany<GameInfo, string>(DelegateCache2.Instance.SelectSiteDomainsOfServer).ToList();
    }

    /// <summary>
    /// Returns routeHops unchanged; region is not used.
    /// </summary>
    private IReadOnlyList<string> PassThroughList(string region, IReadOnlyList<string> routeHops)
        => routeHops;

    /// <summary>
    /// Target labels are ordered by the PassThroughString key and joined. Exit labels are
    /// de-duplicated: a single exit shows its label, while any other count, zero included, shows
    /// the number followed by a suffix. All three detail lines are then hidden.
    /// </summary>
    private void ShowSummaryStatus()
    {
        var routes = string.Join(StringTable.TextAt20504(), ServerRecordsByName.Values.Select(DelegateCache2.Instance.SelectTargetLabel).OrderBy(DelegateCache2.Instance.PassThroughString));
        var exits = ServerRecordsByName.Values.Select(DelegateCache2.Instance.SelectExitLabel).Distinct().ToList();
        SetConnectionStatus(StringTable.TextAt12791(), ThemePalette.SuccessHex, StringTable.SummaryRoutesPrefix() + routes + StringTable.SummaryExitsSeparator() + (exits.Count == 1 ? exits[0] : exits.Count.ToString() + StringTable.TextAt13026()));
        SetStatusDetails(null, null, null);
    }

    /// <summary>
    /// bandwidthHistory is read once into a local, so the null check and the rows use the same
    /// session. Rows are ordered by SumTraffic, largest first, and the empty text shows when there
    /// is no session or no rows.
    /// </summary>
    private void UpdateTrafficList()
    {
        var snapshot = bandwidthHistory;
        if (snapshot is null) { TrafficStatusList.ItemsSource = null; TrafficStatusEmptyText.Text = StringTable.TrafficEmptyText(); TrafficStatusEmptyText.Visibility = Visibility.Visible; return; }
        var rows = snapshot.appStats.OrderByDescending(DelegateCache2.Instance.SumTraffic).Select(CreateTrafficRow).ToList();
        TrafficStatusList.ItemsSource = rows;
        TrafficStatusEmptyText.Text = StringTable.TrafficEmptyText();
        TrafficStatusEmptyText.Visibility = rows.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    private void SetBrowseButtonText(string value)
    {
        try
        {
            // Applying the template first lets FindName locate the named text part even before the
            // button has rendered. Any exception is swallowed, leaving the text unchanged.
            ConnectedBrowseButton.ApplyTemplate();
            if (ConnectedBrowseButton.Template?.FindName(StringTable.BrowseButtonTextPart(), ConnectedBrowseButton) is global::System.Windows.Controls.TextBlock text) text.Text = value;
        }
        catch { }
    }

    /// <summary>
    /// Shows the connected page directly when a session is already known; otherwise it reloads
    /// state first.
    /// </summary>
    private void OnRefreshRequested()
    {
        if (discordConnected && bandwidthHistory != null)
        {
            ShowConnectedPage();
            return;
        }
        ReloadAsync();
    }

    /// <summary>
    /// Without a session it falls back to ReloadAsync. ReloadAsync calls back here only when both
    /// conditions hold, so the two methods cannot bounce between each other.
    /// </summary>
    private void ShowConnectedPage()
    {
        if (bandwidthHistory == null || !discordConnected)
        {
            ReloadAsync();
            return;
        }
        SecondaryToken = StringTable.EmptyTextAt9382();
        isDownloadMode = false;
        isConnectButtonActive = false;
        // connectedSince is taken from the session start, so uptime counts from when the session
        // began rather than from when the page was shown.
        connectedSince = bandwidthHistory.startedUtc;
        HomePage.Visibility = Visibility.Collapsed;
        ServerPage.Visibility = Visibility.Collapsed;
        ConnectingPage.Visibility = Visibility.Collapsed;
        DownloadPage.Visibility = Visibility.Collapsed;
        DownloadConnectedPage.Visibility = Visibility.Collapsed;
        ConsoleRoutePage.Visibility = Visibility.Collapsed;
        DnsPage.Visibility = Visibility.Collapsed;
        VlanPage.Visibility = Visibility.Collapsed;
        // Every other page is collapsed first, so the connected page is the only one visible.
        ConnectedPage.Visibility = Visibility.Visible;
        SetBrowseButtonText(StringTable.BrowseButtonLabel());
        ConnectedHeroBannerBorder.Background = ThemeBrushes.Panel;
        RefreshConnectedView();
        RefreshGraphs();
        SelectNavButton(HomeNavButton);
    }

    /// <summary>
    /// A null value hides its text line; any non-null value, even an empty string, shows it.
    /// </summary>
    private void SetStatusDetails(string? routeHealth, string? internetHealth, string? tunnelHealth)
    {
        foreach (var (text, value) in new[] { (ConnectedGameRouteHealthText, routeHealth), (ConnectedInternetHealthText, internetHealth), (ConnectedTunnelHealthText, tunnelHealth) })
        {
            text.Text = value ?? string.Empty;
            text.Visibility = value == null ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    /// <summary>
    /// Being async void, it returns to its caller at the first await. The page is chosen from
    /// discordConnected and bandwidthHistory as they stand after WatchTrafficAsync completes.
    /// </summary>
    private async void ReloadAsync()
    {
        await WatchTrafficAsync();
        if (discordConnected && bandwidthHistory != null)
            ShowConnectedPage();
        else
            ShowHomeAndRefresh();
    }

    /// <summary>
    /// Does nothing without a session. With no targets, the game and server texts keep their
    /// previous values. The image comes from the first target only, and exit labels are
    /// de-duplicated before joining.
    /// </summary>
    private void RefreshConnectedView()
    {
        var session = bandwidthHistory;
        if (session is null) return;
        var targets = ServerRecordsByName.Values.ToList();
        if (targets.Count > 0)
        {
            ConnectedGameNameText.Text = string.Join(StringTable.TextAt20504(), targets.Select(DelegateCache2.Instance.SelectTargetLabel));
            ConnectedGameImage.Source = FindItemByKey(targets[0].TargetKey)?.Icon;
            ConnectedServerNameText.Text = string.Join(StringTable.TextAt20504(), targets.Select(DelegateCache2.Instance.SelectExitLabel).Distinct());
        }
        // Current rates come from the newest sample; both show zero when the session has no
        // samples yet.
        var (down, up) = session.samples.Count > 0 ? session.samples[^1] : (0d, 0d);
        ConnectedDownloadText.Text = FormatBitsPerSecond(down);
        ConnectedUploadText.Text = FormatBitsPerSecond(up);
        ConnectedTotalDownloadText.Text = FormatByteCount(session.lastDownBytes);
        ConnectedTotalUploadText.Text = FormatByteCount(session.lastUpBytes);
        ConnectedUptimeText.Text = FormatDuration(DateTime.UtcNow - session.startedUtc);
    }
}
