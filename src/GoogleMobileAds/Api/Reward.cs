using System;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
	// Represents a reward for a Rewarded ad.
	public class Reward : EventArgs
	{
		// Zero argument Constructor.
		public Reward()
		{
			
		}

		// Reward type.
		public string Type { get; set; }

		// Reward amount.
		public double Amount { get; set; }
	}
}
