/*
 * Drives the analyzer page. A network scan toggles between starting and cancelling through one
 * cancellation source. Single ping, TCP ping or trace probes are run and their results are cached
 * per tool key in ServiceStatusByKey, so switching modes shows that tool's last result. Connect
 * progress is animated, and a tunnel fallback marker is reported. Pin and selection toggles on app
 * cards change settings and save them through SettingsStore.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ApiModels;
using ApiClient;
using Tunnel;
using Resources;
using App.Multimedia;
using App.Applications;

namespace Nordevio.Client;

public partial class MainWindow
{
    /// <summary>
    /// Non-null only while a scan runs; it serves both as the "running" flag and as the handle a
    /// second click uses to cancel.
    /// </summary>
    private CancellationTokenSource? lobbyCancelSource;
    /// <summary>
    /// Holds the last scan that completed; it is assigned only on success, so a cancelled or failed
    /// run keeps the previous result.
    /// </summary>
    private ScanResult? lobbyHostSession;

    private async Task RunNetworkDiagnosticsAsync()
    {
        // A click during a running scan only signals cancellation; the running call's finally
        // block then resets the state and the button.
        if (this.lobbyCancelSource is not null)
        {
            this.lobbyCancelSource.Cancel();
            return;
        }

        this.lobbyCancelSource = new CancellationTokenSource();
        this.AnalyzerRunScannerButton.Content = StringTable.TextAt8424();
        this.AnalyzerScannerStateText.Text = StringTable.ScannerRunningText();

        try
        {
            var cancellationToken = this.lobbyCancelSource.Token;
            // RunAnalysisAsync is passed as a callback, so the report can include the IP lookup
            // under the same token.
            ScanResult networkScan = await Probe.GenerateReportAsync(cancellationToken, this.RunAnalysisAsync);
            this.lobbyHostSession = networkScan;
            this.AnalyzerScannerStateText.Text = StringTable.ScannerFinishedPrefix() + networkScan.CreatedAt.ToString(StringTable.LoadCachedString783());
            // A null average, meaning no timing was measured, shows a fallback text instead of an
            // empty number plus unit.
            this.ScannerInternetValue.Text = networkScan.Internet.AverageMs is null ? StringTable.LoadCachedString959() : networkScan.Internet.AverageMs + StringTable.TextAt12666();
            this.ScannerGatewayValue.Text = networkScan.Gateway.AverageMs is null ? StringTable.TextAt17060() : networkScan.Gateway.AverageMs + StringTable.TextAt12666();
            // A gateway equal to that particular table string is replaced by the unknown-gateway
            // text.
            this.ScannerGatewayTarget.Text = networkScan.Network.Gateway == StringTable.TextAt7069() ? StringTable.GatewayUnknownText() : networkScan.Network.Gateway;
            this.ScannerDnsValue.Text = networkScan.DnsLookupMs.ToString(StringTable.TextAt12665()) + StringTable.TextAt12666();
            this.ScannerLossValue.Text = networkScan.Internet.PacketLossPercent.ToString(StringTable.OneDecimalFormat()) + StringTable.TextAt12669();
            this.ScannerJitterValue.Text = networkScan.Internet.JitterMs.ToString(StringTable.OneDecimalFormat()) + StringTable.TextAt12666();
            this.ScannerMtuValue.Text = networkScan.RecommendedMtu?.ToString() ?? StringTable.LoadString5265();
            // The individual check strings are joined with the same separator and appended as the
            // last entry after the labelled adapter, address, DNS and public IP fields.
            this.ScannerDetailsText.Text = string.Join(StringTable.DetailSeparator(),
            [
                StringTable.LoadCachedString799() + networkScan.Network.AdapterName,
                StringTable.LoadCachedString800() + networkScan.Network.LocalAddress,
                StringTable.LoadCachedString802() + networkScan.Network.DnsServers,
                StringTable.PublicIpLabel() + networkScan.PublicIp,
                string.Join(StringTable.DetailSeparator(), networkScan.Checks)
            ]);
        }
        catch (OperationCanceledException)
        {
            this.AnalyzerScannerStateText.Text = StringTable.ScannerCancelledText();
        }
        catch (Exception exception)
        {
            this.AnalyzerScannerStateText.Text = StringTable.ScannerFailedText();
            this.ScannerDetailsText.Text = exception.Message;
        }
        finally
        {
            // Disposing and clearing here, on every exit path, lets the next click start a fresh
            // scan instead of cancelling a dead source.
            this.lobbyCancelSource.Dispose();
            this.lobbyCancelSource = null;
            this.AnalyzerRunScannerButton.Content = StringTable.RunScannerText();
        }
    }

    private async void AnalyzerToolStartButton_Click(object sender, RoutedEventArgs e)
    {
        // Radio precedence is TCP ping, then ping, and trace when neither is checked, matching the
        // mapping in AnalyzerToolMode_Checked.
        string toolKey = this.AnalyzerTcpPingRadio.IsChecked == true
            ? StringTable.LoadCachedString934()
            : this.AnalyzerPingRadio.IsChecked == true
                ? StringTable.PingToolKey()
                : StringTable.TraceToolKey();

        string target = this.AnalyzerToolTargetTextBox.Text.Trim();
        if (string.IsNullOrWhiteSpace(target))
            return;

        // The port defaults to 443 when the text does not parse. A parsed value is clamped:
        // "70000" becomes 65535 and "0" becomes 1.
        int port = 443;
        if (int.TryParse(this.AnalyzerTcpPortTextBox.Text, out int parsedPort))
            port = Math.Clamp(parsedPort, 1, 65535);

        // Disabling the button stops a second probe from starting while this one is awaited.
        this.AnalyzerToolStartButton.IsEnabled = false;
        this.ShowErrorMessage(toolKey);
        try
        {
            AdapterInfo networkInfo = Probe.GetActiveNetwork();
            this.AnalyzerToolAdapterText.Text = string.IsNullOrWhiteSpace(networkInfo.AdapterName)
                ? StringTable.NoAdapterText()
                : networkInfo.AdapterName;

            ProbeResult2 result = await Probe.RunProbeAsync(toolKey, target, port, default);
            // The result is always cached under the tool key that ran. It is shown only if that
            // tool is still the selected mode, because the user can switch modes while the probe
            // is awaited.
            this.ServiceStatusByKey[toolKey] = result;
            if (string.Equals(this.UpdateUrl, toolKey, StringComparison.OrdinalIgnoreCase))
                this.ShowToolResult(result);
        }
        finally
        {
            this.AnalyzerToolStartButton.IsEnabled = true;
        }
    }

    private void ShowErrorMessage(string toolKey)
    {
        // Despite its name, this writes the "running" status in the muted brush.
        this.AnalyzerToolStateText.Text = "Running " + toolKey.ToUpperInvariant() + "...";
        this.AnalyzerToolStateText.Foreground = ThemeBrushes.Muted;
    }

    private void ShowToolResult(ProbeResult2 result)
    {
        // The port is appended only for a positive TcpPort, so a TCP result reads like "host:443"
        // and others show just the target.
        string target = result.TcpPort > 0 ? result.Target + ":" + result.TcpPort : result.Target;
        // Status line: tool, target, done or failed, duration in seconds to one decimal, local
        // start time, then the probe output after the detail separator.
        this.AnalyzerToolStateText.Text = result.Tool.ToUpperInvariant() + " " + target + " - " + (result.Success ? "done" : "failed") +
            " in " + result.Duration.TotalSeconds.ToString(StringTable.OneDecimalFormat()) + " s (" + result.StartedAt.ToLocalTime().ToString(StringTable.LoadCachedString783()) + ")" +
            StringTable.DetailSeparator() + result.Output;
        this.AnalyzerToolStateText.Foreground = result.Success ? ThemeBrushes.Text : ThemeBrushes.Danger;
    }

    private void ShowResultFor(string toolKey)
    {
        // Shows the cached result for the tool if one exists. Otherwise it shows a prompt in the
        // muted brush.
        if (this.ServiceStatusByKey.TryGetValue(toolKey, out ProbeResult2? result))
        {
            this.ShowToolResult(result);
            return;
        }

        this.AnalyzerToolStateText.Text = "Enter a target and press Start.";
        this.AnalyzerToolStateText.Foreground = ThemeBrushes.Muted;
    }

    private void AnalyzerToolMode_Checked(object sender, RoutedEventArgs e)
    {
        // Returns while the port border field is still null, so the mode switch never touches
        // unset controls.
        if (this.AnalyzerTcpPortBorder is null)
            return;
        this.UpdateUrl = sender == this.AnalyzerTcpPingRadio
            ? StringTable.LoadCachedString934()
            : sender == this.AnalyzerPingRadio
                ? StringTable.PingToolKey()
                : StringTable.TraceToolKey();
        // The port field is visible only in TCP ping mode.
        this.AnalyzerTcpPortBorder.Visibility = sender == this.AnalyzerTcpPingRadio ? Visibility.Visible : Visibility.Collapsed;
        this.ShowResultFor(this.UpdateUrl);
    }

    private async void AnalyzerToolsTabButton_Click(object sender, RoutedEventArgs e)
    {
        this.ShowAnalyzerTab(StringTable.LoadCachedString759());
        this.ShowResultFor(this.UpdateUrl);
        await this.LoadAnalyzerToolInfoAsync();
    }

    /// <summary>
    /// Animates connectProgress one percent at a time up to target, with both clamped to 0..100.
    /// Moving backwards or staying put jumps straight there. Example: current 40, target 60,
    /// duration 600 gives 600/20 = 30 ms per step. Steps 41 to 59 wait after each update, and step
    /// 60 does not, so there are 19 waits.
    /// </summary>
    private async Task RunConnectStepAsync(int target, string stage, int steps, int duration)
    {
        target = Math.Clamp(target, 0, 100);
        int current = Math.Clamp(this.connectProgress, 0, 100);
        if (target <= current)
        {
            this.SetConnectProgress(target, stage, steps);
            return;
        }

        // The per-step delay never drops below 12 ms, and the inner Max avoids division by zero.
        int delay = Math.Max(12, duration / Math.Max(1, target - current));
        int previousSteps = Math.Max(0, steps - 1);
        this.ConnectStageText.Text = stage;
        for (int step = current + 1; step <= target; step++)
        {
            bool isLast = step == target;
            // Intermediate steps report steps-1 and only the final step reports steps, so the step
            // count advances once the bar reaches target.
            this.SetConnectProgress(step, stage, isLast ? steps : previousSteps);
            if (isLast)
                continue;

            await Task.Delay(delay);
        }
    }

    private async Task HandleTunnelFallbackAsync()
    {
        if (TunnelManager.FallbackMarkerExists())
        {
            // The marker is cleared before the dialog, so the warning is logged and shown once per
            // marker.
            TunnelManager.ClearFallbackMarker();
            FileLogger.LogError(StringTable.LoadCachedString744(), StringTable.TunnelFallbackEvent(), StringTable.TunnelFallbackLog(), null);
            MessageBoxHelper.ShowConfirm(
                StringTable.TunnelFallbackTitle(),
                StringTable.TunnelFallbackIntro() + MainWindow.DecorateText(StringTable.TextAt10256()) + StringTable.TunnelFallbackMiddle() + MainWindow.DecorateText(StringTable.TunnelFallbackSetting()) + StringTable.TunnelFallbackOutro(),
                StringTable.TextAt7330(),
                null,
                MessageBoxImage.Warning,
                null);
            await this.SaveSettingsAsync();
        }
    }

    private async void AutoSwitchMode_Changed(object sender, RoutedEventArgs e)
    {
        // While isRewardsLoaded is true, the change is not copied into settings or saved.
        if (this.isRewardsLoaded) return;

        this.SaveSettingsFromUi();
        await SettingsStore.SaveAsync(this.settings);
    }

    private async void AppCategoryCard_Click(object sender, RoutedEventArgs e)
    {
        // Marking the event handled stops the click from continuing to bubble up the element tree.
        e.Handled = true;
        if (sender is not Button button || button.Tag is not Application2 app)
            return;

        this.settings.PinnedAppIds ??= [];
        // Matching ignores case, so IDs that differ only in casing count as the same pin.
        int i = this.settings.PinnedAppIds.FindIndex(pinnedId => string.Equals(pinnedId, app.Id, StringComparison.OrdinalIgnoreCase));
        if (i >= 0)
        {
            this.settings.PinnedAppIds.RemoveAt(i);
            app.IsPinned = false;
        }
        else if (this.settings.PinnedAppIds.Count >= 6)
        {
            MessageBoxHelper.Show(
                StringTable.PinLimitTitle(),
                StringTable.PinLimitMessage(),
                MessageBoxButton.OK,
                MessageBoxImage.Information,
                null);
            return;
        }
        else
        {
            this.settings.PinnedAppIds.Add(app.Id);
            app.IsPinned = true;
        }

        this.RefreshAppList();

        try
        {
            await SettingsStore.SaveAsync(this.settings);
        }
        catch
        {
        }
    }

    private async void DownloadAppCategoryCard_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button button || button.Tag is not Application2 application)
            return;

        bool select = !application.IsSelected;
        // Only selecting is limited, to 5 selected apps. Deselecting always proceeds.
        if (select && this.AppEntries.Count(app => app.IsSelected) >= 5)
        {
            MessageBoxHelper.Show(
                StringTable.SelectionLimitPrefix() + 5 + StringTable.SelectionLimitSuffix(),
                StringTable.TextAt624(),
                MessageBoxButton.OK,
                MessageBoxImage.Information,
                null);
            return;
        }

        application.IsSelected = select;
        // The app is removed from the auto-added list in both directions, so a manual toggle
        // overrides any automatic addition.
        this.settings.AutoAddedAppIds.RemoveAll(id => string.Equals(id, application.Id, StringComparison.OrdinalIgnoreCase));

        // LogLines is rebuilt from scratch as the ordered, case-insensitive union of process names
        // of all selected apps. Example: A [x.exe, Y.exe] and B [y.exe] give [x.exe, Y.exe].
        this.LogLines.Clear();
        foreach (var selectedApp in this.AppEntries.Where(app => app.IsSelected))
            foreach (var processName in selectedApp.Processes)
                if (!this.LogLines.Contains(processName, StringComparer.OrdinalIgnoreCase))
                    this.LogLines.Add(processName);

        this.AppsListBox.Items.Refresh();
        this.DownloadAppsListBox.Items.Refresh();
        this.UpdateAppCounts();

        if (this.settings.RememberApplications)
        {
            // A copy of the process list is stored, so later rebuilds of LogLines do not alter the
            // saved settings object's list.
            this.settings.SelectedApplications = this.LogLines.ToList();
            await SettingsStore.SaveAsync(this.settings);
        }

        // The connected-apps list is rebound to a fresh list of the selected apps when that
        // control exists.
        if (this.ConnectedAppsList is not null)
            this.ConnectedAppsList.ItemsSource = this.AppEntries.Where(app => app.IsSelected).ToList();
    }

    private async void ApplyPreset_Click(object sender, RoutedEventArgs e)
    {
        // Delegates to the high preset handler with the same sender and arguments.
        this.PcHighPreset_Click(sender, e);
    }
}
