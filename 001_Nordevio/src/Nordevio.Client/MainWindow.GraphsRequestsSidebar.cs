/*
 * Draws the latency graphs, uptime text, quality message and connection progress ring, and handles
 * page switching, process-name requests, the notification panel and the sidebar on the main
 * window. RefreshGraphs computes one shared vertical scale and hands it to SetGraphLabels and
 * BuildPolylinePoints for both the connected and download canvases. Page handlers share the
 * isConnected, isDownloadMode and isConnectButtonActive flags, and each hides a set of pages
 * before showing one. SubmitGameAppRequestAsync parses names, asks for confirmation, stops an
 * active connection through DisconnectIfNeededAsync, stores the names locally and only then posts
 * them. The sidebar is driven by IsFirstRun, which ApplySidebarLayout reads to pick the collapsed
 * or expanded width.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using ApiClient;
using ApiModels;
using App.Multimedia;
using Resources;

namespace Nordevio.Client;

public partial class MainWindow
{
    /// <summary>
    /// Redraws both graph canvases with one scale from ComputeGraphMaxValue, so the two sets of
    /// axis labels always match. Before layout has run, ActualWidth and ActualHeight are 0, so
    /// sizes of 10 or less fall back to 360 by 132.
    /// </summary>
    private void RefreshGraphs()
    {
        var width = ConnectedGraphCanvas.ActualWidth > 10 ? ConnectedGraphCanvas.ActualWidth : 360;
        var height = ConnectedGraphCanvas.ActualHeight > 10 ? ConnectedGraphCanvas.ActualHeight : 132;
        var maxValue = ComputeGraphMaxValue();

        SetGraphLabels(ConnectedGraphYTopText, ConnectedGraphYUpperText, ConnectedGraphYMiddleText, ConnectedGraphYLowerText, ConnectedGraphYBottomText, maxValue);
        ConnectedPingPolyline.Points = BuildPolylinePoints(CpuSamples, width, height, maxValue);
        ConnectedLossPolyline.Points = BuildPolylinePoints(MemorySamples, width, height, maxValue);
        ConnectedJitterPolyline.Points = BuildPolylinePoints(NetworkSamples, width, height, maxValue);

        // The download canvas falls back to the first canvas's size rather than the fixed
        // defaults, so both graphs share a shape until the download canvas is measured.
        var downloadWidth = DownloadConnectedGraphCanvas.ActualWidth > 10 ? DownloadConnectedGraphCanvas.ActualWidth : width;
        var downloadHeight = DownloadConnectedGraphCanvas.ActualHeight > 10 ? DownloadConnectedGraphCanvas.ActualHeight : height;
        SetGraphLabels(DownloadConnectedGraphYTopText, DownloadConnectedGraphYUpperText, DownloadConnectedGraphYMiddleText, DownloadConnectedGraphYLowerText, DownloadConnectedGraphYBottomText, maxValue);
        DownloadConnectedPingPolyline.Points = BuildPolylinePoints(CpuSamples, downloadWidth, downloadHeight, maxValue);
        DownloadConnectedLossPolyline.Points = BuildPolylinePoints(MemorySamples, downloadWidth, downloadHeight, maxValue);
        DownloadConnectedJitterPolyline.Points = BuildPolylinePoints(NetworkSamples, downloadWidth, downloadHeight, maxValue);
    }

    /// <summary>
    /// Takes the largest sample from all three series, raises it to at least 100 and rounds it up
    /// to a multiple of 50. A peak of 137 gives 137 / 50 = 2.74, ceiling 3, so 150; a peak of 40
    /// gives 100. Empty series count as 0 because LINQ Max throws on an empty sequence.
    /// </summary>
    private double ComputeGraphMaxValue()
    {
        var pingAndLossMax = Math.Max(CpuSamples.Count == 0 ? 0 : CpuSamples.Max(), MemorySamples.Count == 0 ? 0 : MemorySamples.Max());
        var observed = Math.Max(pingAndLossMax, NetworkSamples.Count == 0 ? 0 : NetworkSamples.Max());
        observed = Math.Max(100, observed);
        return Math.Max(100, Math.Ceiling(observed / 50) * 50);
    }

    /// <summary>
    /// Labels are the quarter steps of the scale, formatted with no decimals. A scale of 200 gives
    /// 200, 150, 100, 50 and 0.
    /// </summary>
    private static void SetGraphLabels(TextBlock top, TextBlock upper, TextBlock middle, TextBlock lower, TextBlock bottom, double maxValue)
    {
        top.Text = $"{maxValue:0}ms";
        upper.Text = $"{maxValue * 0.75:0}ms";
        middle.Text = $"{maxValue * 0.5:0}ms";
        lower.Text = $"{maxValue * 0.25:0}ms";
        bottom.Text = "0ms";
    }

    /// <summary>
    /// Maps samples to canvas points, with x spread evenly across the width and y inverted because
    /// canvas y grows downward. Each value is divided by the larger of maxValue and 1.2 times this
    /// series' own peak. A series peaking at 137 against a scale of 150 is therefore scaled to
    /// 164.4 and peaks at about 83% of the height.
    /// </summary>
    private static PointCollection BuildPolylinePoints(IEnumerable<double> history, double width, double height, double maxValue)
    {
        // The input is copied once into a list so the code can read Count and Max and index into
        // it.
        var values = history.ToList();
        var points = new PointCollection();
        if (values.Count == 0) return points;
        var visualMax = Math.Max(maxValue, values.Max() * 1.2);
        // Leaves an 8-pixel margin at the top and bottom. A height of 132 gives 116 usable pixels,
        // so y runs from 8 at the top value to 124 at zero, and the Max keeps this at 1 or more on
        // tiny canvases.
        var usable = Math.Max(1, height - 8 - 8);
        // With five samples on a width of 360, spacing is 90, so x is 0, 90, 180, 270 and 360. A
        // single sample gets spacing 0 to avoid dividing by zero.
        var spacing = values.Count <= 1 ? 0 : width / (values.Count - 1);
        for (var i = 0; i < values.Count; i++)
        {
            var x = i * spacing;
            // The clamp keeps negative values on the bottom line. It also bounds any value above
            // visualMax.
            var normalized = Math.Clamp(values[i] / visualMax, 0, 1);
            var y = 8 + (1 - normalized) * usable;
            points.Add(new Point(x, y));
        }
        // A polyline with one point draws nothing. A second point at the same height, at x = 40 or
        // the width if smaller, draws a short flat stub.
        if (points.Count == 1)
        {
            points.Add(new Point(Math.Min(width, 40), points[0].Y));
        }
        return points;
    }

    /// <summary>
    /// Shows a placeholder on both pages unless the connection is up and a start time is set. The
    /// same text is then copied to the download page.
    /// </summary>
    private void UpdateUptimeText()
    {
        if (!isConnected || !connectedSince.HasValue)
        {
            ConnectedUptimeText.Text = "--:--:--";
            DownloadConnectedUptimeText.Text = "--:--:--";
            return;
        }

        // The difference is taken from UtcNow, so connectedSince must be stored in UTC for the
        // result to be correct.
        var uptime = DateTime.UtcNow - connectedSince.Value;
        // Hours come from TotalHours, so they keep counting past a day instead of wrapping. For
        // example, 26 hours 5 minutes 9 seconds shows as 26:05:09.
        ConnectedUptimeText.Text = $"{(int)uptime.TotalHours:00}:{uptime.Minutes:00}:{uptime.Seconds:00}";
        DownloadConnectedUptimeText.Text = ConnectedUptimeText.Text;
    }

    /// <summary>
    /// Checks the bands from worst to best and returns the first match, and any one metric past its
    /// limit is enough. Ping 60, loss 3 and jitter 5 fall in the second band because loss is 2 or
    /// more. Loss plays no part in the third band.
    /// </summary>
    private static string GetQualityLabel(double avgPingMs, double lossPercent, double jitterMs)
    {
        if (lossPercent >= 5 || avgPingMs >= 130 || jitterMs >= 30)
        {
            return "Connection is choppy right now. If you have another saved route, switch over.";
        }

        if (lossPercent >= 2 || avgPingMs >= 90 || jitterMs >= 18)
        {
            return "Connection usable but shaky. Watch these graphs while you play.";
        }

        if (avgPingMs >= 70 || jitterMs >= 10)
        {
            return "Connection is OK. Maybe another server will feel a bit steadier.";
        }

        return "Connection looks good. Keep these numbers handy for your next adjustments.";
    }

    /// <summary>
    /// Clamps the percent, stores it in connectProgress, then updates the text, the ring and the
    /// four step labels. Steps before stepIndex get a check mark, the step equal to it is
    /// highlighted, and later steps are muted. For example, stepIndex 2 checks Prepare and Server,
    /// highlights Boost and mutes Finish. A stepIndex of 4 or more checks all four, and a negative
    /// one mutes all four.
    /// </summary>
    private void SetConnectProgress(int percent, string stage, int stepIndex)
    {
        percent = Math.Clamp(percent, 0, 100);
        connectProgress = percent;
        ConnectProgressText.Text = $"{percent}%";
        ConnectStageText.Text = stage;
        SetProgressArc(percent);

        var activeSoftBrush = ThemeBrushes.AccentBright;
        var activeTextBrush = ThemeBrushes.Text;
        var mutedBrush = ThemeBrushes.Muted;

        // The labels and texts arrays are indexed together, so they must keep the same length and
        // order.
        var labels = new[]
        {
            ConnectStepPrepareText,
            ConnectStepServerText,
            ConnectStepOptimizeText,
            ConnectStepFinalizeText
        };

        var texts = new[]
        {
            Localizer.TranslateText("Prepare"),
            Localizer.TranslateText("Server"),
            Localizer.TranslateText("Boost"),
            Localizer.TranslateText("Finish")
        };

        for (var i = 0; i < labels.Length; i++)
        {
            if (i < stepIndex)
            {
                labels[i].Text = $"✓ {texts[i]}";
                labels[i].Foreground = activeTextBrush;
            }
            else if (i == stepIndex && stepIndex < 4)
            {
                labels[i].Text = $"● {texts[i]}";
                labels[i].Foreground = activeSoftBrush;
            }
            else
            {
                labels[i].Text = $"○ {texts[i]}";
                labels[i].Foreground = mutedBrush;
            }
        }
    }

    /// <summary>
    /// Draws the progress ring as an open clockwise arc from the top of a circle centred at (93,
    /// 93) with radius 89. (93, 4) is the top of that circle. It returns early when the named path
    /// element is not yet available.
    /// </summary>
    private void SetProgressArc(double percent)
    {
        if (ConnectProgressArc is null) return;

        percent = Math.Clamp(percent, 0, 100);
        // At zero or below, the ring is cleared instead of drawing a zero-length arc.
        if (percent <= 0)
        {
            ConnectProgressArc.Data = Geometry.Empty;
            return;
        }

        var center = new Point(93, 4);
        var radius = 89.0;
        var angle = percent / 100.0 * 360.0;
        // An arc whose end point equals its start draws nothing, so a full ring stops just short
        // of 360 degrees.
        if (percent >= 100) angle = 359.999;

        // Subtracting 90 degrees moves the start from the 3 o'clock position used by trigonometry
        // to 12 o'clock. Because canvas y points down, larger angles run clockwise. At 25% the
        // angle is 90, rad is 0, and the end point is (182, 93) on the right side.
        var rad = (angle - 90.0) * Math.PI / 180.0;
        var endX = 93 + radius * Math.Cos(rad);
        var endY = 93 + radius * Math.Sin(rad);

        var figure = new PathFigure
        {
            StartPoint = center,
            IsClosed = false,
            IsFilled = false
        };

        figure.Segments.Add(new ArcSegment
        {
            Point = new Point(endX, endY),
            Size = new Size(radius, radius),
            SweepDirection = SweepDirection.Clockwise,
            IsLargeArc = angle > 180
        });

        var geometry = new PathGeometry();
        geometry.Figures.Add(figure);
        ConnectProgressArc.Data = geometry;
    }

    /// <summary>
    /// Creates a report file through HealthLog and shows its path in an information box. Any
    /// exception is logged and replaced by an error box, so the click never throws.
    /// </summary>
    private void ShowAboutDialog(object sender, RoutedEventArgs e)
    {
        try
        {
            var reportPath = HealthLog.CreateReportFile();
            MessageBox.Show(
                StringTable.LoadCachedString742() + reportPath,
                StringTable.LoadCachedString743(),
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.LoadCachedString744(), StringTable.LoadCachedString745(), ex, null, null);
            MessageBox.Show(
                StringTable.LoadCachedString746(),
                StringTable.LoadCachedString747(),
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }

    private async void ContinueToServerButton_Click(object sender, RoutedEventArgs e)
    {
        // Forwards to the Home "show servers" handler with the same sender and arguments.
        HomeShowServersButton_Click(sender, e);
    }

    /// <summary>
    /// Hides every page listed here, clears isConnectButtonActive and shows HomePage. It then
    /// restores the last game and refreshes the app counts and continue button.
    /// BackToStep1Button_Click repeats the same page list, so a new page must be added to both.
    /// </summary>
    private void ManageAppsButton_Click(object sender, RoutedEventArgs e)
    {
        isConnectButtonActive = false;
        ServerPage.Visibility = Visibility.Collapsed;
        ConnectingPage.Visibility = Visibility.Collapsed;
        ConnectedPage.Visibility = Visibility.Collapsed;
        DownloadPage.Visibility = Visibility.Collapsed;
        DownloadConnectedPage.Visibility = Visibility.Collapsed;
        ConsoleRoutePage.Visibility = Visibility.Collapsed;
        DnsPage.Visibility = Visibility.Collapsed;
        VlanPage.Visibility = Visibility.Collapsed;
        HomePage.Visibility = Visibility.Visible;
        RestoreLastGame();
        UpdateAppCounts();
        UpdateContinueButton();
        SelectNavButton(HomeNavButton);
    }

    /// <summary>
    /// Same page reset as ManageAppsButton_Click, but it refreshes the connect button instead of
    /// the app counts and continue button.
    /// </summary>
    private void BackToStep1Button_Click(object sender, RoutedEventArgs e)
    {
        isConnectButtonActive = false;
        ServerPage.Visibility = Visibility.Collapsed;
        ConnectingPage.Visibility = Visibility.Collapsed;
        ConnectedPage.Visibility = Visibility.Collapsed;
        DownloadPage.Visibility = Visibility.Collapsed;
        DownloadConnectedPage.Visibility = Visibility.Collapsed;
        ConsoleRoutePage.Visibility = Visibility.Collapsed;
        DnsPage.Visibility = Visibility.Collapsed;
        VlanPage.Visibility = Visibility.Collapsed;
        HomePage.Visibility = Visibility.Visible;
        RestoreLastGame();
        UpdateConnectButton();
        SelectNavButton(HomeNavButton);
    }

    /// <summary>
    /// While not connected, it opens the connected page only when discordConnected is set and
    /// IsDiscordEngineSelected returns true. Otherwise it does nothing until isConnected is true.
    /// When connected, it shows ConnectedPage or DownloadConnectedPage depending on isDownloadMode.
    /// </summary>
    private void CurrentConnectionButton_Click(object sender, RoutedEventArgs e)
    {
        if (!isConnected && discordConnected && IsDiscordEngineSelected())
        {
            ShowConnectedPage();
            return;
        }
        if (!isConnected) return;

        isConnectButtonActive = false;
        HomePage.Visibility = Visibility.Collapsed;
        ServerPage.Visibility = Visibility.Collapsed;
        ConnectingPage.Visibility = Visibility.Collapsed;
        RefreshFriendListVisibility(null);
        ConnectedPage.Visibility = isDownloadMode ? Visibility.Collapsed : Visibility.Visible;
        DownloadPage.Visibility = Visibility.Collapsed;
        DownloadConnectedPage.Visibility = isDownloadMode ? Visibility.Visible : Visibility.Collapsed;

        UpdateConnectButton();
        SelectNavButton(HomeNavButton);
    }

    /// <summary>
    /// Accepts names separated by line breaks, commas or semicolons, trims them, drops blanks and
    /// collapses duplicates that differ only in case. It keeps at most 20 names. For example,
    /// "a.exe, A.EXE;b.exe" yields two names, and null yields an empty array.
    /// </summary>
    private static string[] ParseAppList(string? value)
    {
        var text = value ?? string.Empty;
        var split = text.Split(
            new[] { '\r', '\n', ',', ';' },
            StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var distinct = split.Where(v => !string.IsNullOrWhiteSpace(v)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        return distinct.Take(20).ToArray();
    }

    /// <summary>
    /// Reads the type tag, which defaults to "auto", then parses and confirms the names. It stops
    /// an active connection and queues the names locally, then posts them with the inputs disabled.
    /// The finally block re-enables the inputs on every path through the try, including the early
    /// return on a rejected status.
    /// </summary>
    private async Task SubmitGameAppRequestAsync()
    {
        var typeTag = (GameAppRequestTypeCombo.SelectedItem as System.Windows.Controls.ComboBoxItem)?.Tag?.ToString() ?? "auto";
        var inputName = GameAppRequestNameTextBox.Text.Trim();
        var apps = ParseAppList(inputName);

        if (apps.Length == 0)
        {
            MessageBox.Show(
                "Please type at least one process name.",
                "Nordevio",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            return;
        }

        if (apps.Length == 1)
        {
            var confirmed = MessageBox.Show(
                $"Server now checks that route for {EffectiveDisplayName}.\r\n\r\n  {apps[0]}\r\n\r\nType: {typeTag}",
                "Request Process",
                MessageBoxButton.OKCancel,
                MessageBoxImage.Information);
            if (confirmed != MessageBoxResult.OK)
            {
                return;
            }
        }
        else
        {
            // At most ten names are previewed. Thirteen names show ten bullets followed by "... +3
            // more".
            var preview = string.Join(Environment.NewLine, apps.Take(10).Select(app => $"  • {app}"));
            var extra = apps.Length > 10 ? $"{Environment.NewLine}  ... +{apps.Length - 10} more" : string.Empty;
            var reply = MessageBox.Show(
                $"Send {apps.Length} route requests?{Environment.NewLine}{preview}{extra}",
                "Request Process",
                MessageBoxButton.OKCancel,
                MessageBoxImage.Information);
            if (reply != MessageBoxResult.OK)
            {
                return;
            }
        }

        // A connection or running tunnel is stopped before the request is queued and sent.
        if (isConnected || Tunnel.TunnelManager.IsRunning)
        {
            await DisconnectIfNeededAsync();
        }

        // Names are queued locally before the HTTP call, so they stay stored even when the post
        // fails or times out.
        await GameAppRequestStore.EnqueueManyAsync(apps);
        GameAppRequestNameTextBox.Text = string.Empty;
        GameAppRequestNameTextBox.IsEnabled = false;
        RequestGameAppButton.IsEnabled = false;
        try
        {
            // When the shared httpClient field is null, a new client with an 8-second timeout is
            // created for this call.
            var client = httpClient ?? new HttpClient { Timeout = TimeSpan.FromSeconds(8) };
            // The body is JSON with "type" holding the tag and "names" holding the parsed array.
            var req = new HttpRequestMessage(HttpMethod.Post, GameValidationServerContract.RequestGameApp) { Content = JsonContent.Create(new { type = typeTag, names = apps }) };

            // A bearer Authorization header is added only when activityDetails is not blank.
            // Otherwise the request goes out without one.
            var token = activityDetails;
            if (!string.IsNullOrWhiteSpace(token))
            {
                req.Headers.TryAddWithoutValidation("Authorization", $"Bearer {token}");
            }

            var response = await client.SendAsync(req);

            if (!response.IsSuccessStatusCode)
            {
                MessageBox.Show(
                    $"Server did not accept it (HTTP {(int)response.StatusCode}). Please try again later.",
                    "Request failed",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            var joined = string.Join(", ", apps);
            // The notification body falls back to a count once the joined names pass 180
            // characters.
            AddNotification(
                "Request sent",
                $"Sent for server review: {(joined.Length > 180 ? $"{apps.Length} process names" : joined)}");
            // The dialog adds "s" for more than one name. Once the joined text passes 160
            // characters, it lists only the first eight names followed by an ellipsis.
            MessageBox.Show(
                $"Request sent for {apps.Length} process name{(apps.Length == 1 ? "" : "s")}.{(joined.Length > 160 ? $"{Environment.NewLine}{string.Join(", ", apps.Take(8))}…" : $"{Environment.NewLine}{joined}")}",
                "Request saved",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
        catch (TaskCanceledException tce) when (tce.CancellationToken.IsCancellationRequested == false)
        {
            // No cancellation token is passed to SendAsync, so an HttpClient timeout arrives here
            // as a TaskCanceledException whose token was not cancelled.
            MessageBox.Show(
                "Server timed out. Please try again.",
                "Request timed out",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }
        catch
        {
            // Every other exception inside the try, including network errors from SendAsync, ends
            // here with the same warning.
            MessageBox.Show(
                "Can't write the request file. Please move to a read/write location.",
                "Request failed",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }
        finally
        {
            GameAppRequestNameTextBox.IsEnabled = true;
            RequestGameAppButton.IsEnabled = true;
        }
    }

    private void CloseGameAppRequestButton_Click(object sender, RoutedEventArgs e)
    {
        GameAppRequestOverlay.Visibility = Visibility.Collapsed;
    }

    private async void RefreshGameAppRequestsButton_Click(object sender, RoutedEventArgs e)
    {
        await ReloadGameAppRequestsAsync();
    }

    private void GameAppRequestNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        UpdateGameAppSuggestions();
    }

    private void GameAppRequestTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        UpdateGameAppSuggestions();
    }

    /// <summary>
    /// TextChanged and SelectionChanged can fire while the window is still being built, so it
    /// returns until all three named elements exist. Queries that normalize to fewer than two
    /// characters hide the list.
    /// </summary>
    private void UpdateGameAppSuggestions()
    {
        if (GameAppRequestSuggestionsBorder is null ||
            GameAppRequestNameTextBox is null ||
            GameAppRequestTypeCombo is null)
        {
            return;
        }

        var query = GameAppRequestNameTextBox.Text.Trim();
        if (string.IsNullOrWhiteSpace(query) || GameAppRequestStore.NormalizeName(query).Length < 2)
        {
            GameAppRequestSuggestionsBorder.Visibility = Visibility.Collapsed;
            return;
        }

        var typeTag = (GameAppRequestTypeCombo.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "auto";
        var prefersService = string.Equals(typeTag, "service", StringComparison.OrdinalIgnoreCase);
        // Service mode reads the service catalog and gives every entry a use count of 0. Process
        // mode keeps the use counts from the process catalog.
        var suggestions = prefersService
            ? ServerServiceCatalogStore.GetSuggestions(query).Select(x => new { Name = x, UseCount = 0 }).ToArray()
            : ProcessNameCatalogStore.GetSuggestions(query)
                .Select(x => new { x.Name, x.UseCount })
                .ToArray();

        // Service suggestions are all kept, but process suggestions are kept only when requested
        // at least once. The rest are ordered by use count and then by name, and the top five are
        // taken. For example, counts of 7, 3 and 3 put the 7 first and the two 3s in alphabetical
        // order.
        var top = suggestions
            .Where(item => prefersService || item.UseCount > 0)
            .OrderByDescending(item => prefersService || item.UseCount > 0)
            .ThenByDescending(item => item.UseCount)
            .ThenBy(item => item.Name, StringComparer.OrdinalIgnoreCase)
            .Take(5)
            .ToList();
        if (top.Count == 0)
        {
            GameAppRequestSuggestionsBorder.Visibility = Visibility.Collapsed;
            return;
        }

        var sectionTitle = prefersService
            ? "Services"
            : "Processes";
        // In service mode every count is 0, so the header always reads "Check before sending".
        // Process entries always have a count above 0, so their header always reads "already
        // requested".
        var hasLearnedSuggestions = top.Any(item => item.UseCount > 0);
        GameAppRequestSuggestionsHeader.Text = hasLearnedSuggestions
            ? $"{sectionTitle} already requested"
            : "Check before sending";

        GameAppRequestSuggestionsList.ItemsSource = top
            .Select(item => item.UseCount > 0
                ? $"{item.Name} · requested {item.UseCount} times"
                : item.Name)
            .ToList();
        GameAppRequestSuggestionsBorder.Visibility = Visibility.Visible;
    }

    private async void SubmitGameAppRequestButton_Click(object sender, RoutedEventArgs e)
    {
        // The pending-uninstall guard must confirm, with an empty state not accepted, before
        // anything is submitted.
        if (!await PendingUninstallGuard.ConfirmAsync(this, "process requests", emptyOk: false))
            return;

        await SubmitGameAppRequestAsync();
    }

    private async void NotificationsButton_Click(object sender, RoutedEventArgs e)
    {
        // Toggles the panel. Only when it opens does it refresh the session and then the
        // notifications, in that order.
        NotificationCenterPanel.Visibility = NotificationCenterPanel.Visibility == Visibility.Visible
            ? Visibility.Collapsed
            : Visibility.Visible;

        if (NotificationCenterPanel.Visibility == Visibility.Visible)
        {
            await RefreshSessionAsync();
            await RefreshNotificationsAsync();
        }
    }

    private void CloseNotificationsButton_Click(object sender, RoutedEventArgs e)
    {
        NotificationCenterPanel.Visibility = Visibility.Collapsed;
    }

    private void NotificationItemButton_Click(object sender, RoutedEventArgs e)
    {
        // Only buttons whose Tag holds a Notification open a message. Any other sender is ignored.
        if ((sender as Button)?.Tag is not Notification notification)
        {
            return;
        }

        MessageBoxHelper.ShowTitled(notification.Title, notification.Body, this);
    }

    private async void SidebarUserCard_Click(object sender, RoutedEventArgs e)
    {
        // Loads the stored auth state and asks DiscordAuthEntryHandler for an action. If one is
        // returned it runs. Otherwise an account summary is shown, with a placeholder when no
        // username is known.
        var auth = await DiscordGateStore.LoadAsync();
        var action = DiscordAuthEntryHandler.ResolveAction(auth);

        if (action != null)
        {
            await action();
        }
        else
        {
            MessageBoxHelper.ShowTitled(
                Loc.T("account.custom.title"),
                $"{Loc.T("account.username")}: {_discordUsername ?? Loc.T("account.empty")}\n{Loc.T("account.status")}: {Loc.T("connected.verify.status", 200)}",
                this);
        }
    }

    /// <summary>
    /// When IsDiscordEngineSelected is true, it turns off ProxyController and restores and stops
    /// it. If site routing was on, it turns routing off, sets isMonitoringPaused and saves the
    /// settings on a background task that is not awaited.
    /// </summary>
    private void RefreshSiteRoutingState()
    {
        var engineSelected = IsDiscordEngineSelected();
        if (engineSelected)
        {
            ProxyController.Enabled = false;
            ProxyController.RestoreAndStop();
            if (settings.SiteRoutingEnabled)
            {
                settings.SiteRoutingEnabled = false;
                isMonitoringPaused = true;
                _ = Task.Run(SaveSettingsAsync);
            }
        }

        // isRewardsLoaded is held true only while the checkbox is unchecked, and the finally block
        // restores its earlier value even if that step throws.
        var wasSuppressed = isRewardsLoaded;
        isRewardsLoaded = true;
        try
        {
            if (engineSelected)
            {
                SiteRoutingCheckBox.IsChecked = false;
            }
        }
        finally
        {
            isRewardsLoaded = wasSuppressed;
        }

        // With the engine selected, the checkbox is disabled and dimmed to 0.45 opacity, and it
        // gets a tooltip. The proxy notice appears only when the engine is selected and monitoring
        // is paused.
        SiteRoutingCheckBox.IsEnabled = !engineSelected;
        SiteRoutingCheckBox.Opacity = engineSelected ? 0.45 : 1;
        SiteRoutingCheckBox.ToolTip = engineSelected ? StringTable.LoadCachedString751() : null;
        SystemProxyNotice.Visibility = engineSelected && isMonitoringPaused ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Refreshes the routing state first, then shows ConnectedPage or HomePage based on
    /// isConnected. When not connected, it reloads the cached catalog without awaiting it.
    /// </summary>
    private void HomeNavButton_Click(object sender, RoutedEventArgs e)
    {
        RefreshSiteRoutingState();
        if (isConnected)
        {
            ShowOnlyPage(ConnectedPage);
        }
        else
        {
            ShowOnlyPage(HomePage);
        }

        SelectNavButton(HomeNavButton);
        if (!isConnected)
        {
            LoadCachedCatalogAsync(false);
        }
    }

    /// <summary>
    /// Setting IsFirstRun to true means the collapsed layout here. Mouse enter clears it to expand
    /// the sidebar, and mouse leave sets it again.
    /// </summary>
    private void SidebarCollapseButton_Click(object sender, RoutedEventArgs e)
    {
        IsFirstRun = true;
        ApplySidebarLayout();
    }

    private void SidebarPanel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
        IsFirstRun = false;
        ApplySidebarLayout();
    }

    private void SidebarPanel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        IsFirstRun = true;
        ApplySidebarLayout();
    }

    /// <summary>
    /// The column is set to Auto so it follows the panel's animated width. Collapsed is 72 pixels
    /// with the user details hidden, and expanded is 220 pixels.
    /// </summary>
    private void ApplySidebarLayout()
    {
        SidebarColumn.Width = GridLength.Auto;
        SidebarUserDetailsGrid.Visibility = IsFirstRun ? Visibility.Collapsed : Visibility.Visible;
        AnimateSidebarWidth(IsFirstRun ? 72 : 220);
    }

    /// <summary>
    /// Does nothing unless connected. Otherwise it runs the diagnosis, resets the connected state,
    /// stops the tunnel under its lock, checks services and clears presence, all in that order. The
    /// flags are cleared only after every await, so if a step throws, isConnected stays true.
    /// </summary>
    private async Task DisconnectIfNeededAsync()
    {
        if (!isConnected)
        {
            return;
        }

        isClosingToTray = true;
        await RunDiagnosisAsync(false);
        ResetConnectedState();
        await global::Tunnel.TunnelManager.StopTunnelWithLockAsync();
        await CheckServicesAsync();
        await PresenceClient.ClearPresenceAsync();
        isConnected = false;
        isDownloadMode = false;
        isConnectButtonActive = false;
        UpdateConnectButton();
    }

    private void AnimateSidebarWidth(double width)
    {
        var animation = new DoubleAnimation
        {
            To = width,
            Duration = TimeSpan.FromMilliseconds(180),
            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
        };
        // BeginAnimation replaces any running width animation, so quick enter and leave events
        // restart from the current width. The ease-out lasts 180 ms.
        SidebarPanel.BeginAnimation(FrameworkElement.WidthProperty, animation);
    }
}
