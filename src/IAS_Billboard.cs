/*
 * Shows an IAS_Manager ad texture on a world material, reloads it whenever the manager's main
 * banners change and asks the manager to reset them every adUpdateTime seconds.
 */
using UnityEngine;

public class IAS_Billboard : MonoBehaviour {
	public int bannerID = 2;
	public float adUpdateTime = 120f;

	public bool backscreen_ad = false;
	private bool textureSet = false;

	public Material myMaterial;
	
	private float StoredLastBannerUpdateTime = 0f;
	private bool pendingReset = false;
	
	// Update is called once per frame
	void Update ()
	{
		if(IAS_Manager.Instance == null) {
			return;
		}
		
		// pendingReset blocks repeat reset requests until a texture loads again; for example, a
		// texture set at 10 s with the default 120 s triggers one reset after 130 s.
		if(!pendingReset && Time.time > (StoredLastBannerUpdateTime + adUpdateTime)) {

			pendingReset = true;
			IAS_Manager.Instance.ResetMainBanners();

		}
		
		if(IAS_Manager.Instance.MainLastUpdated > StoredLastBannerUpdateTime) {
			textureSet = false;
		}
		
		if(!textureSet) {
			LoadTexture();
		}
	}
	
	private void LoadTexture()
	{
		// Backscreen ads need Backscreen_IASReady and main ads need Main_IASReady; otherwise
		// textureSet stays false and Update retries every frame.
		if((backscreen_ad && !IAS_Manager.Instance.Backscreen_IASReady) || !(backscreen_ad || IAS_Manager.Instance.Main_IASReady))
		{
			return;
		}

		if(IAS_Manager.Instance.GetAdTexture(bannerID, backscreen_ad) != null) {
			pendingReset = false;
			myMaterial.mainTexture = IAS_Manager.Instance.GetAdTexture(bannerID, backscreen_ad);
			StoredLastBannerUpdateTime = Time.time;
			textureSet = true;
		}		
	}
}
