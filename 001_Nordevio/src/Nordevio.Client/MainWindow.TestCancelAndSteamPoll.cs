/*
 * Two MainWindow operations: stopping a running server test batch and polling for a newly linked
 * account. Cancellation signals both cancellation sources, shows a waiting state on ConnectButton,
 * and waits for ServerTestsRunning to clear. The poll is guarded by isDnsTesting, and it replaces
 * TunnelList and reloads rewards once a new matching account appears.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ApiClient;
using ApiModels;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using App.Applications;
using System.Windows.Controls.Primitives;
using Resources;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        private async Task CancelServerTestsAsync()
        {
            if (!ServerTestsRunning)
            {
                return;
            }

            FileLogger.LogWarning(
                StringTable.LoadCachedString744(),
                StringTable.GetString6478(),
                $"{StringTable.GetString6479()}{Volatile.Read(ref selectedIndex)}",
                null);

            /* 1) Safe cancellation of running (CTS + Run) */
            try
            {
                // Each Cancel is wrapped so an exception from one source, such as a disposed one,
                // cannot stop the other or the UI update.
                sessionCancelSource?.Cancel();
            }
            catch { }

            try
            {
                reportCancelSource?.Cancel();
            }
            catch { }

            ConnectButton.IsEnabled = false;
            ConnectButton.Content = StringTable.akf();
            SetConnectionStatus(StringTable.GetString6480(), ThemePalette.WarningHex, StringTable.akg());

            try
            {
                /* 2) Wait for all tasks to end (up to 60 seconds) */
                var deadline = DateTime.UtcNow.AddSeconds(60);
                // Checks every 150 ms for at most 60 seconds. At the deadline the button is handed
                // back even if tests are still running.
                while (ServerTestsRunning && DateTime.UtcNow < deadline)
                {
                    await Task.Delay(150);
                }
            }
            finally
            {
                /* 3) Re-enable the Connect button once the tests have ended */
                ConnectButton.IsEnabled = true;
                UpdateConnectButton();
            }
        }

        private async Task PollLinkedAccountAsync()
        {
            if (isDnsTesting)
            {
                return;
            }

            isDnsTesting = true;
            // The id of the account that already matches is excluded, so only a newly linked one
            // ends the poll. If none matches yet, this is null.
            var excludedExternalId = TunnelList.FirstOrDefault(DelegateCache2.Instance.IsSteamAccount)?.ExternalId;

            try
            {
                int retryCount = 0;
                const int maxRetries = 45; // 45 * 4 seconds = 3 minutes total attempt time

                // Stops early if activityDetails becomes empty. Each round waits first, so the
                // first request goes out after 4 seconds.
                while (retryCount < maxRetries && !string.IsNullOrWhiteSpace(activityDetails))
                {
                    await Task.Delay(4000);

                    var response = await ApiClient.GetLinkedAccountsAsync(activityDetails, default);
                    if (response.Accounts.Any(account => DelegateCache2.Instance.IsSteamAccount(account) && account.ExternalId != excludedExternalId))
                    {
                        TunnelList = response.Accounts;
                        UpdateSteamStatus();
                        MessageBoxHelper.ShowTitled(Localize(StringTable.aOg()), Localize(StringTable.uY()), this);
                        await LoadRewardsAsync(true);
                        // Returning here still runs the finally block, which clears the guard.
                        return;
                    }

                    retryCount++;
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogEventInformation(StringTable.og(), StringTable.GetString6481(), ex, null, null);
            }
            finally
            {
                isDnsTesting = false;
                UpdateSteamStatus();
            }
        }
    }
}
