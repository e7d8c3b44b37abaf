/*
 * Runs one racer in a three-lap waypoint race, for the player's vehicle and for AI opponents.
 * FixedUpdate drives each physics step: doControls turns waypoints, nearby cars and pickups into
 * wanted steering, throttle and brake, and updateVehicleValues shapes these into controller input.
 * The same step then advances flashing, crash cinematics, rubber-band motor scaling, unsticking
 * and the weapon roulette, and reports weighted progress to RaceManager. Progress is an unwrapped
 * waypoint count in currentID and targetID, mapped onto the track by wrapWaypoint and advanced
 * when the matching waypoint trigger is entered. init must run before the first physics step,
 * because it fetches the controller, HUD, audio and starting waypoints that later steps use.
 */
using UnityEngine;
using System.Collections.Generic;

public class Competitor : MonoBehaviour {
	
	/// <summary>
	/// weapon_random marks a roulette that has not yet settled, and launchCurrentWeapon ignores it
	/// as it ignores weapon_none. The roulette itself only ever yields missile, cannon, stopsign,
	/// oilslick or boost.
	/// </summary>
	public enum WeaponType {
		weapon_none,
		weapon_random,
		weapon_missile,
		weapon_cannon,
		weapon_stopsign,
		weapon_oilslick,
		weapon_boost,
		weapon_spare
	};
	
	/// <summary>
	/// Slot of this racer. A value of 0 on a non-AI controller marks the player vehicle. The value
	/// also indexes the player's cached distance list and RaceManager's position table.
	/// </summary>
	public int myID = 0;
	/// <summary>
	/// Raises the progress a racer needs before launchCurrentWeapon spends boost fuel, since the
	/// threshold is 6 + 3 × myCharacter waypoints.
	/// </summary>
	public int myCharacter = 0;
	[HideInInspector]
	public Motorcycle_Controller myController;
	[HideInInspector]
	public CarHud myHud;
	public float initialMaxSpeed = 0;
	public float initialMotorPerformance = 0;
	
	private bool didShowWeaponMessage = false;
	private bool didShowGo = false;
	private bool didShowRollingStart = false;
	
	private Transform _transform;
	private bool lastPositionSet = false;
	[HideInInspector]
	public AudioSource source_weapon;
	
	private bool switchedPlayerControls = false;
	
	private float originalMotorPerformance = 0;
	
	/// <summary>
	/// Each list holds six slots, filled only on the player's vehicle by doControls for cars 1
	/// onward. Distances are squared, and angles are fractions of a full turn from
	/// relativeAngleToPoint. AI racers read their own distance slot on the player's competitor to
	/// set nearPlayer.
	/// </summary>
	public List<float> cachedVehicleDistances;
	public List<float> cachedVehicleAngles;
	public List<Transform> cachedVehicleTransforms;
	
	/// <summary>
	/// Shared between all racers and written only by the player's updatePercent. AI racers use it
	/// in updateOffset to pick how far ahead of or behind the player they aim to be.
	/// </summary>
	public static float playerPercentFinished = 0;
	public float percentFinished = 0;
	
	
	/// <summary>
	/// Place gap to the player that rubber-banding aims for. It is compared with playerPosition −
	/// myPosition in calculatePositionAndElasticity and is re-rolled at most every 8 seconds.
	/// </summary>
	private float myOffset = 0;
	
	private bool racingModified = false;
	EVP.VehicleAudio vehicleAudio;
	
	public bool m_AIEnabled = false;
	
	public bool m_AI_near_player = false;
	
	[HideInInspector]
	public bool m_finishedRace = false;
	
	public bool doDebug = false;
	
		
	public GameObject weapon_spawn_point;
	public GameObject weapon_spawn_point_rear;
	
	public GameObject weapon_detail_rocketlauncher;
	public GameObject weapon_detail_cannon;
	public GameObject weapon_detail_stopsign;
	public GameObject weapon_detail_oilslick;
	public GameObject weapon_detail_hookholder;
	public GameObject weapon_hook;
	
	public GameObject steering_wheel;
	public GameObject rear_camera;
	
	public float m_raceFinishTimeoutDelay = 2.4f;
	private float _raceFinishTimeoutTime = -1;
	
	/// <summary>
	/// First gap between roulette steps. Each step multiplies the gap by 1.1, so the steps slow
	/// down: 0.05, 0.055, 0.0605 seconds and so on.
	/// </summary>
	public float m_weapon_flicker_delay_start = 0.05f;
	
	public float m_weapon_flicker_totalTime = 1.4f;
	
	/// <summary>
	/// Consecutive checks in applyTractionControl with the roll between 70° and 290°; it resets to
	/// zero as soon as the vehicle is upright.
	/// </summary>
	private int _upsideDownCount = 0;
	
	public float m_AIMinimumSteeringAngle = 5;
	
	/// <summary>
	/// Unwrapped count of waypoints reached, starting at -1. It keeps growing across laps, so
	/// dividing it by highestWaypointIndex gives the lap, and finishRace adds a large bonus to it.
	/// </summary>
	public int currentID = -1;
	
	float _skidTarg = 0;
	float _skidFollow = 0;
	
	private bool _has_reached_one_waypoint = false;
	
	[HideInInspector]
	public List<Collider> disabledColliders = new List<Collider>();
	
	[HideInInspector]
	public List<bool> colliderWasTrigger = new List<bool>();
	
	private Weapon _currentWeaponObject;
	
	private float _weaponSkidTime = 0;
	private float _weaponSpinoutTime = 0;
	
	
	bool _nextSpinoutLeft = false;
	
	
	/// <summary>
	/// While true, the vehicle hangs frozen at a restoration waypoint. Gameplay input is zeroed and
	/// updateUnstick decides when to drop it.
	/// </summary>
	bool _isUnsticking = false;
	float _unstickDropTime = 0;
	
	RaceWaypoint _unstickRestorationPoint;
	
	float _timeWeaponWasAccquired = 0;
	
	
	public bool _ignoreOtherCars = false;
	
	float _startTime = 0f;
	

	
	float _weapon_flicker_delay_current = 0;
	float _weapon_flicker_end_time = 0;
	float _weapon_flicker_next_time = 0;
	
	
	bool _chosingWeapon = false;
	
	int _tempWeaponSelection = 0;
	
	
	bool _lastFLgrounded = false;
	bool _lastFRgrounded = false;
	bool _lastRLgrounded = false;
	bool _lastRRgrounded = false;
	
	int _fixedFrameCount = 0;
	
	GameObject beacon4;
	GameObject beacon5;
	
	
	
	/// <summary>
	/// Changed only through setWeapon. launchCurrentWeapon returns it to weapon_none after firing.
	/// </summary>
	WeaponType _currentWeapon = WeaponType.weapon_none;
	
	int launcFrameCount = 0;
	
	public float enginePitch = 0;
	public float altitude = 0;
	
	/// <summary>
	/// Normally currentID + 1, the waypoint whose trigger must be entered next.
	/// </summary>
	public int _targetID = 0;
	
	public RaceWaypoint currentWaypoint;
	public RaceWaypoint nextWaypoint;
	public RaceWaypoint futureWaypoint;
	
	public float timeSinceLastTutorial = 0;
	
	public Vector3 apple;
	
	public bool m_UnstickEnabled = true;
	public float m_UnstickTime = 2;
	
	private float m_UnstickHeight = 2;
	
	public bool lastAllGrounded = false;
	
	CObject myReservedObject;
	
	public float m_AI_elasticity_Speedup = 0.1f;
	public float m_AI_elasticity_Slowdown = 0.15f;
	
	public float m_AI_bonus_check_radius = 24f;
	public float m_AI_bonus_check_side_distance = 7;
	public float m_AI_avoidance_check_side_distance = 5;
	
	/// <summary>
	/// Factor on the original motor performance, recomputed from 1 on every step. Values under 1
	/// slow an AI and values above 1 speed it up.
	/// </summary>
	private float _elastic_AI_multiplier = 1;
	
	private float m_AI_avoidance_check_forward_distance = 6;
	
	/// <summary>
	/// Rebuilt from zero in every doControls step, using other cars' positions in this vehicle's
	/// local frame. They drive the avoidance nudges and pick which side of the next waypoint
	/// findNextWaypoint aims for.
	/// </summary>
	bool obstacleLeft = false;
	bool obstacleRight = false;
	bool obstacleFrontLeft = false;
	bool obstacleFrontRight = false;
	bool obstacleFront = false;
	
	bool obstacleBehindLeft = false;
	bool obstacleBehindRight = false;
	bool obstacleBehind = false;
	
	bool itsPlayer = false;
	
	public float m_AI_maximum_weapon_hold_time = 6f;
	public float m_AI_player_distance_threshold = 10f;
	
	private bool _nav_leftTurnIsForPickup = false;
	private bool _nav_rightTurnIsForPickup = false;
	private bool _nav_sideVehicleIsAhead = false;
	private bool _nav_isAvoiding = false;
	private bool _nav_lastAvoiding = false;
	
	/// <summary>
	/// Desired inputs built by doControls. WantedAngle is a fraction of a full turn, positive to
	/// the right. Angle, brake and handbrake are halved at the start of each step, so they fade
	/// unless renewed.
	/// </summary>
	public float WantedAngle = 0;
	public float WantedSpeed = 0;
	public float WantedHandbrake = 0;
	public float WantedBrake = 0;
	
	public float m_Steering_Spinout_Torque = 500;
	
	public float m_SteeringErrorFactor = 0.25f;
	
		
	public bool isReversing = false;
	
	public float timeSinceUntick = 0f;
	
	public float noMoveTime = 0;
	
	/// <summary>
	/// Counts doControls calls. It paces repathing every 7 steps, handbrake pulses and the 3-step
	/// flash toggle.
	/// </summary>
	public int ffc = 0;
	
	public bool _instantRepath = false;
	
	
	private bool doneIntroBoost = false;
	
	public List<Renderer> hideyBits = new List<Renderer>();
	public List<Renderer> flashCache = new List<Renderer>();
	
	public static bool disableUnstick = false;
	
	/// <summary>
	/// -1 means no flash. doFlash sets it to 2 and it counts down to -1, so a flash lasts 3 seconds
	/// of physics time.
	/// </summary>
	public float flashTimer = -1;
	
	private float lastRestoredTime = -1;
	
	public float cachedPosition = 0;
	
	
	private float brakingFrameCount1 = 0;
	private float brakingFrameCount2 = 0;
	
	Vector3 lastPosition = Vector3.zero;
	
	private bool _accelWasReleased = false;
	

	/// <summary>
	/// Seconds of reversing left, or -1 when not reversing. It counts down from 5.2 to -1, which
	/// gives about 6.2 seconds of reverse.
	/// </summary>
	public float _reverseTime = -1;
	/// <summary>
	/// Seconds since reversing ended, or -1 while reversing. Several checks need it above 1, 2 or 4
	/// before they allow braking, stuck checks or boosting.
	/// </summary>
	public float _timeSinceReverse = -1;
	
	public Vector3 lastNoMovePosition = Vector3.zero;
	
	public float artificialTurnForce = 200;
	public float artificialTurnThresh = 1600;
	
	public bool isFlashing {
		get {
			return flashTimer > -1;
		}
	}

	public bool isSlowing = false;
	public bool isReturning = false;
	[HideInInspector]
	public bool wasTakedown = false;
	
	public float m_maxVel = 0;
	public float m_maxAng = 0;
	
	private bool firstInit = true;
	
	Vector3 _angles_placed_for_chain = Vector3.zero;
	Vector3 _angle_of_chain = Vector3.zero;
	
	private bool showMakersOverride = true;
	
	public bool nearPlayer = true;
	
	private float lastOffsetUpdateTime = -1f;
	
	private float _nextUnstuckUpdateTime = -1f;
	private Vector3 _unstuckPos = Vector3.zero;
	
	/// <summary>
	/// Same countdown scheme as flashTimer: doCinematic sets 2, and endCinematic runs when it falls
	/// to -1.
	/// </summary>
	public float cinematicTimer = -1f;
	
	/// <summary>
	/// Current and target time scale for the player's slow motion. updateSlowTime eases timeScale
	/// toward timeTarg and passes it to FrameTicker.
	/// </summary>
	private float timeScale = 1f;
	private float timeTarg = 1f;
	
	/// <summary>
	/// Fraction of a three-lap race covered. With highestWaypointIndex 20 and currentID 30,
	/// percentFinished = 30 / 60 = 0.5.
	/// </summary>
	private void updatePercent() {
		
		if( RaceManager.lastRace != null ) {
			int waypointCount = RaceManager.lastRace.highestWaypointIndex;
			float highestIndex = waypointCount * 3f;
			float myVal = currentID;
			percentFinished = myVal / highestIndex;
			if( isPlayerVehicle ) {
				// The player's share is published only during the middle or outro of a race, and
				// is otherwise held at 0.
				if( RaceManager.midOrOutro ) {				
					playerPercentFinished = percentFinished;
				}
				else {
					playerPercentFinished = 0;
				}
			}
		}
		
	}
	
