/*
 * Starts Android analytics tracking on Awake, then sends an app-start timing and a screen key on
 * Start.
 */
using UnityEngine;
using SA.Common.Pattern;

public class GoogleAnalyticsManager : MonoBehaviour {


	void Awake() 
	{
		AndroidGoogleAnalytics.Instance.StartTracking();
	}

	void Start() 
	{
		AndroidGoogleAnalytics.Instance.SendTiming("App Started", (long)Time.time);
		AndroidGoogleAnalytics.Instance.SetKey("SCREEN", "MAIN");
	}
}
