// Stand-in for the motorbike-physics asset's BikeControl (global namespace). This is a stand-in written from
// the game's callers, not the real library: a plain model with no tyre model, like the EVP VehicleController
// stand-in. The player's bike is driven by setKey (the on-screen buttons), an AI bike by AI_ACCEL, AI_STEER,
// AI_BRAKE and AI_HANDBRAKE. In each physics fixed step the forward speed follows the throttle (limited by
// bikePower / mass) in the current gear's direction (gear 0 is reverse), the brakes take it towards zero,
// sideways sliding is held back by the grip, and steering turns the body about its up axis.
using System;
using UnityEngine;

public class BikeControl : MonoBehaviour {
	const float Gravity = 9.81f;

	[Serializable]
	public class BikeSetting {
		// Motor force, N.
		public float bikePower = 1500f;
		// Brake force, N.
		public float brakePower = 2500f;
		// Top speeds, m/s.
		public float maxSpeed = 33f;
		public float maxReverseSpeed = 5f;
		// Front wheel steering angle at full steer, degrees.
		public float maxSteerAngle = 30f;
		// Sideways grip: sideways speed is taken away at up to grip * g.
		public float grip = 1f;
		// Speed lost per second with no throttle and no brake (rolling resistance), m/s².
		public float rollingDeceleration = 0.5f;
		// Forward gears, spread evenly over maxSpeed.
		public int gears = 5;
		// Distance between the wheel axles, m, used when the wheels give none.
		public float wheelbase = 1.5f;
	}

	[Serializable]
	public class BikeWheelsInner {
		public Transform wheelFront;
		public Transform wheelBack;
	}

	[Serializable]
	public class BikeWheels {
		public BikeWheelsInner wheels = new BikeWheelsInner();
	}

	// The player's bike (the one that is not AI).
	public static BikeControl Instance;

	public BikeSetting bikeSetting = new BikeSetting();
	public BikeWheels bikeWheels = new BikeWheels();
	public bool isAI = false;

	// AI inputs: accel -1 .. 1, steer -1 (left) .. 1 (right), brake and handbrake 0 .. 1.
	public float AI_ACCEL;
	public float AI_STEER;
	public float AI_BRAKE;
	public float AI_HANDBRAKE;

	// 0 is reverse; 1 .. bikeSetting.gears go forward, shifted up and down with the speed.
	public int currentGear = 1;
	// Slip speed (sideways, or of the locked back wheel under handbrake) over skidReferenceSpeed; can exceed 1.
	public float skidValue;
	public bool isForwardDown;
	// Sideways speed (m/s) that gives a skid value of 1.
	public float skidReferenceSpeed = 2f;
	// Height the bike is lifted by when it is set upright in place.
	public float resetLift = 1f;

	bool backwardDown;
	bool leftDown;
	bool rightDown;
	bool handbrakeDown;

	Rigidbody body;
	bool gotStart;
	Vector3 startPosition;
	Quaternion startRotation;

	Rigidbody Body() {
		if (body == null) {
			body = GetComponent<Rigidbody>();
		}
		return body;
	}

	void Start() {
		StoreStart();
		if (!isAI) {
			Instance = this;
		}
	}

	void OnDestroy() {
		if (ReferenceEquals(Instance, this)) {
			Instance = null;
		}
	}

	void StoreStart() {
		if (gotStart) {
			return;
		}
		gotStart = true;
		startPosition = transform.position;
		startRotation = transform.rotation;
	}

	// The on-screen buttons of the player's bike: "forward", "backward", "left", "right", "handbrake".
	public void setKey(string key, bool state) {
		switch (key) {
			case "forward":
				isForwardDown = state;
				break;
			case "backward":
				backwardDown = state;
				break;
			case "left":
				leftDown = state;
				break;
			case "right":
				rightDown = state;
				break;
			case "handbrake":
				handbrakeDown = state;
				break;
		}
	}

	// Speed along the bike's forward axis in km/h (negative when rolling backwards).
	public float getSpeed() {
		Rigidbody rb = Body();
		if (rb == null) {
			return 0f;
		}
		return Vector3.Dot(rb.velocity, transform.forward) * 3.6f;
	}

	// Sets the bike upright where it is.
	public void Reload() {
		resetVehicle(false);
	}

	// Stops the bike and sets it upright: at its start place when toStart, else in place (keeping its heading),
	// lifted by resetLift.
	public void resetVehicle(bool toStart) {
		StoreStart();
		Rigidbody rb = Body();
		if (rb != null) {
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
		}
		if (toStart) {
			transform.position = startPosition;
			transform.rotation = startRotation;
		} else {
			transform.rotation = Quaternion.Euler(new Vector3(0f, transform.eulerAngles.y, 0f));
			transform.position = transform.position + Vector3.up * resetLift;
		}
		currentGear = 1;
		skidValue = 0f;
	}

