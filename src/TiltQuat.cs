using UnityEngine;

public class TiltQuat : MonoBehaviour {

	public static TiltQuat self;

	public float xPos;
	public float weightedXPos;
	public float smoothing = 10f;

	void Awake() {
		self = this;
	}

	void Update() {
		xPos = Input.acceleration.x;
		// Full steering lock at about 42, 30 or 24 degrees of tilt for sensitivity 0, 1 or 2.
		float weight = 1.5f + SetSensitivity.sensitivity * 0.5f;
		weightedXPos = Mathf.Lerp(weightedXPos, Mathf.Clamp(xPos * weight, -1f, 1f), Time.unscaledDeltaTime * smoothing);
	}
}
