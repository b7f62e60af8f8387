// Stand-in for the ad plugin's missing classes: a plain ad service with no network. A load finishes
// at once, and what would be shown is reported to the host as an "ad ..." line.
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class CustomNativeTemplateAd { }

    public class BannerView
    {
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.position = position; }

        public void LoadAd(AdRequest request) { Engine.Report("ad banner loaded " + position); }
    }

    public class InterstitialAd
    {
        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Engine.Report("ad interstitial loaded");
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Engine.Report("ad interstitial shown");
        }
    }
}

namespace GoogleMobileAds
{
    /// <summary>MobileAds looks this class up by name in Assembly-CSharp.</summary>
    public class GoogleMobileAdsClientFactory
    {
        public static IMobileAdsClient MobileAdsInstance() { return new MobileAdsClient(); }

        class MobileAdsClient : IMobileAdsClient
        {
            public void Initialize(string appId) { Engine.Report("ad initialized " + appId); }
        }
    }
}
