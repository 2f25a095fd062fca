/*
 * Starts the WPF client and owns its whole lifecycle. A probe mode runs and exits first; otherwise
 * the language is chosen, the license, manifest and release checks run, and a single running
 * instance is enforced. Then updates are checked, a saved session is restored, and the main window
 * is shown. A failed startup check first tries a repair update before showing an error and
 * shutting down. Updates are downloaded over HTTPS from an allow-listed host, capped in size,
 * hash-checked and verified, then handed to an elevated PowerShell script that runs the installer
 * and relaunches the executable. The static fields _lastUpdateError and _lastInstallerPath carry
 * failure details from the download routine to the dialogs and logs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using ApiClient;
using ApiModels;
using App.Multimedia;
using Tunnel;

namespace Nordevio.Client;

/// <summary>
/// 應用程式啟動流程入口。
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Set from a "--show" argument in Application_Startup. When true, startup skips the update
    /// check and opens the main window directly, falling back to the normal path only if that
    /// throws.
    /// </summary>
    public static bool ForceVisibleStartup { get; private set; }

    /// <summary>
    /// The Global namespace makes the mutex visible across all sessions on the machine, so a second
    /// launch by any session sees the first.
    /// </summary>
    private const string SingleInstanceMutexName = "Global\\Nordevio.Client.SingleInstance.v1";
    private Mutex? _singleInstanceMutex;
    /// <summary>
    /// True only when this process created the mutex and was granted initial ownership. Both
    /// release paths check it because releasing a mutex the thread does not own throws
    /// ApplicationException.
    /// </summary>
    private bool _ownsSingleInstanceMutex;

    /// <summary>
    /// The Local namespace scopes this event to the current session. The first instance waits on it
    /// and a second launch sets it to bring the existing window forward.
    /// </summary>
    private const string ShowExistingEventName = "Local\\Nordevio.Client.ShowExisting.v1";
    private EventWaitHandle? _showExistingHandle;

    /// <summary>
    /// Kept in a field so the timer stays referenced for the process lifetime instead of becoming
    /// eligible for collection.
    /// </summary>
    private Timer? _memoryTrimTimer;
    /// <summary>
    /// Blocks overlapping runs of CheckForUpdatesAsync. It is set on entry and cleared in that
    /// method's finally block, including when the install path shuts the app down.
    /// </summary>
    private static bool _isCheckingForUpdates;

    /// <summary>
    /// Written by DownloadVerifyAndRunInstallerAsync on each failure and reset at the start of each
    /// attempt. AppendFailureDetails and TryRepairThroughUpdateAsync read it to explain the
    /// failure.
    /// </summary>
    private static string _lastUpdateError = string.Empty;
    private static string _lastInstallerPath = string.Empty;

    /// <summary>
    /// Compared with the server's latest and minimum versions through ParseUpdateVersion. It is
    /// also passed to the installer verifier as the version being replaced.
    /// </summary>
    private const string CurrentVersion = "2.0.0.0";
    private const string ApplicationFolderName = "Nordevio";
    /// <summary>
    /// These three names serve both as log event names and as the keys GetCheckFailureMessage maps
    /// to user-facing text.
    /// </summary>
    private const string LicenseCheckName = "startup.license_check";
    private const string ManifestCheckName = "startup.manifest_check";
    private const string ReleaseCheckName = "startup.release_check";
    private const string UpdateDialogTitle = "Nordevio";
    private const string OptionalUpdateFailedMessage = "The update could not be installed.";
    /// <summary>
    /// Win32 show command that restores a minimized or maximized window to its normal size and
    /// position.
    /// </summary>
    private const int SW_RESTORE = 9;

    /// <summary>
    /// Win32 imports used by ActivateWindow to force a window to the foreground, plus
    /// EmptyWorkingSet for the periodic memory trim.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(nint hWnd);

    [DllImport("user32.dll")]
    private static extern nint GetForegroundWindow();

    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(nint hWnd, out uint processId);

    [DllImport("user32.dll")]
    private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool attach);

    [DllImport("user32.dll")]
    private static extern bool BringWindowToTop(nint hWnd);

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(nint hWnd, int nCmdShow);

    [DllImport("kernel32.dll")]
    private static extern uint GetCurrentThreadId();

    [DllImport("psapi.dll", ExactSpelling = true)]
    private static extern bool EmptyWorkingSet(nint hProcess);

    /// <summary>
    /// 將視窗提到前景。
    /// </summary>
    public static void ActivateWindow(Window? window)
    {
        // A null window is ignored. This lets callers pass MainWindow before it has been assigned.
        if (window is null)
        {
            return;
        }

        try
        {
            window.Show();
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.ShowInTaskbar = true;
            // Reading the handle after Show normally yields a real HWND. If it is still zero, the
            // plain WPF Activate call is the only thing attempted.
            var handle = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
            {
                window.Activate();
                return;
            }

            ShowWindow(handle, SW_RESTORE);
            var foreground = GetForegroundWindow();
            var currentThread = GetCurrentThreadId();
            // With no foreground window, the thread id stays 0 and no input attachment is tried.
            var foregroundThread = foreground == IntPtr.Zero
                ? 0
                : GetWindowThreadProcessId(foreground, out _);
            // Windows restricts SetForegroundWindow for processes that are not in the foreground.
            // Attaching this thread's input to the foreground window's thread lets the call take
            // effect. Attaching is skipped when this thread already owns the foreground, since a
            // thread cannot attach to itself.
            var attached = foregroundThread != 0 && foregroundThread != currentThread
                ? AttachThreadInput(currentThread, foregroundThread, true)
                : false;
            try
            {
                BringWindowToTop(handle);
                SetForegroundWindow(handle);
            }
            finally
            {
                // Detaching in finally keeps the two threads from staying linked even if
                // BringWindowToTop or SetForegroundWindow throws.
                if (attached)
                {
                    AttachThreadInput(currentThread, foregroundThread, false);
                }
            }

            window.Activate();
            // Toggling Topmost on and off raises the window above other windows without leaving it
            // pinned on top.
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        }
        catch
        {
            // 啟動視窗的可見性修正不得阻止登入或主視窗流程。
        }
    }

    /// <summary>
    /// Creates or opens the named auto-reset event and starts a background thread that waits on it.
    /// Each Set from a second launch wakes one WaitOne and resets the event, so each signal
    /// produces one activation. The activation is marshalled to the UI thread because the wait runs
    /// off the dispatcher. IsBackground keeps this endless wait from holding the process open at
    /// exit.
    /// </summary>
    private void StartShowExistingListener()
    {
        try
        {
            var handle = new EventWaitHandle(false, EventResetMode.AutoReset, ShowExistingEventName);
            _showExistingHandle = handle;
            var worker = new Thread(() =>
            {
                try
                {
                    // WaitOne blocks indefinitely and returns true when signalled, so the loop
                    // only ends if the wait throws.
                    while (handle.WaitOne())
                    {
                        Dispatcher.BeginInvoke(new Action(ShowExistingMainWindow));
                    }
                }
                catch
                {
                    // 若跨使用者或權限環境拒絕 Event，啟動程序去重複流程仍由 Mutex 處理。
                }
            })
            {
                IsBackground = true
            };
            worker.Start();
        }
        catch
        {
            // 顯示既有視窗通道失敗時只略過 UI 喚醒，以保留正常啟動。
        }
    }

    /// <summary>
    /// Called by a second launch that failed to take the mutex. It opens the event created by the
    /// first instance's listener and sets it once. The using statement disposes only this process's
    /// handle to the event.
    /// </summary>
    private static void SignalExistingInstance()
    {
        try
        {
            using var existing = EventWaitHandle.OpenExisting(ShowExistingEventName);
            existing.Set();
        }
        catch
        {
            // 開啟 Event 失敗時新的第二個實例無法取得 Mutex，會立即結束。
        }
    }

    /// <summary>
    /// Runs first after 12 seconds and then every 2 minutes on a thread-pool thread. Each tick
    /// forces a blocking, compacting generation-2 collection and then asks Windows to trim the
    /// process working set. Any failure in a tick is swallowed and the next tick runs as scheduled.
    /// </summary>
    private void StartMemoryTrimTimer()
    {
        _memoryTrimTimer = new Timer(_ =>
        {
            try
            {
                // CompactOnce reverts to the default after the next full blocking collection, so
                // it is set again on every tick to compact the large object heap each time.
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect(2, GCCollectionMode.Forced, blocking: true, compacting: true);
                using var currentProcess = Process.GetCurrentProcess();
                EmptyWorkingSet(currentProcess.Handle);
            }
            catch
            {
                // 週期維護失敗時略過。
            }
        }, null, TimeSpan.FromSeconds(12), TimeSpan.FromMinutes(2));
    }

    /// <summary>
    /// The order of steps matters: probe mode, language, logging, the three integrity checks,
    /// global exception handlers, single-instance check, status window, then either the forced path
    /// or the update check, and finally session restore and the main window.
    /// </summary>
    private async void Application_Startup(object sender, StartupEventArgs e)
    {
        // Probe mode runs before language, logging or the single-instance mutex. The process exits
        // with the probe's return code, so a probe can run while a normal instance is already
        // open.
        if (Array.Exists(e.Args, argument =>
            string.Equals(argument, "--tunnel-probe", StringComparison.OrdinalIgnoreCase)))
        {
            var code = await WireSockProbe.RunStdinProbeAsync();
            Environment.Exit(code);
            return;
        }

        // The language dialog appears only when no language has been saved yet. The choice is
        // persisted so later launches skip it.
        var language = SettingsStore.ReadMode();
        if (string.IsNullOrEmpty(language))
        {
            language = LanguageDialog.ChooseLanguage();
            SettingsStore.SaveSetting(language);
        }

        Localizer.SetLanguage(language);
        PersianTextFixer.Initialize();
        ForceVisibleStartup = Array.Exists(e.Args, argument =>
            string.Equals(argument, "--show", StringComparison.OrdinalIgnoreCase));
        StartMemoryTrimTimer();
        FileLogger.WriteSessionHeader();
        // Subscribing to Exit before the checks means a session that is shut down by a failed
        // check still logs its exit and shuts the logger down.
        Exit += LogAppExit;

        // Each check returns a pair of success flag and reason. The first failure hands off to
        // HandleFailedStartupCheckAsync and startup stops there. The later checks do not run.
        var license = LicenseStore.Verify();
        if (!license.Item1)
        {
            await HandleFailedStartupCheckAsync(LicenseCheckName, license.Item2, "Nordevio - Verification");
            return;
        }

        var manifest = await global::ApiClient.ManifestVerifier.VerifyAsync();
        if (!manifest.Item1)
        {
            await HandleFailedStartupCheckAsync(ManifestCheckName, manifest.Item2, "Nordevio - Verification");
            return;
        }

        var release = ReleaseChecker.Check(CurrentVersion);
        if (!release.Item1)
        {
            await HandleFailedStartupCheckAsync(ReleaseCheckName, release.Item2, UpdateDialogTitle);
            return;
        }

        if (ForceVisibleStartup)
        {
            FileLogger.LogWarning("App", "startup.force_visible_requested", null, null);
        }

        // The global exception handlers are attached only after all three checks have passed.
        DispatcherUnhandledException += LogDispatcherError;
        AppDomain.CurrentDomain.UnhandledException += LogDomainError;
        TaskScheduler.UnobservedTaskException += LogUnobservedTaskError;

        // A second launch gets this far, runs all three checks, then signals the running instance
        // and shuts itself down without opening any window.
        if (!AcquireSingleInstance())
        {
            SignalExistingInstance();
            Shutdown();
            return;
        }

        StartShowExistingListener();
        DeleteLegacyTempExtractionDirectory();
        var window = new StartupCheckWindow();
        window.Show();

        // The forced path skips the update check entirely. Any exception is logged, the status
        // window is shown again if needed, and control falls through to the normal
        // update-and-restore path.
        if (ForceVisibleStartup)
        {
            try
            {
                window.SetStatus("Connecting to the server...");
                var client = new ApiClient2();
                var forcedServerAvailable = await client.IsServerAvailableAsync(default);
                AuthResponse? forcedSession = null;
                if (forcedServerAvailable)
                {
                    forcedSession = await RestoreSessionAsync(client, "startup.forced_session_refresh_failed");
                }

                ShutdownMode = ShutdownMode.OnMainWindowClose;
                var forcedWindow = new MainWindow(forcedSession, true, forcedServerAvailable);
                MainWindow = forcedWindow;
                window.SetStatus(forcedSession != null ? "Restoring your session..." : "Opening Nordevio...");
                // When a session was restored, the session started here is stopped again before
                // the window is shown. The normal path at the end of this method does the same.
                await forcedWindow.StartSessionAsync();
                if (forcedSession != null)
                {
                    await forcedWindow.StopSessionAsync();
                }

                if (window.IsVisible)
                {
                    window.Close();
                }

                forcedWindow.Show();
                forcedWindow.WindowState = WindowState.Normal;
                forcedWindow.ShowInTaskbar = true;
                ActivateWindow(forcedWindow);
                // A second activation is queued at ApplicationIdle priority. It runs after pending
                // layout and rendering work, repeating the foreground attempt once the window is
                // fully on screen.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => ActivateWindow(forcedWindow)));
                FileLogger.LogWarning("App", "startup.forced_main_window_shown", null, null);
                return;
            }
            catch (Exception ex)
            {
                FileLogger.LogEventInformation("App", "startup.forced_path_failed", ex, null, null);
                if (!window.IsVisible)
                {
                    window.Show();
                }
            }
        }

        try
        {
            window.SetStatus("Checking for updates...");
            var updateInfo = await new ApiClient2().GetUpdateInfoAsync(default);
            var currentVersion = ParseUpdateVersion(CurrentVersion);
            var latestVersion = ParseUpdateVersion(updateInfo.LatestVersion);
            var minimumVersion = ParseUpdateVersion(updateInfo.MinimumVersion);
            var updateRequired = minimumVersion > new Version(0, 0, 0) && currentVersion < minimumVersion;
            var updateAvailable = latestVersion > new Version(0, 0, 0) && currentVersion < latestVersion;

            // For a required update, declining the dialog or a failed install both end in
            // Shutdown. A successful install returns at once because InstallUpdateAsync has
            // already called Shutdown.
            if (updateRequired)
            {
                window.Close();
                var requiredText = string.Concat(
                    "A new version of Nordevio is available: v",
                    updateInfo.LatestVersion,
                    "\n\nThis update is required to keep using Nordevio.\n\n",
                    updateInfo.ReleaseNotes);
                if (MessageBoxHelper.ShowPrepared(
                        requiredText,
                        "Nordevio - Update required",
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Information,
                        null) == MessageBoxResult.OK
                    && await InstallUpdateAsync(updateInfo, "The required update could not be installed."))
                {
                    return;
                }

                Shutdown();
                return;
            }

            // For an optional update, declining or a failed install lets startup continue to
            // session restore as if no update had been offered.
            if (updateAvailable)
            {
                window.Close();
                if (MessageBoxHelper.ShowPrepared(
                        BuildUpdateOffer(updateInfo),
                        UpdateDialogTitle,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Information,
                        null) == MessageBoxResult.Yes
                    && await InstallUpdateAsync(updateInfo, OptionalUpdateFailedMessage))
                {
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("Update", "startup.update_check_failed", ex, null, null);
        }

        AuthResponse? restoredSession = null;
        var connectionChecked = false;
        var serverReachable = false;
        try
        {
            window.SetStatus("Connecting to the server...");
            var client = new ApiClient2();
            serverReachable = await client.IsServerAvailableAsync(default);
            connectionChecked = true;
            if (serverReachable)
            {
                restoredSession = await RestoreSessionAsync(client, "startup.session_refresh_failed");
            }
        }
        catch (Exception ex)
        {
            // An exception still counts as a completed connection check, reported as unreachable.
            // MainWindow can then tell an offline server apart from a check that never ran.
            connectionChecked = true;
            serverReachable = false;
            FileLogger.LogEventInformation("App", "startup.session_restore_failed", ex, null, null);
        }

        var mainWindow = new MainWindow(restoredSession, connectionChecked, serverReachable);
        MainWindow = mainWindow;
        window.SetStatus("Preparing Nordevio...");
        await mainWindow.StartSessionAsync();
        if (restoredSession != null)
        {
            window.SetStatus("Restoring your session...");
            await mainWindow.StopSessionAsync();
        }

        if (window.IsVisible)
        {
            window.Close();
        }

        ShutdownMode = ShutdownMode.OnMainWindowClose;
        mainWindow.Show();
        ActivateWindow(mainWindow);
        Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => ActivateWindow(mainWindow)));
    }

    /// <summary>
    /// The failure reason is logged wrapped in an exception. If the repair update launches an
    /// installer, that method has already shut the app down. Otherwise a warning mapped from the
    /// check name is shown and the app shuts down.
    /// </summary>
    private async Task HandleFailedStartupCheckAsync(string checkName, string reason, string title)
    {
        FileLogger.LogEventInformation("Integrity", checkName, new InvalidOperationException(reason), null, null);
        if (await TryRepairThroughUpdateAsync(checkName))
        {
            return;
        }

        MessageBoxHelper.Show(
            GetCheckFailureMessage(checkName),
            title,
            MessageBoxButton.OK,
            MessageBoxImage.Warning,
            null);
        Shutdown();
    }

    /// <summary>
    /// Returns null without any network call when no session is stored or it has no refresh token.
    /// On success, the new token pair is combined with the stored user, and the new refresh token
    /// is saved for the next launch.
    /// </summary>
    private static async Task<AuthResponse?> RestoreSessionAsync(ApiClient2 client, string failureEvent)
    {
        var stored = await SessionStore.LoadSessionAsync();
        if (stored == null || string.IsNullOrWhiteSpace(stored.RefreshToken))
        {
            return null;
        }

        AuthResponse? session = null;
        try
        {
            var tokens = await client.RefreshTokenAsync(stored.RefreshToken, default);
            session = new AuthResponse
            {
                AccessToken = tokens.AccessToken,
                RefreshToken = tokens.RefreshToken,
                User = stored.User
            };
            await SessionStore.SaveSessionAsync(session.RefreshToken, session.User);
        }
        catch (ApiException refreshEx) when (refreshEx.StatusCode == 401)
        {
            SessionStore.DeleteSessionFiles();
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("App", failureEvent, ex, null, null);
        }

        return session;
    }

    /// <summary>
    /// Matching is case-insensitive against the three check names. License and manifest failures
    /// share the reinstall text, and any other name gets the generic message.
    /// </summary>
    private static string GetCheckFailureMessage(string channelName)
    {
        if (string.Equals(channelName, ManifestCheckName, StringComparison.OrdinalIgnoreCase)
            || string.Equals(channelName, LicenseCheckName, StringComparison.OrdinalIgnoreCase))
        {
            return "The Nordevio program files could not be verified. Please reinstall Nordevio from the official download page.";
        }

        if (string.Equals(channelName, ReleaseCheckName, StringComparison.OrdinalIgnoreCase))
        {
            return "This version of Nordevio is no longer supported. Please install the latest version.";
        }

        return "A startup check failed. Please reinstall Nordevio.";
    }

    /// <summary>
    /// Runs from the startup checks, before AcquireSingleInstance, so no mutex is held yet and none
    /// needs releasing before Shutdown. A missing latest version throws into the catch. A missing
    /// update link returns false without attempting a download. Both paths close the status window.
    /// </summary>
    private async Task<bool> TryRepairThroughUpdateAsync(string channelName)
    {
        StartupCheckWindow? statusWindow = null;
        try
        {
            FileLogger.LogWarning("Update", "startup.repair_update:" + channelName, null, null);
            statusWindow = new StartupCheckWindow();
            statusWindow.SetStatus("Preparing a repair update...");
            statusWindow.Show();
            var updateInfo = await new ApiClient2().GetUpdateInfoAsync(default);

            if (string.IsNullOrWhiteSpace(updateInfo.LatestVersion))
            {
                throw new InvalidOperationException("The server did not return the latest version.");
            }

            if (string.IsNullOrWhiteSpace(updateInfo.UpdateUrl))
            {
                _lastUpdateError = "The server did not return an update link.";
                WriteUpdateLog(_lastUpdateError);
                statusWindow.Close();
                return false;
            }

            statusWindow.SetStatus("Downloading update v" + updateInfo.LatestVersion + "...");
            // Passes forcedUpdate as true, which the installer verifier receives as its last
            // argument. On success the status window stays open while the app shuts down.
            if (!await DownloadVerifyAndRunInstallerAsync(updateInfo, statusWindow, forcedUpdate: true))
            {
                FileLogger.LogEventInformation(
                    "Update",
                    "startup.repair_update_failed",
                    new InvalidOperationException(_lastUpdateError),
                    null,
                    null);
                statusWindow.Close();
                return false;
            }

            statusWindow.SetStatus("The installer has started. Nordevio will now close.");
            Shutdown();
            return true;
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("Update", "startup.repair_update_error", ex, null, null);
            try
            {
                statusWindow?.Close();
            }
            catch
            {
            }

            return false;
        }
    }

    private bool AcquireSingleInstance()
    {
        try
        {
            // Requesting initial ownership grants it only when the mutex is newly created. When it
            // already exists, this returns false, but the Mutex object is still kept so OnExit can
            // dispose it.
            _singleInstanceMutex = new Mutex(true, SingleInstanceMutexName, out var createdNew);
            _ownsSingleInstanceMutex = createdNew;
            return createdNew;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>
    /// Called just before Shutdown once an installer has been launched. It releases and disposes
    /// the mutex early and clears both fields, so OnExit finds nothing left to release.
    /// </summary>
    private void ReleaseLifecycleResources()
    {
        if (_ownsSingleInstanceMutex && _singleInstanceMutex is not null)
        {
            try
            {
                _singleInstanceMutex.ReleaseMutex();
            }
            catch (ApplicationException)
            {
            }
        }

        _singleInstanceMutex?.Dispose();
        _singleInstanceMutex = null;
        _ownsSingleInstanceMutex = false;
        WriteUpdateLog("Releasing application resources before the update.");
    }

    /// <inheritdoc />
    protected override void OnExit(ExitEventArgs e)
    {
        // Account blocking is released before the mutex. Application.OnExit then raises the Exit
        // event, which runs LogAppExit.
        AccountBlocker.ReleaseForApplicationExit();
        if (_ownsSingleInstanceMutex && _singleInstanceMutex is not null)
        {
            try
            {
                _singleInstanceMutex.ReleaseMutex();
            }
            catch (ApplicationException)
            {
                // 此實例若未持有 mutex 可安全略過。
            }
        }

        _singleInstanceMutex?.Dispose();
        _singleInstanceMutex = null;
        _ownsSingleInstanceMutex = false;
        base.OnExit(e);
    }

    private static void DeleteLegacyTempExtractionDirectory()
    {
        // The same Extract folder name is removed from both local application data and the temp
        // directory. Each deletion is recursive.
        foreach (var directory in new[]
        {
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                ApplicationFolderName,
                "Extract"),
            Path.Combine(
                Path.GetTempPath(),
                ApplicationFolderName,
                "Extract")
        })
        {
            // Errors are caught per directory, so a failure on the first path still lets the
            // second one be cleaned.
            try
            {
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }
            }
            catch
            {
                // 清理失敗不得阻止啟動。
            }
        }
    }

    /// <summary>
    /// Null, empty or malformed input becomes 0.0.0, which callers treat as "no version".
    /// Version.TryParse needs two to four numeric parts, so "2" alone also yields 0.0.0.
    /// </summary>
    private static Version ParseUpdateVersion(string value)
    {
        return Version.TryParse(value, out var parsed)
            ? parsed
            : new Version(0, 0, 0);
    }

    /// <summary>
    /// Manual update check used after startup. Unlike the startup check, it compares only the
    /// latest version and ignores the minimum version. It reports "latest" whenever that version is
    /// missing, unparsable or not newer.
    /// </summary>
    public static async Task CheckForUpdatesAsync()
    {
        if (_isCheckingForUpdates)
        {
            return;
        }

        _isCheckingForUpdates = true;
        try
        {
            // The install step needs the running App instance because InstallUpdateAsync and the
            // mutex release it triggers are instance members.
            var app = (App)Current;
            UpdateInfo updateInfo;
            try
            {
                updateInfo = await new ApiClient2().GetUpdateInfoAsync(default);
            }
            catch (Exception ex)
            {
                FileLogger.LogEventInformation("Update", "update.check_failed", ex, null, null);
                MessageBoxHelper.Show(
                    "Could not check for updates. Please try again later.",
                    UpdateDialogTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning,
                    null);
                return;
            }

            var currentVersion = ParseUpdateVersion(CurrentVersion);
            var latestVersion = ParseUpdateVersion(updateInfo.LatestVersion);
            if (!(latestVersion > new Version(0, 0, 0)) || !(currentVersion < latestVersion))
            {
                MessageBoxHelper.Show(
                    "You are using the latest version of Nordevio.",
                    UpdateDialogTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information,
                    null);
                return;
            }

            if (MessageBoxHelper.ShowPrepared(
                    BuildUpdateOffer(updateInfo),
                    UpdateDialogTitle,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Information,
                    null) != MessageBoxResult.Yes)
            {
                return;
            }

            await app.InstallUpdateAsync(updateInfo, OptionalUpdateFailedMessage);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("Update", "update.manual_update_failed", ex, null, null);
        }
        finally
        {
            _isCheckingForUpdates = false;
        }
    }

    private static string BuildUpdateOffer(UpdateInfo updateInfo)
    {
        return $"A new version of Nordevio is available: v{updateInfo.LatestVersion}\n\n{updateInfo.ReleaseNotes}\n\nInstall it now?";
    }

    /// <summary>
    /// Success releases the mutex, shuts down and returns true, leaving the progress window up
    /// until exit. Failure closes the progress window and shows the message extended with the last
    /// error, installer path and log path.
    /// </summary>
    private async Task<bool> InstallUpdateAsync(UpdateInfo updateInfo, string failureMessage)
    {
        var progressWindow = new StartupCheckWindow();
        progressWindow.SetStatus("Downloading update v" + updateInfo.LatestVersion + "...");
        progressWindow.Show();
        if (await DownloadVerifyAndRunInstallerAsync(updateInfo, progressWindow, false))
        {
            ReleaseLifecycleResources();
            Shutdown();
            return true;
        }

        progressWindow.Close();
        MessageBoxHelper.Show(
            AppendFailureDetails(failureMessage),
            UpdateDialogTitle,
            MessageBoxButton.OK,
            MessageBoxImage.Warning,
            null);
        return false;
    }

    private static async Task<bool> DownloadVerifyAndRunInstallerAsync(
        UpdateInfo configuration,
        StartupCheckWindow progressWindow,
        bool forcedUpdate = false)
    {
        // Both values are reset so that details from an earlier attempt never appear in this
        // attempt's failure message.
        _lastUpdateError = string.Empty;
        _lastInstallerPath = string.Empty;

        // The link must parse as an absolute URI with the https scheme. Relative, malformed or
        // plain-http links are rejected before any network call.
        if (string.IsNullOrWhiteSpace(configuration.UpdateUrl)
            || !Uri.TryCreate(configuration.UpdateUrl, UriKind.Absolute, out var updateUri)
            || updateUri.Scheme != Uri.UriSchemeHttps)
        {
            _lastUpdateError = "The update link is not a valid HTTPS address.";
            WriteUpdateLog(_lastUpdateError);
            return false;
        }

        // The host must match one of these six names, compared case-insensitively. Unlisted
        // subdomains are rejected. Port and path are not checked.
        var allowedInstallerHosts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "nordevio.example",
            "www.nordevio.example",
            "download.nordevio.example",
            "update.nordevio.example",
            "cdn.nordevio.example",
            "files.nordevio.example"
        };

        if (!allowedInstallerHosts.Contains(updateUri.Host))
        {
            _lastUpdateError = "The update host is not allowed: " + updateUri.Host + ".";
            WriteUpdateLog(_lastUpdateError);
            return false;
        }

        // Dashes and spaces are stripped and letters uppercased, so "ab-cd ..." becomes "ABCD...".
        // A valid result is exactly 64 hex digits, the 32-byte SHA-256 length. A null value
        // becomes empty and fails this test.
        var expectedSha256 = NormalizeSha256(configuration.Sha256);

        if (expectedSha256.Length != 64 || !expectedSha256.All(Uri.IsHexDigit))
        {
            _lastUpdateError = "The update checksum is invalid.";
            WriteUpdateLog(_lastUpdateError);
            return false;
        }

        // Each version gets its own folder under the temp directory. CreatePathToken keeps the
        // version string usable as a folder and file name.
        var downloadRoot = Path.Combine(
            Path.GetTempPath(),
            ApplicationFolderName,
            "Updates",
            CreatePathToken(configuration.LatestVersion));

        Directory.CreateDirectory(downloadRoot);
        var installerDownloadTarget = Path.Combine(
            downloadRoot,
            "NordevioSetup-" + CreatePathToken(configuration.LatestVersion) + ".exe");
        // The download goes to a .part file and is renamed only after both verifications pass. A
        // file with the final installer name has therefore always been checked.
        var installerPartialTarget = installerDownloadTarget + ".part";

        // The path is recorded before downloading, so the failure dialog names it even when the
        // download itself fails.
        _lastInstallerPath = installerDownloadTarget;

        WriteUpdateLog($"Update download started: version={configuration.LatestVersion}, url={configuration.UpdateUrl}, folder={downloadRoot}");

        try
        {
            if (File.Exists(installerPartialTarget))
            {
                File.Delete(installerPartialTarget);
            }

            progressWindow.SetProgress(0, "Starting download...");

            using var downloadHandler = Ipv4FallbackHandler.Create();
            using var httpClient = new HttpClient(downloadHandler)
            {
                Timeout = TimeSpan.FromMinutes(15)
            };

            using var response = await httpClient.GetAsync(
                updateUri,
                HttpCompletionOption.ResponseHeadersRead);

            response.EnsureSuccessStatusCode();

            // 500 MiB, which is 524,288,000 bytes.
            const long maxInstallerBytes = 500L * 1024L * 1024L;

            var contentLength = response.Content.Headers.ContentLength;

            // A missing Content-Length is null and matches neither pattern, so an unknown length
            // is allowed and the read loop enforces the cap. A declared length of zero, a negative
            // value or one over the cap is rejected before reading.
            if (contentLength is <= 0 or > maxInstallerBytes)
            {
                _lastUpdateError = "The update file size is outside the allowed limit.";
                WriteUpdateLog(_lastUpdateError);
                return false;
            }

            await using (var source = await response.Content.ReadAsStreamAsync())
            await using (var target = new FileStream(
                installerPartialTarget,
                FileMode.Create,
                FileAccess.Write,
                FileShare.None,
                bufferSize: 128 * 1024,
                useAsync: true))
            {
                var buffer = new byte[128 * 1024];
                long downloadedBytes = 0;
                int read;

                // The running total is checked after each write, so at most one 128 KiB buffer
                // past the cap reaches the .part file before the download stops. Progress example:
                // 50 MiB of a 200 MiB file gives 25%.
                while ((read = await source.ReadAsync(buffer)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, read));
                    downloadedBytes += read;

                    if (downloadedBytes > maxInstallerBytes)
                    {
                        _lastUpdateError = "The downloaded update exceeds the allowed size.";
                        WriteUpdateLog(_lastUpdateError);
                        return false;
                    }

                    if (contentLength is > 0)
                    {
                        var percent = downloadedBytes * 100d / contentLength.Value;
                        progressWindow.SetProgress(
                            percent,
                            $"{percent:0}%  -  {BytesToDisplayText(downloadedBytes)} / {BytesToDisplayText(contentLength.Value)}");
                    }
                    else
                    {
                        // With an unknown length, the bar stays at 0 and only the downloaded byte
                        // count is shown.
                        progressWindow.SetProgress(
                            0,
                            BytesToDisplayText(downloadedBytes) + " downloaded");
                    }
                }

                await target.FlushAsync();

                if (downloadedBytes <= 0)
                {
                    _lastUpdateError = "The downloaded update is empty.";
                    WriteUpdateLog(_lastUpdateError);
                    return false;
                }
            }

            progressWindow.SetStatus("Verifying the update file...");
            // Convert.ToHexString yields uppercase hex, but the comparison ignores case anyway.
            var preCheckHash = await CalculateSha256Async(installerPartialTarget);
            WriteUpdateLog("Installer SHA-256 expected=" + expectedSha256 + ", actual=" + preCheckHash);

            if (!string.Equals(preCheckHash, expectedSha256, StringComparison.OrdinalIgnoreCase))
            {
                _lastUpdateError =
                    "Installer SHA-256 mismatch. Expected: " + expectedSha256 + ", actual: " + preCheckHash;
                WriteUpdateLog(_lastUpdateError);
                return false;
            }

            // The second verifier receives the downloaded file, the current and target versions,
            // and the forced flag. Its failure reason becomes the reported error.
            var verificationResult = await global::App.Multimedia.ManifestVerifier.VerifyAsync(
                installerPartialTarget,
                CurrentVersion,
                configuration.LatestVersion,
                forcedUpdate);

            if (!verificationResult.Item1)
            {
                _lastUpdateError = verificationResult.Item2;
                WriteUpdateLog(_lastUpdateError);
                return false;
            }

            WriteUpdateLog("Installer verified.");

            // File.Move without overwrite throws if the target exists, so any installer left by an
            // earlier attempt is deleted first.
            if (File.Exists(installerDownloadTarget))
            {
                File.Delete(installerDownloadTarget);
            }

            File.Move(installerPartialTarget, installerDownloadTarget);

            progressWindow.SetProgress(100, "Download complete.");
            progressWindow.SetStatus("Starting the installer...");

            var applicationDirectory = AppContext.BaseDirectory.TrimEnd(
                Path.DirectorySeparatorChar,
                Path.AltDirectorySeparatorChar);
            var executablePath = Path.Combine(applicationDirectory, "Nordevio.exe");

            if (!File.Exists(executablePath))
            {
                _lastUpdateError = "The Nordevio executable was not found.";
                WriteUpdateLog(_lastUpdateError);
                return false;
            }

            var scriptLogPath = Path.Combine(downloadRoot, "update-script.log");
            // The current executable's hash goes to the script, which compares it after
            // installation and logs when the file is unchanged.
            var expectedExecutableSha256 = (await CalculateSha256Async(executablePath)).ToUpperInvariant();
            var script = BuildUpdateScript(
                installerDownloadTarget,
                applicationDirectory,
                executablePath,
                expectedExecutableSha256,
                expectedSha256,
                configuration.LatestVersion,
                scriptLogPath);
            // PowerShell's -EncodedCommand expects Base64 of UTF-16LE text, which is what
            // Encoding.Unicode produces. Encoding also avoids quoting the script on the command
            // line.
            var encodedScript = Convert.ToBase64String(Encoding.Unicode.GetBytes(script));

            // The runas verb asks Windows for elevation and requires UseShellExecute. If the user
            // declines the prompt, Process.Start throws Win32Exception, which the catch below
            // reports.
            var psi = new ProcessStartInfo
            {
                FileName = "powershell.exe",
                Arguments = "-NoProfile -ExecutionPolicy Bypass -EncodedCommand " + encodedScript,
                UseShellExecute = true,
                Verb = "runas",
                WorkingDirectory = downloadRoot,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            var bootstrapperProcess = Process.Start(psi);

            if (bootstrapperProcess is null)
            {
                _lastUpdateError = "The update helper could not be started.";
                WriteUpdateLog(_lastUpdateError);
                return false;
            }

            WriteUpdateLog($"Update helper started: pid={bootstrapperProcess.Id}, log={scriptLogPath}");

            // After 1.2 seconds, only a helper that has already exited with a nonzero code counts
            // as failure. A helper that is still running, or has exited with 0, is reported as
            // success.
            await Task.Delay(1200);

            if (bootstrapperProcess.HasExited && bootstrapperProcess.ExitCode != 0)
            {
                _lastUpdateError = $"The update helper exited with code {bootstrapperProcess.ExitCode}.";
                WriteUpdateLog(_lastUpdateError);
                return false;
            }

            return true;
        }
        catch (Win32Exception ex)
        {
            _lastUpdateError = $"The update helper could not be started. Error {ex.NativeErrorCode}: {ex.Message}";
            WriteUpdateLog(_lastUpdateError);
            return false;
        }
        catch (Exception ex)
        {
            _lastUpdateError = ex.GetType().Name + ": " + ex.Message;
            WriteUpdateLog("Update download failed: " + ex);
            return false;
        }
    }

    /// <summary>
    /// Builds the helper script as a raw string. Double braces interpolate C# values, and single
    /// braces remain PowerShell blocks. The script waits up to 60 seconds for processes running
    /// this executable to exit, rechecks the installer hash, then runs the installer and waits for
    /// it. Afterwards it logs the exit code, notes whether the executable changed, and starts it
    /// again. It exits with 2 on a hash mismatch and 1 on any error, since ErrorActionPreference
    /// Stop turns cmdlet errors into exceptions.
    /// </summary>
    private static string BuildUpdateScript(
        string installerPath,
        string applicationDirectory,
        string executablePath,
        string executableSha256,
        string installerSha256,
        string version,
        string logPath)
    {
        return $$"""
            $ErrorActionPreference = 'Stop'
            $installer = {{EscapeArgument(installerPath)}}
            $appDir = {{EscapeArgument(applicationDirectory)}}
            $exe = {{EscapeArgument(executablePath)}}
            $exeHash = {{EscapeArgument(executableSha256)}}
            $installerHash = {{EscapeArgument(installerSha256)}}
            $version = {{EscapeArgument(version)}}
            $log = {{EscapeArgument(logPath)}}
            function Write-UpdateLog([string]$message) {
                $line = '[' + (Get-Date -Format 'yyyy-MM-dd HH:mm:ss') + '] ' + $message
                Add-Content -LiteralPath $log -Value $line
            }
            try {
                Write-UpdateLog ('Updating to ' + $version)
                Get-Process | Where-Object { $_.Path -eq $exe } | ForEach-Object { $_.WaitForExit(60000) | Out-Null }
                $actual = (Get-FileHash -LiteralPath $installer -Algorithm SHA256).Hash
                if ($actual -ne $installerHash) {
                    Write-UpdateLog 'Installer checksum mismatch.'
                    exit 2
                }
                $process = Start-Process -FilePath $installer -Wait -PassThru
                Write-UpdateLog ('Installer exit code: ' + $process.ExitCode)
                if ((Get-FileHash -LiteralPath $exe -Algorithm SHA256).Hash -eq $exeHash) {
                    Write-UpdateLog 'Executable unchanged after installation.'
                }
                Start-Process -FilePath $exe -WorkingDirectory $appDir
            }
            catch {
                Write-UpdateLog $_.Exception.Message
                exit 1
            }
            """;
    }

    /// <summary>
    /// Returns 64 uppercase hex characters, the same form NormalizeSha256 produces, so the two
    /// compare directly.
    /// </summary>
    private static async Task<string> CalculateSha256Async(string path)
    {
        await using var stream = File.OpenRead(path);
        var hash = await SHA256.HashDataAsync(stream);
        return Convert.ToHexString(hash);
    }

    private static string NormalizeSha256(string? value)
    {
        return (value ?? string.Empty)
            .Trim()
            .Replace("-", string.Empty, StringComparison.Ordinal)
            .Replace(" ", string.Empty, StringComparison.Ordinal)
            .ToUpperInvariant();
    }

    /// <summary>
    /// Adds the last error and installer path only when they are set. The updater log path is
    /// always added.
    /// </summary>
    private static string AppendFailureDetails(string message)
    {
        var text = message;
        if (!string.IsNullOrWhiteSpace(_lastUpdateError))
        {
            text = text + "\n\n" + _lastUpdateError;
        }

        if (!string.IsNullOrWhiteSpace(_lastInstallerPath))
        {
            text = text + "\n\nInstaller file: " + _lastInstallerPath;
        }

        text = text + "\n\nUpdate log: " + GetUpdateLogPath();
        return text;
    }

    private static string GetUpdateLogPath()
    {
        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            ApplicationFolderName,
            "Logs",
            "updater.log");
    }

    /// <summary>
    /// Appends a timestamped line to updater.log under local application data, creating the folder
    /// if needed. It also forwards a copy passed through FileLogger.Sanitize, routed by keyword.
    /// For example, "The update checksum is invalid." contains "invalid" and becomes an error
    /// event, while "Installer verified." becomes an info event. All exceptions are swallowed so
    /// logging cannot interrupt an update.
    /// </summary>
    private static void WriteUpdateLog(string message)
    {
        try
        {
            var logPath = GetUpdateLogPath();
            var directory = Path.GetDirectoryName(logPath);
            if (!string.IsNullOrWhiteSpace(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.AppendAllText(logPath, $"[{DateTimeOffset.Now:yyyy-MM-dd HH:mm:ss.fff}] {message}{Environment.NewLine}");
            var sanitized = FileLogger.Sanitize(message, 800);
            var lowered = sanitized.ToLowerInvariant();
            if (lowered.Contains("failed")
                || lowered.Contains("error")
                || lowered.Contains("invalid")
                || lowered.Contains("timeout")
                || lowered.Contains("exception")
                || lowered.Contains("could not"))
            {
                FileLogger.LogEventInformation("Updater", "update.log_error", null, sanitized, null);
            }
            else
            {
                FileLogger.LogWarning("Updater", "update.log_info", sanitized, null);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Uses binary units. For example, 1,572,864 bytes shows as "1.5 MB", and 1023 bytes stays as
    /// "1023 B". Gigabytes get two decimals and the smaller units one.
    /// </summary>
    private static string BytesToDisplayText(long bytes)
    {
        if (bytes >= 1024L * 1024L * 1024L)
        {
            return $"{bytes / 1073741824d:0.00} GB";
        }

        if (bytes >= 1024L * 1024L)
        {
            return $"{bytes / 1048576d:0.0} MB";
        }

        if (bytes >= 1024L)
        {
            return $"{bytes / 1024d:0.0} KB";
        }

        return $"{bytes} B";
    }

    /// <summary>
    /// Null or whitespace becomes "unknown". Each character that is invalid in a file name is
    /// replaced with an underscore, so "2.1/beta" becomes "2.1_beta".
    /// </summary>
    private static string CreatePathToken(string? version)
    {
        var value = string.IsNullOrWhiteSpace(version) ? "unknown" : version.Trim();

        foreach (var invalid in Path.GetInvalidFileNameChars())
        {
            value = value.Replace(invalid, '_');
        }

        return value;
    }

    /// <summary>
    /// Runs on the dispatcher when another launch signals. If MainWindow is still null during
    /// startup, ActivateWindow returns without doing anything.
    /// </summary>
    private void ShowExistingMainWindow()
    {
        ActivateWindow(MainWindow);
    }

    /// <summary>
    /// Wraps the value in PowerShell single quotes. Each straight or typographic single quote is
    /// doubled, because PowerShell treats all of them as quote characters. For example, C:\it's
    /// becomes 'C:\it''s'.
    /// </summary>
    internal static string EscapeArgument(string value)
    {
        return "'" + value
            .Replace("'", "''")
            .Replace("\u2018", "\u2018\u2018")
            .Replace("\u2019", "\u2019\u2019")
            .Replace("\u201A", "\u201A\u201A")
            .Replace("\u201B", "\u201B\u201B") + "'";
    }

    /// <summary>
    /// Runs from the Exit event raised by base.OnExit, after the mutex is released. The logger is
    /// shut down last, so nothing is logged through it afterwards.
    /// </summary>
    private static void LogAppExit(object sender, ExitEventArgs e)
    {
        FileLogger.LogWarning("App", "app.exit", "session=" + FileLogger.SessionId, null);
        FileLogger.Shutdown();
    }

    /// <summary>
    /// For XAML parse errors, up to four messages from the inner-exception chain are joined,
    /// because the outer message alone rarely names the cause. Marking the exception handled keeps
    /// the application running.
    /// </summary>
    private static void LogDispatcherError(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        string? details = null;
        if (e.Exception is XamlParseException)
        {
            var chain = new List<string>();
            for (var current = e.Exception; current != null && chain.Count < 4; current = current.InnerException)
            {
                chain.Add(current.GetType().Name + ": " + current.Message);
            }

            details = string.Join(" | ", chain);
        }

        FileLogger.LogEventInformation("App", "app.dispatcher_exception", e.Exception, details, null);
        e.Handled = true;
    }

    private static void LogDomainError(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is not guaranteed to be an Exception, in which case null is logged. This
        // handler cannot stop the process from terminating.
        FileLogger.LogEventInformation("App", "app.domain_exception", e.ExceptionObject as Exception, null, null);
    }

    /// <summary>
    /// The exception is marked observed first so it is never rethrown. Nothing is logged when every
    /// flattened inner exception is a network, cancellation or API error. An empty list is still
    /// logged.
    /// </summary>
    private static void LogUnobservedTaskError(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        e.SetObserved();
        var aggregate = e.Exception.Flatten();
        if (aggregate.InnerExceptions.Count > 0 &&
            aggregate.InnerExceptions.All(IsIgnorableException))
        {
            return;
        }

        FileLogger.LogEventInformation("App", "app.unobserved_task_exception", aggregate, null, null);
    }

    private static bool IsIgnorableException(Exception exception)
    {
        return exception is HttpRequestException ||
            exception is TaskCanceledException ||
            exception is OperationCanceledException ||
            exception is ApiException;
    }
}
