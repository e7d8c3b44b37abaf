/*
 * Singleton that owns the exit prompt. Update turns the Escape key into open or close, and
 * openWindow and closeWindow keep the shown prefab, the frame ticker, adverts and the StateManager
 * flags in step. The handler's return button calls closeWindow directly.
 */
using UnityEngine;

public class Backscreen_Manager : MonoBehaviour {
	public static Backscreen_Manager Instance;

	public bool		windowState{
		set{
			_windowState = value;
		}
		get{
			return _windowState;
		}
	}

	private bool	_windowState;
	// Use this for initialization
	void Awake () {
		// Only the first instance to wake becomes Instance.
		if(!Instance){
			Instance = this;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// Escape is ignored only while the prompt is closed and StateManager blocks it; once the
		// prompt is open, Escape always closes it.
		if(!StateManager.backscreenAvailable && !windowState){
			return;
		}
		if(Input.GetKeyDown(KeyCode.Escape)){
			if(!windowState){
				GoogleAnalytics.Instance.LogEvent("Backscreen", "Opened backscreen", string.Empty, 0);

				openWindow();
			}else{
				GoogleAnalytics.Instance.LogEvent("Backscreen", "Return to game (Hardware btn)", string.Empty, 0);

				closeWindow();
			}
		}
	}

	public void openWindow(){
		GameManager.Instance.displayPrefab(Rooter.self.BackScreen_Prefab);
		windowState = true;
		FrameTicker.doBackScreen(true);
		AdHandler.hideAdvert();
		StateManager.backScreenOpened();
	}

	public void closeWindow(){
		GameManager.Instance.hideLastPrefab();
		windowState = false;
		FrameTicker.doBackScreen(false);
		AdHandler.showAdvert(true,true);
		IAS_Manager.Instance.ResetBackscreenBanners();
		StateManager.backScreenClosed();
	}
}
