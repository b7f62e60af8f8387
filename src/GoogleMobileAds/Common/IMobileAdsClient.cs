namespace GoogleMobileAds.Common
{
	/// <summary>
	/// Initialize takes the app ID, not an ad unit ID.
	/// </summary>
	public interface IMobileAdsClient
	{
		// Google mobile ads initialize.
		void Initialize(string appId);
	}
}
