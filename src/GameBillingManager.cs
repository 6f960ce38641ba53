/*
 * Wraps Android in-app billing for gold packs. init registers the listeners once and loads the
 * store. A successful billing setup then requests product details. When those arrive,
 * UpdateStoreData checks owned no-ads SKUs and raises HandleProductsLoaded. Gold-only SKUs are
 * consumed right after purchase, and gold is granted when the consume succeeds. No-ads SKUs grant
 * gold and lock ads at purchase time and are never consumed, so later store loads still find them
 * owned.
 */
using System.Collections.Generic;
using UnionAssets.FLE;

public class GameBillingManager : UnityEngine.MonoBehaviour
{

	public delegate void ProductsLoaded();
	public static event ProductsLoaded HandleProductsLoaded;

	public delegate void AdsLoacked();
	public static event AdsLoacked HandleAdsLocked;

	public const string V_GOLD_ITEM = "5_gold"; 
	public const string X_GOLD_ITEM = "10_gold";
	public const string XV_GOLD_ITEM = "15_gold"; 
	public const string XX_GOLD_ITEM = "20_gold";
	public const string XXV_GOLD_ITEM = "25_gold";

	public const string V_GOLD_NO_ADS_ITEM = "5_gold_no_ads"; 
	public const string X_GOLD_NO_ADS_ITEM = "10_gold_no_ads";
	public const string XV_GOLD_NO_ADS_ITEM = "15_gold_no_ads"; 
	public const string XX_GOLD_NO_ADS_ITEM = "20_gold_no_ads";
	public const string XXV_GOLD_NO_ADS_ITEM = "25_gold_no_ads";

	static bool is_ads_free = false;


	public static bool bought_products_loaded = false;
	public static bool error_retrieving_products_from_google = false;

	public static bool isInited { get { return _isInited; } }
	private static bool _isInited = false;
	/// <summary>
	/// Makes init idempotent. Repeated calls do not add duplicate listeners or reload the store.
	/// </summary>
	private static bool ListnersAdded = false; 



	public static void init()
	{
		if(ListnersAdded) return;



		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener(AndroidInAppPurchaseManager.ON_PRODUCT_PURCHASED, OnProductPurchased);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener(AndroidInAppPurchaseManager.ON_PRODUCT_CONSUMED, OnProductConsumed);

		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener(AndroidInAppPurchaseManager.ON_BILLING_SETUP_FINISHED, OnBillingConnected);
		

		SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();

		ListnersAdded = true;
	}


	public static bool isAdsFree()
	{

		return is_ads_free;
	}

	/// <summary>
	/// The flag is set before the event is raised, so handlers already see isAdsFree() return true.
	/// </summary>
	public static void LockAds()
	{
		is_ads_free = true;

        if (HandleAdsLocked != null) 
		{
			HandleAdsLocked();
		}

	}

	public static void purchase(string SKU)
	{

		SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(SKU);
	}
	
