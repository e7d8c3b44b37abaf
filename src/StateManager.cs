/*
 * Static gate for game state. Each UI window, loading and adverts report opening and closing
 * through paired methods; these set a flag and, on close, record Time.time. The properties combine
 * these flags with GameManager, RaceManager and menu state to decide whether gameplay ticks,
 * whether windows may open and whether adverts may show. An opened call left without its closed
 * call keeps its flag set, which blocks allClear.
 */
using UnityEngine;

public class StateManager : MonoBehaviour {

	/// <summary>
	/// Returns 1 with no GameManager, 2 while loading or in the garage, 1 outside a game, and
	/// otherwise 0. Loading takes precedence over the garage and game checks.
	/// </summary>
	public static int doMusic{
		get{
			if(GameManager.Instance == null){
				return 1;
			}else if(_currentlyLoading){
				return 2;
			}else{
				if(GameManager.Instance != null && GameManager.playerInGarage){
					return 2;
				} else if(GameManager.Instance != null && !GameManager.playerInGame){
					return 1;
				}else{
					return 0;
				}
			}
		}
	}

	public static bool shouldRacersTick{
		get{
			if(RaceManager.currentRace != null && shouldThingsTick){
				return true;
			}else{
				return false;
			}
		}
	}

	public static bool dump;
	public static bool levelLoaded;
	public static bool levelAssetsLoaded = true;
	
	/// <summary>
	/// The checks run in order and return false at the first failure. With dump set, each
	/// checkpoint passed logs a letter, so the log shows where evaluation stopped.
	/// </summary>
	public static bool shouldThingsTick
	{
		get
		{
			if (dump) Debug.Log("A");
			if (GameManager.Instance == null) {
				return	false;
			}
			if (dump) Debug.Log("B");
			
			if (!GameManager.playerInGame && !GameManager.playerInGarage) {
				return false;
			}
			if (dump) Debug.Log("C");
			
			// In the garage the garage camera must exist; in a game, either a car or a bike
			// instance must exist.
			if (GameManager.playerInGarage && GarageCamera.self == null) {
				return false;
			}
			if (dump) Debug.Log("D");
			
			if (GameManager.playerInGame && CarMain.Instance == null && BikeControl.Instance == null) {
				return false;
			}
			
			if (dump) Debug.Log("F");
			if (dump) Debug.Log("G");

			// Open menus block ticking unless an evaluation is in progress.
			if (LandenexManager.self != null && LandenexManager.activeMenus && !Landenex_Eval.doingEval) {
				return false;
			}
			if(dump) Debug.Log("H");

			return allClear;
		}
	}

	/// <summary>
	/// True when no tracked window, loading or advert is open and no tutorial effect is running.
	/// The final eval term holds either way, so _evalOpen does not change the result.
	/// </summary>
	public static bool allClear{
		get{
			return !_backScreenOpen && !_controlSelectOpen && !_carSelectOpen && !_returnButtonOpen && !_currentlyLoading && !_advertOpen && !RaceManager.doingTutorialEffect && (!_evalOpen || _evalOpen);
		}
	}

	private static bool _evalOpen;
	
	private static float evalClosedTime;
	
	public static void evalOpened(){
		_evalOpen = true;
	}
	
	public static void evalClosed(){
		_evalOpen = false;
		evalClosedTime = Time.time;
	}
	
	/// <summary>
	/// This equals allClear, so an eval that is already open does not make it false.
	/// </summary>
	public static bool evalAvailable{
		get{
			return allClear;
		}
	}
	
	public static bool doingMissionIntro{
		get{
			return _evalIntroOpen;
		}
	}
	
	private static bool _evalIntroOpen;
	
	private static float evalIntroClosedTime;
	
	public static void evalIntroOpened(){
		_evalIntroOpen = true;
	}
	
	public static void evalIntroClosed(){
		_evalIntroOpen = false;
		evalIntroClosedTime = Time.time;
	}
	
	public static bool evalIntroAvailable{
		get{
			return allClear;
		}
	}
	
	private static bool _backScreenOpen;
	
	private static float _backScreenCloseTime;
	
	public static void backScreenOpened(){
		_backScreenOpen = true;
	}
	
	public static void backScreenClosed(){
		_backScreenOpen = false;
		_backScreenCloseTime = Time.time;
	}
	
	/// <summary>
	/// Narrower than allClear: other open windows do not block the back screen. Only the back
	/// screen itself, loading, an advert or a tutorial effect does.
	/// </summary>
	public static bool backscreenAvailable{
		get{
			return !_backScreenOpen && !_currentlyLoading && !_advertOpen && !RaceManager.doingTutorialEffect;
		}
	}
	
	private static bool _controlSelectOpen;
	
	private static float _controlSelectCloseTime;
	
	public static void controlSelectOpened(){
		_controlSelectOpen = true;
	}
	
	public static void controlSelectClosed(){
		_controlSelectOpen = false;
		_controlSelectCloseTime = Time.time;
	}

	public static bool controlSelectAvailable{
		get{
			return allClear;
		}
	}
	
	private static bool _carSelectOpen;
	
	private static float _carSelectCloseTime;
	
	public static bool isCarSelectOpen{
		get{
			return _carSelectOpen;
		}
	}

	public static void carSelectOpen(){
		_carSelectOpen = true;
	}
	
	public static void carSelectClosed(){
		_carSelectOpen = false;
		_carSelectCloseTime = Time.time;
	}

