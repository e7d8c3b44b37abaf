/*
 * Loads one interstitial and a top smart banner with Google Mobile Ads when the scene starts, then
 * shows the interstitial on the first frame it reports loaded. The object persists across scenes.
 */
using UnityEngine;
using GoogleMobileAds.Android;

public class AdInitialiser : MonoBehaviour {
	public string bannerID;
	public string interstitialID;

	private InterstitialClient client;
	private BannerClient banner;
	
	public static AdInitialiser self;

	private bool didOnce = false;

	void Start () {
		client = new InterstitialClient();
		DontDestroyOnLoad(this.gameObject);
		client.CreateInterstitialAd(interstitialID);
		client.LoadAd(
			new GoogleMobileAds.Api.AdRequest.Builder()
				.Build()
		);
		
        banner = new BannerClient();
        banner.CreateBannerView(bannerID, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Top);
        banner.LoadAd(
            new GoogleMobileAds.Api.AdRequest.Builder()
                .Build()
        );
	}

	// Update is called once per frame
	void Update () {
		// didOnce stops the interstitial from being shown again on later frames.
		if(client.IsLoaded() && !didOnce) {
			didOnce = true;
			client.ShowInterstitial();
		}
	}
}
