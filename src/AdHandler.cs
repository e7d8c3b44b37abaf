/*
 * Wraps the Android Google Mobile Ads clients for one interstitial and one banner behind static
 * calls used by the rest of the game. Awake keeps the first instance alive across scenes and
 * builds both clients, and most static methods read those clients and the self reference, so Awake
 * must run before any ad call. The banner is rebuilt only when none is ready or the requested
 * position changes. Interstitials load on demand: asking to show one that is not loaded starts a
 * load instead.
 */
using UnityEngine;
using GoogleMobileAds.Android;

public class AdHandler : MonoBehaviour {
	public static AdHandler self = null;
	public string bannerID;
	public string interstitialID;
	static InterstitialClient client_inter;
	static BannerClient client_banner;

	public static bool bannerIsShowing { get { return _bannerIsShowing; } }
	public static bool bannerIsReady { get { return _bannerIsReady; } }
	public static bool interstitialReady { get { return client_inter != null && client_inter.IsLoaded(); } }

	private static bool _bannerIsShowing = false;
	private static bool _bannerIsReady = false;
	public static bool lastWasBig = false;
	private static bool lastWasTop = true;
	private static bool adShouldShow = false;

	private static bool isEnabled = true;
	private static bool didHide = false;

	void Awake() {
		// A second instance only logs and returns; it is not destroyed, and only the first one
		// becomes self.
		if(self != null) {
			Debug.Log("Duplicate AdHandler instance.");
			return;
		}
		if(!isEnabled) return;

		self = this;
		DontDestroyOnLoad(this.gameObject);
		client_inter = new InterstitialClient();
		client_banner = new BannerClient();
	}

	public static bool showInterstitialIfReady() {
		// Captured before showing, so the caller learns whether an ad was actually shown; the
		// interstitial timer is reset only in that case.
		bool retVal = interstitialReady;
		if(interstitialReady) {
			showInterstitial();
			if(GameManager.Instance != null)
				GameManager.Instance.resetInterstitialTimer();
		}

		return retVal;
	}

	public static void doPreload() {
		if(!interstitialReady) {
			// Passing hide=true only starts a load and never displays anything.
			showInterstitial(true);
		}
	}

	public static void showInterstitial(bool hide = false) {
		if(self ==  null) return;
		if(!isEnabled) return;

		if(client_inter == null) return;

		if(hide) {
			if(!interstitialReady) {
				Debug.Log("Loading interstitial..");
				client_inter.CreateInterstitialAd(self.interstitialID);
				client_inter.LoadAd(new GoogleMobileAds.Api.AdRequest.Builder().Build());
			}
		} else {
			if(interstitialReady) {
				client_inter.ShowInterstitial();
			} else {
				// Not loaded yet, so this takes the loading path and a later call can show the ad.
				showInterstitial(true);
			}
		}
	}

	private static int getScreenSize() {
		return GameManager.getScreenSize();
	}

	public static void showAdvert(bool top = true, bool doShow = true) {
		// After any purchase, the banner is hidden on the first call only, because didHide stops
		// repeated hides; showAdvert always returns here from then on.
		if(IAB_Manager.boughtOneThing()) {
			if(!didHide) {
				didHide = true;
				hideAdvert();
			}
			return;
		}

		if(!isEnabled) {
			return;
		}

		// Example: a ready top banner asked for with top=false differs from lastWasTop, so a new
		// view is created at Bottom and loaded; the same position only toggles visibility.
		// _bannerIsReady is set when the load is requested, not when it completes.
		if(!_bannerIsReady || lastWasTop != top) {
			lastWasTop = top;
			client_banner.CreateBannerView(self.bannerID, GoogleMobileAds.Api.AdSize.SmartBanner, top ? GoogleMobileAds.Api.AdPosition.Top : GoogleMobileAds.Api.AdPosition.Bottom);
			client_banner.LoadAd(new GoogleMobileAds.Api.AdRequest.Builder().Build());
			_bannerIsReady = true;
		}
		adShouldShow = doShow;
		_bannerIsShowing = doShow;
		if(doShow) {
			client_banner.ShowBannerView();
		} else {
			client_banner.HideBannerView();
		}
	}

	public static void hideAdvert() {
		if(!isEnabled) {
			return;
		}

		quickDebug("Hiding banner ad.");
		adShouldShow = false;
		_bannerIsShowing = false;
		client_banner.HideBannerView();
	}
	
	public static void destroyAdvertAndPreload() {
		if(!isEnabled) {
			return;
		}

		quickDebug("Destroy Banner ad");
		adShouldShow = false;
		_bannerIsShowing = false;
		_bannerIsReady = false;

		// Clearing _bannerIsReady first forces showAdvert to create and load a fresh top banner,
		// which doShow=false leaves hidden.
		showAdvert(true, false);

	}

	public static void showLargeBanner(float inOffset, bool doShow = true) {
		if(!isEnabled) {
			return;
		}

		// Switching from a standard banner marks the banner not ready, so the next showAdvert call
		// rebuilds it.
		if(!(lastWasBig && _bannerIsReady)) {
			lastWasBig = true;
			_bannerIsReady = false;
		}

		adShouldShow = doShow;
		
		if(doShow && bannerIsReady) {
			quickDebug("Showing large ad");
		}
	}
	
	public static void quickDebug(string inString) {



	}
}
