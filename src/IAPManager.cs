/*
 * Registers five consumable coin bundles with Unity Purchasing, caches their localized prices once
 * the store is ready, and sends each purchase receipt to PlayFab for Google Play validation before
 * crediting coins. A purchase starts in BuyItem, which sets a single busy flag. The store then
 * calls ProcessPurchase or OnPurchaseFailed, and the PlayFab success or failure callback clears
 * that flag; success goes on to ProvideContent. Receipts found at store startup are processed at
 * once if PlayFab is initialized, otherwise they are queued for CheckReceipts, which runs when
 * PlayfabManager raises PlayfabInitialized. Initialize must run before any price, name or purchase
 * call can return store data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;  

public class IAPManager : IStoreListener
{
    /// <summary>
    /// Maps each store product id to its localized price string; it is filled only in
    /// OnInitialized, so it stays empty until the store reports ready.
    /// </summary>
    private Dictionary<string, string> _priceDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Products that already held a receipt at store startup while PlayFab was not yet initialized;
    /// CheckReceipts walks this list.
    /// </summary>
    private List<Product> _ownedReceipts = new List<Product>();

    /// <summary>
    /// Internal product ids used inside Unity Purchasing; Initialize maps each one to a
    /// store-specific id for the Apple and Google stores.
    /// </summary>
    public const string SKU_850_COIN_BUNDLE = "sku_850_coin_bundle";
    public const string SKU_2800_COIN_BUNDLE = "sku_2800_coin_bundle";
    public const string SKU_7500_COIN_BUNDLE = "sku_7500_coin_bundle";
    public const string SKU_17000_COIN_BUNDLE = "sku_17000_coin_bundle";
    public const string SKU_30000_COIN_BUNDLE = "sku_30000_coin_bundle";

    /// <summary>
    /// Price data for one product; when the product is not found it comes back with default fields,
    /// meaning null strings and a zero price.
    /// </summary>
    public struct MarketItemInfo
    {
        public string itemID;
        public double localizedPrice;
        public string currencyCode;
    }

    private IStoreController _StoreController;          // The Unity Purchasing system.
    private IExtensionProvider _StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private bool _delegatesActive;
    private static Action<bool> aut;

    /// <summary>
    /// Set when a purchase starts and cleared by OnPurchaseFailed or by either PlayFab validation
    /// callback; while it is set, BuyItem refuses new purchases.
    /// </summary>
    private bool _processingPayment = false;
    /// <summary>
    /// Text that GetPriceAndCurrency returns when no price is cached for the item yet; it is public
    /// and static, so callers can compare against it.
    /// </summary>
    public static string priceError = "-";

    //manual check for owned products
    public void ManualCheck()
    {
        // Runs the same receipt pass that the PlayFab initialized event triggers.
        CheckReceipts();
    }

    // Use this for initialization
    public void Initialize()
    {
        // Subscribed before store setup, so receipts queued in OnInitialized are processed once
        // PlayFab finishes initializing.
        PlayfabManager.PlayfabInitialized += CheckReceipts;

        // Each AddProduct call registers one consumable under its internal id, with the same
        // store-specific id given for both the Apple App Store and Google Play.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(SKU_850_COIN_BUNDLE, ProductType.Consumable,
            new IDs {
                { "com.pribevik.driveaheadsports.850coinbundle", AppleAppStore.Name },
                { "com.pribevik.driveaheadsports.850coinbundle", GooglePlay.Name },
            });
        builder.AddProduct(SKU_2800_COIN_BUNDLE, ProductType.Consumable,
            new IDs {
                { "com.pribevik.driveaheadsports.2800coinbundle", AppleAppStore.Name },
                { "com.pribevik.driveaheadsports.2800coinbundle", GooglePlay.Name },
            });
         builder.AddProduct(SKU_7500_COIN_BUNDLE, ProductType.Consumable,
            new IDs {
                { "com.pribevik.driveaheadsports.7500coinbundle", AppleAppStore.Name },
                { "com.pribevik.driveaheadsports.7500coinbundle", GooglePlay.Name },
            });
         builder.AddProduct(SKU_17000_COIN_BUNDLE, ProductType.Consumable,
            new IDs {
                { "com.pribevik.driveaheadsports.17000coinbundle", AppleAppStore.Name },
                { "com.pribevik.driveaheadsports.17000coinbundle", GooglePlay.Name },
            });
         builder.AddProduct(SKU_30000_COIN_BUNDLE, ProductType.Consumable,
            new IDs {
                { "com.pribevik.driveaheadsports.30000coinbundle", AppleAppStore.Name },
                { "com.pribevik.driveaheadsports.30000coinbundle", GooglePlay.Name },
            });

        // Initialization is asynchronous: the result arrives through OnInitialized or
        // OnInitializeFailed on this same object, which is why the class implements
        // IStoreListener.
        UnityPurchasing.Initialize(this, builder);
       
    }

    /// <summary>
    /// Only records the requested state; if it already matches, the call returns early.
    /// </summary>
    private void SetupDelegates(bool activate)
    {
        if (activate == _delegatesActive)
        {
           return;
        }

        _delegatesActive = activate;

    }

    public string GetProductName(string sku)
    {
        // Falls back to the sku itself when the store is not ready, the product is unknown, or its
        // localized title is empty.
        Product product = IsInitialized() ? _StoreController.products.WithID(sku) : null;

        if (product == null || product.metadata.localizedTitle.Equals(String.Empty))
        {
            return sku;
        }

        return product.metadata.localizedTitle;
    }

    public MarketItemInfo GetMarketItemInfo(string sku)
    {
        Debug.Log("GetMarketItemInfo with sku " + sku);

        Product product = IsInitialized() ? _StoreController.products.WithID(sku) : null;
        
        Debug.Log("Found product " + sku + " from _StoreController.products: " + (product != null));

        // With no product, the returned struct keeps its default values: itemID and currencyCode
        // are null and localizedPrice is 0.
        MarketItemInfo returnValue = new MarketItemInfo();
        if (product != null)
        {
            returnValue.itemID = sku;
            // Unity Purchasing keeps localizedPrice as a decimal, so the cast to double can lose
            // precision in the last digits.
            returnValue.localizedPrice = (double)product.metadata.localizedPrice;
            returnValue.currencyCode = product.metadata.isoCurrencyCode;
        }

        return returnValue;
    }

    private bool IsInitialized()
    {
        // Both references are set together in OnInitialized, so either one being null means the
        // store has not finished initializing.
        return (_StoreController != null && _StoreExtensionProvider != null);
    }

    public bool BuyItem(string sku)
    {
        // Only one purchase may be in flight; a second call returns false without touching the
        // store.
        if (_processingPayment)
        {
            Debug.Log("Controller: " + _StoreController);
            Debug.Log("Extension: " + _StoreExtensionProvider);
            Debug.Log("#IAP Processing payment. Allow only one at a time");                
            return false;
        }
        try
        {
            if (IsInitialized())
            {
                Product product = _StoreController.products.WithID(sku);

                // If the look up found a product for this device's store and that product
                // is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("#IAP Purchasing product asychronously: '{0}'", product.definition.id)); // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed  asynchronously.
                    // InitiatePurchase returns at once. The flag is set after it, so if
                    // InitiatePurchase throws, the flag stays false and the catch path returns
                    // false.
                    _StoreController.InitiatePurchase(product);
                    _processingPayment = true;
                }
                else
                {
                    Debug.Log("#IAP BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("#IAP BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.Log("#IAP BuyProductID: FAIL. Exception during purchase. " + e);
        }
        // Returns true only when this call started a purchase, since the busy flag was false on
        // entry.
        return _processingPayment;

    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestoreTransactions()
    {
        if (!IsInitialized())
        {
            Debug.Log("#IAP RestorePurchases FAIL. Not initialized.");
            return;
        }
        // Explicit restore is attempted only on iOS and macOS players; the callback's bool reports
        // only whether the restore request itself succeeded.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("#IAP RestorePurchases started ...");

            var apple = _StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("#IAP RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("#IAP RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public bool ProcessingPayment()
    {
        return _processingPayment;
    }

    ////////////////////////////////////////////////////////////////
    //              PURCHASE RECEIPT VALIDATION
    ////////////////////////////////////////////////////////////////

    // method used to validate google play developer payload
    private bool VerifyDeveloperPayload(string developerPayload)
    {
        return true;
    }

    // provide the content to the user
    public void ProvideContent(string sku, 
                               string purchaseReceipt, 
                               string purchaseSignature)
    {
        // Credits the bundle whose ItemId equals the sku. An unmatched sku leaves amount at 0, yet
        // the game is still saved and the analytics and AddCoins calls still run with 0.
        GameManager gameManager = GameManager.Instance;
        int amount = 0;
        string currencyType = "CoinPack";
        string itemId = String.Empty;

        if (sku.Equals(DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.ItemId))
        {
            // The amount is added directly to PlayerData.coins here and is later also passed to
            // gameManager.AddCoins.
            gameManager.PlayerData.coins += DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.CurrencyAmount;
            amount = DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.CurrencyAmount;
            itemId = DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.Name;
            Debug.Log(DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.CurrencyAmount + " Coins added to account");
        }
        else if (sku.Equals(DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.ItemId))
        {
            gameManager.PlayerData.coins += DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.CurrencyAmount;
            amount = DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.CurrencyAmount;
            itemId = DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.Name;
            Debug.Log(DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.CurrencyAmount + " Coins added to account");
        }
        else if (sku.Equals(DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.ItemId))
        {
            gameManager.PlayerData.coins += DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.CurrencyAmount;
            amount = DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.CurrencyAmount;
            itemId = DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.Name;
            Debug.Log(DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.CurrencyAmount + " Coins added to account");
        }
        else if (sku.Equals(DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.ItemId))
        {
            gameManager.PlayerData.coins += DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.CurrencyAmount;
            amount = DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.CurrencyAmount;
            itemId = DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.Name;
            Debug.Log(DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.CurrencyAmount + " Coins added to account");
        }
        else if (sku.Equals(DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.ItemId))
        {
            gameManager.PlayerData.coins += DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.CurrencyAmount;
            amount = DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.CurrencyAmount;
            itemId = DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.Name;
            Debug.Log(DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.CurrencyAmount + " Coins added to account");
        }

        // Saving happens before the analytics call, so an exception there cannot undo the saved
        // coins.
        gameManager.SaveGame();

        // Purchase analytics are sent only in non-debug builds, together with the raw Google Play
        // receipt and signature.
        if (!Debug.isDebugBuild)
        {
            // Log IAP event
            AnalyticsController.Instance.IapItemBought(sku,
                                                         currencyType,
                                                         amount,
                                                         purchaseReceipt,
                                                         purchaseSignature);
        }

        // Add coins to game
        gameManager.AddCoins(amount);
    }

    // user can consume the purchase
    private void ConsumePurchase()
    {
    }

    // purchase receipt validation has failed
    private void ValidationFailed(string sku)
    {
        Debug.Log("#IAP receipt validation failed for item: " + sku);
        // Clearing the flag lets the player try another purchase; no coins are granted on this
        // path.
        _processingPayment = false;
    }

    // purchase receipt validation succeeded
    private void ReceiptValidated(string sku, 
                                   string purchaseReceipt, 
                                   string purchaseSignature)
    {
        // The flag is cleared before content is granted, so BuyItem accepts a new purchase even if
        // ProvideContent throws.
        _processingPayment = false;
        Debug.Log("#IAP receipt validation succeeded for item: " + sku);
        ProvideContent(sku, purchaseReceipt, purchaseSignature);
    }

    public string GetPriceAndCurrency(string itemId)
    {
        string returnValue = null;
        // Returns the cached localizedPriceString, or priceError when OnInitialized has not yet
        // stored a price for this id.
        if (_priceDictionary.ContainsKey(itemId))
        {
            returnValue = _priceDictionary[itemId];
        }
        Debug.Log("#IAP get price for item " + itemId + ": " + (returnValue != null ? returnValue : "(null)"));
        if (returnValue == null)
        {
            return priceError; // not ready yet
        }
        else
        {
            return returnValue;
        }
    }

    /// <summary>
    /// errors and payment processing below this point
    /// </summary>

    // handle failed initialization
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // After a failure the store controller stays null, so IsInitialized stays false and
        // BuyItem, GetProductName and GetMarketItemInfo take their not-ready paths.
        Debug.Log("#IAP OnInitialized error: " + error);
    }
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Unity Purchasing entry point; it passes the Unity receipt JSON and the product's
        // internal id to the overload below, which also handles receipts found at startup.
        return ProcessPurchase(args.purchasedProduct.receipt, args.purchasedProduct.definition.id);
    }
    public PurchaseProcessingResult ProcessPurchase(string productReceipt, string productSku)
    {
        Debug.Log("#IAP process purchase " + productSku + " receipt: " + productReceipt);

        // process receipt
        // 1. get the receipt json and signature to be validated on server
        string receiptString = GetAndroidReceiptFromUnityJson(productReceipt);
        string signatureString = GetAndroidSignatureFromUnityJson(productReceipt);
        if (receiptString == null || signatureString == null)
        {
            // If either part is missing, the purchase is marked Complete without validation and no
            // coins are granted.
            return PurchaseProcessingResult.Complete;
        }

        // PlayFab checks the Google Play receipt against its signature on the server; the answer
        // arrives later in one of the two callbacks.
        ValidateGooglePlayPurchaseRequest validate = new ValidateGooglePlayPurchaseRequest()
        {
            ReceiptJson = receiptString,
            Signature = signatureString
        };

        // 2. validate with the server
        
        PlayFabClientAPI.ValidateGooglePlayPurchase(
        validate,
        (receipt) =>
        {
            // Success path: clears the busy flag and credits coins for the original sku.
            ReceiptValidated(productSku, receiptString, signatureString);
        },
        (receipt) =>
        {
            Debug.Log("#IAP error: " + receipt.ErrorMessage);
            Debug.Log("#IAP error: " + receipt.Error);
            Debug.Log("#IAP error: " + receipt.ErrorDetails);
            Debug.Log("#IAP code: " + receipt.HttpCode);
            Debug.Log("#IAP status: " + receipt.HttpStatus);

            // Failure path: logs PlayFab's error details, then clears the busy flag without
            // granting anything.
            ValidationFailed(productSku);
        }
        );

        
        // Complete is returned right away, before PlayFab answers, so Unity Purchasing finishes
        // the transaction whether or not validation later succeeds.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Returns the raw Payload string without parsing it further, or null when the receipt JSON
    /// does not parse.
    /// </summary>
    private string GetIosReceiptFromUnityJson(string unityReceiptJson)
    {
        SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(unityReceiptJson);
        if (jsonNode == null)
        {
            return null;
        }

        string payloadString = (string)jsonNode["Payload"];

        return payloadString;
    }

    /// <summary>
    /// Two-level parse: first the outer Unity JSON, then the Payload string as JSON. For a Payload
    /// of {"json":"A","signature":"B"} this returns A, and the signature method returns B. Every
    /// failure along the way logs an error and yields null.
    /// </summary>
    private string GetAndroidReceiptFromUnityJson(string unityReceiptJson)
    {
        SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(unityReceiptJson);
        if (jsonNode == null)
        {
            return null;
        }

        string payloadString = (string)jsonNode["Payload"];
        if (payloadString == null)
        {
            Debug.LogError("#IAP error: no payload for product response");
            return null;
        }

        SimpleJSON.JSONNode payloadNode = SimpleJSON.JSON.Parse(payloadString);
        if (payloadNode == null)
        {
            Debug.LogError("#IAP error: no proper payload for product response");
            return null;
        }

        string receiptString = (string)payloadNode["json"];
        if (receiptString == null)
        {
            Debug.LogError("#IAP error: no receipt for product response");
            return null;
        }

        return receiptString;
    }

    /// <summary>
    /// Same parse as the receipt method, but it reads the signature field; both run on the same
    /// input, so a malformed receipt is parsed and logged twice.
    /// </summary>
    private string GetAndroidSignatureFromUnityJson(string unityReceiptJson)
    {
        SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(unityReceiptJson);
        if (jsonNode == null)
        {
            return null;
        }

        string payloadString = (string)jsonNode["Payload"];
        if (payloadString == null)
        {
            Debug.LogError("#IAP error: no payload for product response");
            return null;
        }

        SimpleJSON.JSONNode payloadNode = SimpleJSON.JSON.Parse(payloadString);
        if (payloadNode == null)
        {
            Debug.LogError("#IAP error: no proper payload for product response");
            return null;
        }

        string signatureString = (string)payloadNode["signature"];
        if (signatureString == null)
        {
            Debug.LogError("#IAP error: no signature for product response");
            return null;
        }

        return signatureString;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", i.definition.storeSpecificId, p));            
        // Clears the busy flag so BuyItem works again; nothing is granted.
        _processingPayment = false;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("#IAP OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        _StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        _StoreExtensionProvider = extensions;

        // cache the localized price of each item
        foreach (Product item in controller.products.all)
        {
            Debug.Log("#IAP Item: " + item.definition.id + " price: " + item.metadata.localizedPriceString);
            // The indexer assignment overwrites rather than throws if an id repeats.
            _priceDictionary[item.definition.id] = item.metadata.localizedPriceString;

            // Check to see if the product has been purchased

            if (item.hasReceipt)
            {
                // Products holding a receipt at startup go through validation now if PlayFab is
                // ready; otherwise they are queued until PlayfabManager raises PlayfabInitialized.
                if (GameManager.Instance.PlayfabManager.Initialized)
                {
                    ProcessPurchase(item.receipt, item.definition.id);
                }
                else
                {
                    _ownedReceipts.Add(item);
                }
            }
        }

        Debug.Log("#IAP Done listing items");
    }

    // check receipts of consumables - at least those coin packages which are not upposted to be checked in processor, since they are persisted another way

    void CheckReceipts()
    {
        Debug.Log("#IAP Checking Receipts");
        // Processes every queued product in order; each call starts its own PlayFab validation.
        foreach (Product item in _ownedReceipts)
        {
            Debug.Log("#IAP Receipt: " + item);
            ProcessPurchase(item.receipt, item.definition.id);
        }
    }
}
