using UnityEngine;

/// <summary>
/// Paces the interstitial ad: one is loaded while none is loaded or loading, and shown once
/// GamesBetweenAds games have finished; showing it starts the count again.
/// </summary>
public class GoogleAdsInterstitial : MonoBehaviour
{
	public int GamesBetweenAds = 3;

	private int _gameCounter = 0;
	private bool _isLoading = false;
	private bool _isLoaded = false;

	private void Start ()
	{
		AndroidAdMob.Client.OnInterstitialLoaded += OnInterstitialLoaded;
	}

	public void IncreaseGameCounter ()
	{
		_gameCounter++;
	}

	public bool CanLoad ()
	{
		return !_isLoaded && !_isLoading;
	}

	public void LoadInterstitial ()
	{
		_isLoading = true;
		AndroidAdMob.Client.LoadInterstitialAd ();
	}

	public bool CanShow ()
	{
		return _isLoaded && _gameCounter >= GamesBetweenAds;
	}

	public void ShowInterstitial ()
	{
		_isLoaded = false;
		_gameCounter = 0;
		AndroidAdMob.Client.ShowInterstitialAd ();
	}

	private void OnInterstitialLoaded ()
	{
		_isLoading = false;
		_isLoaded = true;
	}
}
