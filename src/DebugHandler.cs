/*
 * Runs debug commands named by a string: setting a clear-settings flag, granting a NOS cache, or
 * adding or removing 5000 from the driven distance. The debug log is opened to report each
 * command.
 */
using UnityEngine;

public class DebugHandler : MonoBehaviour {
	public void buttonPressed (string inString) {
		if(inString == "clear_settings"){
			ClearSettings.forceClear = true;
		}
		if(inString == "unlock_all"){
			CollectyCoin.setHighestNosCache(0,150);
			DebugLogger.forceOpen();
			Debug.Log("Got 150 NOS");
		}
		if(inString == "add_distance"){
			Instructor.distanceDriven += 5000;
			DebugLogger.forceOpen();
			Debug.Log("Added 5km. Distance is now " + Instructor.distanceDriven);
		}
		if(inString == "sub_distance"){
			Instructor.distanceDriven -= 5000;
			DebugLogger.forceOpen();
			Debug.Log("Removed 5km. Distance is now " + Instructor.distanceDriven);
		}
	}
}
