/*
 * Puts an IAS_Manager ad texture on this UI texture and opens the ad's URL when clicked, logging
 * the click to Google Analytics. Texture loads are retried every frame until one succeeds, and
 * again whenever the manager's MainLastUpdated is later than the last load. unset asks the manager
 * to reset this slot and forces a reload.
 */
using UnityEngine;

public class IAS_Handler : LandenexBase {
	public int bannerID = 0;
	public bool backscreen_ad = false;
	private bool textureSet = false;
	private UITexture SelfUITex;
	private float StoredLastBannerUpdateTime = 0f;
	
	private bool isReady {
		get {
			// && binds tighter than ||, so this reads as a backscreen slot with backscreen ads
			// ready, or a main slot with main ads ready.
			return 
				   backscreen_ad && IAS_Manager.Instance.Backscreen_IASReady || 
				   !backscreen_ad && IAS_Manager.Instance.Main_IASReady;
		}
	}

	void Awake() {
		SelfUITex = GetComponent<UITexture>();
	}

	// Use this for initialization
	void Start ()
	{
	}

	void OnEnable() {
		LoadTexture();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		if(IAS_Manager.Instance != null && isReady && IAS_Manager.Instance.MainLastUpdated > StoredLastBannerUpdateTime) {
			textureSet = false;
		}
		if(!textureSet) {
			LoadTexture();
		}
	}
	
	public void unset() {
		IAS_Manager.Instance.ResetMainBanners(bannerID);
		
		textureSet = false;
	}
	
	private void LoadTexture()
	{
		if(SelfUITex == null)
			SelfUITex = GetComponent<UITexture>();
			
		if(IAS_Manager.Instance == null || !isReady) {
			return;
		}

		if(SelfUITex != null) {
			if(IAS_Manager.Instance.GetAdTexture(bannerID, backscreen_ad) != null) {
				SelfUITex.mainTexture = IAS_Manager.Instance.GetAdTexture(bannerID, backscreen_ad);
				StoredLastBannerUpdateTime = Time.time;
				textureSet = true;
			}
		}
	}

	void OnClick()
	{
		if(backscreen_ad && !IAS_Manager.Instance.Backscreen_IASReady || !backscreen_ad && !IAS_Manager.Instance.Main_IASReady) {
			return;
		}

		string ad_URL = IAS_Manager.Instance.GetAdURL(bannerID, backscreen_ad);
		GoogleAnalytics.Instance.LogEvent("IAS Clicks", IAS_Manager.Instance.BundleID + " " + (backscreen_ad ? "(backscreen)" : "(main)"), ad_URL.Replace("amzn://apps/android?p=", string.Empty), 0);
		// An empty URL is still logged but is not opened.
		if(ad_URL != string.Empty) {
			Application.OpenURL(ad_URL);
		}
	}
}
