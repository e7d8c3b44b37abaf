/*
 * Drives one vehicle by sitting between the game's input and race systems and whichever drive
 * component is present: an EVP VehicleController for cars or a BikeControl for bikes, both located
 * once by getSubParts. Input enters through setValues, which clamps and caches it and forwards it
 * to the controller. Each frame Update runs the drift state machine, counts down the boost timer,
 * mixes the NOS sounds, tracks airtime and moves the minimap marker. Each physics step FixedUpdate
 * samples wheel contact, tunes EVP friction, down force and drive force, levels the body in
 * mid-air and calls processFlight for flying vehicles. boostLevel, _boostTime and boostFuel are
 * shared by useNos, useBrake, updateDrift and Update, and every grounded query reads the flags
 * from the last updateWheelHits call.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Motorcycle_Controller : MonoBehaviour {
  
  /// <summary>
  /// Category of unlock condition, stored in myUnlockType next to the number in myUnlockValue.
  /// </summary>
  public enum UNLOCKTYPE{
    FREE,
    DISTANCE,
    NOS,
    NOSBLUE,
    NOSGREEN,
    NOSRED,
    NOSBLACK,
    STARS
  }
  
  /// <summary>
  /// Created in Start only for the player vehicle outside the garage; Update plays clipNos for
  /// boost levels 1 and 2 and clipMoreNos for level 3.
  /// </summary>
  public AudioSource clipNos;
  public AudioSource clipMoreNos;
  
  // I know this is horrendous, but until I find a better place, this is here
  public static bool dontAlterCar;
  /// <summary>
  /// Static, so shared by every vehicle: disableRestore makes nativeRestore return at once, and
  /// dontAlterCar above blocks setMotorPerformance and the friction and drive-force tuning in
  /// FixedUpdate.
  /// </summary>
  public static bool disableRestore;
  
  [Header("Debug Wheel Up/Down")]
  [Space(4)]
  
  // Handy debugging vars
  public bool wheelFLdown;
  /// <summary>
  /// Contact flags written by updateWheelHits from _vControl.wheels[0] to [3], in the order
  /// front-left, front-right, rear-left, rear-right; bikes use only the first two for the
  /// all-grounded checks.
  /// </summary>
  public bool wheelFRdown;
  public bool wheelRLdown;
  public bool wheelRRdown;
  
  [Header("Unsorted Debug")]
  [Space(4)]
  
  // Body
  public Rigidbody body;
  
  // Note cache
  public Transform _thisTransform;
  /// <summary>
  /// When true, entering a gravity volume doesn't flag the camera for return.
  /// </summary>
  public bool m_finishedRace;
  
  // #Airtime detection
  public float timeOffGround;
  /// <summary>
  /// Airtime counters in unscaled seconds kept by Update: timeOffGround grows while no wheel
  /// touches, lastTimeOffGround keeps the length of the last finished airtime, and timeOnGround
  /// grows while any wheel touches.
  /// </summary>
  public float lastTimeOffGround;
  public float timeOnGround;
  
  [Header("Input Debug")]
  [Space(4)]
  
  public float cachedInSpeed;
  /// <summary>
  /// Inputs as clamped by setValues, speed and steer to -1..1 and brake and handbrake to 0..1; read
  /// by the drift logic, the flight code and the friction tuning.
  /// </summary>
  public float cachedInSteer;
  public float cachedBrake;
  public float cachedHandbrake;
  
  // #Car Unlock Vars
  [Header("Unlockystuff")]
  [Space(4)]
  
  public int myUnlockValue;
  public UNLOCKTYPE myUnlockType;
  
  [Header("Sub Parts")]
  [Space(4)]
  
  public GameObject simpleMapMarker;
  /// <summary>
  /// Generated by makeCompetitor when unset; its local position places the CarHud.
  /// </summary>
  public GameObject hud_spawn_point;
  /// <summary>
  /// Anchors handed to BoostTrail.addTo in makeCompetitor.
  /// </summary>
  public GameObject trailLeft;
  public GameObject trailRight;
  /// <summary>
  /// Shown or hidden by setInitialArrowConditions according to chase mode, team and AI status.
  /// </summary>
  public TeamArrow teamArrow;
  public TeamArrow otherTeamArrow;
  
  [Header("Tweaks")]
  [Space(4)]
  
  // Car Unique tweaks
  public bool isConvertible;
  /// <summary>
  /// AI vehicles get no NOS audio, wheel puffs, player registration or boost drive-force scaling,
  /// and in useNos only extend the timer.
  /// </summary>
  public bool isAI;
  /// <summary>
  /// Makes the all-grounded checks look only at the first two wheel flags and keeps the vehicle out
  /// of mid-air auto-correction.
  /// </summary>
  public bool isBike;
  public bool isInTeam;
  public bool isPlayerTeam;
  /// <summary>
  /// When true FixedUpdate runs processFlight every step; otherwise it runs only while
  /// temporaryFlight holds.
  /// </summary>
  public bool canFly = false;
  
  [Header("Weapon Stuff DEPRECATE")]
  [Space(4)]
  
  // Weapons
  public GameObject weapon_spawn_point;
  public GameObject weapon_spawn_point_rear;

  /// <summary>
  /// Added by makeCompetitor; most race-related checks treat a null competitor as not racing.
  /// </summary>
  [HideInInspector] public Competitor competitor;
  [HideInInspector] public CarHud hudObject;
  
  /// <summary>
  /// Backing field of playerCar, set in Start by the non-AI vehicle outside the garage.
  /// </summary>
  public static Motorcycle_Controller _playerCar;
  
  /// <summary>
  /// Filled once by getSubParts; either drive component may be missing, so uses are null-checked.
  /// </summary>
  private CarMain _carMain;
  private BikeControl _bikeControl;
  public EVP.VehicleController _vControl;
  private EVP.VehicleAudio _vAudio;
  [HideInInspector] public EVP.VehicleDamage _vDamage;
  /// <summary>
  /// 0 is no boost; 1 is a free boost from a drift, airtime, takedown or auto source; 2 is a fuel
  /// boost started from 0; 3 is a fuel boost on top of a running one. Update drops it to 0 when
  /// _boostTime runs out.
  /// </summary>
  public int boostLevel = 0;
  private Camera rootCam;
  
  [Header("Spinner Stuff")]
  [Space(4)]
  
  public GameObject spinner;
  /// <summary>
  /// While drifting the target is half the EVP steer angle, otherwise 0; updateDrift eases
  /// spinnerAngleActual toward it and applies it as the spinner's local yaw.
  /// </summary>
  public float spinnerAngleTarg;
  public float spinnerAngleActual;
  public float spinnerSpeed;
  
  private WheelHit hitter;
  
  public bool drifting = false;
  /// <summary>
  /// Seconds of unbroken sideways skid on one side, grown by the fixed time step in updateDrift and
  /// zeroed when the skid stops or changes side; lateralSkidDirection holds the sign of the local
  /// sideways velocity.
  /// </summary>
  private float lateralSkidAccumulator;
  private float lateralSkidDirection;
  
  /// <summary>
  /// Fills while steering, capped at 0.5 s, and drains while not steering with no floor; a drift
  /// ends once it is negative and may start only above 0.1.
  /// </summary>
  private float currentDriftSteerLockTime = 0f; // in s
  private float currentDriftingTime = 0f; // in s
  
  /// <summary>
  /// Set when brake is pressed during a drift and cleared only when brake reads exactly 0, so after
  /// a drift the EVP brake stays zeroed until the pedal is fully released.
  /// </summary>
  private bool mustReleaseBrake;
  
  // Ai arrow shizz
  private bool _isBearer = false;
  
  /// <summary>
  /// Remaining boost seconds; boosting is true while it is positive.
  /// </summary>
  [HideInInspector] public float _boostTime;
  private bool gotSubParts = false;
  
  /// <summary>
  /// Pause state of the previous frame, so Update can tell the first paused frame apart.
  /// </summary>
  private bool lastPaused;
  
  // #Flight variablesand stuff
  public float guaranteedMinDownForce = 4800;
  /// <summary>
  /// FixedUpdate uses twice guaranteedMinDownForce normally and this value while drifting, scaled
  /// by throttle magnitude.
  /// </summary>
  public float guaranteedMinDownForceA = 12000;
  public float input_horz;
  public float input_vert;
  public float input_handbrake;
  public float currentPitchPercent;
  public float pitchTargetAngle;
  public float currentPitchAngle;
  public float rollTargetAngle;
  public float currentRollAngle;
  public float engineTargetValue;
  public float engineTargetPercent;
  public float antigravTarg;
  
  /// <summary>
  /// processFlight maps twoSpeedClamped between these two linearly to currentPitchPercent 0..1:
  /// 0.16 gives (0.16 - 0.14) / 0.04 = 0.5.
  /// </summary>
  public float liftThreshStart = .14f;
  public float liftThreshEnd = .18f;
  /// <summary>
  /// Degrees; processFlight scales its target pitch and roll up to these and divides the angle
  /// errors by them.
  /// </summary>
  public float pitchMaxAngle = 14;
  public float rollMaxAngle = 12;
  /// <summary>
  /// processFlight's upward acceleration is currentPitchPercent × 9.8 × speedPercentClamped × this,
  /// capped at 9.8.
  /// </summary>
  public float antigravMultiplier = 6.4f;
  public float maxForwardReferenceSpeed = 6; // kmph
  /// <summary>
  /// Multiplied by the fixed step, engineTargetPercent and body mass to give the forward thrust per
  /// physics step.
  /// </summary>
  public float forwardFlyForce = 1000;
  /// <summary>
  /// Fractions of velocity and angular velocity removed per physics step in processFlight, scaled
  /// by currentPitchPercent.
  /// </summary>
  public float linearDampingValue = .04f;
  public float rotationalDampingValue = .07f;
  /// <summary>
  /// Base gains for the angular-velocity nudges in processFlight.
  /// </summary>
  public float externalPitchSpeed = 0.28f;
  public float externalYawSpeed = -0.044f;
  public float externalRollSpeed = 0.18f;
  
  public float currentForwardSpeed;
  
  /// <summary>
  /// -1 means no minimap marker; addMarker sets it and Update clears it when health falls below
  /// zero.
  /// </summary>
  [HideInInspector] public int myMarkerId = -1;
  
  /// <summary>
  /// Filled once by getSuspensions; the two stiffness lists hold each wheel's starting values at
  /// the same index, so setSuspensions scales from the originals instead of compounding.
  /// </summary>
  private List<WheelCollider> mywheels = new List<WheelCollider>();
  private List<float> originalFrontCurves = new List<float>();
  private List<float> originalSideCurves = new List<float>();
  /// <summary>
  /// -1 means off. Triggers set it to 4 or 1 and FixedUpdate nudges it up while airborne; above -1
  /// it counts down while FixedUpdate overwrites angular velocity to level the body.
  /// </summary>
  public float airCorrectTimer = -1;
  /// <summary>
  /// Roll or pitch in degrees beyond which auto-correction acts, with the force and divisor used
  /// there; the roll branch also divides by airCorrectXCoeffB.
  /// </summary>
  private float airCorrectZThreshB = 1;
  private float airCorrectZForceB = .04f;
  private float airCorrectXCoeffB = 1;
  private float airCorrectXThreshB = 1;
  private float airCorrectXForceB = .04f;
  /// <summary>
  /// -1 until FixedUpdate records the EVP maxDriveForce on its first in-game step; boost scaling
  /// multiplies this base.
  /// </summary>
  private float initialPower = -1;
  private bool gotSuspensions;
  
  /// <summary>
  /// Whether wheel 0 of the EVP controller reported a ground hit on the last updateWheelHits;
  /// cachedHit holds it for isOnRoad and isOnMud.
  /// </summary>
  private bool gotCachedHit;
  private WheelHit cachedHit;
  
  [HideInInspector] public bool cachedNearPlayer = true;

  [Header("Skiddage!")]
  [Space(4)]
  
  public float skiddageMaxA = 50;
  
  public float flyTriggerForceHorz = 10f;
  public float flyTriggerForceVert = 10f;
  
  /// <summary>
  /// ProcessTriggers increments the loop and gravity counters on entry and OnTriggerExit decrements
  /// them with a floor of 0, so overlapping volumes are counted together.
  /// </summary>
  private bool _must_return_camera_after_tunnel = false;
  private int _tunnelCount = 0;
  private int _hoopCount = 0;
  private bool _must_return_camera_after_gravity = false;
  private int _gravityCount = 0;
  
  /// <summary>
  /// Static climb factors written in FixedUpdate, so they hold whichever in-game vehicle stepped
  /// last.
  /// </summary>
  public static float pitchVal = 1;
  public static float rollVal = 1;

  //  ========================================================
  
  [Header("Camera Distances")]
  [Space(4)]
  
  public float regularChaseDistance = -1;
  public float regularChaseHeight = -1;
  public float regularLookHeight = -1;
  
  // Camera computing parameters for the garage
  public float _garageCameraDistance = 4.0f;
  public float _garageCameraHeight = 1.0f;
  public float _garageCameraTargHeight = 1.0f;
  public float _garageSliderSpeed = 0.5f;
  
  public float _garageSliderAccel = 0.5f;
  public float _garageSliderTraction = 0.5f;
  
  [Header("Climbing DEPRECATE")]
  [Space(4)]
  
  // Is it even worth having this?
  public float m_climbFactor = (0.01f);
  public float m_climbFactorCutoffAngle = 64.0f;
  
  [Header("Boost Stuff")]
  [Space(4)]
  
  private float boostFuelMin = (0.1f);
  public float _boostFuel = (0.2f);
  
  [Header("Health (start Value)")]
  [Space(4)]
  
  // Generic Health and Repair
  public float carHealth = 1.0f;

  /// <summary>
  /// Joints added through registerBreakable without duplicates; notifyBreakage breaks them all and
  /// nativeRestore restores them all.
  /// </summary>
  [HideInInspector] public List<MonitorJoint> breakableParts = new List<MonitorJoint>();

  private Vector3 _startPosition = Vector3.zero;

  //  Towing code
  [HideInInspector] public List<Transform> seats = new List<Transform>();

  /// <summary>
  /// Position captured on the first paused frame and put back on each later paused frame.
  /// </summary>
  private Vector3 restorePos = Vector3.zero;
  
  //  ========================================================
  
  public float skidValue{
    // 0 while airborne; otherwise the bike's skid value, or the EVP audio skid ratio when there is
    // no bike.
    get{
      if (!isGrounded) return 0;
      if (_bikeControl != null) return (_bikeControl.skidValue);
      if (_vAudio != null) return (_vAudio.m_skidRatio);
      return 0;
    }
  }
  
  //  #Boost value
  public float boostFuel{
    get{ return _boostFuel;}
    // Clamping keeps drift gains and per-frame drains inside 0..1.
    set{ _boostFuel = Mathf.Clamp01(value); }
  }

  /// <summary>
  /// Attempts to boost.
  /// </summary>
  public void useNos(bool wasShake = false, bool driftOverride = false, bool airtimeOverride = false, bool takedownOverride = false, bool autoBoost = false){
    
    // No boost of any kind while a mission intro or a race intro is running.
    if (Landenex_MissionStart.doingIntro || (RaceManager.currentRace != null && RaceManager.currentRace.myState == RaceHandler.RaceState.INTRO)){
      return;
    }
    
    // A manual press while already boosting reports a boost to the competitor even when no new
    // boost follows.
    if (boostLevel > 0 && !driftOverride && !airtimeOverride && !takedownOverride && !autoBoost){
      if (competitor) competitor.boosted();
    }
    
    // Manual presses need fuel above boostFuelMin; override sources pass regardless, and
    // shouldUseFuel marks a manual press.
    if (boostFuel > boostFuelMin || driftOverride || airtimeOverride || takedownOverride || autoBoost){
      
      bool shouldDoFlashText = false;
      bool shouldDoCheckAndFlashText = false;
      bool finallyBoosting = false;
      
      bool shouldUseFuel = false;
      if (!driftOverride && !airtimeOverride && !takedownOverride && !autoBoost){
        shouldUseFuel = true;
      }
      
      
      // AI vehicles add 1.4 s per call with no cap, spend no fuel and leave boostLevel unchanged.
      if (isAI){
        _boostTime += 1.4f;
        
      }else if (boostLevel == 0){
        // From level 0 a manual press with fuel gives level 2 with 2.84 s; an override gives level
        // 1 capped at 1.84 s, so from 0 s it reaches 1.84 rather than 2.84.
        if (shouldUseFuel){
          if (boostFuel >= boostFuelMin) {
            boostLevel = 2;
            _boostTime = Mathf.Clamp(boostTime + 2.84f, 0, 2.84f);
            shouldDoCheckAndFlashText = true;
            finallyBoosting = true;
            if (competitor) competitor.boosted();
          }
        }else{
          boostLevel = 1;
          _boostTime = Mathf.Clamp(boostTime + 2.84f, 0, 1.84f);
          shouldDoFlashText = !autoBoost;
        }
        finallyBoosting = true;
      
      }else if (boostLevel == 1){
        // At levels 1 and 2 a manual press with fuel gives level 3 and sets the timer to 2.84 s,
        // because any remaining time plus 2.84 clamps to 2.84; overrides at these levels change
        // nothing.
        if (shouldUseFuel){
          if (boostFuel >= boostFuelMin) {
            boostLevel = 3;
            _boostTime = Mathf.Clamp(boostTime + 2.84f, 0, 2.84f);
            shouldDoCheckAndFlashText = true;
            finallyBoosting = true;
            if (competitor) competitor.doubleBoosted();
          }
        }
        
      
      }else if (boostLevel == 2){
        if (shouldUseFuel){
          if (boostFuel >= boostFuelMin) {
            boostLevel = 3;
            _boostTime = Mathf.Clamp(boostTime + 2.84f, 0, 2.84f);
            shouldDoCheckAndFlashText = true;
            finallyBoosting = true;
            if (competitor) competitor.doubleBoosted();
          }
        }
        
      }else if (boostLevel == 3){
        // At level 3 a manual press just refreshes the timer to 2.84 s.
        if (shouldUseFuel){
          if (boostFuel >= boostFuelMin) {
            boostLevel = 3;
            _boostTime = Mathf.Clamp(boostTime + 2.84f, 0, 2.84f);
            shouldDoCheckAndFlashText = true;
            finallyBoosting = true;
            if (competitor) competitor.doubleBoosted();
          }
        }
      }
      
      // Only use non-drift fuel
      if (shouldDoCheckAndFlashText && shouldUseFuel){
        Instructor.self.fuelConsumed (0.1f);
        boostFuel -= 0.1f;
        
        if (shouldUseFuel) {
          endDrift ();
        }
      }
      
      // Text appears for paid boosts and for non-auto overrides that started from level 0;
      // overrides at higher levels show nothing.
      if (shouldDoFlashText || shouldDoCheckAndFlashText){
        
        Instructor.flash(string.Empty, false, false);
        Instructor.flash(string.Empty, false, false);
        
        // The source decides the label and race notification, checked in the order takedown,
        // drift, airtime, then manual press as shake or plain boost.
        if (takedownOverride){
          Instructor.flash(TT.red("TAKEDOWN!"), false, false);
          if (RaceManager.currentRace != null){
            RaceManager.currentRace.notifyTakedown();
          }
          
        }else if (driftOverride){
          Instructor.flash(TT.red("DRIFT BOOST!"), false, false);
          if (RaceManager.currentRace != null){
            RaceManager.currentRace.notifyDriftBoost();
          }
          
        }else if (airtimeOverride){
          Instructor.flash(TT.white("AIRTIME BOOST!"), false, false);
          if (RaceManager.currentRace != null){
            RaceManager.currentRace.notifyAirtimeBoost();
          }
          
        }else{
          if (wasShake){
            Instructor.flash(TT.red("SHAKE!"), false, false);
          }else{
            Instructor.flash(TT.red("BOOST!"), false, false);
          }
          
          if (RaceManager.currentRace != null){
            RaceManager.currentRace.notifyNOSBoost();
          }
        }
      }
    }
  }

  /// <summary>
  /// Braking cancels a fuel boost at level 2 or 3, leaves a level 1 boost running, and ends any
  /// drift.
  /// </summary>
  public void useBrake(bool isHeld = false){
    
    // Might be able to remove this check
    if (boosting){
      if (boostLevel > 1){
        endBoost();
      }
    }
    
    if (drifting){
      endDrift();
    }
  }
  
  /// <summary>
  /// Player only; the EVP branch reads wheels 0 to 3, so it needs four wheels.
  /// </summary>
  public void puffWheels(){
    
    if (_vControl != null && !isAI){
      Puff.makePuff(_vControl.wheels[0].wheelCollider.transform.position);
      Puff.makePuff(_vControl.wheels[1].wheelCollider.transform.position);
      Puff.makePuff(_vControl.wheels[2].wheelCollider.transform.position);
      Puff.makePuff(_vControl.wheels[3].wheelCollider.transform.position);
    }
    
    if (_bikeControl != null && !isAI){
      Puff.makePuff(_bikeControl.bikeWheels.wheels.wheelBack.transform.position);
      Puff.makePuff(_bikeControl.bikeWheels.wheels.wheelFront.transform.position);
    }
  }

  /// <summary>
  /// Refused while already drifting or during a level 2 or 3 boost.
  /// </summary>
  public void startDrift(bool wasLateralStart = false){
    
    if (drifting || boostLevel > 1){
      return;
    }
    
    drifting = true;
  }

  /// <summary>
  /// Clearing the steer timer means a new drift needs fresh steering past the 0.1 s buffer.
  /// </summary>
  public void endDrift(){
    
    if (!drifting){
      return;
    }

    currentDriftSteerLockTime = 0f;
    drifting = false;
  }

  private void updateDrift(){
    
    //  Wheelie detection and boosting
    bool doLateralCheck = (!drifting && !isReversing && RaceManager.midRace && isGrounded && speedPercentClampedAbs > .25f);

    // A competitor waiting to be restored never builds skid time.
    bool isBeingTaken = false;
    // HAS NOT come to a full stop
    if (competitor != null && competitor.isWaitingForRestore){
      isBeingTaken = true;
    }
    
    // Skid time counts only on a mid-race forward run, grounded and above 25% speed, with a skid
    // value over 1.28; the side is the sign of local x velocity.
    if (doLateralCheck && !isBeingTaken && skidValue > 1.28f){
      
      //  Positive or negative angle
      float newDirection = Mathf.Sign(_thisTransform.InverseTransformDirection(body.velocity).x);
      
      // A zero accumulator starts a new run and records the side; a change of side zeroes it, and
      // the next qualifying frame starts again.
      if (lateralSkidAccumulator == 0){
        lateralSkidDirection = newDirection;
        lateralSkidAccumulator += Time.fixedDeltaTime;
        
      //  Already building up time and... direction hasn't changed!
      }else if (lateralSkidDirection == newDirection){
        lateralSkidAccumulator += Time.fixedDeltaTime;

      }else{
        lateralSkidAccumulator = 0;
      }
    }else{
      lateralSkidAccumulator = 0;
    }

    // Frame time is capped at 0.1 s so one long frame can't fill or drain the steer timer in a
    // single step.
    float finalDelta = Mathf.Clamp(Time.deltaTime, 0, 0.1f);
    
    // HOLDING steer, build in time timer
    if (Mathf.Abs(cachedInSteer) > 0.1f){
      // Fills at twice real time, so 0.25 s of steering reaches the 0.5 s cap, and after release
      // about 0.5 s without steering takes it below zero.
      currentDriftSteerLockTime = Mathf.Clamp(currentDriftSteerLockTime + finalDelta * 2, 0, 0.5f);
      
    // NOT HOLDING make up for lost time, gunna have to introduce a buffer time
    }else{
      currentDriftSteerLockTime -= finalDelta;
    }
    
    // #Drifting stuff
    if (drifting){
      currentDriftingTime += Time.deltaTime;
      
      // A drift ends below 20% forward speed or when the steer timer has run out.
      if (speedPercentClampedAbs < 0.2f){
        endDrift();
      }
      
      // Timer expired
      if (currentDriftSteerLockTime < 0){
        endDrift();
      }
      
      if (lateralSkidAccumulator < 0){
        endDrift();
      }
      
      // Free spinner
      float currentAngle = _vControl.steerAngle;
      spinnerAngleTarg = currentAngle * .5f;
      
      // Build drift boost
      if (drifting && boostLevel <= 1){
        boostFuel += Time.deltaTime * .2f;
      }else{
        endDrift();
      }
      
    }else{
      currentDriftingTime = 0;
      spinnerAngleTarg = 0;
      
      // Outside a drift a level 2 or 3 boost drains 0.1 fuel per second.
      if (boosting){
        if (boostLevel > 1){
          boostFuel -= Time.deltaTime * (.1f);
        }
      }
      
      // Doing the unreversey button
      if (doLateralCheck){
        if (currentDriftSteerLockTime > 0.1f){ // Small buffer
          if (cachedBrake > 0){
            startDrift();
          }
        }
      }
    }
    
    // The spinner closes on its target at a rate of 4 per second grounded, and at 8 and toward
    // zero while airborne.
    float catchUpSpeed = 4f;
    if (!isGrounded){
      spinnerAngleTarg = 0;
      catchUpSpeed = 8f;
    }
    spinnerAngleActual += (spinnerAngleTarg - spinnerAngleActual) * catchUpSpeed * Time.deltaTime;
    
    if (spinner != null){
      spinner.transform.localEulerAngles = new Vector3(0, spinnerAngleActual, 0);
    }
  }

  // Visual
  public void setValues (float inSpeed, float inSteer, float inBrake, float inHandBrake){
    
    // Drifting doubles steer before clamping, so 0.4 becomes 0.8 and 0.7 becomes 1.
    if (drifting){
      inSteer = Mathf.Clamp(inSteer * 2f, -1, 1);
    }
    
    // A cinematic replaces every input with no throttle or steer and full handbrake.
    if (isCinematic){
      inSpeed = 0f;
      inSteer = 0f;
      inBrake = 0f;
      inHandBrake = 1f;
    }

    // store these in cached for the wheel grounded checks
    cachedInSpeed = Mathf.Clamp(inSpeed, -1, 1);
    cachedInSteer = Mathf.Clamp(inSteer, -1, 1);
    cachedBrake = Mathf.Clamp01(inBrake);
    cachedHandbrake = Mathf.Clamp01(inHandBrake);
    
    // brake released
    if (drifting && cachedBrake > 0){
      mustReleaseBrake = true;
    }
    if (cachedBrake == 0){
      mustReleaseBrake = false;
    }
    
    if (_vControl != null){
      _vControl.throttleInput = cachedInSpeed;
      _vControl.steerInput = cachedInSteer;
      // While drifting, and afterwards until brake is released, the EVP brake gets 0, so the brake
      // that starts or holds a drift never reaches it; the bike controller still gets the brake
      // value.
      if (drifting || mustReleaseBrake){
        _vControl.brakeInput = 0;
      }else{
        _vControl.brakeInput = cachedBrake;
      }
      _vControl.handbrakeInput = cachedHandbrake;
    }
    
    if (_bikeControl != null){
      _bikeControl.AI_ACCEL = cachedInSpeed;
      _bikeControl.AI_STEER = cachedInSteer;
      _bikeControl.AI_BRAKE = cachedBrake;
      _bikeControl.AI_HANDBRAKE = cachedHandbrake;
    }
  }
  
  /// <summary>
  /// Same writes as the motorPerformance setter, but blocked by dontAlterCar; for the player
  /// FixedUpdate later rewrites maxDriveForce from initialPower.
  /// </summary>
  public void setMotorPerformance(float inVal){
    
    if (dontAlterCar){
      return;
    }
    
    if (_vControl != null){
      _vControl.maxDriveForce = inVal;  
    }
    
    if (_bikeControl != null){
      _bikeControl.bikeSetting.bikePower = inVal;
    }
  }
  
  // need to be careful if bike is not assigned
  public int gear {
    // Prefers the EVP audio's simulated gear; the setter only reaches the bike controller.
    get {
      if (_vAudio != null) {
        return _vAudio.simulatedGear;
      }
      if (_bikeControl != null) {
        return _bikeControl.currentGear;
      }
      return 0;
    } set {
      if (_bikeControl != null) {
        _bikeControl.currentGear = value;
      }
    }
  }
  
  public bool accelerating {
    get {
      if (_carMain != null) {
        return _carMain.isForwardDown;
      }
      if (_bikeControl != null) {
        return _bikeControl.isForwardDown;
      }
      return false;
    }
  }
  
  /// <summary>
  /// Unlike setMotorPerformance, this setter ignores dontAlterCar.
  /// </summary>
  public float motorPerformance {
    get {
      if (_vControl != null) {
        return _vControl.maxDriveForce;
      }
      if (_bikeControl != null) {
        return _bikeControl.bikeSetting.bikePower;
      }
      return 0;
    } set {
      
      // Legacy controller
      if (_vControl != null) {
        _vControl.maxDriveForce = value;
      }
      
      // Bike
      if (_bikeControl != null) {
        _bikeControl.bikeSetting.bikePower = value;
      }
    }
  }
  
  // Nearly deprecated
  public GameObject addSub(string inName, Vector3 inPos){
    
    // New child at local inPos with zero local rotation.
    GameObject go = new GameObject(inName);
    go.transform.parent = transform;
    go.transform.localPosition = inPos;
    go.transform.localEulerAngles = Vector3.zero;
    
    return go;
  }

  /// <summary>
  /// Ensures component references and spawn points, then on the first call only adds the
  /// Competitor, HUD and trails; each call re-runs competitor.init. The wheel trails need the EVP
  /// controller with four wheels.
  /// </summary>
  public void makeCompetitor(int racerID, int charID){
    
    getSubParts();
    
    // Generate subs
    if (weapon_spawn_point == null)weapon_spawn_point = addSub("weapon_spawn", Vector3.up * 1.4f);
    if (weapon_spawn_point_rear == null)weapon_spawn_point_rear = addSub("weapon_spawn_rear", Vector3.forward * -3);
    if (hud_spawn_point == null)hud_spawn_point = addSub("hud_spawn", Vector3.forward * -3);
    
    // Attach subs
    if (competitor == null){
      competitor = gameObject.AddComponent<Competitor>();
      
      // HUD Shizzle
      GameObject hud = GameObject.Instantiate (VehicleManager.self.CarHudPrefab);
      hudObject = hud.GetComponent<CarHud> ();
      hudObject.myController = this;
      hudObject.transform.localEulerAngles = Vector3.zero;
      hudObject.transform.localPosition = hud_spawn_point.transform.localPosition;
      hudObject.targObject = hud_spawn_point;
      
      // Wheel Trail
      WheelTrail.addTo (this, _vControl.wheels[0].wheelTransform);
      WheelTrail.addTo (this, _vControl.wheels[1].wheelTransform);
      WheelTrail.addTo (this, _vControl.wheels[2].wheelTransform);
      WheelTrail.addTo (this, _vControl.wheels[3].wheelTransform);
      
      // Boost
      BoostTrail.addTo (this, trailLeft);
      BoostTrail.addTo (this, trailRight);
      
      // Cool trail bits that I am (-_-)
      WindTrail.addTo (this, _thisTransform, new Vector3 (0, 0.8f, -2.6f));
    }
    competitor.init(racerID, charID);
  }
  
  /// <summary>
  /// The RaceHandler needs to make sure the forward is the GOOD forward of the thing
  /// </summary>
  public void nativeRestore(){
    
    // Resets input to full throttle, then during a race has the competitor unstick and repairs
    // damage, or outside one resets the drive components; registered joints are restored either
    // way. Update calls this when the vehicle falls below y -44.
    if (disableRestore){
      return;
    }

    if (_carMain != null) _carMain.resetValues();
    setValues(1,0,0,0);
    
    if (RaceManager.currentRace != null && competitor != null){
      
      if (!isAI){
        Instructor.flash(string.Empty, false, false);
        Instructor.flash(string.Empty, false, false);
        Instructor.flash("GO!", false, false);
      }
      
      competitor.doUnstick(true, false);
      
      if (_vDamage) {
        _vDamage.Repair ();
      }
      
    }else{
      if (_carMain) _carMain.resetVehicle(false);
      if (_bikeControl) _bikeControl.Reload();
    }
    
    // notify all of my dependents to restore themselves
    foreach (MonitorJoint mj in breakableParts){
      if (mj != null){
        mj.restoreSelf();
      }
    }
  }
  
  /// <summary>
  /// Depends on the globally selected vehicle index, not on this instance: an even index such as 4
  /// is the good team, an odd one such as 3 is not.
  /// </summary>
  public bool isGoodTeam {
    get {
      return (VehicleManager.selectedVehicle % 2 == 0);
    }
  }

  public void registerBreakable(MonitorJoint inJoint){
    
    if (!breakableParts.Contains(inJoint)){
      breakableParts.Add(inJoint);
    }
  }
  
  /// <summary>
  /// Acts only during a race with a competitor, and breaks every registered joint, not only
  /// inJoint.
  /// </summary>
  public void notifyBreakage(MonitorJoint inJoint = null){
    
    if (RaceManager.currentRace != null && competitor != null){
      
      // reduce the racer health and recalc position
      competitor.notifyBreakage(false);
      
      // notify all of my dependents to break themselves
      foreach (MonitorJoint mj in breakableParts){
        if (mj != null){
          mj.breakSequence();
        }
      }
    }
  }
  
  /// <summary>
  /// Turns off whichever drive components exist.
  /// </summary>
  public void disableAI(){
    
    if (_carMain != null) {
      _carMain.enabled = false;
    }
    if (_bikeControl != null) {
      _bikeControl.enabled = false;
    }
  }
  
  // in the meantime, flashing arrows for everyone
  public bool isBearer{
    set{ _isBearer = value; }
    get{ return _isBearer; }
  }
  
  // idk basically...
  public static Motorcycle_Controller playerCar{
    set { _playerCar = value; }
    get { return _playerCar; }
  }

  //  yeegh
  public Vector3 startPosition{get{
    
    // Logs on every read.
    Debug.Log("returning position " + this.gameObject);
    return _startPosition;
  }}
  
  /// <summary>
  /// Local z of the rigidbody velocity in metres per second, positive forward.
  /// </summary>
  public float getForwardSpeed() {
    Vector3 relativeVelocityToBody = _thisTransform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);
    return relativeVelocityToBody.z;
  }
  
  public float getVerticalSpeed() {
    Vector3 relativeVelocityToBody = _thisTransform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);
    return relativeVelocityToBody.y;
  }

  /// Pseudo-non static
  public bool isReversing{get{
    
    // True only when grounded, upright and moving backward faster than 4.
    if (isGrounded){
      if (_thisTransform.up.y > 0 && getForwardSpeed() < -4){
        return true;
      }
    }
    return false;
  }}

  /// Pseudo-non static
  public float speedPercentClampedAbs{get{
    return Mathf.Abs(speedPercentClamped);
  }}

  /// Pseudo-non static
  public float speedPercentClamped{get{
    // Forward speed divided by 100 and clamped, so 50 gives 0.5 and -150 gives -1.
    return Mathf.Clamp((getForwardSpeed() / (100f)), -1, 1);
  }}

  /// Pseudo-non static
  public float verticalSpeedPercentClampedAbs{get{
    // Keeps the sign: local vertical speed divided by 100 and clamped to -1..1.
    return Mathf.Clamp((getVerticalSpeed() / (100f)), -1, 1);
  }}
  
  /// Pseudo-non static
  public float twoSpeedClamped{get{

    // With every wheel up it adds raw speeds, not percentages, so any combined speed of 1 or more
    // saturates to 1; on the ground it adds the two percentages, such as 0.3 + -0.1 = 0.2.
    if (isAllUnGrounded){
      return Mathf.Clamp01(Mathf.Abs(getForwardSpeed() + getVerticalSpeed() ));
    }
    return Mathf.Clamp01(Mathf.Abs(
      (speedPercentClamped + verticalSpeedPercentClampedAbs)
    ));
  }}

  /// Pseudo-non static
  public void setRollDegrees(float inDegrees){
    // Adds the gap between wanted and current roll, so moving from 30 to 10 adds -20.
    addRollDegrees(-getRollDegrees() + inDegrees);
  }

  /// Pseudo-non static
  public void addRollDegrees(float inDegrees){
    
    // Rotation that we need to add
    Quaternion variance = Quaternion.AngleAxis(inDegrees, Vector3.forward);
    
    // Final rotation
    Quaternion finalRotaiton = body.rotation;
    // Multiplying on the right turns about the body's own forward axis; the result is written
    // straight to the transform.
    body.transform.eulerAngles = (finalRotaiton * variance).eulerAngles;
  }

  /// Pseudo-non static
  public float getRollDegrees(){
    // Brings the angle into -180..180 so callers get a signed tilt: 350 becomes -10.
    float rollAngle = body.transform.localEulerAngles.z; //base or body is pretty much the same lol
    while (rollAngle < 0){
      rollAngle += 360;
    }
    while (rollAngle >= 360){
      rollAngle -= 360;
    }
    
    if (rollAngle > 180){
      rollAngle -= 360;
    }
    return rollAngle;
  }

  /// Pseudo-non static
  public float getPitchDegrees(){
    // Same signed range as roll, from the local x euler angle.
    float pitchAngle = body.transform.localEulerAngles.x; //base or body is pretty much the same lol
    while (pitchAngle < 0){
      pitchAngle += 360;
    }
    while (pitchAngle >= 360){
      pitchAngle -= 360;
    }
    if (pitchAngle > 180){
      pitchAngle -= 360;
    }
    return pitchAngle;
  }
  
  // Reminaing boost time, helps convert timer ticks into an amount of total boost time left
  public static float getRemainingBoostTime(){
    // 0 when there is no player car or the player isn't in game.
    if (playerCar != null && GameManager.playerInGame){
      return playerCar.boostTime;
    }
    return 0;
  }
  
  public bool boosting {
    get { return (_boostTime > 0); }
  }

  public float boostTime {
    get { return _boostTime; }
  }

  /// <summary>
  /// Depth-first over every descendant; each call appends matches to seats.
  /// </summary>
  private void getSeats(Transform inTransform){
    
    foreach (Transform t in inTransform){
      if (t.name.ToLowerInvariant().IndexOf("seat") > -1){
        seats.Add(t);
      }
      getSeats(t);
    }
  }

  /// <summary>
  /// Stops descending once a match exists, but a later sibling on the same level can still replace
  /// it.
  /// </summary>
  private void getSpinner(Transform inTransform){
    
    foreach (Transform t in inTransform){
      if (t.name.ToLowerInvariant().IndexOf("_spinner") > -1){
        spinner = t.gameObject;
      }
      if (spinner == null){
        getSpinner(t);
      }
    }
  }

  /// <summary>
  /// Always the four-star marker type; green for friendly and red otherwise, and in chase mode
  /// green only for the mission's first AI car. The id is kept for Update.
  /// </summary>
  public void addMarker(bool isFriendly = true){
    
    MinimapManager.MarkerType markType = MinimapManager.MarkerType.ng_tex_4star_fourstar;
    
    MinimapManager.MarkerSprites mySprite;
    if (MissionManager.currentMission != null && MissionManager.currentMission.chaseMode){
      
      if (this == MissionManager.currentMission.getFirstAICar()){
        mySprite = MinimapManager.MarkerSprites.circle_green;
      }else{
        mySprite = MinimapManager.MarkerSprites.circle_red;
      }
    }else{
      mySprite = isFriendly ? MinimapManager.MarkerSprites.circle_green : MinimapManager.MarkerSprites.circle_red;
    }
    
    myMarkerId = MinimapManager.Instance.CreateMarker(markType, transform.position);
    MinimapManager.Instance.SetMarkerAlwaysVisible(markType, myMarkerId, true);
    MinimapManager.Instance.SetMarkerRotateAway(markType, myMarkerId, false);
    MinimapManager.Instance.SetMarkerRotateAwayOffScreen(markType, myMarkerId, false);
    MinimapManager.Instance.SetMarkerSprite(markType, myMarkerId, mySprite);
    MinimapManager.Instance.SetMarkerOffScreenSprite(markType, myMarkerId, mySprite);
  }

  /// <summary>
  /// In chase mode only AI cars show arrows, teamArrow on the first AI car and otherTeamArrow on
  /// the second. Elsewhere AI cars on the player team show teamArrow, other AI cars show
  /// otherTeamArrow, and the player shows neither.
  /// </summary>
  public void setInitialArrowConditions(){
    
    isBearer = false;
    
    // Chase Mode
    if (MissionManager.currentMission != null && MissionManager.currentMission.chaseMode){
      if (teamArrow != null && otherTeamArrow != null){
        if (isAI){
          if (MissionManager.currentMission.getFirstAICar() == this){ //  Determine evade target
            teamArrow.gameObject.SetActive(true);
          }else{
            teamArrow.gameObject.SetActive(false);
          }
          
          if (MissionManager.currentMission.getSecondAICar() == this){ // Determine conductor
            otherTeamArrow.gameObject.SetActive(true);
          }else{
            otherTeamArrow.gameObject.SetActive(false);
          }
          
        }else{
          otherTeamArrow.gameObject.SetActive(false);
          teamArrow.gameObject.SetActive(false);
        }
      }
    }else{
    
      // Friendsies
      if (otherTeamArrow != null) {
        if (!isPlayerTeam && isAI) {
          otherTeamArrow.gameObject.SetActive (true);
        } else {
          otherTeamArrow.gameObject.SetActive (false);
        }
      }
      
      if (teamArrow != null) {
        teamArrow.gameObject.SetActive (false);
        
        if (isPlayerTeam && isAI) {
          teamArrow.gameObject.SetActive (true);
        } else {
          teamArrow.gameObject.SetActive (false);
        }
      }
    }
  }

  /// <summary>
  /// instant also calls checkForNewTarget straight after raising the flag.
  /// </summary>
  public void sendToCamera (bool instant = false){
    
    if (GetComponent<BikeControl> () != null) {
      GetComponent<BikeControl> ().sendToCamera ();
    }
    if (GetComponent<CarMain> () != null) {
      GetComponent<CarMain> ().sendToCamera ();
    }
    
    CamSmoothFollow.setNewTargetFlag ();
    if (instant && CamSmoothFollow.self != null) {
      CamSmoothFollow.self.checkForNewTarget ();
    }
  }
  
  /// <summary>
  /// Runs once; Start and makeCompetitor both call it, so whichever runs first fills the
  /// references.
  /// </summary>
  private void getSubParts(){
    
    if (gotSubParts){
      return;
    }
    gotSubParts = true;
    
    _thisTransform = transform;
    _bikeControl = GetComponent<BikeControl> ();
    _carMain = GetComponent<CarMain> ();
    _vControl = GetComponent<EVP.VehicleController> ();
    _vAudio = GetComponent<EVP.VehicleAudio> ();
    _vDamage = GetComponent<EVP.VehicleDamage> ();
  }
  
  private void Start(){
    
    body = GetComponent<Rigidbody>();
    
    _boostTime = 0;
    
    _thisTransform = transform;
    
    // Player registration, the seat search and the NOS sources happen only for the non-AI vehicle
    // outside the garage.
    if (!isAI && !GameManager.playerInGarage){
      playerCar = this;
      // Tells star Collectibles to recache
      CollectyCoin.cacheDirty = true;
      
      getSeats(_thisTransform);
    }
    
    getSpinner(_thisTransform);
        
    getSubParts();
    
    // Nos Sound
    if (!isAI && !GameManager.playerInGarage){
      clipNos = gameObject.AddComponent<AudioSource>();
      clipNos.playOnAwake = false;
      clipNos.loop = false;
      clipNos.clip = SoundHandler.getClip(SoundHandler.Sounds.clip_nos)[0];
      
      clipMoreNos = gameObject.AddComponent<AudioSource>();
      clipMoreNos.playOnAwake = false;
      clipMoreNos.loop = false;
      clipMoreNos.clip = SoundHandler.getClip(SoundHandler.Sounds.clip_morenos)[0];
    }
    
    if (!isAI && !GameManager.playerInGarage && RaceManager.currentRace == null){
      if (Landenex_Purchase.hasOpenedOnce){
        // Outside a race the player is placed on the stunt or drift start object once
        // Landenex_Purchase.hasOpenedOnce is set, and the camera snaps to it.
        GameObject startObj = GameObject.Find(Screen_Manager.currentlyStunt ? "start_stunt" : "start_drift");
        transform.rotation = startObj.transform.rotation;
        transform.position = startObj.transform.position;
        sendToCamera(true);
      }
    }
    
    // simpleMapMarker must be assigned in the inspector.
    simpleMapMarker.SetActive(true);
    
    // Store it early on
    _startPosition = _thisTransform.position;
    
    // Fix
    _startPosition = _thisTransform.position;
    
    // Temporary fix, need to investigate further
    if (!GameManager.playerInGame && _vAudio != null){
      // Vehicle audio is off when the player isn't in game.
      GetComponent<EVP.VehicleAudio>().enabled = false;
    }
  }
  
  public void hitMine(){
  }
  
  // Cinematic overrides some of the effects in this script which might take control of the car
  public bool isFlashing{
    get{
      if (competitor != null){
        return competitor.isFlashing;
      }
      return false;
    }
  }
  
  public bool isCinematic{
    get{
      if (competitor != null){
        return competitor.doingCinematic;
      }
      return false;
    }
  }
  
  public void endBoost(){
    _boostTime = 0;
    boostLevel = 0;
  }
  
  private void Update(){
    
    //  Every frame for a car in camera
    if (FrameTicker.doingPause && !lastPaused) {
      // The first paused frame captures the position and later paused frames put the body back
      // there; a zero vector counts as nothing captured.
      restorePos = body.transform.position;
    } else if (FrameTicker.doingPause && lastPaused && restorePos != Vector3.zero){
      body.transform.position = restorePos;
    }
    
    //  Store state
    lastPaused = FrameTicker.doingPause;
    
    updateDrift ();
    
    //  Remote reset
    if (transform.position.y < -44f) {
      // Below y -44 a restore is requested on every frame until the vehicle is back above it.
      nativeRestore();
    }
    
    int lastBoostLevel = boostLevel;
    
    // Streak Mode!
    _boostTime -= Time.deltaTime;
    
    // Expiry clears both the timer and the level.
    if (_boostTime <= 0f){
      _boostTime = 0;
      boostLevel = 0;
    }
    
    // Boost Sounds (I wish I had sub parts!)
    bool canManipulateAudio = !GameManager.liteMode && competitor != null && !competitor.doingTimeeffects && StateManager.allClear && !LandenexManager.activeMenus;
    // Player only, and only when both sources exist. When audio may be changed, level 3 plays
    // clipMoreNos and levels 1 and 2 play clipNos at full volume, while the idle clip loses 0.2 ×
    // volume × frame time each frame and stops under 0.01; otherwise both pause and clipNos is
    // muted.
    if (!isAI && clipNos != null && clipMoreNos != null){
      if (canManipulateAudio){
        if (boostLevel == 3) {
          if (!clipMoreNos.isPlaying && canManipulateAudio){
            clipMoreNos.Play();
          }
          clipMoreNos.volume = 1;
        }else{
          clipMoreNos.volume += (0 - clipMoreNos.volume) * Time.deltaTime * 0.2f;
          if (clipMoreNos.volume < 0.01f && clipMoreNos.isPlaying) {
            clipMoreNos.Stop ();
          }
        }
        
        if (boostLevel == 2 || boostLevel == 1) {
          if (!clipNos.isPlaying && canManipulateAudio){
            clipNos.Play();
          }
          clipNos.volume = 1;
        } else {
          clipNos.volume += (0 - clipNos.volume) * Time.deltaTime * 0.2f;
          if (clipNos.volume < 0.01f && clipNos.isPlaying) {
            clipNos.Stop ();
          }
        }
      }else{
        
        clipNos.volume = 0;
        clipNos.Pause ();
        clipMoreNos.Pause ();
      }
    }
    
    // ## Ai shake
    if (!isAI && competitor != null){
      // Reported every frame with whether brake is held.
      competitor.doubleBraked(cachedBrake > 0);
    }
    
    // #Airtime detection, Allows to set Instructor's logic
    if (!isGrounded) {
      // Airtime isn't counted during a mission intro.
      if (!Landenex_MissionStart.doingIntro) {
        timeOffGround += Time.unscaledDeltaTime;
      }
      timeOnGround = 0f;
    } else {
      timeOnGround += Time.unscaledDeltaTime;
      
      // Airtime boost
      if (timeOffGround > 1f && !Landenex_MissionStart.doingIntro){
        // Landing after more than 1 s in the air grants an airtime boost, which from level 0 gives
        // level 1 for up to 1.84 s.
        useNos(false, false, true);
      }
      if (timeOffGround != 0f) {
        lastTimeOffGround = timeOffGround;
      }
      timeOffGround = 0f;
    }
    
    if (myMarkerId != -1 && MinimapManager.Instance != null){
      
      bool shouldUpdateMarkerPositions = true;
      
      // Deactivate eval arrows STAR MARKERS - COLLECTIBLE!
      if (Landenex_Eval.doingEval){
        // Eval mode stops position updates.
        shouldUpdateMarkerPositions = false; // causes mem leak
      }
      
      // Destroys mine
      if (myMarkerId > -1 && carHealth < 0){
        Debug.Log("removing my marker");
        // The marker is hidden by scaling it to zero and then forgotten, not deleted.
        MinimapManager.Instance.SetMarkerScale(MinimapManager.MarkerType.ng_tex_4star_fourstar, myMarkerId, Vector3.zero);
      
        myMarkerId = -1;
      }
      
      // Update Minimap if valid
      if (shouldUpdateMarkerPositions && myMarkerId > -1 && MinimapManager.Instance.MarkerIsValid(MinimapManager.MarkerType.ng_tex_4star_fourstar, myMarkerId)) {
        MinimapManager.Instance.SetMarkerLocation(MinimapManager.MarkerType.ng_tex_4star_fourstar, myMarkerId, _thisTransform.position);
        
        // This messes with the minimap marker?
        if (this != playerCar){
          // Only markers of vehicles other than the player turn with yaw.
          MinimapManager.Instance.SetMarkerRotation(MinimapManager.MarkerType.ng_tex_4star_fourstar, myMarkerId, _thisTransform.localEulerAngles.y);
        }
      }
    }
  }
  
  // Semi deprecated, used to do things, but not much them or them
  public bool nearPlayer(){
    // With no competitor the vehicle counts as near the player.
    if (competitor){
      return competitor.nearPlayer;
    }
    return true;
  }

  // Slerp is forever
  public void processFlight()
  {
    // Copy input values, We modify them locally
    float inTor = -cachedInSteer;
    // Steer is negated for roll; input_vert adds throttle and brake, so it spans -1 to 2.
    input_vert = cachedInSpeed + cachedBrake;
    input_handbrake = cachedHandbrake;

    // What is going on here?
    if (!canFly){
      // Vehicles that can't fly get a fixed 0.25 pitch input and no handbrake.
      input_vert = 0.25f;
      input_handbrake = 0; // sobbing
    }
    
    // Are you even flying? (EVP needs this, at least)
    bool isFlying = (!isAllGrounded);
    
    // Determine how lifted this car is...
    float twoSpeedClamp = twoSpeedClamped;
    // 0 below liftThreshStart, 1 above liftThreshEnd.
    currentPitchPercent = Mathf.Clamp01((twoSpeedClamp - liftThreshStart) / (liftThreshEnd - liftThreshStart));
    
    float outProgPerc = currentPitchPercent;
    
    float turnDamper = 1;
    
    // Yaw
    float externalYawSpeedInf = externalYawSpeed * outProgPerc * 1.5f * turnDamper;
    
    // Roll
    float externalRollSpeedInf = externalRollSpeed * outProgPerc * .5f * turnDamper;

    // Gains grow with lift: at full lift yaw gets 1.5 and roll and pitch 0.5 of their bases.
    float externalPitchSpeedInf = externalPitchSpeed * outProgPerc * .5f * turnDamper;

    // Engine
    engineTargetValue = currentPitchPercent;

    // ## Handbrake
    engineTargetValue -= input_handbrake * (0.8f);
    if (!canFly){
      engineTargetValue *= .25f; // sobbing harder
    }

    // Pitch
    engineTargetValue -= Mathf.Abs(getPitchDegrees() / pitchMaxAngle) * .4f;
    // The engine target starts at lift, loses 0.8 per unit of handbrake, is quartered for
    // non-flyers and loses 0.4 per pitchMaxAngle of tilt, floored at 0: lift 1, no handbrake and
    // pitch 7 of 14 give 1 - 0.2 = 0.8.
    if (engineTargetValue < 0){
      engineTargetValue = 0;
    }
    
    if (engineTargetValue < 0 && engineTargetPercent > 0){
      engineTargetPercent += (engineTargetValue - engineTargetPercent) / 120f; // Yeah
    }else if (engineTargetValue != 0){
      
      // Midair control
      if (isFlying){
        if (engineTargetPercent > .2f){ // I FLORTING SLOW BIT!
          engineTargetPercent += (engineTargetValue - engineTargetPercent) / 400f;
        }else{
          engineTargetPercent += (engineTargetValue - engineTargetPercent) / 200f;
        }
      }else{
        engineTargetPercent += (engineTargetValue - engineTargetPercent) / 400f;
      }
    
    // Cieling
    }else{ // evenutally constant velocity depending on element value
      
      // Slow down faster when falling, but still take time
      if (engineTargetPercent > 0.55f){
        if (engineTargetValue < engineTargetPercent){ // so it wont go up from 7
          engineTargetPercent += (engineTargetValue - engineTargetPercent) / 200f;
        }else{
          engineTargetPercent += (engineTargetValue - engineTargetPercent) / 400f;
        }
        
      // Accelerate towards planning speed
      }else if (engineTargetPercent > .1f){
        engineTargetPercent += (engineTargetValue - engineTargetPercent) / 144f;
        
      }else{ // then take your time, there is a minimum
        engineTargetPercent += (engineTargetValue - engineTargetPercent) / 10f;
      }
    }
    
    // Increase tally for this system
    if (!isAllUnGrounded){
      // Any wheel down sets thrust to engineTargetValue × -input_vert, scaled by 0.1 when
      // input_vert is positive, so value 0.5 with input 1 gives -0.05; with every wheel up it
      // equals engineTargetValue.
      float reduction = 1f;
      if (input_vert > 0){
        reduction = .1f; // If taking off, reduce this value to immediately accelerate towards it
      }
      engineTargetPercent = engineTargetValue * (-input_vert) * reduction;
    }else{
      // Unless we're... yk
      engineTargetPercent = engineTargetValue;
    }

    // The actual force
    Vector3 forceToAdd = transform.forward * Time.fixedDeltaTime * forwardFlyForce * engineTargetPercent * body.mass;
    // With mass 1000, step 0.02, percent 0.5 and forwardFlyForce 1000 this is 10000 along forward.
    body.AddForce(forceToAdd);
    
    if (canFly){
    
      // A small but substantial damp
      float linearDamping = (linearDampingValue) * (currentPitchPercent);
      // Flyers lose linearDampingValue × lift of their velocity each step, 4% at full lift with
      // the default value.
      body.velocity *= (1 - Mathf.Clamp01(linearDamping)); 
      
    }else{
      
      // When cannot fly this is to INCREASE the speed
      Vector3 forwardVel = transform.forward * body.velocity.magnitude;
      
      // Non-flyers have velocity rebuilt as 20% of itself plus 78% of its magnitude along forward,
      // plus a downward term of 9.8 × step × 8: 10 straight ahead becomes 2 + 7.8 = 9.8 forward
      // before that term.
      body.velocity = body.velocity * .2f + forwardVel * .78f + Vector3.up * -9.8f * Time.fixedDeltaTime * 8;
    }
    
    float rotationalDamping = (rotationalDampingValue) * (currentPitchPercent);
    // Angular velocity is damped the same way, 7% at full lift with the default value.
    body.angularVelocity *= (1 - Mathf.Clamp01(rotationalDamping));
    
    //  #Pitch control
    currentPitchAngle = getPitchDegrees();
    // The target grows with input and lift, and the error over pitchMaxAngle scales a nudge about
    // the right axis: target 0 at current 7 gives -0.5 × gain.
    pitchTargetAngle = pitchMaxAngle * input_vert * currentPitchPercent;
    
    Quaternion identity = Quaternion.identity;
    
    float ptAngleFinal = (pitchTargetAngle - currentPitchAngle) / pitchMaxAngle;
    Vector3 rotForcePitch = transform.right * externalPitchSpeedInf * ptAngleFinal;
    body.angularVelocity += identity * rotForcePitch;
    
    // #Roll stuff
    currentRollAngle = getRollDegrees();
    // The roll target follows negated steer, and its error drives a nudge about forward.
    rollTargetAngle = rollMaxAngle * inTor * currentPitchPercent;
    float rtAngleFinal = (rollTargetAngle - currentRollAngle) / rollMaxAngle;
    Vector3 rotForceRoll = transform.forward * externalRollSpeedInf * rtAngleFinal;
    body.angularVelocity += identity * rotForceRoll;
    
    // #Air steer
    if (Mathf.Abs(inTor) > 0.1f && isAllUnGrounded){
      // With every wheel up and steer past 0.1, steering adds a small pitch term and a yaw about
      // up.
      body.angularVelocity += identity * ((transform.right * (-externalPitchSpeedInf * .1f)) * inTor);
      body.angularVelocity += identity * ((transform.up * externalYawSpeedInf) * inTor);
    }
    
    // #Gotta fight back... GRAVITAY
    if (canFly) {
      // Grows with lift and forward speed percentage and turns downward when moving backward: lift
      // 1 at 0.2 gives 9.8 × 0.2 × 6.4 = 12.5, capped to 9.8.
      float vd = (currentPitchPercent * 9.8f * speedPercentClamped * antigravMultiplier);
      if (vd > 9.8f){ // Cap AG
        vd = 9.8f;
      }
      body.AddForce(Vector3.up * vd, ForceMode.Acceleration);
    }
  }
  
  /// <summary>
  /// Runs once and starts from the direct children, so the root itself isn't checked.
  /// </summary>
  public void getSuspensions(){
    
    // Get all wheel colliders
    if (!gotSuspensions){
      gotSuspensions = true;
      foreach (Transform t in transform){
        subAdd(t);
      }
    }
  }
  
  /// <summary>
  /// Depth-first, keeping both stiffness lists index-aligned with mywheels.
  /// </summary>
  private void subAdd(Transform t){
    
    WheelCollider wc = t.GetComponent<WheelCollider>();
    if (wc != null){
      mywheels.Add(wc);
      
      WheelFrictionCurve f_curve = wc.forwardFriction;
      float originalF = f_curve.stiffness;
      originalFrontCurves.Add(originalF);
      
      WheelFrictionCurve s_curve = wc.sidewaysFriction;
      float originalS = s_curve.stiffness;
      originalSideCurves.Add(originalS);
    }
    
    foreach (Transform cT in t){
      subAdd(cT);
    }
  }

  /// <summary>
  /// Sets each wheel's stiffness to its original value times the multiplier, so 1 restores the
  /// start values; it stops at the first destroyed collider and leaves later wheels unchanged.
  /// </summary>
  private void setSuspensions(float pitchMultiplier, float rollMultiplier){

    // Get all wheel colliders
    if (!gotSuspensions){
      getSuspensions();
    }
    
    for (int i = 0; i < mywheels.Count; i++){
      if (mywheels[i] == null){
        return;
      }
      
      float grip = originalFrontCurves[i];
      float newGriper = grip * (pitchMultiplier);
      WheelFrictionCurve f_curve = mywheels[i].forwardFriction;
      f_curve.stiffness = newGriper;
      mywheels[i].forwardFriction = f_curve;
      
      
      float g_grip = originalSideCurves[i];
      float g_newGriper = g_grip * (rollMultiplier);
      WheelFrictionCurve g_curve = mywheels[i].sidewaysFriction;
      g_curve.stiffness = g_newGriper;
      mywheels[i].sidewaysFriction = g_curve;
    }
  }

  private void FixedUpdate(){
    
    // All physics work needs a running game with the player in it.
    if (GameManager.Instance != null && GameManager.playerInGame){

      //  Store wheel state
      updateWheelHits();

      // Necessary?
      if (isAI){
        // Cached for other code to read without recomputing.
        cachedNearPlayer = CObject.s_isNearPlayer(_thisTransform);
      }

      //  What
      if (initialPower == -1 && _vControl != null){
        // The base drive force is captured once, on the first in-game step.
        initialPower = _vControl.maxDriveForce;
      }

      //  Do this if not prevented
      if (!dontAlterCar){
        
        //  Increase friction if braking / drifting
        if (_vControl != null){
          float targSkid;
          
          // Lateral slip aims at max when drifting, braking, in a cinematic or within 1 s of
          // landing, else at default, closing 20% of the gap per step at a 0.02 step.
          if (drifting || cachedBrake > 0 || (competitor != null && competitor.doingCinematic || timeOnGround < 1f)){
            targSkid = _vControl.lateralSlipMultiplierMax;
          }else{
            targSkid = _vControl.lateralSlipMultiplierDefault;
          }

          _vControl.lateralSlipMultiplier += (targSkid - _vControl.lateralSlipMultiplier) * Time.fixedDeltaTime * 10;
          
          //-------------------------- straight
          float forwardness = Mathf.Abs(Vector3.Dot(transform.forward, body.velocity.normalized) * 2) - 1;
          // forwardness is 1 when moving straight ahead or back, -1 when moving sideways or at
          // rest, and 0 at 60 degrees; friction runs from 0 sideways with no steer to 3 straight
          // with full steer.
          _vControl.tireFriction = 1 + forwardness + Mathf.Clamp01(Mathf.Abs(cachedInSteer));
          
          
          //------------------------- down and more crazyy corners
          float mind = guaranteedMinDownForce * 2f;
          if (drifting){
            mind = guaranteedMinDownForceA;
          }
          // Down force applies only with every wheel down and scales with throttle magnitude.
          _vControl.guaranteedMinDownForce = isAllGrounded ? mind * Mathf.Abs(cachedInSpeed) : 0;
        }
        
        //  Boosting makes you go faster
        if (_vControl != null && !isAI){
          // Player drive force is base × 1.24 with no boost and × 1.5, 2 and 2.5 for levels 1 to
          // 3.
          float levelFac = boostLevel * 0.5f;
          
          if (levelFac == 0){
            levelFac = 0.24f;
          }
          
          _vControl.maxDriveForce = initialPower * (1f + levelFac);
        }
      }

      //  What is this?
      bool useCustomPhysics = (_thisTransform.name == "pie");
      // Forced true, so auto-correct can build outside missions and races too.
      useCustomPhysics = true;
      
      //  Auto-correct
      if (!isBike && timeOffGround > 0.24f){
        if (MissionManager.currentMission != null || RaceManager.currentRace != null || useCustomPhysics){
          if (!canFly && !temporaryFlight){
            // Each step after 0.24 s airborne adds 0.01 for vehicles that aren't flying; from -1
            // that gives -0.99, enough for one pass of correction below before it resets.
            airCorrectTimer += 0.01f;
          }
        }
      }
      
      // Racing
      if (RaceManager.currentRace != null && competitor != null){

        if (competitor.doingCinematic){
          // Cinematics and the slowing or returning phase after a takedown cancel auto-correct.
          airCorrectTimer = -1;
        }

        if (competitor.isSlowing || competitor.isReturning){
          if (competitor.wasTakedown){
            airCorrectTimer = -1;
          }
        }
      }
      
      //  Do auto-correct
      if (airCorrectTimer > -1){
        
        airCorrectTimer -= Time.fixedDeltaTime;
        
        // Running out or any wheel touching switches it off, after this step's correction.
        if (airCorrectTimer <= -1 || isGrounded){
          airCorrectTimer = -1;
        }
        
        //  Controlling variables
        bool adjustedX = false;
        bool adjustedZ = false;
        
        Vector3 velo = Vector3.zero;

        // Get
        float rollYa = getRollDegrees();
        
        // Roll past 1 degree sets spin about forward to -0.04 × roll, so 10 degrees gives -0.4;
        // pitch past 1 degree does the same about right.
        if (Mathf.Abs(rollYa) > airCorrectZThreshB){
          float addedY = airCorrectZForceB * -1f * (rollYa / airCorrectXCoeffB) * 1f;
          velo += Quaternion.identity * (transform.forward * addedY);
          adjustedZ = true;
        }
        
        // Pitch
        float pitchYa = getPitchDegrees();
        if (Mathf.Abs(pitchYa) > airCorrectXThreshB){
          float addedX = airCorrectXForceB * -1f * (pitchYa / airCorrectXCoeffB) * 1f;
          velo += Quaternion.identity * (transform.right * addedX);
          adjustedX = true;
        }

        // Debug readout while the J key is held.
        if (!isAI && Input.GetKey(KeyCode.J)){
          Debug.Log(" P R " + pitchYa + " " + rollYa);
        }
        
        //  Set accumulator
        if (adjustedX || adjustedZ){
          // Angular velocity is replaced, not added, whenever either axis needed correcting.
          body.angularVelocity = velo;
        }
      }

      float climbFactor = m_climbFactor;
      float climbRange = 1.0f - climbFactor;
      float climbPitchControl = 1.0f - Mathf.Clamp(Mathf.Abs(getPitchDegrees() / m_climbFactorCutoffAngle), 0.0f, 1.0f);
      climbPitchControl = climbFactor + climbPitchControl * climbRange;
      float climbRollControl = 1.0f - Mathf.Clamp(Mathf.Abs(getRollDegrees() / m_climbFactorCutoffAngle), 0.0f, 1.0f);
      climbRollControl = climbFactor + climbRollControl * climbRange;
      // Written every physics step by each in-game vehicle.
      pitchVal = climbPitchControl;
      rollVal = climbRollControl;
      

      // #Custom flight control
      if (canFly || temporaryFlight){
        // Flight runs for native flyers and for cars that qualify through temporaryFlight.
        processFlight();
      }
    }
  }
  
  //  Allows a non-flying car to fly, its sorta complicated though
  public bool temporaryFlight{get{
    
    // Needs a race and competitor, no flashing, cinematic or pending restore, at least 0.8 s
    // airborne, a timeSinceUntick of at least 2, and velocity within about 26 degrees of forward
    // (dot 0.9).
    if (competitor == null || RaceManager.currentRace == null){
      return false;
    }
    
    if (competitor.isFlashing || competitor.doingCinematic){
      return false;
    }
    
    if (timeOffGround < 0.8f){
      return false;
    }
    
    if (competitor.isWaitingForRestore){
      return false;
    }
    
    if (competitor.timeSinceUntick < 2){
      return false;
    }
    
    // Am I flying straight?
    float dot = Vector3.Dot(body.velocity.normalized, transform.forward);
    if (dot < 0.9){
      return false;
    }
    
    return true;
  }}

  /// <summary>
  /// Without the EVP controller nothing changes, so the flags keep their last values; only wheel
  /// 0's hit is cached.
  /// </summary>
  public void updateWheelHits() {
    
    if (_vControl != null){
      wheelFLdown = _vControl.wheels[0].wheelCollider.isGrounded;
      wheelFRdown = _vControl.wheels[1].wheelCollider.isGrounded;
      wheelRLdown = _vControl.wheels[2].wheelCollider.isGrounded;
      wheelRRdown = _vControl.wheels[3].wheelCollider.isGrounded;
      
      if (_vControl.wheels[0].wheelCollider.GetGroundHit(out cachedHit)){
        gotCachedHit = true;
      }else{
        gotCachedHit = false;
      }
    }
  }
  
  public bool isOnRoad{get{
    if (gotCachedHit){
      // Road means the Road tag on wheel 0's contact.
      return (cachedHit.collider.CompareTag("Road"));
    }
    return false;
  }}
  
  /// <summary>
  /// Anything not tagged Road counts as mud; both are false with no hit.
  /// </summary>
  public bool isOnMud{get{
    if (gotCachedHit){
      return (!cachedHit.collider.CompareTag("Road"));
    }
    return false;
  }}

  // Used to determine Automatic Flight Status
  public bool isAllUnGrounded{get{
    
    // Bikes check only the first two flags.
    if (isBike){
      return !wheelFLdown && !wheelFRdown;
    }
    return !wheelFLdown && !wheelFRdown && !wheelRLdown && !wheelRRdown;
  }}

  public bool isAllGrounded{get{
    
    if (isBike){
      return wheelFLdown && wheelFRdown;
    }
    return wheelFLdown && wheelFRdown && wheelRLdown && wheelRRdown;
  }}

  /// <summary>
  /// Reads all four flags, for bikes too.
  /// </summary>
  public bool isGrounded{
    get{
      return wheelFLdown || wheelFRdown || wheelRLdown || wheelRRdown;
    }
  }
  
  private bool _in_tunnel {
    get{ return _tunnelCount > 0;}
  }
  
  public bool _in_hoop {
    get{ return _hoopCount > 0;}
  }
  
  public bool _in_gravity {
    get{ return _gravityCount > 0;}
  }

  /// <summary>
  /// Called without stay, so every branch may run.
  /// </summary>
  private void OnTriggerEnter(Collider obj){

    ProcessTriggers(obj);
  }

  /// <summary>
  /// Returns a fresh copy in front-left, front-right, rear-left, rear-right order.
  /// </summary>
  public bool[] checkWheelsGrounded(){
    bool[] arr = new bool[4];
    arr[0] = wheelFLdown;
    arr[1] = wheelFRdown;
    arr[2] = wheelRLdown;
    arr[3] = wheelRRdown;
    return arr;
  }
  
  /// <summary>
  /// EVP keeps taking the wrong Motorcycle_Controller attempted fixes
  /// </summary>
  public static Rigidbody getBodyFromParent(Transform t){
    
    // Walks up from t itself, returning the nearest Rigidbody, or null at the root.
    if (t.GetComponent<Rigidbody>() != null){
      return t.GetComponent<Rigidbody>();
    }
    
    if (t.parent != null){
      return getBodyFromParent(t.parent);
    }
    return null;
  }

  public static Motorcycle_Controller getMCFromParent(GameObject go){
    return getMCFromParent(go.transform);
  }
  
  public static Motorcycle_Controller getMCFromParent(Transform t){
    
    // Walks up from t itself to the nearest controller, or null at the root.
    if (t.GetComponent<Motorcycle_Controller>() != null){
      return t.GetComponent<Motorcycle_Controller>();
    }
    
    if (t.parent != null){
      return getMCFromParent(t.parent);
    }
    return null;
  }

  /// <summary>
  /// Effects are chosen by tag, and several read a number from the collider object's name with
  /// float.Parse, which throws FormatException on a non-numeric name.
  /// </summary>
  private void ProcessTriggers(Collider obj, bool stay = false){
    
    // # AirCorrect
    if (obj.tag == "AirCorrectTrigger") {
      // Starting at 4 and counting down to -1, this gives about 5 s of correction.
      airCorrectTimer = 4;
    }
    
    // The name gives the force, applied along the trigger's forward in default force mode.
    if (obj.tag == "FlyTriggerForward"){
      float pow = float.Parse(obj.name);
      
      body.AddForce(obj.transform.forward * pow);
    }

    if (obj.tag == "MinVeloTrigger"){
      // Keeps full speed but points it along the trigger's forward, trims spin by 1%, and sets 1 s
      // of correction, about 2 s of counting down.
      airCorrectTimer = 1;
      
      GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity.magnitude * obj.transform.forward;
      GetComponent<Rigidbody>().angularVelocity = GetComponent<Rigidbody>().angularVelocity * .99f;
    }
    
    // Turns direction around
    if (obj.tag == "NegateVeloTrigger" && !stay){
      // Velocity is reversed; if slower than the name's value it is set to that speed with the
      // vertical part removed, so 5 against a trigger named 20 becomes 20 horizontally.
      GetComponent<Rigidbody>().velocity *= -1;
      
      // Must go faster than his Speed
      float negateSpeed = float.Parse(obj.name);
      float selfSpeed = GetComponent<Rigidbody>().velocity.magnitude;
      if (selfSpeed < negateSpeed){
        Vector3 norm = GetComponent<Rigidbody>().velocity.normalized * negateSpeed;
        GetComponent<Rigidbody>().velocity = new Vector3(norm.x, 0, norm.z);
      }
    }
    
    if (obj.tag == "CannonTrigger" && !stay) {
      float launchSpeed = float.Parse (obj.name);
      
      // Launch speed drops to 74.88% when a CarMain instance exists.
      if (CarMain.Instance != null) {
        launchSpeed = launchSpeed * 0.7488f;
      }
      
      GetComponent<Rigidbody>().velocity = obj.transform.forward * launchSpeed;
      GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }
    
    // Turns direction around
    if (obj.tag == "RedirectTrigger" && !stay){
      float curV = GetComponent<Rigidbody>().velocity.magnitude;
      // Keeps the current speed but points it along the trigger's forward.
      GetComponent<Rigidbody>().velocity = (obj.transform.forward) * curV;
    }
    
    // ################## GRAVITY TRIGGER ##############################
    if (obj.tag == "GravityTrigger" && !stay){
      // The player, in camera 0 and not finished, flags the camera to be returned on exit.
      _gravityCount++;
      if (!isAI && CameraSwitch.Instance != null){
        if (CameraSwitch.Instance.getCamID() == 0 && !m_finishedRace){
          _must_return_camera_after_gravity = true;
        }
      }
    }
    
    if (obj.tag == "LoopTrigger" && !stay){
      _hoopCount++;
    }
    
    // Water resets the vehicle and, for the player, marks the follow camera as stuck until exit.
    if (obj != null && obj.CompareTag("Water")){
      if (this == playerCar){
        CamSmoothFollow.stuckInWater = true;
      }
      if (_carMain){
        GetComponent<CarMain>().resetVehicle(true);
      }
      if (_bikeControl){
        GetComponent<BikeControl>().resetVehicle(true);
      }
    }
  }

  private void OnTriggerExit(Collider obj){
    
    // Leaving water clears the stuck-camera state for the player.
    if (this == playerCar && obj != null && obj.CompareTag("Water")){
      CamSmoothFollow.stuckInWater = false;
    }
    
    // Decrements with a floor of 0, and clears the camera flag once the player leaves every tunnel
    // volume.
    if (obj.tag == "TunnelTrigger"){
      _tunnelCount--;
      if (_tunnelCount <= 0){
        _tunnelCount = 0;
      }
      
      if (!_in_tunnel && !isAI && _must_return_camera_after_tunnel && !m_finishedRace){
        
        _must_return_camera_after_tunnel = false;
      }
    }
    
    if (obj.tag == "LoopTrigger"){
      _hoopCount--;
      if (_hoopCount <= 0){
        _hoopCount = 0;
      }
    }
    
    if (obj.tag == "GravityTrigger"){
      _gravityCount--;
      if (_gravityCount <= 0){
        _gravityCount = 0;
      }
      
      // The camera flag clears once the player has left every gravity volume.
      if (!_in_gravity && !isAI && _must_return_camera_after_gravity && !m_finishedRace){
        
        _must_return_camera_after_gravity = false;
      }
    }
  }
}
