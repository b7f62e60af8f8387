using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// The keys for the image and text getters and for PerformClick come from
	/// GetAvailableAssetNames.
	/// </summary>
	public interface ICustomNativeTemplateClient
	{

        // Gets the ID for the custom native ad template.
        string GetTemplateId();

        // Gets an image based on a given key.
        byte[] GetImageByteArray(string key);

        // Gets a list of all available image keys.
        List<string> GetAvailableAssetNames();

        // Gets a text based on a given key.
        string GetText(string key);

        // Performs a click of a custom native ad asset based on a given key.
        void PerformClick(string assetName);

        // Record an impression of the NativeAd.
        void RecordImpression();
	}
}
