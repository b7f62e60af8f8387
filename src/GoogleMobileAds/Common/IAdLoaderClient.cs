using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// Loads custom native template ads. Results arrive through the two events, not as a return
	/// from LoadAd.
	/// </summary>
	public interface IAdLoaderClient
	{

        // Raised when an ad fails to load.
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Raised when a native ad is loaded into the ad loader.
		event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

		// Loads a Native ad.
		void LoadAd(AdRequest request);

	}
}
