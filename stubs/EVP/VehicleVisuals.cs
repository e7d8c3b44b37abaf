// Stand-in for the vehicle-physics asset's VehicleVisuals (namespace EVP). This is a stand-in written from the
// game's callers, not the real library. It turns the steering wheel mesh with the vehicle's steering angle.
using UnityEngine;

namespace EVP {

	public class VehicleVisuals : MonoBehaviour {
		public Transform steeringWheel;
		// Degrees the steering wheel turns per degree of wheel steering angle.
		public float steeringWheelRatio = 8f;

		VehicleController controller;
		Transform restFor;
		Quaternion restRotation;

		void Update() {
			if (steeringWheel == null) {
				return;
			}
			if (controller == null) {
				controller = GetComponent<VehicleController>();
				if (controller == null) {
					return;
				}
			}
			if (restFor != steeringWheel) {
				restFor = steeringWheel;
				restRotation = steeringWheel.localRotation;
			}
			// The wheel turns about its own axis (local z), clockwise for a right turn.
			steeringWheel.localRotation = restRotation * Quaternion.AngleAxis(-controller.steerAngle * steeringWheelRatio, Vector3.forward);
		}
	}
}
