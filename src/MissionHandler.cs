/*
 * Runs one mission as a Unity component. On the first LateUpdate where ticking is allowed and both
 * managers exist, it registers with MissionManager and then switches itself off. setupChase resets
 * the scores and spawns the player's team and an AI opposing team at the start objects. It then
 * aims the two shared MissionTarget objects either at the first AI vehicle (chase mode) or at the
 * first pickup (contraband mode), and teamHitTarget moves the package, the bearer, the targets and
 * the scores between the get and got contraband states. begin and end bracket a run: begin
 * snapshots the star flags and clears the failure flags that the notify methods set, and end turns
 * the flags that survived into a completion value saved in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MissionHandler : MonoBehaviour {

    /// <summary>
    /// Static labels shared by every instance, used in the flash messages that name the opposing
    /// team and the player's team.
    /// </summary>
    static public string otherTeamName = TT.red("Police");
    static public string playerTeamName = TT.realBlue("Smugglers");


    public int missionNumber;
    /// <summary>
    /// Set once LateUpdate has passed this mission to MissionManager; from then on LateUpdate does
    /// nothing and the component disables itself.
    /// </summary>
    [HideInInspector]
    public bool registered;
    public int myGroup;
    public bool playBell;
    /// <summary>
    /// Deliveries scored by either team together. teamHitTarget increments it, setupChase resets
    /// it, and modWins wraps it into an index for the location arrays.
    /// </summary>
    public int numWins;
    /// <summary>
    /// After each score this is set to the larger of playerScore and enemyScore.
    /// </summary>
    public int currentHighestScore;
    public int numHits;
    /// <summary>
    /// The mission ends once either score reaches pickup_locations.Length (see teamHitTarget).
    /// </summary>
    public int playerScore;
    public int enemyScore;

    /// <summary>
    /// setupChase sets state_intro, and end sets state_ended. teamHitTarget only acts in
    /// state_get_contraband and state_got_contraband. notifyHit ignores collisions in state_intro
    /// and state_disabled.
    /// </summary>
    public enum MissionState {
        state_disabled,
        state_intro,
        state_ended,
        state_get_contraband,
        state_got_contraband,
        state_delivered
    }
    public MissionState _currentState;

   
    /// <summary>
    /// The getter wraps numWins into a pickup index: with 4 pickups and numWins 5 it gives 1. The
    /// same index is used on dropoffs_friendly and dropoffs_others, so those arrays need at least
    /// pickup_locations.Length entries. The setter stores the value unwrapped, and an empty
    /// pickup_locations makes the modulo throw.
    /// </summary>
    public int modWins {
        get {
            return numWins % pickup_locations.Length;
        }
        set {
            numWins = value;
        }
    }
    
    /// <summary>
    /// Counts friendly dropoffs; the end-of-mission check in teamHitTarget compares scores against
    /// pickup_locations.Length instead.
    /// </summary>
    public int maxScore {
        get {
            return dropoffs_friendly.Length;
        }
    }
    
    /// <summary>
    /// The setter stamps lastStateChangeTime, so teamHitTarget's one-second guard always measures
    /// from the most recent state change.
    /// </summary>
    public MissionState currentState {
        get {
            return _currentState;
        }
        set {
            _currentState = value;
            lastStateChangeTime = Time.time;
        }
    }

    /// <summary>
    /// Seconds after _startTime before getTimeLeft reports zero and calls notifyTimeRanOut.
    /// </summary>
    public float allotedTime = 100.0f;
    /// <summary>
    /// Set by begin and refreshStart; getTimeLeft and the five-second grace period in notifyFlip
    /// both read it.
    /// </summary>
    private float _startTime;

    /// <summary>
    /// Restarts the clock only; the failure flags and star snapshots that begin resets stay as they
    /// are.
    /// </summary>
    public void refreshStart() {
        _startTime = Time.time;
    }

    public string myName = "unset";

    /// <summary>
    /// Both sound flags fall back to false when no MissionManager exists, which keeps every notify
    /// method silent.
    /// </summary>
    public bool doTaxiSounds {
        get {
            return MissionManager.self != null ? MissionManager.self.doTaxiSounds : false;
        }
    }

    public bool doPoliceSounds {
        get {
            return MissionManager.self != null ? MissionManager.self.doPoliceSounds : false;
        }
    }

    /// <summary>
    /// scanSubs fills these three from child objects named "sub_triggers", "endpoint" and
    /// "startpoint".
    /// </summary>
    public GameObject trigObject;
    public GameObject endObject;
    public GameObject playerStartObject;

    /// <summary>
    /// scanSubs finds these by a child name containing "personpoint" or "carperson". addMarker
    /// places the mission marker at person, and begin seats carPerson in a convertible player car.
    /// </summary>
    public CStartPlayer person;
    public GameObject carPerson;

 

    /// <summary>
    /// Each entry is one start pose. Friendly index 0 is where the player's own car is placed, so
    /// the array lengths set the team sizes.
    /// </summary>
    public GameObject[] starts_friendly;
    public GameObject[] starts_other;
    public GameObject[] dropoffs_friendly;
    public GameObject[] dropoffs_others;
    /// <summary>
    /// Its length is both the number of deliveries needed to win and the modulo base for modWins
    /// and getChaseWaypoint.
    /// </summary>
    public GameObject[] pickup_locations;
    public string missionTitle = "Training";

    public Vector3 cachedEndPos = Vector3.zero;
    public Vector3 cachedEndEulers = Vector3.zero;
    [HideInInspector]
    public bool hasCachedEndPoints = false;
    /// <summary>
    /// Holds the last value getTimeLeft returned, so preFinishTime can report it without
    /// recomputing.
    /// </summary>
    private float _preFinishTime;

    public int targetInitialWaypoint = 1;  
    public int targetWaypointID = 1;
    public int targetWaypointGroup = 1;
    /// <summary>
    /// spawnStuff sets this as the override target for every friendly vehicle, and its renderer is
    /// shown only in contraband mode. aiTarget plays the same role for the opposing team.
    /// </summary>
    public MissionTarget playerTarget;
    public MissionTarget aiTarget;

    public GameObject dummy_contra;
    public GameObject dummy_dropoff_friendly;
    public GameObject dummy_dropoff_other;
    public string missionText = " 2 bikes just hit the diamond store ";

    public SkinnedMeshRenderer[] skinnedMeshRenderers;

    public int goodCar = 0;
    private float boostTime = 4f;
    public int badCar = 1;

    /// <summary>
    /// When true the player chases AI vehicles and catches them through notifyHit. When false the
    /// mission runs the pickup and dropoff contest in teamHitTarget.
    /// </summary>
    public bool chaseMode = true;
    public GameObject camPosTarget;
    public GameObject camLookTarget;
    public bool introFixedCamera = false;

	/// <summary>
	/// Steals in teamHitTarget must be more than one second apart; each steal stamps this.
	/// </summary>
	private float lastSnagTime = 0;
	/// <summary>
	/// teamHitTarget ignores touches until one second after this time, so a pickup or a steal is
	/// not immediately followed by another change.
	/// </summary>
	private float lastStateChangeTime = 0;

    /// <summary>
    /// spawnStuff always puts the player's own car at index 0 of friendlies; deSpawn relies on that
    /// to skip destroying it.
    /// </summary>
    List<Motorcycle_Controller> friendlies = new List<Motorcycle_Controller>();
    List<Motorcycle_Controller> others = new List<Motorcycle_Controller>();
	/// <summary>
	/// Current package holder. Its isBearer flag is cleared whenever the package moves on, so at
	/// most one spawned vehicle is flagged at a time.
	/// </summary>
	Motorcycle_Controller _bearer;
    public Motorcycle_Controller bearer {
        get {
            return _bearer;
        }
    }


    /// <summary>
    /// Wraps any non-negative index: with 3 locations, inPoint 7 gives location 1. A negative index
    /// leaves a negative remainder in C# and the array access throws.
    /// </summary>
    public Transform getChaseWaypoint(int inPoint){
        return pickup_locations[inPoint % pickup_locations.Length].transform;
    }


    /// <summary>
    /// The order matters. Counters are reset first, then the vehicles are spawned, and only after
    /// that are the camera and targets set up, because getFirstAICar reads the list that spawnStuff
    /// fills. At least one starts_other entry is therefore needed in the non-fixed-camera and chase
    /// paths.
    /// </summary>
    public void setupChase(bool isRetry = false){

        currentHighestScore = 0;
        playerScore = 0;
        enemyScore = 0;
        numWins = 0;
        Instructor.lastTotalScore = -1;
        numHits = 0;

		// While in this state notifyHit ignores collisions and teamHitTarget does nothing.
		currentState = MissionState.state_intro;

        // In chase mode there is no package; in contraband mode the package starts at pickup 0 and
        // both dropoff visuals stay hidden until someone takes it.
        if (chaseMode){
            dummy_contra.SetActive(false);
        } else {
            dummy_contra.SetActive(true);
            dummy_dropoff_friendly.SetActive(false);
            dummy_dropoff_other.SetActive(false);
            dummy_contra.transform.position = pickup_locations[0].transform.position;
        }

        if (policeSirens.Instance!=null){
            if (!policeSirens.Instance.moop_enabled){
                policeSirens.Instance.ToggleSirens();
            }
        }

        // Runs before the camera setup, which follows or reads the first AI vehicle that this call
        // creates.
        spawnStuff(isRetry);


        // Calls doCameraSwitch only when onSecondCamera is false.
        if (CameraSwitch.Instance.onSecondCamera==false){
            CameraSwitch.Instance.doCameraSwitch(false);
        }
        // With introFixedCamera set, the intro camera uses camPosTarget; otherwise the camera
        // follows the first AI vehicle's rigidbody.
        if (introFixedCamera){
            CamSmoothFollow.doIntro(camPosTarget, camPosTarget);

        }   else {
            getFirstAICar().sendToCamera();
            CamSmoothFollow.rigidBodyOverride = getFirstAICar().GetComponent<Rigidbody>();
        }
        // Both branches call updateMarkers before retargeting and updateTargets afterwards, so the
        // AI re-plans towards the new targets.
        if (chaseMode){
            updateMarkers();
            playerTarget.setTarget(getFirstAICar().transform,false,false);
            updateTargets();
            
        } else {
            updateMarkers();
            playerTarget.setTarget(pickup_locations[0].transform,false,true);
            aiTarget.setTarget(pickup_locations[0].transform,false,true);
            updateTargets();
        }
        // The target renderers show only in contraband mode, but both objects are activated in
        // either mode because hideStuff deactivates them.
        playerTarget.GetComponent<Renderer>().enabled = !chaseMode;
        aiTarget.GetComponent<Renderer>().enabled = !chaseMode;
        playerTarget.gameObject.SetActive(true);
        aiTarget.gameObject.SetActive(true);

        GameManager.Instance.hideAllPrefabs();

    }


    /// <summary>
    /// Returns null when no opposing vehicle was spawned; getSecondAICar does the same when there
    /// are fewer than two.
    /// </summary>
    public Motorcycle_Controller getFirstAICar(){
        if (others.Count >= 1){
            return others[0];
        }
        else return null;
    }
    public Motorcycle_Controller getSecondAICar(){
        if (others.Count >= 2){
            return others[1];
        }
        else return null;
    }

    /// <summary>
    /// Rebuilds both team lists from the start arrays. A fresh setup (isRetry false) first flags
    /// the player's car as on the player team and destroys the previous AI vehicles through
    /// deSpawn.
    /// </summary>
    public void spawnStuff(bool isRetry = false){

        if (!isRetry){
            Motorcycle_Controller.playerCar.isInTeam = true;
            Motorcycle_Controller.playerCar.isPlayerTeam = true;
            deSpawn();
        }

        // The player's car is repaired on every setup, including retries.
        if (Motorcycle_Controller.playerCar._vDamage)
            Motorcycle_Controller.playerCar._vDamage.Repair();


        friendlies = new List<Motorcycle_Controller>();

        others = new List<Motorcycle_Controller>();

        // Slot 0 reuses the player's car, and every later slot spawns a friendly AI. Each vehicle
        // is placed on its start pose, given playerTarget as its override target, and activated.
        for (int i = 0; i < starts_friendly.Length; i++){

            Motorcycle_Controller mc = null;
            if (i==0){
                mc = Motorcycle_Controller.playerCar;
            }
            else {
                mc = spawnVehicle(true);
            }
            friendlies.Add(mc);

            mc.transform.position = starts_friendly[i].transform.position;
            mc.transform.rotation = starts_friendly[i].transform.rotation;

            mc.GetComponent<AIHandler>().overrideTarget = playerTarget;
            mc.gameObject.SetActive(true);
            mc.setInitialArrowConditions();
            // Starts each friendly moving at one unit per second along its facing direction.
            if (mc.GetComponent<Rigidbody>()!=null)
                mc.GetComponent<Rigidbody>().velocity = mc.transform.forward;
        }
        //other team

        for (int i = 0; i < starts_other.Length; i++){
            int modI = i %starts_other.Length;
            Motorcycle_Controller mc = spawnVehicle();
            others.Add(mc);
            mc.transform.position = starts_other[modI].transform.position;
            mc.transform.rotation = starts_other[modI].transform.rotation;
            // Opposing vehicles always come from spawnVehicle as AI and steer towards aiTarget.
            mc.GetComponent<AIHandler>().overrideTarget = aiTarget;
            mc.gameObject.SetActive(true);
            mc.setInitialArrowConditions();
        }

    }

    /// <summary>
    /// Marks every AI vehicle as needing to re-plan because its target moved. In friendlies the
    /// player's non-AI car is skipped; every vehicle in others is AI.
    /// </summary>
    public void updateTargets(){
        foreach (Motorcycle_Controller mc in friendlies){

            if (mc.isAI)
                mc.GetComponent<AIHandler>().updateReason = AIHandler.reasonType.targetMoved;
        }

        //other team
        foreach (Motorcycle_Controller mc in others){

            mc.GetComponent<AIHandler>().updateReason = AIHandler.reasonType.targetMoved;
        }
    }

    /// <summary>
    /// Clears all markers of this type and re-adds one per AI friendly and per opponent. addMarker
    /// and addOtherMarker use the same type, so their mission markers are cleared too.
    /// </summary>
    public void updateMarkers(){
        MinimapManager.Instance.ClearMarkers(MinimapManager.MarkerType.ng_tex_4star_fourstar);

        foreach (Motorcycle_Controller mc in friendlies){
            if (mc.isAI)
                mc.addMarker(true);
        }

        //other team
        foreach (Motorcycle_Controller mc in others){
            mc.addMarker(false);
        }
    }

    /// <summary>
    /// Receives the touched MissionTarget and the vehicle that touched it, and only acts in
    /// contraband mode. In get_contraband the touching vehicle becomes the bearer. In
    /// got_contraband the touch is checked as a delivery (score) or as a bump on the bearer
    /// (steal).
    /// </summary>
    public void teamHitTarget(MissionTarget inTarget, Motorcycle_Controller inController){

		bool doDebug = false;

        if (!chaseMode){
            if (currentState== MissionState.state_get_contraband){

				// Touches within one second of the last state change are ignored.
				if (Time.time > lastStateChangeTime + 1f){

					SoundHandler.playClip(SoundHandler.Sounds.popcone);

    	            // Clears the previous holder's flag before handing the package over.
    	            if (_bearer !=null){
						_bearer.isBearer = false;
        	        }

            	    inController.isBearer = true;
					_bearer = inController;

                	// Only a non-AI vehicle gets the useNos call when it takes the package.
                	if (!inController.isAI){
						inController.useNos(false,true,false,false,false);
                	}

	                if (inController == Motorcycle_Controller.playerCar){

						if (doDebug){
							Debug.Log("player got contraband " + inTarget._cachedTransform + "(" + inTarget._targetController + ")");
						}

						Instructor.flash("");
						Instructor.flash(TT.realBlue("YOU") + " got the package!");
						Instructor.flash(TT.blue("        Get to the dropoff!        "));
						SimpleBonusHandler.justText("Get to the dropoff!");

	                } else if (inController.isPlayerTeam){
						if (doDebug){
							Debug.Log("teammate got contraband " + inTarget._cachedTransform + "(" + inTarget._targetController + ")");
						}
						Instructor.flash("");
						Instructor.flash(TT.realBlue("PARTNER ") + " got the contraband!");
						Instructor.flash(TT.blue("Protect them!"));
						SimpleBonusHandler.justText("Defend teammate!");

	                } else {
						if (doDebug){
							Debug.Log("RED got contraband " + inTarget._cachedTransform + "(" + inTarget._targetController + ")");
						}

						Instructor.flash("");
						Instructor.flash(otherTeamName + " got the contraband!");
						Instructor.flash("Knock it off them!");
						SimpleBonusHandler.justText("Knock it off them!");

						}


	                // A player-team bearer sends playerTarget to the friendly dropoff and makes
	                // aiTarget chase the bearer; an enemy bearer reverses the two roles. Example:
	                // numWins 2 with 4 pickups uses dropoff index 2.
	                if (inController.isPlayerTeam){
    	                updateMarkers();
        	            playerTarget.setTarget(dropoffs_friendly[modWins].transform,false,true);
        	            aiTarget.setTarget(inController.transform,true,true);
						updateTargets();

						currentState = MissionState.state_got_contraband;
						lastStateChangeTime = Time.time;


            	    } else {
                	    updateMarkers();
	                    playerTarget.setTarget(inController.transform,true,true);
                    	aiTarget.setTarget(dropoffs_others[modWins].transform,false,true);
						updateTargets();

						currentState = MissionState.state_got_contraband;
						lastStateChangeTime = Time.time;
                	}
					// Both branches above set state_got_contraband, so the package visual is
					// hidden and the two dropoff visuals move to the modWins dropoffs.
					if (currentState == MissionState.state_got_contraband){
						dummy_contra.SetActive(false);
						dummy_dropoff_friendly.SetActive(true);
						dummy_dropoff_other.SetActive(true);
						dummy_dropoff_friendly.transform.position = dropoffs_friendly[modWins].transform.position;
						dummy_dropoff_other.transform.position = dropoffs_others[modWins].transform.position;
                	}
				}
			}
			else if (currentState == MissionState.state_got_contraband){
				// Same one-second guard as the pickup branch. The outcome then depends on three
				// flags: the bearer's team, the touching vehicle's team, and whether the touched
				// target is friendly.
				if (Time.time > lastStateChangeTime + 1f){
					SoundHandler.playClip(SoundHandler.Sounds.popcone);	
					// _bearer is expected to be set here, because the pickup branch assigned it
					// before entering state_got_contraband.
					bool playerIsBearer = _bearer.isPlayerTeam;
					bool nextIsPlayer = inController.isPlayerTeam;
					bool isFriendly = inTarget.isFriendly;

					bool should_score = false;
					bool should_steal = false;
					bool should_GetPlayerPoint = false;


					// With a player-team bearer, a friendly target touched by the bearer itself is
					// a player score. A non-friendly target tied to the bearer and touched by an
					// opponent is a steal. The else branch mirrors this for an enemy bearer.
					if (playerIsBearer == true){

						if (nextIsPlayer == true && isFriendly == true && inController.isBearer == true){
							if (doDebug){
								Debug.Log("player scores");
							}
							Instructor.flash("");
							Instructor.flash("");
							Instructor.flash(playerTeamName + " +1!");
							// Shows the "next one" text only while more deliveries remain: with 3
							// pickups, a playerScore of 0 or 1 before this delivery shows it, and
							// 2 does not.
							if (playerScore  < pickup_locations.Length-1){
								SimpleBonusHandler.justText("Well done, next one!");
							}
							should_score = true;
							should_GetPlayerPoint = true;
							if (!inController.isAI){
								inController.useNos(false,true,false,false,false);
							}
						}

						// aiTarget is attached to the player-team bearer while it holds the
						// package, so an opponent touching it counts as bumping the bearer.
						if (nextIsPlayer == false && isFriendly == false && inTarget._targetController != null){
							if (inTarget._targetController.isBearer == true){
								if (doDebug){
									Debug.Log("player bumped by enemy");
								}
								// Steals are limited to one per second so two vehicles in contact
								// do not trade the package back and forth every frame.
								if (Time.time> lastSnagTime + 1){
									should_steal = true;
									Instructor.flash("");
									Instructor.flash(otherTeamName + " stole the package!");
									Instructor.flash("Knock it off them!");
									SimpleBonusHandler.justText("Recover it!");

									_bearer.isBearer = false;
									inController.isBearer = true;
									_bearer = inController;
									updateMarkers();
                   	           	playerTarget.setTarget(_bearer.transform,false,true);
               		        	aiTarget.setTarget(dropoffs_others[modWins].transform,false,true);
									updateTargets();
									lastSnagTime = Time.time;
									lastStateChangeTime = Time.time;
								}
							}
						}



					} else {
						//player isnt bearer
						if (nextIsPlayer == false && isFriendly == false && inController.isBearer == true){
							if (doDebug){
								Debug.Log("enemy scores");
							}
							Instructor.flash("");
							Instructor.flash(otherTeamName + " +1!");
							Instructor.flash("Get the next package!");
							SimpleBonusHandler.justText("Get the next package!");
							should_score = true;
							should_GetPlayerPoint = false;
						}
						
						// Mirror of the steal above: a player-team vehicle touching the friendly
						// target attached to the enemy bearer recovers the package.
						if (nextIsPlayer == true && isFriendly == true && inTarget._targetController != null){
							if (inTarget._targetController.isBearer == true){
								if (doDebug){
									Debug.Log("enemy bumped by player");
								}
								if (Time.time> lastSnagTime + 1){
									should_steal = true;
									if (inController == Motorcycle_Controller.playerCar){
										Instructor.flash(" ");
										Instructor.flash(TT.realBlue("YOU") + " have the package!");
										Instructor.flash(" Now " + TT.blue("Deliver it"));
	                	            }
									else {
										Instructor.flash(" ");
										Instructor.flash(TT.realBlue("PARTNER") + " recovered the package!");
										// About one recovery in ten adds the extra line; otherwise
										// a blank line is flashed.
										if (UnityEngine.Random.value > 0.9f){
											Instructor.flash(" (good lad!) ");
										}
										else {
											Instructor.flash(" ");
										}
										
	       	                }
									SimpleBonusHandler.justText("Deliver it!");

									_bearer.isBearer = false;
									inController.isBearer = true;
									_bearer = inController;
									updateMarkers();
                   	           	playerTarget.setTarget(dropoffs_friendly[modWins].transform,false,true);
               		        	aiTarget.setTarget(_bearer.transform,false,true);
									updateTargets();
									lastSnagTime = Time.time;
									lastStateChangeTime = Time.time;

								}
							}

						}

					}
					// A score credits exactly one side, advances numWins (and so modWins), clears
					// the bearer flag and returns to state_get_contraband.
					if (should_score == true){
						if (should_GetPlayerPoint){
							playerScore += 1;
						}
						if (!should_GetPlayerPoint){
							enemyScore += 1;
						}
                      	 	numWins += 1;
						currentHighestScore = playerScore > enemyScore ? playerScore : enemyScore;

                    	_bearer.isBearer = false;
						currentState = MissionState.state_get_contraband;

						
						// An enemy win marks the time and safety conditions as failed, so end
						// withholds those two stars for this run.
						if (enemyScore >= pickup_locations.Length){
							//mission end!
							notifyOthersFinishedFirst();
							notifyTimeRanOut();
							notifyDamage();

						}
						// While both scores are below the pickup count, both targets move to the
						// next pickup. Otherwise the mission ends once, guarded by
						// carEnteredFinish. Example: 3 pickups and a 3 to 1 score call
						// MissionEnded.
						if (playerScore < pickup_locations.Length && enemyScore < pickup_locations.Length){
							updateMarkers();
                    		playerTarget.setTarget(pickup_locations[modWins].transform,false,true);
                    		aiTarget.setTarget(pickup_locations[modWins].transform,false,true);
							updateTargets();
						} else if (!carEnteredFinish) {
							carEnteredFinish = true;
							MissionManager.MissionEnded(this,false);
						}
                    	// The package visual stays hidden after the mission has ended and is
                    	// otherwise moved to the next pickup.
                    	dummy_contra.SetActive(!carEnteredFinish);
                    	dummy_dropoff_friendly.SetActive(false);
                    	dummy_dropoff_other.SetActive(false);
						dummy_contra.transform.position = pickup_locations[modWins].transform.position;

					}
				}

			}
		}
	}

    /// <summary>
    /// Spawns a copy of the currently selected vehicle and sets it up for AI control: CarMain is
    /// disabled and the AI, team and GPS components are set. The team prefix added to the object
    /// name separates the two sides.
    /// </summary>
    Motorcycle_Controller spawnVehicle(bool isFriendly = false){

        int vehicleNum = VehicleManager.selectedVehicle;
        List<Motorcycle_Controller> vehicles = VehicleManager.self.availableVehicles;

        GameObject vehicle = VehicleManager.spawnAndEnableCar(vehicles[vehicleNum], false);



        
        if (vehicle.GetComponent<CarMain>())
            vehicle.GetComponent<CarMain>().enabled = false;

        // isPlayerTeam follows isFriendly, which teamHitTarget uses to decide scores and steals.
        vehicle.GetComponent<Motorcycle_Controller>().isAI = true;
        vehicle.GetComponent<Motorcycle_Controller>().isInTeam = true;
        vehicle.GetComponent<Motorcycle_Controller>().isPlayerTeam = isFriendly;


        if (vehicle.GetComponent<BikeControl>())
            vehicle.GetComponent<BikeControl>().isAI = true;


        vehicle.GetComponent<AIHandler>().playerTeam = isFriendly;
        vehicle.GetComponent<AIGPSHandler>().enabled = true;
        vehicle.GetComponent<CVehicle>().updateFromSwitch = true;
        vehicle.GetComponent<CVehicle>().enabled = true;

        if (isFriendly){
            vehicle.name = "xF_"+ vehicle.name;
        } else {
            vehicle.name = "xO_"+ vehicle.name;
        }

        return vehicle.GetComponent<Motorcycle_Controller>();
    }

    /// <summary>
    /// Destroys the AI vehicles of both teams, hides the MissionStarter object and empties the
    /// lists. Entries that are already null are skipped.
    /// </summary>
    public void deSpawn(){

        MissionStarter.self.hideGO();

        if (friendlies.Count > 0){
            // Stops at index 1 so the player's car at index 0 survives.
            for (int i = friendlies.Count-1; i >= 1; i--){ //don't delete player
                if (friendlies[i]!=null)
                    DestroyImmediate(friendlies[i].gameObject);
            }
        }
        for (int i = others.Count-1; i >= 0; i--){
            if (others[i]!=null)
                DestroyImmediate(others[i].gameObject);
        }

        friendlies.Clear();
        others.Clear();
    }


    /// <summary>
    /// Example: allotedTime 100 with _startTime 30 at time 150 gives -20, which is clamped to 0 and
    /// calls notifyTimeRanOut. That method only reacts the first time in a run.
    /// </summary>
    public float getTimeLeft(){
		float now = Time.time;
		float timeDifferential = now - _startTime;

        float timeMax = allotedTime;
        float toReturn = timeMax - timeDifferential;

        if (toReturn < 0){
            toReturn = 0;
            notifyTimeRanOut();
        }
        _preFinishTime = toReturn;
        return toReturn;
    }

    /// <summary>
    /// Returns the cached value from the last getTimeLeft call, or 0 if it was never called.
    /// </summary>
    public float preFinishTime(){
        return _preFinishTime;
    }

    /// <summary>
    /// Re-parents endObject under this mission if it exists.
    /// </summary>
    public void repatriateSubs(){
        if (endObject!=null){
            endObject.transform.parent = gameObject.transform;
        }
    }

    /// <summary>
    /// Looks only at direct children. The first three names must match exactly, the last two only
    /// need to contain the text, and a later match overwrites an earlier one.
    /// </summary>
    public void scanSubs(){
        foreach (Transform child in gameObject.transform){
            if (child.name == "sub_triggers"){
                trigObject = child.gameObject;
                trigObject.SetActive(true);
            }
            if (child.name == "endpoint"){
                endObject = child.gameObject;
            }
            if (child.name == "startpoint"){
                playerStartObject = child.gameObject;
            }
            if (child.name.IndexOf("personpoint") > -1){
                person = child.gameObject.GetComponent<CStartPlayer>();
            }
            if (child.name.IndexOf("carperson") > -1){
                carPerson = child.gameObject;
            }

        }

        // A personpoint child with a CStartPlayer component is required; without it person is null
        // and this line throws.
        person.myMission = this;
    }

    /// <summary>
    /// Every reference used here must already be assigned, since none is null-checked.
    /// </summary>
    void hideStuff(){
        endObject.SetActive(false);
        playerStartObject.SetActive(true);
        aiTarget.gameObject.SetActive(false);
        playerTarget.gameObject.SetActive(false);
        dummy_contra.SetActive(false);
        dummy_dropoff_friendly.SetActive(false);
        dummy_dropoff_other.SetActive(false);
    }

    // Use this for initialization
    void Start () {
        // scanSubs must run first because hideStuff uses the endObject that it finds.
        scanSubs();
        hideStuff();
        if (carPerson!=null){
            carPerson.gameObject.SetActive(false);
        }
        if (endObject!=null){
            endObject.SetActive(false);
        }
    }

    /// <summary>
    /// Registration waits until StateManager allows ticking and both MissionManager and
    /// MinimapManager exist. Disabling the component afterwards stops further LateUpdate calls.
    /// </summary>
    void LateUpdate(){
            if (!registered){
                if (StateManager.shouldThingsTick == false){
                    return;
                }

                if (MissionManager.self!=null && MinimapManager.Instance!=null){
            	    registered = true;
		            MissionManager.RegisterMission(this);
                    enabled = false;
                }
            }
    }

    /// <summary>
    /// Places this mission's start marker on the minimap.
    /// </summary>
    public void init(){
        addMarker();
    }

    /// <summary>
    /// addMarker and addOtherMarker both overwrite this and copy it to the endObject's TriggerUp
    /// along with the marker type.
    /// </summary>
    int lastMarkerId = -1;
    /// <summary>
    /// Creates an always-visible marker at person using the star sprite for the saved completion;
    /// it does nothing when in-game interaction is disabled.
    /// </summary>
    public void addMarker()
    {
        if (MissionStarter.disableIngameInteraction == true) return;

        MinimapManager.MarkerType thatType = MinimapManager.MarkerType.ng_tex_4star_fourstar;

        MinimapManager.MarkerSprites dotSprite = getMarkerSprite();

        lastMarkerId = MinimapManager.Instance.CreateMarker(thatType, person.transform.position);
        endObject.GetComponent<TriggerUp>().myMarkerId = lastMarkerId;
        endObject.GetComponent<TriggerUp>().myMarkerType = thatType;
        MinimapManager.Instance.SetMarkerAlwaysVisible(thatType, lastMarkerId, true);
        MinimapManager.Instance.SetMarkerRotateAwayOffScreen(thatType, lastMarkerId, true);
        MinimapManager.Instance.SetMarkerSprite(thatType, lastMarkerId, dotSprite);
        MinimapManager.Instance.SetMarkerOffScreenSprite(thatType, lastMarkerId, dotSprite);
    }
    /// <summary>
    /// Same as addMarker, but the marker is placed at endObject with the garage flag icon and a
    /// light grey colour.
    /// </summary>
    public void addOtherMarker(bool justUpdate=false)
    {
        //skip if the player has turned in-game interaction off
        if (MissionStarter.disableIngameInteraction == true) return;

        MinimapManager.MarkerType thatType = MinimapManager.MarkerType.ng_tex_4star_fourstar;

        MinimapManager.MarkerSprites iconsprite = MinimapManager.MarkerSprites.icon_garage_flag_PSD;


        lastMarkerId = MinimapManager.Instance.CreateMarker(thatType, endObject.transform.position);
        endObject.GetComponent<TriggerUp>().myMarkerId = lastMarkerId;
        endObject.GetComponent<TriggerUp>().myMarkerType = thatType;

        MinimapManager.Instance.SetMarkerAlwaysVisible(thatType, lastMarkerId, true);
        MinimapManager.Instance.SetMarkerSprite(thatType, lastMarkerId, iconsprite);
        MinimapManager.Instance.SetMarkerOffScreenSprite(thatType, lastMarkerId, iconsprite);
        MinimapManager.Instance.SetMarkerColor(thatType, lastMarkerId, new Color(0.88f, 0.88f, 0.88f));

    }
    /// <summary>
    /// The getter recomputes through getMarkerSprite when the cache is dirty. getMarkerSprite
    /// assigns numStars, which marks it dirty again, and the getter then clears the flag. Net
    /// result: one recompute, then cached reads until end sets it dirty.
    /// </summary>
    bool _numStarsDirty = true;
    int _numStars = -1;
    public int numStars {
        get {
            if (_numStarsDirty){
                getMarkerSprite();
                _numStarsDirty = false;
            }
            return _numStars;
        }
        set {
            _numStarsDirty = true;
            _numStars = value;
        }
    }

    /// <summary>
    /// Stored in PlayerPrefs as its integer value, so the declared order is part of the saved data.
    /// OtherTwoStar means stars 1 and 3 without star 2.
    /// </summary>
    public enum CompletionTypes {
        NoStars,
        OneStar,
        TwoStar,
        OtherTwoStar,
        ThreeStar,
        FourStar
    }
    /// <summary>
    /// As a side effect, overwrites star1 to star4 from the saved completion before choosing the
    /// sprite. Example: OtherTwoStar sets stars 1 and 3, numStars becomes 2, and the twostar_other
    /// sprite is chosen. A stored value outside the enum matches no case and leaves the flags
    /// unchanged.
    /// </summary>
    public MinimapManager.MarkerSprites getMarkerSprite()
    {
        // The sprite and star mapping below mirrors the one end uses to build the completion
        // value.
        switch (currentCompletion){
            case CompletionTypes.NoStars:       star1 = false; star2 = false; star3 = false; star4 = false; break;
            case CompletionTypes.OneStar:       star1 = true; star2 = false; star3 = false; star4 = false; break;
            case CompletionTypes.TwoStar:       star1 = true; star2 = true; star3 = false; star4 = false; break;
            case CompletionTypes.OtherTwoStar:  star1 = true; star2 = false; star3 = true; star4 = false; break;
            case CompletionTypes.ThreeStar:     star1 = true; star2 = true; star3 = true; star4 = false; break;
            case CompletionTypes.FourStar:      star1 = true; star2 = true; star3 = true; star4 = true; break;
        }

        numStars = Convert.ToInt32(star1) + Convert.ToInt32(star2) + Convert.ToInt32(star3) + Convert.ToInt32(star4);

        MinimapManager.MarkerSprites dotSprite = MinimapManager.MarkerSprites.ng_tex_4star_nostar;
        
        if (star1==true){
            if (star4==true){
                dotSprite = MinimapManager.MarkerSprites.ng_tex_4star_fourstar;
            } 
            else{
                if (star2 == true && star3 == false){
                    dotSprite = MinimapManager.MarkerSprites.ng_tex_4star_twostar;
                }
                else if (star3 == true && star2 == false){
                    dotSprite = MinimapManager.MarkerSprites.ng_tex_4star_twostar_other;
                } 
                else if (star2 == true){
                    dotSprite = MinimapManager.MarkerSprites.ng_tex_4star_threestar;
                }
                else {
                    dotSprite = MinimapManager.MarkerSprites.ng_tex_4star_onestar;
                }
            }

        } else {
            dotSprite = MinimapManager.MarkerSprites.ng_tex_4star_nostar;
        }

        return dotSprite;
    }

    bool completionDirty = true;
    CompletionTypes completionCache;
    /// <summary>
    /// Reads the "mission_" plus myName key once, defaulting to NoStars. The setter saves
    /// immediately and marks the cache dirty so the next read reloads it. Missions that share
    /// myName share saved progress.
    /// </summary>
    public CompletionTypes currentCompletion {
        get{
            if (completionDirty){
                completionDirty = false;
                int ccInt = PlayerPrefs.GetInt("mission_" + myName, 0);
                completionCache = (CompletionTypes)ccInt;
            }
            return completionCache;
        }
        set {

            completionDirty = true;
            completionCache = value;            
            int ccInt = (int)completionCache;

            PlayerPrefs.SetInt("mission_" + myName, ccInt);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Best stars earned so far: getMarkerSprite reloads them from the saved completion, and end
    /// only ever sets them to true.
    /// </summary>
    [HideInInspector]
    public bool star1;
    [HideInInspector]
    public bool star2;
    [HideInInspector]
    public bool star3;
    [HideInInspector]
    public bool star4;

    /// <summary>
    /// Snapshot taken by begin, before the run.
    /// </summary>
    bool star1StartState = false;
    bool star2StartState = false;
    bool star3StartState = false;
    bool star4StartState = false;

    /// <summary>
    /// Result of the latest run, set by end.
    /// </summary>
    bool star1EndState = false;
    bool star2EndState = false;
    bool star3EndState = false;
    bool star4EndState = false;
    int numStarsStartState;


    /// <summary>
    /// Returns three arrays in this order: current, start and end, each holding stars 1 to 4.
    /// </summary>
    public bool[][] getStarStates(){

        bool[] curStarStates = new bool[]{star1,star2,star3,star4};
        bool[] startStarStates = new bool[]{star1StartState,star2StartState,star3StartState,star4StartState};
        bool[] endStarStates = new bool[]{star1EndState,star2EndState,star3EndState,star4EndState};

        bool[][] allStates = new bool[][]{curStarStates, startStarStates,endStarStates};

        return allStates;
    }

    /// <summary>
    /// The first three flags start false in begin and are set by the notify methods; each costs
    /// star 2, 3 or 4 in end. carEnteredFinish makes sure MissionManager.MissionEnded is only
    /// called once per run.
    /// </summary>
    bool carArrivedLate = false;
    bool carGotFlipped = false;
    bool othersFinishedFirst = false;
    bool carEnteredFinish = false;

    /// <summary>
    /// Reloads the star flags from the save before snapshotting them, so the start states reflect
    /// stored progress. It then clears the failure flags and starts the clock.
    /// </summary>
    public void begin(){
        getMarkerSprite();
        star1StartState = star1;
        star2StartState = star2;
        star3StartState = star3;
        star4StartState = star4;

        star1EndState = false;
        star2EndState = false;
        star3EndState = false;
        star4EndState = false;

        numStarsStartState = numStars;

        carGotFlipped = false;
        othersFinishedFirst = false;
        carArrivedLate = false;
        carEnteredFinish = false;
        _startTime = Time.time;
        // Parents carPerson to the first seat so it rides along with the car; end unparents it.
        if ( carPerson!=null && Motorcycle_Controller.playerCar.isConvertible){
            carPerson.transform.position = Motorcycle_Controller.playerCar.seats[0].position;
            carPerson.transform.parent = Motorcycle_Controller.playerCar.seats[0];
            carPerson.transform.localEulerAngles = Vector3.zero;           
        }

        // FindObjectsOfType covers every CStartPlayer in the scene, not only this mission's. Each
        // child named visualbit is hidden and turned into a trigger, and end restores them. The
        // count also chooses the singular or plural prompt.
        CStartPlayer [] cstarts = FindObjectsOfType<CStartPlayer>();
        for (int i = 0; i < cstarts.Length; i++){
            foreach (Transform child in cstarts[i].transform){
                if (child.name.ToLowerInvariant() == "visualbit"){
                    child.GetComponent<Renderer>().enabled = false;
                    child.GetComponent<Collider>().isTrigger = true;

                }
            }
        }
        if (carPerson!=null){
            carPerson.SetActive(Motorcycle_Controller.playerCar.isConvertible);
        }

      
        Instructor.flash("");

        Instructor.flash("");
        if (cstarts.Length == 1){
            Instructor.flash("Catch the " + TT.blue("Target") + "!");
        }
        else {
            Instructor.flash("Catch the " + TT.blue("Targets") + "!");
        }
    }

    /// <summary>
    /// Restores the start visuals, sets the ended state, and turns the failure flags into this
    /// run's end stars.
    /// </summary>
    public void end(bool wasCanceled = false){
        endObject.SetActive(false);
        playerStartObject.SetActive(true);
        hideStuff();
        if (carPerson!=null){
            carPerson.gameObject.SetActive(false);
            carPerson.transform.parent = null;
        }
        currentState = MissionState.state_ended;

        CStartPlayer [] cstarts = FindObjectsOfType<CStartPlayer>();
        for (int i = 0; i < cstarts.Length; i++){
            foreach (Transform child in cstarts[i].transform){
                if (child.name.ToLowerInvariant() == "visualbit"){
                    child.GetComponent<Renderer>().enabled = true;
                    child.GetComponent<Collider>().isTrigger = false;

                }
            }
        }

        // A cancelled run earns nothing. Otherwise star 1 is always earned, and stars 2, 3 and 4
        // require no late arrival, no flip and no othersFinishedFirst.
        if (wasCanceled){
            star1EndState = false;
            star2EndState = false;
            star3EndState = false;
            star4EndState = false;
        } else {
            star1EndState = true;
            star2EndState = !carArrivedLate;
            star3EndState = !carGotFlipped;
            star4EndState = !othersFinishedFirst;
        }

        // Only earned stars are merged in, so saved stars are never lost. Example: saved TwoStar
        // (1 and 2) plus a run earning 1 and 3 becomes stars 1, 2 and 3, which is ThreeStar.
        if (star1EndState == true)
            star1 = star1EndState;
        if (star2EndState == true)
            star2 = star2EndState;
        if (star3EndState == true)
            star3 = star3EndState;
        if (star4EndState == true)
            star4 = star4EndState;

        // Star 4 together with star 1 gives FourStar whatever stars 2 and 3 are. Without star 1
        // the result is NoStars even if other stars are set.
        CompletionTypes cType = CompletionTypes.NoStars;
        if (star1 == true){
            if (star4==true){
                cType = CompletionTypes.FourStar;
            } 
            else{
                if (star2 == true && star3 == false){
                    cType = CompletionTypes.TwoStar;
                }
                else if (star3 == true && star2 == false){
                    cType = CompletionTypes.OtherTwoStar;
                } 
                else if (star2 == true){
                    cType = CompletionTypes.ThreeStar;
                }
                else {
                    cType = CompletionTypes.OneStar;
                }
            }

        } else {
            cType = CompletionTypes.NoStars;
        }
        // Saves through the currentCompletion setter and marks numStars for recomputation.
        currentCompletion = cType;
        _numStarsDirty = true;
        CollectyCoin.dirtyCache();
    }

    /// <summary>
    /// Acts once per run: the first call sets the flag, plays a sound if enabled and flashes the
    /// lost-bonus text, and later calls do nothing.
    /// </summary>
    public void notifyTimeRanOut(){
        if (carArrivedLate == false){
            carArrivedLate = true;

 			if (doTaxiSounds){
                if (UnityEngine.Random.value > 0.5f){
                    SoundHandler.playClip(SoundHandler.Sounds.ouch);
                }
                else {
                    SoundHandler.playClip(SoundHandler.Sounds.toobad);
                }
            }
            if (doPoliceSounds){
                      SoundHandler.playClip(SoundHandler.Sounds.police_garbled);
            }

            Instructor.flash(TT.blue(""));
            Instructor.flash(TT.blue("Too slow!"));
            Instructor.flash("Time Bonus " + TT.red("lost!"));
        }
    }

    /// <summary>
    /// Plays a sound only; no mission state changes.
    /// </summary>
    public void notifyBigJump(){
		if (doTaxiSounds){
	        SoundHandler.playClip(SoundHandler.Sounds.woo);
		}
        if (doPoliceSounds){
                  SoundHandler.playClip(SoundHandler.Sounds.police_garbled);
        }
    }

    /// <summary>
    /// Returns true when the collision was handled. An AI vehicle hit by the non-AI player loses
    /// health in proportion to impact speed. The player hitting traffic costs the safety star. All
    /// other collisions return false.
    /// </summary>
    public bool notifyHit(Motorcycle_Controller ownController, Collision inCollision){
        if (currentState == MissionState.state_intro || currentState == MissionState.state_disabled){
            return false;
        }


        if (inCollision!=null){

            if ( inCollision.collider!=null && inCollision.collider.gameObject!=null) {
                Motorcycle_Controller hit = Motorcycle_Controller.getMCFromParent(inCollision.collider.gameObject);

                if (hit != null){
                    if (!hit.isAI){

                        // Example: an impact of 25 takes 1.6 health from a bike and 0.6 from a
                        // car.
                        float impactSpeed= inCollision.relativeVelocity.magnitude;


                        if (ownController != null && ownController.isAI){
                            float oldHealth = ownController.carHealth;

                            float newHealth;
                            if (ownController.isBike){
                                newHealth = oldHealth - (impactSpeed * 0.064f);
                            }
                            else {
                                newHealth = oldHealth - (impactSpeed * 0.024f);
                            }
                            ownController.carHealth = newHealth;
                            // True only on the hit that drops health from above zero to zero or
                            // below, so the caught messages fire once per vehicle.
                            bool justCaught = (oldHealth > 0 && newHealth <= 0);
                            if (justCaught == true){
                                Debug.Log("Triggered - "+this);

                                Motorcycle_Controller firstAI = getFirstAICar();
                                Motorcycle_Controller secondAI = getSecondAICar();

                                // When the first AI vehicle is caught it is disabled, and
                                // playerTarget switches to the second vehicle if that one still
                                // has health.
                                if (firstAI.carHealth <= 0) {

                                        firstAI.disableAI();
                                  
        
                                    if (secondAI != null && secondAI.carHealth > 0){
                                        playerTarget.setTarget(secondAI.transform,false,false);
                                        Instructor.flash("Blue Caught!");
                                        Instructor.flash("Now catch Red!");
                                    }
                                }
                                // A caught second vehicle is disabled and announced in the same
                                // way.
                                if (secondAI!=null&&secondAI.carHealth <= 0)
                                {
                                    secondAI.disableAI();
                                    Instructor.flash("Red Caught!");
                                    Instructor.flash("Now catch Blue!");
                                }
                            }
                            // Health is clamped at zero. The mission ends once neither of the
                            // first two AI vehicles has health left, and carEnteredFinish keeps it
                            // from ending twice.
                            if (ownController.carHealth <= 0){
                                ownController.carHealth = 0;
                                if (carEnteredFinish == false){
                                    //everyone is caught! :D
                                    bool showEnd = true;
                                    if (getFirstAICar() != null && getFirstAICar().carHealth > 0){
                                        showEnd = false;
                                    }
                                    if (getSecondAICar() != null && getSecondAICar().carHealth > 0){
                                        showEnd = false;
                                    }
                                    if (showEnd == true){
                                        carEnteredFinish = true;
                                        MissionManager.MissionEnded(this,false);
                                    }
                                }
                            }
                            // Any player hit on an AI vehicle counts as handled, even when it
                            // catches nothing.
                            return true;

                        }

                    }
                }
                // For the player's own car, a collider whose grandparent carries CVehicle is
                // treated as traffic and costs the safety bonus.
                if (hit == null && ownController!=null){
                    if (!ownController.isAI)
                    {
                        Transform maybeCVehicle = inCollision.collider.transform.parent;
                        if (maybeCVehicle != null){
                            maybeCVehicle = maybeCVehicle.parent;
                            if (maybeCVehicle != null){
                                if (maybeCVehicle.GetComponent<CVehicle>() != null){
                                    notifyHitTraffic();
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
        // All other collisions return false.
        return false;//most of them didn't do anything
            

    }

    /// <summary>
    /// Plays a sound only; no mission state changes. notifyHello below works the same way.
    /// </summary>
    public void notifyDamage(){
        if (doTaxiSounds){
	        SoundHandler.playClip(SoundHandler.Sounds.ouch);
        }
        if (doPoliceSounds){
                  SoundHandler.playClip(SoundHandler.Sounds.police_garbled);
        }
    }

    public void notifyHello(){
        if (doTaxiSounds){
			SoundHandler.playClip(SoundHandler.Sounds.hey);
        }
        if (doPoliceSounds){
                  SoundHandler.playClip(SoundHandler.Sounds.police_garbled);
        }
    }

    /// <summary>
    /// Sets carGotFlipped, which costs star 3 in end. The message and sound only play the first
    /// time in a run.
    /// </summary>
    public void notifyFlip(){
        // fail the no-flip condition
        float now = Time.time;
        float timeDifferential = now - _startTime;
        // Flips within five seconds of the clock starting are ignored.
        if (timeDifferential < 5){
            return;
        }
        
		if (carGotFlipped == false){

  			if (doTaxiSounds){
                if (UnityEngine.Random.value > 0.5f){
                    SoundHandler.playClip(SoundHandler.Sounds.ouch);
                }
                else {
                    SoundHandler.playClip(SoundHandler.Sounds.toobad);
                }
            }
            if (doPoliceSounds){
                  SoundHandler.playClip(SoundHandler.Sounds.police_garbled);
            }

            Instructor.flash("");
            Instructor.flash(TT.blue("Wrecked it!"));
            Instructor.flash("No-Damage Bonus " + TT.red("lost!"));
        }

        carGotFlipped = true;
    }
    /// <summary>
    /// Traffic hits share the othersFinishedFirst flag, so a traffic hit and an enemy win both cost
    /// star 4.
    /// </summary>
    private void notifyHitTraffic(){
        notifyOthersFinishedFirst();
    }
    /// <summary>
    /// Flashes the message only on the first call in a run; the flag stays set until begin clears
    /// it.
    /// </summary>
    private void notifyOthersFinishedFirst(){
        if (othersFinishedFirst == false){
            Instructor.flash("");
            Instructor.flash(TT.blue("Hit a civilian!"));
            Instructor.flash("Safety Bonus " + TT.red("lost!"));
        }

        othersFinishedFirst = true;
    }

/// <summary>
/// Returns early for colliders that are not part of a vehicle; nothing else happens on exit.
/// </summary>
public void OnTriggerExit(Collider coll){
    if ( Motorcycle_Controller.getMCFromParent(coll.transform) == null) return;

}

/// <summary>
/// Any vehicle entering this object's trigger, AI or player, ends the mission, but only when this
/// is the current mission and it has not already ended.
/// </summary>
public void OnTriggerEnter(Collider coll){
    if ( Motorcycle_Controller.getMCFromParent(coll.transform) == null) return;

    if (carEnteredFinish == false && MissionManager.currentMission == this){
        carEnteredFinish = true;
        MissionManager.MissionEnded(this,false);
    }


}

}
