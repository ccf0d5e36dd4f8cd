/*
 * Declares the gender values used for targeting and the native ad formats that can be requested,
 * where CustomTemplate is the only native type.
 */
namespace GoogleMobileAds.Api
{
    using GoogleMobileAds.Common;

    // Values representing the genders for use with targeting.
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }

    // This is used to determine what type of native ad to request.
    public enum NativeAdType
    {
        // Native custom template ads.
        CustomTemplate,
    }
}
