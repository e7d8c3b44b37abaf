using UnityEngine;

public class FenceCollider : MonoBehaviour {

	public static bool pendingHit;

	bool broken;

	// Public, and called with a null collision by CZombie.
	public void OnCollisionEnter(Collision c) {
		if (broken) {
			return;
		}
		broken = true;
		pendingHit = true;
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null) {
			body.isKinematic = false;
		}
	}
}
