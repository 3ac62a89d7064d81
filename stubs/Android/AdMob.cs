// Stand-in for the AdMob client of the Android plug-in: there is no ad service here, so loading an
// interstitial always succeeds and showing one prints that it is shown, then reports it closed.
using System;
using UnityEngine;

public class AdMobClient
{
	public event Action OnInterstitialLoaded;
	public event Action OnInterstitialClosed;
	public event Action OnInterstitialFailedLoading;
	public event Action OnInterstitialLeftApplication;

	public void LoadInterstitialAd ()
	{
		Debug.Log ("AdMob: interstitial loaded");
		if (OnInterstitialLoaded != null)
		{
			OnInterstitialLoaded ();
		}
	}

	public void ShowInterstitialAd ()
	{
		Debug.Log ("AdMob: interstitial shown");
		if (OnInterstitialClosed != null)
		{
			OnInterstitialClosed ();
		}
	}
}

public static class AndroidAdMob
{
	public static readonly AdMobClient Client = new AdMobClient ();
}