	/// <summary>
	/// Unlike allClear, this checks for an open eval, but not the car select itself or a tutorial
	/// effect.
	/// </summary>
	public static bool carSelectAvailable{
		get{
			return !_backScreenOpen && !_controlSelectOpen && !_returnButtonOpen && !_currentlyLoading && !_advertOpen && !_evalOpen;
		}
	}

	private static bool _returnButtonOpen;
	
	private static float _returnButtonCloseTime;
	
	public static void returnButtonOpen(){
		_returnButtonOpen = true;
	}
	
	public static void returnButtonClosed(){
		_returnButtonOpen = false;
		_returnButtonCloseTime = Time.time;
	}

	public static bool returnButtonAvailable{
		get{
			return allClear;
		}
	}
	
	public static bool _currentlyLoading;

	private static float _loadingStartedTime;
	
	private static float _loadingFinishedTime;
	
	public static void loadingStarted(){
		_currentlyLoading = true;
		_loadingStartedTime = Time.time;
	}
	
	public static void loadingFinished(){
		_currentlyLoading = false;
		_loadingFinishedTime = Time.time;
	}

	public static bool loadingAvailable{
		get{
			return allClear;
		}
	}

	/// <summary>
	/// Logs only the loading and advert timestamps.
	/// </summary>
	private static void dumpThings(){
		Debug.Log("----Begin statemanager timer dump!----");
		Debug.Log("_loadingStartedTime: " + _loadingStartedTime);
		Debug.Log("_loadingFinishedTime: " + _loadingFinishedTime);
		Debug.Log("_advertOpenTime: " + _advertOpenTime);
		Debug.Log("_advertClosedTime: " + _advertClosedTime);
		Debug.Log("----End statemanger timer dump!----");
	}

	public static bool _advertOpen;
	
	private static float _advertOpenTime;
	
	private static float _advertClosedTime;
	
	public static void advertOpened(){
		_advertOpen = true;
		_advertOpenTime = Time.time;
	}
	
	public static void advertClosed(){
		_advertOpen = false;
		_advertClosedTime = Time.time;
	}

	/// <summary>
	/// Adverts never show during a mission or a race; otherwise advertTickable decides.
	/// </summary>
	public static bool advertAvailable{
		get{
			if(MissionManager.currentMission != null){
				return false;
			}
			
			if(RaceManager.currentRace != null){
				return false;
			}
			
			return advertTickable;
		}
	}

	/// <summary>
	/// Each window must be closed, and either never closed before (close time 0) or closed more
	/// than 2 seconds ago. For example, a back screen closed at Time.time 10 allows adverts from
	/// just after 12. Loading has no zero case, so this stays false until loadingFinished has run
	/// once. Open menus and the eval intro also block it.
	/// </summary>
	public static bool advertTickable{
		get{
			return !_backScreenOpen && (_backScreenCloseTime > 0f && Time.time > _backScreenCloseTime + 2f || _backScreenCloseTime == 0f) &&
				   !_controlSelectOpen && (_controlSelectCloseTime > 0f && Time.time > _controlSelectCloseTime + 2f || _controlSelectCloseTime == 0f) &&
				   !_carSelectOpen && (_carSelectCloseTime > 0f && Time.time > _carSelectCloseTime + 2f || _carSelectCloseTime == 0f) &&
				   !_returnButtonOpen && (_returnButtonCloseTime > 0f && Time.time > _returnButtonCloseTime + 2f || _returnButtonCloseTime == 0f) &&
				   !_currentlyLoading && (_loadingFinishedTime > 0f && Time.time > _loadingFinishedTime + 2f) && !_evalOpen &&
				   (evalClosedTime > 0f && Time.time > evalClosedTime + 2f || evalClosedTime == 0f) && !LandenexManager.activeMenus && !_evalIntroOpen;
		}
	}
	
	
	
	/// <summary>
	/// Logs the raw flags and related singletons, to trace why ticking or allClear is false.
	/// </summary>
	public static void dumpEverything(){
		Debug.Log("level loaded " + levelLoaded);
		Debug.Log("level assets loaded " + levelAssetsLoaded);
		Debug.Log("playerInGame " + GameManager.playerInGame);
		Debug.Log("playerInGarage " + GameManager.playerInGarage);
		Debug.Log("Menus? " + LandenexManager.activeMenus);
		Debug.Log("ticks? " + shouldThingsTick);
		Debug.Log("allClear? " + allClear);
		Debug.Log("--backScreenOpened " + _backScreenOpen);
		Debug.Log("--controlSelectOpen " + _controlSelectOpen);
		Debug.Log("--carSelectOpen " + _carSelectOpen);
		Debug.Log("--returnButtonOpen " + _returnButtonOpen);
		Debug.Log("--currentlyLoading " + _currentlyLoading);
		Debug.Log("--advertOpen " + _advertOpen);
		Debug.Log("--evalOpen " + _evalOpen);
		Debug.Log("--evalIntroOpen " + _evalIntroOpen);
		Debug.Log("LandenexDetect " + Landenex_Detect.isActive);
		Debug.Log("LoadLevel " + Application.loadedLevel);
		Debug.Log("ActiveMenu " + LandenexManager.activeMenus);
		Debug.Log("M_Con.PC " + Motorcycle_Controller.playerCar);
		Debug.Log("BikeControl.Instance" + BikeControl.Instance);
		Debug.Log("MishManager " + MissionManager.currentMission);
	}


}
