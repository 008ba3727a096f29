/*
 * Runs ads as a singleton that persists across scenes and is reachable through GetInstance. Awake
 * also starts billing registration. Start sets up the ad controller only once, and sets up no ads
 * at all once the "Ads" preference is 1, which GoogleBillingManager writes when the remove-ads
 * product is owned. Interstitial load, open and close events drive two flags that IsAdsReady and
 * IsAdsOpened report. Each close clears both flags and requests the next interstitial. A single
 * banner is created on first request at a given position, then moved and reshown on later
 * requests.
 */
using UnityEngine;
using SA.Common.Pattern;

public class GoogleAdMobManager : MonoBehaviour {

	private const string MY_BANNERS_AD_UNIT_ID = "YOUR_BANNER_AD_UNIT_ID";

	private const string MY_INTERSTISIALS_AD_UNIT_ID = "YOUR_INTERSTITIAL_AD_UNIT_ID";

	public GoogleMobileAdBanner banner1;

	/// <summary>
	/// Set by the loaded event and cleared on close, so it is true only while a loaded interstitial
	/// is waiting to be shown.
	/// </summary>
	private bool IsInterstisialsAdReady;

	private bool IsInterstisialsAdOpen;

	private static GoogleAdMobManager instance;

	public static GoogleAdMobManager GetInstance()
	{
		return instance;
	}

	void Awake() 
	{
		// GetInstance returns null until some instance has run Awake; a later Awake overwrites the
		// reference.
		instance = this;
		// init is guarded by a static flag, so products and listeners are registered only on the
		// first call.
		GoogleBillingManager.init();
		DontDestroyOnLoad(this);
	}

	void Start() 
	{
		// Once the controller is initialized this returns early, so a later Start does not
		// subscribe the interstitial handlers a second time.
		if(AndroidAdMobController.Instance.IsInited) {
			return;
		}
		
		FirebaseAnalytics.Init();
		
		// A value of 1 means the remove-ads purchase was applied, so no ad unit is set up and no
		// interstitial is requested.
		if(PlayerPrefs.GetInt("Ads", 0) == 1)
		{
			return;
		}

		
		
		AndroidAdMobController.Instance.Init(MY_BANNERS_AD_UNIT_ID);
		AndroidAdMobController.Instance.SetInterstisialsUnitID(MY_INTERSTISIALS_AD_UNIT_ID);
		
		
		AndroidAdMobController.Instance.OnInterstitialLoaded += OnInterstisialsLoaded;
		AndroidAdMobController.Instance.OnInterstitialOpened += OnInterstisialsOpen;
		AndroidAdMobController.Instance.OnInterstitialClosed += OnInterstisialsClosed;
		LoadInterstitialAd();

		

	}

	public bool IsAdsOpened()
	{
		// Counts as open when the banner is visible or an interstitial has opened and not yet
		// closed.
		if(banner1 != null && banner1.IsOnScreen)
		{
			return true;
		}
		
		if(IsInterstisialsAdOpen) {
			return true;
		}
		return false;
	}

	public bool IsAdsReady()
	{
		if(IsInterstisialsAdReady) {
			return true;
		}
		return false;
	}

	public void LoadInterstitialAd() {
		AndroidAdMobController.Instance.LoadInterstitialAd();
	}
	
	public void ShowInterstitialAd() {
		// The banner is hidden before the preference check, so it is hidden even when ads are
		// removed.
		BannerHide();
		if(PlayerPrefs.GetInt("Ads", 0) == 1) {
			return;
		}
		AndroidAdMobController.Instance.ShowInterstitialAd();
	}
	
	public void CreateBannerCustomPos(int _x, int _y) {
		
		// The first call creates the banner at the given position; later calls reposition and show
		// the existing one.
		if(banner1 != null)
		{
			BannerShow(_x,_y);
		}
		else
		{

			banner1 = AndroidAdMobController.Instance.CreateAdBanner(_x, _y, GADBannerSize.SMART);
		}
	}
	
	public void BannerHide() {
		if(banner1 == null) {
			return;
		}
		banner1.Hide();
 	}

	public void BannerShow() {
		
		if(banner1 == null)
			return;
			
		if(PlayerPrefs.GetInt("Ads", 0) == 1) {
			return;
		}
		banner1.Show();
		
	}


	private void BannerShow(int _x, int _y) {

		if(banner1 == null)
			return;

		banner1.SetBannerPosition(_x, _y);
		banner1.Show();
	}

	private void BannerRefresh() {

		banner1.Refresh ();
	}

	public void BannerDestrouy() {
		
		AndroidAdMobController.Instance.DestroyBanner(banner1.id);
		banner1 = null;
	}

	private void OnBannerLoaded(GoogleMobileAdBanner eventBanner) 
	{
	}

	private void OnInterstisialsLoaded() {
		IsInterstisialsAdReady = true;
	}

	private void OnInterstisialsOpen() {
		IsInterstisialsAdOpen = true;
	}

	private void OnInterstisialsClosed() {
		// Clearing readiness here keeps IsAdsReady false until the newly requested interstitial
		// reports loaded.
		IsInterstisialsAdOpen = false;
		IsInterstisialsAdReady = false;
		AndroidAdMobController.Instance.LoadInterstitialAd();
	}
}
