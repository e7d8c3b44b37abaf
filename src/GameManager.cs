/*
 * Runs the game as a single persistent manager that counts the interstitial ad timer, shows UI
 * prefabs as a stack and loads scenes behind a loading screen. Update lowers a static countdown
 * only while the player is in game and StateManager allows it, flashes "Ad in N" messages, and
 * starts ShowInterstitial once an ad is ready. The displayPrefab overloads and the hide methods
 * share activeUIPrefabs, whose last entry is the topmost UI, and loadScene clears that list before
 * and after a load. The player flags and displayPrefab(string) read Instance, so Awake must have
 * run first.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using EasyRoads3D;

public class GameManager : MonoBehaviour {
	
	public static bool liteMode = false;
	public static bool rapidTesting = false;
	public static GameManager Instance;
	
	public string MoreGames_URL;
	public string Analytics_PropertyID;
	public string Analytics_BundleID;
	public string Analytics_AppName;
	public string Analytics_AppVersion;
	
	private static bool _playerInGame = false;
	private static bool _playerInGarage = false;	
		
	/// <summary>
	/// Reads as false until a manager exists, even if the backing field was set earlier.
	/// </summary>
	public static bool playerInGame {
		get {
			if (Instance != null) {
				return _playerInGame;
			}
			return false;
		}
		set {
			_playerInGame = value;
		}
	}
	public static bool playerInGarage {
		get {
			if (Instance != null) {
				return _playerInGarage;
			}
			return false;
		}
		set {
			_playerInGarage = value;
		}
	}
	
	public static bool levelWasSelected = false;
	
	public bool timerEnabled = false;
	public bool healthEnabled = false;
	public bool stuntsEnabled = false;
	public bool combosEnabled = false;
	public bool tutorialEnabled = false;
	public float levelTime = 120f;
	public bool showPeriodicInterstitials = true;
	public bool showLevelEndInterstitial = true;
	public bool showLevelRetryInterstitial = true;
	public float adWaitTime = 2f;
	
	private bool openedInitialMenu = false;
	
	/// <summary>
	/// Keeps the first manager as Instance and destroys any later copy straight away, so later
	/// scenes do not add a second one.
	/// </summary>
	void Awake()
	{
		if(!Instance)
		{
			Instance= this;
		}
		else
		{
			Debug.Log("Destroying second manager instance");
			DestroyImmediate(gameObject);
		}
	}
	
	public static void DestroyPreview(){
		GameObject[] gos = UnityEngine.Object.FindObjectsOfType<GameObject>();
		for(int i=gos.Length-1; i>-1; i--)
		{
			//***PreviewT4M gameobject lefotver bug fix
			if(gos[i] != null && gos[i].name == "PreviewT4M")
			{
				DestroyImmediate(gos[i]);// Destroy it
				
			}
			
			if(gos[i] != null && gos[i].hideFlags != HideFlags.None)
			{
				DestroyImmediate(gos[i]);// Destroy it
				
			}
	}
	}
	void Start () {
		
			DestroyPreview();
			
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// GetInt gives 0 when the key is missing, so the first run stores 1.
		int plays = PlayerPrefs.GetInt("totalplays") + 1;
		PlayerPrefs.SetInt("totalplays", plays);
		PlayerPrefs.Save();
		
		Debug.Log("This is your " + plays + " play!");
		
		AdHandler.doPreload();
		Landenex_Loading.show();
	
	}
	
	public List<GameObject> activeUIPrefabs = new List<GameObject>();
	private List<GameObject> hiddenPrefabs = new List<GameObject>();
	
	/// <summary>
	/// The first ad comes after 120 seconds, and each one after that comes 180 seconds after the
	/// reset.
	/// </summary>
	private static float interstitialCountdownTimer = 120f;
	private static float interstitialDefaultTime = 180f;
	
	public void resetInterstitialTimer()
	{
		interstitialCountdownTimer = interstitialDefaultTime;
	}
	public void lowerInterstitialTimer()
	{
		// At 6 seconds the "Ad in 4..." to "Ad in 1..." flashes begin about two seconds later.
		interstitialCountdownTimer = 6f;
	}
	
	/// <summary>
	/// Returns true only when a ready ad was found and its coroutine started; otherwise it starts a
	/// preload and returns false.
	/// </summary>
	public bool forceInterstitial(bool editorTest = false)
	{
		if (AdHandler.self == null){
			return false;
		}
		
		if (AdHandler.interstitialReady)
		{
			StartCoroutine(ShowInterstitial(true));
			return true;
		}else{
			AdHandler.doPreload();
		}
		
		return false;
	}
	
	public void delayInterstitial()
	{
		// Only raises the timer, so a countdown above 10 is left as it is.
		if (interstitialCountdownTimer < 10)
		{
			interstitialCountdownTimer = 10;
		}
	}
	
	
	/// <summary>
	/// These reset at the end of ShowInterstitial. fixedEmergencyLoad limits the preload to one per
	/// ad cycle, and each flashed flag lets its message show once.
	/// </summary>
	bool fixedEmergencyLoad = false;
	bool flashed4 = false;
	bool flashed3 = false;
	bool flashed2 = false;
	bool flashed1 = false;
	bool flashed0 = false;

	void Update() {
		
		if(IAB_Manager.boughtOneThing())
		{
			showPeriodicInterstitials = false;
		}

		if (playerInGame && showPeriodicInterstitials && StateManager.advertTickable) {
			interstitialCountdownTimer -= Time.deltaTime;
		}
		if (playerInGame && showPeriodicInterstitials && StateManager.advertAvailable) {
			// With no ad ready the timer is held at 5, so the flashes and the show step wait until
			// an ad has loaded.
			if (interstitialCountdownTimer < 5f && !AdHandler.interstitialReady)
			{
				interstitialCountdownTimer = 5f;
				if (!fixedEmergencyLoad)
				{
					fixedEmergencyLoad = true;
					AdHandler.doPreload();
				}
			}
			
			// The else-if chain lets at most one message show per frame. For example, a timer of
			// 3.5 skips the checks for 0 to 3 and shows "Ad in 4..."; at 3.4 flashed4 is set, so
			// nothing shows.
			if (interstitialCountdownTimer <= 0f && !flashed0)
			{
				flashed0 = true;
        		Instructor.flash("Ad loading...", false, false);
			}
			else if (interstitialCountdownTimer < 1f && !flashed1)
			{
				flashed1 = true;
        		Instructor.flash("Ad in 1...", false, false);
			}
			else if (interstitialCountdownTimer < 2f && !flashed2)
			{
				flashed2 = true;
        		Instructor.flash("Ad in 2...", false, false);
			}
			else if (interstitialCountdownTimer < 3f && !flashed3)
			{
				flashed3 = true;
        		Instructor.flash("Ad in 3...", false, false);
			}
			else if (interstitialCountdownTimer < 4f && !flashed4)
			{
				flashed4 = true;
        		Instructor.flash("Ad in 4...", false, false);
			}
			
			if (interstitialCountdownTimer <= 0f && AdHandler.interstitialReady) {
				// Putting the timer back to 180 first stops the next frames from starting a second
				// coroutine during the 2.6 seconds of waits.
				resetInterstitialTimer();
				StartCoroutine(ShowInterstitial(true));				
			}
		}
	}
	
	private IEnumerator ShowInterstitial(bool ShowLoadScreen = false) {
		StateManager.advertOpened();
		
		if (ShowLoadScreen)
		{
			displayPrefab(Rooter.self.LoadingAd_Prefab);
		}
		
		// The loading prefab stays up for 2 seconds before the ad. hideLastPrefab then removes
		// whatever is on top of the stack, so it expects nothing to have been pushed meanwhile.
		yield return new WaitForSeconds(2f);
		AdHandler.showInterstitial(false);
		yield return new WaitForSeconds(0.6f);
		
		if (ShowLoadScreen)
		{
			hideLastPrefab();
		}
		
		StateManager.advertClosed();
		
		flashed0 = false;
		flashed1 = false;
		flashed2 = false;
		flashed3 = false;
		flashed4 = false;
		
		Instructor.flash("", false, false);
        Instructor.flash("", false, false);
        Instructor.flash("", false, false);
        
        Instructor.stopFlashing();
        
        fixedEmergencyLoad = false;
	}

	public static void displayPrefab(string inString) {
		
		if(Instance != null)
		{
			// Looks only at direct children of the manager, compares names without regard to case
			// and uses the first match.
			foreach (Transform c in (Instance.transform)) {
				if(c.name.ToLower() == inString.ToLowerInvariant()){
					Instance.displayPrefab(c.gameObject);
					break;
				}
			}
		}
		else
		{
			Debug.LogError("GameManager not yet initialised");
		}
	}	
	/// <summary>
	/// A prefab that is already listed is removed and added again, so it moves to the top of the
	/// stack. Its ObjectHide component is removed, and it is placed under Rooter with scale 1 only
	/// when its instance ID is positive.
	/// </summary>
	public void displayPrefab(GameObject inObject) {				
		if(activeUIPrefabs.Contains(inObject)) {
			Debug.Log("Prefab added to scene twice: "+inObject);
		}
		hidePrefab(inObject);
		bool instanced = inObject.GetInstanceID() > 0;
		DontDestroyOnLoad(inObject);
		var hidescript = inObject.GetComponent<ObjectHide>();
		if (hidescript != null) {
			hidescript.enabled = false;
		}
		if (hidescript != null) {
			DestroyImmediate(hidescript);
		}
		inObject.gameObject.SetActive(true);
		if (instanced) {
			inObject.transform.parent = Rooter.self.transform;
			inObject.transform.localScale = new Vector3(1, 1, 1);
		}
		activeUIPrefabs.Add(inObject);
		
		FrameTicker.fullUpdateFrames = 25;
	}
	public void hidePrefab(GameObject inObject) {
		if(activeUIPrefabs.Contains(inObject)) {
			inObject.SetActive(false);
			activeUIPrefabs.Remove(inObject);
		}
	}
	
	public void hideLastPrefab() {
		int count = activeUIPrefabs.Count - 1;
		if(count >= 0) {
			activeUIPrefabs[count].SetActive(false);
			activeUIPrefabs.RemoveAt(count);
			
		} else {
			Debug.Log("Attempted to remove last prefab from empty scene!");
		}
	}
	
	public void unHideAllPrefabs() {
		// Turns on every listed prefab, not only those hideAllPrefabs recorded.
		foreach (var item in activeUIPrefabs) {
			item.SetActive(true);
		}
		hiddenPrefabs.Clear();
	}
	public void hideAllPrefabs() {
		// Records only the prefabs that were active.
		hiddenPrefabs.Clear();
		foreach (var item in activeUIPrefabs) {
			if (item.activeSelf) {
				hiddenPrefabs.Add(item);
				item.SetActive(false);
			}
		}
	}
	public void removeAllPrefabs() {
		hiddenPrefabs.Clear();
		foreach (var item in activeUIPrefabs) {
			item.SetActive(false);
		}
		activeUIPrefabs.Clear();
	}
	
	public void loadScene(string levelName) {
		removeAllPrefabs();
		// An empty or null name logs an error and pauses the editor, and no load starts.
		if (!String.IsNullOrEmpty(levelName))
		{
			StartCoroutine(loadSceneRoutine(levelName));
		}
		else
		{
			Debug.LogError("Attempted to load invalid scene! (" + levelName + ")");
			Debug.Break();
		}
	}
	
	public AsyncOperation ass = null;
	/// <summary>
	/// Clears minimap markers, missions and races, then shows the loading prefab. The two
	/// end-of-frame waits let it draw before the load starts.
	/// </summary>
	private IEnumerator loadSceneRoutine(string levelName) {
		
		if (MinimapManager.Instance != null)
		{
			MinimapManager.Instance.ClearAllMarkers();
		}
		MissionManager.ClearMissions();
		RaceManager.ClearRaces();
		
		AdHandler.hideAdvert();
		displayPrefab(Rooter.self.Loading_Prefab);
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// Both names load scene_Main. The dialog step below still gets the name that was asked
		// for.
		if (levelName == "scene_Garage" || levelName == "scene_Debug") {
            Application.LoadLevel ("scene_Main");
        } else if (levelName == "scene_TheCity" || levelName == "scene_TheCrazy") {
			
			// Kept in a public field while the async load runs and set to null afterwards.
			ass = Application.LoadLevelAsync(levelName);
			
			while (!ass.isDone)
			{
				yield return ass;
			}
			
		}else{
			Application.LoadLevel(levelName);
		}
		
		ass = null;
		
		yield return null;
		
		removeAllPrefabs();
		
		StartCoroutine(loadingCompleteDialogs(levelName));
	}
	
	public IEnumerator loadingCompleteDialogs(string levelName)
	{
		switch(levelName)
		{
			// Passes on to the scene_TheCrazy case, so both scenes finish the same way.
			case "scene_TheCity":
				StartCoroutine(loadingCompleteDialogs("scene_TheCrazy"));
				break;
			
			case "scene_TheCrazy":
				removeAllPrefabs();
				StateManager.loadingFinished();
				Landenex_Detect.show();
				
				StateManager.levelLoaded = true;
				break;
				
			case "scene_Main":
				StateManager.loadingFinished();
				Debug.LogError("DEPRECATED");
				break;
			
			case "scene_Garage":
				StateManager.loadingFinished();
                Debug.LogError("DEPRECATED");
				break;
		}
		yield return true;
	}
	
	#region Miscellaneous
	
	public static int getScreenSize ()
    {
		// Widths are measured against 160-dpi units and a density of 0 or less falls back to 160.
		// For example, with density 320 and width 1080 the thresholds are 1476 and 956, so the
		// result is 1. Screens narrower than both thresholds also get 1.
		float density = JarLoader.GetDensity();
		
        float width = Screen.width;
		
		if (density <= 0)
		{
			density = 160;
		}
		
		if( width >= 738 * (density / 160) )
		{
			return 2;
		}
		else if( width >= 478 * (density / 160) )
		{
			return 1;
		}
		
		Debug.Log("Screen too small! Displaying anyway..");
		
		return 1;
    }
	
	#endregion
}
