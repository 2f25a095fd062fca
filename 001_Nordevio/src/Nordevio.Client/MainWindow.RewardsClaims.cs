/*
 * Button handlers for the rewards page that claim achievements, daily coins, pending rewards,
 * cosmetics, the daily combo and event rewards through ApiClient, plus the navigation handler that
 * opens the page. Each claim handler returns early when activityDetails is blank, disables the
 * clicked button, awaits one or more API calls and reports the outcome through SetStatusText, and
 * in some cases a toast or message box. Failures are caught and shown as a status message instead
 * of escaping the async void handler. Every handler ends by awaiting LoadRewardsAsync(false) so
 * the page reflects the server state after the attempt.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Clipboard = System.Windows.Clipboard;
using DragDropEffects = System.Windows.DragDropEffects;
using System.Windows.Data;
using ApiModels;
using ApiClient;
using App.Models;
using BitmapEncoder = System.Windows.Media.Imaging.BitmapEncoder;
using BitmapFrame = System.Windows.Media.Imaging.BitmapFrame;
using BmpBitmapEncoder = System.Windows.Media.Imaging.BmpBitmapEncoder;
using BooleanToVisibilityConverter = System.Windows.Controls.BooleanToVisibilityConverter;
using Binding = System.Windows.Data.Binding;
using DataObject = System.Windows.DataObject;
using FrameworkElementFactory = System.Windows.FrameworkElementFactory;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using PixelFormats = System.Windows.Media.PixelFormats;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using Size = System.Windows.Size;
using System.Threading.Channels;
using System.IO.Compression;
using System.IO.Pipes;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Forms;

namespace Nordevio.Client;

public partial class MainWindow : Window
{
    private async void OnAchievementClaim(object sender, RoutedEventArgs e)
    {
        // The button's Tag must hold the Achievement it was rendered for; a missing or mistyped
        // Tag, or no activityDetails, silently ignores the click.
        if ((sender as System.Windows.Controls.Button)?.Tag is not Achievement achievement || string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        ((System.Windows.Controls.Button)sender).IsEnabled = false;
        try
        {
            var link = await ApiClient.ClaimAchievementAsync(activityDetails!, achievement.Key);
            var message = Localize($"{link.Coins} coins were added for PingVisor. It will auto-claim after each round.");
            SetStatusText(message);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("Nordevio.Client.MainWindow", "exception", ex, null, null);
            SetStatusText(Localize("Failed to add PingVisor coins."));
        }

        // Runs whether the claim succeeded or failed, so the list is refreshed in both cases.
        await LoadRewardsAsync(false);
    }

    private async void RewardsDailyClaimButton_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        RewardsDailyClaimButton.IsEnabled = false;
        var coins = 0;
        var claims = 0;
        var claimedDaily = false;
        try
        {
            // The inner try isolates the daily claim so that an already-claimed day still lets the
            // pending rewards be collected below.
            try
            {
                var link = await ApiClient.ClaimDailyAsync(activityDetails!);
                coins += link.Coins;
                // The daily grant counts as one claim on top of the TotalClaims the server reports
                // for it, e.g. TotalClaims 2 gives 3 claims.
                claims += 1 + link.TotalClaims;
                claimedDaily = true;
            }
            catch (ApiException ex) when (ex.StatusCode == 409)
            {
                FileLogger.LogWarning("Nordevio.Client.MainWindow", "daily reward already claimed", null, null);
            }

            // Results of both calls are summed, e.g. daily Coins 50 and TotalClaims 2 plus rewards
            // Coins 20 and TotalClaims 1 give "4 rewards were claimed. Total coins added: 70."
            var result = await ApiClient.ClaimRewardsAsync(activityDetails!);
            coins += result.Coins;
            claims += result.TotalClaims;
            // With a 409 and a rewards result of zero claims, claimedDaily is false and claims is
            // 0, so the "No rewards are ready" text is chosen.
            var message = claims <= 0
                ? (claimedDaily
                    ? Localize($"{coins} coins were granted for today.")
                    : Localize("No rewards are ready to claim right now."))
                : Localize($"{claims} rewards were claimed. Total coins added: {coins}.");
            SetStatusText(message);
            ShowToast(message);
            // Unlike the other handlers, this result goes to the status bar, a toast and a titled
            // message box.
            MessageBoxHelper.ShowTitled(Localize("Rewards"), message, this);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("Nordevio.Client.MainWindow", "exception", ex, null, null);
            SetStatusText(Localize("Daily coins are not available right now."));
        }
        finally
        {
            // In finally, so the refresh also runs after the outer catch has handled an error.
            await LoadRewardsAsync(false);
        }
    }

    private async void RewardsClaimAllButton_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        RewardsClaimAllButton.IsEnabled = false;
        try
        {
            var result = await ApiClient.ClaimRewardsAsync(activityDetails!);
            // Zero or negative TotalClaims selects the "nothing ready" text; otherwise the
            // reported count and coins are shown.
            var message = result.TotalClaims <= 0
                ? Localize("No rewards are ready to claim right now.")
                : Localize($"{result.TotalClaims} rewards were claimed. Total coins added: {result.Coins}.");
            SetStatusText(message);
            MessageBoxHelper.ShowTitled(Localize("Rewards"), message, this);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("Nordevio.Client.MainWindow", "exception", ex, null, null);
            SetStatusText(Localize("Rewards are not available right now."));
        }

        await LoadRewardsAsync(false);
    }

    private async void OnCosmeticClaim(object sender, RoutedEventArgs e)
    {
        if ((sender as System.Windows.Controls.Button)?.Tag is not CosmeticItem cosmeticItem || string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        ((System.Windows.Controls.Button)sender).IsEnabled = false;
        try
        {
            await ApiClient.ClaimCosmeticAsync(activityDetails!, cosmeticItem.Key);
            // PickText chooses between the two title fields, and the result is joined with the
            // suffix before Localize receives it.
            SetStatusText(Localize(string.Concat(PickText(cosmeticItem.TitleEn, cosmeticItem.Title), " was claimed.")));
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("Nordevio.Client.MainWindow", "exception", ex, null, null);
            SetStatusText(Localize("The item could not be claimed right now."));
        }

        await LoadRewardsAsync(false);
    }

    private async void RewardsDailyComboButton_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        RewardsDailyComboButton.IsEnabled = false;
        try
        {
            var result = await ApiClient.PlayDailyComboAsync(activityDetails!);
            // The result's Coins is formatted into the text before Localize is called, as in the
            // other handlers.
            var message = Localize($"{result.Coins} coins were granted for the daily combo.");
            SetStatusText(message);
            ShowToast(message);
        }
        catch (Exception ex)
        {
            FileLogger.LogEventInformation("Nordevio.Client.MainWindow", "exception", ex, null, null);
            SetStatusText(Localize("Daily combo is not available right now."));
        }

        await LoadRewardsAsync(false);
    }

    private async void OnEventRewardClaim(object sender, RoutedEventArgs e)
    {
        if ((sender as System.Windows.Controls.Button)?.Tag is not Quest quest || string.IsNullOrWhiteSpace(activityDetails))
        {
            return;
        }

        ((System.Windows.Controls.Button)sender).IsEnabled = false;
        try
        {
            // The quest's PeriodStart is sent with its Key to identify which period's reward is
            // claimed.
            var result = await ApiClient.ClaimRewardAsync(activityDetails!, quest.Key, quest.PeriodStart);
            SetStatusText(Localize($"{result.Coins} coins were granted for the event reward."));
        }
        catch
        {
            SetStatusText(Localize("The event reward is not active or has already been claimed."));
        }

        await LoadRewardsAsync(false);
    }

    private async void RewardsNavButton_Click(object? sender, EventArgs e)
    {
        ShowOnlyPage(RewardsPage);
        SelectNavButton(RewardsNavButton);

        // Rewards are reloaded each time the page is opened, after the page and nav selection are
        // switched.
        await LoadRewardsAsync(false);
    }
}
