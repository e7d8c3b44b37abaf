/*
 * Ground pad with two modes, both triggered by the player's vehicle. As a boost pad it fires the
 * car's nitrous and rearms after 0.05 seconds. As a cone it is knocked aside as a flying cone,
 * adds 0.24 boost fuel and stays spent for eight seconds. Both modes need CarFromCollider to set
 * _lastCar first, and Tick turns regenerating back to ready once the timer passes.
 */
using UnityEngine;

public class CGroundBoost : CObject
{
	float _regeneratingTime;
	public float boostTime = 2f;
	public float boostMultiplier = 1f;

	public bool isCone = false;

	public AudioSource mySource;

	float rv()
	{
		return 0.5f - Random.value;
	}
	float hrv()
	{
		return 0.5f + Random.value * 0.5f;
	}

	 void OnTriggerEnter(Collider inObj)
	{
		if (isCone)
		{

			if (m_state == PickupState.state_ready)
			{
				if (s_isNearPlayer(_thisTransform))
				{

					if (CarFromCollider(inObj))
					{
						_regeneratingTime = Time.time + 8f;
						doSound(true);


						// The pad's position in the car's local space shows which side it was hit
						// on; a negative x sends the cone off to the car's left.
						Vector3 padInCarSpace = _lastCar.transform.InverseTransformPoint(transform.position);
						bool isLeft = padInCarSpace.x < 0;

						Vector3 dir = _lastCar.transform.right * 0.5f;
						if (isLeft)
						{
							dir *= -1f;
						}
						// Each horizontal axis is scaled by 0.42 times a factor between 0.5 and 1,
						// and the vertical part is zeroed, so the push is at most 0.21 long before
						// 0.1 of lift is added; the spin on each axis lies between -20 and 20.
						dir.Scale(new Vector3(0.42f * hrv(), 
						                      0, 
						                      0.42f * hrv()));
						dir += Vector3.up * 0.1f;
						Vector3 angVel = new Vector3(rv(),
						                             rv(),
						                             rv()) * 40f;

						Puff.makeCone(transform.position, dir, angVel);

						m_state = PickupState.state_regenerating;
						_lastCar.boostFuel += 0.24f;
						FrameTicker.fullUpdateFrames = 20;
					}

				}

			}
		}
		else
		{
			if (m_state == PickupState.state_ready)
			{
				if (CarFromCollider(inObj))
				{
					_regeneratingTime = Time.time + 0.05f;
					_lastCar.useNos(false, false, false, false, true);


					if (s_isNearPlayer(_thisTransform))
					{
						doSound();
						Puff.makeManyPuffs(transform.position, false);
					}
					m_state = PickupState.state_regenerating;
				}
			}
		}
	}

	public void doSound(bool isCone = false)
	{
		if (mySource == null)
		{
			mySource = gameObject.AddComponent<AudioSource>();

		}
		mySource.playOnAwake = false;
		mySource.loop = false;
		if (isCone)
		{
			mySource.clip = SoundHandler.randomClip(SoundHandler.Sounds.popcone);
			// Reads _lastCar, so doSound must run after CarFromCollider has found a car.
			if (!_lastCar.isAI)
			{
				SoundHandler.playClip(SoundHandler.Sounds.woo);
			}


		}
		else
		{
			mySource.clip = SoundHandler. randomClip(SoundHandler.Sounds.weap_rocket);
		}
		mySource.Play();

	}
	
	 public override void Tick()
	{
		base.Tick();
		if (m_state == PickupState.state_regenerating)
		{
			if (Time.time > _regeneratingTime)
			{
				m_state = PickupState.state_ready;
			}
		}
	}
			
	public override void ResetObject()
	{
		base.ResetObject();
		m_state = PickupState.state_ready;
		showMesh(true, false);
		_regeneratingTime = 0;
	}
}
