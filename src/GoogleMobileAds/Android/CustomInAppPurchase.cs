#if UNITY_ANDROID

using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Android
{
    class CustomInAppPurchase : ICustomInAppPurchase
    {
        private AndroidJavaObject purchase;

        public CustomInAppPurchase(AndroidJavaObject purchase)
        {
            this.purchase = purchase;
        }

        public string ProductId
        {
            get
            {
                return purchase.Call<string>("getProductId");
            }
        }

        public void RecordResolution(PurchaseResolutionType resolution)
        {
            this.purchase.Call("recordResolution", (int) resolution);
        }
    }
}
#endif