	/// <summary>
	/// Picks this AI's place target from the player's progress so the pack spreads around the
	/// player differently at each stage of the race.
	/// </summary>
	private void updateOffset() {
		
		updatePercent();
		
		if( RaceManager.lastRace != null && !isPlayerVehicle ) {
			
			// Re-rolls at most once every 8 seconds; -1 forces the first roll.
			if( Time.time > lastOffsetUpdateTime + 8 || lastOffsetUpdateTime == -1 ) {
						
				lastOffsetUpdateTime = Time.time;
				
				int waypointCount = RaceManager.lastRace.highestWaypointIndex;
				float highestIndex = waypointCount * 3f;
				
				// During the first 7 waypoints the gap is biased negative, −4 to 1, whatever the
				// player's progress.
				if( currentID < 7 ) {
					myOffset = Random.Range(-4f, 1f);
				}
				else if( playerPercentFinished > 0.78f ) {
					myOffset = Random.Range(-5f, 1f);				
				}
				else if( playerPercentFinished > 0.58f ) {
					myOffset = Random.Range(-4f, 4f);
				}
				else if( playerPercentFinished > 0.07f ) {
					myOffset = Random.Range(-1f, 6f);
				}
				else {
					myOffset = Random.Range(-6f, 1f);
				}
				
			}
		}
		
	}
	
	/// <summary>
	/// Sets up a racer for a new race. myController must be fetched before the HUD, wheels and
	/// waypoints, since all of them are read through it.
	/// </summary>
	public void init(int inID, int inCharacter) {
		
		// Passes the default scale to the call that updateSlowTime makes every frame, so each race
		// starts from the scale that slow motion returns to.
		FrameTicker.doTutorial(FrameTicker.defaultScale);
		
		myID = inID;
		myCharacter = inCharacter;
		
		myController = gameObject.GetComponent<Motorcycle_Controller>();
		myHud = myController.hudObject;
		
		didShowRollingStart = false;
		
		
		_transform = transform;
		
		// A separate, non-looping source is added so weapon sounds do not interrupt other audio on
		// the vehicle.
		source_weapon = gameObject.AddComponent<AudioSource>();
		source_weapon.playOnAwake = false;
		source_weapon.loop = false;
		

		updateOffset();

		// With currentID -1 and targetID 0, the findNextWaypoint call below runs setWaypoint(0),
		// which leaves currentID 0 and targetID 1.
		currentID = -1;
		targetID = 0;
		_instantRepath = false;

		
		switchedPlayerControls = false;
		
		// Seeds currentWaypoint with the waypoint of index 0 nearest the vehicle. setWaypoint only
		// replaces currentWaypoint once nextWaypoint exists.
		currentWaypoint = RaceManager.currentRace.getClosestWaypoint(myController.transform.position, 0, 0, RaceWaypoint.WaypointLocation.loc_either);
		
		findNextWaypoint(true);
		
		_startTime = Time.time;
		
		
		if( doDebug ) {
			Debug.Log("init done");
		}


		// The guard keeps the motor performance read the first time, so a later init does not
		// capture a value already scaled by calculatePositionAndElasticity. A BikeControl's
		// bikePower takes precedence over the VehicleController's maxDriveForce.
		if( !racingModified ) {
			racingModified = true;
			EVP.VehicleController vc = GetComponent<EVP.VehicleController>();
			if( vc != null ) {
				originalMotorPerformance = vc.maxDriveForce;
			}
			
			BikeControl bc = GetComponent<BikeControl>();
			if( bc != null ) {
				racingModified = true;
				originalMotorPerformance = bc.bikeSetting.bikePower;
			}
			
		}
		
		cachedVehicleDistances = new List<float>();
		cachedVehicleAngles = new List<float>();
		cachedVehicleTransforms = new List<Transform>();
		
		// Six slots, one per possible car. doControls writes to them by index and so needs them to
		// exist beforehand.
		for( int i = 0; i < 6; i++ ) {
			cachedVehicleAngles.Add(-1);
			cachedVehicleDistances.Add(-1);
			cachedVehicleTransforms.Add(null);
		}
		
		if( RaceManager.isFirstRace ) {
			myController.boostFuel = 0;
		}
		
					
		// The four wheels and the steering wheel are the renderers FixedUpdate switches off for AI
		// racers far from the player.
		hideyBits.Add( myController._vControl.wheels[0].wheelTransform.GetComponent<Renderer>() );
		hideyBits.Add( myController._vControl.wheels[1].wheelTransform.GetComponent<Renderer>() );
		hideyBits.Add( myController._vControl.wheels[2].wheelTransform.GetComponent<Renderer>() );
		hideyBits.Add( myController._vControl.wheels[3].wheelTransform.GetComponent<Renderer>() );
		hideyBits.Add( myController.GetComponent<EVP.VehicleVisuals>().steeringWheel.GetComponent<Renderer>() );
		vehicleAudio = GetComponent<EVP.VehicleAudio>();
		
		if( isPlayerVehicle ) {
			playerPercentFinished = 0;
		}
		
	}
	
	/// <summary>
	/// Whole laps completed. With highestWaypointIndex 20 and currentID 45, this gives lap 2. It
	/// returns 0 when the track reports no waypoints.
	/// </summary>
	public int currentLap {
		
		get {
			int highest = RaceManager.lastRace.highestWaypointIndex;
			if( highest != 0 ) {
				return currentID / highest;
			}
			return 0;
		}
	}
	
	/// <summary>
	/// The setter takes a duration but stores the absolute end time, so the getter returns a time,
	/// not a duration.
	/// </summary>
	public float weaponSkidTime {
		get { return _weaponSkidTime; }
		set {
			_weaponSkidTime = Time.time + value;
		}
	}

	/// <summary>
	/// The spin direction is rolled only when the previous spinout has run out. Extending a running
	/// spinout therefore keeps it turning the same way.
	/// </summary>
	public float weaponSpinoutTime {
		get { return _weaponSpinoutTime; }
		set { 
			if( _weaponSpinoutTime < Time.time ) { 
				_nextSpinoutLeft = Random.value > 0.5f; 
			}			
			_weaponSpinoutTime = Time.time + value;
		}
	}
	
	/// <summary>
	/// Starts the weapon roulette unless one is already running. updateRandomWeapon then steps the
	/// shown choice and grants it when the flicker time runs out.
	/// </summary>
	public void setRandomWeapon() {
		
		if( !_chosingWeapon ) {
			
			_weapon_flicker_delay_current = m_weapon_flicker_delay_start;
			_weapon_flicker_end_time = Time.time + m_weapon_flicker_totalTime;
			_weapon_flicker_next_time = Time.time + _weapon_flicker_delay_current;
			_chosingWeapon = true;
			
			// A fresh pick happens only when the held weapon is already weapon_random. Otherwise
			// the roulette starts from the previous selection.
			if( _currentWeapon == WeaponType.weapon_random ) {
				float f = UnityEngine.Random.value;
				
				
				// Each of the four choices has a 25% chance. For example, 0.6 falls into the
				// second band and gives selection 1, the cannon.
				if( f > 0.75f ) { _tempWeaponSelection = 0; }
				else if( f > 0.5f ) { _tempWeaponSelection = 1; }
				else if( f > 0.25f ) { _tempWeaponSelection = 2; }
				else { _tempWeaponSelection = 3; }
				
			}
			
		}

	}
	
	/// <summary>
	/// Advances the roulette each physics step. forceCurrent ends it at once with the selection
	/// currently shown, which doUnstick uses before moving the vehicle.
	/// </summary>
	private void updateRandomWeapon( bool forceCurrent = false ) {
		
		if( _chosingWeapon ) {
			
			if( Time.time > _weapon_flicker_end_time || forceCurrent ) {
				_chosingWeapon = false;
				
				if( forceCurrent ) {
					_weapon_flicker_end_time = Time.time;
				}
				
					
					
					// Maps the final selection 0–4 to missile, cannon, stopsign, oilslick or
					// boost. force is false, but _chosingWeapon is already cleared, so setWeapon
					// accepts it.
					if( _tempWeaponSelection == 0 ) { setWeapon( WeaponType.weapon_missile, false ); }
					if( _tempWeaponSelection == 1 ) { setWeapon( WeaponType.weapon_cannon, false ); }
					if( _tempWeaponSelection == 2 ) { setWeapon( WeaponType.weapon_stopsign, false ); }
					if( _tempWeaponSelection == 3 ) { setWeapon( WeaponType.weapon_oilslick, false ); }
					if( _tempWeaponSelection == 4 ) { setWeapon( WeaponType.weapon_boost, false ); }
				
				
			}
			else if( Time.time > _weapon_flicker_next_time ) {
				// Cycles the displayed choice through 0–4, so boost can appear during the flicker
				// even though the first pick only covers 0–3.
				_tempWeaponSelection++;
				if( _tempWeaponSelection >= 5 ) {
					_tempWeaponSelection = 0;
				}
				
				// Detail models stay hidden while the roulette runs; setWeapon shows the chosen
				// one at the end.
				weapon_detail_rocketlauncher.gameObject.SetActive(false);
				weapon_detail_cannon.gameObject.SetActive(false);
				weapon_detail_stopsign.gameObject.SetActive(false);
				weapon_detail_oilslick.gameObject.SetActive(false);
				
				if( isPlayerVehicle && !m_finishedRace ) {					
					switch( _tempWeaponSelection ) {
						case 0: myHud.showWeaponIcon( WeaponType.weapon_missile ); break;
						case 1: myHud.showWeaponIcon( WeaponType.weapon_cannon ); break;
						case 2: myHud.showWeaponIcon( WeaponType.weapon_stopsign ); break;
						case 3: myHud.showWeaponIcon( WeaponType.weapon_oilslick ); break;
						case 4: myHud.showWeaponIcon( WeaponType.weapon_boost ); break;
					}
					SoundHandler.playClip( SoundHandler.Sounds.popcone );
				}
				
				// Lengthens the gap by 10% per step, which makes the flicker slow down toward its
				// end.
				_weapon_flicker_delay_current = _weapon_flicker_delay_current * 1.1f;
				_weapon_flicker_next_time = Time.time + _weapon_flicker_delay_current;
				
			}
			
		}
		
	}
	
	/// <summary>
	/// Each detail object is null-checked because a vehicle may lack some of them. The player's HUD
	/// icon is cleared as well.
	/// </summary>
	private void hideWeaponDetails() {
		if( weapon_detail_rocketlauncher ) { weapon_detail_rocketlauncher.gameObject.SetActive(false); }
		if( weapon_detail_cannon ) { weapon_detail_cannon.gameObject.SetActive(false); }
		if( weapon_detail_oilslick ) { weapon_detail_oilslick.gameObject.SetActive(false); }
		if( weapon_detail_stopsign ) { weapon_detail_stopsign.gameObject.SetActive(false); }
		if( weapon_detail_hookholder ) { weapon_detail_hookholder.gameObject.SetActive(false); }
		if( weapon_hook ) { weapon_hook.gameObject.SetActive(false); }
		
		if( isPlayerVehicle ) {
			myHud.showWeaponIcon( WeaponType.weapon_none );
		}
	}
	
	/// <summary>
	/// Looks a car up through the current race. The null case is only logged before the call.
	/// </summary>
	public Motorcycle_Controller getCar( int inCar ) {
		if( RaceManager.lastRace == null ) {
			Debug.Log("No race in progress.");
		}
		
		return RaceManager.lastRace.getCar(inCar);
	}

