/*
 * Checks the coin shop: the pack amounts shown, purchases left unpaid or unvalidated crediting
 * nothing, and content provision crediting and saving coins once with a popup and a business
 * event. It also covers product lookups before the store answers and the rule that one purchase
 * runs at a time. OpenShop opens the menus and clicks into the shop, and Text reads a label at a
 * scene path.
 */
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The coin shop, through the store stand-in (every purchase unpaid unless a test approves it).</summary>
public class ShopTests : MatchTest
{
    const string Sku = DriveAheadStoreAssets.IAP_850_COIN_BUNDLE_PROD_ID;

    static void OpenShop()
    {
        Start("Menu");
        Player.Step(5);
        Assert.True(Player.Click(GameObject.Find("Canvas/Main/ShopButton")));
        Player.Step(5);
    }

    static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    [Fact]
    public void TheShopShowsThePacksAPurchaseEndsUnpaidAndAPaidOneCreditsItsPackOnce()
    {
        OpenShop();
        Assert.Equal(new[] { "850", "2800", "7500", "17000", "30000" }, Enumerable.Range(1, 5).Select(i => Text("Canvas/IAPShop/Pack" + i + "/Amount")));

        Assert.True(Player.Click(GameObject.Find("Canvas/IAPShop/Pack1/BuyButton")));
        Player.Step(3);
        // Once an unapproved purchase has ended, no payment is pending and no coins have been
        // added.
        Assert.False(Gm.IAPManager.ProcessingPayment());
        Assert.Equal(0, Gm.PlayerData.coins);

        // Paid, but PlayFab cannot validate the receipt here: still nothing is credited.
        StandardPurchasingModule.ApproveNextPurchaseForTest();
        Assert.True(Player.Click(GameObject.Find("Canvas/IAPShop/Pack1/BuyButton")));
        Player.Step(3);
        Assert.False(Gm.IAPManager.ProcessingPayment());
        Assert.Equal(0, Gm.PlayerData.coins);

        // As a validated receipt would.
        Gm.IAPManager.ProvideContent(Sku, null, null);
        Player.Step(2);
        // Providing the content of the 850 pack credits its coins both in memory and in the saved
        // data.
        Assert.Equal(850, Gm.PlayerData.coins);
        Assert.Equal(850, Saved().coins);
        Assert.Single(Object.FindObjectsOfType<Popup>(), p => p.titleObj.GetComponent<Text>().text == "850");
        // The business event's arguments must match these exactly and in this order.
        Assert.Contains(GameAnalytics.RecordedEvents, e => e.Method == "NewBusinessEvent" && e.Arguments.SequenceEqual(new object[] { null, 0, "CoinPack", Sku, "cart" }));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void APackAskedForBeforeTheStoreAnswersHasNoPriceYet()
    {
        // itemID starts with a marker, so a null afterwards shows that the lookup ran and returned
        // empty info.
        var info = new IAPManager.MarketItemInfo { itemID = "not asked" };
        string name = null;
        // As the scene is built, the managers are up and the store has not answered yet.
        Player.SceneBuilder += scene =>
        {
            // Before the store answers, the market info has no item id and the product name falls
            // back to the SKU itself.
            info = Gm.IAPManager.GetMarketItemInfo(Sku);
            name = Gm.IAPManager.GetProductName(Sku);
        };
        Start("Menu");
        Assert.Null(info.itemID);
        Assert.Equal(Sku, name);
    }

    [Fact]
    public void OnlyOnePurchaseRunsAtATime()
    {
        OpenShop();
        Assert.True(Gm.IAPManager.BuyItem(Sku));
        // A second purchase is refused while the first is still running. One step later the first
        // has ended, and buying works again.
        Assert.False(Gm.IAPManager.BuyItem(DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE_PROD_ID));
        Player.Step();
        Assert.True(Gm.IAPManager.BuyItem(Sku));
    }
}
