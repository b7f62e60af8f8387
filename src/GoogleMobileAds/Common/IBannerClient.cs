using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// Create the view first, then call LoadAd; the result arrives through OnAdLoaded or
	/// OnAdFailedToLoad. One create overload takes a preset AdPosition, the other explicit x and y.
	/// </summary>
	public interface IBannerClient
	{
		// Raised when an ad is loaded into the banner view.
		event EventHandler<EventArgs> OnAdLoaded;

		// Raised when an ad fails to load into the banner view.
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		// Raised when an ad opens an overlay that covers the screen.
		event EventHandler<EventArgs> OnAdOpening;

		// Raised when an ad is closed.
		event EventHandler<EventArgs> OnAdClosed;

		// Raised when the ad is about to leave the application.
		event EventHandler<EventArgs> OnAdLeavingApplication;

		// Creates a BannerView object.
		void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

		// Creates a BannerView object.
		void CreateBannerView(string adUnitId, AdSize adSize, int x, int y);

		// Asynchronously loads ad.
		void LoadAd(AdRequest request);

		// Display banner view.
		void ShowBannerView();

		// Hides banner view.
		void HideBannerView();

		// Destroy banner view.
		void DestroyBannerView();
	}
}
