/*
 * Routes UI button strings to menu and scene transitions. ProcessClick forwards each string to the
 * first Screen_Manager, whose buttonPressed dispatches it, with most branches gated by a
 * StateManager availability flag. The Goto methods and ShowHud move between garage, level select,
 * scene loading and in-game HUD by toggling StateManager states, GameManager prefabs, the player
 * flags and the effect camera. firstTime links GotoGarage to ShowHud: leaving the garage makes the
 * next ShowHud rebuild the HUD and start the loadInFrames countdown that Update runs down.
 */
using UnityEngine;
using System;

public class Screen_Manager : MonoBehaviour
{
	/// <summary>
	/// Not const because GotoLoading swaps it between the stunt and drift scene names; its initial
	/// value equals SCENE_NAME_DRIFTCITY.
	/// </summary>
	public static string SCENE_NAME_CITY = "scene_TheCity";
	public const string SCENE_NAME_DRIFTCITY = "scene_TheCity";
	public const string SCENE_NAME_STUNTCITY = "scene_TheCrazy";
    public static bool currentlyStunt = true;
	public const string SCENE_NAME_MAIN = "scene_Main";
	public const string SCENE_NAME_GARAGE = "scene_Garage";
	public const string SCENE_NAME_DEBUG = "scene_Debug";
	public const string SCENE_NAME_LEVELEND = "scene_LevelEnd";
	
	public static Screen_Manager Instance;
    public static bool initialTimeFix;
	private float lastGarageTime;
    public static float debugTimer = 0;
    private bool firstTime = true;

    public float loadInFrames = -1;
	
	/// <summary>
	/// The btn_test branch has no effect; clicks are dropped when no instance exists.
	/// </summary>
	public static void ProcessClick(string inString)
	{
		if(inString == "btn_test")
		{
		}
		if (Instance != null)
		//Call internal function on self
			Instance.buttonPressed (inString);
	}

	public void buttonPressed(string inString)
	{
		// Flips the material switcher, the player's competitor AI and its CarMain component
		// together. Motorcycle_Controller.playerCar is dereferenced without a check, so this
		// requires a spawned player car.
		if (inString == "global_minimap")
		{
            Debug.Log("g_mini");
			if (MaterialSwitcher.self != null)
			{
				MaterialSwitcher.self.switcherEnabled = !MaterialSwitcher.self.switcherEnabled;
			}
			Motorcycle_Controller.playerCar.competitor.m_AIEnabled = !Motorcycle_Controller.playerCar.competitor.m_AIEnabled;
			Motorcycle_Controller.playerCar.GetComponent<CarMain>().enabled = !Motorcycle_Controller.playerCar.GetComponent<CarMain>().enabled;
		}
		// Ignored unless StateManager reports loading as available; the select and level-end
		// branches gate on their own flags the same way.
		if (inString == "global_garage")
		{
            if (StateManager.loadingAvailable)
            {
                GotoGarage();
            }
            else
            {

            }
		}
		if (inString == "global_select")
		{
            if (StateManager.controlSelectAvailable)
            {
                Instance.GotoLevelSelect();
            }
            else
            {

            }
		}
		
		if (inString == "global_moregames")
		{
            GoogleAnalytics.Instance.LogEvent("MoreGames Clicks", "Game start screen", String.Empty, 0);
            Application.OpenURL(GameManager.Instance.MoreGames_URL);
		}
		if (inString == "btn_levelend")
		{
            if (StateManager.returnButtonAvailable)
            {
                StateManager.returnButtonOpen();
                GameManager.Instance.displayPrefab(Rooter.self.ConfirmLevelEnd_Prefab);
            }
            else
            {

            }
		}
	}