	// The camera scripts are the game's: handing the bike to them is Motorcycle_Controller's part.
	public void sendToCamera() {
	}

	internal override void EngineFixedStep(float dt) {
		if (!enabled || dt <= 0f) {
			return;
		}
		if (isAI && ReferenceEquals(Instance, this)) {
			Instance = null;
		}
		Rigidbody rb = Body();
		if (rb == null || rb.isKinematic) {
			return;
		}
		float mass = rb.mass > 0f ? rb.mass : 1f;
		BikeSetting s = bikeSetting ?? new BikeSetting();

		Vector3 forward = transform.forward;
		Vector3 right = transform.right;
		Vector3 up = transform.up;
		Vector3 velocity = rb.velocity;
		float forwardSpeed = Vector3.Dot(velocity, forward);
		float sideSpeed = Vector3.Dot(velocity, right);
		float upSpeed = Vector3.Dot(velocity, up);

		float accel;
		float steer;
		float brake;
		float handbrake;
		if (isAI) {
			accel = Mathf.Clamp(AI_ACCEL, -1f, 1f);
			steer = Mathf.Clamp(AI_STEER, -1f, 1f);
			brake = Mathf.Clamp(AI_BRAKE, 0f, 1f);
			handbrake = Mathf.Clamp(AI_HANDBRAKE, 0f, 1f);
			isForwardDown = accel > 0f;
		} else {
			// Backward brakes while the bike rolls forward, and drives it in reverse once it has stopped.
			accel = isForwardDown ? 1f : 0f;
			brake = 0f;
			if (backwardDown && !isForwardDown) {
				if (forwardSpeed > 0.5f) {
					brake = 1f;
				} else {
					currentGear = 0;
					accel = 1f;
				}
			} else if (isForwardDown && currentGear == 0) {
				currentGear = 1;
			}
			steer = (rightDown ? 1f : 0f) - (leftDown ? 1f : 0f);
			handbrake = handbrakeDown ? 1f : 0f;
		}

		// Gear 0 drives backwards; forward gears shift with the speed.
		bool reverse = currentGear <= 0;
		if (!reverse) {
			int gears = Math.Max(1, s.gears);
			float band = s.maxSpeed > 0f ? s.maxSpeed / gears : 1f;
			currentGear = Math.Min(gears, 1 + (int)(Math.Max(0f, forwardSpeed) / band));
		} else {
			currentGear = 0;
		}

		float throttle = reverse ? -accel : accel;
		if (throttle != 0f) {
			float target = throttle * (throttle > 0f ? s.maxSpeed : s.maxReverseSpeed);
			float rate = Math.Abs(throttle) * Math.Max(0f, s.bikePower) / mass;
			forwardSpeed = EVP.VehicleController.MoveTowards(forwardSpeed, target, rate * dt);
		} else if (brake <= 0f && handbrake <= 0f) {
			forwardSpeed = EVP.VehicleController.MoveTowards(forwardSpeed, 0f, Math.Max(0f, s.rollingDeceleration) * dt);
		}
		float brakeAmount = Math.Max(brake, handbrake);
		if (brakeAmount > 0f) {
			forwardSpeed = EVP.VehicleController.MoveTowards(forwardSpeed, 0f, brakeAmount * Math.Max(0f, s.brakePower) / mass * dt);
		}
		sideSpeed = EVP.VehicleController.MoveTowards(sideSpeed, 0f, Math.Max(0f, s.grip) * Gravity * dt);

		float slip = Math.Max(Math.Abs(sideSpeed), handbrake * Math.Abs(forwardSpeed));
		skidValue = skidReferenceSpeed > 0f ? slip / skidReferenceSpeed : 0f;

		rb.velocity = forward * forwardSpeed + right * sideSpeed + up * upSpeed;

		float angle = steer * s.maxSteerAngle;
		float yawRate = forwardSpeed * (float)Math.Tan(angle * Mathf.Deg2Rad) / Wheelbase(s);
		Vector3 angular = rb.angularVelocity;
		rb.angularVelocity = angular - up * Vector3.Dot(angular, up) + up * yawRate;
	}

	float Wheelbase(BikeSetting s) {
		BikeWheelsInner w = bikeWheels != null ? bikeWheels.wheels : null;
		if (w != null && w.wheelFront != null && w.wheelBack != null) {
			float d = transform.InverseTransformPoint(w.wheelFront.position).z - transform.InverseTransformPoint(w.wheelBack.position).z;
			if (Math.Abs(d) > 0.1f) {
				return Math.Abs(d);
			}
		}
		return s.wheelbase > 0.1f ? s.wheelbase : 1.5f;
	}
}
