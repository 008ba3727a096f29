/*
 * Registers six product ids with the Android billing plugin, subscribes to its events and loads
 * the store. Setup success leads to product retrieval. Purchases still in the inventory after
 * retrieval are then replayed: coin packs are consumed, and remove_ad sets the "Ads" preference to
 * 1. A new purchase follows the same path. Coins are credited only when a consume event reports
 * success, so every coin pack passes purchase, then consume, then credit. All state is static, and
 * init runs its body only on the first call.
 */
using UnityEngine;
using Assets._Scripts;

public class GoogleBillingManager : MonoBehaviour {
	
	public const string PURCHAS_REMOVE_ADS = "remove_ad";
	public const string PURCHAS_1= "pay_1";
	public const string PURCHAS_2= "pay_2";
	public const string PURCHAS_3= "pay_3";
	public const string PURCHAS_4= "pay_4";
	public const string PURCHAS_5= "pay_5";
	
	/// <summary>
	/// Static, so init registers and subscribes only once per process, whichever object calls it.
	/// </summary>
	private static bool ListnersAdded = false;


	public static void init() 
	{	
		if(ListnersAdded) {
			return;
		}
		
		AndroidInAppPurchaseManager.Instance.AddProduct(PURCHAS_REMOVE_ADS);
		
		AndroidInAppPurchaseManager.Instance.AddProduct(PURCHAS_1);
		AndroidInAppPurchaseManager.Instance.AddProduct(PURCHAS_2);
		AndroidInAppPurchaseManager.Instance.AddProduct(PURCHAS_3);
		AndroidInAppPurchaseManager.Instance.AddProduct(PURCHAS_4);
		AndroidInAppPurchaseManager.Instance.AddProduct(PURCHAS_5);

		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
		
		AndroidInAppPurchaseManager.Instance.LoadStore();
		ListnersAdded = true;
	}

	public static void purchase(string SKU) 
	{
		AndroidInAppPurchaseManager.Instance.Purchase(SKU);
	}

	public static void consume(string SKU) 
	{
		AndroidInAppPurchaseManager.Instance.Consume(SKU);
	}

	/// <summary>
	/// Becomes true only after product details are retrieved successfully.
	/// </summary>
	private static bool _isInited = false;
	public static bool isInited {
		get {
			return _isInited;
		}
	}

	//--------------------------------------
	// Events
	//--------------------------------------
	
	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) 
	{
		// Coin packs are consumed right away and credited later in OnProcessingConsumeProduct;
		// remove_ad is never consumed, so it stays owned and only the preference flag is written.
		if(purchase.SKU == PURCHAS_1) {
			consume(PURCHAS_1);
		} else 
		if(purchase.SKU == PURCHAS_2) {
			consume(PURCHAS_2);
		} else 
		if(purchase.SKU == PURCHAS_3) {
			consume(PURCHAS_3);
		}   else 
		if(purchase.SKU == PURCHAS_4) {
			consume(PURCHAS_4);
		} else 
		if(purchase.SKU == PURCHAS_5) {
			consume(PURCHAS_5);
		} else 
		if(purchase.SKU == PURCHAS_REMOVE_ADS) {
			PlayerPrefs.SetInt("Ads", 1);
		}
	}
	
	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) {

		// Each consumed pack maps to a fixed amount: for example, a successful consume of pay_3
		// adds 70000 coins. Any other SKU adds nothing.
		if(purchase.SKU == PURCHAS_1) {
			Save.Instance.Coin += 10000;
		} else
		if(purchase.SKU == PURCHAS_2) {
			Save.Instance.Coin += 30000;
		} else
		if(purchase.SKU == PURCHAS_3) {
			Save.Instance.Coin += 70000;
		}  else
		if(purchase.SKU == PURCHAS_4) {
			Save.Instance.Coin += 300000;
		}else
		if(purchase.SKU == PURCHAS_5) {
			Save.Instance.Coin += 1000000;
		}
	}

	
	private static void OnProductPurchased(BillingResult result) {
		if(result.isSuccess) {
			OnProcessingPurchasedProduct(result.purchase);
		} else {

		}
	}
	
	private static void OnProductConsumed(BillingResult result) {
		if(result.isSuccess) {
			OnProcessingConsumeProduct(result.purchase);
		} else {

		}
	}
	
	private static void OnBillingConnected(BillingResult result) {
		// Unsubscribes first, so the setup-finished event triggers product retrieval at most once.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

		if(result.isSuccess) {
			// Details are requested only after a successful setup; the retrieval handler also
			// removes itself after its first call.
			AndroidInAppPurchaseManager.Instance.RetrieveProducDetails ();
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
		}
	}
	
	private static void OnRetrieveProductsFinised(BillingResult result) {
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
		if(result.isSuccess) {
			//Store connection is Successful. Next we loop through the inventory and Consume Products.		
			
			
			_isInited = true;

			// Every purchase still held in the inventory is applied again: packs left unconsumed
			// get consumed and credited, and an owned remove_ad restores the "Ads" flag.
			foreach(GooglePurchaseTemplate tpl in AndroidInAppPurchaseManager.Instance.Inventory.Purchases) {
				SKUApplay(tpl.SKU);
			}
		} else {

		}
	}

	/// <summary>
	/// Applies the same SKU mapping as OnProcessingPurchasedProduct, from a bare SKU string.
	/// </summary>
	private static void SKUApplay(string _SKU)
	{
		if(_SKU == PURCHAS_1) {
			consume(PURCHAS_1);
		} else 
		if(_SKU == PURCHAS_2) {
			consume(PURCHAS_2);
		} else 
		if(_SKU == PURCHAS_3) {
			consume(PURCHAS_3);
		} else 
		if(_SKU == PURCHAS_4) {
			consume(PURCHAS_4);
		} else 
		if(_SKU == PURCHAS_5) {
			consume(PURCHAS_5);
		} else 
		if(_SKU == PURCHAS_REMOVE_ADS) {
			PlayerPrefs.SetInt("Ads", 1);
		}
	}
}
