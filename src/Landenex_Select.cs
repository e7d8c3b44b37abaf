/*
 * Race-selection menu with three panels: 0 is the level list, 1 is the detail view for the race
 * held in cachedHandler, and 2 is the tutorial prompt. gotoPanel refreshes the star counter,
 * switches the preview camera and mirror reflections, and activates only the chosen panel. setCar
 * picks a race and opens panel 1, and startRace launches a race when it is unlocked. While panel 1
 * is shown, safeUpdate flies the preview camera along the race's waypoints, and soon after panel 0
 * opens it centres the list on a race. FixedUpdate refreshes the list's star icons one per physics
 * step, and the player car stays frozen while the menu is open.
 */
using UnityEngine;

public class Landenex_Select : LandenexMenu 
{
	public static Landenex_Select self;
	/// <summary>
	/// The panel index is static, so it is shared by every instance and persists between pop-ups.
	/// </summary>
	static int _currentPanel = 0;

	public GameObject[] panels;


	/// <summary>
	/// Stamped by popUp; two seconds later the rapid-testing shortcut in safeUpdate may fire.
	/// </summary>
	float popupTime;
	/// <summary>
	/// A nonzero value arms the one-shot list centring in safeUpdate, and 0 means it has already
	/// run.
	/// </summary>
	float poppedUpTime;

	public ButtonSpacer initialSpacer;
	public UICenterOnChild centerer;
	
	//panel 0
	public GameObject backpanel;
	//panel 1
	
	bool appliedRapidTesting;
	public UILabel pan1_title;
	public UITexture pan1_preview; 	
	public UISprite[] pan1_stars_enabled; 	
	public UISprite[] pan1_stars_disabled;
	public UISprite pan1_button_race;
	public UILabel panboth_noslabel;
	public UILabel pan1_bonustext;

	public Camera previewCamera;
	/// <summary>
	/// -1 means no waypoint has been chosen yet, so the next safeUpdate picks the closest one and
	/// starts the flight.
	/// </summary>
	public int previewCameraTarget = -1;      
	/// <summary>
	/// Vector3.zero keeps the preview flight off; gotoPanel(1) sets this to the race's preview
	/// target.
	/// </summary>
	public Vector3 previewCameraLerpPosition;  
	public float xpreviewCameraSpeed = 1;    
	public float xpreviewCameraHeight = 5;    
	public RaceHandler cachedHandler;
	
	Vector3 startPos = Vector3.zero;
	public int debugScroll;

	//show()
	public static void show()
	{
		LandenexManager.show("landenex_select");
	}
	
	public void gotoPanel(int inPanel)
	{
		_currentPanel = inPanel;

		// Both counts are padded to two digits, with four stars per race: 7 stars over 12 races
		// shows "07/48".
		var stars_got = "" + LevelManager.refreshRaceStars();

		if (stars_got.Length<2) {
			stars_got = "0"+stars_got;
		}

		var stars_total = "" + LevelManager.numRaces*4;
		
		if (stars_total.Length<2) {
			stars_total = "0"+stars_total;
		}

		panboth_noslabel.text = stars_got +"/"+stars_total;

		if (inPanel == 2) {

			MirrorReflection.temporaryDisable = true;
			previewCamera.gameObject.SetActive(false);

			// The tutorial panel caches the race for level 0 and enables its triggers, so
			// btn_tutorial starts that race.
			cachedHandler = LevelManager.raceForLevel(0,false);
			cachedHandler.setTriggers(true, false);
		} else if (inPanel == 1) {

			// Panel 1 expects cachedHandler to be set already, by setCar or by an earlier visit to
			// panel 2.
			cachedHandler.setTriggers(true, false);

			// For the title, race 0 always counts as unlocked; the race button's dimming below
			// uses only LevelManager's check.
			bool unlocked = (cachedHandler.raceNumber == 0 || LevelManager.isLevelUnlocked(cachedHandler.raceNumber));

			if (unlocked) {
				pan1_title.text = cachedHandler.raceTitle + " - " + 3 + " laps";
			} else {
				pan1_title.text = "Get 1 [FFFF80]star[-] in the last race to play!";
			}

			pan1_bonustext.text = cachedHandler.stringForBonusType(cachedHandler.myBonusType);



			// Each of the four star slots shows exactly one of its enabled or disabled sprites.
			pan1_stars_enabled[0].enabled = cachedHandler.getStar(0);	
			pan1_stars_enabled[1].enabled = cachedHandler.getStar(1);	
			pan1_stars_enabled[2].enabled = cachedHandler.getStar(2);
			pan1_stars_enabled[3].enabled = cachedHandler.getStar(3);

			pan1_stars_disabled[0].enabled = !cachedHandler.getStar(0);	
			pan1_stars_disabled[1].enabled = !cachedHandler.getStar(1);	
			pan1_stars_disabled[2].enabled = !cachedHandler.getStar(2);
			pan1_stars_disabled[3].enabled = !cachedHandler.getStar(3);

			if (LevelManager.isLevelUnlocked(cachedHandler)) {
				pan1_button_race.alpha = 1;
			} else {
				pan1_button_race.alpha = 0.5f;
			}
			
			if (cachedHandler != null) {
				previewCamera.gameObject.SetActive(true);
				
				// The camera starts 10 units above the preview target with its rotation, and
				// resetting previewCameraTarget to -1 makes safeUpdate choose a starting waypoint.
				previewCamera.transform.position = cachedHandler.previewPosTarget.transform.position + (Vector3.up*10);
				previewCamera.transform.rotation = cachedHandler.previewPosTarget.transform.rotation;

				previewCameraLerpPosition = cachedHandler.previewPosTarget.transform.position;
				
				previewCameraTarget = -1;
			} else {
				Debug.Log("gotoPanel() null handler");
			}
			MirrorReflection.temporaryDisable = true;
		} else if (inPanel == 0) {

			MirrorReflection.temporaryDisable = false;

			previewCamera.gameObject.SetActive(false);
			// Opening the list stamps poppedUpTime, which arms the centring in safeUpdate 0.1 s
			// later.
			poppedUpTime = Time.time;
		}
		
		// Every panel except the chosen one is deactivated.
		for (int i = 0; i < panels.Length; ++i) {
			panels[i].SetActive (i == inPanel);
		}
	}

