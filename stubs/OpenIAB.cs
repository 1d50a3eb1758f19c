// Stand-in for the OpenIAB billing plug-in (OnePF): the store's billing can't run here, and it answers unpaid.
// There is no store unless a test's own call sets one (store, payable): init then reports billing, a query
// returns that store's inventory, and a purchase of a payable SKU goes through. Events come in the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_SKIP }
    public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

    public class Options
    {
        public int checkInventoryTimeoutMs;
        public int discoveryTimeoutMs;
        public OptionsVerifyMode verifyMode;
        public string[] prefferedStoreNames;
        public string[] availableStoreNames;
        public Dictionary<string, string> storeKeys;
        public SearchStrategy storeSearchStrategy;
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public class SkuDetails
    {
        public string Price;
    }

    public class Purchase
    {
        public string Sku;
    }

    public class Inventory
    {
        public Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
        public List<Purchase> purchases = new List<Purchase>();
        public SkuDetails GetSkuDetails(string sku) { return details[sku]; }
        public List<Purchase> GetAllPurchases() { return purchases; }
    }

    public static class OpenIAB
    {
        public static Inventory store;
        public static List<string> payable = new List<string>();
        static Dictionary<string, string> storeSkus = new Dictionary<string, string>();

        /// <summary>
        /// storeName is ignored here, so one mapping serves every store, while OpenIAB keeps a
        /// mapping per store.
        /// </summary>
        public static void mapSku(string sku, string storeName, string storeSku) { storeSkus[sku] = storeSku; }

        public static void init(Options options)
        {
            if (store == null)
                Debug.Log("OpenIAB: billing is not supported: no store");
            else
                Engine.later.Add(() => OpenIABEventManager.billingSupportedEvent?.Invoke());
        }

        public static void queryInventory(string[] skus)
        {
            if (store != null)
                Engine.later.Add(() => OpenIABEventManager.queryInventorySucceededEvent?.Invoke(store));
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (store == null || !payable.Contains(storeSkus[sku]))
                Debug.Log("OpenIAB: purchase of " + sku + " failed: not paid");
            else
                Engine.later.Add(() => OpenIABEventManager.purchaseSucceededEvent?.Invoke(new Purchase { Sku = sku }));
        }
    }
}

public static class OpenIABEventManager
{
    public static Action billingSupportedEvent;
    public static Action<OnePF.Inventory> queryInventorySucceededEvent;
    public static Action<OnePF.Purchase> purchaseSucceededEvent;
}
