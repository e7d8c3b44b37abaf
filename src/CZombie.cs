/*
 * Runs a zombie that turns toward the last recorded player position, probes the ground with three
 * wheel colliders, walks when in range and the step ahead is low enough, and attacks when close or
 * when something touches its front probe. Tick does this each fixed step: it samples grounding
 * every 0.2 s, sets walking and attacking flags, moves the body, changes animation no more than
 * once per 0.8 s and periodically strikes whatever is in front. A hard collision is handed to the
 * linked CollectyCoin, which may call setKnockout. setKnockout strips the physics and wheel
 * components and disables the script, after which Tick returns early and stateChanged decides what
 * happens when the zombie reappears.
 */
using UnityEngine;

public class CZombie : CObject
{
	public float turnSpeed = 42;

	private bool isWalking;
	private bool lastWalking;

	private bool isAttacking;
	private bool lastAttacking;

	private float groundTimer;
	private bool onGround;
	private bool inSweetSpot;
	private bool inAttackSpot;
	private bool bangingShit;
	public CollectyCoin triggerObject;
	public GameObject bangObject;

	/// <summary>
	/// Distance ahead of the body at which Tick samples the point checked against the four bound
	/// values.
	/// </summary>
	private float scanDistance = 0.2f;

	/// <summary>
	/// Both limits are squared, 40 and 1.4 units, so they compare directly with the squared
	/// horizontal distance Tick computes without a square root.
	/// </summary>
	public float _maxDistance = 40.0f * 40.0f;
	public float _minDistance = 1.4f * 1.4f;
	/// <summary>
	/// Largest height gap between the projected wheel hit and the current ground height that still
	/// counts as a walkable step.
	/// </summary>
	public float _maxStep = 0.2f;
	public float _walkSpeed = 2;
	private string anim = "idle";

	/// <summary>
	/// Set to -1 at each 0.2 s sample and overwritten only when wheel_down reports ground.
	/// </summary>
	private float lastGroundY = -1;

	private float stateChangeTimer;

	public bool knockingOut;
	public bool isKnockedOut;

	/// <summary>
	/// Start offset of the downward ray in placeOnGround; Tick sets it to 0.4 up, and an ungrounded
	/// zombie is lowered by this same amount.
	/// </summary>
	private Vector3 scanHeight = Vector3.up;

	/// <summary>
	/// Starts at 0.5 against a limit of 1.16, so the first strike lands after about 0.66 s of
	/// attacking and later ones every 1.16 s.
	/// </summary>
	public float applyForceTimer = 0.5f;
	public float applyForceMax = 1.16f;
	public Vector3 bangPoint = Vector3.zero;

	/// <summary>
	/// Once true, idealGroundPosition stops following the transform while airborne and keeps the
	/// last grounded spot.
	/// </summary>
	private bool gotIdealGroundPosition;

	private bool firstFrame = true;

	/// <summary>
	/// Used only as probes through isGrounded and GetGroundHit: wheel_down for the ground below,
	/// wheel_proj for the step ahead (enabled only in range), wheel_forwards for contact in front.
	/// </summary>
	public WheelCollider wheel_down;
	public WheelCollider wheel_proj;
	public WheelCollider wheel_forwards;

