using System;
using GoogleMobileAds.Common;
using UnityEngine;
using System.Reflection;

namespace GoogleMobileAds.Api
{
	// This class is the entry point for MobileAds.
	public class MobileAds
	{
		// Singleton IMobileAdsClient.
		private static readonly IMobileAdsClient client = GetMobileAdsClient();

		// Zero argument Constructor.
		public MobileAds()
		{
		}

		// This initializes the Google Mobile Ads SDK
		public static void Initialize(string appId)
		{
			// Every call goes through the one static client built on first use.
			client.Initialize(appId);
		}

		// Returns the IMobileAdsClient instance
		private static IMobileAdsClient GetMobileAdsClient()
		{
			// Looks the factory up by name in Assembly-CSharp at runtime. If it is absent, GetType
			// returns null and the static initialisation throws.
			Type googleMobileAdsClientFactory = Type.GetType
            	("GoogleMobileAds.GoogleMobileAdsClientFactory,Assembly-CSharp");
			MethodInfo method = googleMobileAdsClientFactory.GetMethod
				("MobileAdsInstance",
                 BindingFlags.Static | BindingFlags.Public);
			// Public static, parameterless method, so it is invoked with no target and no
			// arguments.
			return (IMobileAdsClient)method.Invoke(null, null);
		}
	}
}
