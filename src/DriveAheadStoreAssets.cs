/*
 * Defines the in-app store catalogue: one coin currency and five coin bundles. Each bundle is a
 * VirtualCurrencyPack that pairs a store product id with the number of coins it grants. The
 * instance methods return these as arrays, with an empty goods list, and
 * GetMarketPriceAndCurrencyForItem asks the IAPManager for a display price. VirtualCurrency,
 * VirtualGood and VirtualCurrencyPack are plain data holders with settable properties.
 */
using UnityEngine;


public class DriveAheadStoreAssets
{

    # region Constants and variables
    /// <summary>
    /// Reserved Google Play test product ids that give fixed purchased, canceled, refunded and
    /// unavailable responses without a real charge.
    /// </summary>
    public const string ANDROID_TEST_BUY_ID = "android.test.purchased";
    public const string ANDROID_TEST_CANCELED_ID = "android.test.canceled";
    public const string ANDROID_TEST_REFUNDED_ID = "android.test.refunded";
    public const string ANDROID_TEST_ITEM_UNAVAILABLE_ID = "android.test.item_unavailable";

    /// <summary>
    /// Store product ids for the coin bundles; each bundle below reuses its constant as its ItemId.
    /// </summary>
    public const string IAP_850_COIN_BUNDLE_PROD_ID = "sku_850_coin_bundle";
    public const string IAP_2800_COIN_BUNDLE_PROD_ID = "sku_2800_coin_bundle";
    public const string IAP_7500_COIN_BUNDLE_PROD_ID = "sku_7500_coin_bundle";
    public const string IAP_17000_COIN_BUNDLE_PROD_ID = "sku_17000_coin_bundle";
    public const string IAP_30000_COIN_BUNDLE_PROD_ID = "sku_30000_coin_bundle";


    /// <summary>
    /// Static fields initialize in textual order, so COIN_CURRENCY is set before the bundles below
    /// read its ItemId. Moving it after them would make them read it while still null and throw.
    /// </summary>
    public static VirtualCurrency COIN_CURRENCY = new VirtualCurrency(
		                                              "Coin",
		                                              "Coin currency",
		                                              "coin_currency_id");


    /// <summary>
    /// The fourth argument is the number of coins granted, here 850, and the last ties the pack to
    /// the coin currency.
    /// </summary>
    public static VirtualCurrencyPack IAP_850_COIN_BUNDLE = new VirtualCurrencyPack(
		                                                        "850 Coin Bundle",
		                                                        "A bundle of coins to spend on prizes.",
		                                                        IAP_850_COIN_BUNDLE_PROD_ID,
		                                                        850,
		                                                        COIN_CURRENCY.ItemId);

    public static VirtualCurrencyPack IAP_2800_COIN_BUNDLE = new VirtualCurrencyPack(
		                                                         "2800 Coin Bundle",
		                                                         "A bundle of coins to spend on prizes.",
		                                                         IAP_2800_COIN_BUNDLE_PROD_ID,
		                                                         2800,
		                                                         COIN_CURRENCY.ItemId);

    public static VirtualCurrencyPack IAP_7500_COIN_BUNDLE = new VirtualCurrencyPack(
		                                                         "7500 Coin Bundle",
		                                                         "A bundle of coins to spend on prizes.", 
		                                                         IAP_7500_COIN_BUNDLE_PROD_ID,
		                                                         7500,
		                                                         COIN_CURRENCY.ItemId);

    public static VirtualCurrencyPack IAP_17000_COIN_BUNDLE = new VirtualCurrencyPack(
		                                                          "17000 Coin Bundle",
		                                                          "A bundle of coins to spend on prizes.",
		                                                          IAP_17000_COIN_BUNDLE_PROD_ID,
		                                                          17000,
		                                                          COIN_CURRENCY.ItemId);

    public static VirtualCurrencyPack IAP_30000_COIN_BUNDLE = new VirtualCurrencyPack(
		                                                          "30000 Coin Bundle",
		                                                          "A bundle of coins to spend on prizes.",
		                                                          IAP_30000_COIN_BUNDLE_PROD_ID,
		                                                          30000,
		                                                          COIN_CURRENCY.ItemId);

    #endregion

    #region public methods
    /// <summary>
    /// Returns a fixed number.
    /// </summary>
    public int GetVersion()
    {
        return 19;
    }

    public VirtualCurrency[] GetCurrencies()
    {
        // Each call builds a new array, but its elements are the shared static objects, so
        // changing one changes it for every caller.
        return new VirtualCurrency[]{ COIN_CURRENCY };
    }

    public VirtualGood[] GetGoods()
    {
        // No goods are sold, so this returns an empty array rather than null.
        return new VirtualGood[]{  };
    }

    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        // Listed from the smallest to the largest bundle.
        return new VirtualCurrencyPack[]{ IAP_850_COIN_BUNDLE, IAP_2800_COIN_BUNDLE, IAP_7500_COIN_BUNDLE, IAP_17000_COIN_BUNDLE, IAP_30000_COIN_BUNDLE };
    }

    public static string GetMarketPriceAndCurrencyForItem(string itemID)
    {
        // Static, and delegates entirely to the IAPManager of the current GameManager.
        return GameManager.Instance.IAPManager.GetPriceAndCurrency(itemID);
    }
    #endregion
}

public class VirtualCurrency
{
    public VirtualCurrency(string name, string description, string itemId)
    {
        this.Name = name;
        this.Description = description;
        this.ItemId = itemId;
    }

    /// <summary>
    /// All properties are publicly settable, so catalogue entries can be changed after
    /// construction.
    /// </summary>
    public string Name { get; set; }
    public string Description { get; set; }
    public string ItemId{get;set;}
}

public class VirtualGood
{
    public VirtualGood(string name, string description, string itemId)
    {
        this.Name = name;
        this.Description = description;
        this.ItemId = itemId;
    }

    public string Name { get; set; }
    public string Description { get; set; }
    public string ItemId{get;set;}
}

public class VirtualCurrencyPack
{
    /// <summary>
    /// currencyId links the pack to a VirtualCurrency through that currency's ItemId.
    /// </summary>
    public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyId)
    {
        this.Name = name;
        this.Description = description;
        this.ItemId = itemId;
        this.CurrencyAmount = currencyAmount;
        this.CurrencyId = currencyId;
    }

    public string Name { get; set; }
    public string Description { get; set; }
    public string ItemId{get;set;}
    public int CurrencyAmount { get; set; }
    public string CurrencyId { get; set; }
}