	public void setCar(int inVal)
	{
		// The previous race's triggers are switched off before another race is cached.
		if (cachedHandler != null) {
			cachedHandler.setTriggers(false, false);
		}
		cachedHandler = LevelManager.raceForLevel(inVal, false);
		gotoPanel(1);
	}

	public void startRace(RaceHandler inHandler)
	{
		// Triggers of other races are hidden first. A locked race only plays the ouch clip, while
		// an unlocked one closes the menu, unfreezes the car and starts the race.
		RaceManager.hideOtherTriggers();
		
		if (inHandler != null) {
			if (LevelManager.isLevelUnlocked(inHandler)) {
				popDown (false);
				pauseCar(false);
				StateManager.controlSelectClosed();
				RaceManager.startRace(inHandler);
			} else {
				SoundHandler.playClip(SoundHandler.Sounds.ouch);
			}
		} else {
			Debug.LogError ("Landenex_Select.startRace() Null Handler");
		}
	}

	bool updateStars;
	int starIndex;
	
	
	// update on its own
	void FixedUpdate()
	{
		// Spreads the star refresh over physics steps, one star per step. starIndex encodes
		// level*4+star, so index 9 is level 2, star 1, and 12 buttons take 48 steps before the
		// refresh stops.
		if (updateStars && state == stateType.state_up && initialSpacer.allButtons.Count>0) {
			int levelNum = starIndex /4;
			int starNum = starIndex % 4;
			
			bool val = false;
			RaceHandler rh = LevelManager.raceForLevel(levelNum, false);
			if (rh != null) {
				switch (starNum) {
				case 0:
					val = rh.getStar(0);
					break;
				case 1:
					val = rh.getStar(1);
					break;
				case 2:
					val = rh.getStar(2);
					break;
				case 3:
					val = rh.getStar(3);
					break;
				}
			}

			initialSpacer.allclickies [levelNum].onStars [starNum].SetActive (val);
			initialSpacer.allclickies [levelNum].offStars [starNum].SetActive (!val);
			starIndex++;
			if (starIndex == initialSpacer.allButtons.Count * 4) {
				updateStars = false;
				starIndex = 0;
			}
		}
	}

	public override void safePoppingUp ()
	{
		FrameTicker.fullUpdateFrames = 25;
		base.safePoppingUp ();
	}

	// Use this for initialization
	public override void safeStart() 
	{
	}

	int wrapWaypoint(int inPoint)
	{
		// Wraps into the range 0 to highestWaypointIndex-1: with 20, index 20 becomes 0 and -1
		// becomes 19, because C# % keeps the sign of the dividend.
		int output = inPoint% cachedHandler.highestWaypointIndex;
		
		if (output < 0) {
			output+=cachedHandler.highestWaypointIndex;
		}
		
		return output;
	}
	