	/// <summary>
	/// With doAnimation the zombie snaps to idealGroundPosition and plays the clip from the start
	/// (knockingOut); without it, it is raycast onto the ground, tilted to the surface and
	/// cross-faded (isKnockedOut). Both record KOTime, which stateChanged compares with a 4 s
	/// window.
	/// </summary>
	public void setKnockout(bool doAnimation = false)
	{
		if(doAnimation)
		{
			_thisTransform.position = idealGroundPosition;
			GetComponent<Animation>().Play("Hit_Win");
			name += "_knockingout";
			this.knockingOut = true;
			KOTime = Time.time;
		}
		else
		{
			this.placeOnGround(true);
			if(GetComponent<Animation>() != null)
			{
				GetComponent<Animation>().CrossFade("Hit_Win", 0.5f);
			}
			name += "_knockedout";
			this.isKnockedOut = true;
			KOTime = Time.time;
		}

		// Destroy takes effect at the end of the frame, so the trigger setting governs the
		// collider until then.
		if(GetComponent<Collider>())
			GetComponent<Collider>().isTrigger = true;

		if(wheel_down)
			Destroy(wheel_down);
		if(wheel_proj)
			Destroy(wheel_proj);
		if(wheel_forwards)
			Destroy(wheel_forwards);

		// Because Destroy is deferred, these references still test true after the components were
		// queued above, so their GameObjects are queued too.
		if(wheel_down)
			Destroy(wheel_down.gameObject);
		if(wheel_proj)
			Destroy(wheel_proj.gameObject);
		if(wheel_forwards)
			Destroy(wheel_forwards.gameObject);

		Destroy(GetComponent<Collider>());
		Destroy(GetComponent<Rigidbody>());
		
		this.enabled = false;
	}

	/// <summary>
	/// Casts down up to 24 units from scanHeight above the position against the bases,
	/// ground_terrain and Default layers and snaps onto the hit; if nothing is hit the zombie does
	/// not move.
	/// </summary>
	public void placeOnGround(bool doNormals = false)
	{
		int layer_mask = 1 << LayerMask.NameToLayer("bases") | 1 << LayerMask.NameToLayer("ground_terrain") | 1 << LayerMask.NameToLayer("Default");
		RaycastHit hit;
		hit = new RaycastHit();
		Ray ray = new Ray(transform.position + scanHeight, Vector3.down);
		if(Physics.Raycast(ray, out hit, 24.0f, layer_mask))
		{
			transform.position = hit.point;

			if(doNormals)
			{
				transform.up = hit.normal;
				// The integer overload of Random.Range excludes the maximum, so the extra yaw is a
				// whole number from -40 to 39 degrees.
				transform.localEulerAngles += Vector3.up * Random.Range(-40, 40);
			}
		}
	}

	public Material[] materialList;

	public override void Start()
	{
		base.Start();
		SkinnedMeshRenderer r = GetComponentInChildren<SkinnedMeshRenderer>();
		if(r != null)
		{
			// The integer Random.Range excludes its maximum: a list of 5 materials yields indices
			// 0 to 2. Groups 1 and 3 override this with materials 3 and 4 and a scale of 1.8.
			int m = Random.Range(0, materialList.Length-2);
			if(myGroup == 1)
			{
				m=3;
				transform.localScale = Vector3.one * 1.8f;
			}
			if(myGroup == 3)
			{
				m=4;
				transform.localScale = Vector3.one * 1.8f;
			}
			r.sharedMaterial = materialList[m];
		}
	}

	public int myGroup;

