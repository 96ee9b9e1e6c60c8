// Stand-in for the store behind Unity IAP (Google Play billing, and Apple's restore): a plain stand-in, not a store.
// It answers unpaid: every purchase is declined unless a test's own call sets Paid.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Quotes escaped as \" (never \u0022), as the store's receipts have them.
        private static readonly JsonSerializerOptions receiptJson =
            new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly object account = new object();
        private static readonly Dictionary<string, string> productOfToken = new Dictionary<string, string>();
        private static readonly HashSet<string> ownedNonConsumables = new HashSet<string>();
        private static readonly List<string> transactionLog = new List<string>();

        // Only a test's own call sets it: until then the store declines every payment.
        public static bool Paid { get; set; }

        // The store that the last UnityPurchasing.Initialize started.
        public static StoreStandIn Current { get; private set; }

        public static int TransactionLogCount
        {
            get { lock (account) { return transactionLog.Count; } }
        }

        private readonly IStoreListener listener;

        public ProductCollection products { get; }

        public string publicKey { get; }

        private StoreStandIn(IStoreListener listener, List<Product> products, string publicKey)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
            this.publicKey = publicKey;
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                if (!string.IsNullOrEmpty(definition.id) && !products.Exists(p => p.definition.id == definition.id))
                {
                    products.Add(new Product(definition, true, null));
                }
            }
            if (products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Current = new StoreStandIn(listener, products, builder.publicKey);
            Debug.Log("Store: started with " + products.Count + " products");
            listener.OnInitialized(Current, Current);
        }

        // Whether the store issued this purchase token for this product.
        public static bool IsIssued(string productId, string token)
        {
            lock (account)
            {
                return token != null && productOfToken.TryGetValue(token, out string issuedFor) && issuedFor == productId;
            }
        }

        // Forgets the account (what was bought, the tokens issued, the log) and the store; it is unpaid again.
        public static void Reset()
        {
            lock (account)
            {
                Paid = false;
                Current = null;
                productOfToken.Clear();
                ownedNonConsumables.Clear();
                transactionLog.Clear();
            }
        }

        internal static void ClearTransactionLog()
        {
            lock (account)
            {
                transactionLog.Clear();
            }
            Debug.Log("Store: transaction log cleared");
        }

        public void InitiatePurchase(Product product)
        {
            if (!Paid)
            {
                Debug.Log("Store: payment declined for " + product.definition.id);
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            string transactionId = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 20);
            lock (account)
            {
                productOfToken[token] = product.definition.storeSpecificId;
                transactionLog.Add(transactionId);
                if (product.definition.type == ProductType.NonConsumable)
                {
                    ownedNonConsumables.Add(product.definition.id);
                }
            }
            product.receipt = GooglePlayReceipt(product, transactionId, token);
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        // Unity IAP's Google Play receipt: the purchase data and its signature, as JSON inside the Payload string.
        private static string GooglePlayReceipt(Product product, string transactionId, string token)
        {
            string json = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", transactionId },
                { "packageName", Application.identifier },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseToken", token }
            }, receiptJson);
            string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
            string payload = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "json", json },
                { "signature", signature }
            }, receiptJson);
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", transactionId },
                { "Payload", payload }
            }, receiptJson);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(IStoreExtension)this;
        }

        // Hands back every non-consumable bought, then reports that the restore ran.
        public void RestoreTransactions(Action<bool> callback)
        {
            List<string> owned;
            lock (account)
            {
                owned = new List<string>(ownedNonConsumables);
            }
            foreach (string id in owned)
            {
                Product product = products.WithID(id);
                if (product != null)
                {
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
            callback(true);
        }
    }
}
