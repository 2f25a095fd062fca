/*
 * Fetches the user's referral data from the API, stores the response in a field and shows it in
 * the profile panel's text fields. If the first call fails with status 401 and shopCategory is
 * non-empty, the method awaits a session refresh and retries the call once. Any other failure, or
 * a failed retry, puts an error string in the status field.
 */
using ApiClient;
using ApiModels;
using Microsoft.Win32;
using Resources;
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using WinForms = System.Windows.Forms;

namespace Nordevio.Client
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Last referral response received; it keeps its old value when a request throws.
        /// </summary>
        private ReferralInfo appRequests;

        private async Task RefreshReferralInfoAsync()
        {
            string accessToken = this.activityDetails;
            // Nothing is shown without a token or before the link text block exists.
            if (string.IsNullOrWhiteSpace(accessToken) || this.ProfileReferralLinkText == null)
            {
                return;
            }
            // This flag is set inside the catch, so the refresh and retry run only after the first
            // attempt has fully ended.
            bool retryAfterSessionRefresh = false;
            try
            {
                ReferralInfo response = await this.ApiClient.GetReferralInfoAsync(accessToken, default(CancellationToken));
                this.appRequests = response;
                this.ProfileReferralLinkText.Text = this.appRequests.Link;
                this.ProfileReferralRegisteredText.Text = this.appRequests.RegisteredCount.ToString();
                this.ProfileReferralRewardedText.Text = this.appRequests.RewardedCount.ToString();
                this.ProfileReferralEarnedText.Text = $"{this.appRequests.EarnedDays}{StringTable.BhA()}";
                // With pending referrals, for example 3, the status shows that count plus a
                // suffix; with 0 it shows a prefix followed by the referral code.
                this.ProfileReferralStatusText.Text = ((this.appRequests.PendingCount > 0) ? $"{this.appRequests.PendingCount}{StringTable.BhB()}" : (StringTable.Bha() + this.appRequests.Code));
            }
            catch (ApiException apiException) when (apiException.StatusCode == 401 && !string.IsNullOrWhiteSpace(this.shopCategory))
            {
                retryAfterSessionRefresh = true;
            }
            catch (Exception)
            {
                this.ProfileReferralStatusText.Text = StringTable.ahS();
            }
            if (!retryAfterSessionRefresh)
            {
                return;
            }
            // The retry reads activityDetails again instead of using the earlier local copy, so it
            // picks up any token the refresh stored.
            if (await this.RefreshSessionAsync() && !string.IsNullOrWhiteSpace(this.activityDetails))
            {
                try
                {
                    this.appRequests = await this.ApiClient.GetReferralInfoAsync(this.activityDetails, default(CancellationToken));
                    this.ProfileReferralLinkText.Text = this.appRequests.Link;
                    this.ProfileReferralRegisteredText.Text = this.appRequests.RegisteredCount.ToString();
                    this.ProfileReferralRewardedText.Text = this.appRequests.RewardedCount.ToString();
                    this.ProfileReferralEarnedText.Text = $"{this.appRequests.EarnedDays}{StringTable.BhA()}";
                    this.ProfileReferralStatusText.Text = StringTable.Bha() + this.appRequests.Code;
                    return;
                }
                catch
                {
                }
            }
            // This line is reached when the refresh returns false, leaves no token, or the retry
            // throws.
            this.ProfileReferralStatusText.Text = StringTable.ahS();
        }
    }
}
