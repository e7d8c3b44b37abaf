// Stand-in for the studio's cross-promotion banner service IAS_Manager (global namespace). This is a stand-in
// written from the game's callers, not the real library, and it downloads nothing: it serves no banner until
// a host sets one with SetBanner (a texture and the URL it opens, for a main or back-screen slot), which makes
// that kind's ready flag true. The resets clear the banners that were shown, so that new ones can be set.
using System.Collections.Generic;
using UnityEngine;

public class IAS_Manager {
	public static IAS_Manager Instance = new IAS_Manager();

	// True while at least one main / back-screen banner is set.
	public bool Main_IASReady;
	public bool Backscreen_IASReady;
	// Time.time when a main banner was last set; banner users reload their texture when it moves on.
	public float MainLastUpdated;
	// The game's bundle id, reported with banner clicks.
	public string BundleID = string.Empty;

	class Banner {
		public Texture texture;
		public string url;
	}

	readonly Dictionary<int, Banner> mainBanners = new Dictionary<int, Banner>();
	readonly Dictionary<int, Banner> backscreenBanners = new Dictionary<int, Banner>();

	// Sets (or replaces) the banner of a slot: slot bannerID of the main banners, or of the back-screen ones.
	public void SetBanner(int bannerID, bool backscreen, Texture texture, string url) {
		Slots(backscreen)[bannerID] = new Banner { texture = texture, url = url ?? string.Empty };
		if (backscreen) {
			Backscreen_IASReady = true;
		} else {
			Main_IASReady = true;
			MainLastUpdated = Time.time;
		}
	}

	// The banner's texture; null when the slot has none.
	public Texture GetAdTexture(int bannerID, bool backscreen) {
		Banner banner;
		return Slots(backscreen).TryGetValue(bannerID, out banner) ? banner.texture : null;
	}

	// The URL the banner opens; empty when the slot has none.
	public string GetAdURL(int bannerID, bool backscreen) {
		Banner banner;
		return Slots(backscreen).TryGetValue(bannerID, out banner) ? banner.url : string.Empty;
	}

	// Clears the main banner of one slot, or all main banners for -1.
	public void ResetMainBanners(int bannerID = -1) {
		if (bannerID == -1) {
			mainBanners.Clear();
		} else {
			mainBanners.Remove(bannerID);
		}
		Main_IASReady = mainBanners.Count > 0;
	}

	public void ResetBackscreenBanners() {
		backscreenBanners.Clear();
		Backscreen_IASReady = false;
	}

	Dictionary<int, Banner> Slots(bool backscreen) {
		return backscreen ? backscreenBanners : mainBanners;
	}
}
