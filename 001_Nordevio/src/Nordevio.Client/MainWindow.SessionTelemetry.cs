using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime;
using System.Security.Principal;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ApiClient;
using App.Applications;
using App.Multimedia;
using Resources;
using Tunnel;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        private bool isVlanCreatePending;
        private string? referralCode;
        private string? referralLink;

        private async Task SendHeartbeatAsync(bool force = false)
        {
            if (isVlanCreatePending || string.IsNullOrWhiteSpace(activityDetails))
            {
                return;
            }

            if (!force && DateTime.UtcNow - LastDiagnosticsRun < TimeSpan.FromMinutes(30))
            {
                return;
            }

            isVlanCreatePending = true;

            try
            {
                try
                {
                    await ApiClient.CheckInAsync(activityDetails, default);
                }
                catch (ApiException ex) when (ex.StatusCode == 401 && !string.IsNullOrWhiteSpace(shopCategory))
                {
                    if (!await RefreshSessionAsync()) return;
                    if (string.IsNullOrWhiteSpace(activityDetails)) return;
                    await ApiClient.CheckInAsync(activityDetails, default);
                }

                LastDiagnosticsRun = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                FileLogger.LogWarning(
                    "AccountHeartbeat",
                    "HeartbeatFailed",
                    ex.GetType().Name,
                    null);
            }
            finally
            {
                isVlanCreatePending = false;
            }
        }

        private async Task SubmitReportAsync(SessionReport report)
        {
            if (string.IsNullOrWhiteSpace(activityDetails) ||
                connectedServer is null ||
                connectedGame is null)
            {
                return;
            }

            var diagnosisUpload = UploadDiagnosisAsync(report);

            try
            {
                using var timeout =
                    new CancellationTokenSource(TimeSpan.FromSeconds(3));

                var payload = new Dictionary<string, object?>
                {
                    ["sessionId"] = connectedGame.Id,
                    ["connectionId"] = connectedServer.Id,
                    ["averageMs"] = report.AverageLatencyMs,
                    ["minimumMs"] = report.MinimumLatencyMs,
                    ["maximumMs"] = report.MaximumLatencyMs,
                    ["jitterMs"] = report.AverageJitterMs,
                    ["packetLossPercent"] = report.PacketLossPercent,
                    ["spikeCount"] = report.PingSpikeCount,
                    ["disconnectCount"] = report.DisconnectCount,
                    ["stabilityScore"] = report.StabilityScore,
                    ["nordevioScore"] = report.NordevioScore,
                    ["durationSeconds"] = Math.Max(1, (int)report.Duration.TotalSeconds),
                    ["serverSelectionHash"] = referralCode,
                    ["nordevioVersion"] = StringTable.ClientVersion()
                };

                await ApiClient.SendTelemetryAsync(
                    activityDetails,
                    payload,
                    timeout.Token);
                RateLimiter.Reset("client-telemetry");
            }
            catch (Exception ex)
            {
                if (RateLimiter.TryAcquire(
                    "client-telemetry",
                    out var failures,
                    3,
                    null))
                {
                    FileLogger.LogEventInformation(
                        "client-analytics",
                        "TelemetryUploadFailed",
                        ex,
                        $"failures={failures}",
                        null);
                }
            }

            await diagnosisUpload;
        }

        private async Task UploadDiagnosisAsync(SessionReport report)
        {
            referralLink = null;

            if (!settings.BasicAnalytics ||
                string.IsNullOrWhiteSpace(activityDetails) ||
                connectedServer is null ||
                connectedGame is null)
            {
                return;
            }

            try
            {
                using var timeout =
                    new CancellationTokenSource(TimeSpan.FromSeconds(3));

                DiagnosisInfo diagnosis = report.Diagnosis;

                referralLink = await ApiClient.SubmitReportAsync(
                    activityDetails,
                    new Dictionary<string, object?>
                    {
                        ["action"] =
                            StringTable.ReportActionValue(),
                        ["sessionId"] =
                            connectedGame.Id,
                        ["connectionId"] =
                            connectedServer.Id,
                        ["startedAt"] =
                            report.
                                StartedAt.
                                ToString(
                                    "O"),
                        ["durationSeconds"] =
                            Math.Max(
                                1,
                                (int)report.
                                    Duration.
                                    TotalSeconds),
                        ["averageMs"] =
                            report.
                                AverageLatencyMs,
                        ["minimumMs"] =
                            report.
                                MinimumLatencyMs,
                        ["maximumMs"] =
                            report.
                                MaximumLatencyMs,
                        ["jitterMs"] =
                            report.
                                AverageJitterMs,
                        ["packetLossPercent"] =
                            report.
                                PacketLossPercent,
                        ["spikeCount"] =
                            report.
                                PingSpikeCount,
                        ["disconnectCount"] =
                            report.
                                DisconnectCount,
                        ["stabilityScore"] =
                            report.
                                StabilityScore,
                        ["nordevioScore"] =
                            report.
                                NordevioScore,
                        ["isUnstable"] =
                            diagnosis?.
                                IsUnstable ??
                            false,
                        ["unstableCause"] =
                            diagnosis?.
                                Cause ??
                            string.Empty,
                        ["diagnosis"] =
                            diagnosis is null
                                ? null
                                : new Dictionary<string, object?>
                                {
                                    ["totalProbes"] =
                                        diagnosis.
                                            TotalProbes,
                                    ["localBad"] =
                                        diagnosis.
                                            LocalBad,
                                    ["internetBad"] =
                                        diagnosis.
                                            InternetBad,
                                    ["infrastructureBad"] =
                                        diagnosis.
                                            InfraBad,
                                    ["lossPercent"] =
                                        diagnosis.
                                            TunnelLossPercent,
                                    ["entryLossPercent"] =
                                        diagnosis.
                                            EntryLossPercent,
                                    ["entryAverageMs"] =
                                        diagnosis.
                                            EntryAverageMs,
                                    ["reasonCodes"] =
                                        diagnosis.
                                            ReasonCodes,
                                    ["gatewayAverageMs"] =
                                        diagnosis.
                                            GatewayAverageMs,
                                    ["gatewaySlowPercent"] =
                                        diagnosis.
                                            GatewaySlowPercent,
                                    ["entryUdpLossPercent"] =
                                        diagnosis.
                                            EntryUdpLossPercent,
                                    ["entryUdpAverageMs"] =
                                        diagnosis.
                                            EntryUdpAverageMs,
                                    ["lossBursts"] =
                                        diagnosis.LossBursts,
                                    ["longestLossRunSeconds"] =
                                        diagnosis.
                                            LongestLossRunSeconds,
                                    ["timeline"] =
                                        diagnosis.Timeline,
                                    ["tunneledDomains"] =
                                        this.ProfileName,
                                    ["tunneledApplications"] =
                                        this.ProfileEmail,
                                    ["events"] =
                                        this.BuildAdapterStatsPayload()
                                },
                        ["serverSelectionHash"] =
                            this.referralCode,
                        ["nordevioVersion"] =
                            StringTable.ClientVersion()
                    },
                    timeout.Token);
            }
            catch (Exception ex)
            {
                FileLogger.LogWarning(
                    "client-analytics",
                    "AnalyticsUploadFailed",
                    ex.GetType().Name,
                    null);
            }
        }

        private async Task<bool> SwitchServerAsync(RouteEntry target, bool disconnectFirst)
        {
            if (isQuitRequested ||
                friendConnection is null ||
                connectedServer is null ||
                string.IsNullOrWhiteSpace(activityDetails))
            {
                return false;
            }

            isQuitRequested = true;
            var keyPair = friendConnection;

            try
            {
                try
                {
                    SetConnectionStatus(
                        StringTable.SwitchStatusTitle(),
                        ThemePalette.WarningHex,
                        StringTable.GetString6420() + target.Name + StringTable.SwitchStatusSuffix());

                    await RunDiagnosisAsync(false);
                    ResetConnectedState();

                    if (disconnectFirst)
                    {
                        isClosingToTray = true;
                        await TunnelManager.StopTunnelWithLockAsync();
                        isClosingToTray = false;
                    }

                    await CheckServicesAsync();
                    DiagnosticsTimer.Stop();
                    lastToastMessage = null;

                    var session = await ApiClient.CreateSessionAsync(
                        activityDetails,
                        target.Id,
                        keyPair.PublicKey,
                        true,
                        connectedGame?.Slug,
                        default,
                        null);

                    if (string.IsNullOrWhiteSpace(session.SessionId))
                    {
                        throw new InvalidOperationException(StringTable.MissingSessionMessage());
                    }

                    lastToastMessage = session.SessionId;
                    friendWatcher = session.Connection;

                    TunnelManager.ApplyCachedWireGuardInventory(RouteGroups);
                    isOwnerToolsVisible = target.UsesDpiProtection;
                    await TunnelManager.ConnectAsync(
                        keyPair,
                        session.Connection,
                        ExcludedNames,
                        IncludedNames,
                        isOwnerToolsVisible,
                        null,
                        target.Id,
                        target.Code,
                        target.ServerMode,
                        connectedGame?.Slug,
                        settings.RoutingProtocol,
                        target);

                    connectedServer = target;
                    isConnected = true;
                    isClosingToTray = false;
                    DiagnosticsTimer.Start();
                    ConnectButton.Content = StringTable.TextAt12781();

                    SetConnectionStatus(
                        StringTable.TextAt12791(),
                        ThemePalette.SuccessHex,
                        StringTable.SwitchSucceededDetail());

                    FileLogger.LogWarning(
                        StringTable.LoadCachedString744(),
                        StringTable.GetString6421(),
                        StringTable.ServerIdPrefix() + target.Id,
                        null);

                    ShowConnectedPage(connectedGame, target);
                    return true;
                }
                catch (Exception ex)
                {
                    FileLogger.LogEventInformation(
                        StringTable.LoadCachedString744(),
                        StringTable.GetString6422(),
                        ex,
                        StringTable.ServerCodePrefix() + target.Code,
                        null);

                    isClosingToTray = false;
                    isConnected = false;
                    isQuitRequested = false;

                    await CheckServicesAsync();

                    if (settings.AutoReconnect)
                    {
                        await RestartSessionAsync();
                    }
                    else
                    {
                        SetConnectionStatus(
                            StringTable.SwitchFailedTitle(),
                            ThemePalette.DangerHex,
                            StringTable.SwitchFailedDetail());
                    }

                    return isConnected;
                }
            }
            finally
            {
                isQuitRequested = false;
            }
        }
    }
}
