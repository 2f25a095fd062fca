/*
 * Loads the data the main window needs after sign-in: it refreshes session tokens, probes the
 * active network adapter and provider, and reloads the application list, linked accounts and game
 * app requests. Most loaders return at once while activityDetails, the access token set by
 * RefreshSessionAsync, is blank. isBalanceLoaded and isSearchResultsVisible serve as in-progress
 * flags so overlapping calls are skipped, and they are reset in finally blocks. Failures are
 * logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ApiClient;
using ApiModels;
using App.Applications;
using App.Models;
using App.Multimedia;
using Resources;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    /// <summary>
    /// Returns true only when the API issued new tokens. RefreshGate makes concurrent callers run
    /// one at a time, so a later caller uses the refresh token stored by the earlier one.
    /// </summary>
    private async Task<bool> RefreshSessionAsync()
    {
        await RefreshGate.WaitAsync();
        try
        {
            // With no token in memory, fall back to the saved session; null credentials leave
            // shopCategory blank.
            if (string.IsNullOrWhiteSpace(shopCategory))
            {
                SessionCredentials credentials = await SessionStore.LoadSessionAsync();
                shopCategory = credentials?.RefreshToken;
            }

            if (string.IsNullOrWhiteSpace(shopCategory))
            {
                // No refresh token is available, so the API is not called.
                isShopOpen = true;
                return false;
            }

            isShopOpen = false;

            try
            {
                SessionTokens tokens = await ApiClient.RefreshTokenAsync(shopCategory, default);
                activityDetails = tokens.AccessToken;
                // The response's refresh token replaces the one just used; it is persisted only
                // when rewardsApi is set.
                shopCategory = tokens.RefreshToken;

                if (rewardsApi != null)
                {
                    await SessionStore.SaveSessionAsync(shopCategory, rewardsApi);
                }

                return true;
            }
            catch (ApiException ex) when (ex.StatusCode == 401)
            {
                // A 401 sets isShopOpen back to true, as when no token exists; any other failure
                // below leaves it false. Only the exception type name is logged.
                isShopOpen = true;
                FileLogger.LogError(StringTable.asv(), StringTable.BHs(), StringTable.TextAt12339() + ex.GetType().Name, null);
                return false;
            }
            catch (Exception ex)
            {
                FileLogger.LogError(StringTable.asv(), StringTable.BHT(), StringTable.TextAt12339() + ex.GetType().Name, null);
                return false;
            }
        }
        finally
        {
            // Released in finally so a failed refresh cannot leave later callers waiting forever.
            RefreshGate.Release();
        }
    }

    private async Task LoadAnalyzerToolInfoAsync()
    {
        if (AnalyzerToolAdapterText == null || AnalyzerToolProviderText == null)
        {
            return;
        }

        // The adapter name appears at once, with a fallback when blank, and the provider text
        // shows a placeholder until the lookup below finishes.
        AdapterInfo adapter = Probe.GetActiveNetwork();
        AnalyzerToolAdapterText.Text = string.IsNullOrWhiteSpace(adapter.AdapterName) ? StringTable.BfB() : adapter.AdapterName;
        AnalyzerToolProviderText.Text = StringTable.aEU();

        try
        {
            string provider = await Probe.GetIspNameAsync(default, RunAnalysisAsync);
            AnalyzerToolProviderText.Text = StringTable.BHt() + provider;
        }
        catch
        {
            // Any lookup failure replaces the placeholder with a fixed message.
            AnalyzerToolProviderText.Text = StringTable.aJj();
        }
    }

    private async Task LoadApplicationsAsync()
    {
        if (string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        // Selected ids are captured before the list is cleared so selection survives the reload,
        // case-insensitively: if "abc" was selected, a fetched "ABC" is marked selected.
        HashSet<string> selectedIds = AppEntries
            .Where(app => app.IsSelected)
            .Select(app => app.Id)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        OperationResult<List<Application2>> result = await FetchCachedAsync<List<Application2>>(StringTable.aSY(), FetchPeerListAsync);
        // On failure or a null value, the existing AppEntries are kept unchanged.
        if (!result.Success || result.Value == null)
        {
            return;
        }

        ImageCache.RestoreFromCache(StringTable.aSY(), result.Value);
        AppEntries.Clear();

        foreach (Application2 app in result.Value)
        {
            if (selectedIds.Contains(app.Id))
            {
                app.IsSelected = true;
            }

            AppEntries.Add(app);
        }

        RefreshAppLists();
        UpdatePinnedApps();
        RefreshAppList();
        FileLogger.LogWarning(StringTable.og(), StringTable.BHU(), $"{StringTable.aVX()}{AppEntries.Count}", null);
        SubmitRouteLists();
    }

    private async Task LoadStartupDataAsync()
    {
        // isBalanceLoaded blocks re-entry while a load runs; finally clears it so a later call can
        // run again.
        if (isBalanceLoaded || string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        isBalanceLoaded = true;
        try
        {
            Task adaptersTask = LoadAnalyzerToolInfoAsync();
            Task gamesTask = RefreshServerListAsync(false);
            // Both loads run concurrently; a failure in either one is logged by the catch below.
            await Task.WhenAll(adaptersTask, gamesTask);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.og(), StringTable.BHu(), ex, null, null);
        }
        finally
        {
            isBalanceLoaded = false;
        }
    }

    private async Task LoadAccountsAsync()
    {
        if (string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        try
        {
            AccountsResult result = await ApiClient.GetLinkedAccountsAsync(activityDetails, default);
            // On failure, TunnelList keeps its previous value and UpdateSteamStatus is not called.
            TunnelList = result.Accounts;
            UpdateSteamStatus();
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.og(), StringTable.BHV(), ex, null, null);
        }
    }

    private async Task ReloadGameAppRequestsAsync()
    {
        if (isSearchResultsVisible || string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        isSearchResultsVisible = true;
        try
        {
            List<AccessRequest> requests = await ApiClient.GetGameAppRequestsAsync(activityDetails, default);
            GameRequestList.Clear();

            // Requests are shown newest first.
            foreach (AccessRequest request in requests.OrderByDescending(r => r.CreatedAt))
            {
                GameRequestList.Add(request);
            }

            GameAppRequestsEmptyText.Visibility = GameRequestList.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

            // Any request created in the last 24 hours disables submitting; a request from 3 hours
            // ago disables the button and sets the status text. Otherwise the status text is left
            // unchanged.
            bool hasRecentRequest = GameRequestList.Any(r => r.CreatedAt > DateTimeOffset.UtcNow.AddDays(-1));
            SubmitGameAppRequestButton.IsEnabled = !hasRecentRequest;
            if (hasRecentRequest)
            {
                GameAppRequestFormStatus.Text = StringTable.ain();
            }
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.asW(), StringTable.BHv(), ex, null, null);
            GameAppRequestFormStatus.Text = StringTable.aio();
        }
        finally
        {
            isSearchResultsVisible = false;
        }
    }

    /// <summary>
    /// An async void wrapper so callers can start a reload without awaiting it.
    /// </summary>
    private async void ReloadGameAppRequests()
    {
        await ReloadGameAppRequestsAsync();
    }
}
