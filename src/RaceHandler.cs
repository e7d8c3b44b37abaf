/*
 * Runs one race: its waypoints, competitor spawning, the on/off state of its triggers and level
 * geometry, and star progress saved in PlayerPrefs. setup removes earlier cars and spawns the
 * player at the first start position and opponents at the rest. begin records the start time and
 * snapshots the stars held beforehand. The notify methods count bonus events during play, and end
 * turns the finishing position and bonus counts into stars and a level unlock. Waypoints add
 * themselves through RegisterWaypoint, and getClosestWaypoint queries them. Star values are cached
 * from PlayerPrefs on first read, and the cache is marked dirty on every write.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MEC;
  
public class RaceHandler : MonoBehaviour {
    public static bool              debugPoints = false;

    /// <summary>
    /// Part of the PlayerPrefs keys "race_&lt;myName&gt;_star_N", so two races with the same name
    /// share stars.
    /// </summary>
    public string                   myName = "unset";
    public enum RaceState {
        INIT = 0,
        INTRO,
        PLAYING,
        OUTRO,
        EXITING,
        WAITING
    }

    public enum BONUSTYPE {
        NOCRASH = 0,

        AIRTIMEx5,
        DRIFTx5,
        NOSBOOSTx5,
        TAKEDOWNSx2,
    }


    /// <summary>
    /// Switched on and off together with the race triggers in setTriggers.
    /// </summary>
    public GameObject               levelBits;
    /// <summary>
    /// When true, setTriggers(true) also enables or disables world renderers by their distance to
    /// the waypoint triggers.
    /// </summary>
    public bool                     doCull = false;
    /// <summary>
    /// Passed to RaceSelectorManager; end unlocks level raceNumber + 1.
    /// </summary>
    public int                      raceNumber = 0;
    public int                      myGroup = 0;
    public int                      starCost = 0;

    /// <summary>
    /// Decides which condition earns the fourth star in end.
    /// </summary>
    public BONUSTYPE                myBonusType = BONUSTYPE.NOCRASH;

    /// <summary>
    /// Largest m_Index among registered waypoints. It starts at 0, but clearWaypoints resets it to
    /// -1.
    /// </summary>
    private int                     _highestWaypointIndex = 0;
    public int                      highestWaypointIndex { get { return _highestWaypointIndex; } }

    public string                   raceTitle = "Race Name 00";
    public string                   raceDescription = "Race Desc 00";
    public GameObject               introPostarget;
    public GameObject               previewPosTarget;    
    /// <summary>
    /// Filled through RegisterWaypoint; it may hold entries that later became null, so readers skip
    /// nulls.
    /// </summary>
    [HideInInspector]
    public List<RaceWaypoint>       _waypointList = new List<RaceWaypoint>();

    /// <summary>
    /// Reset in setup, incremented by the notify methods, and compared against 5 (or 2 for
    /// takedowns) in end.
    /// </summary>
    private int                     numAirtimeBoosts;
    private int                     numDriftBoosts;
    private int                     numNosBoosts;
    private int                     numTakedowns;

    /// <summary>
    /// Rejects null and already-listed waypoints with an error log; otherwise adds the point and
    /// raises the highest index if needed.
    /// </summary>
    public void RegisterWaypoint( RaceWaypoint inPoint ) {
        if ( inPoint != null ) {
            if ( _waypointList.IndexOf( inPoint ) == -1 ) {
                _waypointList.Add( inPoint );
                if ( inPoint.m_Index > _highestWaypointIndex ) {
                    _highestWaypointIndex = inPoint.m_Index;
                }
            }
            else {
                Debug.LogError( "WaypointManager.RegisterWaypoint(): Attempt to register duplicate waypoint" );
            }
        }
        else {
            Debug.LogError( "WaypointManager.RegisterWaypoint(): Recieved null Waypoint" );
        }
    }

    /// <summary>
    /// Called from setup so every waypoint starts the race unclaimed.
    /// </summary>
    public void unClaimWaypoints() {
        foreach( RaceWaypoint point in _waypointList ) {
            if ( point != null  ) {
                point.m_isClaimed = false;
            }
        }
    }

    public void clearWaypoints() {    
        for ( int i = 0; i < _waypointList.Count; i++) {
            _waypointList[i] = null;
        }
        _waypointList.Clear();
        // With -1, the first registered waypoint, even one with index 0, sets the highest index.
        _highestWaypointIndex = -1;
    }

//------------------------------------------------------------------

        public RaceState             myState = RaceState.INIT;

            /* track time played */
        public float                startTime = 0.0f;

        /// <summary>
        /// Its length is the competitor count; setup places the player at slot 0 and opponents at
        /// the rest.
        /// </summary>
        public GameObject[]         startPositions;
        public List<Motorcycle_Controller>  spawnedCars = new List<Motorcycle_Controller>();

        /// <summary>
        /// Index 1 because setup puts the player car at index 0 and the first opponent after it.
        /// </summary>
        public Motorcycle_Controller getFirstAICar() {
            if ( spawnedCars.Count >= 2 ) {
                return spawnedCars[1];
            }
            return null;
        }

        public MinimapManager.MarkerSprites getMarkerSprite() {
            return MinimapManager.MarkerSprites.ng_tex_4star_fourstar;
        }

            /* Check for bonus challenges ( didBreakage etc )  */
        public bool                 didBreakage = false;


    /// <summary>
    /// Returns the nearest waypoint, optionally filtered by index and location. The vertical offset
    /// is scaled by 4, so it counts 16 times in the squared distance. Example: a point 3 units
    /// above gives (0,12,0), squared 144, which loses to a point 10 units away level, at 100.
    /// </summary>
    public RaceWaypoint getClosestWaypoint( Vector3 inPosition, int inIndex = -1, float inChanceOfError = 0.0f, RaceWaypoint.WaypointLocation inPreferedLocation = RaceWaypoint.WaypointLocation.loc_either ) {
        float   closest = -1.0f;
        RaceWaypoint retVal = null;
        // A preferred location disables the random skip; otherwise at most one candidate is
        // skipped.
        bool hasAppliedError = inPreferedLocation != RaceWaypoint.WaypointLocation.loc_either;
        foreach( RaceWaypoint point in _waypointList ) {
            if ( point == null ) { continue; }
            if ( ( inPreferedLocation == RaceWaypoint.WaypointLocation.loc_either || point.m_Location == inPreferedLocation  )  ) {
                if ( inIndex == -1 || point.m_Index == inIndex ) {
                    Vector3 pos = inPosition - point.transform.position;
                    pos.Scale( new Vector3(1,4,1));
                    float distance = pos.sqrMagnitude;
                    // closest == -1 means no point has been accepted yet, so if the first
                    // candidate is skipped the next one is still taken.
                    if ( distance < closest || closest == -1.0f ) {
                        bool skipIt = false;
                        // The skip is only tried when a point would become the new nearest, so
                        // with probability inChanceOfError a nearer point is passed over.
                        if ( !hasAppliedError && UnityEngine.Random.value < inChanceOfError ) {
                            skipIt = true;
                            hasAppliedError = true;
                        }
                        if ( !skipIt ) {
                            closest = distance;
                            retVal = point;
                        }
                        skipIt = false;
                    }
                }
            }
        }
        return retVal;
    }