	// Update is called once per frame
	public override void safeUpdate () 
	{
		// One-shot centring 0.1 s after panel 0 opens; clearing poppedUpTime keeps it from
		// repeating.
		if (poppedUpTime != 0 && Time.time > poppedUpTime + 0.1f && _currentPanel == 0) {
			poppedUpTime = 0;

			var curr = 0;

			if (cachedHandler != null) {
				curr = cachedHandler.raceNumber;
			}

			RaceHandler farthestRace = null;

			// The first level's race is taken regardless of lock state; a later race replaces it
			// only if it is unlocked and has a higher raceNumber.
			for (int i = 0; i < LevelManager.maxLevels; ++i) {
				var rh = LevelManager.raceForLevel(i, false);
				if (farthestRace == null || (rh != null && rh.raceNumber > farthestRace.raceNumber && LevelManager.isLevelUnlocked(rh))) {
					farthestRace = rh;
				}
			}

			Debug.Log ("Centering " + farthestRace + " | " + cachedHandler);

			// A previously selected race other than race 0 takes priority over the farthest
			// unlocked race.
			if (cachedHandler != null && cachedHandler.raceNumber != 0) {
				farthestRace = cachedHandler;
			}

			if (farthestRace != null && curr >= 0 && curr <= initialSpacer.allButtons.Count) {
				// Buttons are indexed by raceNumber, so race N centres on button N.
				centerer.CenterOn( initialSpacer.allButtons[farthestRace.raceNumber].transform);
			}
		}

		FrameTicker.fullUpdateFrames = 25;
		// The flight runs only on panel 1, after gotoPanel has set the preview target, and only
		// while a race is cached.
		if (previewCamera.gameObject.activeSelf && previewCameraLerpPosition != Vector3.zero && cachedHandler != null) {

			// CLOSEST WAYPOINT
			if (previewCameraTarget == -1) {
				// On the first frame the flight aims at waypoint index 1 and takes the closest
				// matching waypoint.
				WasMinusOne = true;
				previewCameraTarget = 1;
				cachedWaypoint = cachedHandler.getClosestWaypoint(previewCamera.transform.position, previewCameraTarget, 0, RaceWaypoint.WaypointLocation.loc_either);
				startPos = previewCamera.transform.position;
			}

			// With no waypoint found, the target resets to -1 so the next frame retries; this
			// frame steers toward the world origin.
			if (cachedWaypoint == null) {
				Debug.Log ("NO WAYPOINT " + previewCameraTarget + " prec " + previewCamera);
				previewCameraTarget = -1;
			}

			WasMinusOne = false;

			Vector3 targetPosition = Vector3.zero;
			if (cachedWaypoint != null)
				targetPosition = cachedWaypoint.transform.position;

			// DISTANCES
			float targetSqrDistance = (previewCamera.transform.position - targetPosition).sqrMagnitude;

			// A fresh lookup from the camera's current position; coming near either this waypoint
			// or the cached one advances the target.
			RaceWaypoint secondWaypoint = cachedHandler.getClosestWaypoint(previewCamera.transform.position, previewCameraTarget, 0, RaceWaypoint.WaypointLocation.loc_either);
			var secondNearest = secondWaypoint != null ? secondWaypoint.transform.position : targetPosition;

			float secondSqrDistance = (previewCamera.transform.position - secondNearest).sqrMagnitude;

			// LERP ROTATION TO TARGET
			targetPosition += (Vector3.up*xpreviewCameraHeight);

			Transform t = previewCamera.transform;
			Quaternion oldRotation = t.rotation;
			t.LookAt(targetPosition);
			Quaternion lookRotation = t.rotation;
			
			// Lerping by deltaTime turns the camera only a small share of the way each frame,
			// about 1.7% at 60 fps, so turns stay gradual.
			previewCamera.transform.rotation = Quaternion.Lerp(oldRotation, lookRotation, Time.deltaTime);

			// MOVE FORWARD
			previewCamera.transform.position += previewCamera.transform.forward * Time.deltaTime * xpreviewCameraSpeed;

			// NEXT WAYPOINT
			if (targetSqrDistance < 50 || secondSqrDistance < 50) {
				previewCameraTarget = wrapWaypoint(previewCameraTarget+1);
				startPos = previewCamera.transform.position;
				cachedWaypoint = cachedHandler.getClosestWaypoint(previewCamera.transform.position, previewCameraTarget, 0, RaceWaypoint.WaypointLocation.loc_either);
			}
		}


		// With GameManager.rapidTesting set, the tutorial is skipped once, 2 s after pop-up.
		if (!appliedRapidTesting && Time.time > popupTime + 2) {
			if (GameManager.rapidTesting == true) {
				appliedRapidTesting = true;
				buttonPressed("btn_notutorial");
			}
		}
	}

