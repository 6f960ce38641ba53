// Plain stand-in for the Android native plug-in pack: singletons, events, billing, AdMob, analytics, dialogs and sharing.
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

namespace UnionAssets.FLE
{
    public delegate void EventHandlerFunction();
    public delegate void DataEventHandlerFunction(CEvent e);

    public class CEvent
    {
        public string name;
        public object data;
        public CEvent(string name, object data) { this.name = name; this.data = data; }
    }

    // Listeners by event name, with or without the event data.
    public class EventDispatcher : MonoBehaviour
    {
        readonly Dictionary<string, List<System.Delegate>> listeners = new Dictionary<string, List<System.Delegate>>();

        void Add(string name, System.Delegate d) { if (!listeners.ContainsKey(name)) listeners[name] = new List<System.Delegate>(); listeners[name].Add(d); }
        void Remove(string name, System.Delegate d) { if (listeners.ContainsKey(name)) listeners[name].Remove(d); }
        public void addEventListener(string eventName, EventHandlerFunction handler) { Add(eventName, handler); }
        public void addEventListener(string eventName, DataEventHandlerFunction handler) { Add(eventName, handler); }
        public void removeEventListener(string eventName, EventHandlerFunction handler) { Remove(eventName, handler); }
        public void removeEventListener(string eventName, DataEventHandlerFunction handler) { Remove(eventName, handler); }

        public void dispatchEvent(string eventName, object data = null)
        {
            if (!listeners.ContainsKey(eventName)) return;
            var e = new CEvent(eventName, data);
            foreach (var d in listeners[eventName].ToArray())
                if (d is DataEventHandlerFunction f) f(e); else ((EventHandlerFunction)d)();
        }
    }

    // The same singleton, reached through the pack's namespace.
    public class SA_Singleton<T> : global::SA_Singleton<T> where T : MonoBehaviour { }
}

// One instance per type on a hidden object; it outlives level loads, like the plug-in's DontDestroyOnLoad.
public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
    static T _instance;
    public static T instance { get { if (_instance == null) _instance = Engine.Prefab(typeof(T).Name).AddComponent<T>(); return _instance; } }
}

// Everything the stand-ins were asked, in order ("AdMob: CreateAdBanner BANNER", ...).
public static class PluginLog
{
    public static readonly List<string> calls = new List<string>();
    public static void Add(string call) { calls.Add(call); Debug.Log("[plug-in] " + call); }
}

public class GoogleProductTemplate { public string SKU; public string price; }
public class GooglePurchaseTemplate { public string SKU; }

public class AndroidInventory
{
    public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
    public List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
    public bool IsProductPurchased(string SKU) { return purchases.Exists(p => p.SKU == SKU); }
}

public class BillingResult
{
    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;
    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null) { this.response = response; this.message = message; this.purchase = purchase; }
    public bool isSuccess { get { return response == 0; } }
}

// Billing with a store that takes no money: products load, purchases fail as not paid.
public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public const string ON_PRODUCT_PURCHASED = "on_product_purchased";
    public const string ON_PRODUCT_CONSUMED = "on_product_consumed";
    public const string ON_BILLING_SETUP_FINISHED = "on_billing_setup_finished";
    public const string ON_RETRIEVE_PRODUCS_FINISHED = "on_retrieve_producs_finished";

    // Set only by a test's own call: the next purchase succeeds, once.
    public static bool next_purchase_succeeds;

    readonly List<string> skus = new List<string>();
    public AndroidInventory inventory = new AndroidInventory();

    public void addProduct(string SKU) { skus.Add(SKU); }
    /// <summary>
    /// Setup success is dispatched at once, inside this call, without reaching Google Play; the
    /// real plug-in answers later, once the store replies.
    /// </summary>
    public void loadStore() { PluginLog.Add("Billing: loadStore"); dispatchEvent(ON_BILLING_SETUP_FINISHED, new BillingResult(0, "Setup successful")); }

    public void retrieveProducDetails()
    {
        PluginLog.Add("Billing: retrieveProducDetails");
        // Every price is the fixed text n/a rather than the store's price.
        inventory.products = skus.ConvertAll(s => new GoogleProductTemplate { SKU = s, price = "n/a" });
        dispatchEvent(ON_RETRIEVE_PRODUCS_FINISHED, new BillingResult(0, "Inventory refresh done"));
    }

    public void purchase(string SKU)
    {
        PluginLog.Add("Billing: purchase " + SKU);
        var p = new GooglePurchaseTemplate { SKU = SKU };
        // No purchase screen opens: the flag alone decides, is cleared here, and without it the
        // purchase fails and the inventory stays unchanged.
        bool paid = next_purchase_succeeds;
        next_purchase_succeeds = false;
        if (paid) inventory.purchases.Add(p);
        dispatchEvent(ON_PRODUCT_PURCHASED, paid ? new BillingResult(0, "Purchase successful", p) : new BillingResult(1, "Purchase not paid", p));
    }

    public void consume(string SKU)
    {
        PluginLog.Add("Billing: consume " + SKU);
        var p = inventory.purchases.Find(x => x.SKU == SKU);
        inventory.purchases.Remove(p);
        dispatchEvent(ON_PRODUCT_CONSUMED, p != null ? new BillingResult(0, "Consume successful", p) : new BillingResult(8, "Item not owned", new GooglePurchaseTemplate { SKU = SKU }));
    }
}

public enum GADBannerSize { BANNER, FULL_BANNER, LEADERBOARD }

public class GoogleMobileAdBanner { public int id; }

// AdMob without ads: banners and interstitials are recorded, nothing is shown or loaded.
public class AndroidAdMobController : SA_Singleton<AndroidAdMobController>
{
    int next_id;
    public void Init(string unitId) { PluginLog.Add("AdMob: Init " + unitId); }
    public void SetInterstisialsUnitID(string unitId) { PluginLog.Add("AdMob: SetInterstisialsUnitID " + unitId); }
    public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        PluginLog.Add("AdMob: CreateAdBanner " + anchor + " " + size);
        // Only a counted id comes back; no ad is requested or drawn, while the real controller
        // loads and shows one.
        return new GoogleMobileAdBanner { id = ++next_id };
    }
    public void DestroyBanner(int id) { PluginLog.Add("AdMob: DestroyBanner " + id); }
    public void StartInterstitialAd() { PluginLog.Add("AdMob: StartInterstitialAd"); }
}

public class AndroidGoogleAnalytics : SA_Singleton<AndroidGoogleAnalytics>
{
    public void StartTracking() { PluginLog.Add("Analytics: StartTracking"); }
    public void SendEvent(string category, string action, string label, long value = 0) { PluginLog.Add("Analytics: SendEvent " + category + " | " + action + " | " + label + " | " + value); }
}

public class AndroidMessage
{
    public static void Create(string title, string message) { PluginLog.Add("Message: " + title + " | " + message); }
}

public static class AndroidSocialGate
{
    /// <summary>
    /// Only the caption and message are logged; no share sheet opens and the texture is ignored.
    /// </summary>
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern = "") { PluginLog.Add("Share: " + caption + " | " + message); }
}
