using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
}
