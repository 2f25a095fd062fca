/*
 * Drives the network analyzer page: settings, tab switching, a live latency chart with a hover
 * readout, a log overlay and saving a scan report. The sample buffers (LatencySamples,
 * JitterSamples, LossSamples, ThroughputSamples, EventTimestamps) are read as index-aligned
 * series. RedrawChart rebuilds every canvas child from them, and the mouse handler maps the
 * pointer back to a sample index using the same margins. Choosing a target clears all buffers and
 * redraws, and the legend toggles flip flags that RedrawChart reads to decide which series to
 * draw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Channels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ApiModels;
using Microsoft.Win32;
using Resources;

namespace Nordevio.Client
{
    public partial class MainWindow
    {
        /// <summary>
        /// Reads the settings combos into labels and tags, then reapplies the internet target so
        /// the legend picks up the new names and the chart restarts from empty buffers.
        /// </summary>
        private void AnalyzerSettingsApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // Falls back to ICMP when nothing is selected, then uppercases, so "icmp" becomes
            // "ICMP".
            ProtocolLabel = (AnalyzerProtocolCombo.SelectedItem as ComboBoxItem)?.Content?.ToString() ?? "ICMP";
            ProtocolLabel = ProtocolLabel.ToUpperInvariant();

            // A combo with no selection leaves the previous label and tag unchanged.
            if (AnalyzerHost1Combo.SelectedItem is ComboBoxItem host1)
            {
                PortLabel = host1.Content?.ToString() ?? "Gateway";
                analyzerHost1Tag = host1.Tag?.ToString() ?? "gateway";
            }

            if (AnalyzerHost2Combo.SelectedItem is ComboBoxItem host2)
            {
                DnsLabel = host2.Content?.ToString() ?? "Cloudflare";
                MtuLabel = host2.Tag?.ToString() ?? "cloudflare";
            }

            AnalyzerSettingsOverlay.Visibility = Visibility.Collapsed;
            // Passing the internet button makes the target handler take its non-gateway branch.
            AnalyzerTargetButton_Click(AnalyzerTargetInternetButton, new RoutedEventArgs());
        }

		private void AnalyzerChartCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			RedrawChart();
		}

		/// <summary>
		/// Rebuilds the whole chart from scratch: gridlines with latency labels, time labels,
		/// optional uptime tiles, an optional score line and up to two latency polylines.
		/// </summary>
		private void RedrawChart()
		{
			// These margins must match those in AnalyzerChartCanvas_MouseMove and the 40 and 12
			// written into BuildPolyline, or hovering maps to the wrong sample.
			const double left = 40;
			const double right = 8;
			const double top = 12;
			const double legendHeight = 18;
			const double bottom = 30;
			const double tileSize = 8;
			const double tileSpacing = 2.5;

			double[] firstSeries = LatencySamples.ToArray();
			double[] secondSeries = JitterSamples.ToArray();
			double[] scoreSeries = LossSamples.ToArray();
			double[] lossSeries = ThroughputSamples.ToArray();
			DateTime[] stamps = EventTimestamps.ToArray();
			// Before layout, ActualWidth and ActualHeight are 0, so the sizes fall back to 720 by
			// 220. For example, width 720 gives plotWidth 720-40-8 = 672, and height 220 gives
			// axisY 220-30-18 = 172 and plotHeight 160.
			double width = Math.Max(180, AnalyzerChartCanvas.ActualWidth > 10 ? AnalyzerChartCanvas.ActualWidth : 720);
			double height = Math.Max(160, AnalyzerChartCanvas.ActualHeight > 10 ? AnalyzerChartCanvas.ActualHeight : 220);
			double plotWidth = Math.Max(10, width - left - right);
			double axisY = Math.Max(52, height - bottom - legendHeight);
			double plotHeight = Math.Max(10, axisY - top);

			AnalyzerChartCanvas.Children.Clear();

			// Offline (non-finite) samples are excluded. The scale rounds the largest latency up
			// to a multiple of 20 and adds 20, with a floor of 60: a maximum of 47 gives
			// ceil(2.35)*20+20 = 80. With no finite values the scale is 80.
			double[] observedLatencies = firstSeries.Concat(secondSeries).Where(double.IsFinite).ToArray();
			double latencyMax = Math.Max(60, observedLatencies.Length == 0 ? 80 : Math.Ceiling(observedLatencies.Max() / 20.0) * 20 + 20);
			// Five horizontal gridlines, labelled from latencyMax down to 0 in quarters.
			for (int i = 0; i <= 4; i++)
			{
				double y = top + plotHeight * i / 4;
				AnalyzerChartCanvas.Children.Add(new Line
				{
					X1 = left,
					Y1 = y,
					X2 = width - right,
					Y2 = y,
					Stroke = new SolidColorBrush(Color.FromRgb(25, 52, 59)),
					StrokeThickness = .7
				});
				var lbl = new TextBlock
				{
					Text = $"{(latencyMax * (4 - i) / 4):0}",
					Foreground = ThemeBrushes.Muted,
					FontSize = 9
				};
				Canvas.SetLeft(lbl, 4);
				Canvas.SetTop(lbl, y - 7);
				AnalyzerChartCanvas.Children.Add(lbl);
			}

			for (int i = 0; i <= 4; i++)
			{
				double x = left + plotWidth * i / 4;
				AnalyzerChartCanvas.Children.Add(new Line
				{
					X1 = x,
					Y1 = top,
					X2 = x,
					Y2 = axisY,
					Stroke = new SolidColorBrush(Color.FromRgb(20, 43, 49)),
					StrokeThickness = .6
				});
				if (stamps.Length > 0)
				{
					// Picks the timestamp at each quarter of the series. With 9 stamps, i=1 gives
					// round(2.0) = 2 and i=4 gives 8, and the clamp keeps the index inside the
					// array.
					int index = Math.Min(stamps.Length - 1, (int)Math.Round((stamps.Length - 1) * i / 4.0));
					var lbl = new TextBlock
					{
						Text = stamps[index].ToString("HH:mm:ss"),
						Foreground = ThemeBrushes.Muted,
						FontSize = 8
					};
					// Keeps each time label horizontally inside the plot area.
					Canvas.SetLeft(lbl, Math.Max(left, Math.Min(width - 52, x - 22)));
					Canvas.SetTop(lbl, height - 18);
					AnalyzerChartCanvas.Children.Add(lbl);
				}
			}

			// At least 1, so the x-spacing never divides by zero; both latency series share this
			// count, so their points line up.
			int sampleCount = Math.Max(1, Math.Max(firstSeries.Length, secondSeries.Length));
			// Carries plotWidth in Minimum, plotHeight in Maximum and latencyMax in Span to
			// BuildPolyline.
			var layout = new ChartLayout2
			{
				Minimum = plotWidth,
				Maximum = plotHeight,
				Span = latencyMax,
				Count = sampleCount
			};

			// Draws one 8px tile per ThroughputSamples value along the axis, right-aligned,
			// showing only as many as fit. For example, plotWidth 672 fits floor(672/10.5) = 64
			// tiles, so with 100 samples the oldest 36 are not drawn. Positive values get the
			// green fill, while zero or less gets the faint orange.
			if (AutoConnect && lossSeries.Length > 0)
			{
				const double step = tileSize + tileSpacing;
				int visibleTiles = Math.Max(1, (int)Math.Floor(plotWidth / step));
				int firstVisible = Math.Max(0, lossSeries.Length - visibleTiles);
				int visibleCount = lossSeries.Length - firstVisible;
				double visibleTileWidth = visibleCount * tileSize + Math.Max(0, visibleCount - 1) * tileSpacing;
				double lossStartX = left + Math.Max(0, plotWidth - visibleTileWidth);
				for (int i = firstVisible; i < lossSeries.Length; i++)
				{
					int visibleIndex = i - firstVisible;
					var marker = new Rectangle
					{
						Width = tileSize,
						Height = 7,
						RadiusX = 1.5,
						RadiusY = 1.5,
						Fill = lossSeries[i] > 0
							? new SolidColorBrush(Color.FromArgb(190, 39, 201, 151))
							: new SolidColorBrush(Color.FromArgb(90, 239, 157, 50))
					};
					Canvas.SetLeft(marker, lossStartX + visibleIndex * step);
					Canvas.SetTop(marker, axisY + 4);
					AnalyzerChartCanvas.Children.Add(marker);
				}
			}

			if (AutoReconnect && scoreSeries.Length > 0)
			{
				var scoreLine = new Polyline
				{
					Stroke = new SolidColorBrush(Color.FromRgb(239, 157, 50)),
					StrokeThickness = 1.6
				};
				for (int i = 0; i < scoreSeries.Length; i++)
				{
					// Score points use the same x spacing as the latency series.
					double x = left + (sampleCount <= 1 ? 0 : i * plotWidth / (sampleCount - 1));

					// LossSamples values are clamped to 0..100 and drawn in a band just under the
					// axis. A value of 100 rises min(46, plotHeight/4) px above axisY+14, which is
					// 40px when plotHeight is 160.
					double normalized = Math.Clamp(scoreSeries[i], 0, 100) / 100.0;
					double y = axisY + 14 - normalized * Math.Min(46, plotHeight * .25);
					scoreLine.Points.Add(new Point(x, y));
				}
				AnalyzerChartCanvas.Children.Add(scoreLine);
			}

			if (ShowNotifications)
			{
				// Assigning a new Polyline on each redraw keeps the field pointing at the line
				// currently on the canvas.
				AnalyzerLatencyPolyline = new Polyline
				{
					Stroke = new SolidColorBrush(Color.FromRgb(49, 230, 178)),
					StrokeThickness = 2.2,
					StrokeLineJoin = PenLineJoin.Round
				};
				AnalyzerLatencyPolyline.Points = BuildPolyline(firstSeries, ref layout);
				AnalyzerChartCanvas.Children.Add(AnalyzerLatencyPolyline);
			}

			if (ShowGameRequests)
			{
				AnalyzerSecondaryLatencyPolyline = new Polyline
				{
					Stroke = new SolidColorBrush(Color.FromRgb(164, 92, 255)),
					StrokeThickness = 2,
					StrokeLineJoin = PenLineJoin.Round
				};
				AnalyzerSecondaryLatencyPolyline.Points = BuildPolyline(secondSeries, ref layout);
				AnalyzerChartCanvas.Children.Add(AnalyzerSecondaryLatencyPolyline);
			}

			// Re-adding the hover guide and card after Clear puts them back as the last children,
			// so they render above the series.
			AnalyzerChartCanvas.Children.Add(AnalyzerChartHoverGuide);
			AnalyzerChartCanvas.Children.Add(AnalyzerChartHoverCard);
		}

		/// <summary>
		/// Maps the pointer's x to the nearest sample index and fills the hover card with that
		/// sample's values from each buffer.
		/// </summary>
		private void AnalyzerChartCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			const double left = 40;
			const double right = 8;
			const double top = 12;
			const double legendHeight = 18;
			const double bottom = 30;

			double[] firstSeries = LatencySamples.ToArray();
			double[] secondSeries = JitterSamples.ToArray();
			double[] scoreSeries = LossSamples.ToArray();
			double[] lossSeries = ThroughputSamples.ToArray();
			DateTime[] stamps = EventTimestamps.ToArray();
			// Unlike RedrawChart, there is no floor of 1 here, so with no samples the hover card
			// is not updated.
			int sampleCount = Math.Max(firstSeries.Length, secondSeries.Length);
			if (sampleCount == 0)
			{
				return;
			}

			var point = e.GetPosition(AnalyzerChartCanvas);
			double plotWidth = Math.Max(10, AnalyzerChartCanvas.ActualWidth - left - right);
			double clampedX = Math.Clamp(point.X, left, left + plotWidth);
			// Example: with plotWidth 672, the pointer at x=376 and 9 samples, the index is
			// round(336/672*8) = 4.
			int sampleIndex = Math.Clamp((int)Math.Round((clampedX - left) / plotWidth * Math.Max(1, sampleCount - 1)), 0, sampleCount - 1);

			// Non-finite samples read as "Offline", and a buffer too short for the index yields
			// "N/A".
			string firstValue = sampleIndex < firstSeries.Length && double.IsFinite(firstSeries[sampleIndex])
				? $"{firstSeries[sampleIndex]:0}ms"
				: "Offline";
			string secondValue = sampleIndex < secondSeries.Length && double.IsFinite(secondSeries[sampleIndex])
				? $"{secondSeries[sampleIndex]:0}ms"
				: "Offline";
			string timeValue = sampleIndex < stamps.Length ? stamps[sampleIndex].ToString("HH:mm:ss") : "N/A";
			string scoreValue = sampleIndex < scoreSeries.Length ? $"{scoreSeries[sampleIndex]:0.0}%" : "N/A";
			string lossValue = sampleIndex < lossSeries.Length ? $"{lossSeries[sampleIndex]:0.0}%" : "N/A";

			// The second latency line appears only while its legend button is visible, and the
			// target handler hides that button for the gateway target.
			AnalyzerChartHoverText.Text = timeValue +
				"\n" + AnalyzerLegendCloudflareText.Text + ": " + firstValue +
				(AnalyzerLegendGoogleButton.Visibility == Visibility.Visible ? "\n" + AnalyzerLegendGoogleText.Text + ": " +
				secondValue : "") +
				"\nScore: " + scoreValue +
				"\nLoss: " + lossValue;

			AnalyzerChartHoverGuide.X1 = clampedX;
			AnalyzerChartHoverGuide.X2 = clampedX;
			AnalyzerChartHoverGuide.Y1 = top;
			AnalyzerChartHoverGuide.Y2 = Math.Max(top, AnalyzerChartCanvas.ActualHeight - bottom - legendHeight);
			AnalyzerChartHoverGuide.Visibility = Visibility.Visible;

			AnalyzerChartHoverCard.Visibility = Visibility.Visible;
			// Measuring first gives DesiredSize, which keeps the card inside the canvas. The card
			// sits 12px right of the guide unless that would overflow the right edge, and 35px
			// above the pointer but never above y=8.
			AnalyzerChartHoverCard.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			Canvas.SetLeft(AnalyzerChartHoverCard, Math.Min(Math.Max(left + 4, clampedX + 12), Math.Max(left + 4, AnalyzerChartCanvas.ActualWidth - AnalyzerChartHoverCard.DesiredSize.Width - 8)));
			Canvas.SetTop(AnalyzerChartHoverCard, Math.Max(8, Math.Min(point.Y - 35, AnalyzerChartCanvas.ActualHeight - AnalyzerChartHoverCard.DesiredSize.Height - 8)));
		}

		private void AnalyzerChartCanvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			AnalyzerChartHoverCard.Visibility = Visibility.Collapsed;
			AnalyzerChartHoverGuide.Visibility = Visibility.Collapsed;
		}

		private void AnalyzerViewLogsButton_Click(object sender, RoutedEventArgs e)
		{
			// Summary statistics pool both latency series and ignore non-finite values; when none
			// remain, each statistic shows "--".
			double[] firstSeries = LatencySamples.Concat(JitterSamples).Where(value => double.IsFinite(value)).ToArray();
			AnalyzerLogProtocolText.Text = ProtocolLabel;
			// The targets line depends on RegionLabel being exactly "home".
			AnalyzerLogTargetsText.Text = RegionLabel == "home"
				? "Tracked: all saved home devices"
				: PortLabel + " vs " + DnsLabel;
			AnalyzerLogMaxText.Text = firstSeries.Length == 0 ? "--" : $"{firstSeries.Max():0}ms";
			AnalyzerLogMinText.Text = firstSeries.Length == 0 ? "--" : $"{firstSeries.Min():0}ms";
			AnalyzerLogAvgText.Text = firstSeries.Length == 0 ? "--" : $"{firstSeries.Average():0}ms";

			AnalyzerLogListBox.Items.Clear();
			// Only the newest 250 messages are listed, and the list then scrolls to the last one.
			var visibleEvents = ErrorMessages.TakeLast(250).ToArray();
			if (visibleEvents.Length == 0)
			{
				AnalyzerLogListBox.Items.Add("No monitor history yet.");
			}
			else
			{
				foreach (var item in visibleEvents)
				{
					AnalyzerLogListBox.Items.Add(item);
				}
			}

			// Uses the singular "event" only for exactly one.
			AnalyzerLogEventCountText.Text = $"{visibleEvents.Length} event{(visibleEvents.Length == 1 ? "" : "s")}";
			AnalyzerLogsOverlay.Visibility = Visibility.Visible;
			if (AnalyzerLogListBox.Items.Count > 0) AnalyzerLogListBox.ScrollIntoView(AnalyzerLogListBox.Items[AnalyzerLogListBox.Items.Count - 1]);
		}

		private void AnalyzerLogsCloseButton_Click(object sender, RoutedEventArgs e)
		{
			AnalyzerLogsOverlay.Visibility = Visibility.Collapsed;
		}

		private async void AnalyzerRunScannerButton_Click(object sender, RoutedEventArgs e)
		{
			await RunNetworkDiagnosticsAsync();
		}

		private void AnalyzerSaveScannerButton_Click(object sender, RoutedEventArgs e)
		{
			// lobbyHostSession is set by a prior network check; until then there is nothing to
			// save.
			if (lobbyHostSession == null)
			{
				MessageBoxHelper.Show(
					"Run Network Check first, then save the result.",
					"Nothing to save",
					MessageBoxButton.OK,
					MessageBoxImage.Information,
					null);
				return;
			}

			// The default file name is stamped with the local time to the second.
			var dialog = new SaveFileDialog
			{
				Filter = "Text report (.txt)|*.txt",
				FileName = "Nordevio-network-check-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".txt"
			};
			bool? save = dialog.ShowDialog();
			if (save != true)
			{
				return;
			}

			// The report is a header block of session and network fields, a blank line, then every
			// check line in order.
			var lines = new List<string>
			{
				"Nordevio network check",
				"Created: " + lobbyHostSession.CreatedAt.ToString("yyyy-MM-dd HH:mm:ss"),
				"Adapter: " + lobbyHostSession.Network.AdapterName,
				"Local address: " + lobbyHostSession.Network.LocalAddress,
				"Gateway: " + lobbyHostSession.Network.Gateway,
				"DNS: " + lobbyHostSession.Network.DnsServers,
				string.Empty
			};
			lines.AddRange(lobbyHostSession.Checks);
			File.WriteAllLines(dialog.FileName, lines);
		}

		private string analyzerHost1Tag = StringTable.TextAt12303();

		/// <summary>
		/// Plain value bag passed by ref to BuildPolyline; RedrawChart shows what each field
		/// carries.
		/// </summary>
		private struct ChartLayout2
		{
			public double Minimum;
			public double Maximum;
			public double Span;
			public int Count;
		}

		/// <summary>
		/// Maps each finite value to a point and skips non-finite ones, so an offline sample adds
		/// no point and the line joins its neighbours. Values above Span sit on the top edge. With
		/// Maximum 160 and Span 80, a value of 40 lands at y = 12+160-80 = 92.
		/// </summary>
		private static PointCollection BuildPolyline(double[] values, ref ChartLayout2 layout)
		{
			var points = new PointCollection();
			for (int i = 0; i < values.Length; i++)
			{
				if (double.IsFinite(values[i]))
				{
					double x = 40 + (layout.Count <= 1 ? 0 : i * layout.Minimum / (layout.Count - 1));
					points.Add(new Point(x, 12 + layout.Maximum - Math.Min(values[i], layout.Span) / layout.Span * layout.Maximum));
				}
			}
			return points;
		}

		/// <summary>
		/// Shows the panel whose key equals tab, collapses the rest and brightens only the matching
		/// button; an unknown key hides all four.
		/// </summary>
		private void ShowAnalyzerTab(string tab)
		{
			foreach (var (key, button, panel) in new (string, Button, FrameworkElement)[]
			{
				("realtime", AnalyzerRealtimeTabButton, AnalyzerRealtimePanel),
				("scanner", AnalyzerScannerTabButton, AnalyzerScannerPanel),
				("games", AnalyzerGamesTabButton, AnalyzerGamesPanel),
				(StringTable.LoadCachedString759(), AnalyzerToolsTabButton, AnalyzerToolsPanel)
			})
			{
				panel.Visibility = key == tab ? Visibility.Visible : Visibility.Collapsed;
				button.Foreground = key == tab ? ThemeBrushes.Text : ThemeBrushes.Muted;
			}
		}

		private void AnalyzerRealtimeTabButton_Click(object sender, RoutedEventArgs e)
		{
			ShowAnalyzerTab("realtime");
		}

		private void AnalyzerScannerTabButton_Click(object sender, RoutedEventArgs e)
		{
			ShowAnalyzerTab("scanner");
		}

		private void AnalyzerGamesTabButton_Click(object sender, RoutedEventArgs e)
		{
			ShowAnalyzerTab("games");
			// The games tab also resets to its home panel.
			ShowGameHomePanel();
		}

		/// <summary>
		/// Any sender other than the gateway button counts as the internet target. Switching clears
		/// all five buffers and lobbyMemberCount, so samples from the previous target never mix
		/// into the chart.
		/// </summary>
		private void AnalyzerTargetButton_Click(object sender, RoutedEventArgs e)
		{
			bool gateway = sender == AnalyzerTargetGatewayButton;
			RegionLabel = gateway ? StringTable.TextAt12303() : StringTable.RegionLabelText();
			AddressLabel = analyzerHost1Tag;
			AnalyzerTargetInternetButton.Foreground = gateway ? ThemeBrushes.Muted : ThemeBrushes.Text;
			AnalyzerTargetGatewayButton.Foreground = gateway ? ThemeBrushes.Text : ThemeBrushes.Muted;
			AnalyzerLegendCloudflareText.Text = gateway ? StringTable.LoadCachedString770() : PortLabel;
			AnalyzerLegendGoogleText.Text = DnsLabel;
			AnalyzerLegendGoogleButton.Visibility = gateway ? Visibility.Collapsed : Visibility.Visible;
			LatencySamples.Clear();
			JitterSamples.Clear();
			LossSamples.Clear();
			ThroughputSamples.Clear();
			EventTimestamps.Clear();
			lobbyMemberCount = 0;
			RedrawChart();
		}

		private void AnalyzerSettingsButton_Click(object sender, RoutedEventArgs e)
		{
			AnalyzerSettingsOverlay.Visibility = Visibility.Visible;
		}

		private void AnalyzerSettingsCloseButton_Click(object sender, RoutedEventArgs e)
		{
			AnalyzerSettingsOverlay.Visibility = Visibility.Collapsed;
		}

		private void AnalyzerWindowCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Only a Tag that parses as an integer updates ReconnectDelaySeconds.
			if (AnalyzerWindowCombo.SelectedItem is ComboBoxItem item && int.TryParse(item.Tag?.ToString(), out int seconds))
			{
				ReconnectDelaySeconds = seconds;
				RedrawChart();
			}
		}

		private void AnalyzerRealtimeToggleButton_Click(object sender, RoutedEventArgs e)
		{
			// Turning monitoring off stops StatusTickTimer; turning it on restarts the timer with
			// an interval of RetryLimit seconds.
			isLobbyBusy = !isLobbyBusy;
			AnalyzerRealtimeOffPanel.Visibility = isLobbyBusy ? Visibility.Collapsed : Visibility.Visible;
			AnalyzerRealtimeOnPanel.Visibility = isLobbyBusy ? Visibility.Visible : Visibility.Collapsed;
			if (!isLobbyBusy)
			{
				StatusTickTimer.Stop();
				return;
			}

			StatusTickTimer.Interval = TimeSpan.FromSeconds(RetryLimit);
			StatusTickTimer.Start();
		}

		private void AnalyzerLegendButton_Click(object sender, RoutedEventArgs e)
		{
			// The Google button toggles ShowGameRequests and any other sender toggles
			// ShowNotifications; a hidden series dims its button to 45% opacity.
			if (sender == AnalyzerLegendGoogleButton)
				ShowGameRequests = !ShowGameRequests;
			else
				ShowNotifications = !ShowNotifications;
			AnalyzerLegendCloudflareButton.Opacity = ShowNotifications ? 1 : .45;
			AnalyzerLegendGoogleButton.Opacity = ShowGameRequests ? 1 : .45;
			RedrawChart();
		}

		private void AnalyzerMetricLegendButton_Click(object sender, RoutedEventArgs e)
		{
			// The loss button flips AutoReconnect (the score line) and any other sender flips
			// AutoConnect (the tiles).
			if (sender == AnalyzerLossLegendButton)
				AutoReconnect = !AutoReconnect;
			else
				AutoConnect = !AutoConnect;
			AnalyzerUptimeLegendButton.Opacity = AutoConnect ? 1 : .45;
			AnalyzerLossLegendButton.Opacity = AutoReconnect ? 1 : .45;
			RedrawChart();
		}
	}
}
