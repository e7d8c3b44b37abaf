/*
 * Debug button that wipes local progress and quits. It consumes the numbered car purchases,
 * deletes all PlayerPrefs and removes the shown prefabs, then counts down before calling
 * Application.Quit.
 */
using UnityEngine;

public class DebugClear : MonoBehaviour {

	float ticking = -1;
	
	public void OnClick () {
		if(ticking > -1){
			return;
		}
		DebugLogger.forceOpen();
		DebugLogger.forceHideCameras();
		for(int i = 1;i <= IAB_Manager.Instance.ItemDetailsList.Count;i++){
			GoogleIAB.Instance().Consume("bought_car_" + i.ToString());
		}
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		Debug.Log("The game will close momentarily.");
		Debug.Log("The game will close momentarily.");
		Debug.Log("The game will close momentarily.");
		Debug.Log("The game will close momentarily.");
		GameManager.Instance.removeAllPrefabs();
		// A value of -1 means idle. Counting down from 4 to -1 gives about five seconds before
		// quitting, and clicks are ignored meanwhile.
		ticking = 4;
	}
	
	public void FixedUpdate(){
		if(ticking > -1){
			ticking -= Time.fixedDeltaTime;
			if(ticking <= -1){
				Application.Quit();
			}
		}
	}
}
