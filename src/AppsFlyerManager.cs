using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Boomlagoon.JSON;
using AppsFlyerSDK;

public class AppsFlyerManager : MonoBehaviour
{
    public static AppsFlyerManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    // Reports a purchase: the purchase data and its signature, from the receipt's Payload, with the price in USD and the type.
    public void ValidateReceipt(string publicKey, PurchaseEventArgs args, string price, string type)
    {
        JSONObject receipt = JSONObject.Parse(args.purchasedProduct.receipt);
        JSONObject payload = JSONObject.Parse(receipt.GetString("Payload"));
        var parameters = new Dictionary<string, string>
        {
            { "type", type },
        };
        AppsFlyer.validateAndSendInAppPurchase(publicKey, payload.GetString("signature"), payload.GetString("json"),
            price, "USD", parameters, this);
    }
}
