/*
 * Holds the UI root plus prefab and HUD references that other code reads through the static self;
 * Screen_Manager, for example, displays the HUD and level-end prefabs from here.
 */
using UnityEngine;

public class Rooter : MonoBehaviour {
	public static UIRoot selfRoot;
	public static Rooter self;
	
	//--Prefabs
	public GameObject Loading_Prefab;
	public GameObject MainMenu_Prefab;
	public GameObject Controls_Prefab;
	public GameObject MobileHUD_Prefab;
	public GameObject BackScreen_Prefab;
	public GameObject BonusText_Prefab;
	public GameObject ComboText_Prefab;
	public GameObject ConfirmLevelEnd_Prefab;
	public GameObject CarSelect_Prefab;
	public GameObject Debug_Prefab;
	public GameObject Radio_Prefab;
    public GameObject LoadingAd_Prefab;

    
	
	public Landenex_Detect editor_detect_instance;

	//PUBLIC PLAYER HUD ELEMENTS
	public UITexture veinsSprite;
	public UISprite driftRoadSprite;
	public UISprite driftDirtSprite;
	public UISprite boostSprite;
	public UISprite glassSprite;
	//PUBLIC PLAYER HUD ELEMENTS
	
	
	
	// Use this for initialization
	void Awake () {
		// Each Awake overwrites both statics, so the last instance to wake wins.
		selfRoot = GetComponent<UIRoot> ();
		self = this;
	}

	/// <summary>
	/// Regaining focus reactivates the UI root's GameObject; losing focus changes nothing.
	/// </summary>
	private void OnApplicationFocus(bool HasFocus)
	{
		if(HasFocus)
		{
			selfRoot.gameObject.SetActive(true);
		}
	}
}
