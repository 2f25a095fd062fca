/*
 * Drives the DNS page of the main window and the status of the multipath tunnel. UpdateDnsStatus
 * reads DnsStatus.IsApplied and the chosen default region, restyles the power button and route
 * cards, starts or stops the pulse animation, and rebuilds the relay chip list from SessionList,
 * using ResolveRegionLabel to label each chip. MaybeShowEngineChoice and ApplyEngineChoice handle
 * a one-time engine prompt and save settings on the thread pool. A ten-second DispatcherTimer
 * calls OnWindowActivated, which probes the paths and passes the best reachable one to
 * ShowMultipathStats.
 */
using ApiClient;
using App.Applications;
using App.Multimedia;
using Resources;
using Tunnel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Cursors = System.Windows.Input.Cursors;
using Image = System.Windows.Controls.Image;
using Orientation = System.Windows.Controls.Orientation;

namespace Nordevio.Client;
public partial class MainWindow : Window
{
    /// <summary>
    /// Keeps Localizer.Changed from being subscribed twice, since a WPF Loaded event can fire more
    /// than once for the same window.
    /// </summary>
    private bool changeHandlerAttached;
    /// <summary>
    /// Tracks whether the pulse animations are running, so SetDnsPulseActive only acts when the
    /// state changes.
    /// </summary>
    private bool isTimerRunning;
    /// <summary>
    /// The refresh timer. StartRefreshTimer replaces it, so only one timer ticks at a time.
    /// </summary>
    private DispatcherTimer? graphTimer;

    private void OnWindowLoaded(object sender, RoutedEventArgs eventArgs)
    {
        // The page and nav button are set before the status refresh, and discovery is started last
        // without being awaited.
        ShowOnlyPage(DnsPage);
        SelectNavButton(DnsNavButton);
        if (!changeHandlerAttached)
        {
            changeHandlerAttached = true;
            Localizer.Changed += QueueMainRefresh;
        }

        UpdateDnsStatus();
        _ = InitializeDiscoveryAsync();
    }

    /// <summary>
    /// A message shown with success = true uses the same resource brush that UpdateDnsStatus checks
    /// for, which stops that method from replacing it.
    /// </summary>
    private void ShowDnsDetail(string text, bool success)
    {
        DnsDetailText.Text = text;
        DnsDetailText.Foreground = success
            ? (Brush)FindResource(StringTable.TextAt7477())
            : (Brush)FindResource(StringTable.TextAt8657());
    }

