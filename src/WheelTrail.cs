/*
 * Puts a copy of the wheel-trail prefab beside a wheel, under the wheel's parent at its local
 * position and unrotated.
 */
using UnityEngine;

public class WheelTrail : MonoBehaviour {

	public static void addTo(Motorcycle_Controller inController, Transform inWheel) {
		GameObject trail = GameObject.Instantiate(VehicleManager.self.WheelTrailPrefab);
		trail.transform.parent = inWheel.parent;
		trail.transform.localPosition = inWheel.localPosition;
		trail.transform.localRotation = Quaternion.identity;
	}
}
