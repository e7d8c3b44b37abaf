using UnityEngine;

public class Landenex_Settings : LandenexMenu {

	public static void show() {
		LandenexManager.show("landenex_settings");
	}

	public override void safeStart() {
	}

	public override void safeUpdate() {
	}

	// The SetQuality, SetAccelerometer and SetSensitivity buttons on this menu handle their own clicks.
	public override void buttonPressed(string inString) {
		if (inString == "btn_back") {
			LandenexManager.self.showLastMenu();
		}
	}
}
