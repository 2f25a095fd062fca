/*
 * Handles linking game accounts in the main window. League and Riot IDs go through two steps. A
 * start step sends the typed ID to ApiClient and sets a flag. A verify step clears that flag,
 * fetches the linked accounts again into TunnelList and reloads rewards. Riot and Steam links are
 * removed after a Yes/No confirmation, and TunnelList is then filtered locally instead of fetched
 * again. Each API handler returns quietly when activityDetails is blank, disables its own button
 * during the call and re-enables it in finally.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ApiClient;
using ApiModels;
using Resources;

namespace Nordevio.Client;

public partial class MainWindow
{
    /// <summary>
    /// Set true once StartLolChallengeAsync succeeds, and cleared by a successful LoL verify or by
    /// either reset error code; UpdateLolStatus is called after each attempt.
    /// </summary>
    private bool isDnsUpdated;
    /// <summary>
    /// The Riot counterpart of isDnsUpdated: set by a successful Riot start, and cleared by a
    /// verify, a reset error code or a disconnect.
    /// </summary>
    private bool isRamAutoClean;

    /// <summary>
    /// Starts a League link for the trimmed ID in AboutLolIdBox on the selected platform, then
    /// shows the returned icon, expiry and display name.
    /// </summary>
    private async Task StartLolChallengeAsync(CancellationToken cancellationToken)
    {
        string detail = null!;
        var token = this.activityDetails;
        // Without a value to send as the token, the method returns before validating the ID or
        // touching the UI.
        if (string.IsNullOrWhiteSpace(token))
        {
            return;
        }
        detail = AboutLolIdBox.Text.Trim();
        // The ID must contain '#'. "Player#TAG" passes, while "Player" or an empty box shows the
        // invalid-ID hint and sends no request.
        if (detail.Length == 0 || !detail.Contains('#'))
        {
            this.SetHintText(LocalizeLolKey(StringTable.InvalidIdKey()));
            return;
        }

        // The button is disabled before the await so repeated clicks cannot send a second start
        // request, and finally re-enables it on every path.
        AboutLolStartButton.IsEnabled = false;
        try
        {
            var status = await this.ApiClient.StartLolLinkAsync(token, detail, this.GetSelectedPlatform(), cancellationToken);
            this.isDnsUpdated = true;
            // A null image clears the background instead of leaving an older icon in place.
            var image = await LoadIconAsync(status.IconId);
            this.AboutLolIconFill.Background = image is { }
                ? new ImageBrush(image) { Stretch = Stretch.UniformToFill }
                : null;
            // ExpiresAt is converted to local time before formatting, and with no expiry the text
            // is emptied.
            this.AboutLolExpiryText.Text = status.ExpiresAt.HasValue
                ? StringTable.SessionExpiryPrefix() + status.ExpiresAt.Value.ToLocalTime().ToString(StringTable.SessionExpiryFormat())
                : string.Empty;
            this.SetHintText(string.IsNullOrWhiteSpace(status.DisplayName) ? string.Empty : status.DisplayName);
        }
        catch (ApiException ex)
        {
            // Server errors carry a code that LocalizeLolKey turns into the hint. Other exceptions
            // are logged first, because their detail never reaches the UI.
            this.SetHintText(LocalizeLolKey(ex.ErrorCode));
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.LogCategory(), StringTable.LolStartFailedLog(), ex, null, null);
            this.SetHintText(LocalizeLolKey(string.Empty));
        }
        finally
        {
            AboutLolStartButton.IsEnabled = true;
            // This runs after success and failure alike, so the status display is refreshed
            // whatever isDnsUpdated ends up as.
            this.UpdateLolStatus();
        }
    }

    /// <summary>
    /// Confirms the LoL link with the server. On success the whole linked-account list is fetched
    /// again rather than patched, and then rewards reload.
    /// </summary>
    private async Task VerifyLolChallengeAsync(CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(this.activityDetails))
        {
            return;
        }

        AboutLolVerifyButton.IsEnabled = false;
        try
        {
            await this.ApiClient.VerifyLolLinkAsync(this.activityDetails, cancellationToken);
            this.isDnsUpdated = false;
            var accounts = await this.ApiClient.GetLinkedAccountsAsync(this.activityDetails, cancellationToken);
            this.TunnelList = accounts.Accounts;
            this.SetHintText(StringTable.LolVerifiedText());
            await this.LoadRewardsAsync(true);
        }
        catch (ApiException ex)
        {
            string code = ex.ErrorCode;
            // Only these two error codes clear isDnsUpdated; every other API error leaves it as it
            // was.
            if (code == StringTable.ResetLinkErrorCode() || code == StringTable.ResetLinkErrorCode2())
            {
                this.isDnsUpdated = false;
            }
            this.SetHintText(LocalizeLolKey(ex.ErrorCode));
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.LogCategory(), StringTable.LolVerifyFailedLog(), ex, null, null);
            this.SetHintText(LocalizeLolKey(string.Empty));
        }
        finally
        {
            AboutLolVerifyButton.IsEnabled = true;
            this.UpdateLolStatus();
        }
    }

    private async void AboutRiotDisconnectButton_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(this.activityDetails))
        {
            return;
        }
        // Any answer but Yes cancels before a request is sent.
        if (MessageBoxHelper.Show(Localize(StringTable.RiotDisconnectConfirmKey()), Localize(StringTable.AccountsTitleKey()), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes)
        {
            return;
        }

        AboutRiotDisconnectButton.IsEnabled = false;
        try
        {
            // Riot handlers pass default, so these requests cannot be cancelled from here.
            await this.ApiClient.UnlinkRiotAsync(this.activityDetails, default);
            this.isRamAutoClean = false;
            // The local list is filtered instead of fetched again, keeping only entries that
            // DelegateCache2.Instance.IsNotRiotAccount accepts.
            this.TunnelList = this.TunnelList.Where(DelegateCache2.Instance.IsNotRiotAccount).ToList();
            AboutRiotHintText.Text = Localize(StringTable.RiotDisconnectedKey());
            this.UpdateSteamStatus();
            await this.LoadRewardsAsync(true);
        }
        catch (Exception ex)
        {
            // Every failure, API or not, is logged and shown in a message box. Because the lines
            // after the await are skipped, the flag and list stay unchanged.
            FileLogger.LogEventInformation(StringTable.LogCategory(), StringTable.RiotDisconnectFailedLog(), ex, null, null);
            MessageBoxHelper.ShowTitled(Localize(StringTable.AccountsTitleKey()), Localize(StringTable.DisconnectFailedKey()), this);
        }
        finally
        {
            AboutRiotDisconnectButton.IsEnabled = true;
        }
    }

    private async void AboutRiotStartButton_Click(object sender, RoutedEventArgs e)
    {
        string token = this.activityDetails;
        if (string.IsNullOrWhiteSpace(token)) return;
        var riotId = AboutRiotIdBox.Text.Trim();
        // Unlike the LoL ID, the Riot ID is checked only for being non-empty after trimming, and
        // no '#' is required.
        if (riotId.Length == 0)
        {
            AboutRiotHintText.Text = LocalizeErrorMessage(StringTable.InvalidIdKey());
            return;
        }

        AboutRiotStartButton.IsEnabled = false;
        try
        {
            var profile = await this.ApiClient.StartRiotLinkAsync(token, riotId, default);
            this.isRamAutoClean = true;
            // The prefix, display name and suffix are joined first, and the joined string is what
            // Localize receives.
            AboutRiotHintText.Text = Localize(StringTable.RiotLinkStartedPrefix() + profile.DisplayName + StringTable.RiotLinkStartedSuffix());
        }
        catch (ApiException ex)
        {
            AboutRiotHintText.Text = LocalizeErrorMessage(ex.ErrorCode);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.LogCategory(), StringTable.RiotStartFailedLog(), ex, null, null);
            AboutRiotHintText.Text = LocalizeErrorMessage(string.Empty);
        }
        finally
        {
            AboutRiotStartButton.IsEnabled = true;
            this.UpdateRiotStatusDisplay();
        }
    }

    private async void AboutRiotVerifyButton_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(this.activityDetails))
        {
            return;
        }

        AboutRiotVerifyButton.IsEnabled = false;
        try
        {
            await this.ApiClient.VerifyRiotLinkAsync(this.activityDetails, default);
            this.isRamAutoClean = false;
            var accounts = await this.ApiClient.GetLinkedAccountsAsync(this.activityDetails, default);
            this.TunnelList = accounts.Accounts;
            AboutRiotHintText.Text = Localize(StringTable.RiotVerifiedKey());
            await this.LoadRewardsAsync(true);
        }
        catch (ApiException ex)
        {
            string code = ex.ErrorCode;
            // As in the LoL verify, only these two codes clear isRamAutoClean.
            if (code == StringTable.ResetLinkErrorCode() || code == StringTable.ResetLinkErrorCode2())
            {
                this.isRamAutoClean = false;
            }
            AboutRiotHintText.Text = LocalizeErrorMessage(ex.ErrorCode);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.LogCategory(), StringTable.RiotVerifyFailedLog(), ex, null, null);
            AboutRiotHintText.Text = LocalizeErrorMessage(string.Empty);
        }
        finally
        {
            AboutRiotVerifyButton.IsEnabled = true;
            this.UpdateRiotStatusDisplay();
        }
    }

    private async void AboutSteamDisconnectButton_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(this.activityDetails))
        {
            return;
        }
        if (MessageBoxHelper.Show(Localize(StringTable.SteamDisconnectConfirmKey()), Localize(StringTable.AccountsTitleKey()), MessageBoxButton.YesNo, MessageBoxImage.Question, null) != MessageBoxResult.Yes)
        {
            return;
        }

        AboutSteamDisconnectButton.IsEnabled = false;
        try
        {
            await this.ApiClient.UnlinkSteamAsync(this.activityDetails, default);
            // Steam entries are dropped from the local list with IsNotSteamAccount, and no flag is
            // changed for Steam.
            this.TunnelList = this.TunnelList.Where(DelegateCache2.Instance.IsNotSteamAccount).ToList();
            this.UpdateSteamStatus();
            await this.LoadRewardsAsync(true);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation(StringTable.LogCategory(), StringTable.SteamDisconnectFailedLog(), ex, null, null);
            MessageBoxHelper.ShowTitled(Localize(StringTable.AccountsTitleKey()), Localize(StringTable.DisconnectFailedKey()), this);
        }
        finally
        {
            AboutSteamDisconnectButton.IsEnabled = true;
        }
    }

    private async void AboutSteamLinkButton_Click(object sender, RoutedEventArgs e)
    {
        // This handler passes straight to OpenSteamLinkAsync and does no activityDetails check of
        // its own.
        await this.OpenSteamLinkAsync();
    }

    private async void OnLoad(object sender, RoutedEventArgs e)
    {
        // Runs LoadAccountsAsync when this handler fires.
        await this.LoadAccountsAsync();
    }

    private async void AboutVersionButton_Click(object sender, RoutedEventArgs e)
    {
        // The original content is saved so finally can restore it whether or not the update check
        // throws.
        object content = AboutVersionButton.Content;
        AboutVersionButton.IsEnabled = false;
        AboutVersionButton.Content = StringTable.CheckingUpdatesText();
        try
        {
            await App.CheckForUpdatesAsync();
        }
        finally
        {
            AboutVersionButton.Content = content;
            AboutVersionButton.IsEnabled = true;
        }
    }
}