	/// <summary>
	/// Gives this racer a weapon. Nothing changes while the roulette runs, and an existing weapon
	/// is replaced only when the new one is weapon_none or force is set.
	/// </summary>
	public void setWeapon( WeaponType inWeapon, bool force = false ) {
		
		if( !_chosingWeapon ) {
		
			if( inWeapon == WeaponType.weapon_none || currentWeapon == WeaponType.weapon_none || force ) {
				
				
				// weapon_random does not change _currentWeapon here; it only starts the roulette.
				if( inWeapon == WeaponType.weapon_random ) {
					
					setRandomWeapon ();
					
				}
				else {
				
					// Returns the held weapon's pooled object before switching. This is why a
					// fired weapon must be detached first.
					if( _currentWeaponObject != null ) {
						PoolManager.unMake ( _currentWeaponObject.gameObject );	
					}
					hideWeaponDetails();
					_currentWeaponObject = null;
					_currentWeapon = inWeapon;
					
				
					// Missile and cannon objects stay active but invisible under the spawn point.
					// The vehicle-mounted detail model stands in for them.
					if( _currentWeapon == WeaponType.weapon_missile ) {
						_currentWeaponObject = PoolManager.make ( "weapon_missile" ).GetComponent<Weapon>();
						_currentWeaponObject.GetComponent<Renderer>().enabled = false;
						weapon_detail_rocketlauncher.gameObject.SetActive ( true );
						if( isPlayerVehicle && !m_finishedRace ) {
							myHud.showWeaponIcon( WeaponType.weapon_missile );
						}
						Puff.makeManyPuffs( weapon_spawn_point.transform.position );
					}	
					if( _currentWeapon == WeaponType.weapon_cannon ) {
						_currentWeaponObject =  PoolManager.make ( "weapon_cannon" ).GetComponent<Weapon>();
						_currentWeaponObject.GetComponent<Renderer>().enabled = false;
						weapon_detail_cannon.gameObject.SetActive ( true );
						if( isPlayerVehicle && !m_finishedRace ) {
							myHud.showWeaponIcon( WeaponType.weapon_cannon );
						}
						Puff.makeManyPuffs( weapon_spawn_point.transform.position );
						
					}	
					// Dropped weapons are deactivated entirely until deploy runs.
					if( _currentWeapon == WeaponType.weapon_stopsign ) {
						_currentWeaponObject =  PoolManager.make ( "weapon_stopsign" ).GetComponent<Weapon>();
						_currentWeaponObject.gameObject.SetActive(false);
						weapon_detail_stopsign.gameObject.SetActive ( true );
						if( isPlayerVehicle && !m_finishedRace ) {
							myHud.showWeaponIcon( WeaponType.weapon_stopsign );
						}
						Puff.makeManyPuffs( weapon_detail_stopsign.transform.position );
						
					}	
					if( _currentWeapon == WeaponType.weapon_oilslick ) { 
						_currentWeaponObject = PoolManager.make ( "weapon_oilslick" ).GetComponent<Weapon>();
						_currentWeaponObject.gameObject.SetActive(false);
						weapon_detail_oilslick.gameObject.SetActive ( true );
						if( isPlayerVehicle && !m_finishedRace ) {
							myHud.showWeaponIcon( WeaponType.weapon_oilslick );
						}
						Puff.makeManyPuffs( weapon_detail_stopsign.transform.position );
						
					}	
					// Boost has no pooled object; launchCurrentWeapon applies it directly through
					// useNos.
					if( _currentWeapon == WeaponType.weapon_boost ) { 
						_currentWeaponObject = null;
						if( isPlayerVehicle && !m_finishedRace ) {
							myHud.showWeaponIcon( WeaponType.weapon_boost );
						}
						
					}
					
					if( _currentWeaponObject != null ) {
						
						// Parents the weapon at the front spawn point, aimed along the body's
						// forward, so deploy starts from the vehicle's position and heading.
						_currentWeaponObject.transform.parent = weapon_spawn_point.transform;
						_currentWeaponObject.transform.localPosition = Vector3.zero;
						_currentWeaponObject.transform.forward = myController.body.transform.forward;
						
						// The hint is shown once per competitor, and the flag is also written to
						// PlayerPrefs.
						if( isPlayerVehicle && !didShowWeaponMessage ) {
							didShowWeaponMessage = true;
							PlayerPrefs.SetInt( "didShowWeaponMessage", 1 );
							Instructor.flash( "",false, false);
							Instructor.flash( "",false, false);
							Instructor.flash( "Tap or shake to deploy weapon!",false, false);
						}
						
					}
					
					// Marks when a real weapon was obtained; AI racers use this to force a launch
					// after m_AI_maximum_weapon_hold_time.
					if( _currentWeaponObject != null || _currentWeapon == WeaponType.weapon_boost ) {
						 _timeWeaponWasAccquired = Time.time;
						if( isPlayerVehicle && !m_finishedRace ) {
							SoundHandler.playClip( SoundHandler.Sounds.popcone );
						}
					}
					
				
				}
				
					
			}
			
		}
	}
	
	public WeaponType currentWeapon {
		get {
			return _currentWeapon;
		}
	}
	
	/// <summary>
	/// Fires the held weapon, first spending boost fuel when conditions allow. isAI makes firing
	/// wait for a target in the cone unless the weapon has been held too long.
	/// </summary>
	public void launchCurrentWeapon( bool isAI = false ) {
		
		// Boost is spent only when grounded, not flashing, not in a cinematic, not reversing, and
		// more than 4 seconds after reversing. With myCharacter 2, targetID must also exceed 12.
		if( myController.boostFuel > 0.1f && myController.isGrounded && !isFlashing && !doingCinematic && !isReversing && _timeSinceReverse > 4 ) {
			int safePointFloat = 6 + myCharacter * 3;
			if( targetID > safePointFloat ) {
				myController.useNos( false, false, false, false, false );
			}
		}
		
		
		if( _currentWeapon != WeaponType.weapon_none && _currentWeapon != WeaponType.weapon_random ) {
		
			if( !isAI || (isAI && launcFrameCount % 1 == 0) ) {
				
				// Cone half-angle, distance and radius passed to TargetLocator. The cannon uses a
				// tighter cone, and dropped weapons use a narrow one.
				float degs = 45;
				float dist = 20;
				float radius = 100;
				
				if( currentWeapon == WeaponType.weapon_cannon ) {
					degs = 44;
					dist = 14f;
					radius = 60f;
				}
				
				if( currentWeapon == WeaponType.weapon_oilslick || currentWeapon == WeaponType.weapon_stopsign || currentWeapon == WeaponType.weapon_boost ) {
					degs = 20;
					dist = 30;
					radius = 54f;
					
				}
				
				// Non-player racers search a wider, shorter cone. A missile becomes 63°, 16 and
				// 140.
				if( !isPlayerVehicle ) {
					degs *= 1.4f;
					dist *= 0.8f;
					radius *= 1.4f;					
				}
				
				
				// Dropped weapons look behind the vehicle and fired ones look ahead, so the target
				// is chosen in the direction the weapon travels.
				if( currentWeapon == WeaponType.weapon_stopsign || currentWeapon == WeaponType.weapon_oilslick || currentWeapon == WeaponType.weapon_boost ) {
					TargetLocator.checkConeOfInfluence( gameObject, _transform.forward * -1 , degs, dist, radius );
				}
				else if( currentWeapon == WeaponType.weapon_missile || currentWeapon == WeaponType.weapon_cannon ) {
					TargetLocator.checkConeOfInfluence( gameObject, _transform.forward, degs, dist, radius );
				}
				
				// A player fires at once. An AI fires when the cone found a target or when it has
				// held the weapon for longer than the limit.
				if( ( isAI && TargetLocator.most_central_target != null ) || ( isAI && Time.time > _timeWeaponWasAccquired + m_AI_maximum_weapon_hold_time ) || !isAI ) {
					
					if( currentWeapon == WeaponType.weapon_stopsign || currentWeapon == WeaponType.weapon_oilslick ) {
						if( isPlayerVehicle && !m_finishedRace ) {
							if( currentWeapon == WeaponType.weapon_stopsign ) {
								SoundHandler.randomClip( SoundHandler.Sounds.weap_stopsign );
								source_weapon.Play();
							}
							else {
								SoundHandler.randomClip( SoundHandler.Sounds.weap_oil );
								source_weapon.Play();
							}
						}
					}
					
					if( currentWeapon == WeaponType.weapon_missile || currentWeapon == WeaponType.weapon_cannon ) {
						if( isPlayerVehicle && !m_finishedRace ) {
							if( currentWeapon == WeaponType.weapon_missile  ) {
								SoundHandler.randomClip( SoundHandler.Sounds.weap_missile);
								source_weapon.Play();
							}
							else {
								SoundHandler.randomClip( SoundHandler.Sounds.weap_cannon );
								source_weapon.Play();
							}
						}
					}

					
					if( currentWeapon == WeaponType.weapon_boost && !m_finishedRace ) {
						myController.useNos( false, false, false, false, true );
						if( isPlayerVehicle ) {
							SoundHandler.playClip( SoundHandler.Sounds.weap_rocket );
						}
						if( m_AI_near_player ) {
							Puff.makeManyPuffs( transform.position );
						}
					}
					
					// The object is detached after deploy so the setWeapon(none) below does not
					// return the launched weapon to the pool.
					if( _currentWeaponObject != null ) {
						_currentWeaponObject.deploy( TargetLocator.most_central_target, myController );
						_currentWeaponObject = null;
						
						
					}
					// weapon_none is always accepted outside the roulette. It hides the detail
					// models and clears the player's icon.
					setWeapon( WeaponType.weapon_none );
				}
				
			}
		}
	}
	
	/// <summary>
	/// Read by the tutorial, the marker logic and the trigger check, so progress gates depend on
	/// this value.
	/// </summary>
	public int targetID {
		get {
			return _targetID;
		}
		set {
			
			_targetID = value;
			
			if( doDebug ) {
				Debug.Log ("Setting val... " + value );
			}
			
		}
	}
	
	/// <summary>
	/// Moves progress to inIndex. currentID becomes inIndex and targetID becomes inIndex + 1, and
	/// new next and future waypoints are chosen near the vehicle.
	/// </summary>
	public void setWaypoint( int inIndex = -1, float errorFactor = 0, RaceWaypoint.WaypointLocation locType = RaceWaypoint.WaypointLocation.loc_either ) {
		
		if( doDebug ) {
			Debug.Log ("" + " SWP IN  inindex=" + inIndex + "  CURn=" + currentID + " TARg=" + targetID);
		}
			
		currentID = inIndex;
		
	

		targetID = inIndex + 1;
			
		
		if( doDebug ) {
			Debug.Log ("" + " cur=" + currentID + " targ=" + targetID + " wrap=" + wrapWaypoint( currentID ) + " wraptarg=" + wrapWaypoint( targetID ));
		}

		// The old target becomes the current waypoint, so currentWaypoint trails the vehicle by
		// one step.
		if( nextWaypoint != null ) {
			currentWaypoint = nextWaypoint;
		}
		// errorFactor and locType let the race pick a point offset from the waypoint's centre or
		// toward one side. 0 and loc_either give the plain waypoint.
		nextWaypoint = RaceManager.lastRace.getClosestWaypoint( _transform.position, wrapWaypoint(targetID), errorFactor, locType );
		
		recalcFutureWaypoint( targetID + 1, errorFactor, locType );
		
	}
	
	/// <summary>
	/// Looks one waypoint beyond the target. doControls blends steering toward it near the target.
	/// </summary>
	public void recalcFutureWaypoint( int id, float errorFactor, RaceWaypoint.WaypointLocation locType = RaceWaypoint.WaypointLocation.loc_either ) {
		futureWaypoint = RaceManager.lastRace.getClosestWaypoint( _transform.position, wrapWaypoint(id), errorFactor, locType );
	}
	
	/// <summary>
	/// Maps an unwrapped index onto the track and handles negatives. With 20 waypoints, 45 gives 5
	/// and -1 gives 19.
	/// </summary>
	public int wrapWaypoint( int inPoint ) {
		int retVal = inPoint % RaceManager.lastRace.highestWaypointIndex;		
		if( retVal < 0 ) {
			retVal += RaceManager.lastRace.highestWaypointIndex;
		}
		return retVal;
	}
	
	/// <summary>
	/// Advances to the next waypoint, or with inRecalcCurrentIndex re-chooses the current target
	/// with fresh obstacle data. In both cases it finishes the race once lap 3 is reached.
	/// </summary>
	private void findNextWaypoint( bool isInitialising = false, bool inRecalcCurrentIndex = false ) {
		
		float errorFactor = m_SteeringErrorFactor;
		
		// Aims straight at waypoint centres during the first five waypoints of the race and
		// whenever a car is alongside or just ahead.
		if( currentID < 5 && currentLap == 0 ) {
			errorFactor = 0;
		}

		
		if( obstacleLeft || obstacleRight || obstacleFrontLeft || obstacleFrontRight ) {
			errorFactor = 0;
		}
		
		RaceWaypoint.WaypointLocation myTargetLoc = RaceWaypoint.WaypointLocation.loc_either;
		
		// A car on the right sends the target to the left side. The left-side check runs second,
		// so when both sides are blocked, the right side wins.
		if( obstacleFrontRight || obstacleRight || obstacleBehindRight ) {
			if( doDebug ) {
				Debug.Log ("OBST : going left " + obstacleFrontRight + " " +   obstacleRight + " " + obstacleBehindRight );
			}
			myTargetLoc = RaceWaypoint.WaypointLocation.loc_left;
		}
		
		if( obstacleFrontLeft || obstacleLeft || obstacleBehindLeft ) {
			if( doDebug ) {
				Debug.Log ("OBST : going right " + obstacleFrontLeft + " " + obstacleLeft + " " + obstacleBehindLeft );
			}
			myTargetLoc = RaceWaypoint.WaypointLocation.loc_right;
		}
		
		if( doDebug ) {
			Debug.Log ("PRESWP  curr=" + currentID + " targ=" + targetID );
		}
		
		// Held before setWaypoint shifts currentWaypoint forward.
		RaceWaypoint passedWaypoint = currentWaypoint;
		
		setWaypoint( inRecalcCurrentIndex ? currentID : targetID, errorFactor, myTargetLoc );
		
		// Recalculating the current index keeps the waypoint passed; only the next one is chosen again.
		if( inRecalcCurrentIndex ) {
			currentWaypoint = passedWaypoint;
		}
		
		// Lap 3 means currentID has reached three times highestWaypointIndex, the end of a
		// three-lap race.
		if( !m_finishedRace && currentLap == 3 ) {
			finishRace();
		}
	}

