using System;

namespace GoogleMobileAds.Api
{
	// Arguments passed to an AdFailedToLoad event.
	public class AdFailedToLoadEventArgs : EventArgs
	{
		// Constructs an AdFailedToLoadEventArgs
		public AdFailedToLoadEventArgs()
		{
		}

		// Gets or sets the message describing why the ad failed to load
		public string Message
		{ get; set; }
	}
}
