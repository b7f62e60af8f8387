/*
 * Requests a top banner and an interstitial on Start unless adsEnabled is false.
 * ShowOrLoadInterstitial shows a ready interstitial and then loads a replacement, or starts a new
 * load if none is ready yet.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class Ads : MonoBehaviour
{
	public InterstitialAd interstitial;
	public BannerView bannerView;

	public bool adsEnabled = true;

	void Start()
	{
		if (!adsEnabled)
		{
			return;
		}

		RequestAds();
	}

	void Update()
	{

	}

	void RequestBanner() {
		string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
		bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);
		AdRequest request = new AdRequest.Builder().Build();
		bannerView.LoadAd(request);
	}

	void RequestInterstitial()
	{
		string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

		interstitial = new InterstitialAd(adUnitId);

		AdRequest request = new AdRequest.Builder().Build();

		interstitial.LoadAd(request);


	}

    public void RequestAds()
    {
		RequestBanner();

		RequestInterstitial();
    }

	public void ShowOrLoadInterstitial() 
	{
		if (!adsEnabled)
		{
			return;
		}

		// An interstitial is shown only once it has loaded. Either way a fresh InterstitialAd is
		// created and loaded, so a later call has one pending.
		if (interstitial.IsLoaded()) {
			interstitial.Show();
		}
		else 
		{
			RequestInterstitial();
			return;
		}

		RequestInterstitial();
	}
}
