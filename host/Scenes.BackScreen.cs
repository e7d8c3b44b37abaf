// The back screen and the ads' part of the first scene: the back-key dialog's buttons and its house-ad holder, the
// garage's house-ad holder, the menus' banner places (none while loading, at the bottom in the settings), and the one back-screen banner that the cross-promotion service holds at the start.
using System;
using UnityEngine;

public static partial class Scenes {
	static partial void BootBackScreen(GameObject root, Rooter rooter, GameObject menus) {
		GameObject back = rooter.BackScreen_Prefab;
		foreach (Backscreen_Handler.buttons b in Enum.GetValues(typeof(Backscreen_Handler.buttons))) {
			GameObject go = Obj("backscreen_" + b, back);
			go.AddComponent<BoxCollider>();
			go.AddComponent<Backscreen_Handler>().button = b;
		}
		HouseAd(back, "backscreen_ias", true);
		GameObject garage = menus.transform.Find("landenex_purchase").gameObject;
		HouseAd(garage, "ias_advert", false);
		menus.transform.Find("landenex_loading").GetComponent<LandenexMenu>().topBanner = false;
		LandenexMenu settings = menus.transform.Find("landenex_settings").GetComponent<LandenexMenu>();
		settings.topBanner = false;
		settings.bottomBanner = true;
		IAS_Manager.Instance.BundleID = GameObject.Find("GameManager").GetComponent<GameManager>().Analytics_BundleID;
		IAS_Manager.Instance.SetBanner(0, true, new Texture { name = "ias_banner" }, "market://details?id=com.example.other");
	}

	// A cross-promotion banner holder: a texture that a tap opens; the menus find it by its name.
	static void HouseAd(GameObject parent, string name, bool backscreen) {
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UITexture>();
		go.AddComponent<IAS_Handler>().backscreen_ad = backscreen;
	}
}
