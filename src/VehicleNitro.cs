/*
 * Test nitro: Impulse mode adds one forward velocity change per key press; Acceleration mode
 * pushes forward each physics step while the key is held. Neither adds force once speed has
 * reached maxVelocity.
 */
using UnityEngine;
using EVP;

public class VehicleNitro : MonoBehaviour {

	public enum Mode {
		Acceleration,
		Impulse
	}
	public Mode mode;

	Rigidbody m_rigidbody;

	public float value = 10;
	public float maxVelocity = 50;
	public KeyCode key = KeyCode.N;

	void OnEnable () {
		m_rigidbody = GetComponent<Rigidbody>();
	}

	void Update () {
		if (mode == Mode.Impulse && Input.GetKeyDown(key)) {
			// Presses are read in Update because GetKeyDown is true for one frame only.
			if(m_rigidbody.velocity.magnitude < maxVelocity)m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.VelocityChange);
		}
	}

	void FixedUpdate () {
		if (mode == Mode.Acceleration && Input.GetKey(key)) {
			if(m_rigidbody.velocity.magnitude < maxVelocity)m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.Acceleration);
		}
	}
}
