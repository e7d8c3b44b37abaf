/*
 * Drives an AI vehicle each physics step by choosing where to go, reading nearby vehicles from
 * trigger contacts, and turning both into speed, steering, brake and handbrake values for the
 * vehicle controller. FixedUpdate is the hub. It samples the NavMesh and calls getPathPoints to
 * pick two look-ahead points (point1, point2). It serves any queued updateReason by picking a new
 * destination (chase waypoint, override target or traffic waypoint), then applies obstacle,
 * braking, steering and stall logic before UpdateVehicleValues. Trigger callbacks fill colls,
 * which ProcessTriggers turns into obstacle flags. RecoverVehicle resets the timers and queues a
 * new path.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class AIHandler : MonoBehaviour
{
    /// <summary>
    /// Reasons for a path request, stored in updateReason. dontupdate means no request is pending.
    /// nearCorner advances currentWaypoint once it is served. recover, reverseFinished and
    /// dontWantToTurn make getRandomPath always try a random nearby waypoint.
    /// </summary>
    public enum reasonType
    {
        init,
        nearCorner,
        recover,
        completed,
        targetMoved,
        dontupdate,
        dontWantToTurn,
        reverseFinished,
        onMesh,
        offMesh,
        onlyRepath,
        offMeshRepath,
        offMeshNoPath,
        timedRepath,
        water,
    }

    /// <summary>
    /// Global switch. When true, forceRepath, recalcPath, getPathPoints, tryNewPath and
    /// getRandomPath return at once, but FixedUpdate still runs its steering and braking code.
    /// </summary>
    public static bool disableEverything = false;

    public bool aggressiveDriving;
    public bool playerTeam;
    Motorcycle_Controller _myController;

    [HideInInspector]
    public MissionTarget overrideTarget;
    public Vector3 PreviousDestination = Vector3.zero;
    /// <summary>
    /// Target passed to CalculatePath. PreviousDestination is only updated, in getRandomPath, when
    /// this value changes.
    /// </summary>
    public Vector3 StoredDestination = Vector3.zero;
    /// <summary>
    /// Used as point2 when the path has no corner after the destination; every code path here sets
    /// it to the destination itself or to the next traffic waypoint.
    /// </summary>
    public Vector3 AfterDestination = Vector3.zero;


    public bool parked;

    public NavMeshAgent NavAgent;

    public AIGPSHandler NavGPS;
    EVP.VehicleController CarControlScript;

    public BikeControl bikeScript;

    [HideInInspector]
    public NavMeshPath StoredPath;

    public bool isReversing;
    /// <summary>
    /// -1 means not reversing. It is set to 2.6 when stalled and counts down by fixedDeltaTime
    /// until it reaches -1, which gives 3.6 seconds of reversing.
    /// </summary>
    public float _reverseTime = -1;
    /// <summary>
    /// Held at -1 while reversing and counting up afterwards. canReverse needs it above 1 or
    /// exactly -1. RecoverVehicle sets it to 0, which blocks braking and reversing for a second.
    /// </summary>
    public float _timeSinceReverse = -1;
    public Vector3 lastNoMovePosition = Vector3.zero;
    /// <summary>
    /// Seconds the vehicle has moved less than 0.002 squared units per step; it drives reversing at
    /// 1.44 s and recovery at 4 s.
    /// </summary>
    public float noMoveTime;
    public float cornerBehindTime;
    /// <summary>
    /// Seconds spent grounded and off the NavMesh. It halves each step once back on the mesh or
    /// while reversing, and wraps to 0 after 8 seconds.
    /// </summary>
    public float offMeshTime;
    /// <summary>
    /// Time of the last turn or flip recovery. A second stall within 8 seconds of it triggers a
    /// full position reset.
    /// </summary>
    float lastRestoredTime = -1;
    Vector3 InitialPosition;
    Vector3 InitialRotation;
    Vector3 _startPos;
    bool gotStartPos;

    public AIHandler.reasonType _updateReason;
    /// <summary>
    /// Writing any value other than dontupdate queues a request that FixedUpdate serves on the next
    /// step the vehicle is on the mesh.
    /// </summary>
    public AIHandler.reasonType updateReason
    {
        get { return _updateReason; }
        set
        {
            _updateReason = value;
            if (debugMode) Debug.Log("Update Reason: " + _updateReason);
        }
    }

    Transform _transform;

    /// <summary>
    /// Scales the direct yaw rotation applied in FixedUpdate for aggressive drivers.
    /// </summary>
    public float artificialTurnForce = 200;
    public float artificialTurnThresh = 1600;

    public bool onMesh;
    public bool lastOnMehsh;
    public bool lastOnMesh;

    Vector3 lastPosition = Vector3.zero;
    bool lastPositionSet;

    public int initialWaypoint;
    public int currentWaypoint;
    public int currentGroup;

    public float WantedAngle;
    public float WantedSpeed;
    public float WantedHandbrake;
    public float WantedBrake;

    /// <summary>
    /// tryNewPath overwrites this with 0.2 on every attempt.
    /// </summary>
    public float minAcceptablePathAngle = 0.28f;
    /// <summary>
    /// Applied to WantedAngle before clamping when a VehicleController is present. Angles are
    /// fractions of a full turn, so 0.05 (18°) becomes 0.7.
    /// </summary>
    float steeringMultiplier = 14;

    Vector3 point1 = Vector3.zero;
    Vector3 point2 = Vector3.zero;

    bool cornerOne;
    bool cornerTwo;

    /// <summary>
    /// Squared distance for "near": getPathPoints sets it to 400 (20 units) for aggressive drivers
    /// and 25 (5 units) otherwise.
    /// </summary>
    float targetThresh = 25f;
    float sqrDistanceToPoint1 = 25f;
    float sqrDistanceToDest = 25f;

    public float dotAngleBetweenWaypoints;
    public float dotAngleToPoint1;

    bool nearPoint1;
    bool slowPoint1;
    bool nearDestination;

    NavMeshHit sampledHitPosition;

    /// <summary>
    /// Reports false when there is no Motorcycle_Controller, so stall detection still runs.
    /// </summary>
    public bool IsVehicleDestroyed
    {
        get{
            if(_myController == null)
            {
                return false;
            }

            return _myController.carHealth <= 0;
        }
    }

    /// <summary>
    /// True only when the agent has finished computing and the result reaches the destination.
    /// </summary>
    bool validState
    {
        get
        {
            return !NavAgent.pathPending && NavAgent.pathStatus == NavMeshPathStatus.PathComplete;
        }
    }

    int ffc;

    bool unrestrainedCar;

    /// <summary>
    /// Clears all Rigidbody constraints once; the flag keeps a second Awake call from repeating it.
    /// </summary>
    void Awake()
    {
        if (!unrestrainedCar)
        {
            unrestrainedCar = true;
            GetComponent<Rigidbody>().constraints = 0;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Caches the transform and zeroes motion. It records the pose that RecoverVehicle restores
        // on a full reset, and allocates the path that getPathPoints reads.
        _transform = transform;
        isReversing = false;
        StoredDestination = Vector3.zero;
        AfterDestination = Vector3.zero;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        InitialPosition = transform.position;
        InitialRotation = transform.localEulerAngles;
        _myController = GetComponent<Motorcycle_Controller>();

        CarControlScript = GetComponent<EVP.VehicleController>();

        StoredPath = new NavMeshPath();

        NavAgent.radius = 6;
    }

    /// <summary>
    /// The reason argument is not used; it recalculates the path from the current position and
    /// picks new look-ahead points.
    /// </summary>
    public void forceRepath(AIHandler.reasonType inReason)
    {
        if (disableEverything)return;
        recalcPath();
        getPathPoints();
    }

    int recalcCount;
    /// <summary>
    /// Warping the agent first makes the computed path start at the vehicle, so corners[0] is the
    /// vehicle's own position and corners[1] is the first turn.
    /// </summary>
    void recalcPath()
    {
        if (disableEverything)return;
        recalcCount++;
        NavAgent.Warp(_transform.position);
        NavAgent.CalculatePath(StoredDestination, StoredPath);
        if (NavGPS != null) NavGPS.DrawLines = true;
        if (NavGPS != null && debugMode)
        {
            NavGPS.SetDestination(StoredDestination);
        }
    }

    /// <summary>
    /// Same GPS update as the end of recalcPath, without recalculating the path.
    /// </summary>
    void doLines()
    {
        if (NavGPS != null) NavGPS.DrawLines = true;
        if (NavGPS != null && debugMode)
        {
            NavGPS.SetDestination(StoredDestination);
        }
    }

    /// <summary>
    /// Chooses point1 and point2. Aggressive drivers on the mesh with a complete path use path
    /// corners. With three or more corners these are corners 1 and 2. With two, they are corner 1
    /// and the destination. Otherwise they are the destination and AfterDestination. If that
    /// condition fails, the points keep whatever the caller set. It also sets the near flags and
    /// offsets the points sideways.
    /// </summary>
    void getPathPoints()
    {
        if (disableEverything)return;

        cornerOne = false;
        cornerTwo = false;

        if (aggressiveDriving && validState && StoredPath != null && StoredPath.corners.Length > 0 && onMesh)
        {
            // Only sets cornerOne when there are at least two corners and cornerTwo when there are
            // at least three.
            for (int i = 0; i < StoredPath.corners.Length; i++)
            {
                if (i == 1)
                {
                    cornerOne = true;
                }

                if (i == 2)
                {
                    cornerTwo = true;
                }
            }

            if (cornerOne && cornerTwo && StoredPath.corners.Length >= 3)
            {
                point1 = StoredPath.corners[1];
                point2 = StoredPath.corners[2];
            }
            else if (cornerOne && !cornerTwo)
            {
                point1 = StoredPath.corners[1];
                point2 = StoredDestination;
            }
            else
            {
                point1 = StoredDestination;
                point2 = AfterDestination;
            }
        }

        NavMeshHit res;
        // After more than a second off the mesh, both points snap to the nearest mesh point within
        // 2.8 units so the vehicle steers back onto it.
        if (offMeshTime > 1 && aggressiveDriving && _myController.isGrounded && NavMesh.SamplePosition(_transform.position, out res, 2.8f, NavMesh.AllAreas))
        {
            point1 = res.position;
            point2 = res.position;
            cornerOne = true;
            cornerTwo = true;
        }

        targetThresh = 400f;

        if(!aggressiveDriving)
        {
            targetThresh = 25f;
        }

        // slowPoint1 means within 50 units of point1; it gates corner braking and steering
        // blending.
        float sqrThresh = 50 * 50;

        sqrDistanceToPoint1 = (point1 - _transform.position).sqrMagnitude;
        nearPoint1 = sqrDistanceToPoint1 < targetThresh;
        slowPoint1 = sqrDistanceToPoint1 < sqrThresh;

        sqrDistanceToDest = (StoredDestination - _transform.position).sqrMagnitude;
        nearDestination = sqrDistanceToDest < targetThresh;

        float relAngleP1 = relativeAngleToPoint(point1);
        float relAngleP2 = relativeAngleToPoint(point2);

        // ra is point2's relative angle as a fraction of a turn. It is multiplied by -28 and
        // clamped to ±2 units. For example, point2 at 0.05 (18° right) gives -1.4, moving both
        // points 1.4 units to the vehicle's left.
        float ra = relAngleP2;

        if (ra != 0 && onMesh)
        {
            ra *= -28;
            if (Mathf.Abs(ra) > 2)
            {
                ra = 2 * Mathf.Sign(ra);
            }
            point1 += transform.right * ra;
            point2 += transform.right * ra;
        }

        // Between 1 and 2.4 seconds off the mesh, point1 is placed on a diagonal. ra (already
        // modified above when on mesh) times 28 is clamped to ±6. ra 0.1 gives 2.8, so point1 is
        // 2.8 units right and 2.8 ahead; a negative ra puts it left and behind.
        if (ra != 0 && offMeshTime > 1 && offMeshTime < 2.4 && !nearDestination && (_myController != null) && _myController.isGrounded)
        {
            ra *= 28;
            if (Mathf.Abs(ra) > 6)
            {
                ra = 6 * Mathf.Sign(ra);
            }
            point1 = transform.position + transform.right * ra + transform.forward * ra;
        }
    }

    /// <summary>
    /// Makes up to 10 attempts, each picking a destination, recalculating the path and the points.
    /// An attempt is accepted once point1 lies within 0.2 of a turn (72°) of the heading. If every
    /// attempt is declined, the last one stays in place.
    /// </summary>
    public void tryNewPath(AIHandler.reasonType inReason)
    {
        if (disableEverything)return;
        if (debugMode) Debug.LogError("TryNewPath: " + inReason);
        for (int i = 0; i < 10; i++)
        {
            getRandomPath(inReason);
            recalcPath();
            getPathPoints();
            float relAngleP1 = relativeAngleToPoint(point1);

            minAcceptablePathAngle = 0.2f;

            if (Mathf.Abs(relAngleP1) > minAcceptablePathAngle)
            {
                if (debugMode) Debug.LogError("DECLINING waypoint on try..." + i + " ( " + this + " ) " + cornerOne + " " + cornerTwo + " a=" + relAngleP1);
                if (debugMode) Debug.LogError("Ang = " + relAngleP1);
                if (debugMode) debugCube(point1, "NO GO " + i);
                if (debugMode) debugCube(StoredDestination, "NO GOEND " + i);

                // A declined nearCorner request escalates to dontWantToTurn, so later attempts
                // always try a random nearby waypoint.
                if (inReason == reasonType.nearCorner)
                {
                    if (debugMode) Debug.Log("Upgrading to noturn on try 1 " + i);
                    inReason = AIHandler.reasonType.dontWantToTurn;
                }
            }
            else
            {
                if (debugMode) Debug.LogError("Accepted waypoint on try..." + i + " ( " + this + " ) " + cornerOne + " " + cornerTwo + " a=" + relAngleP1);
                if (debugMode) Debug.LogError("Ang = " + relAngleP1);
                if (debugMode && i > 2)debugCube(point1, "ACCEPT");
                break;
            }
        }
    }

    /// <summary>
    /// Marks a position with a cube named after the label; its collider is a trigger so vehicles
    /// pass through it.
    /// </summary>
    private void debugCube(Vector3 inPos, string inVal)
    {
		GameObject debug = GameObject.CreatePrimitive(PrimitiveType.Cube);
		debug.transform.position = inPos;
		debug.name = inVal;
        debug.GetComponent<BoxCollider>().isTrigger = true;
    }

    /// <summary>
    /// Defaults to the mission's chase waypoint for currentWaypoint. Past waypoint 1 it may switch
    /// to a random waypoint near the vehicle: with Random.value above 0.8 (a 20% chance) or always
    /// for the three forcing reasons. Both destinations receive the same point.
    /// </summary>
    void getRandomPath(reasonType inReason)
    {
        if (disableEverything)return;
        Vector3 randomPath = MissionManager.currentMission.getChaseWaypoint(currentWaypoint).position;

        float chanceOfEvilPath = Random.value;
        if (inReason == reasonType.recover || inReason == reasonType.reverseFinished || inReason == reasonType.dontWantToTurn)
        {
            chanceOfEvilPath = 1;
        }
        if (currentWaypoint > 1 && chanceOfEvilPath > 0.8f)
        {
            randomPath = SimpleTrafficSpawner.GetRandomWaypoint(_transform.position, 10);

            if(debugMode && inReason == reasonType.dontWantToTurn)
            {
                debugCube(randomPath, "NOTURN THING");
            }
        }

        if (randomPath != StoredDestination)
        {
            PreviousDestination = StoredDestination;
        }

        StoredDestination = randomPath;
        AfterDestination = randomPath;
    }

    /// <summary>
    /// Order per step: decay the outputs, sample the mesh and points, serve queued requests, track
    /// turning and off-mesh time, run the reverse timer, react to obstacles, brake for corners,
    /// steer, detect stalls, then send the values.
    /// </summary>
    void FixedUpdate()
    {
        // Step counter used for throttling: nearCorner checks run every 7th step, timed repaths
        // every 10th, and bike handbrake pulses on multiples of skip.
        ffc++;

        if (Motorcycle_Controller.playerCar == null)
        {
            return;
        }

        // Parked vehicles hold full brake and handbrake with no speed or steering and skip
        // everything else.
        if (parked)
        {
            WantedAngle = 0f;
            WantedBrake = 1;
            WantedHandbrake = 1;
            WantedSpeed = 0f;
            UpdateVehicleValues();
            return;
        }

        if (!gotStartPos)
        {
            gotStartPos = true;
            _startPos = transform.position;
            NavAgent.autoRepath = true;
        }

        // Aggressive drivers start each step from zero; others halve the previous values, so old
        // inputs fade over a few steps.
        if (aggressiveDriving)
        {
            WantedAngle = 0;
            WantedSpeed = 0;
            WantedHandbrake = 0;
            WantedBrake = 0;
        }
        else
        {
            WantedAngle *= 0.5f;
            WantedSpeed *= 0.5f;
            WantedHandbrake *= 0.5f;
            WantedBrake *= 0.5f;
        }

        // Squared displacement divided by the timestep, used as a braking strength. On the first
        // step lastPosition is the origin, so this can be very large.
        float sqrSpeed = (lastPosition - _transform.position).sqrMagnitude / Time.fixedDeltaTime;
        float localVel = transform.InverseTransformVector(GetComponent<Rigidbody>().velocity).z;

        isReversing = _reverseTime > -1;
        bool canReverse = _timeSinceReverse > 1 || _timeSinceReverse == -1;

        cornerOne = false;
        cornerTwo = false;

        point1 = StoredDestination;
        point2 = AfterDestination;

        // The vehicle counts as on the mesh only within 1 unit of it.
        onMesh = NavMesh.SamplePosition(_transform.position, out sampledHitPosition, 1, NavMesh.AllAreas);

        getPathPoints();

        // Near the destination, a nearCorner request is queued at most every 7th step and not
        // during or just after reversing.
        if (nearDestination && ffc % 7 == 0 && onMesh && !isReversing && canReverse)
        {
            updateReason = reasonType.nearCorner;
        }

        bool grounded = (_myController != null && _myController.isGrounded) || onMesh;

        // The request is cleared before it is served, so requests raised while serving it (for
        // example by tryNewPath logging) are kept for the next step.
        if (updateReason != reasonType.dontupdate && onMesh)
        {
            reasonType reason = updateReason;
            updateReason = reasonType.dontupdate;

            if (aggressiveDriving && MissionManager.currentMission != null && MissionManager.currentMission.chaseMode)
            {
                tryNewPath(reason);
            }
            else if (aggressiveDriving && overrideTarget != null)
            {
                StoredDestination = overrideTarget.transform.position;
                AfterDestination = StoredDestination;
                recalcPath();
                getPathPoints();
            }
            else
            {
                // Traffic mode: the agent's path is dropped, and since getPathPoints only reads
                // StoredPath for aggressive drivers, the points are the current waypoint and the
                // one after it.
                StoredDestination = SimpleTrafficSpawner.posForWaypoint(currentGroup, currentWaypoint);
                AfterDestination = SimpleTrafficSpawner.posForWaypoint(currentGroup, currentWaypoint + 1);
                NavAgent.ResetPath();
                getPathPoints();
            }

            // The index advances after the destination is chosen, so the next request targets the
            // following waypoint.
            if (reason == reasonType.nearCorner)
            {
                currentWaypoint++;
            }
        }
        else if (onMesh && !isReversing && canReverse && aggressiveDriving)
        {
            if (ffc % 10 == 0)
            {
                forceRepath(reasonType.timedRepath);
            }
        }

        if (validState && aggressiveDriving)
        {
            // If point1 stays more than 0.4 of a turn (144°) off the heading for over 0.8 seconds,
            // a dontWantToTurn request is queued; otherwise the timer halves each step.
            if (!isReversing && canReverse && Mathf.Abs(relativeAngleToPoint(point1)) > 0.4f)
            {
                cornerBehindTime += Time.fixedDeltaTime;
                if (cornerBehindTime > 0.8f)
                {
                    updateReason = reasonType.dontWantToTurn;
                    cornerBehindTime = 0;
                }
            }
            else
            {
                cornerBehindTime *= 0.5f;
            }

            if (_myController.isGrounded)
            {
                if (!isReversing && canReverse && !onMesh)
                {
                    float previousOffMeshTime = offMeshTime;
                    offMeshTime += Time.fixedDeltaTime;

                    // From 1 to 8 seconds off the mesh it repaths every step; past 8 the counter
                    // restarts at 0, so the cycle repeats.
                    if (offMeshTime > 1)
                    {
                        if (offMeshTime > 8)
                        {
                            offMeshTime = 0;

                            if(debugMode) Debug.Log("OFFMESH LONG " + offMeshTime);
                        }
                        else
                        {
                            if (previousOffMeshTime <= 1 && debugMode)
                            {
                                Debug.Log("OFFMESH SHORT");
                            }

                            forceRepath(reasonType.offMeshNoPath);
                        }
                    }
                }
                else
                {
                    offMeshTime *= 0.5f;
                }

                // Any change between on and off the mesh since the last step triggers a repath.
                if (onMesh != lastOnMesh)
                {
                    forceRepath(onMesh ? reasonType.onMesh : reasonType.offMesh);
                }
            }
        }

        // Debug only: moves two named scene objects to the look-ahead points.
        if (doBeacon)
        {
            GameObject.Find("X_BEACON_4").transform.position = point1;
            GameObject.Find("X_BEACON_5").transform.position = point2;
        }

        if (_reverseTime > -1)
        {
            if (debugMode) Debug.Log("RT " + _reverseTime);
            _reverseTime -= Time.fixedDeltaTime;
            // When the timer crosses -1 the reverse ends. Aggressive drivers pick a new path, and
            // bikes get gear 0.
            if (_reverseTime <= -1)
            {
                _reverseTime = -1;
                if (aggressiveDriving)
                {
                    tryNewPath(reasonType.reverseFinished);
                }
                if (bikeScript) bikeScript.currentGear = 0;
            }
        }

        if (_reverseTime == -1)
        {
            _timeSinceReverse += Time.fixedDeltaTime;
        }
        else
        {
            _timeSinceReverse = -1;
        }

        // Steering nudges: 0.44 for drifting past an obstacle and 0.08 for a car behind to one
        // side, doubled for aggressive drivers.
        float drift = 0.22f * 2f;
        float correction = 0.04f * 2f;

        float brkVal = sqrSpeed;

        if (aggressiveDriving)
        {
            drift *= 2f;
            correction *= 2f;
        }

        ProcessTriggers();

        bool backBlocked = obstacleBehind || obstacleBehindLeft || obstacleBehindRight;
        bool frontBlocked = obastacleLeft || obstacleRight || obstacleInFront;

        // Drifting is only used when the obstacle's yaw differs from the vehicle's by more than
        // 45°.
        bool driftCondition = Mathf.Abs(headOnAngleSet) > 45;

        // Brake strength is sqrSpeed, later clamped. The angles set here feed the handbrake and
        // instant-stop checks below; the steering step later assigns WantedAngle afresh.
        if (!isReversing)
        {
            if (obstacleInFront && !obastacleLeft && !obstacleRight)
            {
                WantedBrake = brkVal;
                if (driftCondition)
                {
                    WantedAngle = drift;
                }
            }
            else if (obastacleLeft || obstacleRight)
            {
                if (obastacleLeft && !obstacleRight)
                {
                    if (driftCondition)
                    {
                        WantedAngle = -drift;
                        WantedBrake = brkVal;
                    }
                    else
                    {
                        WantedBrake = brkVal;
                    }
                }
                else if (obstacleRight && !obastacleLeft)
                {
                    if (driftCondition)
                    {
                        WantedAngle = -drift;
                        WantedBrake = brkVal;
                    }
                    else
                    {
                        WantedBrake = brkVal;
                    }
                }
            }
            else if (obstacleBehindLeft)
            {
                WantedAngle += correction;
            }
            else if (obstacleBehindRight)
            {
                WantedAngle += -correction;
            }
        }
        else
        {
            // Reversing uses a fixed 0.84 speed that is made negative near the end of the step.
            isReversing = true;
            WantedBrake = 0;
            WantedHandbrake = 0;
            WantedSpeed = 0.84f;
        }

        if (aggressiveDriving)
        {
            Vector3 trajectoryVector = (point2 - point1).normalized;
            trajectoryVector.y = 0;
            Vector3 velocityVector = transform.forward;
            velocityVector.y = 0;
            Vector3 toAttractor = (point1 - _transform.position).normalized;
            toAttractor.y = 0;

            // Both dot values are 1 minus a cosine: 0 when aligned, 1 at right angles, 2 when
            // opposite.
            dotAngleBetweenWaypoints = 1 - Vector3.Dot(trajectoryVector, velocityVector);
            dotAngleToPoint1 = 1 - Vector3.Dot(velocityVector, toAttractor);
        }

        // Corner braking scales with speed and the inverse of the distance to point1, with the
        // distance floored at 1. For example, at 20 units with sqrSpeed 10 and a single corner,
        // the brake is 10/20 = 0.5. The total added is clamped to 0.94.
        if (aggressiveDriving)
        {
            float brakeValue = 0;
            float handBrakeValue = 0;
            float absMf = Mathf.Sqrt(sqrDistanceToPoint1);
            if (absMf < 1)
            {
                absMf = 1;
            }

            float df = absMf;
            if (df < 1)
            {
                df = 1;
            }
            df = 1 / df;

            float speedMf = sqrSpeed;
            if (speedMf < 1)
            {
                speedMf = 1;
            }

            speedMf = 1 / speedMf;

            if (cornerOne && cornerTwo && slowPoint1)
            {
                brakeValue += dotAngleBetweenWaypoints * df * sqrSpeed;
            }
            if (cornerOne && !cornerTwo && slowPoint1)
            {
                brakeValue += df * sqrSpeed;
            }

            if (brakeValue > 0)
            {
                WantedBrake += Mathf.Clamp(brakeValue, 0, 1 * 0.94f);
            }

            // Bikes get a handbrake of 0.26 times the waypoint angle. When steering is above
            // 0.284, it pulses instead: a waypoint angle of 0.5 gives skip 5, so a full handbrake
            // falls on every 5th step and none between.
            if (bikeScript != null)
            {
                int skip = 0;
                handBrakeValue = dotAngleBetweenWaypoints * 0.26f;
                if (Mathf.Abs(WantedAngle) > 0.284f)
                {
                    skip = (int)(dotAngleBetweenWaypoints * 10f);
                    if (skip > 0)
                    {
                        handBrakeValue = ffc % skip == 0 ? 1 : 0;
                    }
                }
            }

            if (handBrakeValue > 0)
            {
                WantedHandbrake = handBrakeValue;
            }
        }
        else
        {
            bool instantStop = false;

            // Non-aggressive vehicles steering more than 0.2 brake lightly in proportion to speed,
            // capped at 0.14.
            if (bikeScript != null && Mathf.Abs(WantedAngle) > 0.2f)
            {
                instantStop = true;
            }

            if (!aggressiveDriving && Mathf.Abs(WantedAngle) > 0.2f)
            {
                instantStop = true;
            }

            if (instantStop)
            {
                WantedBrake = Mathf.Clamp(Mathf.Abs(sqrSpeed * 0.4f), 0, 0.14f);
            }
        }

        bool doCompute = true;

        if (doCompute)
        {
            float amt = relativeAngleToPoint(point1);
            float amt2 = relativeAngleToPoint(point2);

            float finalAngle = amt;

            // Steering blends the two relative angles. Beyond 50 units it uses point1 only. Within
            // 50 units it uses 0.8·point1 + 0.2·point2. Once also near (20 or 5 units) it uses
            // 0.4·point1 + 0.6·point2.
            float d1 = 1;
            float d2 = 0;
            if (slowPoint1 && !nearPoint1)
            {
                d1 = 0.8f;
                d2 = 0.2f;
            }
            if (slowPoint1 && nearPoint1)
            {
                d1 = 0.4f;
                d2 = 0.6f;
            }

            finalAngle = d1 * amt + d2 * amt2;

            WantedAngle = finalAngle;

            if (aggressiveDriving && !isReversing && canReverse)
            {
                var spmod = _myController.speedPercentClampedAbs;
                // Aggressive drivers are also yawed directly, in degrees per second, by angle ×
                // 200 × 6 × d1 × speed percent. An angle of 0.1 at full speed with d1 1 gives
                // 120°/s.
                _transform.localEulerAngles += Vector3.up * Time.fixedDeltaTime * amt * artificialTurnForce * 6 * d1 * spmod;
            }
        }

        // No braking in the first second after a reverse ends.
        if(!canReverse && WantedBrake > 0)
        {
            WantedBrake = 0;
        }

        if (!IsVehicleDestroyed)
        {
            WantedSpeed = 1 * NavAgent.speed;

            float dist = (lastNoMovePosition - transform.position).sqrMagnitude;
            // Stall detection compares with last step's position. Past 4 seconds a recovery runs,
            // and its kind depends on recent recoveries and on where point1 lies.
            if (dist < 0.0020f)
            {
                noMoveTime += Time.fixedDeltaTime;
                if (noMoveTime > 4)
                {
                    // A second stall within 8 seconds of a turn or flip recovery resets the
                    // vehicle fully.
                    if (lastRestoredTime > -1 && Time.time < lastRestoredTime + 8)
                    {
                        lastRestoredTime = -1;
                        RecoverVehicle(true);
                    }
                    else if (Mathf.Abs(relativeAngleToPoint(point1)) > 0.14f)
                    {
                        lastRestoredTime = Time.time;

                        if (debugMode) Debug.Log("EDITOR: recover + no position (hill/flipme)");

                        RecoverVehicle(false, true, transform.forward * -1);
                    }
                    else
                    {
                        lastRestoredTime = Time.time;
                        if (debugMode) Debug.Log("EDITOR: recover + no position (turnme)");

                        RecoverVehicle(false, false, transform.forward);
                        transform.LookAt(point1);
                    }
                }

                // A stall of 1.44 seconds starts a 2.6 reverse, but only if at least 4 seconds
                // have passed since the last one.
                if (noMoveTime > 1.44f && !isReversing && _timeSinceReverse > 4)
                {
                    _reverseTime = 2.6f;
                }
            }
            else
            {
                noMoveTime = 0;
            }

            lastNoMovePosition = transform.position;
        }

        if (isReversing)
        {
            WantedSpeed *= -1;
        }

        // When rolling backwards, steering is mirrored so the vehicle still heads toward the
        // target.
        if (localVel < -0.1f)
        {
            WantedAngle *= -1;
        }

        lastPosition = _transform.position;
        lastPositionSet = true;

        lastOnMesh = onMesh;

        UpdateVehicleValues();
    }

    /// <summary>
    /// Sends the outputs. With a VehicleController they are clamped to -1..1, with steering scaled
    /// for aggressive drivers. Otherwise steering is squared with its sign kept: 0.01 → 0.28 →
    /// 0.078 × 20 → clamped to 1. Speed is scaled by 0.4, and the gear switches between 0 for
    /// reverse and 1.
    /// </summary>
    void UpdateVehicleValues()
    {
        if (CarControlScript != null)
        {
            if (aggressiveDriving)
            {
                WantedAngle *= steeringMultiplier;
            }

            _myController.setValues(Mathf.Clamp(WantedSpeed, -1, 1), Mathf.Clamp(WantedAngle, -1, 1), Mathf.Clamp(WantedBrake, -1, 1), Mathf.Clamp(WantedHandbrake, -1, 1));
        }
        else
        {
            float horizontal = Mathf.Pow(Mathf.Clamp(WantedAngle * 28, -1f, 1f), 2) * Mathf.Sign(WantedAngle);

            if (isReversing)
            {
                _myController.gear = 0;
                WantedBrake = 0;
                WantedHandbrake = 0;
            }
            else
            {
                if (_myController.gear == 0)
                {
                    _myController.gear = 1;
                }
            }

            _myController.setValues(Mathf.Clamp(WantedSpeed * 0.4f, -1f, 1f), Mathf.Clamp(horizontal * 20, -1f, 1f),
                                    Mathf.Clamp01(WantedBrake), Mathf.Clamp01(WantedHandbrake));
        }
    }

    /// <summary>
    /// Wraps degrees into (-180, 180]; for example 370 becomes 10 and 270 becomes -90.
    /// </summary>
    private float fixAngle(float inAngle)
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
    /// Returns the yaw to the point as a fraction of a full turn, from -0.5 to 0.5, positive to the
    /// right; a point 90° right gives 0.25.
    /// </summary>
    private float relativeAngleToPoint(Vector3 inPoint)
    {
        var dir = (inPoint - _transform.position);
        float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        angle -= _transform.eulerAngles.y;

        angle = fixAngle(angle);

        angle /= 360f;
        return angle;
    }

    /// <summary>
    /// Enables debug logging and the beacons, and calls the GPS's doSub.
    /// </summary>
    public void doDebug()
    {
        NavGPS.doSub();
        debugMode = true;
        doBeacon = true;
    }

    public bool debugMode;
    public bool obstacleInFront;
    public bool obastacleLeft;
    public bool obstacleRight;
    public bool obstacleBehind;
    public bool obstacleBehindLeft;
    public bool obstacleBehindRight;

    /// <summary>
    /// Colliders tagged AIVehicle or CarTriggers currently touching the vehicle's triggers;
    /// ProcessTriggers skips destroyed entries.
    /// </summary>
    public List<Collider> colls = new List<Collider>();

    public bool headOnAngle;
    public float headOnAngleSet;


    /// <summary>
    /// Rebuilds the obstacle flags from colls each step. Anything with local z above -0.2 is ahead:
    /// "in front" only if no left or right flag is set yet, and left or right beyond 0.64 to either
    /// side. headOnAngleSet keeps the first non-zero yaw difference found.
    /// </summary>
    public void ProcessTriggers()
    {
        obstacleInFront = false;
        obastacleLeft = false;
        obstacleRight = false;
        obstacleBehind = false;
        obstacleBehindLeft = false;
        obstacleBehindRight = false;

        headOnAngle = false;
        headOnAngleSet = 0;

        foreach (Collider coll in colls)
        {
            if (coll == null)
            {
                continue;
            }

            Vector3 localpoint = this.transform.InverseTransformPoint(coll.transform.position);

            if (localpoint.z > -0.2f)
            {
                if (!obastacleLeft && !obstacleRight)
                {
                    obstacleInFront = true;

                    if (headOnAngleSet == 0)
                    {
                        headOnAngleSet = roughAngleToCollider(coll);
                    }
                }

                if (localpoint.x < -0.64f)
                {
                    obastacleLeft = true;

                    if (headOnAngleSet == 0)
                    {
                        headOnAngleSet = roughAngleToCollider(coll);
                    }
                }
                if (localpoint.x > 0.64f)
                {
                    obstacleRight = true;

                    if (headOnAngleSet == 0)
                    {
                        headOnAngleSet = roughAngleToCollider(coll);
                    }
                }
            }
            else
            {
                // Behind the vehicle, only CarTriggers-tagged colliders count, classed by the same
                // 0.64 side offset.
                if (coll.CompareTag("CarTriggers"))
                {
                    if (localpoint.x < -0.64f)
                    {
                        obstacleBehindLeft = true;
                        continue;
                    }
                    if (localpoint.x > 0.64f)
                    {
                        obstacleBehindRight = true;
                        continue;
                    }

                    if(!obstacleBehindLeft && !obstacleBehindRight)
                    {
                        obstacleBehind = true;
                        continue;
                    }
                }
            }
        }
    }

    public bool doBeacon;

    /// <summary>
    /// Clears the stall and reverse timers and the obstacle list, and queues a recover request. A
    /// full reset restores the start pose and waypoint; aggressive drivers instead go 1 unit above
    /// the destination, facing point1. Otherwise the vehicle faces forwardOverride, or turns 180°
    /// when no direction is given.
    /// </summary>
    public void RecoverVehicle(bool doResetPosition = false, bool doPoint = false, Vector3 forwardOverride = new Vector3())
    {
        noMoveTime = 0;
        _reverseTime = -1;
        _timeSinceReverse = 0;

        if (doResetPosition)
        {
            transform.position = InitialPosition;
            transform.localEulerAngles = InitialRotation;
            currentWaypoint = initialWaypoint;

            if (aggressiveDriving)
            {
                transform.position = StoredDestination + Vector3.up;

                transform.LookAt(point1);

                doPoint = false;
            }
        }

        if (doPoint)
        {
            transform.forward = forwardOverride;
        }
        else if (!doResetPosition)
        {
            this.transform.localEulerAngles += new Vector3(0, 180, 0);
        }

        colls = new List<Collider>();

        updateReason = AIHandler.reasonType.recover;
    }

    /// <summary>
    /// Yaw difference between the collider and the vehicle in degrees, wrapped to (-180, 180].
    /// </summary>
    float roughAngleToCollider(Collider inCollider)
    {
        float ret = fixAngle(inCollider.transform.eulerAngles.y - _transform.eulerAngles.y);
        return ret;
    }

    /// <summary>
    /// Water queues a water request. Vehicle colliders are added to colls only once, so overlapping
    /// triggers do not create duplicates.
    /// </summary>
    public void OnTriggerEnter(Collider coll)
    {
        if (coll.CompareTag("Water"))
        {
            updateReason = AIHandler.reasonType.water;
        }

        if ((coll.CompareTag("AIVehicle") || coll.CompareTag("CarTriggers")))
        {
            if(!colls.Contains(coll))
            {
                colls.Add(coll);
            }
        }
    }

    public void OnTriggerExit(Collider coll)
    {
        if ((coll.CompareTag("AIVehicle") || coll.CompareTag("CarTriggers")))
        {
            colls.Remove(coll);
        }
    }

    /// <summary>
    /// True when this vehicle's controller is the mission's first AI car.
    /// </summary>
    bool isFirstChaseVehicle
    {
        get{
            if (MissionManager.currentMission != null && _myController == MissionManager.currentMission.getFirstAICar())
            {
                return true;
            }

            return false;
        }
    }

    Vector3 EulerAnglesBetween(Quaternion From, Quaternion To)
    {
        // Each difference of two 0–360 values lies within ±360, so one 360 step is enough to wrap
        // it.
        Vector3 eulers = To.eulerAngles - From.eulerAngles;

        // Wrap each angle to -180 to 180 range
        eulers.x += eulers.x > 180 ? -360 : eulers.x < -180 ? 360 : 0;
        eulers.y += eulers.y > 180 ? -360 : eulers.y < -180 ? 360 : 0;
        eulers.z += eulers.z > 180 ? -360 : eulers.z < -180 ? 360 : 0;

        return eulers;

    }
}