	/// <summary>
	/// True within 10 units horizontally of the last player position (100 is the squared radius)
	/// and false beyond 80. In between it is true only when the direction from the camera to the
	/// zombie has a dot product of at least 0.8 with the camera forward. A missing transform counts
	/// as true.
	/// </summary>
	protected override bool secondaryCheck()
	{
		if(_thisTransform == null)
			return true;

		if(new Vector2(CObject.lastPlayerX - _thisTransform.position.x, CObject.lastPlayerZ - _thisTransform.position.z).sqrMagnitude < 100.0f)
		{
			return true;
		}

		float maxD = 80.0f * 80.0f;

		if(new Vector2(CObject.lastPlayerX - _thisTransform.position.x, CObject.lastPlayerZ - _thisTransform.position.z).sqrMagnitude > maxD)
		{
			return false;
		}

		float facingDot = Vector3.Dot(CamEffects.currentCamera.transform.forward, (_thisTransform.position - CamEffects.currentCamera.transform.position).normalized);
		
		if (facingDot < 0.8)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Enables or disables both the script and the GameObject. On reactivation, a knockout older
	/// than 4 s is handed to the coin to respawn, or, without a coin, the renderer is hidden; a
	/// newer knockout holds the final animation frame.
	/// </summary>
	public override void stateChanged(bool currVal)
	{
		base.stateChanged(currVal);
		this.enabled = currVal;
		gameObject.SetActive(currVal);
		if(currVal == true)
		{
			if(knockingOut || isKnockedOut)
			{
				if(KOTime > -1.0f && Time.time > KOTime + 4.0f)
				{
					if(triggerObject != null)
					{
						triggerObject.despawnRespawn();
					}
					else
					{
						GetComponent<Renderer>().enabled = false;
						if(_body == null)
							Destroy(this);
					}
				}
				else
				{
					if(GetComponent<Animation>())
						GetComponent<Animation>().Play("Last_Frame");
				}
			}
		}
	}

	private float KOTime = -1.0f;

	public Vector3 idealGroundPosition = Vector3.zero;

	public override void Tick()
	{
		base.Tick();

		if(firstFrame)
		{
			firstFrame = false;
			// Snaps to the ground once on the first Tick, before any wheel sampling has happened.
			placeOnGround(false);
		}

		if(knockingOut || isKnockedOut)
			return;
		if(Motorcycle_Controller.playerCar == null)
			return;

		scanHeight = Vector3.up * 0.4f;

		if(!_body.isKinematic)
		{
			// For a dynamic body, each tick keeps 94% of the velocity and 10% of the angular
			// velocity.
			_body.velocity *= 0.94f;
			_body.angularVelocity *= 0.1f;
		}

		float xD2 = CObject.lastPlayerX - _body.position.x;
		float zD2 = CObject.lastPlayerZ - _body.position.z;

		// Atan2(x, z) measures yaw from +z toward +x, the same convention as Unity's Y rotation.
		float angToFace2 = Mathf.Atan2(xD2, zD2);
		angToFace2 *= Mathf.Rad2Deg;

		angToFace2 = fixAngle(angToFace2);

		float angDelt2 = angToFace2 - fixAngle(_thisTransform.localEulerAngles.y);
		angDelt2 = fixAngle(angDelt2);

		// The wrapped gap, from -180 to 180, becomes a rate from -4 to 4. For a target 90 degrees
		// to the right the rate is 2, so with turnSpeed 42 the yaw grows 84 degrees per second of
		// fixed steps and slows as the gap closes.
		angDelt2 /= 180;
		angDelt2 *= 4.0f;

		base.transform.localEulerAngles = new Vector3(0, _thisTransform.localEulerAngles.y + angDelt2*Time.fixedDeltaTime*turnSpeed, 0);

		WheelHit hit;
		hit = new WheelHit();

		groundTimer += Time.fixedDeltaTime;

		// Grounding is sampled every 0.2 s. When not grounded the zombie drops by scanHeight, and
		// below y -4 it returns to its start position.
		if(groundTimer > 0.2f)
		{
			groundTimer = 0;

			lastGroundY = -1;

			if(wheel_down.isGrounded)
			{
				onGround = true;

				wheel_down.GetGroundHit(out hit);

				lastGroundY = hit.point.y;
			}
			else
			{
				onGround = false;

				_thisTransform.position -= scanHeight;

				if(_thisTransform.position.y < -4)
				{
					_thisTransform.position = _startPos;
				}
			}
		}

		// Keeps the last grounded spot at the sampled ground height. Before the first grounding it
		// follows the transform. setKnockout(true) moves the zombie here.
		if(onGround)
		{
			gotIdealGroundPosition = true;
			idealGroundPosition = new Vector3(_thisTransform.position.x, lastGroundY, _thisTransform.position.z);
		}
		else if(!gotIdealGroundPosition)
		{
			idealGroundPosition = _thisTransform.position;
		}

		bool stepAvailable = false;
		bool inFence = false;

		if(onGround)
		{
			float targetY = lastGroundY;

			float zm_y = _body.position.y;
			// Eases toward the ground by twice the step time of the gap each tick: with a step of
			// 0.02 s, a 0.5 gap closes by 0.02.
			zm_y += (targetY - zm_y) * Time.fixedDeltaTime * 2;
			_body.MovePosition(new Vector3(_body.position.x, zm_y, _body.position.z));

			inSweetSpot = false;
			inAttackSpot = false;

			float d2 = (zD2*zD2 + xD2*xD2);

			// In range means farther than 1.4 and nearer than 40 units. At 1.4 or closer it is the
			// attack spot. Beyond 40 neither holds, so the projection wheel is switched off and
			// any front contact is cleared.
			if(d2 > _minDistance && d2 < _maxDistance)
			{
				inSweetSpot = true;
			}

			if(d2 <= _minDistance)
			{
				inAttackSpot = true;
			}

			if(inSweetSpot || inAttackSpot)
			{
				wheel_proj.enabled = true;
				if(wheel_proj.isGrounded)
				{
					wheel_proj.GetGroundHit(out hit);

					float tY = hit.point.y;
					float d = Mathf.Abs(tY - lastGroundY);
					// A step is available when the ground ahead is within 0.2 of the current
					// ground height: 0.15 higher passes, 0.25 does not.
					if(d < _maxStep)
					{
						stepAvailable = true;
					}
				}

				if(wheel_forwards.isGrounded)
				{
					wheel_forwards.GetGroundHit(out hit);

					bangingShit = true;
					bangObject = hit.collider.gameObject;
					bangPoint = hit.point;
				}
				else
				{
					bangingShit = false;
					bangObject = null;
					bangPoint = Vector3.zero;
				}
			}
			else
			{
				bangingShit = false;
				bangObject = null;
				bangPoint = Vector3.zero;
				stepAvailable = false;

				wheel_proj.enabled = false;
			}

			Vector3 pSP = _body.position + base.transform.forward * scanDistance;
			float pSPX = pSP.x;
			float pSPY = pSP.z;

			// True when the sampled point's x or z lies within 1 unit of any of the four bound
			// values.
			inFence = Mathf.Abs(pSPX - lowBoundX) < 1.0f || Mathf.Abs(pSPX - highBoundX) < 1.0f || Mathf.Abs(pSPY - lowBoundY) < 1.0f || Mathf.Abs(pSPY - highBoundY) < 1.0f;
		}
		
		// Attacking wins over walking: being close, touching something in front, or being at a
		// bound while a step is available all make the zombie attack instead of walk.
		isWalking = onGround && inSweetSpot && stepAvailable && !inFence && !bangingShit;
		isAttacking = onGround && (inAttackSpot || bangingShit);

		if(onGround && inSweetSpot && stepAvailable)
		{
			if(inFence || bangingShit)
			{
				isAttacking |= true;
			}
		}

		if(isAttacking)
			isWalking = false;

		if(isWalking)
		{
			_body.position += base.transform.forward * (_walkSpeed * Time.fixedDeltaTime);
		}

		stateChangeTimer += Time.fixedDeltaTime;

		// After 0.8 s a change in walking or attacking picks a new clip and restarts the timer.
		// The last-state flags are refreshed only while the timer is past 0.8 s, so any change
		// during the wait is compared with the state from before it.
		if(stateChangeTimer > 0.8f)
		{
			if(lastWalking != isWalking || isAttacking != lastAttacking)
			{
				stateChangeTimer = 0.0f;

				if(isWalking)
				{
					// The clip is picked at random only when neither walk clip is already playing,
					// so continued walking does not restart the animation.
					if(anim != "Walk" && anim != "Shamble")
					{
						float rV = Random.value;
						if(rV > 0.5f)
						{
							anim = "Walk";
						}
						else
						{
							anim = "Shamble";
						}

						this.GetComponent<Animation>().CrossFade(anim);
					}
				}

				if(!isWalking)
				{
					if(isAttacking)
					{
						if(anim != "Attack01" && anim != "Attack02")
						{
							float rV = Random.value;
							
							if(rV > 0.5f)
							{
								anim = "Attack01";
							}
							else
							{
								anim = "Attack02";
							}

							this.GetComponent<Animation>().CrossFade(anim);
						}
					}
					else
					{
						if(anim != "Idle")
						{
							anim = "Idle";

							this.GetComponent<Animation>().CrossFade("Idle", 1);
						}
					}
				}
			}

			lastWalking = isWalking;
			lastAttacking = isAttacking;
		}

		// Each time the timer passes applyForceMax, a strike plays the sound. A FenceCollider is
		// sent OnCollisionEnter(null) and, if its body is dynamic, pushed with force 50. A
		// motorcycle is pushed with force 10000 along a slightly jittered forward direction, at a
		// jittered point near the contact.
		if(isAttacking)
		{
			this.applyForceTimer += Time.fixedDeltaTime;
			if(this.applyForceTimer > this.applyForceMax)
			{
				this.applyForceTimer = 0.0f;

				if(bangObject != null)
				{
					GetComponent<AudioSource>().Play();
					FenceCollider fenceObjectI = bangObject.GetComponent<FenceCollider>();
					if(fenceObjectI != null)
					{
						fenceObjectI.OnCollisionEnter(null);

						if(fenceObjectI != null && fenceObjectI.GetComponent<Rigidbody>() != null && !fenceObjectI.GetComponent<Rigidbody>().isKinematic)
						{
							fenceObjectI.GetComponent<Rigidbody>().AddForceAtPosition(base.transform.forward * 50, bangPoint);
						}
					}

					Motorcycle_Controller mcCheck = Motorcycle_Controller.getMCFromParent(bangObject.transform);
					if(mcCheck != null)
					{
						Vector3 bangPoint2 = bangPoint + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.48f), Random.Range(-0.1f, 0.1f));
						Vector3 frv = transform.forward + new Vector3(Random.Range(-0.04f, 0.04f), Random.Range(-0.04f, 0.04f), Random.Range(-0.04f, 0.04f));

						EVP.VehicleDamage j = mcCheck.GetComponent<EVP.VehicleDamage>();

						Debug.LogError("TODO: manually apply damage!");

						if(mcCheck.GetComponent<Rigidbody>())
						{
							mcCheck.GetComponent<Rigidbody>().AddForceAtPosition(frv*10000, bangPoint2);
						}
					}
					
				}
			}
		}
	}

	/// <summary>
	/// Wraps an angle into the range from -180 (excluded) to 180: 370 gives 10, 270 gives -90 and
	/// 360 gives 0.
	/// </summary>
	float fixAngle(float inAngle)
	{
		while (inAngle > 360)
		{
			inAngle -= 360;
		}
		
		while (inAngle < 0)
		{
			inAngle += 360;
		}
		
		if (inAngle > 180)
		{
			inAngle -= 360;
		}
		
		return inAngle;
	}
	
	/// <summary>
	/// Relative speed above 4.4 counts as a hit and goes to the coin. Between 2 and 4.4 it plays
	/// Hit_Light at once and queues the current clip to resume afterward.
	/// </summary>
	public void OnCollisionEnter(Collision coll)
	{
		if(isKnockedOut || knockingOut)
			return;

		if(!currentlyEnabled)
			return;

		if(coll.relativeVelocity.magnitude > 4.4f)
		{
			xOnTriggerEnter(coll.collider);
		}
		else if(coll.relativeVelocity.magnitude > 2.0f)
		{
			if(anim != "Hit_Light")
			{
				GetComponent<Animation>().CrossFadeQueued("Hit_Light", 0.5f, QueueMode.PlayNow);

				GetComponent<Animation>().CrossFadeQueued(anim, 0.5f, QueueMode.CompleteOthers);
			}
		}
	}

	/// <summary>
	/// Passes the collider to the coin only while the coin is uncollected; the coin's
	/// OnTriggerEnter then checks for a player vehicle and may start the knockout.
	/// </summary>
	public void xOnTriggerEnter(Collider coll)
	{
		if(!currentlyEnabled)
			return;

		if(isKnockedOut || knockingOut)
			return;
		
		if(this.triggerObject != null && !triggerObject.alreadyCollected)
		{
			triggerObject.OnTriggerEnter(coll);
		}
	}
}
