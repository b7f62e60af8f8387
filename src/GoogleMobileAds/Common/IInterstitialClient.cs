using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
	public interface IInterstitialClient
	{
		// Creates an InterstitialAd.
		void CreateInterstitialAd(string adUnitId);

		/// <summary>
		/// Loads asynchronously; the outcome arrives through OnAdLoaded or OnAdFailedToLoad.
		/// </summary>
		void LoadAd(AdRequest request);

		/// <summary>
		/// Check this before ShowInterstitial; showing needs a finished load.
		/// </summary>
		bool IsLoaded();

		// Shows the interstitial ad.
		void ShowInterstitial();

		// Destroy interstitial.
		void DestroyInterstitial();

		// Raised when an ad is loaded.
		event EventHandler<EventArgs> OnAdLoaded;	

		// Raised when an ad fails to load.
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;	

		// Raised when an ad opens an overlay that covers the screen.
		event EventHandler<EventArgs> OnAdOpening;	

		// Raised when an ad is closed.
		event EventHandler<EventArgs> OnAdClosed;	

		// Raised when the ad is about to leave the application.
		event EventHandler<EventArgs> OnAdLeavingApplication;	
	}
}
