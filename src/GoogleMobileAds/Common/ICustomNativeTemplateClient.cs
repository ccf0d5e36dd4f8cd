namespace GoogleMobileAds.Common
{
    using System.Collections.Generic;

    // Defines the CustomNativeTemplate client interface.
    public interface ICustomNativeTemplateClient
    {
        // Gets the a string identifier which can be used to differentiate between different native
        // custom template ad formats from the same ad network.
        string GetTemplateId();

        // Returns the image for a given asset key.
        byte[] GetImageByteArray(string key);

        // Gets the array of available asset keys.
        List<string> GetAvailableAssetNames();

        // Gets the string value for a given asset key.
        string GetText(string key);

        // Performs a click for a given asset key.
        void PerformClick(string assetName);

        // Records an impression for the native custom template ad.
        void RecordImpression();
    }
}