	/// <summary>
	/// Progress between current and next waypoint from squared distances, so it is not linear. With
	/// 100 units between them and 50 left, it gives 1 − 2500/10000 = 0.75. It returns 0 without
	/// both waypoints.
	/// </summary>
	public float percentToNextWaypoint() {
	 
		if( nextWaypoint != null && currentWaypoint != null ) {
			float totalDist = (nextWaypoint.transform.position - currentWaypoint.transform.position).sqrMagnitude;
			float doneDist = (nextWaypoint.transform.position - gameObject.transform.position).sqrMagnitude;
			
			return 1.0f - Mathf.Clamp01( doneDist / totalDist );
		}
		
		return 0;
	
	}

	
	
	/// <summary>
	/// Puts another vehicle's competitor at a given waypoint and calls that controller's restore.
	/// inLap is not read.
	/// </summary>
	public void swl(Motorcycle_Controller inController, int inWaypoint, int inLap = 0 ) {
		
		inController.competitor.setWaypoint(inWaypoint, 0, RaceWaypoint.WaypointLocation.loc_either );
		
		inController.nativeRestore();
	}
	
	/// <summary>
	/// The player is the non-AI controller in slot 0. An AI-driven slot 0 counts as an opponent,
	/// which is what AIOutro relies on.
	/// </summary>
	public bool isPlayerVehicle {
		get {
			return ( !myController.isAI && myID == 0 );
		}
	}
	
	/// <summary>
	/// Runs once per rendered frame. It clamps velocity spikes for every racer and drives slow
	/// motion and the tutorial only for the player.
	/// </summary>
	void Update() {
		
		if( RaceManager.lastRace == null ) {
			return;
		}
		
		dumpPeakVelocity();
		
		if( isPlayerVehicle ) {
			updateSlowTime();
			updateTutorial();
		}
		
	}
	
	/// <summary>
	/// Walks the player through four first-race lessons, each gated on targetID and on the earlier
	/// lessons being done. The race ends after lap 1 once all are finished, unless an evaluation is
	/// running.
	/// </summary>
	private void updateTutorial() {
		
		if( isPlayerVehicle && RaceManager.isFirstRace ) {
			
			if( !isWaitingForRestore && !doingCinematic ) {
				
			
				// Unscaled time is used because updateSlowTime nearly freezes game time while a
				// lesson is active.
				timeSinceLastTutorial += Time.unscaledDeltaTime;
				
				// A lesson left undone for 8 seconds is marked done, so the tutorial cannot stall.
				if( timeSinceLastTutorial > 8 ) {
					if( RaceManager.doingBoostExample ) {
						RaceManager.doneBoostExample = true;
						RaceManager.doingBoostExample = false;
					}
					if( RaceManager.doingBoostExample2 ) {
						RaceManager.doneBoostExample2 = true;
						RaceManager.doingBoostExample2 = false;
					}
					if( RaceManager.doingDriftExample ) {
						RaceManager.doneDriftExample = true;
						RaceManager.doingDriftExample = false;
					}
					if( RaceManager.doingDriftExample2 ) {
						RaceManager.doneDriftExample2 = true;
						RaceManager.doingDriftExample2 = false;
					}
				}
				// The boost lesson starts at waypoint 3 with half a tank of fuel. Later lessons
				// start at 5, 7 and 15, each needing the previous one done.
				if( targetID >= 3 && !RaceManager.doingBoostExample && !RaceManager.doneBoostExample ) {
					RaceManager.doingBoostExample = true;
					Instructor.flash( "",false, false);
					Instructor.flash( "",false, false);
					Instructor.flash( "",false, false);
					myController.boostFuel = 0.5f;
					Instructor.forceCheck();
					myController.endBoost();
					
					timeSinceLastTutorial = 0;
				}
				if( targetID >= 5 && !RaceManager.doingBoostExample2 && !RaceManager.doneBoostExample2 && RaceManager.doneBoostExample ) {
					RaceManager.doingBoostExample2 = true;
					Instructor.flash( "",false, false);
					Instructor.flash( "",false, false);
					Instructor.flash( "",false, false);
					Instructor.forceCheck();
					myController.boostFuel = 0.5f;
					myController.endBoost();
					
					timeSinceLastTutorial = 0;
				}
				if( targetID >= 7 && RaceManager.doneBoostExample && RaceManager.doneBoostExample2 && !RaceManager.doneDriftExample && !RaceManager.doingDriftExample ) {
					RaceManager.doingDriftExample = true;
					Instructor.flash( "",false, false);
					Instructor.flash( "",false, false);
					Instructor.flash( "",false, false);
					Instructor.forceCheck();
					
					myController.endBoost();
					
					timeSinceLastTutorial = 0;
				}
				if( targetID >= 15 && RaceManager.doneBoostExample && RaceManager.doneBoostExample2 && RaceManager.doneDriftExample && !RaceManager.doingDriftExample && !RaceManager.doingDriftExample2 && !RaceManager.doneDriftExample2 ) {
					RaceManager.doingDriftExample2 = true;
					Instructor.flash( "",false, false);
					Instructor.flash( "",false, false);
					Instructor.flash( "",false, false);
					Instructor.forceCheck();
					myController.endBoost();
					
					timeSinceLastTutorial = 0;
				}
				if( RaceManager.doneDriftExample2 && currentLap == 1 && !Landenex_Eval.doingEval ) {
					finishRace();
				}
			}
		}
	}
	
	
	/// <summary>
	/// Walks the hierarchy depth-first, turning child colliders into triggers and storing each
	/// one's previous isTrigger flag at the same index in colliderWasTrigger.
	/// </summary>
	private void disableCollisions( Transform inTransform ) {
		
		disabledColliders = new List<Collider>();
		colliderWasTrigger = new List<bool>();
		
		foreach( Transform t in inTransform ) {
			if( t.GetComponent<Collider>() != null ) {
				colliderWasTrigger.Add( t.GetComponent<Collider>().isTrigger );
				disabledColliders.Add( t.GetComponent<Collider>() );
				t.GetComponent<Collider>().isTrigger = true;
			}
			disableCollisions( t );
		}
	}
	
	
	/// <summary>
	/// Puffs the player's wheels on the step where all four wheels touch down after not doing so.
	/// </summary>
	private void doWheelPuffs() {
		
		if( isPlayerVehicle && !GameManager.liteMode ) {
			
		
			bool allGrounded = myController.isAllGrounded;
			
			if( allGrounded && !lastAllGrounded && isPlayerVehicle ) {
				myController.puffWheels();
			}
			
			
			lastAllGrounded = allGrounded;

		}
		
	}
	
	/// <summary>
	/// True while doUnstick holds the vehicle frozen at a restoration point.
	/// </summary>
	public bool isWaitingForRestore {
		get {
			return _isUnsticking;
		}
	}

	/// <summary>
	/// Normalises degrees to the range −180 to 180. 370 gives 10, and 270 gives −90.
	/// </summary>
	private float fixAngle( float inAngle ) {
		while( inAngle > 360 ) {
			inAngle -= 360;
		}
		while( inAngle < 0 ) {
			inAngle += 360;
		}
		if( inAngle > 180 ) {
			inAngle = inAngle - 360;
		}
		return inAngle;
	}
	
	/// <summary>
	/// Bearing of a point relative to the vehicle's heading, as a fraction of a full turn in −0.5
	/// to 0.5, positive to the right. A point straight to the right gives 90° / 360 = 0.25.
	/// </summary>
	private float relativeAngleToPoint( Vector3 inPoint ) {
		
		Vector3 retVec = inPoint - _transform.position;
		
		float retFloat = Mathf.Atan2( retVec.x, retVec.z ) * Mathf.Rad2Deg;
		
		retFloat -= _transform.eulerAngles.y;
		
		
		return fixAngle( retFloat ) / 360f;
	}
	