	RaceWaypoint cachedWaypoint;
	bool WasMinusOne;

	public override void popUp ()
	{
		self = this;

		// Each pop-up restarts the staggered star refresh from the first star.
		updateStars = true;
		starIndex = 0;

		previewCamera.gameObject.SetActive (false);
		previewCameraLerpPosition = Vector3.zero;
        previewCameraTarget = -1;
		MirrorReflection.temporaryDisable = false;

		popupTime = Time.time;
		poppedUpTime = 0;

		// On the first race the menu opens on the tutorial panel instead of the list.
		if (RaceManager.isFirstRace) {
			gotoPanel(2);
		} else {
			gotoPanel(0);
		}
		
		pauseCar(true);

		// Existing buttons get their stars hidden so FixedUpdate can reveal them again; without
		// any buttons, the spacer is force-started.
		if (initialSpacer!=null && initialSpacer.allclickies != null && initialSpacer.allclickies.Count > 0) {
			for (int i = 0; i < initialSpacer.allclickies.Count; ++ i) {
				initialSpacer.allclickies[i].hideStars();
			}
		} else {
			initialSpacer.forceStart(); 
		}

		base.popUp ();
	}
	
	public override void didPopUp ()
	{
		// Re-stamping poppedUpTime re-arms the list centring, which fires only if panel 0 is
		// showing.
		poppedUpTime = Time.time;
		base.didPopUp ();
	}
	
	public override void popDown (bool forced = false)
	{
		base.popDown (forced);

		// Closing the menu switches off the cached race's triggers.
		if (cachedHandler != null) {
			cachedHandler.setTriggers(false, false);
		}
	}
	
	public override void didPopDown (bool forced = false)
	{
		base.didPopDown (forced);
	}
	
	public void pauseCar(bool inVal = false)
	{
		if (Motorcycle_Controller.playerCar != null) {
			// true freezes every position and rotation axis, and false sets None, clearing any
			// constraints the rigidbody had before.
			Motorcycle_Controller.playerCar.GetComponent<Rigidbody>().constraints = (inVal)?(
				RigidbodyConstraints.FreezePositionX |
				RigidbodyConstraints.FreezePositionZ |
				RigidbodyConstraints.FreezePositionY |
				RigidbodyConstraints.FreezeRotationX |
				RigidbodyConstraints.FreezeRotationY |
				RigidbodyConstraints.FreezeRotationZ
					):RigidbodyConstraints.None;
		}
	}
	
	public override void buttonPressed (string inString)
	{
		if (inString == "btn_levels") {
			gotoPanel(0);
		}
		
		if (inString == "btn_options") {
			Landenex_Settings.show();
		}
		
		if (inString == "btn_notutorial") {	
			RaceManager.isFirstRace = false;
			gotoPanel(0);
		}
		
		if (inString == "btn_tutorial_panel") {
			gotoPanel(2);
		}
		
		// Starts cachedHandler, which is the level-0 race when reached from the tutorial panel.
		if (inString == "btn_tutorial") {	
			RaceManager.isFirstRace = true;
			RaceManager.clearTutorial();
			
			startRace(cachedHandler);
		}
		
		if (inString == "btn_back") {
			
			// Back returns from the detail view to the list; from any other panel it opens the
			// purchase screen.
			if (_currentPanel == 1) {
				gotoPanel(0);
			} else {
				Landenex_Purchase.show();
			}
		}
		
		if (inString == "btn_freeplay") {
			popDown(false);
			pauseCar(false);
			Screen_Manager.Instance.ShowHud(false, true);
			
			// Free play closes the menu, unfreezes the car, shows the HUD with the flags (false,
			// true) and spawns vehicles for testing.
			VehicleManager.testSpawn();
		}
		
		if (inString == "btn_play") {
			startRace(cachedHandler);
		}
		
		if (inString == "btn_new") {
			popDown(false);
			pauseCar(false);
			// A new game closes the menu and unfreezes the car, showing the HUD with the flags
			// (true, true).
			Screen_Manager.Instance.ShowHud(true, true);
		}			
	}
}
