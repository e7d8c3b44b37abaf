// Stand-in for the game's analytics wrapper GoogleAnalytics (global namespace). This is a stand-in written from
// the game's callers, not the real library, and it sends nothing to any analytics service: each event and
// screen view is written to the log.
using UnityEngine;

public class GoogleAnalytics {
	public static GoogleAnalytics Instance = new GoogleAnalytics();

	public void LogEvent(string category, string action, string label = "", long value = 0) {
		Debug.Log("Analytics event: " + category + " / " + action + " / " + label + " / " + value);
	}

	public void LogScreen(string screen) {
		Debug.Log("Analytics screen: " + screen);
	}
}
