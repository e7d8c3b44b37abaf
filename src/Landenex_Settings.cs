using UnityEngine;

public class Landenex_Settings : LandenexMenu {

	public static void show() {
		LandenexManager.show("landenex_settings");
	}

	public override void safeStart() {
	}

	public override void safeUpdate() {
	}

	// The SetQuality, SetAccelerometer and SetSensitivity buttons on this menu handle their own clicks. The device
	// check shows once, so from there the way on is the garage, as its yes button goes.
	public override void buttonPressed(string inString) {
		if (inString == "btn_back") {
			if (lastOpenedBy == "landenex_detect") {
				popDown(false);
				Screen_Manager.Instance.GotoGarage();
			} else {
				LandenexManager.self.showLastMenu();
			}
		}
	}
}
