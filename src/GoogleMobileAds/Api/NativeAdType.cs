/*
 * Native ad template kinds; CustomTemplate is the only one, and it is the default.
 */
namespace GoogleMobileAds.Api
{
    using System;
    using GoogleMobileAds.Common;

    /// <summary>
    /// Enum defining native ad template types.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate,
    }
}
