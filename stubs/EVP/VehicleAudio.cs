// Stand-in for the vehicle-physics asset's VehicleAudio (namespace EVP). This is a stand-in written from the
// game's callers, not the real library. It plays no sound: each frame it works out what the engine and tyre
// sounds are driven by, the simulated gear of an automatic gearbox and the skid ratio, from the vehicle's
// VehicleController.
using System;
using UnityEngine;

namespace EVP {

	public class VehicleAudio : MonoBehaviour {
		// Forward gears spread evenly over the controller's top speed.
		public int gearCount = 5;
		// Sideways (or locked-wheel) slip speed, m/s, that gives a skid ratio of 1.
		public float skidReferenceSpeed = 2f;

		// 0 while rolling backwards (reverse), 1 .. gearCount going forward.
		public int simulatedGear = 1;
		// How hard the tyres skid: slip speed / skidReferenceSpeed (0 = gripping; can exceed 1).
		public float m_skidRatio;

		VehicleController controller;

		void Update() {
			if (controller == null) {
				controller = GetComponent<VehicleController>();
				if (controller == null) {
					return;
				}
			}
			float speed = controller.speed;
			if (speed < -0.1f) {
				simulatedGear = 0;
			} else {
				int gears = Math.Max(1, gearCount);
				float band = controller.maxSpeedForward > 0f ? controller.maxSpeedForward / gears : 1f;
				simulatedGear = Math.Min(gears, 1 + (int)(Math.Max(0f, speed) / band));
			}
			float slip = Math.Max(Math.Abs(controller.lateralSpeed), Math.Min(1f, Math.Max(0f, controller.handbrakeInput)) * Math.Abs(speed));
			m_skidRatio = skidReferenceSpeed > 0f ? slip / skidReferenceSpeed : 0f;
		}
	}
}
