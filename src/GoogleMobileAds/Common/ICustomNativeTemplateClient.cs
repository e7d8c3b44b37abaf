/*
 * Platform-side contract for a loaded custom native template ad. Callers read its template id and
 * asset names, fetch each asset by name as text or image bytes, and report impressions and clicks
 * back, with clicks identified by asset name.
 */
namespace GoogleMobileAds.Common
{
    using System.Collections.Generic;
    using GoogleMobileAds.Api;

    /// <summary>
    /// Defines native api for a Google ad managed custom native template ad.
    /// </summary>
    internal interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Simulates a click on an asset. Used for tracking.
        /// </summary>
        void PerformClick(string assetName);

        /// <summary>
        /// Records an impression. Used for tracking.
        /// </summary>
        void RecordImpression();
        string GetTemplateId();
        System.Collections.Generic.List<string> GetAvailableAssetNames();
        string GetText(string key);
        byte[] GetImageByteArray(string key);
    }
}