    /// <summary>
    /// Safe to call repeatedly: the pulse call does nothing when the state is unchanged, and the
    /// relay list is cleared and rebuilt on every call.
    /// </summary>
    private void UpdateDnsStatus()
    {
        bool applied = DnsStatus.IsApplied;
        DnsStatusText.Text = Localizer.TranslateText(applied ? StringTable.TextAt12836() : StringTable.TextAt12820());
        DnsStatusText.Foreground = applied
            ? (Brush)FindResource(StringTable.TextAt7477())
            : (Brush)FindResource(StringTable.TextAt8657());
        DnsPowerButton.Foreground = applied
            ? (Brush)FindResource(StringTable.TextAt7477())
            : (Brush)FindResource(StringTable.TextAt8657());
        DnsPowerButton.BorderBrush = applied
            ? (Brush)FindResource(StringTable.TextAt7477())
            : (Brush)FindResource(StringTable.TextAt12851());
        DnsPowerButton.Background = applied ? activeBrush : (Brush)FindResource(StringTable.TextAt8511());
        SetDnsPulseActive(applied);
        RefreshDnsCurrent();
        // The default detail text is written only if it isn't locked and isn't showing a success
        // message. The check compares the brush instance with ReferenceEquals.
        if (!detailTextLocked && !ReferenceEquals(DnsDetailText.Foreground, (Brush)FindResource(StringTable.TextAt7477())))
        {
            DnsDetailText.Text = Localizer.TranslateText(applied ? StringTable.TextAt12920() : StringTable.TextAt12867());
        }

        // A route card is highlighted when its Tag matches DefaultRegion exactly, including case.
        foreach (Border card in new[] { DnsRouteDefaultCard, DnsRouteRelayCard, DnsRouteDirectCard })
        {
            bool isSelected = string.Equals(card.Tag as string, DefaultRegion, StringComparison.Ordinal);
            card.BorderBrush = isSelected
                ? (Brush)FindResource(StringTable.TextAt7511())
                : (Brush)FindResource(StringTable.TextAt8526());
            card.Background = isSelected
                ? (Brush)FindResource(StringTable.TextAt9224())
                : (Brush)FindResource(StringTable.TextAt8546());
        }

        DnsRelayPanel.Visibility = DefaultRegion == StringTable.TextAt13021() ? Visibility.Visible : Visibility.Collapsed;
        // Old chips are thrown away together with their click handlers, and new chips are built in
        // SessionList order.
        DnsRelayList.Children.Clear();

        // Counts per region are built first, so a duplicate suffix is known from the first server
        // on. A null region becomes the empty key.
        Dictionary<string, int> regionTotals = SessionList
            .GroupBy(server => (server.Region ?? string.Empty).Trim().ToUpperInvariant())
            .ToDictionary(group => group.Key, group => group.Count());
        Dictionary<string, int> regionSeen = new();
        foreach (var server in SessionList)
        {
            // Chip selection matches server.Id against selectedRegion ignoring case, while the
            // route cards above use an exact match.
            bool isSelected = string.Equals(server.Id, selectedRegion, StringComparison.OrdinalIgnoreCase);
            string regionCode = (server.Region ?? string.Empty).Trim().ToUpperInvariant();
            // Gives a running count per region. With three servers in the same region, the labels
            // get the suffixes 1, 2 and 3 in list order, and a region with one server gets no
            // suffix.
            regionSeen[regionCode] = regionSeen.GetValueOrDefault(regionCode) + 1;
            string label = ResolveRegionLabel(regionCode, server.Name, out BitmapImage flag);
            if (regionTotals.GetValueOrDefault(regionCode) > 1)
            {
                label = label + StringTable.TextAt7070() + regionSeen[regionCode].ToString();
            }

            FrameworkElement icon;
            // With no flag image, the region code is shown as text in its place.
            if (flag == null)
            {
                icon = new TextBlock
                {
                    Text = regionCode,
                    FontSize = 10,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = (Brush)FindResource(StringTable.TextAt8657()),
                    VerticalAlignment = VerticalAlignment.Center
                };
            }
            else
            {
                icon = new Image
                {
                    Source = flag,
                    Width = 22,
                    Height = 16,
                    Stretch = Stretch.Uniform,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }

            StackPanel content = new() { Orientation = Orientation.Horizontal };
            icon.Margin = new Thickness(0, 0, 8, 0);
            content.Children.Add(icon);
            content.Children.Add(new TextBlock
            {
                Text = label,
                FontSize = 12,
                Foreground = Brushes.White,
                VerticalAlignment = VerticalAlignment.Center
            });

            // The Tag holds the server Id, which the click handler can read to know which chip was
            // picked.
            Border chip = new()
            {
                Tag = server.Id,
                Margin = new Thickness(0, 0, 8, 8),
                Padding = new Thickness(14, 8, 14, 8),
                CornerRadius = new CornerRadius(8),
                BorderThickness = new Thickness(1.5),
                Cursor = Cursors.Hand
            };
            chip.BorderBrush = isSelected
                ? (Brush)FindResource(StringTable.TextAt7511())
                : (Brush)FindResource(StringTable.TextAt8526());
            chip.Background = isSelected
                ? (Brush)FindResource(StringTable.TextAt9224())
                : (Brush)FindResource(StringTable.TextAt8546());
            chip.Child = content;
            chip.MouseLeftButtonUp += DnsRegionOption_Click;
            DnsRelayList.Children.Add(chip);
        }
    }

    /// <summary>
    /// Finds the first snapshot route whose Code matches the region, ignoring case, and takes its
    /// flag and trimmed exit country from it. With a countryNames entry, Persian returns Item2, and
    /// other languages return the exit country or else Item1. Without an entry, the exit country is
    /// tried first, then a non-blank region code, then the server name.
    /// </summary>
    private string ResolveRegionLabel(string regionCode, string serverName, out BitmapImage flag)
    {
        flag = null;
        string exitCountry = null;
        RouteEntry route = ServerSnapshot.FirstOrDefault(entry => string.Equals(entry.Code, regionCode, StringComparison.OrdinalIgnoreCase));
        if (route != null)
        {
            flag = route.ServerImage;
            if (!string.IsNullOrWhiteSpace(route.ExitCountry))
            {
                exitCountry = route.ExitCountry.Trim();
            }
        }

        if (countryNames.TryGetValue(regionCode, out var names))
        {
            // ?? binds tighter than ?:, so the exit country can override Item1 only outside
            // Persian.
            return Localizer.IsPersian ? names.Item2 : exitCountry ?? names.Item1;
        }

        if (exitCountry != null)
        {
            return exitCountry;
        }

        return !string.IsNullOrWhiteSpace(regionCode) ? regionCode : serverName;
    }

    private void SetDnsPulseActive(bool active)
    {
        // Without this guard, each status refresh would restart the animations from their first
        // frame.
        if (active == isTimerRunning)
        {
            return;
        }

        isTimerRunning = active;
        var pulses = new (Ellipse Ring, ScaleTransform Scale, double Delay)[]
        {
            (DnsPulseA, DnsPulseAScale, 0d),
            (DnsPulseB, DnsPulseBScale, 0.22)
        };

        if (!active)
        {
            foreach (var (ring, scale, _) in pulses)
            {
                // Passing null removes the running animation so the property returns to its base
                // value. Opacity is then set to 0 so the rings stay hidden.
                scale.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                scale.BeginAnimation(ScaleTransform.ScaleYProperty, null);
                ring.BeginAnimation(UIElement.OpacityProperty, null);
                ring.Opacity = 0;
            }

            DnsPowerScale.BeginAnimation(ScaleTransform.ScaleXProperty, null);
            DnsPowerScale.BeginAnimation(ScaleTransform.ScaleYProperty, null);
            return;
        }

        // Each ring grows from 1.0 to 1.5 and fades from 0.8 to 0 over the first 0.7 s, then holds
        // until the 1.5 s cycle restarts. Ring B starts 0.22 s after ring A, so the two stay
        // offset.
        TimeSpan duration = TimeSpan.FromSeconds(1.5);
        CubicEase ease = new() { EasingMode = EasingMode.EaseOut };
        foreach (var (ring, scale, delay) in pulses)
        {
            DoubleAnimationUsingKeyFrames grow = new()
            {
                Duration = duration,
                RepeatBehavior = RepeatBehavior.Forever,
                BeginTime = TimeSpan.FromSeconds(delay)
            };
            grow.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            grow.KeyFrames.Add(new EasingDoubleKeyFrame(1.5, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.7)), ease));
            grow.KeyFrames.Add(new LinearDoubleKeyFrame(1.5, KeyTime.FromTimeSpan(duration)));

            DoubleAnimationUsingKeyFrames fade = new()
            {
                Duration = duration,
                RepeatBehavior = RepeatBehavior.Forever,
                BeginTime = TimeSpan.FromSeconds(delay)
            };
            fade.KeyFrames.Add(new LinearDoubleKeyFrame(0.8, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            fade.KeyFrames.Add(new EasingDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.7)), ease));
            fade.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(duration)));

            scale.BeginAnimation(ScaleTransform.ScaleXProperty, grow);
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, grow);
            ring.BeginAnimation(UIElement.OpacityProperty, fade);
        }

        // Two-beat heartbeat on the power button.
        DoubleAnimationUsingKeyFrames pulse = new()
        {
            Duration = duration,
            RepeatBehavior = RepeatBehavior.Forever
        };
        // Beats peak at 1.07 (0.12 s) and 1.05 (0.36 s), return to 1.0 by 0.5 s, then rest until
        // 1.5 s.
        pulse.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.Zero)));
        pulse.KeyFrames.Add(new EasingDoubleKeyFrame(1.07, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.12)), ease));
        pulse.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.24))));
        pulse.KeyFrames.Add(new EasingDoubleKeyFrame(1.05, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.36)), ease));
        pulse.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
        pulse.KeyFrames.Add(new LinearDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(duration)));

        DnsPowerScale.BeginAnimation(ScaleTransform.ScaleXProperty, pulse);
        DnsPowerScale.BeginAnimation(ScaleTransform.ScaleYProperty, pulse);
    }

    private void MaybeShowEngineChoice()
    {
        // Once isAutoLoginEnabled is set below, later calls stop here, so ChooseEngine is queued
        // at most once per run.
        if (settings.EngineChoiceSeen || isAutoLoginEnabled)
        {
            return;
        }

        // The prompt is skipped and marked as seen when the engine already matches that value or
        // the other tour has been seen.
        if (IsDiscordEngineSelected() || settings.PlexaTourSeen)
        {
            MarkEngineChoiceSeen();
            return;
        }

        if (dashboardPending
            || string.IsNullOrWhiteSpace(activityDetails)
            || DashboardShell.Visibility != Visibility.Visible
            || string.IsNullOrWhiteSpace(settings.DiagnosticsCompletedVersion))
        {
            return;
        }

        // While the window is hidden, a one-shot handler waits for it to become visible, removes
        // itself, and checks again, because the dashboard state may have changed.
        if (!IsVisible)
        {
            DependencyPropertyChangedEventHandler handler = null;
            handler = (_, _) =>
            {
                if (!IsVisible)
                {
                    return;
                }

                IsVisibleChanged -= handler;
                MaybeShowEngineChoice();
            };
            IsVisibleChanged += handler;
            return;
        }

        isAutoLoginEnabled = true;
        // Queued at ApplicationIdle, so the prompt runs after pending layout and input work.
        Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(ChooseEngine));
    }

    private void ApplyEngineChoice(string engine)
    {
        // Any engine string other than TextAt10251 (compared ignoring case) is saved as
        // TextAt10256.
        settings.ConnectionEngine = string.Equals(engine, StringTable.TextAt10251(), StringComparison.OrdinalIgnoreCase)
            ? StringTable.TextAt10251()
            : StringTable.TextAt10256();
        settings.EngineChoiceSeen = true;
        // isRewardsLoaded is held true only while the combo index is set from code. The finally
        // block resets it even if the setter throws.
        isRewardsLoaded = true;
        try
        {
            ConnectionEngineComboBox.SelectedIndex = IsDiscordEngineSelected() ? 1 : 0;
        }
        finally
        {
            isRewardsLoaded = false;
        }

        UpdateOverlayVisibility();
        // The save runs on the thread pool and isn't awaited, so a failed save isn't seen here.
        _ = Task.Run(() => SaveSettingsAsync());
    }

    private void MarkEngineChoiceSeen()
    {
        settings.EngineChoiceSeen = true;
        _ = Task.Run(() => SaveSettingsAsync());
    }

    private bool IsDiscordEngineSelected()
    {
        return string.Equals(settings.ConnectionEngine, StringTable.TextAt10251(), StringComparison.OrdinalIgnoreCase);
    }

    private RouteEntry CreateMultipathRoute(TunnelManager.PathSample best, int pathCount)
    {
        RouteEntry route = new()
        {
            Id = StringTable.TextAt13032(),
            Code = StringTable.TextAt13032(),
            Name = TunnelManager.LastExitName + StringTable.TextAt13037()
        };
        route.ExitCountry = $"{pathCount}{StringTable.TextAt9417()}";
        route.ServerMode = StringTable.TextAt13045();
        // Latency is rounded to a whole number, for example 42.6 ms becomes 43. A null best leaves
        // latency, jitter and loss null.
        route.LatencyMs = best?.Ms is double ms ? (long)Math.Round(ms) : null;
        route.JitterMs = best?.JitterMs;
        // Loss is stored as a fraction and turned into a percentage here, for example 0.03 becomes
        // 3.
        route.PacketLossPercent = best != null ? best.Loss * 100d : null;
        return route;
    }

    private void ShowMultipathStats(TunnelManager.PathSample best, IReadOnlyList<TunnelManager.PathSample> paths)
    {
        ConnectedTransportText.Text = $"{StringTable.TextAt13049()}{paths.Count}{StringTable.TextAt13056()}{TunnelManager.ActiveDriver}{StringTable.TextAt13058()}";
        // With no best path, every stat shows the same placeholder text.
        if (best == null)
        {
            ConnectedPingText.Text = StringTable.TextAt12313();
            ConnectedLossText.Text = StringTable.TextAt12313();
            ConnectedJitterText.Text = StringTable.TextAt12313();
            ConnectedQualityText.Text = StringTable.TextAt12313();
            return;
        }

        // A packet is only lost when every path loses it.
        double lossPercent = paths.Aggregate(1d, (combined, path) => combined * path.Loss) * 100d;
        // Example: two paths losing 0.1 and 0.2 give 0.1 × 0.2 × 100 = 2 %. The quality tiers
        // below split at 70, 90 and 130 ms, so an 85 ms ping gets the second tier.
        double ping = best.Ms.Value;
        ConnectedPingText.Text = $"{Math.Round(ping)}{StringTable.TextAt12666()}";
        ConnectedJitterText.Text = best.JitterMs.ToString(StringTable.TextAt7241()) + StringTable.TextAt12666();
        ConnectedLossText.Text = lossPercent.ToString(StringTable.TextAt7241()) + StringTable.TextAt12669();
        ConnectedQualityText.Text = ping <= 70d
            ? StringTable.TextAt13071()
            : ping <= 90d
                ? StringTable.TextAt13067()
                : ping <= 130d
                    ? StringTable.TextAt13063()
                    : StringTable.TextAt13059();
    }

    private void StartRefreshTimer()
    {
        graphTimer?.Stop();
        graphTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
        graphTimer.Tick += OnWindowActivated;
        graphTimer.Start();
    }

    private void RefreshCollectionViews()
    {
        try
        {
            // ToList takes a snapshot so the views can be enumerated even if the collection
            // changes. Any exception is caught and ignored, which also skips the views after the
            // one that failed.
            foreach (var view in collectionViews.ToList())
            {
                view.Refresh();
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Used as the timer's Tick handler. The best sample is the reachable one with the lowest
    /// ControlLatencyMs, and a sample with no value sorts last through int.MaxValue. If none is
    /// reachable, best is null and the placeholders are shown.
    /// </summary>
    private async void OnWindowActivated(object? sender, EventArgs e)
    {
        List<TunnelManager.PathSample> samples = await ProbePathsAsync(null);
        ShowMultipathStats(samples.Where(sample => sample.Reachable).OrderBy(sample => sample.ControlLatencyMs ?? int.MaxValue).FirstOrDefault(), samples);
    }
}
