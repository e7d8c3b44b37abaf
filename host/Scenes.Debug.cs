// The debug part of the scenes: the debug console and the debug buttons (in the settings menu).
using UnityEngine;

public static partial class Scenes {
	static partial void BootDebug(GameObject root, Rooter rooter, GameObject menus) {
		GameObject debug = Obj("DebugLogger");
		debug.AddComponent<DebugLogger>().Settings.StartHidden = true;
		debug.AddComponent<DebugHandler>();
		debug.AddComponent<ClearSettings>();
		GameObject buttons = Obj("debug_buttons", menus.transform.Find("landenex_settings").gameObject);
		foreach (string name in new[] { "unlock_all", "add_distance", "sub_distance", "clear_settings" }) {
			Button(buttons, name).targetObject = debug;
		}
		Obj("btn_debugclear", buttons).AddComponent<DebugClear>();
	}
}
