/*
 * Runs the shop's purchase flows for catalog items and daily and weekly chests, plus two settings
 * toggles and a shared button-action wrapper. Each purchase handler needs a nonblank
 * activityDetails, which it passes to ApiClient. It disables its button, reports the result in a
 * message box or status text, then calls LoadRewardsAsync(false) whether the call succeeded or
 * failed. Failures are logged through FileLogger and shown as localized text instead of being
 * rethrown.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ApiClient;
using ApiModels;
using App.Models;
using App.Multimedia;
using App.Applications;
using Grid = System.Windows.Controls.Grid;
using Panel = System.Windows.Controls.Panel;
using TextBlock = System.Windows.Controls.TextBlock;
using UserControl = System.Windows.Controls.UserControl;
using AppButton = System.Windows.Controls.Button;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;

namespace Nordevio.Client;

/// <summary>
/// Main window for Nordevio client application
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// Acts only on a Buy button whose Tag holds a ShopItem, and only while activityDetails is
    /// nonblank; anything else makes the click a no-op.
    /// </summary>
    private async void HandleItemPurchaseAsync(object? sender, EventArgs e)
    {
        if (sender is Button button &&
            button.Tag is ShopItem item &&
            !string.IsNullOrWhiteSpace(activityDetails))
        {
            string? recipientUsername = null;
            PurchaseOptions? purchaseOptions = null;
            // The dialog opens for items needing a recipient or shipping, for gift-only items, and
            // for any item whose type matches Physical ignoring case. Cancelling it aborts before
            // anything is disabled or sent, and only the recipient name is read back.
            if (item.RequiresRecipient || item.RequiresShipping || item.GiftOnly || item.ItemType.Equals(ShopItemTypes.Physical, StringComparison.OrdinalIgnoreCase))
            {
                var deliveryWindow = new PurchaseDialog(item, GetItemTitle(item))
                {
                    Owner = this
                };
                if (deliveryWindow.ShowDialog() != true)
                    return;

                recipientUsername = deliveryWindow.RecipientUsername;
            }

            // Gift wording is used only when the item is gift-only and a nonblank recipient was
            // entered; otherwise the plain purchase wording is used.
            var confirmMessage = item.GiftOnly && !string.IsNullOrWhiteSpace(recipientUsername)
                ? Localize($"{GetItemTitle(item)}{ShopText.ConfirmGiftPrefix}{recipientUsername}{ShopText.ConfirmGiftMiddle}{item.PriceCoins.ToString(ShopText.NumberFormat)}{ShopText.ConfirmPurchaseSuffix}")
                : Localize($"{GetItemTitle(item)}{ShopText.ConfirmPurchaseMiddle}{item.PriceCoins.ToString(ShopText.NumberFormat)}{ShopText.ConfirmPurchaseSuffix}");

            // Physical items skip this Yes/No prompt because they always pass through the dialog
            // above. For every other type, any answer but Yes stops here.
            if (!item.ItemType.Equals(ShopItemTypes.Physical, StringComparison.OrdinalIgnoreCase) &&
                MessageBoxHelper.Show(
                    confirmMessage,
                    Localize(ShopText.ShopDialogTitle),
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    null) != MessageBoxResult.Yes)
                return;

            // The button is not re-enabled in this method, so a repeated click cannot send a
            // duplicate purchase while the request runs.
            button.IsEnabled = false;

            try
            {
                var response = await ApiClient.PurchaseCatalogItemAsync(activityDetails, item.Id, recipientUsername, purchaseOptions);

                // A returned code takes priority over every other success message. Digital items
                // show it inside the gift card text, while other types show the bare code.
                if (!string.IsNullOrWhiteSpace(response.DigitalCode))
                {
                    if (item.ItemType.Equals(ShopItemTypes.Digital, StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBoxHelper.Show(
                            Localize($"{ShopText.GiftCardCodePrefix}{response.DigitalCode}{ShopText.GiftCardCodeSuffix}"), Localize(ShopText.ShopDialogTitle),
                            MessageBoxButton.OK,
                            MessageBoxImage.Information,
                            null);
                    }
                    else
                    {
                        MessageBoxHelper.ShowInformation(response.DigitalCode, this);
                    }
                }
                else
                {
                    // The server's recipient is preferred over the typed one, so a null response
                    // name with a typed name falls back to the typed name. The ! below holds
                    // because this condition proved one of them nonblank.
                    if (item.GiftOnly &&
                        !string.IsNullOrWhiteSpace(response.RecipientUsername ?? recipientUsername))
                    {
                        var confirmedRecipient = response.RecipientUsername ?? recipientUsername!;
                        MessageBoxHelper.Show(
                            Localize($"{ShopText.GiftSuccessPrefix}{(item.SubscriptionDays ?? 0).ToString(ShopText.NumberFormat)}{ShopText.GiftSuccessMiddle}{confirmedRecipient}{ShopText.GiftSuccessSuffix}"),
                            Localize(ShopText.ShopDialogTitle),
                            MessageBoxButton.OK,
                            MessageBoxImage.Information,
                            null);
                    }
                    else if (item.ItemType.Equals(ShopItemTypes.Physical, StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBoxHelper.Show(Localize(ShopText.PhysicalPurchaseSuccess), Localize(ShopText.ShopDialogTitle), MessageBoxButton.OK, MessageBoxImage.Information, null);
                    }
                    else
                    {
                        MessageBoxHelper.Show(Localize(ShopText.ItemPurchaseSuccess), Localize(ShopText.ShopDialogTitle), MessageBoxButton.OK, MessageBoxImage.Information, null);
                    }
                }
            }
            catch (ApiException apiException)
            {
                FileLogger.LogEventInformation(ShopText.ShopPurchaseFailedTitle, $"{ShopText.ItemPurchaseErrorPrefix}{apiException.ErrorCode}", apiException, null, null);
                // Both literal codes and ShopErrorCodes constants map to localized texts, and any
                // unknown or null code gets the generic ItemPurchaseFailed text.
                var message = Localize(apiException.ErrorCode switch
                {
                    "balance_below_threshold" => ShopText.BalanceBelowThreshold,
                    "insufficient_coins" => ShopText.InsufficientCoins,
                    ShopErrorCodes.InsufficientReputation => ShopText.InsufficientReputation,
                    ShopErrorCodes.CatalogItemExhausted => ShopText.CatalogItemExhausted,
                    ShopErrorCodes.DeliveryDetailsRequired => ShopText.DeliveryDetailsRequired,
                    ShopErrorCodes.ItemOwnershipConflict => ShopText.ItemOwnershipConflict,
                    ShopErrorCodes.AvatarGiftNotAllowed => ShopText.AvatarGiftNotAllowed,
                    ShopErrorCodes.RecipientNotFound => ShopText.RecipientNotFound,
                    ShopErrorCodes.UnavailableDigitalCode => ShopText.UnavailableDigitalCode,
                    ShopErrorCodes.CatalogItemNotFound => ShopText.CatalogItemNotFound,
                    ShopErrorCodes.ChestCooldownNotElapsed => ShopText.ChestCooldownNotElapsed,
                    _ => ShopText.ItemPurchaseFailed
                });
                MessageBoxHelper.Show(message, Localize(ShopText.ShopDialogTitle), MessageBoxButton.OK, MessageBoxImage.Warning, null);
            }
            catch (Exception exception)
            {
                // Any other failure, including network errors, gets the same generic text.
                FileLogger.LogEventInformation(ShopText.ShopPurchaseFailedTitle, ShopText.ItemPurchaseUnexpectedError, exception, null, null);
                MessageBoxHelper.Show(Localize(ShopText.ItemPurchaseFailed), Localize(ShopText.ShopDialogTitle), MessageBoxButton.OK, MessageBoxImage.Warning, null);
            }

            // This line runs after success and after either catch block, so the view reloads
            // however the purchase ended; only the early returns above skip it.
            await LoadRewardsAsync(false);
        }
    }

    /// <summary>
    /// Expects the button's Tag to be a Tuple&lt;string, int&gt;. Both parts are sent to
    /// PurchaseDailyChestAsync, and Item2 is also formatted into the success text.
    /// </summary>
    private async void HandleDailyChestPurchaseAsync(object? sender, EventArgs e)
    {
        if (sender is Button button &&
            button.Tag is Tuple<string, int> quote &&
            !string.IsNullOrWhiteSpace(activityDetails))
        {
            button.IsEnabled = false;

            try
            {
                var result = await ApiClient.PurchaseDailyChestAsync(activityDetails, quote.Item1, quote.Item2);
                var successMessage = Localize($"{ShopText.ChestPurchasedPrefix}{quote.Item2.ToString(ShopText.NumberFormat)}{ShopText.ChestPurchasedSuffix}");
                // The reward line is appended only for a positive amount. With Coins 0 the message
                // holds just the purchase line; with 25 it gains the reward line.
                if (result.Coins > 0)
                    successMessage += Localize($"{ShopText.ChestReward}{result.Coins.ToString(ShopText.NumberFormat)}{ShopText.ChestRewardSuffix}");

                SetStatusText(successMessage);
                MessageBoxHelper.ShowTitled(
                    Localize(ShopText.ChestPurchaseSuccess),
                    successMessage,
                    this);
            }
            catch (Exception exception)
            {
                // Unlike item purchases, failures here are reported only in the status text, with
                // no message box and no error-code mapping.
                FileLogger.LogEventInformation(ShopText.ShopPurchaseFailedTitle, ShopText.ChestPurchaseFailure, exception, null, null);
                SetStatusText(Localize(ShopText.ChestPurchaseFailed));
            }

            await LoadRewardsAsync(false);
        }
    }

    /// <summary>
    /// Reloads with true, unlike the purchase handlers. Changes are ignored while the shop page is
    /// hidden or activityDetails is blank.
    /// </summary>
    private async void RewardsShopCategoryCombo_SelectionChanged(object? sender, EventArgs e)
    {
        if (RewardsShopPage != null &&
            RewardsShopPage.Visibility == Visibility.Visible &&
            !string.IsNullOrWhiteSpace(activityDetails))
        {
            await LoadRewardsAsync(true);
        }
    }

    private async void HandleWeeklyChestPurchaseClickAsync()
    {
        if (!string.IsNullOrWhiteSpace(activityDetails))
        {
            RewardsWeeklyChestButton.IsEnabled = false;

            try
            {
                var result = await ApiClient.PurchaseWeeklyChestAsync(activityDetails);
                // Only activityDetails is sent, and the coin amount from the response is shown
                // even when it is zero.
                var successMessage = Localize($"{ShopText.WeeklyChestPurchasedPrefix}{result.Coins.ToString(ShopText.NumberFormat)}{ShopText.ChestRewardSuffix}");
                SetStatusText(successMessage);
                MessageBoxHelper.ShowTitled(
                    Localize(ShopText.WeeklyChestPurchaseSuccess),
                    successMessage,
                    this);
            }
            catch (Exception exception)
            {
                FileLogger.LogEventInformation(ShopText.ShopPurchaseFailedTitle, ShopText.WeeklyChestPurchaseFailure, exception, null, null);
                SetStatusText(Localize(ShopText.WeeklyChestPurchaseFailed));
            }

            await LoadRewardsAsync(false);
        }
    }

    private async void RiotFriendListCheckBox_Changed(object? sender, RoutedEventArgs e)
    {
        // Nothing happens while isAnalyzerTargetSet is true.
        if (isAnalyzerTargetSet || sender is not CheckBox checkBox)
            return;

        var isChecked = checkBox.IsChecked == true;
        SetFriendListChecked(isChecked);
        // Both checkboxes stay locked until AccountBlocker returns, so the setting cannot change
        // mid-call. A checked box requests unblocking, since !isChecked is passed.
        RiotFriendListCheckBox.IsEnabled = false;
        if (autoStartCheckBox != null)
            autoStartCheckBox.IsEnabled = false;

        var succeeded = await AccountBlocker.SetBlockedAsync(!isChecked);
        RiotFriendListCheckBox.IsEnabled = true;
        if (autoStartCheckBox != null)
            autoStartCheckBox.IsEnabled = true;

        // Only a failed uncheck is rolled back by rechecking the box; a failed check leaves the
        // box checked.
        if (!succeeded && !isChecked)
            SetFriendListChecked(true);
    }

    private async void HandleOptionsChangedAsync(object? sender, EventArgs e)
    {
        // Nothing is saved while isRewardsLoaded is true.
        if (isRewardsLoaded)
            return;

        // UI values are copied into settings first so that SaveAsync writes the current choices.
        SaveSettingsFromUi();
        await SettingsStore.SaveAsync(settings);
    }

    /// <summary>
    /// Disables the button, awaits the action and turns each failure into a log entry plus
    /// statusText text, so no exception escapes. The finally block re-enables the button on every
    /// path.
    /// </summary>
    private static async Task RunButtonActionAsync(Button button, Func<Task> action, TextBlock statusText)
    {
        button.IsEnabled = false;

        try
        {
            // Specific exception types come before Exception, which must stay last to catch the
            // rest.
            try
            {
                await action();
            }
            catch (ApiException apiException)
            {
                FileLogger.LogError(ActionText.LogCategory, ActionText.ApiErrorMessage, $"{ActionText.StatusCodePrefix}{apiException.StatusCode}", null);
                // API errors show the localized error code while only the status code is logged;
                // InvalidOperationException shows its own message, and the other types show fixed
                // texts.
                statusText.Text = LocalizeLabel(apiException.ErrorCode);
            }
            catch (HttpRequestException requestException)
            {
                FileLogger.LogEventInformation(ActionText.LogCategory, ActionText.NetworkErrorMessage, requestException, null, null);
                statusText.Text = ActionText.NetworkErrorStatus;
            }
            catch (TaskCanceledException canceledException)
            {
                FileLogger.LogEventInformation(ActionText.LogCategory, ActionText.TimeoutMessage, canceledException, null, null);
                statusText.Text = ActionText.TimeoutStatus;
            }
            catch (InvalidOperationException operationException)
            {
                FileLogger.LogEventInformation(ActionText.ActionLogCategory, ActionText.ActionFailedMessage, operationException, operationException.Message, null);
                statusText.Text = operationException.Message;
            }
            catch (Exception exception)
            {
                FileLogger.LogEventInformation(ActionText.ActionLogCategory, ActionText.ActionFailedMessage, exception, exception.Message, null);
                statusText.Text = ActionText.ActionFailedStatus;
            }
        }
        finally
        {
            button.IsEnabled = true;
        }
    }
}
