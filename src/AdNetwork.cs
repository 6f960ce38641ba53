/*
 * Static front for the game's ad SDKs. InitAdNetwork registers each network switched on in
 * GameSettings, and ShowBanner, HideBanner and ShowInterstitial later branch on those same flags.
 * Banners depend on the billing state in GameBillingManager and on banner_shown, so a repeated
 * Show or Hide call does nothing until the opposite call runs. Interstitials are paced by the
 * shared counter MainMenuControllerScript.race_count_to_ad, and an ad is only requested while that
 * counter is zero.
 */
using UnityEngine;

public class AdNetwork {

	/// <summary>
	/// True from a ShowBanner call that passed the billing check until the next HideBanner call.
	/// </summary>
	private static bool banner_shown = false;
	
	/// <summary>
	/// Set when AdMob reports a loaded interstitial and cleared when one opens.
	/// </summary>
	private static bool IsAdmobInterstisialsAdReady = false;

	private static GoogleMobileAdBanner banner;
	
	public static bool ad_network_initied = false;

	public static void InitAdNetwork()
	{
		// The guard makes repeated calls harmless; without it the InMobi and Vungle handlers would
		// be subscribed again and would run once per subscription.
		if (ad_network_initied == false)
		{
			ad_network_initied = true;
			
			if (GameSettings.is_admob == true)
			{
				SA_Singleton<AndroidAdMobController>.instance.Init(GameSettings.admob_banner_unit_id);
				
				SA_Singleton<AndroidAdMobController>.instance.SetInterstisialsUnitID(GameSettings.admob_interstitial_unit_id);
	        
				SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_loaded",  OnAdmobInterstisialsLoaded); 
				SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_opened",  OnAdmobInterstisialsOpen); 
			}
			
			if (GameSettings.is_inmobi == true)
			{
				// Plugin initialization
				InMobiAndroid.init(GameSettings.inmobi_initialization_property_id, null);
				InMobiAndroidManager.onInterstitialLoadedEvent += InmobiInterstitialAdLoaded;
				InMobiAndroidManager.onInterstitialFailedEvent += InmobiInterstitialFailedToLoad;
				InMobiAndroidManager.onBannerRequestFailedEvent += InmobiBannerRequestFailedToLoad;
				InMobiAndroidManager.onBannerRequestSucceededEvent += InmobiBannerRequestSucceeded;
			}
			
			if (GameSettings.is_vungle == true)
			{
				Vungle.init(GameSettings.vungle_app_id, GameSettings.vungle_app_id);

				Vungle.onAdStartedEvent += onVungleAdStartedEvent;
				Vungle.onAdEndedEvent += onVungleAdEndedEvent;
				Vungle.onAdViewedEvent += onVungleAdViewedEvent;
				Vungle.onCachedAdAvailableEvent += onVungleCachedAdAvailableEvent;
			}
		}
	}

	static void onVungleAdStartedEvent()
	{
		
	}

	static void onVungleAdEndedEvent()
	{
	
	}

	static void onVungleAdViewedEvent( double a, double b)
	{

	}

	static void onVungleCachedAdAvailableEvent()
	{
	
	}

	/// <summary>
	/// An InMobi interstitial is shown as soon as it loads, so ShowInterstitial only has to request
	/// the load.
	/// </summary>
	static void InmobiInterstitialAdLoaded()
	{
		InMobiAndroid.showInterstitial();
	}

	static void InmobiInterstitialFailedToLoad(IMErrorCode er)
	{
		Debug.Log("Inmobi failed to load interstitial: " + er.ToString());
	}
	
	static void InmobiBannerRequestFailedToLoad(IMErrorCode er)
	{
		Debug.Log("Inmobi banner request failed " + er.ToString());
	}

	static void InmobiBannerRequestSucceeded()
	{

	}

	static void OnAdmobInterstisialsLoaded()
	{
		IsAdmobInterstisialsAdReady = true;
	}	
	
	static void OnAdmobInterstisialsOpen()
	{
		IsAdmobInterstisialsAdReady = false;
	}
	
