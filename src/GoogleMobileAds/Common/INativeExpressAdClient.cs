using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// Same lifecycle as the banner client: create, LoadAd, then show or hide.
	/// DestroyNativeExpressAdView releases the view. One create overload takes a preset AdPosition,
	/// the other explicit x and y.
	/// </summary>
	public interface INativeExpressAdClient
	{
		// Raised when an ad is loaded into the native express ad view.
		event EventHandler<EventArgs> OnAdLoaded;

		// Raised when an ad fails to load into the native express ad view.
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		// Raised when an ad opens an overlay that covers the screen.
		event EventHandler<EventArgs> OnAdOpening;

		// Raised when an ad is closed.
		event EventHandler<EventArgs> OnAdClosed;

		// Raised when the ad is about to leave the application.
		event EventHandler<EventArgs> OnAdLeavingApplication;

		// Creates a NativeExpressAdView object.
		void CreateNativeExpressAdView(string adUnitId,AdSize adSize, AdPosition position);

		// Creates a NativeExpressAdView object.
		void CreateNativeExpressAdView(string adUnitId, AdSize adSize, int x, int y);

		// Asynchronously loads ad.
		void LoadAd(AdRequest request);

		// Displays NativeExpressAdView.
		void ShowNativeExpressAdView();

		// Hides NativeExpressAdView.
		void HideNativeExpressAdView();

		// Destroys NativeExpressAdView.
		void DestroyNativeExpressAdView();
	}
}
