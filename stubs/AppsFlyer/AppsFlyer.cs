// Stand-in for the AppsFlyer SDK (ad attribution): the one call that reports a purchase, which it logs.
using System.Collections.Generic;
using UnityEngine;

namespace AppsFlyerSDK
{
    public static class AppsFlyer
    {
        public static void validateAndSendInAppPurchase(string publicKey, string signature, string purchaseData,
            string price, string currency, Dictionary<string, string> additionalParameters, MonoBehaviour gameObject)
        {
            Debug.Log("AppsFlyer purchase: " + price + " " + currency + " " + string.Join(",", additionalParameters)
                + " " + purchaseData + " signed " + signature);
        }
    }
}
