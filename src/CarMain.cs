/*
 * Drives the player's car and scores its stunts each frame. Start keeps the component only on an
 * enabled, non-AI car that has a Motorcycle_Controller, and publishes it as Instance. Update
 * counts down the reset cooldown, then runs checkCombos, then checkStunts, then SendInput. Both
 * checks measure horizontal travel since lastCarPosition, read and clear the same pending-restore
 * flag, and share the jump, flip and roll state fields, so Update hands checkStunts that state as
 * checkCombos found it. SendInput turns axes, tilt and buttons into throttle, steering, reverse and
 * brake values. resetVehicle rights or relocates the car and starts a cooldown that pauses the
 * stunt checks.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarMain : MonoBehaviour
{
    static public CarMain Instance;

    private float GEARSPEEDMIN = 0.2f;
    /// <summary>
    /// Carried through SendInput every frame; SendInput returns the value it is given.
    /// </summary>
    private bool m_bBrakeRelease;
    /// <summary>
    /// Used by Input
    /// </summary>
    private bool forwardButton;
    /// <summary>
    /// Backward button state
    /// </summary>
    private bool backwardButton;
    /// <summary>
    /// Left button state
    /// </summary>
    private bool leftButton;
    /// <summary>
    /// Right button state
    /// </summary>
    private bool rightButton;
    /// <summary>
    /// Hand brake button state
    /// </summary>
    private bool handbrakeButton;

    public bool healthEnabled = true;
    public float maxHealth = 20000.0f;
    private float health;

    public Motorcycle_Controller myController;
    public Transform thisTransform;
    public Rigidbody body;

    private EVP.VehicleController m_Car;

    public Transform dashTarget;
    public Transform followTarget;

    /// <summary>
    /// Static, so the menu's SetAccelerometer buttons can switch every car between tilt steering
    /// and on-screen buttons.
    /// </summary>
    public static bool accelerometerControls = true;

    /// <summary>
    /// Roll state: 0 none, 1 upright with z below 140, 2 upright with z above 220, 3 upside down
    /// after leaving 1, 4 upside down after leaving 2. Reaching the opposite upright side from 3 or
    /// 4 completes a roll.
    /// </summary>
    public int barrelRollPos;
    /// <summary>
    /// Pitch state: 1 level and not flipped, 2 level and flipped, 3 or 4 steeply pitched after
    /// leaving 1 or 2. Arriving level in the other flip state from 3 or 4 counts a flip. 0 means a
    /// restore cleared it.
    /// </summary>
    public int flipPos;
    /// <summary>
    /// Set by the roll check when z is between 140 and 220, which is upside down. The pitch check
    /// reads it, including on the next frame.
    /// </summary>
    public bool flipped;

    public int totalStuntComboTime = 9;
    public GameObject bonusText;
    string[] stuntText;

    /// <summary>
    /// Seconds the current stunt has lasted. It is added to each frame while the stunt scores and
    /// zeroed when the stunt finishes.
    /// </summary>
    public float stuntTimer;
    public float lastStuntTime;
    public int stuntComboCount;

    public bool leftWheelsStuntActive;
    public bool rightWheelsStuntActive;
    /// <summary>
    /// In checkCombos this also blocks the two-wheel and drift stunts, which cannot score while a
    /// jump is active.
    /// </summary>
    public bool jumpStuntActive;
    public bool simpleStunts;
    public bool combosEnabled;
    public bool enableCarReset = true;
    public bool repairOnReset = true;

    /// <summary>
    /// False until the first check seeds lastCarPosition, so the first frame measures zero travel.
    /// </summary>
    bool gotLastPosition;
    /// <summary>
    /// Horizontal metres travelled with all wheels in the air. It is reset when a wheel touches
    /// down or the car nearly stops.
    /// </summary>
    float jumpDistanceTimer;
    float rightWheelsDistance;
    float leftWheelsDistance;

    float driftDistance;
    bool driftingActive;
    /// <summary>
    /// Stops a new drift from starting right after one finished, until another stunt scores or the
    /// combo ends.
    /// </summary>
    bool lastStuntWasDrift;
    bool wasBoosting;
    float timeSinceWooHoo;
    /// <summary>
    /// Time of the last big-jump mission notice, used to space notices at least 8 seconds apart.
    /// </summary>
    float lastWooHooTime;

    /// <summary>
    /// Height at the last ground contact; high jumps measure the rise above it.
    /// </summary>
    float jumpStartHeight;
    float highestJumpHeight;
    bool highJumpActive;
    bool justInAir;

    /// <summary>
    /// Seconds left before the stunt checks resume after a reset. It keeps falling below zero.
    /// </summary>
    float carResetCooldown;
    /// <summary>
    /// Position at the end of the previous check, used to measure each frame's horizontal travel.
    /// </summary>
    public Vector3 lastCarPosition = Vector3.zero;

    /// <summary>
    /// A car without a Motorcycle_Controller, or one driven by AI, loses this component at once, so
    /// Instance only refers to a non-AI car. thisTransform is set only when the component survives.
    /// </summary>
    void Start()
    {
        if(!enabled)
            return;

        myController = GetComponent<Motorcycle_Controller>();
        body = GetComponent<Rigidbody>();
        m_Car = GetComponent<EVP.VehicleController>();

        if(myController == null)
        {
            DestroyImmediate(this);
            return;
        }
        else
        {
            if(!myController.isAI)
            {
                Instance = this;
            }
            else
            {
                DestroyImmediate(this);
                return;
            }
        }

        thisTransform = transform;
    }

    public void sendToCamera()
    {
        // Hands this car's transforms to the camera scripts through their static next-target
        // fields.
        CamSmoothFollow.nextCenterOfMass = GetComponent<Rigidbody>().transform;
        CameraSwitch.nextDashTarget = dashTarget;
        CameraSwitch.nextFollowTarget = followTarget;
    }

    public void createBonusText(string stuntName, float stuntTime)
    {
        // Forwards a scoring stunt and its value (metres for distance stunts) to Combo_Handler.
        // Does nothing when combos are disabled.
        if(!combosEnabled)
            return;

        Combo_Handler.Instance.stuntRegister(stuntName, stuntTime);
    }

    void createBonusText(string stuntName)
    {
        if(!combosEnabled)
            return;

        Combo_Handler.Instance.stuntRegister(stuntName, 0);
    }

    /// <summary>
    /// Reports stunts to SimpleBonusHandler: index 0 for jump distance, 1 for jump height, and 2
    /// for landings and completed flips or rolls. Skipped during the reset cooldown.
    /// </summary>
    void checkStunts()
    {
        if(!simpleStunts)
            return;

        if(carResetCooldown > 0)
            return;

        if(SimpleBonusHandler.Instance == null)
            return;

        if(!gotLastPosition)
        {
            lastCarPosition = thisTransform.position;
            gotLastPosition = true;

        }

        // Only horizontal travel counts because Scale zeroes y. Example: moving from (0,5,0) to
        // (3,1,4) gives 5 m.
        Vector3 posChange = (thisTransform.position - lastCarPosition);
        posChange.Scale(new Vector3(1, 0, 1));

        float distance = posChange.magnitude;

        // A pending restore means the car is being reset this frame. It cancels running stunts and
        // is consumed here.
        bool stopping = mobileHUD_handler.pendingRestore;
        mobileHUD_handler.pendingRestore = false;

        bool[] wheelsGrounded = myController.checkWheelsGrounded();
        bool allWheelsUngrounded = wheelsGrounded[0] == false && wheelsGrounded[1] == false && wheelsGrounded[2] == false && wheelsGrounded[3] == false;
        bool allWheelsGrounded = wheelsGrounded[0] == true || wheelsGrounded[1] == true || wheelsGrounded[2] == true || wheelsGrounded[3] == true;

        //Jump:
        if (allWheelsUngrounded && !stopping)
        {
            // Airborne but nearly still (speed 0.01 or less) ends the jump as if the car had
            // landed.
            if (myController.body.velocity.magnitude > 0.01f)
            {
                jumpDistanceTimer += distance;
                // Scores only after 15 m of air travel; at 0.5 m per frame that takes 31 airborne
                // frames.
                jumpStuntActive = jumpDistanceTimer > 15;

                if (jumpStuntActive)
                    SimpleBonusHandler.Instance.registerJump(0, jumpDistanceTimer, false);

                // Past 25 m, an active mission gets a big-jump notice, no more than once every 8
                // seconds.
                if (jumpDistanceTimer > 25)
                {
                    if (MissionManager.currentMission != null)
                    {
                        timeSinceWooHoo = Time.time - lastWooHooTime;
                        if (timeSinceWooHoo > 8)
                        {
                            lastWooHooTime = Time.time;
                            MissionManager.notifyBigJump();
                        }
                    }
                }
            }
            else
            {
                if (jumpStuntActive)
                    SimpleBonusHandler.Instance.finishedJump(0);
                jumpStuntActive = false;
                jumpDistanceTimer = 0;
            }        
        }
        else
        {
            if (jumpStuntActive)
                SimpleBonusHandler.Instance.finishedJump(0);
            jumpStuntActive = false;
            jumpDistanceTimer = 0;
        }


        if (allWheelsUngrounded && !stopping)
        {
            justInAir = true;

            float heightChange = thisTransform.position.y - jumpStartHeight;

            // A rise above 8 m starts the high jump, and it stays active until landing.
            if (heightChange > 8 || highestJumpHeight > 8)
                highJumpActive = true;

            if (highJumpActive)
            {
                // Normally keeps the peak height; a flying player car reports its current height
                // instead.
                if (heightChange > highestJumpHeight || (Motorcycle_Controller.playerCar != null && Motorcycle_Controller.playerCar.canFly))
                    highestJumpHeight = heightChange;

                SimpleBonusHandler.Instance.registerJump(1, highestJumpHeight, false);
            }
        }
        // Here one grounded wheel is enough to end a high jump and re-base jumpStartHeight.
        if(allWheelsGrounded || stopping)
        {
            if(highJumpActive)
            {
                highJumpActive = false;
                SimpleBonusHandler.Instance.finishedJump(1);
            }
        }

        if(allWheelsGrounded || stopping)
        {

            // Every grounded frame re-bases the height, so the next jump measures from its
            // take-off point.
            jumpStartHeight = thisTransform.position.y;
            highestJumpHeight = 0;

            if (justInAir)
            {
                justInAir = false;
                SimpleBonusHandler.Instance.finishedJump(2);
            }
        }



        if (stopping)
        {
            // A restore clears the pitch state so a reset car is not counted as flipping.
            flipPos = 0;
        }

        // && binds tighter than ||, so stopping only blocks the x >= 270 half of this test. Pitch
        // from 35 up to 270 degrees counts as steep.
        if (m_Car.transform.eulerAngles.x < 35 && !flipped || m_Car.transform.eulerAngles.x >= 270 && !flipped && !stopping)
        {
            //If we did a front / back flip before. change this state back and send a registerJump message
            if(flipPos == 4)
            {
                SimpleBonusHandler.Instance.registerJump(2, 1, false);
                lastStuntWasDrift = false;
            }


            flipPos = 1;
        }
        else if (m_Car.transform.eulerAngles.x < 35 && flipped || m_Car.transform.eulerAngles.x >= 270 && flipped)
        {
            //If we did a front / back flip before. change this state back and send a registerJump message
            if(flipPos == 3)
            {
                SimpleBonusHandler.Instance.registerJump(2, 1, false);
                lastStuntWasDrift = false;
            }


            flipPos = 2;
        }
        else
        {
            // A steep pitch abandons any roll in progress. States 1 and 2 advance to 3 and 4 to
            // record which flip state the car left.
            barrelRollPos = 0;
            if (flipPos == 1)
                flipPos = 3;
            else if (flipPos == 2)
                flipPos = 4;
        }
        if (stopping)
        {
            barrelRollPos = 0;
        }

        // Worked roll: z of 250 sets 2, turning through 180 sets flipped and 4, then z of 100
        // completes the roll and resets to 1.
        if (m_Car.transform.eulerAngles.z < 140)
        {
            flipped = false;

            //Same as above twich
            if(barrelRollPos == 4)
            {
                SimpleBonusHandler.Instance.registerJump(2, 1, false);
                lastStuntWasDrift = false;
            }

            barrelRollPos = 1;
        }
        else if (m_Car.transform.eulerAngles.z > 220)
        {
            flipped = false;

            if(barrelRollPos == 3)
            {
                SimpleBonusHandler.Instance.registerJump(2, 1, false);
                lastStuntWasDrift = false;
            }


            barrelRollPos = 2;
        }
        else
        {
            flipped = true;
            if (barrelRollPos == 1)
                barrelRollPos = 3;
            else if (barrelRollPos == 2)
                barrelRollPos = 4;
        }

        // Saved last, so the next frame's travel is measured from here.
        lastCarPosition = thisTransform.position;
    }

    /// <summary>
    /// Two-wheel driving, drifts and jumps send growing values to Combo_Handler every frame and
    /// call stuntFinish when they end. Boosts, fence hits, flips and rolls are added as single
    /// events. Skipped when combos are off or during the reset cooldown.
    /// </summary>
    void checkCombos()
    {
        if(!combosEnabled)
            return;

        if(carResetCooldown > 0)
            return;

        if (Combo_Handler.Instance == null)
            return;

        if (!gotLastPosition)
        {
            lastCarPosition = thisTransform.position;
            gotLastPosition = true;

        }

        Vector3 posChange = (thisTransform.position - lastCarPosition);
        posChange.Scale(new Vector3(1, 0, 1));

        float distance = posChange.magnitude;

        bool stopping = mobileHUD_handler.pendingRestore;
        mobileHUD_handler.pendingRestore = false;


        // With no combo running, a drift may start fresh.
        if(!Combo_Handler.Instance.isComboRunning)
        {
            lastStuntWasDrift = false;
        }


        if(FenceCollider.pendingHit)
        {
            // Consumes the fence-hit flag so each hit is added only once.
            FenceCollider.pendingHit = false;

            Combo_Handler.Instance.addHit();
        }

        bool[] wheelsGrounded = myController.checkWheelsGrounded();
        // Here all four wheels must touch, which drifting requires.
        bool allWheelsGrounded = wheelsGrounded[0] == true && wheelsGrounded[1] == true && wheelsGrounded[2] == true && wheelsGrounded[3] == true;
        bool allWheelsUngrounded = wheelsGrounded[0] == false && wheelsGrounded[1] == false && wheelsGrounded[2] == false && wheelsGrounded[3] == false;        

        //Left wheels:
        if (wheelsGrounded[0] && !wheelsGrounded[1] && wheelsGrounded[2] && !wheelsGrounded[3] && !stopping && !jumpStuntActive)
        {
            leftWheelsDistance += distance;
            leftWheelsStuntActive = leftWheelsDistance > 5;

            if(leftWheelsStuntActive)
            {
                stuntTimer += Time.deltaTime;
                lastStuntWasDrift = false;
                // The label and value are re-sent every frame with the growing distance.
                createBonusText("Left Wheels " + leftWheelsDistance.ToString("F2") + "m", leftWheelsDistance);
            }
        }
        else
        {
            if(leftWheelsStuntActive)
            {
                Combo_Handler.Instance.stuntFinish();
                stuntTimer = 0.0f;
                leftWheelsStuntActive = false;
            }
            leftWheelsDistance = 0.0f;
        }

        bool isBoosting = myController.boostTime > 0;
        // Counts a boost once, on the frame boostTime first goes above zero.
        if (isBoosting && !wasBoosting)
        {
            lastStuntWasDrift = false;
            Combo_Handler.Instance.addBoost();
        }

        wasBoosting = isBoosting;
        //Right wheels:
        if (!wheelsGrounded[0] && wheelsGrounded[1] && !wheelsGrounded[2] && wheelsGrounded[3] && !stopping && !jumpStuntActive)
        {
            rightWheelsDistance += distance;
            rightWheelsStuntActive = rightWheelsDistance > 5;

            if (rightWheelsStuntActive)
            {
                stuntTimer += Time.deltaTime;
                lastStuntWasDrift = false;
                createBonusText("Right Wheels " + rightWheelsDistance.ToString("F2") + "m", rightWheelsDistance);
            }
        }
        else
        {
            if (rightWheelsStuntActive)
            {
                Combo_Handler.Instance.stuntFinish();
                stuntTimer = 0.0f;
                rightWheelsStuntActive = false;
            }
            rightWheelsDistance = 0.0f;
        }


        //Drifting:
        if (myController.drifting && allWheelsGrounded && !lastStuntWasDrift && !stopping && !jumpStuntActive)
        {
            driftDistance += distance;
            driftingActive = driftDistance > 15;

            if (driftingActive)
            {
                float value = driftDistance;

                // Capped so a drift never scores more than 50 m; for example 72.3 m is reported as
                // 50.00m.
                if (value > 50)
                    value = 50;

                stuntTimer += Time.deltaTime;
                createBonusText("Drift " + value.ToString("F2") + "m", value);
            }
        }
        else
        {
            if(driftingActive)
            {
                if(jumpStuntActive)
                {
                    Debug.LogError("OMG OMG OMG");
                }

                // Marking the finished drift stops a new drift from scoring straight away.
                lastStuntWasDrift = true;
                Combo_Handler.Instance.stuntFinish();
                stuntTimer = 0.0f;
                driftingActive = false;
            }
            driftDistance = 0.0f;
        }

        //Player complete air time:
        if (allWheelsUngrounded && !stopping)
        {
            if (myController.body.velocity.magnitude > 0.01f)
            {
                jumpDistanceTimer += distance;
                jumpStuntActive = jumpDistanceTimer > 15;

                if (jumpStuntActive)
                {
                    stuntTimer += Time.deltaTime;
                    lastStuntWasDrift = false;
                    createBonusText("Jump " + jumpDistanceTimer.ToString("F2") + "m", jumpDistanceTimer);
                }
            }
            else
            {
                if (jumpStuntActive)
                {
                    Combo_Handler.Instance.stuntFinish();
                    stuntTimer = 0.0f;
                    jumpStuntActive = false;
                }
                jumpDistanceTimer = 0;
            }        
        }
        else
        {
            if (jumpStuntActive)
            {
                Combo_Handler.Instance.stuntFinish();
                stuntTimer = 0.0f;
                jumpStuntActive = false;
            }
            jumpDistanceTimer = 0;
        }
        if (stopping)
        {
            flipPos = 0;
        }

        // Direction decides the flip type: leaving state 1 and arriving level while flipped adds a
        // front flip; leaving 2 and arriving level while upright adds a back flip.
        if (m_Car.transform.eulerAngles.x < 35 && !flipped || m_Car.transform.eulerAngles.x >= 270 && !flipped && !stopping)
        {
            //If we did a front / back flip before. change this state back and register the flip
            if(flipPos == 4)
            {
                Combo_Handler.Instance.addBackFlip();
                lastStuntWasDrift = false;
            }


			flipPos = 1;
        }
        else if (m_Car.transform.eulerAngles.x < 35 && flipped || m_Car.transform.eulerAngles.x >= 270 && flipped)
        {
            //If we did a front / back flip before. change this state back and register the flip
            if(flipPos == 3)
            {
                Combo_Handler.Instance.addFrontFlip();
                lastStuntWasDrift = false;
            }


            flipPos = 2;
        }
        else
        {
            barrelRollPos = 0;
			if (flipPos == 1)
				flipPos = 3;
			else if (flipPos == 2)
				flipPos = 4;
        }
        if (stopping)
        {
            barrelRollPos = 0;
        }

        // Leaving the z > 220 side and reaching z < 140 adds a right roll; the reverse path adds a
        // left roll.
        if (m_Car.transform.eulerAngles.z < 140)
        {
            flipped = false;

            //Same as above twich
            if(barrelRollPos == 4)
            {
                Combo_Handler.Instance.addRightRoll();
                lastStuntWasDrift = false;
            }

            barrelRollPos = 1;
        }
        else if (m_Car.transform.eulerAngles.z > 220)
        {
            flipped = false;

            if(barrelRollPos == 3)
            {
                Combo_Handler.Instance.addLeftRoll();
                lastStuntWasDrift = false;
            }


            barrelRollPos = 2;
        }
        else
        {
            flipped = true;
            if (barrelRollPos == 1)
                barrelRollPos = 3;
            else if (barrelRollPos == 2)
                barrelRollPos = 4;
        }

        lastCarPosition = thisTransform.position;
    }

    void Update()
    {
        // The stunt checks resume once this drops to zero or below.
        carResetCooldown -= Time.deltaTime;

        // With both checks on, checkStunts starts from the travel, jump, flip and roll state and the
        // restore flag that checkCombos started from, so each sees the frame's stunts and restore.
        Vector3 position = lastCarPosition;
        bool gotPosition = gotLastPosition, jumpActive = jumpStuntActive, wasFlipped = flipped, restore = mobileHUD_handler.pendingRestore;
        float jumpDistance = jumpDistanceTimer;
        int flipState = flipPos, rollState = barrelRollPos;

        checkCombos();
        if (simpleStunts && SimpleBonusHandler.Instance != null)
        {
            lastCarPosition = position;
            gotLastPosition = gotPosition;
            jumpStuntActive = jumpActive;
            flipped = wasFlipped;
            mobileHUD_handler.pendingRestore = restore;
            jumpDistanceTimer = jumpDistance;
            flipPos = flipState;
            barrelRollPos = rollState;
        }
        checkStunts();


        m_bBrakeRelease = SendInput(m_Car, false, m_bBrakeRelease);
    }

    /// <summary>
    /// Converts a quaternion to (bank, pitch, heading) in radians. Atan2 gives bank and pitch; Asin
    /// gives heading, which keeps it within plus or minus pi/2.
    /// </summary>
    static public Vector3 getLocalRadians(Quaternion rotation)
    {
        float bank = Mathf.Atan2(2 * rotation.x * rotation.w - 2 * rotation.y * rotation.z, 1 - 2 * rotation.x * rotation.x - 2 * rotation.z * rotation.z);
        float pitch = Mathf.Atan2(2 * rotation.y * rotation.w - 2 * rotation.x * rotation.z, 1 - 2 * rotation.y * rotation.y - 2 * rotation.z * rotation.z);
        float heading = Mathf.Asin(2 * rotation.x * rotation.y + 2 * rotation.z * rotation.w);

        return new Vector3(bank, pitch, heading);
    }

    static public Vector3 getLocalDegrees(Quaternion rotation)
    {
        Vector3 radians = getLocalRadians(rotation);
        return new Vector3(radians.x * Mathf.Rad2Deg, radians.y * Mathf.Rad2Deg, radians.z * Mathf.Rad2Deg);
    }

    /// <summary>
    /// Wraps any angle into (-180, 180]. Example: -190 becomes 170, 370 becomes 10, and 540 becomes
    /// 180.
    /// </summary>
    float fixDegrees(float iVal)
    {
        float toReturn = iVal;
        while(toReturn < 0)
            toReturn += 360;
        while(toReturn > 360)
            toReturn -= 360;
        if(toReturn > 180)
            toReturn -= 360;
        return toReturn;
    }

    /// <summary>
    /// Releases every on-screen button so a reset car does not keep a held input.
    /// </summary>
    public void resetValues()
    {
        leftButton = false;
        rightButton = false;
        forwardButton = false;
        backwardButton = false;
        handbrakeButton = false;
    }

    /// <summary>
    /// Player-car notices (clearing the water-stuck flag, the flip notice, the optional retarget)
    /// run even during the cooldown; the rest waits until the cooldown expires. toStart relocates
    /// the car with a 3-second cooldown; otherwise the car is righted in place with a 0.5-second
    /// cooldown.
    /// </summary>
    public void resetVehicle(bool toStart = false)
    {
        resetValues();

        if (this.myController == Motorcycle_Controller.playerCar)
        {
            CamSmoothFollow.stuckInWater = false;
            MissionManager.notifyFlip();
            if (toStart)
                CamSmoothFollow.setNewTargetFlag();
        }

        if (carResetCooldown > 0)
            return;

        CrashLogger.registerRestore(Screen_Manager.currentlyStunt ? 0 : 1, this.transform.position, this.transform.forward, this.transform.up, true);

        carResetCooldown = toStart ? 3 : 0.5f;
        if (toStart)
        {
            // Tries the nearest restore point first, then the controller's start position. The
            // CObject branch is reached only when myController is null.
            if (LevelManager.getNearestRestorePoint(this.transform.position))
                this.transform.position = LevelManager.lastRestorePoint;
            else if (myController != null)
                this.transform.position = myController.startPosition;
            else
                this.transform.position = GetComponent<CObject>().getStartPosition();
        }

        // Clears all motion so the car does not keep sliding or spinning after it is placed.
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        // Keeps only yaw, so the car stands upright while facing the same way.
        m_Car.transform.localEulerAngles = new Vector3(0, m_Car.transform.localEulerAngles.y, 0);

        // Raises the car 1.6 m and shifts it 0.5 m on x and z so it is placed above the surface.
        m_Car.transform.position += new Vector3(0.5f, 1.6f, 0.5f);

        if (repairOnReset)
        {
            EVP.VehicleDamage damage = m_Car.GetComponent<EVP.VehicleDamage>();
            // Repairs only when the car has a VehicleDamage component.
            if (damage)
            {
                damage.Repair();
            }
        }
    }

    public bool isLeftDown
    {
        get
        {
            return leftButton;
        }
    }

    public bool isRightDown
    {
        get
        {
            return rightButton;
        }
    }

    public bool isForwardDown
    {
        get
        {
            return forwardButton;
        }
    }

    public bool isBackwardDown
    {
        get
        {
            return backwardButton;
        }
    }

    public bool isHandbrakedown
    {
        get
        {
            return handbrakeButton;
        }
    }

    /// <summary>
    /// Maps on-screen button names to button states; any other key string is ignored.
    /// </summary>
    public void setKey(string key, bool state)
    {
        switch (key)
        {
            case "forward":
                forwardButton = state;
                break;
            case "backward":
                backwardButton = state;
                break;
            case "left":
                leftButton = state;
                break;
            case "right":
                rightButton = state;
                break;
            case "handbrake":
                handbrakeButton = state;
                break;
        }
    }

    /// <summary>
    /// Speed in the car's own forward-right plane, ignoring velocity along its up axis. Example: 3
    /// m/s forward and 4 m/s sideways gives 5.
    /// </summary>
    public float getSpeed()
    {
        return new Vector2(Vector3.Dot(body.velocity, thisTransform.forward),
                               Vector3.Dot(body.velocity, thisTransform.right)).magnitude;
    }

    /// <summary>
    /// Builds one frame of driver input from axes, tilt and buttons, then passes fwd, steering, rev
    /// and brake to myController.setValues.
    /// </summary>
    public bool SendInput(EVP.VehicleController Car, bool inRevRequiresStop, bool brakeRelease)
    {
        // Keyboard axes give the defaults, which tilt or buttons may override.
        float steeringInput = Mathf.Clamp(Input.GetAxisRaw("Horizontal"), -1, 1);
        float accelerationInput = 1.0f;
        float reverseInput = 0.0f;
        float brakeInput = Mathf.Clamp(Input.GetAxis("Jump"), 0, 1);


        if (accelerometerControls)
        {
            if (TiltQuat.self != null)
            {
                float OVERCENTERDEGREE = 0;
                float DEADZONE = 0;
                // With a zero dead zone, any non-zero xPos steers: its sign picks the direction
                // and weightedXPos the amount. An xPos of exactly 0 keeps the axis value.
                if (TiltQuat.self.xPos < -DEADZONE)
                {
                    steeringInput = 0 - (Mathf.Abs(TiltQuat.self.weightedXPos));
                }
                if (TiltQuat.self.xPos > DEADZONE)
                {
                    steeringInput = (Mathf.Abs(TiltQuat.self.weightedXPos));
                }
            }
        }
        else
        {
            // Left wins if both buttons are held. While drifting, steering is cut to 60%, so full
            // right becomes 0.6.
            steeringInput = leftButton ? -1.0f : rightButton ? 1 : steeringInput;
            if(myController.drifting)
            {
                steeringInput *= 0.6f;
            }
        }

        brakeInput = handbrakeButton ? 1.0f : brakeInput;

        bool keyboardControl = true;

        if (keyboardControl)
        {
        
            if (RaceManager.currentRace != null)
            {
                // During a race intro or wait, the car is held in place with full brake.
                if (RaceManager.currentRace.myState == RaceHandler.RaceState.INTRO || RaceManager.currentRace.myState == RaceHandler.RaceState.WAITING)
                {
                    accelerationInput = 0;
                    reverseInput = 0;
                    brakeInput = 1;
                }
                else
                {
                    // Throttle stays at 1 whether or not backward is held, so the car accelerates
                    // by default and backward adds reverse.
                    accelerationInput = !backwardButton ? 1 : accelerationInput;
                    reverseInput = backwardButton ? 1 : reverseInput;
                }
            }
            else
            {
                accelerationInput = !backwardButton ? 1 : accelerationInput;
                reverseInput = backwardButton ? 1 : reverseInput;
            }
        }
        else
        {
            accelerationInput = forwardButton ? 1 : accelerationInput;
            reverseInput = backwardButton ? 1 : reverseInput;
        }

        float facingDot = Vector3.Dot(body.velocity, body.transform.forward);
        float sidwaysDot = Vector3.Dot(body.velocity, body.transform.right);

        float angularSpeed = body.angularVelocity.magnitude;


        float fwd = accelerationInput;
        float rev = reverseInput;

        bool isPlayerVehicle = (Motorcycle_Controller.playerCar != null) && this.gameObject == Motorcycle_Controller.playerCar.gameObject;

        // Reverse is resolved by motion. Moving forward faster than 0.1 along the nose, it goes to
        // rev with no throttle; otherwise it drives backward as a negative fwd. Example: at 5 m/s
        // forward with backward held, fwd is 0 and rev is 1; once forward speed is 0.1 or less,
        // fwd is -1.
        if (facingDot > 0.1)
        {
            if (reverseInput > 0.0f)
            {
                rev = reverseInput;
                fwd = 0.0f;
            }
            else
            {
                fwd = accelerationInput;
                rev = 0.0f;
            }
        }
        else if (reverseInput > 0.0f)
        {
            rev = 0.0f;
            fwd = -reverseInput;
        }
        else
        {
            rev = 0.0f;
            fwd = accelerationInput;
        }

        // In the garage or outside the game, the car gets no drive or steering and full brake.
        if (GameManager.playerInGarage || !GameManager.playerInGame)
        {
            fwd = 0.0f;
            rev = 0.0f;
            steeringInput = 0;
            brakeInput = 1.0f;
        }

        myController.setValues(fwd, steeringInput, rev, brakeInput);

        return brakeRelease;
    }

    /// <summary>
    /// Gives the bearing to a point relative to the car's heading, as a fraction of a turn in
    /// (-0.5, 0.5]. Example: a point due +x of a car with yaw 0 is at 90 degrees, giving 0.25.
    /// </summary>
    float relativeAngleToPoint(Vector3 inPoint)
    {
        Vector3 dirToInputPoint = inPoint - transform.position;

        float angle = Mathf.Atan2(dirToInputPoint.x, dirToInputPoint.z) * Mathf.Rad2Deg;
        angle -= transform.eulerAngles.y;

        return fixAngle(angle) / 360f;
    }

    /// <summary>
    /// Same wrap as fixDegrees, into (-180, 180].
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
}
