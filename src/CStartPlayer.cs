/*
 * Drives a mission-giver character that turns toward the player, changes animation with the
 * player's distance, and greets or flinches. Tick offers this giver to MissionStarter whenever no
 * mission runs, then turns it and sorts the distance into four bands, each tied to one animation.
 * secondaryCheck shows the character only while no mission is running and the player is near or
 * looking at it. stateChanged ties the collider and spinnyBit to that visibility. Greeting and
 * damage notifications share one 5-second cooldown.
 */
using UnityEngine;

public class CStartPlayer : CObject
{
	public MissionHandler myMission;

	private bool inSweetSpot = false;

	private float stateChangeTimer = 0;
	

	public Material[] materialList;

	public GameObject spinnyBit;

	public int myGroup;
	private CapsuleCollider capColl;

	public override void stateChanged(bool currVal)
	{
		base.stateChanged(currVal);

		// The collider and spinnyBit follow visibility, so a hidden giver cannot be entered or
		// seen spinning.
		capColl.enabled = currVal;
		spinnyBit.SetActive(currVal);

	}

	public override void Start()
	{
		base.Start();

		capColl = GetComponent<CapsuleCollider>();
	}

	private float lastSoundTime;
	private float timeSinceSound;

	private bool lastInSweetSpot = false;

	private int iaztick;
	
	public float turnSpeed = 42.0f;
	
	public float _maxDistance = 40.0f;
	public float _minDistance = 1.4f;
	
	public float _maxStep = 0.2f;

	public bool publiclyVisible
	{
		get
		{
			if(SMRenderer != null)
				return SMRenderer.isVisible;
			return _currentlyEnabled;
		}
	}

	/// <summary>
	/// Within 10 units (squared 100) it is always shown, and beyond 80 units never. In between, it
	/// is shown only if it lies within about 37° of the camera's forward direction (a dot product
	/// of at least 0.8).
	/// </summary>
	protected override bool secondaryCheck()
	{
		if(_thisTransform == null)
			return true;

		if(MissionManager.currentMission != null)
			return false;


		if(new Vector2(CObject.lastPlayerX - _thisTransform.position.x, CObject.lastPlayerZ - _thisTransform.position.z).sqrMagnitude < 100)
			return true;

		float maxSqrDistance = 80*80;

		if(new Vector2(CObject.lastPlayerX - _thisTransform.position.x, CObject.lastPlayerZ - _thisTransform.position.z).sqrMagnitude > maxSqrDistance)
			return false;

		float facing = Vector3.Dot(CamEffects.currentCamera.transform.forward, (_thisTransform.position - CamEffects.currentCamera.transform.position).normalized);

		if(facing < 0.80f)
			return false;


		return true;
	}

	

	private string anim = "idle";


	private Vector3 scanHeight = Vector3.up;

	private bool firstFrame = true;

	private int lastState = -1;

