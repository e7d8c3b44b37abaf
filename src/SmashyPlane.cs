using UnityEngine;

public class SmashyPlane : MonoBehaviour {

	public Transform leftWing;
	public Transform rightWing;
	public Transform middle;

	public float smashSpeed = 6f;

	public void smashLeftWing() {
		leftWing = smash(leftWing);
	}

	public void smashRightWing() {
		rightWing = smash(rightWing);
	}

	public void smashMiddle() {
		middle = smash(middle);
	}

	// Knocks the part loose once; the field is cleared so later hits leave it alone.
	Transform smash(Transform part) {
		if (part != null) {
			part.parent = null;
			Rigidbody body = part.gameObject.AddComponent<Rigidbody>();
			body.velocity = Vector3.up * smashSpeed;
			body.angularVelocity = new Vector3(Random.value, Random.value, Random.value) * smashSpeed;
		}
		return null;
	}
}
