// Stand-in for the planar mirror-reflection renderer script MirrorReflection (global namespace). This is a
// stand-in written from the game's callers, not the real library. Nothing is rendered here; the game only
// sets temporaryDisable, which suspends the reflection while its menus animate.
using UnityEngine;

public class MirrorReflection : MonoBehaviour {
	public static bool temporaryDisable;
}
