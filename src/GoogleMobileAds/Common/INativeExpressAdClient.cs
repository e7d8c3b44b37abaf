namespace GoogleMobileAds.Common
{
    using System;
    using GoogleMobileAds.Api;

    /// <summary>
    /// Defines native api for NativeExpressAd.
    /// </summary>
    internal interface INativeExpressAdClient
    {
        /// <summary>
        /// Called when an ad request loaded an ad.
        /// </summary>
        event EventHandler<EventArgs> OnAdLoaded;

        /// <summary>
        /// Called when an ad request failed to load.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Called when an ad is clicked.
        /// </summary>
        event EventHandler<EventArgs> OnAdOpening;

        /// <summary>
        /// Called when the user returned from the app after an ad has been clicked.
        /// </summary>
        event EventHandler<EventArgs> OnAdClosed;

        /// <summary>
        /// Called when the user is about to return to the app after tapping on an ad.
        /// </summary>
        event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Creates a new native express ad view.
        /// </summary>
        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position);

        /// <summary>
        /// Hides the NativeExpressAdView from the screen.
        /// </summary>
        void HideNativeExpressAdView();

        /// <summary>
        /// Makes a network request to fetch a new native express ad.
        /// </summary>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Shows the NativeExpressAdView on the screen.
        /// </summary>
        void ShowNativeExpressAdView();

        /// <summary>
        /// Clean up native express ad view resources.
        /// </summary>
        void DestroyNativeExpressAdView();
    }
}
