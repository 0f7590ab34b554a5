/*
 * Forwards purchase and gameplay events to analytics services. IapItemBought looks up the product
 * through the IAPManager and raises the static IapBought event for listeners. It then sends a
 * GameAnalytics business event, using the Google Play variant when both receipt and signature are
 * given. The static Event methods build a colon-separated GameAnalytics design event name from a
 * hierarchy, the event name and sorted parameters, send any "value" parameter as the numeric
 * value, and also log the event to Flurry. Everyplay upload completions are subscribed while the
 * component is enabled and reported as a design event.
 */
using UnityEngine;
using System.Collections.Generic;

using System.IO;
using GameAnalyticsSDK;


public class AnalyticsController : SingletonBase<AnalyticsController>
{
    /// <summary>
    /// Listeners receive the product name and the coin count of a completed purchase.
    /// </summary>
    public delegate void IapBoughtEventHandler(string name, int coinAmount);

    public static event IapBoughtEventHandler IapBought;

    void Start()
    {
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable so a disabled component is not called back by
        // Everyplay.
        Everyplay.UploadDidComplete += EveryplayVideoUploadComplete;
    }

    void OnDisable()
    {
        Everyplay.UploadDidComplete -= EveryplayVideoUploadComplete;
    }

    /// <summary>
    /// Called when user bought a Coin bundle using InAppPurchases.
    /// onIAPSuccess IAPManager makes a call.
    /// </summary>
    /// <param name="sku">Item ID or Sku</param>
    public void IapItemBought(string sku, string itemType, int coinAmount, string purchaseReceipt, string purchaseSignature)
    {
        string productName = GameManager.Instance.IAPManager.GetProductName(sku);

        OnIapBought(productName, coinAmount);

        Debug.Log("IapItemBought - sku: " + sku);
        IAPManager.MarketItemInfo itemInfo = GameManager.Instance.IAPManager.GetMarketItemInfo(sku);

        //Android
        if (purchaseReceipt != null && purchaseSignature != null)
        {
            UnityEngine.Debug.Log("Sending GameAnalytics Android business event NewBusinessEventGooglePlay itemID: " + itemInfo.itemID + ", price: " + itemInfo.localizedPrice);
            // The price is multiplied by 100 and cast to int to send it in minor units, so 2.50 is
            // sent as 250.
            GameAnalytics.NewBusinessEventGooglePlay(itemInfo.currencyCode, (int)(itemInfo.localizedPrice * 100), itemType, itemInfo.itemID, "cart", purchaseReceipt, purchaseSignature);
        }
        else
        {
            UnityEngine.Debug.Log("Sending GameAnalytics Android business event NewBusinessEvent itemID: " + itemInfo.itemID);
            GameAnalytics.NewBusinessEvent(itemInfo.currencyCode, (int)(itemInfo.localizedPrice * 100), itemType, itemInfo.itemID, "cart");
        }
    }

    private void EveryplayVideoUploadComplete(int videoID)
    {
        Event("Video Upload Complete", new string[] { "Everyplay" });
    }

    public static void Event(string eventName, float value, string[] hierarchy = null)
    {
        // Wraps the number as a "value" parameter; the other overload keeps it out of the name and
        // sends it as the event value.
        Event(eventName, hierarchy, new Dictionary<string, string>() { { "value", value.ToString() } });
    }

    public static void Event(string eventName, string[] hierarchy = null, Dictionary<string, string> parameters = null)
    {
        // Nothing is sent from debug builds.
        if (Debug.isDebugBuild)
        {
            return;
        }

        // Null or empty names are dropped before anything is sent.
        if (eventName == null || eventName.Length == 0)
        {
            return;
        }

        string designEventName;
        List<string> parameterNames = new List<string>();

        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> param in parameters)
            {
                // value is skipped here because it has to be sent in separate GameAnalytics API event, this is inited below in the code
                if (param.Key.Equals("value"))
                {
                    continue;
                }

                parameterNames.Add(param.Key + " - " + param.Value);
            }
            // Sorting makes the name independent of dictionary order, so the same parameters
            // always give the same event id.
            parameterNames.Sort();
        }

        // Example: hierarchy {"Everyplay"}, name "Video Upload Complete" and parameter mode=Solo
        // give "Everyplay:Video Upload Complete:mode - Solo". Without a hierarchy only the bare
        // name is used, and the parameters are left out of it.
        if (hierarchy != null && hierarchy.Length > 0)
        {
            designEventName = hierarchy[0];
            for (int i = 1; i < hierarchy.Length; i++)
            {
                designEventName = designEventName + ":" + hierarchy[i];
            }
            designEventName = designEventName + ":" + eventName;
            foreach (string name in parameterNames)
            {
                designEventName = designEventName + ":" + name;
            }
        }
        else
        {
            designEventName = eventName;
        }

        if (parameters != null && parameters.ContainsKey("value"))
        {
            // The value string must parse as a float or this throws; the float overload produces
            // it with ToString.
            GameAnalytics.NewDesignEvent(designEventName, float.Parse(parameters["value"]));
            Debug.Log("Send GA event: " + designEventName + ", value: " + parameters["value"]);
        }
        else
        {
            GameAnalytics.NewDesignEvent(designEventName);
            Debug.Log("Send GA event: " + designEventName);
        }

        if (parameters != null)
        {
            // Flurry gets the plain event name and the full parameter set, including "value",
            // rather than the composed design name.
            Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent(eventName, parameters);
        }
        else
        {
            Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent(eventName);
        }
    }

    private string readIOSReceipt(string originalReceiptUrl)
    {
        string readableReceiptUrl = string.Empty;
        if (originalReceiptUrl.StartsWith("file://"))
        {
            readableReceiptUrl = originalReceiptUrl.Substring(7);
        }
        else
        {
            readableReceiptUrl = originalReceiptUrl;
        }
        return System.Convert.ToBase64String(System.IO.File.ReadAllBytes(readableReceiptUrl));


    }

    private void OnIapBought(string name, int coinAmount)
    {
        // Notify the listeners.
        if (IapBought != null)
        {
            IapBought(name, coinAmount);
        }
    }
}
