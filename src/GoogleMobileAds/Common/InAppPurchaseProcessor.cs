namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;
}
