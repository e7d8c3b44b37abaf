/*
 * Each press of the key gives the rigidbody an instant velocity change of the given size along the
 * normalized direction.
 */
using UnityEngine;

namespace EVP {

	[RequireComponent(typeof(Rigidbody))]
	public class RigidbodyImpulse : MonoBehaviour {

		Rigidbody m_rigidbody;

		public float velocity = 6;
		public Vector3 direction = Vector3.up;
		public KeyCode key = KeyCode.E;

		void OnEnable () {
			m_rigidbody = GetComponent<Rigidbody>();
		}

		void Update () {
			if (Input.GetKeyDown(key)) m_rigidbody.AddForce(direction.normalized * velocity, ForceMode.VelocityChange);
		}
	}
}