	public static void consume(string SKU)
	{
		SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SKU);
	}

	/// <summary>
	/// No-ads packs are credited here directly. Plain gold packs only start a consume here; for
	/// example, buying "15_gold" consumes it, and OnProcessingConsumeProduct then adds 15 gold.
	/// </summary>
	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
	{


		switch(purchase.SKU) {

			case GameBillingManager.V_GOLD_NO_ADS_ITEM:
				LockAds();
				GameSettings.AddGold(5);
				break;

			case GameBillingManager.X_GOLD_NO_ADS_ITEM:
				LockAds();
				GameSettings.AddGold(10);
				break;

			case GameBillingManager.XV_GOLD_NO_ADS_ITEM:
				LockAds();
				GameSettings.AddGold(15);
				break;

			case GameBillingManager.XX_GOLD_NO_ADS_ITEM:
				LockAds();
				GameSettings.AddGold(20);
				break;

			case GameBillingManager.XXV_GOLD_NO_ADS_ITEM:
				LockAds();
				GameSettings.AddGold(25);
				break;


			case GameBillingManager.V_GOLD_ITEM: 
				GameBillingManager.consume(GameBillingManager.V_GOLD_ITEM); 
				break;  

			case GameBillingManager.X_GOLD_ITEM:  
				GameBillingManager.consume(GameBillingManager.X_GOLD_ITEM); 
				break;

			case GameBillingManager.XV_GOLD_ITEM : 
				GameBillingManager.consume(GameBillingManager.XV_GOLD_ITEM); 
				break; 

			case GameBillingManager.XX_GOLD_ITEM : 
				GameBillingManager.consume(GameBillingManager.XX_GOLD_ITEM);
				break; 

			case GameBillingManager.XXV_GOLD_ITEM :
				GameBillingManager.consume(GameBillingManager.XXV_GOLD_ITEM);
				break;
		}


	
	}

	/// <summary>
	/// Only plain gold SKUs are matched here, since the no-ads SKUs are never consumed by this
	/// class.
	/// </summary>
	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase)
	{
		switch(purchase.SKU) 
		{
			case GameBillingManager.V_GOLD_ITEM: 

				GameSettings.AddGold(5);
				break;
			
			case GameBillingManager.X_GOLD_ITEM:  

				GameSettings.AddGold(10);
				break;
			
			case GameBillingManager.XV_GOLD_ITEM : 

				GameSettings.AddGold(15);
				break; 
			
			case GameBillingManager.XX_GOLD_ITEM : 

				GameSettings.AddGold(20);
				break; 
			
			case GameBillingManager.XXV_GOLD_ITEM :

				GameSettings.AddGold(25);
				break;
		}
	}


	private static void OnProductPurchased(CEvent e) {
		BillingResult responce = e.data as BillingResult;

		if(responce.isSuccess) 
		{
			OnProcessingPurchasedProduct(responce.purchase);
			// The popup script's static instance is told about the success after the SKU has been
			// processed.
			BuyGoldPopupScript.this_script.PurchaseSuccess();
		}
		UnityEngine.Debug.Log("Purchased Responce: " + responce.response.ToString() + " " + responce.message);
	}
	
	private static void OnProductConsumed(CEvent e) {
		
		
		BillingResult responce = e.data as BillingResult;
		if(responce.isSuccess) 
		{
			OnProcessingConsumeProduct(responce.purchase);
			BuyGoldPopupScript.this_script.ConsumeSuccess();
		}
		
		UnityEngine.Debug.Log("Cousume Responce: " + responce.response.ToString()  + " " + responce.message);
	}


	private static void OnBillingConnected(CEvent e) 
	{
	
		BillingResult result = e.data as BillingResult;
		// The setup listener is removed on either outcome, so it handles exactly one setup result.
		UnionAssets.FLE.SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener(AndroidInAppPurchaseManager.ON_BILLING_SETUP_FINISHED, OnBillingConnected);	
		if(result.isSuccess) 
		{
			UnionAssets.FLE.SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener (AndroidInAppPurchaseManager.ON_RETRIEVE_PRODUCS_FINISHED, OnRetrieveProductsFinised);
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
		} 
		else 
		{
			// On failure, no product request is made and _isInited stays false.
			error_retrieving_products_from_google = true;
		}
		UnityEngine.Debug.Log("Connection Responce: " + result.response.ToString()  + " " + result.message);
	}
	
	
	
	private static void OnRetrieveProductsFinised(CEvent e) {
		BillingResult result = e.data as BillingResult;
		// Like setup, this listener removes itself after one result.
		UnionAssets.FLE.SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener(AndroidInAppPurchaseManager.ON_RETRIEVE_PRODUCS_FINISHED, OnRetrieveProductsFinised);	
		if(result.isSuccess) 
		{


			UpdateStoreData();
			// isInited turns true only after the store data is applied and HandleProductsLoaded
			// has fired.
			_isInited = true;
		} 
		else 
		{
			error_retrieving_products_from_google = true;
			UnityEngine.Debug.Log("Connection Responce: " + result.response.ToString()  + " " + result.message);
		}
	}


	private static void UpdateStoreData() {


		// base unlocker
		if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(GameBillingManager.V_GOLD_NO_ADS_ITEM) ||
			SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(GameBillingManager.X_GOLD_NO_ADS_ITEM)  ||
			SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(GameBillingManager.XV_GOLD_NO_ADS_ITEM)  ||
			SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(GameBillingManager.XX_GOLD_NO_ADS_ITEM)  ||
			SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(GameBillingManager.XXV_GOLD_NO_ADS_ITEM ) ) 
		{

			List<GooglePurchaseTemplate> purchases = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases;



			LockAds();

		} 
		else 
		{
			// With no no-ads SKU owned, ads are enabled again, and HandleAdsLocked is not raised.
			is_ads_free = false;
		}


		// Marks the load as finished whether or not ads were locked.
		bought_products_loaded = true;

		if (HandleProductsLoaded != null)
		{
			HandleProductsLoaded();
		}
	}


	public static void DebugConsumeAllProducts()
	{
	}

}