//------------------------------------------------------------------

     public bool             star1 {
        get { return __star1; }
        set { __star1 = value; }
     }
     public bool             __star1 = false;
     public bool             star2 = false;
     public bool             star3 = false;
     public bool             star4 = false;

     /// <summary>
     /// Star values taken in begin, before the race; the EndState fields record the stars earned in
     /// end.
     /// </summary>
     private bool             star1StartState = false;
     private bool             star2StartState = false;
     private bool             star3StartState = false;
     private bool             star4StartState = false;

     private bool             star1EndState = false;
     private bool             star2EndState = false;
     private bool             star3EndState = false;
     private bool             star4EndState = false;
    

     /// <summary>
     /// True only during play and the outro.
     /// </summary>
     public bool active { get { return ( myState == RaceState.PLAYING || myState == RaceState.OUTRO ); } }

     /// <summary>
     /// Logs an error and returns null for an index outside spawnedCars.
     /// </summary>
     public Motorcycle_Controller getCar( int inVal ) {
        if ( inVal >= 0 && inVal < spawnedCars.Count ) {
            return spawnedCars[inVal];
        }
        Debug.LogError( "Returning null car..." );
        return null;
     }

     /// <summary>
     /// The bracketed colour codes wrap the highlighted part of the text, and [-] ends the
     /// colouring.
     /// </summary>
     public string stringForBonusType( BONUSTYPE inType ) {
        switch ( inType ) {
            default: return "unknown bonus type!";
            case BONUSTYPE.NOCRASH: return "Bonus: [ffff60]No Crashes[-].";
            case BONUSTYPE.NOSBOOSTx5: return "Bonus: Collect + Use [ffff60]5x NOS[-]";
            case BONUSTYPE.AIRTIMEx5: return "Bonus: [ffff60]5x[-] airtime boost.";
            case BONUSTYPE.DRIFTx5: return "Bonus: [ffff60]5x[-] drift boost.";
            case BONUSTYPE.TAKEDOWNSx2: return "Bonus: [ffff60]2x[-] takedowns.";
        }
     }
     public string miniStringForBonusType( BONUSTYPE inType ) {
        switch ( inType ) {
            default: return "unknown bonus type!";
            case BONUSTYPE.NOCRASH: return "No major crashes.";
            case BONUSTYPE.NOSBOOSTx5: return "NOS boost [ffff60]5x[-]";
            case BONUSTYPE.AIRTIMEx5: return "Airtime Boost [ffff60]5x[-]";
            case BONUSTYPE.DRIFTx5: return "Drift Boost [ffff60]5x[-]";
            case BONUSTYPE.TAKEDOWNSx2: return "Takedowns [ffff60]2x[-]";
        }
     }

     public void addMarker() {
     }

     public void init() {
     }

     /// <summary>
     /// Pauses the editor if introPostarget is missing, hides the other races' triggers, then
     /// enables this race's.
     /// </summary>
     public void begin() {
        if ( introPostarget == null ) {
            Debug.LogError( "Set campostarget" );
            Debug.Break();
        }
        RaceManager.hideOtherTriggers();
        setTriggers( true );
        myState = RaceState.INIT;
        startTime = Time.time;
        didBreakage = false;

        Debug.Log( "-----S1startend " + star1 + " " + star1StartState + " " + star1EndState  );

        // Calling getStar here loads the cache from PlayerPrefs if it is dirty, so the snapshot
        // reflects saved progress.
        star1StartState = getStar( 0 );
        star2StartState = getStar( 1 );
        star3StartState = getStar( 2 );
        star4StartState = getStar( 3 );

        star1EndState = false;
        star2EndState = false;
        star3EndState = false;
        star4EndState = false;


    Debug.Log( "-----S1startend " + star1 + " " + star1StartState + " " + star1EndState  );
     }

    public float numCompetitors {
     get { return startPositions.Length; }
     }

    /// <summary>
    /// Returns three arrays in the order current, start, end; each is indexed by star 0 to 3.
    /// </summary>
    public bool[][] getStarStates() {
        bool[] relative = {
            star1,
            star2,
            star3,
            star4
        };

        bool[] start = {
            star1StartState,
            star2StartState,
            star3StartState,
            star4StartState,
        };

        bool[] end = {
            star1EndState,
            star2EndState,
            star3EndState,
            star4EndState,
        };

        bool[][] state = { relative, start, end };
        Debug.Log( "S1startend " + star1 + " " + star1StartState + " " + star1EndState  );

        return  state;
    }


     /// <summary>
     /// True at first so the first getStar loads from PlayerPrefs; setStar sets it again after each
     /// write.
     /// </summary>
     private bool _starcacheDirty = true;

     /// <summary>
     /// Any index other than 1 to 3, including negatives, returns star1.
     /// </summary>
     public bool getStar( int inStar ) {
        if ( _starcacheDirty ) {
            _starcacheDirty = false;
            star1 = PlayerPrefs.GetInt( "race_" + myName + "_star_1", 0 ) > 0;
            star2 = PlayerPrefs.GetInt( "race_" + myName + "_star_2", 0 ) > 0;
            star3 = PlayerPrefs.GetInt( "race_" + myName + "_star_3", 0 ) > 0;
            star4 = PlayerPrefs.GetInt( "race_" + myName + "_star_4", 0 ) > 0;
        }
        switch ( inStar ) {
            default: return star1;
            case 1 : return star2;
            case 2 : return star3;
            case 3 : return star4;
        }
        
     }

     /// <summary>
     /// Writes all four keys and saves at once; as in getStar, any index other than 1 to 3 sets
     /// star1.
     /// </summary>
     public void setStar( int inStar, bool inVal ) {
        _starcacheDirty = true;
        switch ( inStar ) {
            default: star1 = inVal; break;
            case 1 : star2 = inVal; break;
            case 2 : star3 = inVal; break;
            case 3 : star4 = inVal; break;
        }
        PlayerPrefs.SetInt( "race_" + myName + "_star_1", star1 ? 1 : 0 );
        PlayerPrefs.SetInt( "race_" + myName + "_star_2", star2 ? 1 : 0 );
        PlayerPrefs.SetInt( "race_" + myName + "_star_3", star3 ? 1 : 0 );
        PlayerPrefs.SetInt( "race_" + myName + "_star_4", star4 ? 1 : 0 );
        PlayerPrefs.Save();
     }

     /// <summary>
     /// Shows or hides children named "sub_triggers" and levelBits. When enabling with doCull set,
     /// it also culls scenery renderers by distance.
     /// </summary>
     public void setTriggers( bool inVal, bool forceAll = false ) {
        foreach( Transform child in transform ) {
            if ( child.name == "sub_triggers" ) {
                child.gameObject.SetActive( inVal );
            }
        }
        if ( levelBits ) {
            levelBits.SetActive( inVal );
            if ( RaceSelectorManager.self != null ) {
                RaceSelectorManager.self.enableFor( raceNumber, forceAll );
            }
        }

        // Culling runs only on enable; disabling leaves renderer states as they were.
        if ( inVal && doCull ) {
            RaceWaypointTrigger[]   triggers = FindObjectsOfType<RaceWaypointTrigger>();
            // Compared in squared form; the default 300 gives 90000.
            float                   minSqrRadius = occludeDistance * occludeDistance;
            bool                    disableall = false;
            // In play mode at quality level 0, as with forceAll, every scenery renderer below is
            // enabled rather than culled.
            if ( Application.isPlaying && Landenex_Detect.qualityLevel == 0 ) {
                disableall = true;
            }

                /* disable ground */
            culls = FindObjectsOfType<GroundCulling>();
            foreach( GroundCulling cull in culls ) {
                Renderer other = cull.GetComponent<Renderer>();
                if ( other == null ) {
                    continue;
                }
                if ( forceAll || disableall ) {
                    other.enabled = true;
                    continue;
                }
                bool found = false;
                for ( int i = 0; i < triggers.Length; ++i ) {
                    // A renderer stays on if the centre of its bounds is within occludeDistance of
                    // any waypoint trigger; otherwise it is turned off.
                    if ( ( triggers[i].transform.position - other.bounds.center ).sqrMagnitude < minSqrRadius ) { 
                        other.enabled = true;
                        found = true;
                        break;
                    }
                }
                if ( !found ) {
                    other.enabled = false;
                }
            }

                /* disable roads */
            EasyRoads3Dv3.ERModularRoad[] roads = FindObjectsOfType<EasyRoads3Dv3.ERModularRoad>();
            foreach( EasyRoads3Dv3.ERModularRoad road in roads ) {
                Renderer other = road.GetComponent<Renderer>();
                if ( other == null ) {
                    continue;
                }
                if ( forceAll || disableall  ) {
                    other.enabled = true;
                    continue;
                }
                bool found = false;
                for ( int i = 0; i < triggers.Length; ++i ) {
                    if ( ( triggers[i].transform.position - other.bounds.center ).sqrMagnitude < minSqrRadius ) { 
                        other.enabled = true;
                        found = true;
                        break;
                    }
                }
                if ( !found ) {
                    other.enabled = false;
                }
            }

                /* disable crossings */

            EasyRoads3Dv3.ERCrossings[] crossings = FindObjectsOfType<EasyRoads3Dv3.ERCrossings>();
            foreach( EasyRoads3Dv3.ERCrossings cross in crossings ) {

                Renderer other = cross.GetComponent<Renderer>();
                if ( other == null ) {
                    continue;
                }
                if ( forceAll || disableall  ) {
                    other.enabled = true;
                    continue;
                }
                bool found = false;
                for ( int i = 0; i < triggers.Length; ++i ) {
                    if ( ( triggers[i].transform.position - other.bounds.center ).sqrMagnitude < minSqrRadius ) { 
                        other.enabled = true;
                        found = true;
                        break;
                    }
                }
                if ( !found ) {
                    other.enabled = false;
                }
            }

                /* disable markers on the ground */

            RoadMarker[] markers = FindObjectsOfType<RoadMarker>();
            foreach( RoadMarker marker in markers ) {
                Renderer other = marker.GetComponent<Renderer>();
                if ( other == null ) {
                    continue;
                }
                if ( forceAll || disableall  ) {
                    other.enabled = true;
                    continue;
                }
                bool found = false;
                for ( int i = 0; i < triggers.Length; ++i ) {
                    if ( ( triggers[i].transform.position - other.bounds.center ).sqrMagnitude < minSqrRadius ) { 
                        other.enabled = true;
                        found = true;
                        break;
                    }
                }
                if ( !found ) {
                    other.enabled = false;
                }
            }
        }
     }
     private GroundCulling[] culls;
     public float           occludeDistance = 300;

    /// <summary>
    /// Order matters: deSpawn runs after setTriggers(true) and itself calls setTriggers(false), so
    /// setup leaves the triggers and levelBits inactive until begin enables them.
    /// </summary>
    public void setup( bool isRetrying = false ) {
        setTriggers( true );
        unClaimWaypoints();
        deSpawn();
        myState = RaceState.INIT;

        numAirtimeBoosts = 0;
        numDriftBoosts = 0;
        numNosBoosts = 0;
        numTakedowns = 0;

        for ( int i = 0; i < startPositions.Length; ++i ) {
            
            int myChar = 0;
            Motorcycle_Controller theNewCar;
            // Slot 0 reuses the existing player car if there is one; otherwise it spawns the
            // selected vehicle.
            if ( i == 0 ) {
                if ( Motorcycle_Controller.playerCar == null ) {
                    GameObject makeMeACar = VehicleManager.spawnAndEnableCar( VehicleManager.self.availableVehicles[VehicleManager.selectedVehicle], true );
                    theNewCar = makeMeACar.GetComponent<Motorcycle_Controller>();
                }
                else {
                    theNewCar = Motorcycle_Controller.playerCar;
                }
            }
            else {
                int indexOfOpponent = RaceManager.getCharacterForCompetitor( i );
                myChar = indexOfOpponent;
                // The opponent vehicle wraps around the list; character 7 with 5 vehicles uses
                // vehicle 2.
                GameObject makeMeACar =  VehicleManager.spawnAndEnableCar( VehicleManager.self.opponentVehicles[ indexOfOpponent%VehicleManager.self.opponentVehicles.Count ], true );
                theNewCar = makeMeACar.GetComponent<Motorcycle_Controller>();
            }

            if ( theNewCar == null ) {
                Debug.LogError( "NULL MC GENERATION ON ITER " + i + " CHAR " + myChar );
            }

            spawnedCars.Add( theNewCar );

            // Raised 0.2 units above the start marker.
            theNewCar.transform.position = startPositions[i].transform.position + Vector3.up * 0.2f;
            theNewCar.transform.rotation = startPositions[i].transform.rotation;
            theNewCar.makeCompetitor( i, RaceManager.getCharacterForCompetitor(i) );
            theNewCar.competitor.m_AIEnabled = true;
            // The player car is always active; opponents are active only when this is not the
            // first race.
            theNewCar.gameObject.SetActive(  i==0 ? true : i>0 ? !RaceManager.isFirstRace : false ); /* deactivate the cars that are not player */
            theNewCar.setInitialArrowConditions();
            // Starts each car at 1 unit/s along its facing.
            theNewCar.GetComponent<Rigidbody>().velocity = theNewCar.transform.forward; /* start off with the same speed in the racelines */
            if ( i > 0 ) {
                theNewCar.isAI = true;
                theNewCar.isInTeam = true;
                theNewCar.isPlayerTeam = false;

                CarMain cm = theNewCar.gameObject.GetComponent<CarMain>();
                BikeControl bc = theNewCar.gameObject.GetComponent<BikeControl>();

                if ( bc != null ) {
                    bc.isAI = true;
                }
                // Opponent cars get the prefix "XXX_" on their names.
                theNewCar.name = "XXX_" + theNewCar.name;
            }            
        }
       
        
     }

     /// <summary>
     /// Destroys every spawned car, the player's included, walking backwards and destroying
     /// immediately, then empties the list.
     /// </summary>
     public void deSpawn() {
        setTriggers( false );
        for ( int i = spawnedCars.Count-1; i >= 0; i-- ) {
            if ( spawnedCars[i] != null ) {
                DestroyImmediate( spawnedCars[i].gameObject );
            }
        }
        spawnedCars.Clear();
        myState = RaceState.INIT;
     }

     public void refreshStart() {
         startTime = Time.time;
     }

     public bool isCompetitorFinished( int inCompetitor ) {
        return false;
     }

     /// <summary>
     /// A cancelled race counts as position 5, so it earns no placing stars and no bonus star.
     /// </summary>
     public void end( bool wasCancelled = false ) {
        
            /* alert stars */
        int myPos = RaceManager.getPositionForCompetitor(0);
        if ( wasCancelled ) {
            myPos = 5;
        }

        if ( wasCancelled ) {
            star1EndState = false;
            star2EndState = false;
            star3EndState = false;
            star4EndState = false;
        }

        int nextIndex = ( raceNumber+1 );
        // Positions are 0-based and the checks add up. First place earns stars 0, 1 and 2; second
        // earns 1 and 2; third earns 2. Each of these also unlocks the next level.
        if ( myPos == 0 ) {
             setStar( 0, true );
             star1EndState = true;
            LevelManager.setLevelUnlocked( nextIndex, true );
         }
         if ( myPos <= 1 ) {
             setStar(1, true );
             star2EndState = true;
                        LevelManager.setLevelUnlocked( nextIndex, true );

         }
         if ( myPos <= 2 ) {
             setStar(2,true);
             star3EndState = true;
                        LevelManager.setLevelUnlocked( nextIndex, true );

         }
         if ( !wasCancelled ) {
         // The fourth star needs the race's bonus type and its counter condition; NOCRASH needs
         // didBreakage to still be false.
         if ( myBonusType == BONUSTYPE.NOCRASH && !didBreakage ) {
             setStar(3,true);
             star4EndState = true;
         }
         if ( myBonusType == BONUSTYPE.NOSBOOSTx5 && numNosBoosts >= 5 ) {
             setStar(3,true);
             star4EndState = true;
         }
         if ( myBonusType == BONUSTYPE.AIRTIMEx5 && numAirtimeBoosts >= 5 ) {
             setStar(3,true);
             star4EndState = true;
         }
         if ( myBonusType == BONUSTYPE.DRIFTx5 && numDriftBoosts >= 5 ) {
             setStar(3,true);
             star4EndState = true;
         }
         if ( myBonusType == BONUSTYPE.TAKEDOWNSx2 && numTakedowns >= 2 ) {
             setStar(3,true);
             star4EndState = true;
         }
         }

         

            /* remove all DM constraints */
        MonitorJoint[] joints = FindObjectsOfType<MonitorJoint>();
        for ( int i = joints.Length-1; i >= 0; i-- ) {
            if ( joints[i] != null ) {
                DestroyImmediate( joints[i].gameObject );
            }
        }
     }

     /// <summary>
     /// Set by breakage and cleared in begin; it blocks the NOCRASH bonus.
     /// </summary>
     public void notifyBreakage() {
        didBreakage = true;
     }

     public void notifyFlip() {
     }

     public bool notifyHit( Motorcycle_Controller ownController, Collision inCollision  ) {
        return true;
     }

     public void notifyDamage() {
            Debug.Log( "notifyDamage" );
     }

     /// <summary>
     /// Each counter here feeds the matching bonus check in end.
     /// </summary>
     public void notifyTakedown() {
        numTakedowns++;
     }

     public void notifyDriftBoost() {
        numDriftBoosts++;
     }

     public void notifyAirtimeBoost() {
        numAirtimeBoosts++;
     }

     public void notifyNOSBoost() {
        numNosBoosts++;
     }

     public void notifyBigJump() {
            Debug.Log( "notifyBigJump" );
     }
}