	/// <summary>
	/// Builds wanted inputs for this physics step. Waypoint steering, braking, avoidance,
	/// reversing, stuck handling and pickup seeking only run when m_AIEnabled is set. The player
	/// vehicle still gets wrong-way detection and the per-car cache.
	/// </summary>
	private void doControls() {
		
		// Halving rather than resetting lets last step's inputs fade, so brief spikes in braking
		// or steering are smoothed over a few steps.
		WantedAngle *= 0.5f;
		WantedSpeed = 1;
		WantedHandbrake *= 0.5f;
		WantedBrake *= 0.5f;
		
		
		ffc++;
		
		
		obstacleLeft = false;
		obstacleRight = false;
		obstacleFrontLeft = false;
		obstacleFrontRight = false;
		obstacleFront = false;
		obstacleBehindLeft = false;
		obstacleBehindRight = false;
		itsPlayer = false;
		obstacleBehind = false;
		
		_nav_leftTurnIsForPickup = false;
		_nav_rightTurnIsForPickup = false;
		_nav_sideVehicleIsAhead = false;
		_nav_isAvoiding = false;
		
		float myForwardDistance = m_AI_avoidance_check_forward_distance;
		
		
		// Without a next waypoint, both aim points lie straight ahead, which keeps the vehicle
		// driving forward.
		Vector3 currTargPoint = _transform.position + _transform.forward;
		Vector3 nextTargPoint = currTargPoint + _transform.forward * 20;
		
		
		if( nextWaypoint != null ) {
			currTargPoint = nextWaypoint.transform.position;
			if( futureWaypoint != null ) {
				nextTargPoint = futureWaypoint.transform.position;
			}
		}
		
		if( doDebug ) {
			if( nextWaypoint != null ) {
				beacon4.transform.position = currTargPoint;
				beacon5.transform.position = nextTargPoint;
			}
			else {
				beacon4.transform.position = Vector3.zero;
				beacon5.transform.position = Vector3.zero;
			}
		}
		
		
		// Squared radii of 25 and 50 units. They decide how much steering shifts from the target
		// toward the waypoint after it.
		float distCutoff_One = ( 25 * 25 );
		float distCutoff_Two = (50 * 50);
		
		
		float distToNext = (currTargPoint - _transform.position).sqrMagnitude;

		
		bool passedWayFirstCutoff = ( distToNext < distCutoff_One );
		bool passedWaySecondCutoff = ( distToNext < distCutoff_Two );
		
		
		float relAngle = relativeAngleToPoint( currTargPoint );
		float relAngleNext = relativeAngleToPoint( nextTargPoint );
		
		
		// Shifts both aim points sideways against the upcoming turn. With relAngleNext 0.05, the
		// factor is −1.4, a 1.4-unit shift to the left. It is capped at 2 units.
		if( relAngleNext != 0 && myController.isGrounded ) {
			
			float mod_factor = -( 14 * 2 ) * relAngleNext;
			if( Mathf.Abs( mod_factor ) > 2 ) {
				mod_factor  = 2 * Mathf.Sign( mod_factor );
			}
			
			currTargPoint = currTargPoint + base.transform.right * mod_factor;
			nextTargPoint = nextTargPoint + base.transform.right * mod_factor;
			
		}
		
		Vector3 targetDirVector = ( nextTargPoint - currTargPoint ).normalized;
		targetDirVector.y = 0;
		Vector3 forward = base.transform.forward;
		forward.y = 0;
		Vector3 toTargetDir = (currTargPoint - _transform.position).normalized;
		toTargetDir.y = 0;
		// angDirFactor is 0 when the vehicle points along the track segment and reaches 2 when it
		// points the opposite way. angposFactor measures the same against the direction to the
		// target.
		float angDirFactor = 1f - Vector3.Dot( targetDirVector, forward );
		float angposFactor = 1f - Vector3.Dot( forward, toTargetDir );
		// Squared distance moved since the last step divided by the step length. It acts as a
		// speed term that makes braking stronger when moving fast.
		float posDiff = ( lastPosition - _transform.position ).sqrMagnitude / ( Time.fixedDeltaTime );
		
		float vel_xz = base.transform.InverseTransformVector( base.GetComponent<Rigidbody>().velocity ).z;

		isReversing = _reverseTime > -1;
		
		bool isIntroOrInit = RaceManager.lastRace.myState == RaceHandler.RaceState.INTRO || RaceManager.lastRace.myState == RaceHandler.RaceState.INIT;
		
		// Reversing, and the braking or repathing tied to it, is allowed only during play, at
		// least 1 second after the last reverse, and outside flashes and cinematics.
		bool letReverse = !isIntroOrInit && !isReversing && ( _timeSinceReverse > 1 || _timeSinceReverse == -1) && !isFlashing && !doingCinematic;
		
		// Fires a single free boost once the player has completed all four tutorial lessons and
		// the race has left its intro.
		if( !isIntroOrInit && !doneIntroBoost && isPlayerVehicle && RaceManager.doneBoostExample && RaceManager.doneDriftExample && RaceManager.doneBoostExample2 && RaceManager.doneDriftExample2 ) {
			doneIntroBoost = true;
			myController.useNos( false, false, false, false, true );
			SoundHandler.playClip( SoundHandler.Sounds.weap_cannon );
		}
		
		
		// A target more than 0.4 of a turn away, 144°, means the vehicle faces the wrong way. It
		// is moved back to a waypoint without the frozen drop.
		if( (Mathf.Abs(relAngle) > 0.4f && !doingCinematic && myController.isGrounded) ) {
			
			doUnstick(true, false );
			
			if( isPlayerVehicle ) {
				Instructor.flash( "",false, false );
				Instructor.flash( "",false, false );
				Instructor.flash( TT.red("WRONG WAY!") ,false, false );
			}
		}
		
		
		// When play starts, the player takes over from AI driving. In the first race, opponents
		// remove themselves.
		if( RaceManager.lastRace != null && RaceManager.lastRace.myState == RaceHandler.RaceState.PLAYING ) {
				if( isPlayerVehicle ) {
					if( !switchedPlayerControls ) {
						switchedPlayerControls = true;
						m_AIEnabled = false;
					}
				}
				else if( RaceManager.isFirstRace ) {
					gameObject.SetActive( false );
				}
		}
		
		if( isPlayerVehicle ) {
			
			// Only the player fills the cache; AI racers read it in FixedUpdate.
			for( int i = 1; i < RaceManager.lastRace.spawnedCars.Count; i++ ) {
				Motorcycle_Controller inController = RaceManager.lastRace.spawnedCars[i];
				float relAngle_towards = relativeAngleToPoint( inController.transform.position );
				float otherCarDistance = ( inController.transform.position - base.transform.position ).sqrMagnitude;
				
				cachedVehicleAngles[i] = relAngle_towards;
				cachedVehicleDistances[i] = otherCarDistance;
				
				if( cachedVehicleTransforms[i] == null ) {
					cachedVehicleTransforms[i] = inController.transform;
				}
			}
			
		}

		
		
		if( m_AIEnabled ) {
			
			// An AI tries to fire only while steering nearly straight, under 0.2 of a turn, so
			// launches follow the vehicle's heading.
			if( Mathf.Abs( WantedAngle ) < 0.2 ) {
				launchCurrentWeapon( true );
			}
			
			if( !_ignoreOtherCars ) {
				// Once the player is found nearby, itsPlayer stops further cars from being
				// examined in this step.
				foreach( Motorcycle_Controller car in RaceManager.lastRace.spawnedCars ) {
					if(  car != myController && car != null && !( car.competitor.isWaitingForRestore ) && !itsPlayer ) {
						
						Vector3 offsetz = base.transform.InverseTransformPoint( car.transform.position );
						
						bool isPlayerVehicleCheck = !car.isAI;
						
						// Zones in local space, with m_AI_avoidance_check_forward_distance 6:
						// beside means |z| < 3.6, in front 3.6 < z < 9 and behind −9 < z < −3.6.
						// Sideways reach is m_AI_avoidance_check_side_distance. A car at (−2, 0,
						// 1) sets obstacleLeft and counts as ahead.
						if( Mathf.Abs( offsetz.y ) < 6 ) {
														
							if( Mathf.Abs( offsetz.z ) < (myForwardDistance*0.6f) ) {
								//on side
								if( offsetz.x > -m_AI_avoidance_check_side_distance && offsetz.x <= 0 ) {
									
									if( isPlayerVehicleCheck ) {
										itsPlayer = true;
									}
									obstacleLeft = true;
									_nav_sideVehicleIsAhead = offsetz.z > 0;
									if( doDebug ) {
										Debug.Log ( "the vehicle on my left is " + car.gameObject );
									}	
								}
								
								if( offsetz.x < m_AI_avoidance_check_side_distance && offsetz.x > 0 ) {
									
									if( isPlayerVehicleCheck ) {
										itsPlayer = true;
									}
									
									obstacleRight = true;
									_nav_sideVehicleIsAhead = offsetz.z > 0;
									
									if( doDebug ) {
										Debug.Log ( "the vehicle on my right is " + car.gameObject );
									}
								}
								
							}
							
							if( offsetz.z > (myForwardDistance * 0.6f) && offsetz.z < (myForwardDistance * 1.5f) ) {
								
								if( offsetz.x > -m_AI_avoidance_check_side_distance && offsetz.x <= 0 ) {
									if( isPlayerVehicleCheck ) {
										itsPlayer = true;
									}
									obstacleFrontLeft = true;
								}
								
								if( offsetz.x > 0 && offsetz.x < m_AI_avoidance_check_side_distance ) {
									
									
									if( isPlayerVehicleCheck ) {
										itsPlayer = true;
									}
									obstacleFrontRight = true;

								}
								
								if( Mathf.Abs( offsetz.x ) < m_AI_avoidance_check_side_distance ) {

									if( isPlayerVehicleCheck ) {
										itsPlayer = true;
									}

									obstacleFront = true;

								}
								
							}
							
							if( offsetz.z < -( myForwardDistance * 0.6f ) && offsetz.z > -( myForwardDistance * 1.5f ) ) {


								if( offsetz.x > -m_AI_avoidance_check_side_distance && offsetz.x <= 0 ) {
									if( isPlayerVehicleCheck ) {
										itsPlayer = true;
									}
									obstacleBehindLeft = true;
								}
											
								if( offsetz.x > 0 && offsetz.x < m_AI_avoidance_check_side_distance ) {
									
									
									if( isPlayerVehicleCheck ) {
										itsPlayer = true;
									}
									obstacleBehindRight = true;
								}
								
								if( Mathf.Abs( offsetz.x ) < m_AI_avoidance_check_side_distance ) {
									if( isPlayerVehicleCheck ) {
										itsPlayer = true;
									}
									obstacleBehind = true;
								}
								
							}
							
						}
					}
				}
		
			}
			
			// Pickup turns also count as avoiding, so starting or ending a pickup detour triggers
			// an immediate repath.
			_nav_isAvoiding = _nav_leftTurnIsForPickup || _nav_rightTurnIsForPickup || _nav_sideVehicleIsAhead || 
				obstacleLeft || obstacleRight || obstacleBehind || obstacleBehindLeft || obstacleBehindRight || obstacleFront || obstacleFrontLeft || obstacleFrontRight;
			
			// Avoidance is ignored over the first two waypoints, so the starting grid does not
			// cause repath storms.
			if( currentID < 2 ) {
				_nav_isAvoiding = false;
			}
			
			bool avoidingChanged = (_nav_lastAvoiding != _nav_isAvoiding );
			
			// Re-chooses the current target every 7 steps or as soon as avoidance starts or stops,
			// using the obstacle side found above.
			if( ffc % 7 == 0 || avoidingChanged ) {
				if( !isReversing && letReverse ) {
					if( passedWayFirstCutoff ) {
						_has_reached_one_waypoint = true;
					}
					
					findNextWaypoint( false, true );	
					
					if( doDebug && avoidingChanged ) {
						Debug.Log( "instant repath " + _nav_isAvoiding + " " + _nav_lastAvoiding );
					}
				}
			}

			
			// Counts down until reversing ends at -1. A bike is then put back into gear 0.
			if( _reverseTime > -1 ) {
				_reverseTime -= Time.fixedDeltaTime;
				if( _reverseTime <= -1 ) {
					_reverseTime = -1;
					if( myController.isBike ) {
						myController.gear = 0;
					}
				}
			}
			
			if( _reverseTime == -1 ) {
				_timeSinceReverse += Time.fixedDeltaTime;
			}
			else {
					_timeSinceReverse = -1;
			}
			
			float steeringAmount = 0.022f;
			float steeringAmountSmall = 0.022f;
			float biasFactor = 0;
			
			if( !_isUnsticking ) {
				
				float brake_amount = 0;
				float ebrake_amount = 0;
				
				
				// Braking grows with misalignment and speed and shrinks with distance. At 20 units
				// away, with angDirFactor 0.5 and posDiff 40, this gives 0.5 × 0.05 × 40 = 1,
				// added as 0.94.
				float hyp = Mathf.Sqrt( distToNext * 1 );
				
				if( hyp < 1 ) {
					hyp = 1;
				}
				
				float distanceFactor = hyp;
				
				if( distanceFactor < 1 ) {
					distanceFactor = 1;
				}
				
				distanceFactor = 1 / distanceFactor;

				
				brake_amount += angDirFactor * distanceFactor * posDiff;
				
				if( brake_amount > 0 ) {
					WantedBrake = WantedBrake + Mathf.Clamp ( brake_amount , 0, 0.94f );
				}
				
			
				if( myController.isBike ) {
					
					int diff_x = 0;
					
					
					// Bikes handbrake in proportion to misalignment. In sharp turns, over 0.284 of
					// a turn, they pulse fully every diff_x steps instead, so angDirFactor 0.35
					// pulses every third step.
					ebrake_amount = angDirFactor * 0.26f ;
					
					if( Mathf.Abs ( WantedAngle ) > 0.284f ) {
						
						diff_x = (int)( angDirFactor * 10 );
						
						if( diff_x > 0 ) {
							ebrake_amount = ( ffc % diff_x == 0 ? 1 : 0 ) ;
						}
					}
							
				}
				else if( _nav_isAvoiding ) {
					// Cars only pulse the handbrake while avoiding, on every fourth step.
					ebrake_amount = ( ffc % 4 == 0 ? 1 : 0);
				}
				
				
				if( ebrake_amount > 0 ) {
					WantedHandbrake = ebrake_amount;
				}
				
				
		
			
				float angle = relativeAngleToPoint( currTargPoint );
				float angleNext = relativeAngleToPoint( nextTargPoint );
				
				float angle_to_use = angle;
				float ang_weighting = 1;
				float nx_weighting = 0;
				
				// Between 25 and 50 units the aim is 80% target and 20% next waypoint. Inside 25
				// units it is 40% and 60%, which turns the vehicle in before reaching the target.
				if( passedWaySecondCutoff && !passedWayFirstCutoff ) {
					ang_weighting = 0.8f;
					nx_weighting = 0.2f;
				}
				if( passedWaySecondCutoff && passedWayFirstCutoff ) {
					ang_weighting = 0.4f;
					nx_weighting = 0.6f;
				}
				
				angle_to_use = ( ang_weighting * angle ) + ( nx_weighting * angleNext );
			
				WantedAngle = angle_to_use;
			
			}
			
			bool isCloseToStuckPlayer = false;
			
			// Flags an AI whose player is 3 to 5 units ahead and within 5 units sideways,
			// typically pressing against a stopped player.
			if( !isPlayerVehicle && Motorcycle_Controller.playerCar != null ) {
				Vector3 playerPosition = Motorcycle_Controller.playerCar._thisTransform.position;

				Vector3 relativePos = myController._thisTransform.InverseTransformPoint(playerPosition);
				
				bool withinX = Mathf.Abs ( relativePos.x ) < 5f;
				bool withinZ = Mathf.Abs ( relativePos.z ) < 5f;
				bool isForward = relativePos.z > 3;
				
				bool withinDistance = relativePos.z < 20;
				
				if( withinX && withinZ && isForward && withinDistance ) {
					isCloseToStuckPlayer = true;
				}
				
			}
			
			

			
			// Avoidance adds 0.022 of a turn, about 8°, away from the blocking side. A car
			// alongside takes priority over one in front, and one in front over one behind.
			if( !isReversing ) {
				if( isCloseToStuckPlayer ) {			
					float mySign = Mathf.Sign ( WantedAngle );
					if( mySign == 0 ) {
						mySign = 1;
					}
					WantedAngle = WantedAngle + (steeringAmountSmall * mySign);
					// Bleeds 10% of speed per step while turning away from the player.
					myController.body.velocity = myController.body.velocity * 0.9f;
				}
				else if( obstacleLeft || obstacleRight ) {
					
					if( obstacleLeft ) {
						WantedAngle = WantedAngle + (steeringAmount);
					}
					else if( obstacleRight ) {
						WantedAngle = WantedAngle + -(steeringAmount);						
					}
				}
				else if( obstacleFrontLeft || obstacleFrontRight ) {
					
					if( obstacleFrontLeft ) {
						WantedAngle = WantedAngle + (steeringAmountSmall);
					}
					else if( obstacleFrontRight ) {
						WantedAngle = WantedAngle + -(steeringAmountSmall);						
					}
					
				}
				else if( obstacleBehindLeft ) {
					WantedAngle = WantedAngle + (steeringAmountSmall);

				}
				else if( obstacleBehindRight ) {
					WantedAngle = WantedAngle + -(steeringAmountSmall);
				}
			}
			else {
				isReversing = true;
				WantedBrake = 0;
				WantedHandbrake = 0;
				// Reversing drops the brakes and later negates speed, giving −0.84 throttle.
				WantedSpeed = 0.84f;
			}
			
			if( !letReverse && WantedBrake > 0 ) {
				WantedBrake = 0;
			}
			
			// During play, a vehicle that moves less than about 0.15 units per step accumulates
			// noMoveTime. After 1.44 seconds it starts reversing, and after 4 seconds it is
			// restored to a waypoint.
			if( RaceManager.midRace && !isIntroOrInit && !_isUnsticking &&  _timeSinceReverse > 2 && !isFlashing && !doingCinematic ) {
				float posDiff_neat = ( lastNoMovePosition - base.transform.position ).sqrMagnitude;
				if( posDiff_neat < 0.022f ) {
					noMoveTime += Time.fixedDeltaTime;
					if( noMoveTime > 4 ) {
						
						// A second stall within 8 seconds of a restore is restored at once and
						// clears the timer.
						if( lastRestoredTime > -1 && Time.time < lastRestoredTime + 8 ) {
							lastRestoredTime = -1;
							doUnstick( true, true );
						}
						else if( Mathf.Abs ( relativeAngleToPoint( currTargPoint ) ) > 0.14f ) {
							
							lastRestoredTime = Time.time;
						
							doUnstick( true, true );
							
						}
						else {
							
							lastRestoredTime = Time.time;
						
							doUnstick( true, true );
							// When already facing the target, under 0.14 of a turn, the vehicle is
							// also turned to look at it after the restore.
							base.transform.LookAt( currTargPoint );
						}
					}
					
					if( noMoveTime > 1.44f && !isReversing && _timeSinceReverse > 4 ) {
						_reverseTime = 5.2f;	
					}
					
				}
				else {
					noMoveTime = 0;
				}
				
				lastNoMovePosition = base.transform.position;
			}
			else {
				noMoveTime = 0;
			}
			
			if( isReversing ) {
				WantedSpeed *= -1;
			}
			
			// An AI with no weapon steers full lock toward the nearest pickup. The pickup must lie
			// between 6 and 24 units ahead and 1.4 to 7 units to the side.
			if( currentWeapon == WeaponType.weapon_none ) {
				CObject myObject = CObjectManager.findNearestPickup( gameObject, m_AI_bonus_check_radius );
				if( myObject != null ) {
					// A reservation lasting 0.25 seconds stops several AIs from swerving for the
					// same pickup. The reserving racer may keep renewing it.
					if( myObject.reservedTime < Time.time || myObject == myReservedObject ) { 
						
							Vector3 local_Position = _transform.InverseTransformPoint( myObject.transform.position );
						
						if( Mathf.Abs( local_Position.y ) < 6 && local_Position.z > myForwardDistance && local_Position.z < m_AI_bonus_check_radius ) {
							
							if( local_Position.x < -1.4f && local_Position.x > -m_AI_bonus_check_side_distance ) {
								WantedAngle = -1;
								_nav_leftTurnIsForPickup = true;
							}
							
							if( local_Position.x > 1.4f && local_Position.x < m_AI_bonus_check_side_distance ) {
								WantedAngle = 1;
								_nav_rightTurnIsForPickup = true;
							}
							
							myReservedObject = myObject;
							myReservedObject.lastReservedBy = myID;
							myReservedObject.reservedTime = Time.time + 0.25f;

						}
					}
				}
				
				// The hold is released as soon as this racer targets a different pickup or none.
				if( myReservedObject != myObject || myReservedObject == null || myObject == null ) {
					if( myReservedObject != null ) {
						myReservedObject.reservedTime = 0;
					}
				}	
			}
		}
		
		artificialTurnForce = 4;
		
		
		// Intro, cinematic and frozen restore override all driving with zero throttle and
		// steering, full handbrake and 2% velocity damping per step.
		if( isIntroOrInit || doingCinematic || _isUnsticking ) {
			WantedBrake = 0;
			WantedAngle = 0;
			WantedSpeed = 0;
			WantedHandbrake = 1;
			
			myController.body.velocity = myController.body.velocity * 0.98f;
		}
		
		// Input reaches the controller only for AI driving or cinematics. The player's own input
		// otherwise passes through unchanged.
		if( m_AIEnabled || doingCinematic ) {
			updateVehicleValues();
		}
		
			// Spins the body around its up axis in the direction rolled by weaponSpinoutTime until
			// that time passes.
			if( _weaponSpinoutTime > Time.time ) {
				if( _nextSpinoutLeft ) {
					myController.body.AddTorque( Quaternion.identity * myController.body.transform.up * m_Steering_Spinout_Torque * 1 );
				}
				else {
					myController.body.AddTorque( Quaternion.identity * myController.body.transform.up * m_Steering_Spinout_Torque * -1 );
				}
			}

		
		// Pulses the handbrake every fourth step while a weapon-induced skid lasts.
		if( _weaponSkidTime > Time.time ) {
			WantedHandbrake = (_fixedFrameCount % 4 == 0 ? 1 : 0);
		}

		_nav_lastAvoiding = _nav_isAvoiding;
		
		lastPosition = _transform.position;
		lastPositionSet = true;
	}
	
	
	/// <summary>
	/// Turns wanted inputs into controller values. Steering is squared with its sign kept, which
	/// softens small corrections: for a car, WantedAngle 0.02 gives 0.2 and then 0.04. Brake and
	/// handbrake are clamped to 0–1.
	/// </summary>
	private void updateVehicleValues() {
		
		float WAcopy = WantedAngle;
		float WScopy = WantedSpeed;
		float WBcopy = Mathf.Clamp01( WantedBrake);
		float WHcopy = Mathf.Clamp01( WantedHandbrake );
		
		// Bikes use gear 0 to reverse and gear 1 to drive, and are forced back to gear 1 after
		// reversing.
		if( myController.isBike ) {
			if( isReversing ) {
				myController.gear = 0;
				WantedBrake = 0;
				WantedHandbrake = 0;
			}
			else if( myController.gear == 0 ) {
				myController.gear = 1;	
			}
			
			
			
			// Bikes use a gain of 28, so 0.02 gives 0.56 and then 0.3136. Their throttle is scaled
			// to 40%.
			WAcopy = (Mathf.Pow ( Mathf.Clamp( WantedAngle * 28, -1, 1), 2 )) * Mathf.Sign( WantedAngle ) ;
			
			WScopy = WantedSpeed * 0.4f;
		}
		else {
			myController.gear = 1;
			WAcopy = (Mathf.Pow ( Mathf.Clamp( WantedAngle * 10, -1, 1), 2 )) * Mathf.Sign( WantedAngle ) ;
		}
		
		myController.setValues( WScopy, WAcopy, WBcopy, WHcopy );
		
	}
	

