/*
 * Runs one tunnel at a time: it connects through a native tunnel handle or, in the TCP transport,
 * through ResourceCleanup; it also probes a route's latency, asks a helper process for ping times,
 * and tears everything down. Callers first pass the app and route inventory to
 * ApplyCachedWireGuardInventory. ConnectAsync then tries UDP, unless that endpoint failed within
 * the last ten minutes, and in auto mode falls back to TCP. Connect, probe and disconnect are
 * serialized by _lock and each starts with CleanupAsync, so the static handle, config path,
 * session id and route lists are cleared before a new tunnel fills them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Multimedia;
using Nordevio.Client.Services;
using Resources;

namespace Tunnel;

public static partial class TunnelManager
{
    private const string ProbeHelperFileName = "NordevioProbeHelper.exe";
    /// <summary>
    /// 600000 ms is ten minutes. UdpRecentlyFailedAnywhere and
    /// WasUdpLiveTestedHostnameFailedRecently compare this against differences of
    /// Environment.TickCount64 readings, so the window does not depend on wall-clock changes.
    /// </summary>
    private const long UdpFailureMemoryMs = 600000L;
    public const bool EnabledByDefault = true;
    internal const int diagnosticLineLimit = 40;
    internal const int retryCount = 3;

    /// <summary>
    /// Serializes ConnectCoreAsync, RunProbeAsync, StopTunnelWithLockAsync, DisconnectAsync and
    /// ShutdownWithTimeoutAsync. SemaphoreSlim is not reentrant, so code holding it calls
    /// CleanupAsync directly, and CleanupAsync does not take it. ForceStopAsync and
    /// ShutdownBlocking run without it.
    /// </summary>
    private static readonly SemaphoreSlim _lock = new(1, 1);
    /// <summary>
    /// IntPtr.Zero means no native handle is held. IsRunning and CleanupAsync test for Zero.
    /// CreateWgbpHandle rejects both Zero and -1 before a value is stored here. CleanupAsync
    /// releases the handle and puts Zero back.
    /// </summary>
    private static IntPtr _wgbpHandle = IntPtr.Zero;
    private static string? _activeConfigPath;
    private static bool _tunnelActive;
    private static string? _sessionId;
    /// <summary>
    /// Set to true only by the TCP branch of ConnectCoreAsync, after ResourceCleanup.StartAsync
    /// succeeds. While it is true, IsRunning, GetTunnelAdapterInfo, GetTrafficStats and
    /// CleanupAsync use the ResourceCleanup path instead of the native handle. CleanupAsync and
    /// ForceStopAsync reset it.
    /// </summary>
    private static bool _usingWireGuardNt;
    /// <summary>
    /// Built once from a prefix plus the BrowserFinder.Browsers names joined with the list
    /// separator. BuildConfigAsync writes it as the excluded-applications value of every config,
    /// and ConnectCoreAsync logs it next to the allowed app list.
    /// </summary>
    private static readonly string _wireGuardProductName = string.Concat(StringTable.ExcludedProcessPrefix(), string.Join(StringTable.TextAt20504(), BrowserFinder.Browsers));

    /// <summary>
    /// These four lists are written only by ApplyCachedWireGuardInventory and read at connect time.
    /// Each is replaced as a whole rather than changed in place, so a reader that copied the
    /// reference first, as ConnectCoreAsync does with _fullTunnelRoutes, sees one consistent list.
    /// </summary>
    private static IReadOnlyList<string> _fullTunnelRoutes = Array.Empty<string>();
    private static IReadOnlyList<string> _splitRoutes = Array.Empty<string>();
    private static IReadOnlyList<string> _splitRouteProcesses = new List<string>();
    private static IReadOnlyList<string> _sharedProcesses = new List<string>();

    /// <summary>
    /// The helper process and its redirected streams are guarded by _helperLock. Each write of a
    /// request and read of its reply happens under that lock, so replies cannot be paired with the
    /// wrong request.
    /// </summary>
    private static readonly SemaphoreSlim _helperLock = new(1, 1);
    private static Process? _helperProcess;
    private static StreamWriter? _helperInput;
    private static StreamReader? _helperOutput;

    private static readonly object _activationOutputLock = new();
    /// <summary>
    /// Native log lines that OnNativeLog receives, trimmed to the latest 500. CreateWgbpHandle
    /// clears the list, so after a failure it holds what the native side reported for the current
    /// handle. All access goes through _activationOutputLock.
    /// </summary>
    private static readonly List<string> _activationOutput = new();
    /// <summary>
    /// Keyed by host name without case sensitivity. Each successful DNS lookup in
    /// ResolveEndpointAsync stores its address here, and a later call uses it only when all of its
    /// lookups fail.
    /// </summary>
    private static readonly ConcurrentDictionary<string, IPAddress> _resolvedEndpointCache = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// The native side is given a function pointer made from this delegate. Keeping the delegate in
    /// a static readonly field stops the garbage collector from collecting it while the native side
    /// may still call through that pointer.
    /// </summary>
    private static readonly WireSockSdkNative.LogCallback _activationOutputCallback = new(OnNativeLog);
    /// <summary>
    /// ConnectCoreAsync and RunProbeAsync create this file before they touch the native tunnel and
    /// delete it in their finally blocks, so a marker found outside those calls shows that one of
    /// them stopped before its finally ran.
    /// </summary>
    private static readonly string FallbackMarkerPath = Path.Combine(FileLogger.LogDirectory, StringTable.FallbackMarkerFileName());

    // Endpoints whose UDP connection recently failed; they are remembered for ten minutes so that
    // later connects go straight to the TCP fallback.
    private static readonly ConcurrentDictionary<string, long> s_udpFailedEndpointsTickCount = new(StringComparer.OrdinalIgnoreCase);
    private static long s_udpFailedAnyTickCount; // tick count of the most recent UDP failure anywhere

    /// <summary>
    /// Set by ShutdownWithTimeoutAsync and cleared at the start of each ConnectAsync. While it is
    /// set, a failed UDP attempt is rethrown instead of falling back to TCP, and the failed
    /// endpoint is not marked in EndpointSelector. It is volatile because shutdown usually runs on
    /// a different thread from the connect.
    /// </summary>
    private static volatile bool _shutdownRequested;
    /// <summary>
    /// True for the whole of a ConnectAsync call, from its first line to its finally block,
    /// including any TCP fallback. ShutdownWithTimeoutAsync logs its value.
    /// </summary>
    public static volatile bool ConnectInProgress;

    /// <summary>
    /// Used by RunProbeAsync as the one-second timeout for each echo sample, covering both the send
    /// and the receive.
    /// </summary>
    internal static readonly TimeSpan helperPollInterval = TimeSpan.FromMilliseconds(1000);

    /// <summary>
    /// Raised with sender null and value 0 by CleanupAsync, after a ResourceCleanup tunnel is
    /// stopped or a native handle is released.
    /// </summary>
    public static event EventHandler<int>? TunnelProcessExited;

    public static bool IsUsingWireGuardNt => _usingWireGuardNt;

    /// <summary>
    /// Read at connect time, where it decides whether a leftover network lock is reset; on
    /// disconnect; and in CleanupAsync, where the lock is kept only when this flag and the caller's
    /// keepNetworkLock argument are both true.
    /// </summary>
    public static bool KillSwitchEnabled { get; set; }

    /// <summary>
    /// Set to true only after a TCP fallback attempt in ConnectAsync succeeds, together with
    /// LastFallbackReason. Both are reset when each ConnectAsync starts.
    /// </summary>
    public static bool LastConnectFellBackToTcp { get; private set; }
    public static string LastFallbackReason { get; private set; } = StringTable.EmptyTextAt9382();

    public static void ApplyCachedWireGuardInventory(IEnumerable<(IReadOnlyCollection<string> Processes, IReadOnlyCollection<string> Routes)> selectedItems)
    {
        var items = selectedItems.ToList();
        var routedItems = items.Where(x => x.Routes.Count > 0).ToList();
        var unroutedItems = items.Where(x => x.Routes.Count == 0).ToList();

        // A local function, so the route list is built only in the full or split case that needs
        // it. Names are trimmed, blank entries are dropped, and duplicates that differ only in
        // case collapse to the first one seen.
        List<string> CollectRoutes() => routedItems
            .SelectMany(x => x.Routes)
            .Select(route => route.Trim())
            .Where(route => route.Length > 0)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        // An empty selection, or one where any item lacks routes, gives no full-tunnel routes.
        _fullTunnelRoutes = items.Count <= 0 || routedItems.Count != items.Count
            ? Array.Empty<string>()
            : CollectRoutes();

        // Split routing needs at least one routed item and at least one unrouted item. So
        // _fullTunnelRoutes and _splitRoutes are never both non-empty.
        _splitRoutes = routedItems.Count <= 0 || routedItems.Count >= items.Count
            ? Array.Empty<string>()
            : CollectRoutes();

        // Processes are compared without case sensitivity. A routed process that also appears in
        // an unrouted item counts as shared; the others become split-route processes.
        var unroutedProcesses = new HashSet<string>(unroutedItems.SelectMany(x => x.Processes), StringComparer.OrdinalIgnoreCase);
        var routedProcesses = routedItems
            .SelectMany(x => x.Processes)
            .Where(process => !string.IsNullOrWhiteSpace(process))
            .Select(process => process.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        // Both process lists depend on split routing. In full-tunnel mode or with an empty
        // selection they are reset to empty lists.
        _splitRouteProcesses = _splitRoutes.Count > 0
            ? routedProcesses.Where(process => !unroutedProcesses.Contains(process)).ToList()
            : new List<string>();
        _sharedProcesses = _splitRoutes.Count > 0
            ? routedProcesses.Where(process => unroutedProcesses.Contains(process)).ToList()
            : new List<string>();
    }

    /// <summary>
    /// Writes the current UTC time in the string table's format. Any failure to create the
    /// directory or the file is ignored, so a connect or probe goes ahead without the marker.
    /// </summary>
    private static void WriteFallbackMarker()
    {
        try
        {
            Directory.CreateDirectory(FileLogger.LogDirectory);
            File.WriteAllText(FallbackMarkerPath, DateTime.UtcNow.ToString(StringTable.LoadCachedString798()));
        }
        catch
        {
        }
    }

    private static void DeleteFallbackMarker()
    {
        try
        {
            if (File.Exists(FallbackMarkerPath))
            {
                File.Delete(FallbackMarkerPath);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Any exception while checking is reported as no marker.
    /// </summary>
    public static bool FallbackMarkerExists()
    {
        try
        {
            return File.Exists(FallbackMarkerPath);
        }
        catch
        {
            return false;
        }
    }

    public static void ClearFallbackMarker()
    {
        DeleteFallbackMarker();
    }

    /// <summary>
    /// A TCP-transport tunnel reports whatever ResourceCleanup.IsRunning reports. Otherwise there
    /// is no tunnel without a handle. If the native query throws, the getter returns the last value
    /// this class stored in _tunnelActive.
    /// </summary>
    public static bool IsRunning
    {
        get
        {
            if (_usingWireGuardNt)
            {
                return ResourceCleanup.IsRunning;
            }

            if (_wgbpHandle == IntPtr.Zero)
            {
                return false;
            }

            try
            {
                WireSockSdkNative.EnsureResolver();
                return WireSockSdkNative.wgbp_get_tunnel_active(_wgbpHandle);
            }
            catch
            {
                return _tunnelActive;
            }
        }
    }

    /// <summary>
    /// Any exception from resolving or calling the native library is reported as no active lock, so
    /// status logging and the callers here carry on.
    /// </summary>
    public static bool IsNetworkLockActive()
    {
        try
        {
            WireSockSdkNative.EnsureResolver();
            return WireSockSdkNative.wg_is_network_lock_active();
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Does nothing without a current session id, because every entry is written against that
    /// session. An exception while reading IsRunning is logged as not running. The detail line
    /// records the reason, loss, failures, running state, network lock state and the current tick
    /// count.
    /// </summary>
    public static void LogTunnelStatus(string reason, int failures, double lossPercent)
    {
        string? sessionId = _sessionId;
        if (string.IsNullOrWhiteSpace(sessionId))
        {
            return;
        }

        bool running;
        try
        {
            running = IsRunning;
        }
        catch
        {
            running = false;
        }

        string details = string.Concat(
            StringTable.ReasonLabel(), reason,
            StringTable.LossLabel(), lossPercent.ToString(StringTable.TextAt12665()), StringTable.TextAt7070(),
            StringTable.FailuresLabel(), failures.ToString(), StringTable.TextAt7070(),
            StringTable.RunningLabel(), running.ToString(), StringTable.TextAt7070(),
            StringTable.NetworkLockLabel(), IsNetworkLockActive().ToString(), StringTable.TextAt7070(),
            StringTable.TickLabel(), Environment.TickCount64.ToString());
        SessionLogger.WriteServerInfo(sessionId, StringTable.LoadCachedString761(), StringTable.TunnelStatusEvent(), details);
    }

    /// <summary>
    /// Zero means no failure has been recorded. Example: a failure stored at tick 1,000,000 reads
    /// as recent at tick 1,500,000, since 500,000 is less than 600,000, and as not recent from tick
    /// 1,600,000 on.
    /// </summary>
    public static bool UdpRecentlyFailedAnywhere
    {
        get
        {
            long last = Interlocked.Read(ref s_udpFailedAnyTickCount);
            return last != 0 && Environment.TickCount64 - last < UdpFailureMemoryMs;
        }
    }

    /// <summary>
    /// Blank hosts are ignored. Otherwise the host's own timestamp and the global timestamp are
    /// both set to the same tick reading. Interlocked.Exchange makes the 64-bit store atomic next
    /// to the Interlocked.Read above.
    /// </summary>
    public static void RecordUdpFailure(string? endpointHost)
    {
        if (string.IsNullOrWhiteSpace(endpointHost))
        {
            return;
        }

        s_udpFailedEndpointsTickCount[endpointHost] = Environment.TickCount64;
        Interlocked.Exchange(ref s_udpFailedAnyTickCount, Environment.TickCount64);
    }

    /// <summary>
    /// Removes only the per-host entry. The global timestamp behind UdpRecentlyFailedAnywhere stays
    /// as it is until it ages out.
    /// </summary>
    public static void ClearUdpFailure(string? endpointHost)
    {
        if (!string.IsNullOrWhiteSpace(endpointHost))
        {
            _ = s_udpFailedEndpointsTickCount.TryRemove(endpointHost, out _);
        }
    }

    /// <summary>
    /// True only when this host, matched without case sensitivity, has a recorded failure less than
    /// ten minutes old. ConnectAsync uses this to go straight to TCP.
    /// </summary>
    private static bool WasUdpLiveTestedHostnameFailedRecently(string? endpointHost)
    {
        if (string.IsNullOrWhiteSpace(endpointHost))
        {
            return false;
        }

        return s_udpFailedEndpointsTickCount.TryGetValue(endpointHost, out var fail)
            && Environment.TickCount64 - fail < UdpFailureMemoryMs;
    }

    /// <summary>
    /// Connects the tunnel and falls back to the TCP transport when the UDP connection fails.
    /// </summary>
    public static async Task ConnectAsync(KeyPair keys, ConnectionConfig connection, IEnumerable<string> gameProcesses, IEnumerable<string> additionalApps, bool useDpiProtection = false, string? sessionId = null, string? serverName = null, string? serverCode = null, string? gameName = null, string? gameCode = null, string? transportMode = null, RouteEntry? route = null)
    {
        // Resets the result flags and the shutdown flag before any await, so callers reading them
        // during or after this call never see values left from an earlier connect.
        LastConnectFellBackToTcp = false;
        _shutdownRequested = false;
        LastFallbackReason = StringTable.EmptyTextAt9382();
        ConnectInProgress = true;

        try
        {
            // Any transport mode other than auto, or an auto request without a TCP endpoint, gets
            // exactly one attempt with the mode as given, with no fallback and no change to the
            // failure table.
            if (!string.Equals(transportMode, StringTable.AutoTransportMode(), StringComparison.OrdinalIgnoreCase)
                || string.IsNullOrWhiteSpace(connection.TcpEndpoint))
            {
                await ConnectCoreAsync(keys, connection, gameProcesses, additionalApps, useDpiProtection, sessionId, serverName, serverCode, gameName, gameCode, transportMode, route);
                return;
            }

            var games = gameProcesses.ToArray();
            var apps = additionalApps.ToArray();
            string fallbackReason = StringTable.DefaultFallbackReason();

            // A positive reachability check clears the host's recorded UDP failure, so a UDP
            // attempt is made even within the ten-minute window. A null or false result leaves the
            // record in place.
            bool? reachable = await NetworkCheck.IsEndpointReachableAsync(connection.Endpoint, default);
            if (reachable.GetValueOrDefault())
            {
                ClearUdpFailure(connection.Endpoint);
            }

            // A UDP failure recorded within ten minutes skips UDP and goes straight to TCP below,
            // with fallbackReason keeping its default value.
            if (!WasUdpLiveTestedHostnameFailedRecently(connection.Endpoint))
            {
                try
                {
                    await ConnectCoreAsync(keys, connection, games, apps, useDpiProtection, sessionId, serverName, serverCode, gameName, gameCode, transportMode, route);
                    ClearUdpFailure(connection.Endpoint);
                    return;
                }
                catch (Exception ex)
                {
                    // After a shutdown request the UDP error is passed to the caller unchanged and
                    // no TCP attempt is made.
                    if (_shutdownRequested)
                    {
                        throw;
                    }

                    RecordUdpFailure(connection.Endpoint);
                    // ConnectCoreAsync raises WireSockUnavailableException for native-load or
                    // driver errors. These get the driver-unavailable reason and every other
                    // exception gets the UDP-failed reason. Either way, the host is recorded so
                    // the next ten minutes skip UDP.
                    fallbackReason = ex is WireSockUnavailableException ? StringTable.DriverUnavailableReason() : StringTable.UdpFailedReason();
                    FileLogger.LogError(StringTable.LoadCachedString744(), StringTable.UdpConnectFailedEvent(), StringTable.ReasonLabel() + fallbackReason + StringTable.ErrorTypeLabel() + ex.GetType().Name, null);
                }
            }

            // A shutdown requested during the UDP attempt, or after a quick path that skipped it,
            // cancels the connect here instead of starting TCP.
            if (_shutdownRequested)
            {
                throw new OperationCanceledException(StringTable.ConnectCancelledMessage());
            }

            // If the TCP attempt throws, its exception reaches the caller and
            // LastConnectFellBackToTcp stays false. The flags and the warning are set only after
            // it succeeds.
            await ConnectCoreAsync(keys, connection, games, apps, useDpiProtection, sessionId, serverName, serverCode, gameName, gameCode, StringTable.TcpTransportMode(), route);
            LastConnectFellBackToTcp = true;
            LastFallbackReason = fallbackReason;
            FileLogger.LogWarning(StringTable.LoadCachedString744(), StringTable.TcpFallbackEvent(), StringTable.ReasonLabel() + fallbackReason, null);
        }
        finally
        {
            ConnectInProgress = false;
        }
    }

    /// <summary>
    /// Performs one connect attempt with the given transport. TCP goes through ResourceCleanup. Any
    /// other mode writes a config file and drives the native handle through create, start and
    /// wait-until-active. Both paths hold _lock, start or reuse a logging session, and remove any
    /// previous tunnel with CleanupAsync before building a new one.
    /// </summary>
    private static async Task ConnectCoreAsync(KeyPair keys, ConnectionConfig connection, IEnumerable<string> gameProcesses, IEnumerable<string> additionalApps, bool useDpiProtection = false, string? sessionId = null, string? serverName = null, string? serverCode = null, string? gameName = null, string? gameCode = null, string? transportMode = null, RouteEntry? route = null)
    {
        if (string.Equals(transportMode, StringTable.TcpTransportMode(), StringComparison.OrdinalIgnoreCase))
        {
            // The TCP path starts its session with an app count of 0 and waits for the lock with
            // no timeout, unlike the native path below.
            string tcpSessionId = string.IsNullOrWhiteSpace(sessionId) ? SessionLogger.StartSession(serverName, serverCode, gameName, gameCode, 0) : sessionId;
            await _lock.WaitAsync();
            try
            {
                try
                {
                    // CleanupAsync runs while the old _sessionId is still set, so the old session
                    // is abandoned before the new id is stored a few lines later.
                    await CleanupAsync(false);
                    await ResourceCleanup.StartAsync(keys, connection, tcpSessionId, route, gameProcesses, additionalApps);
                    _usingWireGuardNt = true;
                    _tunnelActive = true;
                    _sessionId = tcpSessionId;
                    await ProxyController.ApplyProxyAsync();
                }
                catch
                {
                    // On failure the new session is abandoned and the original exception is
                    // rethrown. Fields already set stay set until the next cleanup.
                    SessionLogger.AbandonSession(tcpSessionId, StringTable.TcpConnectFailedReason());
                    throw;
                }
            }
            finally
            {
                _lock.Release();
            }

            return;
        }

        // The count of distinct, non-blank names, matched without case sensitivity, is stored with
        // the new session. The helper entry added to allowedApps below is not counted.
        int appCount = gameProcesses.Concat(additionalApps)
            .Where(name => !string.IsNullOrWhiteSpace(name))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Count();
        string activeSessionId = string.IsNullOrWhiteSpace(sessionId) ? SessionLogger.StartSession(serverName, serverCode, gameName, gameCode, appCount) : sessionId;
        SessionLogger.WriteInfo(activeSessionId, StringTable.SessionCategory(), StringTable.ConnectRequestedEvent(), StringTable.GetString6476() + Environment.TickCount64);
        SessionLogger.WriteInfo(activeSessionId, StringTable.LockCategory(), StringTable.LockWaitEvent(), StringTable.LockWaitDetail());

        // Waits at most five seconds for _lock. On timeout the session is ended with an error,
        // abandoned, and the exception is thrown before the try block starts, so the finally that
        // releases the lock does not run for a lock this call never took.
        if (!await _lock.WaitAsync(TimeSpan.FromSeconds(5)))
        {
            var busy = new InvalidOperationException(StringTable.LockBusyMessage());
            SessionLogger.EndSessionWithError(activeSessionId, StringTable.LockCategory(), busy, StringTable.LockBusyDetail());
            SessionLogger.AbandonSession(activeSessionId, StringTable.LockBusyReason());
            throw busy;
        }

        try
        {
            try
            {
                SessionLogger.WriteInfo(activeSessionId, StringTable.LockCategory(), StringTable.CleanupStartedEvent(), null);
                await CleanupAsync(false);
                // Must come after CleanupAsync, because CleanupAsync abandons whatever session
                // _sessionId holds and then clears it. From here on OnNativeLog copies native
                // lines into this session.
                _sessionId = activeSessionId;
                WriteFallbackMarker();
                string dllPath = ResolveInstalledWireGuardDll();

                // Without the kill switch, a network lock left active by an earlier tunnel is
                // reset before connecting. Errors from that check are ignored so they do not block
                // the connect.
                if (!KillSwitchEnabled)
                {
                    try
                    {
                        WireSockSdkNative.EnsureResolver();
                        if (WireSockSdkNative.wg_is_network_lock_active())
                        {
                            WireSockSdkNative.wg_reset_network_lock();
                            SessionLogger.WriteInfo(activeSessionId, StringTable.SessionCategory(), StringTable.NetworkLockResetEvent(), null);
                        }
                    }
                    catch
                    {
                    }
                }

                SessionLogger.WriteInfo(activeSessionId, StringTable.NativeLogCategory(), StringTable.DllResolvedEvent(),
                    string.Concat(StringTable.DllFileLabel(), Path.GetFileName(dllPath), StringTable.ArchitectureLabel(), Environment.Is64BitProcess ? StringTable.X64Label() : StringTable.X86Label()));

                if (string.IsNullOrWhiteSpace(connection.ServerPublicKey))
                {
                    throw new InvalidOperationException(StringTable.MissingServerKeyMessage());
                }

                // The list is game and extra app names plus one fixed entry, the same name
                // GetHelperStreams uses as the helper's file name. Names are trimmed, blanks
                // dropped and duplicates removed without case sensitivity. Because of that fixed
                // entry, the list is not empty after this step.
                var allowedApps = gameProcesses.Concat(additionalApps)
                    .Append(StringTable.LoadString5392())
                    .Where(name => !string.IsNullOrWhiteSpace(name))
                    .Select(name => name.Trim())
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToArray();
                var fullRoutes = _fullTunnelRoutes;
                bool hasFullRoutes = fullRoutes.Count > 0;
                // Every app is routed when full-tunnel routes exist or when the auto marker
                // appears in the list. That exact match is case-sensitive, unlike the
                // de-duplication above it.
                bool routeAllApps = hasFullRoutes || allowedApps.Any(name => name == StringTable.AutoAppValue());
                bool relayStarted = false;

                // Split routing uses the NAT relay only if it starts. Split-route processes are
                // then removed from allowedApps, and the relay gets the split routes once the
                // tunnel is up. If the relay cannot start, every app stays on the tunnel list.
                if (!hasFullRoutes && _splitRoutes.Count > 0)
                {
                    if (await NatRelay.StartAsync(activeSessionId))
                    {
                        relayStarted = true;
                        var relayedProcesses = new HashSet<string>(_splitRouteProcesses, StringComparer.OrdinalIgnoreCase);
                        var relayedApps = allowedApps.Where(name => relayedProcesses.Contains(name)).ToArray();
                        allowedApps = allowedApps.Where(name => !relayedProcesses.Contains(name)).ToArray();
                        SessionLogger.WriteInfo(activeSessionId, StringTable.RoutingCategory(), StringTable.RelayStartedEvent(),
                            string.Concat(StringTable.RelayedAppsLabel(), string.Join(StringTable.TextAt20504(), relayedApps), StringTable.SharedAppsLabel(), string.Join(StringTable.TextAt20504(), _sharedProcesses), StringTable.ListSuffix()));
                    }
                    else
                    {
                        SessionLogger.WriteInfo(activeSessionId, StringTable.RoutingCategory(), StringTable.RelayUnavailableEvent(), StringTable.RelayUnavailableDetail());
                    }
                }

                // Removes the auto marker from the list so it is not written into the config as an
                // app name. In route-all mode the config gets no app list at all.
                if (routeAllApps)
                {
                    allowedApps = allowedApps.Where(name => name != StringTable.AutoAppValue()).ToArray();
                }

                // Only reachable when the list ends up empty without route-all, for example after
                // the relay took every listed name.
                if (allowedApps.Length == 0 && !routeAllApps)
                {
                    throw new InvalidOperationException(StringTable.NoAppsMessage());
                }

                // Same rule as in BuildConfigAsync, used here only for logging. Examples: 0 or
                // less gives 1420, 9000 gives 1500, 1000 gives 1280.
                int mtu = Math.Clamp(connection.Mtu <= 0 ? 1420 : connection.Mtu, 1280, 1500);
                // A count of comma-separated entries for logging only. Empty entries, as in
                // "a,,b", are counted as well.
                int allowedIpCount = string.IsNullOrWhiteSpace(connection.AllowedIps) ? 0 : connection.AllowedIps.Split(',').Length;
                SessionLogger.WriteInfo(activeSessionId, StringTable.RoutingCategory(), StringTable.RoutingPlanEvent(),
                    string.Concat(
                        StringTable.AppCountLabel(), allowedApps.Length.ToString(),
                        StringTable.RouteAllLabel(), routeAllApps.ToString(),
                        StringTable.RouteCountLabel(), fullRoutes.Count.ToString(),
                        StringTable.MtuLabel(), mtu.ToString(),
                        StringTable.DpiLabel(), useDpiProtection ? StringTable.EnabledText() : StringTable.DisabledText(),
                        StringTable.AllowedIpCountLabel(), allowedIpCount.ToString()));
                SessionLogger.WriteInfo(activeSessionId, StringTable.RoutingCategory(), StringTable.AppListEvent(),
                    string.Concat(StringTable.AppListLabel(), string.Join(StringTable.TextAt20504(), allowedApps), StringTable.ExcludedListLabel(), _wireGuardProductName, StringTable.ListSuffix()));

                // Turns a host-name endpoint into an IP:port pair before it is written to the
                // config. Literal addresses and endpoints without a port come back unchanged.
                string endpoint = await ResolveEndpointAsync(activeSessionId, connection.Endpoint);
                // In full-tunnel mode the allowed IPs are the inventory routes plus the probe host
                // route from BuildProbeRoute, joined with the list separator, and the server's
                // AllowedIps value is not used.
                string allowedIps = hasFullRoutes
                    ? string.Concat(string.Join(StringTable.TextAt20504(), fullRoutes), StringTable.TextAt20504(), BuildProbeRoute(route))
                    : connection.AllowedIps;
                _activeConfigPath = await BuildConfigAsync(StringTable.LoadCachedString744(), keys.PrivateKey, connection, allowedIps, routeAllApps ? null : allowedApps, useDpiProtection, endpoint, routeAllApps);
                SessionLogger.WriteInfo(activeSessionId, StringTable.RoutingCategory(), StringTable.ConfigWrittenEvent(), StringTable.ConfigWrittenDetail());

                // Creating the handle clears the native log buffer, so later output belongs to
                // this attempt. Each failure below throws, and the catch block cleans up.
                _wgbpHandle = CreateWgbpHandle();
                SessionLogger.WriteInfo(activeSessionId, StringTable.NativeLogCategory(), StringTable.HandleCreatedEvent(),
                    StringTable.HandleValidLabel() + (_wgbpHandle != IntPtr.Zero && _wgbpHandle != new IntPtr(-1)));

                if (!WireSockSdkNative.wgbp_create_tunnel_from_file_w(_wgbpHandle, _activeConfigPath))
                {
                    SessionLogger.WriteServerInfo(activeSessionId, StringTable.CreateTunnelCategory(), StringTable.CreateTunnelFailedEvent(), null);
                    throw new InvalidOperationException(StringTable.CreateTunnelFailedMessage());
                }

                SessionLogger.WriteInfo(activeSessionId, StringTable.CreateTunnelCategory(), StringTable.CreateTunnelSucceededEvent(), null);

                if (!WireSockSdkNative.wgbp_start_tunnel(_wgbpHandle))
                {
                    SessionLogger.WriteServerInfo(activeSessionId, StringTable.StartTunnelCategory(), StringTable.StartTunnelFailedEvent(), null);
                    throw new InvalidOperationException(StringTable.StartTunnelFailedMessage());
                }

                SessionLogger.WriteInfo(activeSessionId, StringTable.StartTunnelCategory(), StringTable.StartTunnelSucceededEvent(), null);

                var stopwatch = Stopwatch.StartNew();
                // Polls every 200 ms for up to eight seconds, about 40 checks, and records the
                // elapsed time whether or not the tunnel came up.
                bool active = await WaitForInterfaceUpAsync(_wgbpHandle, TimeSpan.FromSeconds(8));
                stopwatch.Stop();
                SessionLogger.WriteInfo(activeSessionId, StringTable.TunnelWaitCategory(), active ? StringTable.TunnelActiveEvent() : StringTable.TunnelTimeoutEvent(),
                    StringTable.ElapsedLabel() + stopwatch.ElapsedMilliseconds);

                if (!active)
                {
                    throw new InvalidOperationException(StringTable.TunnelTimeoutMessage());
                }

                // The config file is deleted once the tunnel is active. _activeConfigPath stays
                // set, so CleanupAsync tries again later. That second delete does nothing if the
                // file is already gone.
                if (!string.IsNullOrWhiteSpace(_activeConfigPath))
                {
                    await DeleteFileWithRetryAsync(_activeConfigPath);
                }

                _tunnelActive = true;
                var adapter = GetTunnelAdapterInfo();
                var traffic = GetTrafficStats();
                SessionLogger.WriteInfo(activeSessionId, StringTable.ConnectedCategory(), StringTable.ConnectedEvent(),
                    string.Concat(StringTable.AdapterFoundLabel(), adapter.Found.ToString(), StringTable.TrafficFoundLabel(), traffic.Found.ToString(), StringTable.RunningStateLabel(), IsRunning.ToString()));
                // The log session is ended on success, but _sessionId keeps its value. Native log
                // lines still go to it, and the next CleanupAsync abandons it.
                SessionLogger.EndSession(activeSessionId, StringTable.AdapterFoundLabel() + adapter.Found);

                // The proxy and relay are started only after the tunnel is confirmed active. A
                // failure in either one still goes to the catch below, which tears the tunnel
                // down.
                await ProxyController.ApplyProxyAsync();

                if (relayStarted)
                {
                    await NatRelay.StartRelayAsync(_splitRoutes, allowedApps, activeSessionId);
                }
            }
            catch (Exception ex)
            {
                // The native output is read before CleanupAsync runs. The last 30 lines go to the
                // session log, and the last 6, sanitized, go into the error detail and the
                // driver-error check.
                string output = GetRecentActivationOutput();
                if (!string.IsNullOrWhiteSpace(output))
                {
                    foreach (var line in output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).TakeLast(30))
                    {
                        SessionLogger.WriteMessage(activeSessionId, StringTable.NativeLogCategory(), line);
                    }
                }

                string outputTail = string.Join(
                    StringTable.LineSeparator(),
                    output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).TakeLast(6).Select(SessionLogger.Sanitize));
                SessionLogger.EndSessionWithError(activeSessionId, StringTable.ConnectFailedCategory(), ex,
                    string.Concat(StringTable.OutputLineCountLabel(), _activationOutput.Count.ToString(), StringTable.OutputTailLabel(), outputTail));

                // Drops any handle, config file and session this attempt created, so a failed
                // connect does not leave part of a tunnel behind.
                await CleanupAsync(false);

                // Missing-library, missing-entry-point and SEH errors, or driver markers in the
                // output or the message, are rethrown as WireSockUnavailableException.
                // ConnectAsync maps that type to the driver-unavailable fallback reason.
                bool nativeFailure = ex is DllNotFoundException || ex is EntryPointNotFoundException || ex is SEHException;
                if (nativeFailure || IsWireGuardDriverError(outputTail) || IsWireGuardDriverError(ex.Message))
                {
                    throw new WireSockUnavailableException(ex);
                }

                // Other failures mark the endpoint in EndpointSelector, unless shutdown caused
                // them, and then the original exception is rethrown.
                if (!_shutdownRequested)
                {
                    EndpointSelector.MarkFailed(connection.Endpoint);
                }

                throw;
            }
        }
        finally
        {
            // Runs on every path that took the lock, so the marker and the lock are released
            // whether the attempt succeeded or failed.
            DeleteFallbackMarker();
            _lock.Release();
        }
    }

    /// <summary>
    /// Brings up a temporary tunnel that routes only the probe host, sends ten UDP echo packets
    /// through it and reports median latency, jitter and loss. Errors become a failed ProbeResult
    /// with diagnostics instead of exceptions, and the finally block always tears the probe tunnel
    /// down.
    /// </summary>
    public static async Task<ProbeResult> RunProbeAsync(KeyPair keys, ConnectionConfig connection, RouteEntry route)
    {
        // A blank ProbeHost uses the default host. A ProbePort outside 1 to 65535, or a missing
        // one, becomes 29999, so 70000 and null both give 29999. A host that already has a slash
        // is used as allowed IPs as given; otherwise a colon chooses the IPv6 host suffix and
        // anything else the IPv4 suffix.
        string host = string.IsNullOrWhiteSpace(route.ProbeHost) ? StringTable.DefaultProbeHost() : route.ProbeHost.Trim();
        int port = route.ProbePort is > 0 and <= 65535 ? route.ProbePort.Value : 29999;
        string allowedIps = host.Contains('/')
            ? host
            : host.Contains(':') ? string.Concat(host, StringTable.Ipv6HostSuffix()) : string.Concat(host, StringTable.Ipv4HostSuffix());
        var diagnostics = new StringBuilder();
        diagnostics.AppendLine(StringTable.ProbeHeader());

        await _lock.WaitAsync();
        try
        {
            try
            {
                await CleanupAsync(false);
                WriteFallbackMarker();
                string dllPath = ResolveInstalledWireGuardDll();
                diagnostics.AppendLine(StringTable.DllPathLabel() + dllPath);
                diagnostics.AppendLine(StringTable.ProbeModeLine());
                diagnostics.AppendLine(string.Concat(StringTable.ServerLabel(), route.Name, StringTable.TextAt13056(), route.Code, StringTable.TextAt13058()));
                diagnostics.AppendLine(StringTable.ProbeDescriptionLine1());
                diagnostics.AppendLine(StringTable.ProbeDescriptionLine2());
                diagnostics.AppendLine(StringTable.ProbeDescriptionLine3());
                diagnostics.AppendLine(StringTable.ProbePortLabel() + port);
                diagnostics.AppendLine(StringTable.ProbeDescriptionLine4());
                diagnostics.AppendLine(StringTable.ProbeDescriptionLine5());
                diagnostics.AppendLine(StringTable.ProbeDescriptionLine6());
                diagnostics.AppendLine(StringTable.ProbeDescriptionLine7());
                diagnostics.AppendLine();

                // The probe config has no app list, no endpoint override and no route-all suffix,
                // and uses the route's own DPI setting.
                _activeConfigPath = await BuildConfigAsync(StringTable.ProbeConfigPrefix(), keys.PrivateKey, connection, allowedIps, null, route.UsesDpiProtection, null, false);
                diagnostics.AppendLine(StringTable.ConfigPathLabel() + _activeConfigPath);

                _wgbpHandle = CreateWgbpHandle();
                diagnostics.AppendLine(StringTable.HandleLabel() + _wgbpHandle.ToInt64().ToString(StringTable.HandleFormat()));

                // Output from handle creation is added straight away, because BuildProbeFailure
                // adds the buffer again only if a later step fails.
                string output = GetRecentActivationOutput();
                if (!string.IsNullOrWhiteSpace(output))
                {
                    diagnostics.AppendLine(StringTable.NativeOutputLabel());
                    diagnostics.AppendLine(output);
                }

                if (!WireSockSdkNative.wgbp_create_tunnel_from_file_w(_wgbpHandle, _activeConfigPath))
                {
                    // Each setup failure returns a failed result with a sample count of 10. The
                    // finally block still cleans up the partly built tunnel.
                    return BuildProbeFailure(StringTable.ProbeCreateFailedMessage(), diagnostics, 10);
                }

                diagnostics.AppendLine(StringTable.ProbeTunnelCreatedLine());

                if (!WireSockSdkNative.wgbp_start_tunnel(_wgbpHandle))
                {
                    return BuildProbeFailure(StringTable.ProbeStartFailedMessage(), diagnostics, 10);
                }

                diagnostics.AppendLine(StringTable.ProbeTunnelStartedLine());

                bool active = await WaitForInterfaceUpAsync(_wgbpHandle, TimeSpan.FromSeconds(8));
                diagnostics.AppendLine(StringTable.TunnelActiveLabel() + active);
                if (!active)
                {
                    return BuildProbeFailure(StringTable.ProbeTunnelTimeoutMessage(), diagnostics, 10);
                }

                if (!string.IsNullOrWhiteSpace(_activeConfigPath))
                {
                    await DeleteFileWithRetryAsync(_activeConfigPath);
                }

                // Waits a short time after the tunnel reports active and before sending the first
                // packet.
                await Task.Delay(250);

                int slashIndex = host.IndexOf('/');
                if (slashIndex > 0)
                {
                    host = host.Substring(0, slashIndex);
                }

                var family = host.Contains(':') ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
                using var client = new UdpClient(family);
                client.Connect(host, port);
                var samples = new List<long>();
                diagnostics.AppendLine();
                diagnostics.AppendLine(StringTable.SamplesHeader());

                // Sends up to ten samples but stops early when none of the first three got a
                // matching reply. Example: three timeouts in a row end the loop before attempt 4,
                // and the zero-reply check below returns a failure.
                for (int attempt = 1; attempt <= 10; attempt++)
                {
                    if (attempt > 3 && samples.Count == 0)
                    {
                        diagnostics.AppendLine(StringTable.NoReplyAfterLabel() + 3 + StringTable.AttemptsAbortedSuffix());
                        break;
                    }

                    // Each payload carries a new GUID and the attempt number. Only a byte-for-byte
                    // echo of this exact payload counts, so a late reply to an earlier attempt is
                    // logged as a mismatch.
                    string payloadText = string.Concat(StringTable.PayloadPrefix(), Guid.NewGuid().ToString(StringTable.GuidFormat()), StringTable.TextAt12773(), attempt.ToString());
                    byte[] payload = Encoding.ASCII.GetBytes(payloadText);

                    try
                    {
                        // One token limits both the send and the receive to helperPollInterval. A
                        // timeout shows up as OperationCanceledException and is logged as a
                        // timed-out sample.
                        using var cts = new CancellationTokenSource(helperPollInterval);
                        var stopwatch = Stopwatch.StartNew();
                        await client.SendAsync(payload, cts.Token);
                        var reply = await client.ReceiveAsync(cts.Token);
                        stopwatch.Stop();

                        if (reply.Buffer.AsSpan().SequenceEqual(payload))
                        {
                            samples.Add(stopwatch.ElapsedMilliseconds);
                            diagnostics.AppendLine(string.Concat(StringTable.SampleLabel(), attempt.ToString(), StringTable.TextAt13138(), stopwatch.ElapsedMilliseconds.ToString(), StringTable.TextAt12666()));
                        }
                        else
                        {
                            diagnostics.AppendLine(string.Concat(StringTable.SampleLabel(), attempt.ToString(), StringTable.MismatchSuffix()));
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        diagnostics.AppendLine(string.Concat(StringTable.SampleLabel(), attempt.ToString(), StringTable.TimeoutSuffix()));
                    }
                    catch (Exception ex)
                    {
                        diagnostics.AppendLine(string.Concat(StringTable.SampleLabel(), attempt.ToString(), StringTable.TextAt13138(), ex.GetType().Name, StringTable.TextAt13138(), ex.Message));
                    }

                    // A 40 ms pause between attempts, including after failed ones.
                    await Task.Delay(40);
                }

                int received = samples.Count;
                // Loss is always measured against ten samples. Example: 7 matched replies give (10
                // − 7) / 10 × 100 = 30 percent. An early stop with no replies is handled by the
                // failure return below.
                double lossPercent = (10 - received) / 10d * 100d;
                if (received == 0)
                {
                    return BuildProbeFailure(string.Concat(StringTable.NoRepliesPrefix(), host, StringTable.TextAt12773(), port.ToString(), StringTable.NoRepliesSuffix()), diagnostics, 10);
                }

                long[] sorted = samples.OrderBy(sample => sample).ToArray();
                // For an even count this takes the upper middle value. Example: sorted [20, 22,
                // 25, 30] gives index 2, which is 25.
                long median = sorted[sorted.Length / 2];
                double jitter = 0d;
                // Jitter is the mean absolute difference between consecutive samples in arrival
                // order. Example: [20, 30, 25] gives differences 10 and 5, so 7.5. It stays 0 with
                // a single sample.
                if (samples.Count > 1)
                {
                    var deltas = new List<long>();
                    for (int i = 1; i < samples.Count; i++)
                    {
                        deltas.Add(Math.Abs(samples[i] - samples[i - 1]));
                    }

                    jitter = deltas.Average();
                }

                string numberFormat = StringTable.TextAt7241();
                diagnostics.AppendLine();
                diagnostics.AppendLine(StringTable.SummaryHeader());
                diagnostics.AppendLine(string.Concat(StringTable.ReceivedLabel(), received.ToString(), StringTable.OfLabel(), 10.ToString()));
                diagnostics.AppendLine(string.Concat(StringTable.MedianLabel(), median.ToString(), StringTable.TextAt12666()));
                diagnostics.AppendLine(string.Concat(StringTable.JitterLabel(), jitter.ToString(numberFormat), StringTable.TextAt12666()));
                diagnostics.AppendLine(string.Concat(StringTable.LossPercentLabel(), lossPercent.ToString(numberFormat), StringTable.TextAt12669()));

                return new ProbeResult
                {
                    Success = true,
                    LatencyMs = median,
                    JitterMs = jitter,
                    PacketLossPercent = lossPercent,
                    SuccessfulSamples = received,
                    TotalSamples = 10,
                    Message = string.Concat(StringTable.ResultLatencyLabel(), median.ToString(), StringTable.ResultJitterLabel(), jitter.ToString(numberFormat), StringTable.ResultLossLabel(), lossPercent.ToString(numberFormat), StringTable.ResultSuffix()),
                    Diagnostics = diagnostics.ToString()
                };
            }
            catch (BadImageFormatException ex)
            {
                // Load and entry-point errors get their own messages. The full exception text goes
                // into the diagnostics so the failure can be traced.
                diagnostics.AppendLine(ex.ToString());
                return BuildProbeFailure(StringTable.BadImageMessage(), diagnostics, 10);
            }
            catch (DllNotFoundException ex)
            {
                diagnostics.AppendLine(ex.ToString());
                return BuildProbeFailure(StringTable.DllNotFoundMessage(), diagnostics, 10);
            }
            catch (EntryPointNotFoundException ex)
            {
                diagnostics.AppendLine(ex.ToString());
                return BuildProbeFailure(StringTable.EntryPointMessage(), diagnostics, 10);
            }
            catch (Exception ex)
            {
                diagnostics.AppendLine(ex.ToString());
                return BuildProbeFailure(ex.Message, diagnostics, 10);
            }
        }
        finally
        {
            // The probe tunnel and its config are removed on every path, including the early
            // failure returns. Then the marker is deleted and the lock released.
            await CleanupAsync(false);
            DeleteFallbackMarker();
            _lock.Release();
        }
    }

    /// <summary>
    /// Returns null when this class has no active tunnel or on any helper or parsing error.
    /// Cancellation is rethrown so the caller can tell it apart from a failed measurement. The host
    /// and port use the same defaults as RunProbeAsync.
    /// </summary>
    public static async Task<long?> MeasureLatencyAsync(RouteEntry route, CancellationToken cancellationToken)
    {
        if (!_tunnelActive)
        {
            return null;
        }

        string host = string.IsNullOrWhiteSpace(route.ProbeHost) ? StringTable.DefaultProbeHost() : route.ProbeHost.Trim();
        int slashIndex = host.IndexOf('/');
        if (slashIndex > 0)
        {
            host = host.Substring(0, slashIndex);
        }

        int port = route.ProbePort is > 0 and <= 65535 ? route.ProbePort.Value : 29999;

        try
        {
            return await PingThroughHelperAsync(host, port, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Talks to the helper with one line each way: it writes "host&lt;separator&gt;port" and
    /// expects "&lt;token&gt; &lt;milliseconds&gt;". A write error, read error or end of stream
    /// disposes the helper, so the next call starts a fresh one. An unexpected reply is logged and
    /// leaves the helper running.
    /// </summary>
    private static async Task<long?> PingThroughHelperAsync(string host, int port, CancellationToken cancellationToken)
    {
        // Held across the write and the read, so two callers cannot interleave requests and take
        // each other's replies.
        await _helperLock.WaitAsync(cancellationToken);
        try
        {
            var (writer, reader) = GetHelperStreams();
            if (writer == null || reader == null)
            {
                FileLogger.LogWarning(StringTable.HelperLogSource(), StringTable.HelperUnavailableEvent(), StringTable.HelperUnavailableDetail(), null);
                return null;
            }

            try
            {
                await writer.WriteLineAsync(string.Concat(host, StringTable.HostPortSeparator(), port.ToString()).AsMemory(), cancellationToken);
                await writer.FlushAsync(cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                FileLogger.LogWarning(StringTable.HelperLogSource(), StringTable.HelperWriteFailedEvent(), ex.GetType().Name + StringTable.TextAt13138() + ex.Message, null);
                DisposeHelper();
                return null;
            }

            string? line;
            try
            {
                line = await reader.ReadLineAsync(cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                FileLogger.LogWarning(StringTable.HelperLogSource(), StringTable.HelperReadFailedEvent(), ex.GetType().Name + StringTable.TextAt13138() + ex.Message, null);
                DisposeHelper();
                return null;
            }

            if (line == null)
            {
                FileLogger.LogWarning(StringTable.HelperLogSource(), StringTable.HelperClosedEvent(), $"{StringTable.HelperExitedLabel()}{_helperProcess?.HasExited}", null);
                DisposeHelper();
                return null;
            }

            // The reply is split at the first space only. Example: a token followed by " 42"
            // parses to 42, while a line without a space or with a non-numeric tail gives null.
            var parts = line.Split(' ', 2);
            if (parts.Length == 2 && parts[0] == StringTable.TextAt8422() && long.TryParse(parts[1], out long latency))
            {
                return latency;
            }

            FileLogger.LogWarning(StringTable.HelperLogSource(), StringTable.HelperUnexpectedReplyEvent(), StringTable.ReplyLabel() + line, null);
            return null;
        }
        finally
        {
            _helperLock.Release();
        }
    }

    /// <summary>
    /// Reuses the running helper's streams. If the helper has exited or was never started, the old
    /// objects are disposed first and a new process is started from the directory of the running
    /// executable. ASCII encoding is set on both redirected streams to match the plain host, port
    /// and number lines exchanged.
    /// </summary>
    private static (StreamWriter? Writer, StreamReader? Reader) GetHelperStreams()
    {
        var process = _helperProcess;
        if (process != null && !process.HasExited)
        {
            return (_helperInput, _helperOutput);
        }

        DisposeHelper();

        try
        {
            string helperPath = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath) ?? AppContext.BaseDirectory, StringTable.LoadString5392());
            // A missing helper file gives null streams, which PingThroughHelperAsync reports as
            // helper unavailable.
            if (!File.Exists(helperPath))
            {
                FileLogger.LogWarning(StringTable.HelperLogSource(), StringTable.HelperMissingEvent(), null, null);
                return (null, null);
            }

            var helper = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = helperPath,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = false,
                    StandardInputEncoding = Encoding.ASCII,
                    StandardOutputEncoding = Encoding.ASCII
                }
            };

            if (!helper.Start())
            {
                FileLogger.LogWarning(StringTable.HelperLogSource(), StringTable.HelperStartFailedEvent(), StringTable.HelperStartFailedDetail(), null);
                return (null, null);
            }

            _helperProcess = helper;
            _helperInput = helper.StandardInput;
            _helperOutput = helper.StandardOutput;
            FileLogger.LogWarning(StringTable.HelperLogSource(), StringTable.HelperStartedEvent(), StringTable.ProcessIdLabel() + helper.Id, null);
            return (_helperInput, _helperOutput);
        }
        catch (Exception ex)
        {
            FileLogger.LogWarning(StringTable.HelperLogSource(), StringTable.HelperStartErrorEvent(), ex.GetType().Name + StringTable.TextAt13138() + ex.Message, null);
            DisposeHelper();
            return (null, null);
        }
    }

    /// <summary>
    /// Each disposal step has its own try block, so a failure in one still lets the rest run.
    /// Kill(true) also ends any child processes of the helper. The fields are cleared at the end in
    /// every case, so GetHelperStreams will start a new helper.
    /// </summary>
    private static void DisposeHelper()
    {
        try
        {
            _helperInput?.Dispose();
        }
        catch
        {
        }

        try
        {
            _helperOutput?.Dispose();
        }
        catch
        {
        }

        try
        {
            var process = _helperProcess;
            if (process != null && !process.HasExited)
            {
                _helperProcess!.Kill(true);
            }
        }
        catch
        {
        }

        try
        {
            _helperProcess?.Dispose();
        }
        catch
        {
        }

        _helperInput = null;
        _helperOutput = null;
        _helperProcess = null;
    }

    /// <summary>
    /// Takes _helperLock so the streams are not disposed while PingThroughHelperAsync is between
    /// its write and its read.
    /// </summary>
    private static async Task ReleaseHelperAsync()
    {
        await _helperLock.WaitAsync();
        try
        {
            DisposeHelper();
        }
        finally
        {
            _helperLock.Release();
        }
    }

    /// <summary>
    /// Same cleanup as a disconnect with the network lock released, run under _lock so it waits for
    /// any connect or probe in progress.
    /// </summary>
    public static async Task StopTunnelWithLockAsync()
    {
        await _lock.WaitAsync();
        try
        {
            await CleanupAsync(false);
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>
    /// The shutdown flag is set first, so a connect in progress neither falls back to TCP nor marks
    /// its endpoint as failed. A first force stop runs without the lock to cut short any active
    /// work. A second one runs under the lock if that is free within the timeout; otherwise only
    /// the timeout is logged.
    /// </summary>
    public static async Task ShutdownWithTimeoutAsync(int timeoutSeconds = 12)
    {
        _shutdownRequested = true;
        FileLogger.LogError(StringTable.HelperLogSource(), StringTable.ShutdownRequestedEvent(), StringTable.ConnectInProgressLabel() + ConnectInProgress, null);
        await ForceStopAsync();

        if (await _lock.WaitAsync(TimeSpan.FromSeconds(timeoutSeconds)))
        {
            try
            {
                await ForceStopAsync();
            }
            finally
            {
                _lock.Release();
            }
        }
        else
        {
            FileLogger.LogError(StringTable.HelperLogSource(), StringTable.ShutdownLockTimeoutEvent(), StringTable.TimeoutSecondsLabel() + timeoutSeconds, null);
        }

        FileLogger.LogWarning(StringTable.HelperLogSource(), StringTable.ShutdownCompletedEvent(), null, null);
    }

    /// <summary>
    /// Runs ForceStopAsync on the thread pool and blocks for at most the given time. It returns
    /// when the stop finishes or the time runs out, whichever comes first, and ignores every
    /// exception. It does not take _lock.
    /// </summary>
    public static void ShutdownBlocking(int timeoutMilliseconds)
    {
        try
        {
            Task.Run(() => ForceStopAsync()).Wait(timeoutMilliseconds);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Each step ignores its own errors, so later steps still run. Unlike DisconnectAsync, it
    /// resets the network lock whatever KillSwitchEnabled says.
    /// </summary>
    private static async Task ForceStopAsync()
    {
        try
        {
            await ResourceCleanup.ForceStopAsync();
        }
        catch
        {
        }

        // Cleared before CleanupAsync so that CleanupAsync takes the native-handle branch and does
        // not stop ResourceCleanup a second time.
        _usingWireGuardNt = false;

        try
        {
            await CleanupAsync(false);
        }
        catch
        {
        }

        try
        {
            WireSockSdkNative.EnsureResolver();
            if (WireSockSdkNative.wg_is_network_lock_active())
            {
                WireSockSdkNative.wg_reset_network_lock();
            }
        }
        catch
        {
        }

        _tunnelActive = false;
    }

    /// <summary>
    /// The network lock is kept only when the kill switch is on. With the kill switch off, any lock
    /// that is still active is reset after cleanup, and errors from that step are ignored.
    /// </summary>
    public static async Task DisconnectAsync()
    {
        await _lock.WaitAsync();
        try
        {
            await CleanupAsync(KillSwitchEnabled);

            try
            {
                WireSockSdkNative.EnsureResolver();
                if (!KillSwitchEnabled && WireSockSdkNative.wg_is_network_lock_active())
                {
                    WireSockSdkNative.wg_reset_network_lock();
                }
            }
            catch
            {
            }
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>
    /// Chooses the adapter name by transport. It returns the first interface whose name or
    /// description contains that name, ignoring case, and reports not found on any exception.
    /// </summary>
    public static WireGuardStatus GetTunnelAdapterInfo()
    {
        try
        {
            string adapterName = _usingWireGuardNt ? StringTable.NativeAdapterName() : StringTable.TextAt10256();
            NetworkInterface? iface = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.Name.Contains(adapterName, StringComparison.OrdinalIgnoreCase)
                                  || n.Description.Contains(adapterName, StringComparison.OrdinalIgnoreCase));

            if (iface == null)
            {
                return new WireGuardStatus { Found = false };
            }

            return new WireGuardStatus
            {
                Found = true,
                Name = iface.Name,
                Description = iface.Description
            };
        }
        catch
        {
            return new WireGuardStatus { Found = false };
        }
    }

    /// <summary>
    /// Retrieves current tunnel traffic statistics from the network adapter.
    /// </summary>
    public static AnalyzerTarget GetTrafficStats()
    {
        try
        {
            // In the TCP transport only the native adapter name is matched. Otherwise two names
            // are matched against the name or description. In both cases the interface must be up.
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            var tunnelInterface = _usingWireGuardNt
                ? interfaces.FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up
                    && n.Name.Contains(StringTable.NativeAdapterName(), StringComparison.OrdinalIgnoreCase))
                : interfaces.FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up
                    && (n.Name.Contains(StringTable.TextAt10256(), StringComparison.OrdinalIgnoreCase)
                        || n.Description.Contains(StringTable.TextAt10256(), StringComparison.OrdinalIgnoreCase)
                        || n.Name.Contains(StringTable.AlternateAdapterName(), StringComparison.OrdinalIgnoreCase)
                        || n.Description.Contains(StringTable.AlternateAdapterName(), StringComparison.OrdinalIgnoreCase)));

            if (tunnelInterface == null)
            {
                // If no name matches, the first interface that is up and of type Tunnel is used,
                // whichever tunnel that is.
                tunnelInterface = interfaces.FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType == NetworkInterfaceType.Tunnel);
            }

            if (tunnelInterface == null)
            {
                return new AnalyzerTarget { Found = false };
            }

            // Only IPv4 counters are read, with the time taken at the moment of reading so callers
            // can work out rates between two calls.
            IPv4InterfaceStatistics stats = tunnelInterface.GetIPv4Statistics();

            return new AnalyzerTarget
            {
                Found = true,
                BytesReceived = stats.BytesReceived,
                BytesSent = stats.BytesSent,
                TimestampUtc = DateTime.UtcNow
            };
        }
        catch
        {
            return new AnalyzerTarget { Found = false };
        }
    }

    /// <summary>
    /// Called from native code with a pointer to an ANSI string. Every exception is swallowed
    /// because it must not leave this callback and pass into the native caller. Blank messages are
    /// skipped.
    /// </summary>
    private static void OnNativeLog(nint messagePointer)
    {
        try
        {
            string? message = Marshal.PtrToStringAnsi(messagePointer);
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            lock (_activationOutputLock)
            {
                _activationOutput.Add(message.Trim());
                if (!string.IsNullOrWhiteSpace(_sessionId))
                {
                    // Lines are also copied to the session log while a session id is set. This
                    // happens inside the lock, so it is ordered with the other writers to the
                    // buffer.
                    SessionLogger.WriteMessage(_sessionId, StringTable.NativeLogCategory(), message);
                }

                // Keeps the newest 500 lines. Example: with 503 lines, the oldest 3 are removed.
                if (_activationOutput.Count > 500)
                {
                    _activationOutput.RemoveRange(0, _activationOutput.Count - 500);
                }
            }
        }
        catch
        {
        }
    }

    private static void ClearActivationOutput()
    {
        lock (_activationOutputLock)
        {
            _activationOutput.Clear();
        }
    }

    private static string GetRecentActivationOutput()
    {
        lock (_activationOutputLock)
        {
            return string.Join(Environment.NewLine, _activationOutput);
        }
    }

    /// <summary>
    /// Throws when no installed DLL path is found or the process is 32-bit. Only then does it set
    /// up the native resolver and return the path, which the callers log.
    /// </summary>
    private static string ResolveInstalledWireGuardDll()
    {
        string? dllPath = WireSockSdkNative.ResolveInstalledDllPath();
        if (dllPath == null)
        {
            throw new InvalidOperationException(StringTable.DllMissingMessage());
        }

        // Fail fast with a clear error when running as a 32-bit process.
        if (!Environment.Is64BitProcess)
        {
            throw new InvalidOperationException(".NET runtime is 32-bit. The embedded WireSock 0.3.4 SDK requires a 64-bit process.");
        }

        WireSockSdkNative.EnsureResolver();

        return dllPath;
    }

    private static IntPtr CreateWgbpHandle()
    {
        ClearActivationOutput();

        // The callback's function pointer is passed to the native side when the handle is created.
        // GC.KeepAlive keeps the delegate reachable up to this point, and the static field keeps
        // it reachable afterwards.
        var functionPtr = Marshal.GetFunctionPointerForDelegate(_activationOutputCallback);
        var instance = WireSockSdkNative.wgbp_get_handle(functionPtr, 0, false);
        GC.KeepAlive(_activationOutputCallback);

        // Both 0 and −1 count as an invalid handle. The exception message includes whatever native
        // output arrived during the call.
        if (instance == IntPtr.Zero || instance == new IntPtr(-1))
        {
            var output = GetRecentActivationOutput();
            throw new InvalidOperationException($"WireSock HANDLE could not be created. Collecting driver logs may be required.{(string.IsNullOrWhiteSpace(output) ? string.Empty : Environment.NewLine + "DLL Diagnostics:" + Environment.NewLine + output)}");
        }

        return instance;
    }

    /// <summary>
    /// Polls the native active flag every 200 ms until a deadline measured with UtcNow. With a
    /// positive timeout it checks at least once, and it returns false once the deadline has passed
    /// without the flag being set.
    /// </summary>
    private static async Task<bool> WaitForInterfaceUpAsync(IntPtr handle, TimeSpan timeout)
    {
        var deadline = DateTime.UtcNow + timeout;
        while (DateTime.UtcNow < deadline)
        {
            if (WireSockSdkNative.wgbp_get_tunnel_active(handle))
            {
                return true;
            }

            await Task.Delay(200);
        }

        return false;
    }

    internal static async Task<string> ResolveEndpointAsync(string? sessionId, string endpoint)
    {
        // Parse endpoint into host + port (handles IPv4+port, IPv6 bracketed, or hostname+port)
        var normalized = endpoint?.Trim() ?? string.Empty;
        // The port is whatever follows the last colon. For example "[2001:db8::1]:51820" gives the
        // host "2001:db8::1" once the brackets are trimmed; that parses as an IP, so the endpoint
        // is returned unchanged.
        int colonIndex = normalized.LastIndexOf(':');
        if (colonIndex <= 0 || colonIndex == normalized.Length - 1)
        {
            // No port or invalid format — return as-is (it will fail later anyway)
            return normalized;
        }

        var host = normalized.Substring(0, colonIndex).Trim(new[] { '[', ']' });
        var port = normalized.Substring(colonIndex + 1);

        // If it's already a literal IPv4/IPv6 address, no DNS needed
        if (IPAddress.TryParse(host, out _))
        {
            return normalized;
        }

        // Attempt DNS resolution with short timeout to avoid hanging the connection
        var sw = System.Diagnostics.Stopwatch.StartNew();
        // Three lookups of at most 2.5 seconds each with 300 ms pauses between them, so the worst
        // case is about 8.1 seconds before the cache or the raw endpoint is used.
        const int maxAttempts = 3;

        for (int attempt = 1; attempt <= maxAttempts; attempt++)
        {
            try
            {
                using var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(2.5));
                var addresses = await Dns.GetHostAddressesAsync(host, timeoutCts.Token).ConfigureAwait(false);
                // Prefers an IPv4 address but falls back to the first address of any family, so
                // the value named ipv4 can be IPv6. An IPv6 result is written without brackets in
                // front of the port.
                var ipv4 = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)
                          ?? addresses.FirstOrDefault();

                if (ipv4 != null)
                {
                    _resolvedEndpointCache[host] = ipv4;
                    SessionLogger.WriteInfo(sessionId, "Endpoint", StringTable.EndpointResolvedEvent(),
                        string.Concat(StringTable.AttemptLabel(), attempt.ToString(), StringTable.ElapsedMsLabel(), sw.ElapsedMilliseconds.ToString()));
                    return $"{ipv4}:{port}";
                }
            }
            catch
            {
                // fall through to retry
            }

            if (attempt < maxAttempts)
            {
                await Task.Delay(300);
            }
        }

        // Cached result as final safety net — reuse a previously resolved IP even if current resolution failed
        if (_resolvedEndpointCache.TryGetValue(host, out var cachedIp))
        {
            SessionLogger.WriteServerInfo(sessionId, "Endpoint", StringTable.EndpointCachedEvent(),
                string.Concat(StringTable.ResolveElapsedLabel(), sw.ElapsedMilliseconds.ToString(), StringTable.AttemptsLabel(), maxAttempts.ToString()));
            return $"{cachedIp}:{port}";
        }

        SessionLogger.WriteServerInfo(sessionId, "Endpoint", StringTable.EndpointUnresolvedEvent(),
            string.Concat(StringTable.ResolveElapsedLabel(), sw.ElapsedMilliseconds.ToString(), StringTable.AttemptsLabel(), maxAttempts.ToString()));

        // Last resort: return as-is — the driver will attempt its own resolution
        return normalized;
    }

    /// <summary>
    /// Probe targets exist only in full-tunnel mode: the inventory routes plus the probe host
    /// route. In split or per-app mode the list is empty.
    /// </summary>
    internal static IReadOnlyList<string> GetProbeTargets(RouteEntry server)
    {
        if (_fullTunnelRoutes.Count != 0)
        {
            return _fullTunnelRoutes.Append(BuildProbeRoute(server)).ToList();
        }

        return Array.Empty<string>();
    }

    /// <summary>
    /// Cuts off any prefix length. Only a literal IPv4 address becomes a host route; a host name,
    /// an IPv6 address or anything else gives the fixed no-probe-route value.
    /// </summary>
    private static string BuildProbeRoute(RouteEntry? server)
    {
        string host = string.IsNullOrWhiteSpace(server?.ProbeHost) ? StringTable.DefaultProbeHost() : server!.ProbeHost.Trim().Split('/')[0];
        if (!IPAddress.TryParse(host, out var address) || address.AddressFamily != AddressFamily.InterNetwork)
        {
            return StringTable.NoProbeRoute();
        }

        return host + StringTable.Ipv4HostSuffix();
    }

    /// <summary>
    /// Writes a new config under a fixed folder in the temp directory, using a GUID in the file
    /// name so runs never share a file. The app list line is left out when there are no apps, while
    /// the excluded-apps line is always written, with the route-all suffix when requested. DNS, MTU
    /// and keepalive fall back to defaults, with keepalive 25 when the value is 0 or negative.
    /// </summary>
    private static async Task<string> BuildConfigAsync(string filePrefix, string privateKey, ConnectionConfig connection, string? allowedIps, string[]? allowedApps, bool useDpiProtection = false, string? endpointOverride = null, bool routeAllApps = false)
    {
        var configDirectory = Path.Combine(Path.GetTempPath(), StringTable.TextAt624(), StringTable.TextAt631());
        Directory.CreateDirectory(configDirectory);
        var configPath = Path.Combine(configDirectory, string.Concat(filePrefix, StringTable.TextAt7069(), Guid.NewGuid().ToString(StringTable.GuidFormat()), StringTable.ConfigFileExtension()));

        var allowedAppsLine = allowedApps != null && allowedApps.Length > 0
            ? StringTable.AllowedAppsKey() + string.Join(StringTable.TextAt20504(), allowedApps)
            : string.Empty;
        var disallowedAppsLine = StringTable.DisallowedAppsKey() + _wireGuardProductName + (routeAllApps ? StringTable.RouteAllSuffix() : string.Empty);
        var dns = string.IsNullOrWhiteSpace(connection.Dns) ? StringTable.TextAt11468() : connection.Dns.Trim();
        var mtu = Math.Clamp(connection.Mtu <= 0 ? 1420 : connection.Mtu, 1280, 1500);
        var endpoint = string.IsNullOrWhiteSpace(endpointOverride) ? connection.Endpoint : endpointOverride;
        var keepalive = connection.PersistentKeepalive > 0 ? connection.PersistentKeepalive : 25;

        var config = new StringBuilder()
            .Append(StringTable.InterfaceHeader()).Append(privateKey)
            .Append(StringTable.AddressKey()).Append(connection.Address)
            .Append(StringTable.MtuKey()).Append(mtu)
            .Append(StringTable.DnsKey()).Append(dns)
            .Append(StringTable.TextAt9960())
            .Append(useDpiProtection ? StringTable.DpiLine() : string.Empty)
            .Append(StringTable.PeerPublicKeyKey()).Append(connection.ServerPublicKey)
            .Append(StringTable.AllowedIpsKey()).Append(allowedIps)
            .Append(StringTable.EndpointKey()).Append(endpoint)
            .Append(StringTable.KeepaliveKey()).Append(keepalive)
            .Append(StringTable.TextAt9960())
            .Append(allowedAppsLine)
            .Append(disallowedAppsLine)
            .ToString();

        // Written as UTF-8 without a byte order mark, so the file starts directly with the
        // interface section.
        await File.WriteAllTextAsync(configPath, config, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
        return configPath;
    }

    /// <summary>
    /// Stops the proxy, the relay and the helper first, then the tunnel. A TCP-transport tunnel is
    /// stopped through ResourceCleanup and the method returns there. A native tunnel is stopped,
    /// dropped and released, and then its config file is deleted. Each native call ignores its own
    /// errors, so the handle is cleared even if one of them fails. The session is abandoned at the
    /// end.
    /// </summary>
    private static async Task CleanupAsync(bool keepNetworkLock = false)
    {
        ProxyController.RestoreAndStop();
        NatRelay.Stop();
        await ReleaseHelperAsync();

        string? sessionId = _sessionId;
        if (!string.IsNullOrWhiteSpace(sessionId))
        {
            SessionLogger.WriteInfo(sessionId, StringTable.CleanupCategory(), StringTable.CleanupRequestedEvent(),
                StringTable.KeepNetworkLockLabel() + (keepNetworkLock && KillSwitchEnabled));
        }

        // This branch returns early, so a config path left from an earlier native tunnel is not
        // deleted here.
        if (_usingWireGuardNt)
        {
            await ResourceCleanup.StopAsync();
            _usingWireGuardNt = false;
            _tunnelActive = false;
            if (!string.IsNullOrWhiteSpace(sessionId))
            {
                SessionLogger.AbandonSession(sessionId, StringTable.SessionClosedReason());
                _sessionId = null;
            }

            TunnelProcessExited?.Invoke(null, 0);
            return;
        }

        if (_wgbpHandle != IntPtr.Zero)
        {
            try
            {
                WireSockSdkNative.wgbp_stop_tunnel(_wgbpHandle);
            }
            catch
            {
            }

            try
            {
                // The network lock is kept only when the caller asks for it and the kill switch is
                // on. Example: DisconnectAsync with the kill switch on keeps it, while
                // connect-time cleanup, which passes false, releases it.
                WireSockSdkNative.wgbp_drop_tunnel(_wgbpHandle, keepNetworkLock && KillSwitchEnabled);
            }
            catch
            {
            }

            try
            {
                WireSockSdkNative.wgbp_release_handle(_wgbpHandle);
            }
            catch
            {
            }

            _wgbpHandle = IntPtr.Zero;
            _tunnelActive = false;
            if (!string.IsNullOrWhiteSpace(sessionId))
            {
                SessionLogger.WriteInfo(sessionId, StringTable.CleanupCategory(), StringTable.TunnelDroppedEvent(), null);
            }

            TunnelProcessExited?.Invoke(null, 0);
        }

        if (!string.IsNullOrWhiteSpace(_activeConfigPath))
        {
            await DeleteFileWithRetryAsync(_activeConfigPath);
            _activeConfigPath = null;
            if (!string.IsNullOrWhiteSpace(sessionId))
            {
                SessionLogger.WriteInfo(sessionId, StringTable.CleanupCategory(), StringTable.ConfigDeletedEvent(), null);
            }
        }

        if (!string.IsNullOrWhiteSpace(sessionId))
        {
            SessionLogger.AbandonSession(sessionId, StringTable.SessionClosedReason());
            _sessionId = null;
        }
    }

    /// <summary>
    /// Tries up to 8 times, 200 ms apart, on sharing or access errors, so about 1.6 seconds in all.
    /// After the last try it returns without reporting. Other exception types reach the caller.
    /// </summary>
    private static async Task DeleteFileWithRetryAsync(string path)
    {
        for (int attempt = 0; attempt < 8; attempt++)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                return;
            }
            catch (IOException)
            {
                await Task.Delay(200);
            }
            catch (UnauthorizedAccessException)
            {
                await Task.Delay(200);
            }
        }
    }

    /// <summary>
    /// Adds the error and any native output to the diagnostics. The result reports 100 percent loss
    /// and zero successful samples, and flags the driver as unavailable when either the message or
    /// the output contains a driver error marker.
    /// </summary>
    private static ProbeResult BuildProbeFailure(string message, StringBuilder diagnostics, int totalSamples)
    {
        diagnostics.AppendLine();
        diagnostics.AppendLine(StringTable.ErrorHeader());
        diagnostics.AppendLine(message);

        string output = GetRecentActivationOutput();
        if (!string.IsNullOrWhiteSpace(output))
        {
            diagnostics.AppendLine();
            diagnostics.AppendLine(StringTable.NativeOutputHeader());
            diagnostics.AppendLine(output);
        }

        return new ProbeResult
        {
            Success = false,
            PacketLossPercent = 100d,
            SuccessfulSamples = 0,
            TotalSamples = totalSamples,
            Message = message,
            Diagnostics = diagnostics.ToString(),
            WireSockUnavailable = IsWireGuardDriverError(message) || IsWireGuardDriverError(output)
        };
    }

    /// <summary>
    /// Looks for any of five fixed markers, ignoring case. Null or empty text is never treated as a
    /// driver error.
    /// </summary>
    internal static bool IsWireGuardDriverError(string? text)
    {
        return !string.IsNullOrEmpty(text)
            && (text.Contains(StringTable.DriverErrorMarker1(), StringComparison.OrdinalIgnoreCase)
                || text.Contains(StringTable.DriverErrorMarker2(), StringComparison.OrdinalIgnoreCase)
                || text.Contains(StringTable.DriverErrorMarker3(), StringComparison.OrdinalIgnoreCase)
                || text.Contains(StringTable.DriverErrorMarker4(), StringComparison.OrdinalIgnoreCase)
                || text.Contains(StringTable.DriverErrorMarker5(), StringComparison.OrdinalIgnoreCase));
    }
}
