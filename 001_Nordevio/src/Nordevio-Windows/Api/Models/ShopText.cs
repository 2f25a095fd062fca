namespace App.Models;

/// <summary>The texts, log categories and number format of the rewards shop's purchase and chest actions.</summary>
public static class ShopText
{
    public const string NumberFormat = "N0";
    public const string ShopDialogTitle = "Shop";
    public const string ShopPurchaseFailedTitle = "rewards";
    public const string ConfirmPurchaseMiddle = " costs ";
    public const string ConfirmGiftPrefix = " as a gift for ";
    public const string ConfirmGiftMiddle = " costs ";
    public const string ConfirmPurchaseSuffix = " coins. Buy it?";
    public const string GiftCardCodePrefix = "Your gift card code: ";
    public const string GiftCardCodeSuffix = "\nIt also stays listed under your redemptions.";
    public const string GiftSuccessPrefix = "A gift of ";
    public const string GiftSuccessMiddle = " subscription days was sent to ";
    public const string GiftSuccessSuffix = ".";
    public const string PhysicalPurchaseSuccess = "Your order was placed. We will contact you about the delivery.";
    public const string ItemPurchaseSuccess = "The item was bought and added to your inventory.";
    public const string ItemPurchaseErrorPrefix = "shop.purchase_failed.";
    public const string ItemPurchaseUnexpectedError = "shop.purchase_error";
    public const string ItemPurchaseFailed = "The purchase failed. Try again.";
    public const string BalanceBelowThreshold = "Your balance is below the minimum needed for this item.";
    public const string InsufficientCoins = "You don't have enough coins for this item.";
    public const string InsufficientReputation = "Your account can't buy this item yet.";
    public const string CatalogItemExhausted = "This item is sold out.";
    public const string DeliveryDetailsRequired = "Enter the delivery details to buy this item.";
    public const string ItemOwnershipConflict = "You already own this item.";
    public const string AvatarGiftNotAllowed = "Avatar items can't be given as gifts.";
    public const string RecipientNotFound = "No user with this name was found.";
    public const string UnavailableDigitalCode = "No codes are left for this item right now.";
    public const string CatalogItemNotFound = "This item is no longer in the shop.";
    public const string ChestCooldownNotElapsed = "You can open this chest again after the next reset.";
    public const string ChestPurchasedPrefix = "Season tier ";
    public const string ChestPurchasedSuffix = " reward claimed.";
    public const string ChestReward = " +";
    public const string ChestRewardSuffix = " coins.";
    public const string ChestPurchaseSuccess = "Season reward";
    public const string ChestPurchaseFailure = "rewards.season_claim_failed";
    public const string ChestPurchaseFailed = "The season reward could not be claimed right now.";
    public const string WeeklyChestPurchasedPrefix = "Weekly Chest opened: +";
    public const string WeeklyChestPurchaseSuccess = "Weekly Chest";
    public const string WeeklyChestPurchaseFailure = "rewards.weekly_chest_failed";
    public const string WeeklyChestPurchaseFailed = "The Weekly Chest is not ready yet.";
}

/// <summary>The error codes the API answers a shop purchase with (ApiException.ErrorCode).</summary>
public static class ShopErrorCodes
{
    public const string InsufficientReputation = "insufficient_reputation";
    public const string CatalogItemExhausted = "catalog_item_exhausted";
    public const string DeliveryDetailsRequired = "delivery_details_required";
    public const string ItemOwnershipConflict = "item_ownership_conflict";
    public const string AvatarGiftNotAllowed = "avatar_gift_not_allowed";
    public const string RecipientNotFound = "recipient_not_found";
    public const string UnavailableDigitalCode = "unavailable_digital_code";
    public const string CatalogItemNotFound = "catalog_item_not_found";
    public const string ChestCooldownNotElapsed = "chest_cooldown_not_elapsed";
}

/// <summary>ShopItem.ItemType values the purchase flow treats apart.</summary>
public static class ShopItemTypes
{
    public const string Physical = "physical";
    public const string Digital = "digital";
}