	/// <summary>
	/// For the player only, judges hits from the horizontal relative velocity along the contact
	/// normal. Static objects above 22 cause a crash, and bodies whose name contains "_car" above
	/// 12 count as a takedown.
	/// </summary>
	void OnCollisionEnter( Collision coll ) {
		
		if( isPlayerVehicle ) {
		
			if( coll.contacts != null && coll.contacts.Length > 0 ) {
				if( !GameManager.liteMode ) {
				
					if( isPlayerVehicle ) {
						Puff.makePuff (coll.contacts[0].point);
					}
				}
				
				bool sideCollide = false;
				
				if( coll.rigidbody != null && coll.rigidbody.name.IndexOf ("_car") > -1 ) {
					sideCollide = true;
				}
				
				if( !myController.isAI ) {
					if( coll.rigidbody == null || sideCollide ) {
						
						Vector3 relativeVelocity = coll.relativeVelocity;
						relativeVelocity.Scale( new Vector3( 1, 0, 1) );
						float sqrmag = Vector3.Dot( coll.contacts[ 0 ].normal, relativeVelocity );
						
						if( !sideCollide && sqrmag > 22 ) {
							myController.notifyBreakage( null );
						}
						if( sideCollide && sqrmag > 12 ) { 
							doTakedown( coll );
						}
					}
				}
			}
		}
		
	}
	
	
	/// <summary>
	/// Finds a waypoint near the vehicle, walking backward past claimed ones and missing ones. A
	/// miss steps back 2 and a claim steps back 1, for up to 6 retries, after which the last result
	/// is returned as it is.
	/// </summary>
	RaceWaypoint findUnclaimedWaypoint( int startIndex, int inCount = 0 ) {
		
		RaceWaypoint way = RaceManager.lastRace.getClosestWaypoint( _transform.position - Vector3.up * m_UnstickHeight, wrapWaypoint(startIndex), 0, RaceWaypoint.WaypointLocation.loc_either );
		
		if( way == null ) {
			Debug.Log ("error getting waypoint with id " + startIndex);
		}
		
		if( inCount < 6 ) {
			if( way == null ) {
				Debug.Log ("no such waypoint " + startIndex + " (" + this + ")");
				return findUnclaimedWaypoint( wrapWaypoint(startIndex - 2), inCount + 1 );
			}
			if( way.m_isClaimed ) {
				return findUnclaimedWaypoint( wrapWaypoint(startIndex - 1), inCount + 1 );
			}
			
			
			return way;
			
		}
		return way;
		
	}
	
	/// <summary>
	/// Moves the vehicle back onto the track. With inGotoWaypoint, it goes to a free waypoint at or
	/// behind its current one, optionally frozen until the area clears. Without it, the vehicle is
	/// turned around and its velocity reversed.
	/// </summary>
	public void doUnstick( bool inGotoWaypoint = false, bool doTheJingleThing = true ) {
		
		// Both global switches block every restore, including the height-based one in
		// checkIfStuck.
		if( disableUnstick || Motorcycle_Controller.disableRestore ) {
			return;
		}
		
		if( isFlashing ) {
			stopFlash();
		}
		
		if( doingTimeeffects ) {
			cancelSlowTime();
		}
		
		doFlash();
		
		timeSinceUntick = 0;
		
		if( currentWaypoint != null ) {
		
			myController.body.velocity = Vector3.zero;
 			myController.body.angularVelocity = Vector3.zero;
				
				if( inGotoWaypoint ) {
					
					if( isPlayerVehicle ) {
						Puff.makePuffBus( _transform.position, _transform.rotation );
					}
					
					// Ends any roulette at once so the weapon is settled before the vehicle is
					// moved.
					updateRandomWeapon( true );
					
					if( doTheJingleThing ) {
						// The frozen drop waits at least 0.1 seconds and then for nearby cars to
						// clear in updateUnstick.
						_isUnsticking = true;
						_unstickDropTime = Time.time + 0.1f;
						myController.body.constraints = RigidbodyConstraints.FreezeAll;
					}
					
					// Claimed so another racer restoring at the same time picks a different point.
					// updateUnstick releases it.
					_unstickRestorationPoint = findUnclaimedWaypoint( currentID, 0 );
					_unstickRestorationPoint.m_isClaimed = true;
					
					// Shifts progress back by the distance stepped back. With currentWaypoint
					// index 12, restoration index 10 and targetID 13, setWaypoint(11) leaves
					// currentID 11 and targetID 12.
					int offset = currentWaypoint.m_Index - _unstickRestorationPoint.m_Index;
					
					setWaypoint( targetID - offset, 0, RaceWaypoint.WaypointLocation.loc_either );
					
					_transform.position = _unstickRestorationPoint.transform.position + Vector3.up * m_UnstickHeight;
					_transform.LookAt( nextWaypoint.transform );
					
					if( doTheJingleThing ) {
					
					// Saves the placed orientation for the wobble in updateUnstick, and shows the
					// hook models while the vehicle hangs.
					_angles_placed_for_chain = _transform.eulerAngles;
					if( weapon_hook != null ) {
						_angle_of_chain = weapon_hook.transform.eulerAngles;
					}
					else {
						_angle_of_chain = base.transform.localEulerAngles;
					}
									
					hideWeaponDetails();
					if( weapon_detail_hookholder != null ) {
						weapon_detail_hookholder.gameObject.SetActive( true );
					}
					if( weapon_hook != null ) {
						weapon_hook.gameObject.SetActive( true );
					}
					
					}
				}
				else {
					_transform.forward = _transform.forward * -1;
					myController.body.velocity *= -1;
					if( isPlayerVehicle ) {
						Puff.makePuff( _transform.position );
					}
				}
		}
		else {
			Debug.LogError( "Vehicle " + this + " having trouble finding a single waypoint... " );
		}
	}
	
