/*
 * Handles one button of the exit prompt. On click, the chosen enum value logs an analytics event
 * under "Backscreen", then either closes the prompt, quits the app, or opens the app's Play Store
 * page.
 */
using UnityEngine;

public class Backscreen_Handler : MonoBehaviour {
	public enum buttons{
		no,
		yes,
		rate
	}

	public buttons	button;
	
	void OnClick () {
		switch(button){
		case buttons.no:
			GoogleAnalytics.Instance.LogEvent("Backscreen", "Return to game", string.Empty, 0);

			Backscreen_Manager.Instance.closeWindow();

			break;
		case buttons.yes:
			GoogleAnalytics.Instance.LogEvent("Backscreen", "Quit", string.Empty, 0);

			Application.Quit();
			
			break;
		case buttons.rate:
			GoogleAnalytics.Instance.LogEvent("Backscreen", "Rate", string.Empty, 0);

			// The store link ends with the bundle ID held by GameManager.
			Application.OpenURL("http://play.google.com/store/apps/details?id=" + GameManager.Instance.Analytics_BundleID);
			
			break;		
		}
	}
}
