namespace GoogleMobileAds.Common
{
    using System;
    using GoogleMobileAds.Api;

    /// <summary>
    /// Defines banner native api.
    /// </summary>
    internal interface IBannerClient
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
        /// Hides the BannerView from the screen.
        /// </summary>
        void HideBannerView();

        /// <summary>
        /// Initiates a new network request for a new banner ad.
        /// </summary>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Shows the BannerView on the screen.
        /// </summary>
        void ShowBannerView();

        /// <summary>
        /// Creates a new banner view.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        /// <summary>
        /// Clean up native banner ad resources.
        /// </summary>
        void DestroyBannerView();
    }
}
