// Stand-in for the Android plugin's AdMob ads (the plugin and the ad network cannot be had here): interstitials load and
// "show" at once (printed, opened then closed), banners show and hide; each call prints what it was asked.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public enum GADBannerSize { SMART }

public class AndroidAdMobController : Singleton<AndroidAdMobController>
{
    private readonly Dictionary<int, GoogleMobileAdBanner> _banners = new Dictionary<int, GoogleMobileAdBanner>();

    public event Action OnInterstitialLoaded, OnInterstitialOpened, OnInterstitialClosed;

    public bool IsInited { get; private set; }

    public void Init(string bannersUnitId)
    {
        IsInited = true;
        Debug.Log($"AdMob: init, banners unit {bannersUnitId}");
    }

    public void SetInterstisialsUnitID(string unitId) => Debug.Log($"AdMob: interstitials unit {unitId}");

    /// <summary>
    /// The loaded event fires inside this call, before it returns. The real plugin raises it later,
    /// once the network load ends, so listeners here must be subscribed before the call.
    /// </summary>
    public void LoadInterstitialAd()
    {
        Debug.Log("AdMob: interstitial loaded");
        OnInterstitialLoaded?.Invoke();
    }

    public void ShowInterstitialAd()
    {
        Debug.Log("AdMob: interstitial shows");
        OnInterstitialOpened?.Invoke();
        OnInterstitialClosed?.Invoke();
    }

    public GoogleMobileAdBanner CreateAdBanner(int x, int y, GADBannerSize size)
    {
        var banner = new GoogleMobileAdBanner(_banners.Count + 1);
        _banners[banner.id] = banner;
        Debug.Log($"AdMob: banner {banner.id} created at ({x}, {y}), {size}");
        banner.Show();
        return banner;
    }

    public void DestroyBanner(int id)
    {
        Debug.Log($"AdMob: banner {id} destroyed");
        if (_banners.Remove(id, out var banner))
        {
            banner.IsOnScreen = false;
        }
    }
}

public class GoogleMobileAdBanner
{
    public GoogleMobileAdBanner(int id)
    {
        this.id = id;
    }

    public int id { get; }

    public bool IsOnScreen { get; internal set; }

    public void Show()
    {
        IsOnScreen = true;
        Debug.Log($"AdMob: banner {id} shows");
    }

    public void Hide()
    {
        IsOnScreen = false;
        Debug.Log($"AdMob: banner {id} hidden");
    }

    public void Refresh() => Debug.Log($"AdMob: banner {id} refreshed");

    public void SetBannerPosition(int x, int y) => Debug.Log($"AdMob: banner {id} moved to ({x}, {y})");
}
