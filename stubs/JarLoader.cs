// Stand-in for the game's native Android helper JarLoader (global namespace). This is a stand-in written from
// the game's callers, not the real library: the density it reads from the device is the screen's dots per
// inch (160 is Android's baseline; 0 when unknown).
using UnityEngine;

public static class JarLoader {
	public static float GetDensity() {
		return Screen.dpi;
	}
}