	/// <summary>
	/// Holds a frozen vehicle wobbling at its restoration point until no active racer is within
	/// 34.4 units. It then releases the constraints, gives full throttle and a boost, and frees the
	/// claimed waypoint.
	/// </summary>
	private void updateUnstick() {
		
		if( _isUnsticking && Time.time > _unstickDropTime ) {
			
			int nearbyCount = 0;
			
			foreach( Motorcycle_Controller car in RaceManager.lastRace.spawnedCars ) {
				if( car != myController && !car.competitor.isWaitingForRestore ) {
					float carDistance = ( car.transform.position - _transform.position ).magnitude;
					if( carDistance < 34.4f ) {
						nearbyCount++;
					}
				}
			}
			
			// Wobbles the placed orientation by up to 5° on pitch and roll.
			_transform.eulerAngles = _angles_placed_for_chain + new Vector3( Mathf.Cos( Time.time ) * 5, 0, Mathf.Sin( Time.time ) * 5 );
			if( weapon_hook != null ) {
				weapon_hook.transform.eulerAngles = _angle_of_chain;
			}
			
			if( nearbyCount == 0 ) {
				myController.body.constraints = RigidbodyConstraints.None;
				_isUnsticking = false;
				myController.setValues( 1, 0, 0, 0 );
				myController.useNos( false, false, false, false, true );
				if( _unstickRestorationPoint != null ) {
					_unstickRestorationPoint.m_isClaimed = false;
				}
				if( isPlayerVehicle ) {
					Puff.makePuff( _transform.position );
				}
				hideWeaponDetails();
				// Re-grants the held weapon, forced, because hideWeaponDetails also hid its model.
				if( currentWeapon != WeaponType.weapon_none ) {
					setWeapon( currentWeapon, true );
				}
			}
		}
	}
	
	/// <summary>
	/// Runs once per racer. It pushes currentID far past any unfinished racer, announces the
	/// finish, and hands the player's vehicle to the AI.
	/// </summary>
	public void finishRace() {
		
		if( !m_finishedRace ) {
	
			m_finishedRace = true;
			
			// The bonus depends on finishing position. With 20 waypoints and position 1, it adds
			// 20 × 5 × 100 = 10000, so finished racers stay ahead in distance ordering.
			currentID += RaceManager.lastRace.highestWaypointIndex * (6 - RaceManager.getPositionForCompetitor( myID )) * 100;
			
			targetID = currentID + 1;
			setWaypoint( currentID );
			
			if( isPlayerVehicle ) {
				Instructor.flash("",false, false);
				Instructor.flash("",false, false);
				Instructor.flash("You finished " + TT.green( RaceManager.stringFromPosition( RaceManager.getPositionForCompetitor(  myID ) ) ),false, false);
				cancelSlowTime();
				endCinematic();
				Instructor.saveDistanceDriven();
				RaceManager.raceEnded( RaceManager.currentRace, RaceManager.isFirstRace );
			}
			else {
				if( !Instructor.lastWasFinishedMessage ) {
					Instructor.flash(" ",false, false);
					Instructor.flash(" ",false, false);
					Instructor.flash(" ",false, false);
				}
				Instructor.flash("Player " + TT.blue( "" + (myID + 1) ) + " finished!",false, false);
				Instructor.lastWasFinishedMessage = true;
			}
			AIOutro();	
			
		}
	}
	
	/// <summary>
	/// Lets the AI drive the player's vehicle after the finish and disables the CarMain component
	/// if present.
	/// </summary>
	public void AIOutro() {
		if( isPlayerVehicle ) {
			
			m_AIEnabled = true;
			
			CarMain cm = GetComponent<CarMain>();
			
			if( cm != null ) {
				cm.enabled = false;
			}
			
		_raceFinishTimeoutTime = Time.time + m_raceFinishTimeoutDelay;
			myHud.hideWeaponIcons();
		}
	}

	public bool isFirstAIVehicle {
		get {
			return ( this == RaceManager.lastRace.getFirstAICar() );
		}
	}

	
	/// <summary>
	/// Distance value registered with RaceManager each step: completed waypoints plus the fraction
	/// toward the next. currentID 12 with 0.75 gives 12.75.
	/// </summary>
	private float weightedDistance() {
		
		if( nextWaypoint != null ) {
		
			float currentDistance = currentID;
			
			currentDistance += percentToNextWaypoint();
			
			return currentDistance;
		}
		return 0;
	}
	
	void OnTriggerEnter( Collider obj ) {
		ProcessTriggers( obj );
	}
	
	/// <summary>
	/// Handles track borders and waypoint triggers. A waypoint trigger counts only when its index
	/// equals the wrapped targetID, so triggers hit out of order do not advance progress.
	/// </summary>
	void ProcessTriggers( Collider obj, bool stay = false ) {

		if( obj.gameObject.name == "BorderTrigger" && obj.gameObject.activeSelf && obj.gameObject.activeInHierarchy ) {
			notifyBreakage (false);
		}
		
		

		if( obj.gameObject.name.IndexOf("x_race_") == 0 ) {
			
			RaceWaypointTrigger hit = obj.gameObject.GetComponent<RaceWaypointTrigger>();
			
			if( hit != null && hit.myIndex == wrapWaypoint( targetID ) ) {
				if( doDebug ) {
					Debug.Log ("vehicle " + myID + "reached waypoint via trigger " + obj.name );
				}
				
				_has_reached_one_waypoint = true;				
				findNextWaypoint();
			}
			else if( doDebug ) {
				Debug.Log ("TIS " + hit + " " + hit.myIndex + " vs " + targetID + " wrapped " + wrapWaypoint(targetID) );
			}
		}
	}
	
	/// <summary>
	/// After the first quarter second, a vehicle rolled between 70° and 290° for over 40
	/// consecutive checks is set upright and lifted one unit.
	/// </summary>
	private void applyTractionControl() {
		
		if( Time.time > _startTime + 0.25f ) {
			if( myController.getRollDegrees() > 70 && myController.getRollDegrees() < 290 ) {
				_upsideDownCount++;
				if( _upsideDownCount > 40 && RaceManager.lastRace.active ) {
					myController.setRollDegrees( 0 );
					_transform.localPosition += Vector3.up;
				}
			}
			else {
				_upsideDownCount = 0;
			}
		}
	}
	
	/// <summary>
	/// Sets whether an AI is within m_AI_player_distance_threshold of the player and scales AI
	/// motor power. The player instead triggers the shared position recalculation.
	/// </summary>
	private void calculatePositionAndElasticity() {
		
		if( !isPlayerVehicle ) {
			if( Motorcycle_Controller.playerCar != null ) {
				float playerDistance = ( Motorcycle_Controller.playerCar.transform.position - _transform.position ).sqrMagnitude;
				m_AI_near_player = playerDistance < m_AI_player_distance_threshold * m_AI_player_distance_threshold;
			}
		}
		else {
			m_AI_near_player = true;
		}
		
		_elastic_AI_multiplier = 1;
		
		if( isPlayerVehicle ) {
			RaceManager.recalculatePositions();
		}
		else {
			if( m_AIEnabled ) {
				float myPosition = RaceManager.getPositionForCompetitor( myID );
				float playerPosition = RaceManager.getPositionForCompetitor( 0 );
				cachedPosition = myPosition;
				float positionDiff = playerPosition - myPosition;
				// With the player in position 4 and this AI in 2, the difference is 2. An offset
				// of −1 then slows the AI to 0.64, while an offset of 3 speeds it to 3.4. Equal
				// values keep 1.
				if( positionDiff > myOffset ) {
					_elastic_AI_multiplier = 0.64f;
				}
				if( positionDiff < myOffset ) {
					_elastic_AI_multiplier = 3.4f;
				}
			}
			
			if( myController.isAI ) {
				// Early in the first race, or during an evaluation, AIs run at 10% power;
				// otherwise the first 7 waypoints stagger them from 0.4 to 0.8 by slot.
				if( ( RaceManager.isFirstRace && !RaceManager.doneBoostExample ) || Landenex_Eval.doingEval ) {
					_elastic_AI_multiplier = 0.1f;
				}
				else if( targetID < 7 ) {
					if( myID == 1 ) { _elastic_AI_multiplier = 0.4f; }
					if( myID == 2 ) { _elastic_AI_multiplier = 0.5f; }
					if( myID == 3 ) { _elastic_AI_multiplier = 0.6f; }
					if( myID == 4 ) { _elastic_AI_multiplier = 0.7f; }
					if( myID == 5 ) { _elastic_AI_multiplier = 0.8f; }
				}
				
				// Slots 1 and 2 get 2.6 over the first 10 waypoints of race number 0, overriding
				// the values above.
				if( targetID < 10 && myID <= 2 && RaceManager.lastRace.raceNumber == 0 ) {
					_elastic_AI_multiplier = 2.6f;
				}
				
				// Applied to the motor performance captured in init, so the multiplier never
				// compounds.
				myController.setMotorPerformance( originalMotorPerformance * _elastic_AI_multiplier );
			}
		}
	}
	
	/// <summary>
	/// Completes the first boost lesson if it is running.
	/// </summary>
	public void boosted() {
		if( RaceManager.doingBoostExample ) {
			RaceManager.doneBoostExample = true;
			RaceManager.doingBoostExample = false;
		}
		
	}
	
	public void doubleBoosted() {
		if( RaceManager.doingBoostExample2 ) {
			RaceManager.doneBoostExample2 = true;
			RaceManager.doingBoostExample2 = false;
		}
		
	}
	
	/// <summary>
	/// Completes the drift lessons when the double brake is held without break for 0.14 seconds and
	/// 0.5 seconds of unscaled time. Releasing resets both counters.
	/// </summary>
	public void doubleBraked( bool state ) {
		
		if( state ) {
			brakingFrameCount1 += Time.unscaledDeltaTime;
		}
		else {
			brakingFrameCount1 = 0;
		}
		
		if( RaceManager.doingDriftExample && brakingFrameCount1 >= 0.14f ) {
			RaceManager.doneDriftExample = true;
			RaceManager.doingDriftExample = false;
		}
		
		if( state ) {
			brakingFrameCount2 += Time.unscaledDeltaTime;
		}
		else {
			brakingFrameCount2 = 0;
		}
		
		if( RaceManager.doingDriftExample2 && brakingFrameCount2 >= 0.5f ) {
			RaceManager.doneDriftExample2 = true;
			RaceManager.doingDriftExample2 = false;
		}
		
	}
	
	/// <summary>
	/// Markers are hidden outside play and during slow motion, cinematics and reversing.
	/// </summary>
	public bool doShowMarkers {
		get {
			
			if( RaceManager.lastRace == null ) {
				return false;
			}
			
			if( RaceManager.lastRace != null && RaceManager.lastRace.myState != RaceHandler.RaceState.PLAYING ) {
				return false;
			}
			
			if( doingTimeeffects ) {
				return false;
			}
			if( doingCinematic ) {
				return false;
			} 
			
			if( isReversing ) {
				return false;
			}
			
			if( showMakersOverride ) {
				return true;
			}
			
			if( !RaceManager.doneBoostExample ) {
				return false;
			}
			if( !RaceManager.doneBoostExample2 ) {
				return false;
			}
			if( !RaceManager.doneDriftExample ) {
				return false;
			}
			if( !RaceManager.doneDriftExample2 ) {
				return false;
			}
			if( targetID < 7 ) {
				return false;
			}
			
			showMakersOverride = true;
			
			return true;
		}
	}
	