	public static void ShowBanner(GameObject title_logo = null, UILabel debug_ads_version_label = null)
	{
		if (banner_shown == false)
		{
			// Ads run when purchases are loaded and the no-ads product isn't owned, and also when
			// the product query failed.
			if ((GameBillingManager.bought_products_loaded == true && GameBillingManager.isAdsFree() == false) || GameBillingManager.error_retrieving_products_from_google == true)
			{
				if (debug_ads_version_label != null)
				{
					debug_ads_version_label.text = "Version with ads:(";
				}
				if (GameSettings.is_admob == true)
				{
					GADBannerSize banner_size = GADBannerSize.BANNER;
					
					// Height bands: above 1200 px gives a leaderboard, 701 to 1200 a full banner
					// and 700 or less a standard banner, so a 1080 px screen gets FULL_BANNER.
					if (Screen.height > 1200)
					{
						banner_size = GADBannerSize.LEADERBOARD;
					}
					
					if (Screen.height > 700 && Screen.height <= 1200)
					{
						banner_size = GADBannerSize.FULL_BANNER;
					}
					
					if (Screen.height <= 700)
					{
						banner_size = GADBannerSize.BANNER;
					}

					banner = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner( TextAnchor.UpperLeft, banner_size );
				}
				
				if (GameSettings.is_inmobi == true)
				{
					InMobiAdSize banner_size = InMobiAdSize.IAB_BANNER;
					
					if (Screen.height > 1200)
					{
						banner_size = InMobiAdSize.IAB_LEADERBOARD;
					}
					
					if (Screen.height > 700 && Screen.height <= 1200)
					{
						banner_size = InMobiAdSize.IAB_BANNER;
					}
					
					// InMobi uses the same bands: 1280 px gives IAB_LEADERBOARD, 800 px IAB_BANNER
					// and 480 px BANNER_320x50.
					if (Screen.height <= 700)
					{
						banner_size = InMobiAdSize.BANNER_320x50;
					}
					
					InMobiAndroid.createBanner( InMobiAdPosition.bottom_center, GameSettings.inmobi_banner_property_id, banner_size, 60);
				}
				
				// Set even when no network flag is on, so later ShowBanner calls do nothing until
				// HideBanner clears it.
				banner_shown = true;
			}
			else
			{
				if (GameBillingManager.bought_products_loaded == false)
				{
					Debug.Log("Products not loaded from google");
					if (debug_ads_version_label != null)
					{
						debug_ads_version_label.text = "Products not loaded from google";
					}
				}
				else
				{
					if (debug_ads_version_label != null)
					{
						debug_ads_version_label.text = "Version without ads:)";
					}
				}
			}
		}
	}

	public static void HideBanner(GameObject title_logo = null)
	{
		// Clearing banner_shown at the end lets the next ShowBanner create a new banner.
		if (banner_shown == true)
		{
			if (GameSettings.is_admob == true)
			{
				if (banner != null)
				{
					SA_Singleton<AndroidAdMobController>.instance.DestroyBanner(banner.id);
					banner = null;
				}
			}
			
			if (GameSettings.is_inmobi == true)
			{
				InMobiAndroid.destroyBanner();
			}
			
			banner_shown = false;
		}
	}
	
	public static void ShowInterstitial()
	{
		if (GameBillingManager.isAdsFree() == false)
		{
            // Cycle example with max_race_count_to_ad 3: at 0 an ad is requested and the counter
            // becomes 1, the next calls take it to 2 and then 3, and 3 resets it to 0. If no
            // network branch runs, the counter stays 0 and the next call tries again.
            if (MainMenuControllerScript.race_count_to_ad == 0)
			{
				if (GameSettings.is_admob == true)
				{
					// When Vungle is also on, this AdMob interstitial is skipped and Vungle is
					// used instead, but only when it has an ad ready.
					if (GameSettings.is_vungle == false)
					{
						MainMenuControllerScript.race_count_to_ad++;
				
				        SA_Singleton<AndroidAdMobController>.instance.StartInterstitialAd();
					}
				}
				
				if (GameSettings.is_admob == true && GameSettings.is_vungle == true)
				{
					if (Vungle.isAdvertAvailable()) 
					{
						MainMenuControllerScript.race_count_to_ad++;
					
						Vungle.playAd( false, string.Empty );
					}
				}
				
				// If AdMob and InMobi are both enabled, each adds one, so the cycle advances by
				// two.
				if (GameSettings.is_inmobi == true)
				{
					MainMenuControllerScript.race_count_to_ad++;
					InMobiAndroid.loadInterstitial(GameSettings.inmobi_interstitial_property_id);
				}
	        }
			else
			{
				MainMenuControllerScript.race_count_to_ad++;
			}
			
			if (MainMenuControllerScript.race_count_to_ad >= GameSettings.max_race_count_to_ad)
			{
				MainMenuControllerScript.race_count_to_ad = 0;
			}
		}
	}
}