	void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
		}
	}
	
	void log_garage()
	{
		float timeInGarage = RealTime.time - lastGarageTime;
		int timeInGarage_secs = Mathf.CeilToInt(timeInGarage);
	}
	
	/// <summary>
	/// The camera reset runs even when car select is unavailable; everything else needs
	/// carSelectAvailable. firstTime = true makes the next ShowHud rebuild the HUD prefabs.
	/// DestroyImmediate removes the player car within this call rather than at frame end.
	/// </summary>
	public void GotoGarage()
	{
		if (CamEffects.currentCamera != null)
		{
			CamEffects.currentCamera.transform.localPosition = Vector3.zero;
            // Vector3.up * 180 is a 180-degree yaw, turning the camera around.
            CamEffects.currentCamera.transform.localEulerAngles = Vector3.up * 180;
		}
		if (StateManager.carSelectAvailable)
		{
			CObjectManager.RestoreStuff ();
			GameManager.Instance.removeAllPrefabs();
			firstTime = true;
			
			log_garage();
                        
			GameManager.playerInGarage = true;
			GameManager.playerInGame = false;
			StateManager.returnButtonClosed();

            GoogleAnalytics.Instance.LogScreen("Garage");

			if (Motorcycle_Controller.playerCar != null)
			{
				DestroyImmediate(Motorcycle_Controller.playerCar.gameObject);
			}
			// The garage model is this container's first child; ShowHud deactivates the same child
			// when play resumes.
			GameObject garageContainer = GameObject.Find("xx_named_Garage_Container");
			if (garageContainer != null)
			{
				garageContainer.transform.GetChild(0).gameObject.SetActive(true);
			}
			
			if (CamEffects.currentCamera != null)
			{
				if (garageContainer != null)
				{
                    CamEffects.currentCamera.transform.position = garageContainer.transform.position;
				}
                CamEffects.currentCamera.enabled = false;
			}
			StateManager.carSelectOpen();// shows the Car Select GUI here
      
			// Covers every RaceHandler found in the scene, not only those in
			// LevelManager.sortedRaces.
			RaceHandler[] races = GameObject.FindObjectsOfType<RaceHandler>();
			foreach(RaceHandler r in races)
			{
				r.setTriggers(false);
			}
			
			Landenex_Purchase.show();
		}
		else
			return;//Intentionally empty, do not remove
	}
	
	public void GotoMainMenu()
	{
		StateManager.returnButtonClosed();
		StateManager.loadingStarted();
		
		GameManager.playerInGame = false;
		GameManager.Instance.loadScene(SCENE_NAME_MAIN);
	}
	
	/// <summary>
	/// With a mission or race running, this only cancels it and returns, so the select screen
	/// appears on a later call. A cancelled race still reaches the evaluation screen through
	/// raceEnded. CamEffects.currentCamera is used unchecked here.
	/// </summary>
	public void GotoLevelSelect(bool doControls = false)
	{
		if (StateManager.carSelectAvailable)
		{
			if (MissionManager.currentMission != null)
			{
				MissionManager.cancelMission();
				return;
			}
			if (RaceManager.currentRace != null)
			{
				RaceManager.cancelRace(false);
				return;
			}
			
			StateManager.controlSelectOpened();
			
            CamEffects.currentCamera.enabled = false;
			
			this.loadInFrames = -1f;
			
			GameManager.Instance.hideAllPrefabs();
			Landenex_Select.show();
		}
	}
	
    /// <summary>
    /// true selects the stunt scene and false the drift scene; currentlyStunt records the choice
    /// before the load is requested.
    /// </summary>
    public void GotoLoading(bool isStunt=false)
	{
		StateManager.loadingStarted ();
        if (isStunt)
        {
            currentlyStunt = true;
            SCENE_NAME_CITY = SCENE_NAME_STUNTCITY;
        }
        else
        {
            currentlyStunt = false;
            SCENE_NAME_CITY = SCENE_NAME_DRIFTCITY;
        }
		IAS_Manager.Instance.ResetMainBanners(-1);
        GameManager.Instance.loadScene(SCENE_NAME_CITY);
	}
	
	public void GotoGame()
	{
            // At scene index 0 this goes through GotoLoading(true), so that path always loads the
            // stunt scene.
            if (Application.loadedLevel == 0)
            {
                Debug.Log("Editor: Looping back to GotoGame via async menu...");
                GotoLoading(true);
            }
            else
            {
                Debug.Log("Editor: GotoGame proceeding...  CurrentlyLoading=" + StateManager._currentlyLoading);

                LandenexManager.hideAllMenus();
                CamEffects.currentCamera.enabled = true;

                // Adverts appear only at 620 pixels or wider; narrower screens log the overlap
                // instead, e.g. a 540-pixel screen reports 80 pixels.
                if (Screen.width >= 620)
                {
                    AdHandler.showAdvert(true, true);
                }
                else
                {
                    GoogleAnalytics.Instance.LogEvent("Banner overlap", "Device width was " + Screen.width + " meaning " + (620 - Screen.width) + " pixels of the buttons were being overlapped!", String.Empty, 0);
                }
                
                StateManager.controlSelectOpened();
                Landenex_Detect.show();
            }
	}
	
	/// <summary>
	/// With reloadHud or on firstTime, the HUD is rebuilt from prefabs, adding bonus and combo text
	/// when GameManager enables them; otherwise hidden prefabs are just unhidden.
	/// CamEffects.currentCamera must exist.
	/// </summary>
	public void ShowHud(bool reloadHud=true, bool sendCarToCam = true)
	{
		mobileHUD_handler.refresh ();
		
		GameObject garageContainer = GameObject.Find("xx_named_Garage_Container");
		if (garageContainer != null)
		{
			garageContainer.transform.GetChild(0).gameObject.SetActive(false);
		}
		
		
		if (reloadHud || firstTime)
		{
			GameManager.Instance.removeAllPrefabs();
			GameManager.Instance.displayPrefab(Rooter.self.MobileHUD_Prefab);
			if (GameManager.Instance.stuntsEnabled)
			{
				GameManager.Instance.displayPrefab(Rooter.self.BonusText_Prefab);
			}
			if (GameManager.Instance.combosEnabled)
			{
				GameManager.Instance.displayPrefab(Rooter.self.ComboText_Prefab);
			}
		}
		else
		{
			GameManager.Instance.unHideAllPrefabs();
		}
		
		
        CamEffects.currentCamera.enabled = true;
		
		StateManager.carSelectClosed ();
		StateManager.controlSelectClosed();
		StateManager.loadingFinished ();
		
		GameManager.playerInGame = true;
		GameManager.playerInGarage = false;
		
		if (sendCarToCam)
		{
			if (Motorcycle_Controller.playerCar != null)
			{
				Motorcycle_Controller.playerCar.sendToCamera (true);
				CamSmoothFollow.rigidBodyOverride = null;
			}
		}

        // Update subtracts Time.deltaTime, so 2.8 is seconds rather than frames.
        if (firstTime)
        {
            loadInFrames = 2.8f;
        }
        firstTime = false;
	}
    /// <summary>
    /// debugTimer counts in unscaled time, so it keeps running when Time.timeScale is 0. On
    /// reaching zero it closes the evaluation intro and shows the HUD without rebuilding it or
    /// moving the car.
    /// </summary>
    void Update () 
	{
        if (loadInFrames > -1)
        {
            loadInFrames -= Time.deltaTime;
        }
        if (debugTimer > 0)
        {
            debugTimer -= Time.unscaledDeltaTime;
            if (debugTimer <= 0)
            {
                debugTimer = 0;
                StateManager.evalIntroClosed();
                ShowHud(false, false);
            }
        }
	}
}