	/// <summary>
	/// The per-step pipeline. It returns early when no race exists, and must run after init, since
	/// it reads the controller, waypoints and cached lists.
	/// </summary>
	void FixedUpdate() {
		
		if( RaceManager.lastRace == null ) {
			return;
		}
		
		if( myController != null && myController._vControl != null ) {
			if( isPlayerVehicle ) {
				// The player's steering limit follows whether accelerometer controls are off; AI
				// racers always use it.
				myController._vControl.steeringLimit = !CarMain.accelerometerControls;
			}
			else {
				myController._vControl.steeringLimit = true;
			}
		}
		
		if( !isPlayerVehicle ) {
			// Near means within 40 units, as the cached value is squared.
			nearPlayer = Motorcycle_Controller.playerCar.competitor.cachedVehicleDistances[ myID ] < 1600;
		}
		
		if( doDebug ) {
			if( beacon4 == null ) {
				beacon4 = Instantiate( VehicleManager.self.marker4Prefab);
				beacon4.transform.parent = null;	
			}
			
			if( beacon5 == null ) {
				beacon5 = Instantiate( VehicleManager.self.marker5Prefab );
				beacon4.transform.parent = null;
			}
		}
		
	
		// doControls runs first. It increments ffc, which updateFlasing uses, and it sets the
		// inputs that later steps may override.
		doControls();
		
		updateFlasing();
		updateCinematic();
		
		updateOffset();
			
		calculatePositionAndElasticity();

		updateUnstick();
		
		updateRandomWeapon();
		
		// Far AI racers switch off their audio and the wheel and steering-wheel renderers.
		if( !isPlayerVehicle ) {
			if( vehicleAudio.enabled != nearPlayer ) {
				vehicleAudio.enabled = nearPlayer;
			}
			
			foreach( Renderer myRend in hideyBits ) {
				if( myRend.enabled != nearPlayer ) {
					myRend.enabled = nearPlayer;
				}
			}
		}
		
		RaceManager.registerDistanceForCompetitor( myID, weightedDistance() );
		
		_fixedFrameCount++;
		
		timeSinceUntick += Time.fixedDeltaTime;
		
		
	}
	
	
	/// <summary>
	/// Restores an AI that kept the accelerator held through a whole m_UnstickTime window yet moved
	/// under 2 units. Any vehicle below −10 or above 50 in height is also restored.
	/// </summary>
	private void checkIfStuck() {
		
		if( m_AIEnabled && m_UnstickEnabled && !_isUnsticking ) {
			
			if( Time.time > _nextUnstuckUpdateTime ) {
				if( !_accelWasReleased ) {
					
					float dist = ( _unstuckPos - base.transform.position ).magnitude;
					
					if( dist < 2 ) {
						doUnstick( true, true );
						Debug.Log( "Unsticking stuck vehicle: " + this );
					}
				}
				 
				_unstuckPos = base.transform.position;
				
				_accelWasReleased = false;
				_nextUnstuckUpdateTime = Time.time + m_UnstickTime;
			}
			else if ( !myController.accelerating ) {
				_accelWasReleased = true;
			}
		}
		
		if( base.transform.position.y < -10 || base.transform.position.y > 50 ) {
			if( !disableUnstick ) {
				Debug.Log ("Restoring due to position: yVal is " + base.transform.position.y );
			}
			doUnstick( true, true );
		}
		
	}
	
	/// <summary>
	/// Stops all linear and angular motion of the body.
	/// </summary>
	public void reduceVelocity() {
		myController.body.velocity = Vector3.zero;
		myController.body.angularVelocity = Vector3.zero;
	}
	
	public bool doingCinematic { 
		get {
			return cinematicTimer > -1;
		}
	}
	
	/// <summary>
	/// Starts a crash cinematic unless one is running, a flash is active, or an unstick happened
	/// within the last 4 seconds. The player also tells the race.
	/// </summary>
	public void notifyBreakage( bool OOB = false ) {
		if( !isFlashing && !doingCinematic && timeSinceUntick > 4 ) {
			
			doCinematic();

			if( isPlayerVehicle && !m_finishedRace ) {
				RaceManager.lastRace.notifyBreakage();
			}
		
		}
		
	}
	
	public bool doingTimeeffects {
		get {
			return isSlowing || isReturning;
		}
	}
	
	/// <summary>
	/// Starts the player's slow motion, which is skipped during a flash, existing time effects or
	/// after finishing. isReturning is cleared so the slow-down always starts from the slowing
	/// phase.
	/// </summary>
	public void doSlowTime( bool inWasTakedown = false ) {
		
		if( !isPlayerVehicle ) {
			return;
		}
		
		if( isFlashing || doingTimeeffects || m_finishedRace ) {
			return;
		}
		
		if( !wasTakedown ) {
			myController.useNos( false, false, false, true, false );
		}
		else {
			myController.boostFuel += 0.2f;
		}
		
		isSlowing = true;
		isReturning = false;
		
		wasTakedown = inWasTakedown;
	}
	
	/// <summary>
	/// Eases the time scale toward its target at a rate of 4 per unscaled second. From 1 toward
	/// 0.25 at 0.016 seconds per frame, the first step moves 0.048. Slowing switches to returning
	/// once within 0.01 of 0.25.
	/// </summary>
	public void updateSlowTime() {
		
		if( !isPlayerVehicle ) {
			return;
		}
		
		if( isSlowing ) {
				timeTarg = 0.25f;
				timeScale = timeScale + ((timeTarg - timeScale) * Time.unscaledDeltaTime * 4f);
				if( timeScale <= timeTarg + 0.01f ) {
					isSlowing = false;
					isReturning = true;
				}
			}
			else if ( isReturning ) {
				timeTarg = FrameTicker.defaultScale;
				timeScale = timeScale + ((timeTarg - timeScale) * Time.unscaledDeltaTime * 4f);
				if( timeScale >= timeTarg - 0.01f ) {
					isReturning = false;
					timeScale = FrameTicker.defaultScale;
				}
			}
			else if( RaceManager.doingBoostExample || RaceManager.doingBoostExample2 || RaceManager.doingDriftExample || RaceManager.doingDriftExample2 ) {
				// During tutorial lessons the game is all but frozen until the lesson is done or
				// times out.
				timeTarg = 0.000001f;
				timeScale = timeScale + ((timeTarg - timeScale) * Time.unscaledDeltaTime * 4f);
			}
			else {
				timeTarg = FrameTicker.defaultScale;
				timeScale = FrameTicker.defaultScale;
			}

			FrameTicker.doTutorial ( timeScale );
	}
	
	/// <summary>
	/// During the race, crashes the other car when a collision is given and gives the player slow
	/// motion plus 0.4 boost fuel if no time effect is running.
	/// </summary>
	public void doTakedown( Collision coll  ) {
		
		
		if( RaceManager.midRace ) {
		
			if( coll != null ) {
				
				Motorcycle_Controller otherVehicle = coll.rigidbody.GetComponent<Motorcycle_Controller>();
				
				otherVehicle.notifyBreakage( null );
			}
				
			if( !doingTimeeffects ) {
				doSlowTime( true );
				myController.boostFuel += 0.4f;
			}
			
			
			Instructor.flash("",false, false);
			Instructor.flash("",false, false);
			Instructor.flash(TT.red("TAKEDOWN"),false, false);
		}
		
	}
	
	public void cancelSlowTime() {
		
		isSlowing = false;
		isReturning = false;
	}
	
	/// <summary>
	/// Sends the vehicle into a 2-to-−1 second crash spin with a random angular velocity of up to
	/// 400 per axis. For the player it also hides prefabs and sets the saturation effect.
	/// </summary>
	public void doCinematic() {
		
		if( !isFlashing && !doingCinematic && timeSinceUntick > 4 && RaceManager.midRace ) {
			cancelSlowTime();
			
			cinematicTimer = 2f;
			
			if( isPlayerVehicle ) {
				GameManager.Instance.hideAllPrefabs();
				FrameTicker.saturationTimer = 4;
			}
			
				myController.body.angularVelocity = new Vector3( UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value ) * 400;
		}

	}
	

	
	/// <summary>
	/// Upside-down vehicles, with up.y below −0.5, crash into a cinematic for the player and are
	/// restored directly for AI racers. This is skipped while the player's own cinematic or slow
	/// motion runs. It also counts down the cinematic timer.
	/// </summary>
	public void updateCinematic() {
		
		bool competitorCinematic = false;
		
		if( Motorcycle_Controller.playerCar != null && Motorcycle_Controller.playerCar.competitor != null ) {
			if( Motorcycle_Controller.playerCar.competitor.doingCinematic || Motorcycle_Controller.playerCar.competitor.doingTimeeffects ) {
				competitorCinematic = true;
			}
		}
		
		if( !isFlashing && !doingCinematic && timeSinceUntick > 4 && RaceManager.midRace && !isWaitingForRestore && !competitorCinematic ) {
			if( base.transform.up.y < -0.5f ) {
					
				if( isPlayerVehicle ) {
					doCinematic();
				}
				else {
					myController.nativeRestore();
				}
			}
		}
		
		if( cinematicTimer > -1 ) {
			cinematicTimer -= Time.fixedDeltaTime;
			if( cinematicTimer <= -1) {
				endCinematic();
			}
		}
			
	}
	
	/// <summary>
	/// Clears the cinematic and, for a player still racing, restores the prefabs and the vehicle.
	/// </summary>
	public void endCinematic() {
		cinematicTimer = -1;
		if( isPlayerVehicle && !m_finishedRace ) {
			GameManager.Instance.unHideAllPrefabs();
			FrameTicker.saturationTimer = 0;
			
			myController.nativeRestore();
		}
		
	}
	
	/// <summary>
	/// Starts a 3-second blink of the player's visible renderers. Lite mode and AI racers are
	/// skipped.
	/// </summary>
	public void doFlash() {
		if( GameManager.liteMode ) {
			return;
		}
		if( myController.isAI ) {
			return;
		}
		
		flashCache = new List<Renderer>();
		
		populateFlashCache( base.transform );
		
		flashTimer = 2f;
	}
	
	/// <summary>
	/// Only renderers enabled now are collected, so stopFlash does not turn on parts that were
	/// hidden before.
	/// </summary>
	void populateFlashCache( Transform inTransform ) {
		Renderer myRend = inTransform.GetComponent<Renderer>();
		if( myRend != null && myRend.enabled ) {
			flashCache.Add( myRend );
		}
		foreach( Transform child in inTransform ) {
			populateFlashCache( child );
		}
	}
	
	public void stopFlash() {
		foreach( Renderer rend in flashCache ) {
			if( rend != null ) {
				rend.enabled = true;
			}
		}
		
		flashCache = new List<Renderer>();
		
		flashTimer = -1;
	}
	
	bool showRenderers = true;
	
	/// <summary>
	/// Toggles the cached renderers every third step while flashing. When the timer reaches −1, all
	/// of them are switched back on.
	/// </summary>
	public void updateFlasing() {
		bool forceUpdator = false;
		
		if( (isFlashing && ffc % 3 == 0) || forceUpdator ) {
		
			showRenderers = !showRenderers;
			
			foreach( Renderer rend in flashCache ) {
				if( rend != null ) {	
					if( rend.enabled != showRenderers ) {
						rend.enabled = showRenderers;
					}
				}
			}
		}
		
		if( flashTimer > -1 ) {
			flashTimer -= Time.fixedDeltaTime;
			if( flashTimer <= -1 ) {
				flashTimer = -1;
				
				stopFlash();
			}
		}
			
	}
	
	/// <summary>
	/// Rewinds the body to its last step with speed of 50 or less and angular speed of 10 or less,
	/// at 95% of that velocity, whenever a step exceeds those limits.
	/// </summary>
	private void dumpPeakVelocity() {
		
			
		if( myController.body.velocity.magnitude > 50 ) {
			myController.body.velocity = lastSafeVelocity;
			myController.body.position = lastSafePosition;
			myController.body.velocity = myController.body.velocity * 0.95f;
		}
		else {
			lastSafePosition = myController.body.position;
			lastSafeVelocity = myController.body.velocity;
		}
			
		if( myController.body.angularVelocity.magnitude > 10 ) {
			myController.body.angularVelocity = lastSafeAngular;
			myController.body.rotation = lastSafeRotation;
			myController.body.angularVelocity = myController.body.angularVelocity * 0.95f;
		}
		else {
			lastSafeAngular = myController.body.angularVelocity;
			lastSafeRotation = myController.body.rotation;
		}
	}
	
	/// <summary>
	/// Last state within the speed limits, written and read only by dumpPeakVelocity.
	/// </summary>
	public Vector3 lastSafeVelocity = Vector3.zero;
	public Vector3 lastSafeAngular = Vector3.zero;
	public Vector3 lastSafePosition = Vector3.zero;
	public Quaternion lastSafeRotation = Quaternion.identity;
}
