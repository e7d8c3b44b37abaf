// Stand-in for the Google Mobile Ads Unity plugin's request types (GoogleMobileAds.Api) and Android clients
// (GoogleMobileAds.Android). This is a stand-in written from the game's callers, not the real library, and it
// reaches no ad network: an interstitial is loaded as soon as it is asked for, "shown" by a log line, and
// showing uses it up; a banner keeps its shown or hidden state and logs each change.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {

	public class AdRequest {
		AdRequest() { }

		public class Builder {
			public AdRequest Build() {
				return new AdRequest();
			}
		}
	}

	public class AdSize {
		// A full-width banner whose height follows the screen.
		public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

		readonly string name;

		AdSize(string name) {
			this.name = name;
		}

		public override string ToString() {
			return name;
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs {
		public string Message { get; set; }
	}

	// The plugin passes the loaded custom native ad with it; the game never reads one.
	public class CustomNativeEventArgs : EventArgs {
	}
}

namespace GoogleMobileAds.Android {

	using GoogleMobileAds.Api;

	public class InterstitialClient {
		string adUnitId;
		bool loaded;

		public void CreateInterstitialAd(string adUnitId) {
			this.adUnitId = adUnitId;
			loaded = false;
		}

		public void LoadAd(AdRequest request) {
			if (adUnitId == null) {
				Debug.LogWarning("Interstitial ad: LoadAd called before CreateInterstitialAd.");
				return;
			}
			loaded = true;
		}

		public bool IsLoaded() {
			return loaded;
		}

		public void ShowInterstitial() {
			if (!loaded) {
				Debug.Log("Interstitial ad not shown: none is loaded.");
				return;
			}
			loaded = false;
			Debug.Log("Interstitial ad shown (" + adUnitId + ").");
		}
	}

	public class BannerClient {
		string adUnitId;
		AdSize adSize;
		Enum position;
		bool created;
		bool loaded;
		bool shown;

		public bool IsLoaded { get { return loaded; } }

		// The position is the game's own GoogleMobileAds.Api.AdPosition (declared in src/, which this library
		// cannot reference), so it is taken as any enum value.
		public void CreateBannerView(string adUnitId, AdSize adSize, Enum position) {
			this.adUnitId = adUnitId;
			this.adSize = adSize;
			this.position = position;
			created = true;
			loaded = false;
			shown = false;
		}

		// A loaded banner appears at once, as the plugin's banner view does.
		public void LoadAd(AdRequest request) {
			if (!created) {
				Debug.LogWarning("Banner ad: LoadAd called before CreateBannerView.");
				return;
			}
			loaded = true;
			SetShown(true);
		}

		public void ShowBannerView() {
			if (!loaded) {
				Debug.Log("Banner ad not shown: none is loaded.");
				return;
			}
			SetShown(true);
		}

		public void HideBannerView() {
			SetShown(false);
		}

		public void DestroyBannerView() {
			SetShown(false);
			created = false;
			loaded = false;
		}

		void SetShown(bool value) {
			if (shown == value) {
				return;
			}
			shown = value;
			Debug.Log("Banner ad " + (value ? "shown" : "hidden") + " (" + adUnitId + ", " + adSize + ", " + position + ").");
		}
	}
}
