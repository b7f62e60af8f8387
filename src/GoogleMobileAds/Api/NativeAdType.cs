namespace GoogleMobileAds.Api
{
	/// <summary>
	/// This is an enumeration of the current available ad types.
	/// </summary>
	public enum NativeAdType
	{
		/// <summary>
		/// Custom native template ad.
		///</summary>
		CustomTemplate,
	}
}
