using UnityEngine.UI;

/// <summary>
/// The coin shop screen (Utils.Menus.IAPShop): one row per coin pack of DriveAheadStoreAssets, in
/// their order, with its coin amount and the store's price; a row's button buys its pack.
/// </summary>
public class IAPShopMenu : MenuScreenBase {
    public Text[] amountTexts;
    public Text[] priceTexts;

    private VirtualCurrencyPack[] _packs = new DriveAheadStoreAssets().GetCurrencyPacks();

    /// <summary>
    /// The prices are read each time the shop opens: the store answers after the game has started,
    /// and until then a price reads IAPManager.priceError.
    /// </summary>
    public override void WillEnterMenu() {
        base.WillEnterMenu();

        for (int i = 0; i < this._packs.Length; i++) {
            this.amountTexts[i].text = this._packs[i].CurrencyAmount.ToString();
            this.priceTexts[i].text = DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem(this._packs[i].ItemId);
        }
    }

    /// <summary>
    /// The purchase is answered later by the store; a paid one ends in the purchase popup.
    /// </summary>
    public void OnClickBuy(int pack) {
        this._gman.IAPManager.BuyItem(this._packs[pack].ItemId);
    }
}
