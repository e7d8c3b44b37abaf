/*
 * A pooled projectile that, once launched, flies either as a fast straight shot (isCannon) or as a
 * homing missile steering at its target, and goes back to the pool on a hit or after a flight
 * timeout. deploy hands off to launch, which switches the body from kinematic to simulated physics
 * and records the target, launcher and start time. Update then sets the velocity each frame while
 * the state is flying and isDummy is false. A trigger hit or the timeout calls asplode, which
 * applies hit effects to the target unless told to ignore it and then returns the object to
 * PoolManager. resetPoolable restores the inert, kinematic, trail-off state that launch starts
 * from.
 */
using UnityEngine;

public class Missile : Weapon {
	private enum stateType {
		ready = 0,
		flying,
		exploding,
		finished
	}
	/// <summary>
	/// Chooses the straight shot (fixed initial speed, no steering) over the homing flight in
	/// Update.
	/// </summary>
	public bool 					isCannon;

	/// <summary>
	/// Time.time at launch; every flight-time threshold in Update is measured from it.
	/// </summary>
	private float					_startTime;

    private stateType               _currentState = stateType.ready;
    private Motorcycle_Controller   _launchedBy = null;
    private Motorcycle_Controller   _currentTarget = null;

    /// <summary>
    /// While true, Update and OnTriggerEnter do nothing. launch clears it; asplode and
    /// resetPoolable set it again.
    /// </summary>
    public  bool                    isDummy = true;
    

    public override void resetPoolable()
    {
        base.resetPoolable();
        isDummy = true;
        _startTime = 0.0f;
        _currentState = stateType.ready;
        _currentTarget = null;
        _launchedBy = null;
        // Kinematic so physics does not move the object while it sits in the pool.
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<TrailRenderer>().enabled = false;
    }

	public override void deploy( Motorcycle_Controller inTarget, Motorcycle_Controller inLaunchedBy  )  {
		base.deploy( inTarget, inLaunchedBy  );
        launch( inTarget,inLaunchedBy );
	}

    public void launch( Motorcycle_Controller inTarget, Motorcycle_Controller inLaunchedBy ) {
        // initialised is inherited; an uninitialised object is reset first so it starts from
        // pooled defaults.
        if ( !initialised ) { resetPoolable(); }

        GetComponent<Renderer>().enabled = true;
        Puff.makeManyPuffs( transform.position, false );

        isDummy = false;
        _currentTarget = inTarget;
        _currentState = stateType.flying;
        _startTime = Time.time;
        _launchedBy = inLaunchedBy;
        // Detached so it moves in world space, independent of whatever it was parented to.
        transform.parent = null;
        GetComponent<Rigidbody>().isKinematic = false;
        // Zeroed so motion left over from an earlier use does not carry into this flight.
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<TrailRenderer>().enabled = true;

        

		if ( inTarget != null ) {
            if ( isCannon ) {
                // Only cannon shots with a target are moved to the launcher's spawn point, which
                // needs inLaunchedBy to be non-null, and aimed 2 units above the target. Homing
                // missiles keep their current transform.
                transform.position = _launchedBy.weapon_spawn_point.transform.position;
                if ( _currentTarget != null ) {
                    transform.LookAt( _currentTarget.transform.position + Vector3.up * 2.0f );
                }
            }
        }
    }
    void Update() {
        if ( !isDummy && _currentState == stateType.flying ) {
            float _currentFlightTime = Time.time - _startTime;
            // Homing starts after 0.5 s, so the missile first flies straight along its launch
            // heading.
            bool _playTrack = _currentFlightTime > 0.5f;
            if ( isCannon ) {
                // The cannon is pushed at 74 along its forward axis for the first 0.2 s, then left
                // to physics alone.
                if ( _currentFlightTime < 0.2f ) {
                    GetComponent<Rigidbody>().velocity = transform.forward * 74.0f;
                }
            }
            else {
                if ( _currentTarget != null && _playTrack ) {
                    Quaternion targetRot = Quaternion.LookRotation(_currentTarget.transform.position - transform.position);
                    // Turns a fraction of 3.4 × deltaTime of the remaining angle per frame; at 60
                    // fps that is about 0.057.
                    transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, 3.4f * Time.deltaTime);
                }
                // Matches the launcher's speed for the first 0.1 s, then holds a fixed 44.
                if ( _currentFlightTime < 0.1f ) {
                    GetComponent<Rigidbody>().velocity = transform.forward * _launchedBy.body.velocity.magnitude;
                } else {
                    GetComponent<Rigidbody>().velocity = transform.forward * 44.0f;
                }
                // Adds an upward acceleration of 1 unit/s² every frame.
                GetComponent<Rigidbody>().AddForce( Vector3.up, ForceMode.Acceleration ); 
            }

            // The timeout passes ignoreTarget true, so the target takes no slowdown or spinout.
            if ( _currentFlightTime > 4.444f ) {
                asplode( true );
                Puff.makePuff( transform.position, false );
            }
        }
    }

    /// <summary>
    /// Marks the object dummy and finished, applies the hit to the current target unless
    /// ignoreTarget, then returns it to the pool.
    /// </summary>
    public void asplode( bool ignoreTarget = false ) {
        isDummy = true;
        if ( _currentState == stateType.flying ) {
            _currentState = stateType.exploding;
        }
        _currentState = stateType.finished;

        if ( _currentTarget != null && !ignoreTarget ) {
            _currentTarget.competitor.reduceVelocity();
            Puff.makePuffWide( _currentTarget.transform.position, _currentTarget.transform.forward );

            _currentTarget.competitor.weaponSpinoutTime = 1.4f;

            // isNearPlayer is inherited; the hit sound plays only when it returns true.
            if ( isNearPlayer() ) {
                _currentTarget.competitor.source_weapon.clip = SoundHandler.randomClip( SoundHandler.Sounds.weap_cannon );
           	 	_currentTarget.competitor.source_weapon.Play();
            }

        }

        removeThreat();
    }

    public void removeThreat() {
        PoolManager.unMake( gameObject );
    }

   void OnTriggerEnter( Collider obj ) {
        // The hit collider's parent must carry a Motorcycle_Controller. A target must have been
        // set, but the car that is hit need not be that target.
        if ( !isDummy && _currentTarget != null && obj.gameObject != null && obj.gameObject.transform.parent != null ) {
            GameObject hitObj = obj.gameObject.transform.parent.gameObject;
            Motorcycle_Controller otherCar = hitObj.GetComponent<Motorcycle_Controller>();
            if ( otherCar != null && otherCar != _launchedBy ) {
                // Retargets to the car actually hit, never the launcher, so asplode applies the
                // effects to that car.
                _currentTarget = otherCar;
                asplode();
            }
        }
    }
}
