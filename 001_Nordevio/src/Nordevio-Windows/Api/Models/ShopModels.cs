using System.Text.Json.Serialization;

namespace App.Models;

public sealed class ShopItem
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("category")]
    public string Category { get; set; } = string.Empty;

    [JsonPropertyName("itemType")]
    public string ItemType { get; set; } = string.Empty;

    [JsonPropertyName("priceCoins")]
    public int PriceCoins { get; set; }

    [JsonPropertyName("subscriptionDays")]
    public int? SubscriptionDays { get; set; }

    [JsonPropertyName("giftOnly")]
    public bool GiftOnly { get; set; }

    [JsonPropertyName("requiresRecipient")]
    public bool RequiresRecipient { get; set; }

    [JsonPropertyName("requiresShipping")]
    public bool RequiresShipping { get; set; }
}

public sealed class CosmeticItem
{
    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("type")]
    public string Type { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("titleEn")]
    public string TitleEn { get; set; } = string.Empty;

    [JsonPropertyName("rarity")]
    public string Rarity { get; set; } = string.Empty;

    [JsonPropertyName("equipped")]
    public bool Equipped { get; set; }
}

public sealed class InventoryItem
{
    [JsonPropertyName("itemKey")]
    public string ItemKey { get; set; } = string.Empty;

    [JsonPropertyName("quantity")]
    public int Quantity { get; set; }
}

public sealed class Wallet
{
    [JsonPropertyName("balance")]
    public int Balance { get; set; }

    [JsonPropertyName("lifetimeEarned")]
    public int LifetimeEarned { get; set; }

    [JsonPropertyName("lifetimeSpent")]
    public int LifetimeSpent { get; set; }
}

public sealed class Redemption
{
    [JsonPropertyName("itemName")]
    public string ItemName { get; set; } = string.Empty;

    [JsonPropertyName("priceCoins")]
    public int PriceCoins { get; set; }

    [JsonPropertyName("status")]
    public string Status { get; set; } = string.Empty;

    [JsonPropertyName("digitalCode")]
    public string? DigitalCode { get; set; }

    [JsonPropertyName("recipientUsername")]
    public string? RecipientUsername { get; set; }

    [JsonPropertyName("shippingSubmitted")]
    public bool ShippingSubmitted { get; set; }
}

public sealed class PurchaseOptions
{
}
