// Stands in for NGUI's RealTime (part of the stand-ins in stubs/): time that ignores the time scale.
using UnityEngine;

public class RealTime : MonoBehaviour {
	// Seconds since startup, unaffected by Time.timeScale.
	public static float time {
		get { return Time.realtimeSinceStartup; }
	}
}
