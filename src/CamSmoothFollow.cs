/*
 * Drives a chase camera behind the player's vehicle. FixedUpdate moves the camera's rigidbody
 * toward a point behind the vehicle body (doChase) and turns it toward the target (doTracking).
 * LateUpdate counts down the pause timer, takes any queued target and eases the field of view with
 * speed. The static flags chaseSwitch and trackingSwitch gate those two halves; switchFor and
 * doIntro pause them for a set time, and LateUpdate turns both back on when the timer runs out.
 * Static methods reach the instance through self and _thisTransform, which must already be set by
 * Awake or Start.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Camera))]
public class CamSmoothFollow : MonoBehaviour {

	/// <summary>
	/// trackingSwitch gates doTracking through isTracking; chaseSwitch gates doChase through
	/// isFollowing.
	/// </summary>
	public static bool trackingSwitch=true;
	public static bool chaseSwitch=true;
	public static bool allowOrbit = true;
	public static bool doFixedCam=false;
	/// <summary>
	/// Seconds left on a pause, with -1 meaning idle. The countdown runs down to -1, not 0, so
	/// switchFor(2.88f) pauses for about 3.88 seconds.
	/// </summary>
	public static float switchCounter = -1;

	public float rotationDamping;
	public static Transform _nextCenterOfMass=null;

	public static Transform nextCenterOfMass{
		get{return _nextCenterOfMass;}
		set {_nextCenterOfMass = value;}
	}

	static public void switchFor(float inSwitchVal){
		// A pause already running is not extended, because chaseSwitch is already false.
		if (chaseSwitch) {
			chaseSwitch = false;
			switchCounter = inSwitchVal;
		}
	}

	/// <summary>
	/// Resets the orbit, starts a 2.88 second pause with both switches off, and snaps the camera to
	/// posObject's pose. It needs self and _thisTransform to be set first.
	/// </summary>
	static public void doIntro(GameObject posObject, GameObject lookObject){

		orbitOffset = 0;
		self.orbitOffsetTarg = 0;
		switchFor (2.88f);
		chaseSwitch = false;
		trackingSwitch = false;

		_thisTransform.position = posObject.transform.position;
		_thisTransform.rotation = posObject.transform.rotation;
		  
	}

	static bool newTargetFlag = false;

	static public void setNewTargetFlag(){
		newTargetFlag = true;
	}
	/// <summary>
	/// Takes the queued transform and clears the queue. Assigning target raises newTargetFlag.
	/// Setting switchCounter to 0 leaves about one second of countdown, and while that runs the
	/// repositioning snap in FixedUpdate is skipped.
	/// </summary>
	public void checkForNewTarget(){
		if (_nextCenterOfMass != null) {
			target = _nextCenterOfMass;
			_nextCenterOfMass = null;
			chaseSwitch = true;
			trackingSwitch = true;
			switchCounter = 0;
		}
	}
	public Transform _target;
	public Transform target{
		get{ return _target;}
		// Raising the flag asks FixedUpdate to snap the camera behind the new target.
		set{ _target = value; newTargetFlag = true;}
	}
	public Transform fixedCamPosTarget;
	public static CamSmoothFollow self;

	public static Vector3 startPos;
	public static Vector3 startAngle;

	private static float targX;
	private static float targY;
	private static float targZ;
	private static float followX;
	private static float followY;
	private static float followZ;

	public float distance = 10.0f;
	[HideInInspector]
	public float height = 5.0f;
	public float m_TrackingLerpFactor = 1.0f;
	public float m_vectorLerp = 2.8f;

	public float m_cheeseFactor = 40f;
	public float m_camChaseHeight = 1.4444f;
	public float m_camLookheight = 1.4444f;
	public float m_camAdditionalHeight;

	private float lerpYaw;
	private float lerpPitch;

	public Camera myCamera;

	public float m_defaultFOV = 54.4f;
	public float m_FOVSpeed = 0.28f;
	public float m_CarspeedFOVMul = 80f;
	public float m_FOVThreshhold = 0.18f;

	public static Transform _thisTransform;
	public static Rigidbody _thisRigidBody;

	public void updateDistances(){
		distance = getChaseDistance ();
		m_camChaseHeight = getChaseHeight ();
		m_camLookheight = getLookHeight ();
	}

	/// <summary>
	/// A vehicle value of -1 means unset, so the inspector distance is used. For example, a
	/// regularChaseDistance of 5 gives 6.
	/// </summary>
	public float getChaseDistance(){
		if (Motorcycle_Controller.playerCar != null) {
			if (Motorcycle_Controller.playerCar.regularChaseDistance != -1) {
				return Motorcycle_Controller.playerCar.regularChaseDistance * 1.2f;
			}
		}
		return distance;
	}
	/// <summary>
	/// m_camAdditionalHeight is added in both branches, here and in getLookHeight.
	/// </summary>
	public float getChaseHeight(){
		if (Motorcycle_Controller.playerCar != null) {
			if (Motorcycle_Controller.playerCar.regularChaseHeight != -1) {
				return Motorcycle_Controller.playerCar.regularChaseHeight + m_camAdditionalHeight;
			}
		}
		return m_camChaseHeight + m_camAdditionalHeight;
	}
	public float getLookHeight(){
		if (Motorcycle_Controller.playerCar != null) {
			if (Motorcycle_Controller.playerCar.regularLookHeight != -1) {
				return Motorcycle_Controller.playerCar.regularLookHeight + m_camAdditionalHeight;
			}
		}
		return m_camLookheight + m_camAdditionalHeight;
	}
	void Awake(){
		// The first instance to wake keeps self, but Start then sets self unconditionally. Each
		// Awake overwrites the shared transform and rigidbody.
		if (self == null) {
			self = this;
		}
		_thisTransform = transform;
		_thisRigidBody = GetComponent<Rigidbody>();
		myCamera = GetComponent<Camera> ();
		 
	}
	static public void cleanup(){
		if (self != null) {
			self = null;
		}
	}

	public bool isTracking(){
		return ( target != null) && GameManager.playerInGame && trackingSwitch;
	}
	public bool isFollowing(){
		return ( target != null) && GameManager.playerInGame && chaseSwitch;
	}

	bool mouseDown;
	bool lastMouseDown;

	float lastX;
	float drag_lifted_countdown = -1;
	public float autoRotateyThingie;

	float orbitHeightTarg;
	public float orbitHeight;

	static float driftDirtTimer = 0;
	static float driftRoadTimer = 0;

	float upsidedowntarg;
	float upsidedownval;

	public float tiltLerpTarg;
	public float tiltLerpActual;

	public float orbitOffsetTarg;
	public static float orbitOffset=0;
	public static float orbitAutoResetCountdown = -1;
	public static bool autoResetCam=false;

	public static Rigidbody rigidBodyOverride=null;


	// Use this for initialization
	void Start () {
		// Needs a Rigidbody on this object, because _thisRigidBody comes from Awake.
		startPos = _thisRigidBody.position;
		startAngle = _thisRigidBody.rotation.eulerAngles;
		self = this;
		stuckInWater = false;
	}

	void LateUpdate () {

		// With no player vehicle, only garage orbit input is processed.
		if (Motorcycle_Controller.playerCar == null) {
			if (GameManager.playerInGarage) {
				checkOrbit ();
			}

			return;
		}

		if (!trackingSwitch && switchCounter>-1) {
			// While tracking is paused, the camera drifts left at 0.4 units per second.
			transform.position += _thisTransform.right*0.4f*-Time.deltaTime;
		}

		checkForNewTarget ();

		if (switchCounter > -1) {
			switchCounter -= Time.deltaTime;
			if (switchCounter <= -1) {
				switchCounter = -1;
				chaseSwitch = true;
				trackingSwitch = true;
			}
		}

		// The speed-based block below still runs in the same frame and replaces this field of
		// view.
		if (doFixedCam && fixedCamPosTarget!=null) {
			_thisTransform.position = fixedCamPosTarget.transform.position;
			_thisTransform.rotation = fixedCamPosTarget.transform.rotation;
			myCamera.fieldOfView = m_defaultFOV;
		}

		if (Motorcycle_Controller.playerCar != null) {
			float fovBoost = 0;
			if (GameManager.playerInGame) {
				// Speed widens the view only at or above the threshold. For example, speed 0.5
				// times 80 gives a boost of 40 and a target of 94.4.
				if (Motorcycle_Controller.playerCar.speedPercentClamped >= m_FOVThreshhold) {
					fovBoost = Mathf.Abs(Motorcycle_Controller.playerCar.speedPercentClamped)*m_CarspeedFOVMul;
				}
			}
			if (!Motorcycle_Controller.playerCar.boosting && Motorcycle_Controller.playerCar.isAllGrounded) {
				timeSinceBoost += Time.deltaTime;
				// After 3.2 seconds grounded without boosting, the target drops by 60 (54.4 - 60 =
				// -5.6), so the view eases down to the clamp floor of 50.
				if (timeSinceBoost > 3.2f) {
					fovBoost -= 60f;
				}
			} else {
				timeSinceBoost = 0;
			}

			float fov = myCamera.fieldOfView;
			float targetFov = m_defaultFOV+fovBoost;
			// Exponential easing: each frame closes m_FOVSpeed times deltaTime of the gap.
			fov += (targetFov - myCamera.fieldOfView) * Time.deltaTime * m_FOVSpeed;

			myCamera.fieldOfView = Mathf.Clamp(fov,50,144);
		} else {
			myCamera.fieldOfView = m_defaultFOV;
		}

	}
	public float timeSinceBoost;

	public void dropFOV(){
		myCamera.fieldOfView = m_defaultFOV;
	}

	public float shakeVectorSize=1f;

	void FixedUpdate () {
		// Shake is updated even when there is no target.
		updateShakeVector ();
		if (target == null)
			return;

		if (Motorcycle_Controller.playerCar != null && Motorcycle_Controller.playerCar.drifting) {
			// A sideways vector scaled by steering input. driftyActual eases toward it at 2 per
			// second and then shifts the look point (times 2) and the chase offset (times -0.5).
			driftyTarg = target.transform.right * Motorcycle_Controller.playerCar.cachedInSteer;
		} else {
			driftyTarg = Vector3.zero;
		}
		driftyActual += (driftyTarg - driftyActual) * Time.deltaTime * 2f;

		if (isFollowing ()) {

			bool inHoop = Motorcycle_Controller.playerCar._in_hoop;
			if (!inHoop) {
				doChase ();
			}
		}
		if (isTracking ()) {
			if (allowOrbit) {
				checkOrbit ();
			}
			doTracking ();
		}

		// Snaps the camera 2.4 chase distances behind the target, raised by the chase height. The
		// flag is cleared every step whether or not the snap happened.
		if (newTargetFlag && switchCounter<=-1) {
			updateDistances ();
			transform.position = target.transform.position - target.transform.forward * distance * 2.4f;
			transform.position += Vector3.up * m_camChaseHeight;
			transform.LookAt (target);
		}
		newTargetFlag = false;

	}

	float defaultOrbit {
		get {
			if (GameManager.playerInGarage && Landenex_Purchase.self!=null) {
				return Landenex_Purchase.self.defaultOrbit;
			}
			return 0;
		}
	}

	public void checkOrbit () {
		// In the garage, only presses between 20% and 98% of the screen height count. Elsewhere
		// both bounds are twice the screen height, so any on-screen pointer is below the lower
		// bound and mouseDown is cleared.
		mouseDown = Input.GetMouseButton (0);
		float screenThreshholdUp = GameManager.playerInGarage? 0.98f : 2f;
		float screenThreshholdDown = GameManager.playerInGarage? 0.2f : 2f;
		if (Input.mousePosition.y < Screen.height*screenThreshholdDown || Input.mousePosition.y > Screen.height*screenThreshholdUp) {
			mouseDown = false;
		}

		if (!mouseDown) {
			if (drag_lifted_countdown > -1) {
				drag_lifted_countdown -= Time.unscaledDeltaTime;
				if (drag_lifted_countdown <= -1) {
					drag_lifted_countdown = -1;
				}
			}
		}

		// After a drag, the 1.48 second countdown runs on unscaled time until it passes -1 (about
		// 2.48 seconds). The orbit target then returns to defaultOrbit.
		if (orbitOffsetTarg != 0 && orbitAutoResetCountdown>-1 && !mouseDown) {
			orbitAutoResetCountdown -= Time.unscaledDeltaTime;
			if (orbitAutoResetCountdown <= -1) {
				orbitAutoResetCountdown = -1;
				orbitOffsetTarg = defaultOrbit;
				autoRotateyThingie = 0;
			}
		}
		// In the garage with no pending reset, the orbit auto-rotates one degree per unscaled
		// second, wrapped to the range 0 to 360.
		bool rotateyThingie = (orbitAutoResetCountdown==-1) && GameManager.playerInGarage && (orbitAutoResetCountdown==-1);
		if (rotateyThingie) {
			autoRotateyThingie += Time.unscaledDeltaTime;
			autoRotateyThingie = fixOrbit(autoRotateyThingie);

			orbitOffsetTarg = autoRotateyThingie + defaultOrbit;
		} else {
			orbitHeight = 0;
			orbitHeightTarg = 0;
		}


		if (mouseDown && lastMouseDown) {
			float delta = Input.mousePosition.x - lastX;
			// Moves under 4 pixels per frame are ignored. Otherwise each pixel turns the orbit by
			// -0.5 degrees, so a 20 pixel drag to the right gives -10.
			if (Mathf.Abs (delta) > 4) {
				orbitOffsetTarg += delta * -0.5f;
				orbitAutoResetCountdown = 1.48f;
				drag_lifted_countdown = 1.48f;
			}
		}
		if (mouseDown) {
			lastX = Input.mousePosition.x;

		}

		orbitOffset += (orbitOffsetTarg - orbitOffset) * Time.deltaTime * 0.44f;
		orbitHeight += (orbitHeightTarg - orbitHeight) * Time.deltaTime * 0.1f;
		lastMouseDown = mouseDown;
	}

	public void doTracking (bool instant=false) {
		Vector3 relativePos = GetComponent<Rigidbody> ().position;
		Vector3 targetPos = target.GetComponent <Rigidbody> ().position + Vector3.up * m_camLookheight;
		targetPos += driftyActual * 2;

		Vector3 dif = relativePos - targetPos;

		// atan2 of the horizontal offset, negated and shifted by -90 degrees. For a camera
		// straight behind on -z, dif is (0,0,-d), atan2 gives -90, and the yaw becomes 0, facing
		// +z.
		float yaw = Mathf.Atan2(dif.z,dif.x) * Mathf.Rad2Deg * -1- 90;
		float pitch = Mathf.Atan2(dif.y, dif.magnitude) * 180.0f / Mathf.PI ;

		// Upside down inside a gravity zone, the roll target is 180. It is eased at a tenth of the
		// tracking factor.
		if(Motorcycle_Controller.playerCar!=null && Motorcycle_Controller.playerCar._in_gravity && Motorcycle_Controller.playerCar._thisTransform.up.y < -0.1f){
			upsidedowntarg = 180;
		} else {
			upsidedowntarg = 0;
		}

		// Unwraps yaw so it is within 180 degrees of lerpYaw, so easing takes the short way round.
		if (yaw - lerpYaw > 180)
		{
			yaw -= 360f;
		}
		if (yaw - lerpYaw < -180)
		{
			yaw += 360f;
		}

		lerpYaw   += (yaw   - lerpYaw  )  * m_TrackingLerpFactor;
		lerpPitch += (pitch - lerpPitch)  * m_TrackingLerpFactor;

		upsidedownval += (upsidedowntarg - upsidedownval)  * m_TrackingLerpFactor * 0.1f;
			
		lerpYaw = yaw;

		float roll = 0;

		roll += upsidedownval;
		//TILT
		if(CarMain.accelerometerControls &&TiltQuat.self!=null && RaceManager.midRace && trackingSwitch){
			// Accelerometer tilt of up to 35 degrees per unit of weightedXPos, eased at 4 per
			// second and subtracted from the roll.
			tiltLerpTarg =  TiltQuat.self.weightedXPos * 35f;
			tiltLerpActual += (tiltLerpTarg - tiltLerpActual) * Time.deltaTime * 4f;
		} else {
			tiltLerpTarg =  0f;
			tiltLerpActual = 0;
		}

		roll -= tiltLerpActual;
		if (instant) {
			_thisRigidBody.MoveRotation(Quaternion.Euler (new Vector3 (yaw, pitch, roll)));
		} else {
			_thisRigidBody.MoveRotation(Quaternion.Euler (new Vector3 (lerpPitch, lerpYaw, roll)));
		}
		if (instant) {
			transform.LookAt(target);
		}
	}
	/// <summary>
	/// Maps an angle into the range -180 to 180. For example, 370 becomes 10, and 200 becomes -160.
	/// </summary>
	static public float fixAngle(float inAngle){
		while (inAngle > 360) {
			inAngle -=360;
		}
		while (inAngle< 0) {
			inAngle +=360;
		}
		if (inAngle > 180) {
			inAngle -= 360;
		}
		return inAngle;
	}
	/// <summary>
	/// Wraps into the range 0 to 360 without the signed shift; 360 itself stays 360.
	/// </summary>
	static public float fixOrbit(float inAngle){
		while (inAngle > 360) {
			inAngle -=360;
		}
		while (inAngle< 0) {
			inAngle +=360;
		}
		return inAngle;
	}

	float overrideChaseDistance(){
		// Always returns distance. Its side effect is the reversing orbit: the orbit target
		// becomes 180 while reversing and returns to 0 once reversing ends.
		if (GameManager.playerInGame) {
			if (Motorcycle_Controller.playerCar.isReversing) {
				orbitOffsetTarg = 180;
				returnCameraAfterReversing = true;
				return distance;
			} else if(returnCameraAfterReversing){

				returnCameraAfterReversing = false;
				orbitOffsetTarg =0;
			}
			return distance;
		}
		return distance;
	}
	bool returnCameraAfterReversing=false;
	static bool carLastGrounded = false;
	public static bool stuckInWater= false;
	Vector3 driftyTarg = Vector3.zero;
	Vector3 driftyActual = Vector3.zero;
	Vector3 lastRelativeVector=Vector3.zero;

	public void doChase(bool instant=false){
		if (Motorcycle_Controller.playerCar != null && Motorcycle_Controller.playerCar.body != null) {
			float chaseDistance = overrideChaseDistance ();
			Rigidbody body = Motorcycle_Controller.playerCar.body;
			if (rigidBodyOverride != null) {
				body = rigidBodyOverride;
			}
			Vector3 relativeVector = body.velocity * -1;
			relativeVector = body.transform.forward * -1;
			bool bottomZoom = false;
			bool topZoom = false;
			bool sideZoom = false;

			float relativeX = body.transform.forward.x;
			float relativeY = body.transform.forward.y;

			// 2|y| > |x|+|y| reduces to |y| > |x|, so the forward direction must be more vertical
			// than sideways as well as over 0.5.
			bool nearlyVertical = Motorcycle_Controller.playerCar.isGrounded && Mathf.Abs (relativeY) > 0.5f && Mathf.Abs(relativeY + relativeY) > Mathf.Abs(relativeX) + Mathf.Abs(relativeY);
			bool upsideDown = (Motorcycle_Controller.playerCar._in_gravity && Motorcycle_Controller.playerCar._thisTransform.up.y < -0.1f);
			// Upside down, the camera sits toward the body's up and behind it. Below it is scaled
			// by one distance and lowered by the chase height.
			if (upsideDown && !returnCameraAfterReversing) {
				bottomZoom = true;
				relativeVector = body.transform.up * 2f + body.transform.forward*-1;
				orbitOffsetTarg = 0;
				returnCameraAfterReversing = false;
			} else if(nearlyVertical  && !returnCameraAfterReversing){
				// Steeper than 0.94 uses topZoom at three times the distance; otherwise sideZoom
				// at twice the distance.
				if (Mathf.Abs (relativeY) > 0.94f) {
					
					topZoom = true;
					relativeVector = body.transform.up + body.transform.forward*-1;
				} else {
					sideZoom = true;
					relativeVector = body.transform.up*0.2f + body.transform.forward*-0.8f;
				}
				relativeVector.Normalize ();
				orbitOffsetTarg = 0;
				returnCameraAfterReversing = false;
			} else if (returnCameraAfterReversing) {
				relativeVector.Scale(new Vector3( 1,1, 1));
				relativeVector.Normalize ();
			}
			else {
				// The normal case flattens the backward direction to horizontal before
				// normalizing.
				relativeVector.Scale(new Vector3( 1,0, 1));
				relativeVector.Normalize ();
			}
			relativeVector += driftyActual * -0.5f;

			if (bottomZoom) {
				relativeVector *= chaseDistance*1f;
				relativeVector -= Vector3.up * m_camChaseHeight*1f;
			} else if(sideZoom){
				relativeVector *= chaseDistance*2f;
			} else if(topZoom){
				relativeVector *= chaseDistance*3;
			} else if (returnCameraAfterReversing) {
				// The negative factor flips the backward unit vector, which places the camera 1.4
				// distances ahead of the body while reversing.
				relativeVector *= -chaseDistance*1.4f;

				relativeVector += Vector3.up * m_camChaseHeight;
			}
			else {
				relativeVector *= chaseDistance;

				relativeVector += Vector3.up * m_camChaseHeight;
			}
			relativeVector += Vector3.up * orbitHeight;

			// Smooths the offset. With 2.8 and a 0.02 second step, it closes 5.6% of the change
			// per step.
			relativeVector = Vector3.Lerp (lastRelativeVector, relativeVector, m_vectorLerp * Time.deltaTime);
			lastRelativeVector = relativeVector;
			Vector3 targCenter = body.position + relativeVector;

			float multiVal = 1;
			if (Motorcycle_Controller.playerCar != null) {
					// Speed raises the follow rate. For example, speed 0.5 gives 1 + 40*0.5 = 21,
					// which times a 0.02 second step closes 42% of the gap.
					float speed = Mathf.Abs(Motorcycle_Controller.playerCar.speedPercentClampedAbs);
					multiVal += m_cheeseFactor * speed;
			}
			if (instant) {
				_thisRigidBody.MovePosition (body.position + relativeVector);
			} else {
				Vector3 finalPos = (targCenter - _thisRigidBody.position) * multiVal * Time.deltaTime;
				finalPos += _thisRigidBody.position;
				// In water, the camera may rise but not descend.
				if(stuckInWater){
					if (finalPos.y < _thisRigidBody.position.y) {
						finalPos.y = _thisRigidBody.position.y;
					}
				}
				if (!GameManager.liteMode) {
					finalPos += _thisTransform.right * actualShakeVector.x;
					finalPos += _thisTransform.up * actualShakeVector.y;
				}
				_thisRigidBody.MovePosition (finalPos);
			}
		}

	}

	public float shakeLerpSpeed = 1f;
	private static float shakeEndTime=0;

	public float shakeUpdateTime = 0.44f;

	private static float totalShakingTime=0;

	/// <summary>
	/// Shakes only mid-race while grounded. Each shakeUpdateTime of continuous shaking picks a new
	/// random target, and a target picked when only the timeSinceBoost rule fired is cut to a
	/// tenth.
	/// </summary>
	public UnityEngine.Vector3 updateShakeVector(){

		if(Motorcycle_Controller.playerCar!=null && RaceManager.midRace && Motorcycle_Controller.playerCar.isGrounded){
			bool isBoosting=false;

			isShaking = false;
			if(Motorcycle_Controller.playerCar.drifting){
				isShaking = true;
			}
			if(Motorcycle_Controller.playerCar.boostLevel==2){
				isShaking = true;
			}
			if(Motorcycle_Controller.playerCar.timeOnGround < 0.5f && Motorcycle_Controller.playerCar.lastTimeOffGround > 1.4f){

				isShaking = true;
			}
			if (Motorcycle_Controller.playerCar.competitor.doingCinematic) {
				isShaking=true;
			}
			if (timeSinceBoost > 2.6f && !isShaking) {
				isBoosting = true;
				isShaking = true;
			}
			if (RaceManager.doingTutorialEffect) {
				isShaking = false;
			}
			if(isShaking){
				totalShakingTime += Time.fixedDeltaTime;
				if(totalShakingTime>shakeUpdateTime){
					totalShakingTime = 0;
					targetShakeVector = createShakevector();
					if(isBoosting){
						targetShakeVector*=0.1f;
					}
				}
			}

		} else {
			targetShakeVector = Vector3.zero;
			totalShakingTime = 0;
		}
		// With shakeLerpSpeed at 1, the actual shake jumps straight to the target.
		actualShakeVector += ((targetShakeVector - actualShakeVector)* shakeLerpSpeed);
		return actualShakeVector;
	}

	private static bool _isShakeing=false;
	private static bool isShaking{
		get { return _isShakeing;}
		// When shaking starts, the timer resets and a target is picked at once. When shaking
		// stops, only the timer resets.
		set {
			if (value && !_isShakeing) {
				totalShakingTime = 0;
				targetShakeVector = createShakevector();
			}
			if (!value && _isShakeing) {
				totalShakingTime = 0;
			}

			_isShakeing = value;
		}
	}

	private static UnityEngine.Vector3 targetShakeVector = UnityEngine.Vector3.zero;
	private static UnityEngine.Vector3 actualShakeVector = UnityEngine.Vector3.zero;
	/// <summary>
	/// Each component is between -0.5 and 0.5, scaled by shakeVectorSize. Returns zero when there
	/// is no instance.
	/// </summary>
	private static UnityEngine.Vector3 createShakevector(){
		if (self != null) {
			return new Vector3 (UnityEngine.Random.Range (-0.5f, 0.5f), UnityEngine.Random.Range (-0.5f, 0.5f), UnityEngine.Random.Range (-0.5f, 0.5f))*self.shakeVectorSize;
		}
		return UnityEngine.Vector3.zero;
	}
}
