// Stand-in for the vehicle-physics asset's VehicleController and Wheel (namespace EVP). This is a stand-in
// written from the game's callers, not the real library: a plain model with no tyre model. In each physics
// fixed step the body's forward speed follows the throttle (limited by maxDriveForce / mass) and the brakes,
// sideways sliding is held back by tireFriction, and steering turns the body about its up axis.
using System;
using UnityEngine;

namespace EVP {

	// One wheel of the vehicle: its collider (ground contact) and its visible mesh.
	[Serializable]
	public class Wheel {
		public WheelCollider wheelCollider;
		public Transform wheelTransform;
	}

	public class VehicleController : MonoBehaviour {
		const float Gravity = 9.81f;
		// Wheelbase used when the wheels give none (fewer than two wheels, or all at one spot).
		const float DefaultWheelbase = 2.5f;

		public Wheel[] wheels = new Wheel[0];

		// Inputs: throttle -1 (full reverse) .. 1 (full forward); brake and handbrake 0 .. 1; steer -1 (left) .. 1 (right).
		public float throttleInput;
		public float brakeInput;
		public float steerInput;
		public float handbrakeInput;

		// Motor force (N) and brake force (N); both divided by the body's mass give the rates of speed change.
		public float maxDriveForce = 2000f;
		public float maxBrakeForce = 3000f;
		// Top speeds in m/s, forward and in reverse.
		public float maxSpeedForward = 27.78f;
		public float maxSpeedReverse = 12f;
		// Steering angle of the front wheels at full steer input, in degrees.
		public float maxSteerAngle = 35f;
		// When set, the steering angle shrinks as the speed grows, down to this fraction of it at top speed.
		public bool steeringLimit = false;
		public float steeringLimitFactor = 0.4f;
		// Sideways grip: sideways speed is taken away at up to tireFriction * g.
		public float tireFriction = 1f;
		// Speed lost per second with no throttle and no brake (rolling resistance), m/s².
		public float rollingDeceleration = 0.5f;

		// Tuning the game writes each step. The plain model has no tyre slip and no ground contact to press on,
		// so these are kept as settings only.
		public float lateralSlipMultiplier = 1f;
		public float lateralSlipMultiplierDefault = 1f;
		public float lateralSlipMultiplierMax = 2f;
		public float guaranteedMinDownForce = 0f;

		Rigidbody body;
		float currentSteerAngle;
		float currentLateralSpeed;

		// The steering angle of the front wheels in the last step, degrees (negative: left).
		public float steerAngle { get { return currentSteerAngle; } }

		// Speed along the vehicle's forward axis, m/s (negative when rolling backwards).
		public float speed {
			get {
				Rigidbody rb = Body();
				return rb != null ? Vector3.Dot(rb.velocity, transform.forward) : 0f;
			}
		}

		// Sideways speed in the last step, m/s (how much the vehicle slides).
		public float lateralSpeed { get { return currentLateralSpeed; } }

		Rigidbody Body() {
			if (body == null) {
				body = GetComponent<Rigidbody>();
			}
			return body;
		}

		internal override void EngineFixedStep(float dt) {
			if (!enabled || dt <= 0f) {
				return;
			}
			Rigidbody rb = Body();
			if (rb == null || rb.isKinematic) {
				return;
			}
			float mass = rb.mass > 0f ? rb.mass : 1f;

			Vector3 forward = transform.forward;
			Vector3 right = transform.right;
			Vector3 up = transform.up;
			Vector3 velocity = rb.velocity;
			float forwardSpeed = Vector3.Dot(velocity, forward);
			float sideSpeed = Vector3.Dot(velocity, right);
			float upSpeed = Vector3.Dot(velocity, up);

			float throttle = Mathf.Clamp(throttleInput, -1f, 1f);
			float brake = Math.Max(Mathf.Clamp(brakeInput, 0f, 1f), Mathf.Clamp(handbrakeInput, 0f, 1f));

			// Throttle: the speed moves towards the throttle's share of the top speed, at the motor's rate.
			if (throttle != 0f) {
				float target = throttle * (throttle > 0f ? maxSpeedForward : maxSpeedReverse);
				float driveRate = Math.Abs(throttle) * Math.Max(0f, maxDriveForce) / mass;
				forwardSpeed = MoveTowards(forwardSpeed, target, driveRate * dt);
			} else if (brake <= 0f) {
				forwardSpeed = MoveTowards(forwardSpeed, 0f, Math.Max(0f, rollingDeceleration) * dt);
			}
			// Brakes take the speed towards zero, never past it.
			if (brake > 0f) {
				float brakeRate = brake * Math.Max(0f, maxBrakeForce) / mass;
				forwardSpeed = MoveTowards(forwardSpeed, 0f, brakeRate * dt);
			}
			// Sideways: the tyres hold the body on its line up to their friction.
			sideSpeed = MoveTowards(sideSpeed, 0f, Math.Max(0f, tireFriction) * Gravity * dt);
			currentLateralSpeed = sideSpeed;

			rb.velocity = forward * forwardSpeed + right * sideSpeed + up * upSpeed;

			// Steering: a bicycle model, yaw rate = speed * tan(angle) / wheelbase, about the body's up axis.
			float angle = Mathf.Clamp(steerInput, -1f, 1f) * maxSteerAngle;
			if (steeringLimit && maxSpeedForward > 0f) {
				float t = Mathf.Clamp(Math.Abs(forwardSpeed) / maxSpeedForward, 0f, 1f);
				angle *= 1f + (Mathf.Clamp(steeringLimitFactor, 0f, 1f) - 1f) * t;
			}
			currentSteerAngle = angle;
			// The tyres' grip bounds the turn: the sideways acceleration speed * yaw rate stays under tireFriction * g.
			float grip = Math.Max(0f, tireFriction) * Gravity / Math.Max(Math.Abs(forwardSpeed), 1f);
			float yawRate = Mathf.Clamp(forwardSpeed * (float)Math.Tan(angle * Mathf.Deg2Rad) / Wheelbase(), -grip, grip);
			Vector3 angular = rb.angularVelocity;
			rb.angularVelocity = angular - up * Vector3.Dot(angular, up) + up * yawRate;
		}

		// The distance between the frontmost and rearmost wheels along the vehicle's forward axis.
		float Wheelbase() {
			float front = float.NegativeInfinity;
			float back = float.PositiveInfinity;
			if (wheels != null) {
				foreach (Wheel w in wheels) {
					if (w == null) {
						continue;
					}
					Transform t = w.wheelCollider != null ? w.wheelCollider.transform : w.wheelTransform;
					if (t == null) {
						continue;
					}
					float z = transform.InverseTransformPoint(t.position).z;
					front = Math.Max(front, z);
					back = Math.Min(back, z);
				}
			}
			float wheelbase = front - back;
			return wheelbase > 0.1f ? wheelbase : DefaultWheelbase;
		}

		internal static float MoveTowards(float current, float target, float maxDelta) {
			if (Math.Abs(target - current) <= maxDelta) {
				return target;
			}
			return current + Math.Sign(target - current) * maxDelta;
		}
	}
}
