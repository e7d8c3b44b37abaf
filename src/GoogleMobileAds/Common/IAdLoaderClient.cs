namespace GoogleMobileAds.Common
{
    using System;
    using GoogleMobileAds.Api;

    /// <summary>
    /// Defines native api for ad loader.
    /// </summary>
    internal interface IAdLoaderClient
    {
        /// <summary>
        /// Called when an adRequest failed to load.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Called when a custom native ad template ad is received.
        /// </summary>
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Initiates a new network request.
        /// </summary>
        void LoadAd(AdRequest request);
    }
}