	public override void Tick()
	{
		base.Tick();

		if(firstFrame)
		{
			firstFrame = false;
		}

		if(!StateManager.shouldThingsTick)
		{
			return;
		}

		if(MissionManager.currentMission == null)
		{
			MissionStarter.SetCurrent(this, myMission);
		}

		scanHeight = Vector3.up*0.4f;

			float angleToPlayer = Mathf.Atan2(CObject.lastPlayerX - _thisTransform.position.x, CObject.lastPlayerZ - _thisTransform.position.z);
			angleToPlayer *= Mathf.Rad2Deg;
			angleToPlayer = fixAngle(angleToPlayer);

			
			// The wrapped difference is scaled from ±180 to ±4. For example, at 90° off with a
			// 0.02 step and turnSpeed 42, it turns 2×0.02×42 = 1.68° per tick, slowing as it faces
			// the player.
			float deltaAngle = angleToPlayer - fixAngle(_thisTransform.localEulerAngles.y);
			deltaAngle = fixAngle(deltaAngle);
			
			deltaAngle /= 180.0f;
			
			deltaAngle *= 4.0f;
			
			transform.localEulerAngles = new Vector3(0, _thisTransform.localEulerAngles.y + deltaAngle * Time.fixedDeltaTime * turnSpeed, 0);


			float distance = new Vector2(CObject.lastPlayerZ - _thisTransform.position.z, CObject.lastPlayerX - _thisTransform.position.x).magnitude;

			// With the defaults of 1.4 and 40, middle is 20.7. Below 1.4 the band is 0 (talk),
			// below 20.7 it is 1 (ahoy), below 40 it is 2 (dance), and otherwise 3 (idle).
			float middle = (_minDistance+_maxDistance)*0.5f;


			int state = 3;

			if(distance < _maxDistance)
				state = 2;

			if(distance < middle)
				state = 1;

			if(distance < _minDistance)
				state = 0;


			// cannot be in none as these are currently paintball players... they cannot "do" anything until given help...
			inSweetSpot = state <= 1;

			// The greeting fires only on the step the player enters bands 0–1, and not while the
			// player stays there.
			if(inSweetSpot && !lastInSweetSpot)
			{
				timeSinceSound = Time.time - lastSoundTime;

				if(MissionManager.currentMission == null && timeSinceSound > 5.0f)
				{
					lastSoundTime = Time.time;
					MissionManager.notifyHello();
				}

			}


			stateChangeTimer += Time.fixedDeltaTime;

			// The timer is pinned to 0.8 rather than 0. So only the first band change waits 0.8 s,
			// and later changes apply on the next step.
			if(stateChangeTimer > 0.8f && state != lastState)
			{
				if(state == 3 && anim != "female_Idle")
				{
					anim = "female_Idle";
					GetComponent<Animation>().CrossFade(anim);
				}
				if(state == 2 && anim != "female_dance happy")
				{
					anim = "female_dance happy";
					GetComponent<Animation>().CrossFade(anim);
				}
				if(state == 1 && anim != "female_ahoy!!")
				{
					anim = "female_ahoy!!";
					GetComponent<Animation>().CrossFade(anim);
				}
				
				if(state == 0 && anim != "female_talk1")
				{
					anim = "female_talk1";
					GetComponent<Animation>().CrossFade(anim);
				}

				stateChangeTimer = 0.8f;
				
				lastState = state;
			}

			lastInSweetSpot = inSweetSpot;

	}

	public bool carInside = false;

    public void OnTriggerEnter(Collider coll)
    {
        if(Motorcycle_Controller.getMCFromParent(coll.transform))
        {
            carInside = true;
        }
    }
	
	public void OnTriggerExit(Collider coll)
    {
        if(Motorcycle_Controller.getMCFromParent(coll.transform))
        {
            carInside = false;
        }
    }

	public void OnCollisionEnter(Collision coll)
	{
        if(!currentlyEnabled)
        {
            return;
        }

		if(coll.relativeVelocity.magnitude > 4.4f)
		{
			
		}
		else if(coll.relativeVelocity.magnitude > 2.0f)
		{
			timeSinceSound = Time.time - lastSoundTime;
			
			if(MissionManager.currentMission == null && timeSinceSound > 5.0f)
			{
				lastSoundTime = Time.time;
				MissionManager.notifyDamage();
			}
			if(anim != "female_fright")
			{
				GetComponent<Animation>().CrossFadeQueued("female_fright", 0.5f, QueueMode.PlayNow);
				GetComponent<Animation>().CrossFadeQueued(anim, 0.5f, QueueMode.CompleteOthers);
			}
		}
	}

	/// <summary>
	/// Wraps into the range (-180, 180]. For example, 370 becomes 10 and 270 becomes -90.
	/// </summary>
	private float fixAngle(float inAngle)
	{
		while(inAngle > 360)
			inAngle -= 360;
		
		while(inAngle < 0)
			inAngle += 360;
		
		// Deal with the continuity of our 0-360 -> look at -180-0-180;
		if(inAngle > 180)
			inAngle -= 360;
		
		return inAngle;
	}

}
