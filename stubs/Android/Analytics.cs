// Stand-in for the Android plugin's Google Analytics (the plugin cannot be had here): each call prints what it was asked.
using SA.Common.Pattern;
using UnityEngine;

public class AndroidGoogleAnalytics : Singleton<AndroidGoogleAnalytics>
{
    public void StartTracking() => Debug.Log("Analytics: tracking started");

    public void SendTiming(string category, long value) => Debug.Log($"Analytics: timing {category} = {value}");

    public void SetKey(string key, string value) => Debug.Log($"Analytics: {key} = {value}");
}
