/*
 * Puts a copy of the wind-trail prefab under a given parent at a local offset, unrotated.
 */
using UnityEngine;

public class WindTrail : MonoBehaviour {

	public static void addTo(Motorcycle_Controller inController, Transform inParent, Vector3 inOffset) {
		GameObject trail = GameObject.Instantiate(VehicleManager.self.WindTrailPrefab);
		trail.transform.parent = inParent;
		trail.transform.localPosition = inOffset;
		trail.transform.localRotation = Quaternion.identity;
	}
}
