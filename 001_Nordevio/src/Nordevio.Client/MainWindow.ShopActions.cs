/*
 * Builds one shop card per catalog item, enabling its Buy button only when the user's balance
 * covers the price; clicks go to HandleItemPurchaseAsync.
 */
using System.Windows;
using System.Windows.Controls;
using App.Models;
using Resources;

namespace Nordevio.Client;

public partial class MainWindow
{
    private void TopCoinButton_Click(object sender, RoutedEventArgs e) => NavigateToRewardsAsync();

    private void RewardsWeeklyChestButton_Click(object sender, RoutedEventArgs e) => HandleWeeklyChestPurchaseClickAsync();

    private static string GetItemTitle(ShopItem item) => ResolveLabel(item.Name);

    private Border BuildItemCard(ShopItem item, int balance)
    {
        // A price equal to the balance still counts as affordable. For example, price 500 with
        // balance 320 gives a disabled button showing the 180-coin shortfall in its text.
        var canBuy = item.PriceCoins <= balance;
        var buyButton = new Button
        {
            Tag = item,
            Content = canBuy ? Localize("Buy") : Localize($"{(item.PriceCoins - balance).ToString(StringTable.LoadCachedString996())} more coins needed"),
            IsEnabled = canBuy,
            Style = (Style)FindResource(canBuy ? StringTable.LoadCachedString992() : StringTable.LoadCachedString991())
        };
        // The ShopItem is stored in Tag above so that the shared click handler can recover which
        // item was clicked.
        buyButton.Click += HandleItemPurchaseAsync;
        return AddCardButton(CreateLabeledRow(GetItemTitle(item), Localize($"{item.PriceCoins.ToString(StringTable.LoadCachedString996())}{StringTable.LoadCachedString1000()}"), item.Category), buyButton);
    }
}
