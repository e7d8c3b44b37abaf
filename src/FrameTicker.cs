/*
 * Shared static timing state: pause, back screen and tutorial each set their own value, and every
 * change recomputes Time.timeScale from all three, while Update counts down two timers.
 */
using UnityEngine;

public class FrameTicker : MonoBehaviour {

	public static int fullUpdateFrames;
	public static float saturationTimer;
	public static bool doingPause;
	public static bool doingBackScreen;
	// The pause has no screen effect, so the pause button stops time itself.
	public static bool noEffects = true;
	public static bool HQMode;
	public static float defaultScale = 1f;
	static float tutorialScale = 1f;

	public static void doPause(bool pause) {
		doingPause = pause;
		setTimeScale();
	}

	public static void doBackScreen(bool on) {
		doingBackScreen = on;
		setTimeScale();
	}

	public static void doTutorial(float timeScale) {
		tutorialScale = timeScale;
		setTimeScale();
	}

	static void setTimeScale() {
		// Pause or back screen win over the tutorial scale: doTutorial(0.5f) while paused keeps
		// time at 0, and unpausing then gives 0.5.
		Time.timeScale = (doingPause || doingBackScreen) ? 0f : tutorialScale;
	}

	void Update() {
		if (fullUpdateFrames > 0) {
			fullUpdateFrames--;
		}
		if (saturationTimer > 0) {
			saturationTimer -= Time.deltaTime;
		}
	}
}
