// The races' part of the scenes: the race select, intro and results menus, the driving HUD, the races of the
// level (start grid, waypoints, lap triggers) and what a vehicle needs to be driven in them.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes {
	// A loop of 8 waypoints, turning right from the start, that a car at full speed drives in about 9 s.
	const int RaceWaypoints = 8;
	/// <summary>
	/// The waypoints' centre line is a circle of this radius about the point (0, 0, -40) in the
	/// race's local space, so it passes through the race's own origin, where the start grid sits.
	/// </summary>
	const float RaceRadius = 40f;
	/// <summary>
	/// How far the left and right waypoints sit from the centre line: 4 units outside and 4 units
	/// inside the circle, giving radii of 44 and 36.
	/// </summary>
	const float RaceLaneWidth = 4f;

	/// <summary>
	/// Each builder fills its own menu or prefab. BuildHud finds "GameManager" by name for
	/// btn_levelend, so that object has to exist before this runs.
	/// </summary>
	static partial void BootRace(GameObject root, Rooter rooter, GameObject menus) {
		BuildSelect(menus);
		BuildMissionStart(menus);
		BuildEval(menus);
		BuildHud(rooter.MobileHUD_Prefab);
		BuildConfirmLevelEnd(rooter.ConfirmLevelEnd_Prefab);
	}

	// Panel 0 lists the races (the spacer copies the first button for each), panel 1 shows one, panel 2 offers the tutorial.
	static void BuildSelect(GameObject menus) {
		// Panels, the centerer, the preview camera and the stars label all hang off this menu's
		// own object.
		Landenex_Select select = Menu<Landenex_Select>(menus, "landenex_select");
		GameObject m = select.gameObject;
		select.centerer = m.AddComponent<UICenterOnChild>();
		select.previewCamera = Obj("preview_camera", m).AddComponent<Camera>();
		select.panboth_noslabel = Label(m, "txt_stars");
		GameObject levels = Obj("panel_levels", m), race = Obj("panel_race", m, false), tutorial = Obj("panel_tutorial", m, false);
		select.panels = new[] { levels, race, tutorial };
		Button(levels, "btn_back");
		Button(levels, "btn_freeplay");
		Button(levels, "btn_options");
		Button(levels, "btn_tutorial_panel");

		select.initialSpacer = Obj("grid", levels).AddComponent<ButtonSpacer>();
		// Holds one texture per race, named level_0 up to level_(maxLevels - 1), so race r's
		// button can show texture r.
		select.initialSpacer.levelTextures = new Texture[LevelManager.maxLevels];
		for (int i = 0; i < LevelManager.maxLevels; i++) {
			select.initialSpacer.levelTextures[i] = new Texture { name = "level_" + i };
		}
		// Clicks on this template go to the select menu itself, and useString is turned off for
		// it. It also gets a ClickyUnlocky marked as a level button, which carries its label,
		// texture, sub object and star lists.
		LandenexButton first = Button(select.initialSpacer.gameObject, "vs0");
		first.gameObject.AddComponent<UISprite>();
		first.targetObject = m;
		first.useString = false;
		ClickyUnlocky clicky = first.gameObject.AddComponent<ClickyUnlocky>();
		clicky.isLevelButton = true;
		clicky.levelText = Label(first.gameObject, "txt_level");
		clicky.switchableTexture = Obj("level_texture", first.gameObject).AddComponent<UITexture>();
		clicky.subObject = Obj("sub", first.gameObject);
		clicky.icons = new List<GameObject>();
		clicky.onStars = new List<GameObject>();
		clicky.offStars = new List<GameObject>();
		// Four star pairs, numbered from 1 (star_on_1 to star_on_4). That is the same count as the
		// race panel's star arrays and the Sprites sets.
		for (int i = 1; i <= 4; i++) {
			clicky.onStars.Add(Obj("star_on_" + i, first.gameObject));
			clicky.offStars.Add(Obj("star_off_" + i, first.gameObject));
		}
		select.initialSpacer.initialButton = clicky;

		select.pan1_title = Label(race, "txt_title");
		select.pan1_bonustext = Label(race, "txt_bonus");
		select.pan1_preview = Obj("preview", race).AddComponent<UITexture>();
		select.pan1_stars_enabled = new UISprite[4];
		select.pan1_stars_disabled = new UISprite[4];
		for (int i = 0; i < 4; i++) {
			select.pan1_stars_enabled[i] = Obj("star_on_" + (i + 1), race).AddComponent<UISprite>();
			select.pan1_stars_disabled[i] = Obj("star_off_" + (i + 1), race).AddComponent<UISprite>();
		}
		// The field holds the UISprite on btn_play, not the button component, so the panel can
		// change how the play button looks.
		select.pan1_button_race = Button(race, "btn_play").gameObject.AddComponent<UISprite>();
		Button(race, "btn_back");
		Button(race, "btn_levels");
		Button(tutorial, "btn_tutorial");
		Button(tutorial, "btn_notutorial");
	}

	// The intro: title, typed description, the walkie-talkie that slides in and the blinking line.
	static void BuildMissionStart(GameObject menus) {
		Landenex_MissionStart intro = Menu<Landenex_MissionStart>(menus, "landenex_missionstart");
		GameObject m = intro.gameObject;
		intro.titleLabel = Label(m, "txt_title");
		intro.descriptionLabel = Label(m, "txt_description");
		intro.walkie_start = Obj("walkie_start", m).AddComponent<UIWidget>();
		intro.walkie_end = Obj("walkie_end", m).AddComponent<UIWidget>();
		intro.walkie_ingame = Obj("walkie", m).AddComponent<UIWidget>();
		intro.blinkText = Label(m, "txt_blink", "Get ready!").gameObject;
	}

	// The results: the placing (one image for each place), this run's stars and those of all runs, retry and close.
	static void BuildEval(GameObject menus) {
		Landenex_Eval eval = Menu<Landenex_Eval>(menus, "landenex_eval");
		GameObject m = eval.gameObject;
		// The results menu gets its own panel and an audio source loaded with the star sound.
		m.AddComponent<UIPanel>();
		m.AddComponent<AudioSource>().clip = Clip("snd_star");
		GameObject race = Obj("panel_race", m), tutorial = Obj("panel_tutorial", m, false);
		eval.panels = new[] { race, tutorial };
		Label(tutorial, "txt_tutorial_done", "Tutorial complete!");
		// One placing image per possible competitor. Each is named with
		// RaceManager.stringFromPosition, starting from position 0, so the names follow whatever
		// that method returns.
		eval.img_eval_sources = new GameObject[RaceManager.MAX_COMPETITORS];
		for (int i = 0; i < eval.img_eval_sources.Length; i++) {
			eval.img_eval_sources[i] = Obj("img_" + RaceManager.stringFromPosition(i), race);
		}
		eval.img_eval_start = Obj("img_start", m);
		eval.img_eval_end = Obj("img_end", m);
		eval.starSpritesOn = Sprites(race, "star_run_on_");
		eval.starSpritesOff = Sprites(race, "star_run_off_");
		eval.alltimeOn = Sprites(race, "star_all_on_");
		eval.alltimeOff = Sprites(race, "star_all_off_");
		// The order is retry, then close, and index 0 or 1 in eval.buttons means those buttons.
		eval.buttons = new[] { Button(m, "btn_eval_retry").gameObject, Button(m, "btn_eval_close").gameObject };
	}

	/// <summary>
	/// Makes four children named name1 to name4, each with a UISprite. It returns the GameObjects,
	/// which the results menu switches on and off, not the sprites.
	/// </summary>
	static GameObject[] Sprites(GameObject parent, string name) {
		var sprites = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			sprites[i] = Obj(name + (i + 1), parent);
			sprites[i].AddComponent<UISprite>();
		}
		return sprites;
	}

	// The driving HUD: the buttons (mobileHUD_handler), the NOS ring, the lines, lap and place of the Instructor, the
	// screen overlays, and the pause objects with the steering choice.
	static void BuildHud(GameObject hud) {
		// Collects the buttons that only matter with touch steering. At the end they are handed to
		// the Instructor as touchOnlyObjects.
		var touchOnly = new List<GameObject>();
		foreach (mobileHUD_handler.hudButtons b in new[] { mobileHUD_handler.hudButtons.forward, mobileHUD_handler.hudButtons.backward,
			mobileHUD_handler.hudButtons.left, mobileHUD_handler.hudButtons.right, mobileHUD_handler.hudButtons.handbrake,
			mobileHUD_handler.hudButtons.handbrake_tilt, mobileHUD_handler.hudButtons.reset, mobileHUD_handler.hudButtons.camera,
			mobileHUD_handler.hudButtons.speedometer, mobileHUD_handler.hudButtons.exit, mobileHUD_handler.hudButtons.changecontrols,
			mobileHUD_handler.hudButtons.nos, mobileHUD_handler.hudButtons.retry }) {
			GameObject go = Obj(b.ToString(), hud);
			go.AddComponent<BoxCollider>();
			go.AddComponent<mobileHUD_handler>().curButton = b;
			// The range test uses the enum's declared values: whatever lies numerically from
			// backward to handbrake counts as touch-only, plus nos. If the enum is reordered, this
			// set changes.
			if (b >= mobileHUD_handler.hudButtons.backward && b <= mobileHUD_handler.hudButtons.handbrake || b == mobileHUD_handler.hudButtons.nos) {
				touchOnly.Add(go);
			}
			// Only the speedometer gets a label, for the speed text.
			if (b == mobileHUD_handler.hudButtons.speedometer) {
				go.AddComponent<UILabel>();
			}
		}
		// Larger second copies of nos and backward, named nos_large and backward_large, with
		// largeButton set. They are not added to touchOnly.
		foreach (mobileHUD_handler.hudButtons b in new[] { mobileHUD_handler.hudButtons.nos, mobileHUD_handler.hudButtons.backward }) {
			GameObject go = Obj(b + "_large", hud);
			go.AddComponent<BoxCollider>();
			mobileHUD_handler large = go.AddComponent<mobileHUD_handler>();
			large.curButton = b;
			large.largeButton = true;
		}
		Button(hud, "global_select");
		// The level-end button sends to the GameManager, which opens the confirm dialog built by
		// BuildConfirmLevelEnd.
		Button(hud, "btn_levelend").targetObject = GameObject.Find("GameManager");
		NosButton nos = Obj("btn_nos", hud).AddComponent<NosButton>();
		nos.gameObject.AddComponent<BoxCollider>();
		nos.ringSprite = Obj("nos_ring", nos.gameObject).AddComponent<UISprite>();
		nos.numberSprite = Obj("nos_number", nos.gameObject).AddComponent<UISprite>();
		// Four ring and four number sprite names, indices 0 to 3, that the NOS button picks from.
		nos.ringStrings = new[] { "ring_0", "ring_1", "ring_2", "ring_3" };
		nos.numberStrings = new[] { "nos_0", "nos_1", "nos_2", "nos_3" };
		// One full-screen texture per OverlayType value, named overlay_ followed by the value's
		// name.
		foreach (OverlayHandler.OverlayType t in System.Enum.GetValues(typeof(OverlayHandler.OverlayType))) {
			GameObject go = Obj("overlay_" + t, hud);
			go.AddComponent<UITexture>();
			go.AddComponent<OverlayHandler>().myType = t;
		}

		// Created with the false flag and only turned on at the end by lines.SetActive(true). So
		// Unity's Awake and OnEnable of the Instructor run after every field below is set.
		GameObject lines = Obj("instructor", hud, false);
		Instructor instructor = lines.AddComponent<Instructor>();
		instructor.fips = Label(lines, "txt_fips");
		instructor.line1 = Label(lines, "txt_line1");
		instructor.line2 = Label(lines, "txt_line2");
		instructor.line3 = Label(lines, "txt_line3");
		instructor.distanceLabel = Label(lines, "txt_distance");
		instructor.NOSLabel = Label(lines, "txt_nos");
		instructor.lapLabel = Label(lines, "txt_lap");
		instructor.posLabel = Label(lines, "txt_pos");
		instructor.driftLabel = Label(lines, "txt_drift");
		instructor.driftBG = Obj("drift_bg", lines).AddComponent<UISprite>();
		instructor.fuelSpriteBG = Obj("fuel", lines).AddComponent<UISprite>();
		instructor.fuelSpriteReal = Obj("fuel_real", instructor.fuelSpriteBG.gameObject).AddComponent<UISprite>();
		instructor.fuelSpriteBack = Obj("fuel_back", instructor.fuelSpriteBG.gameObject).AddComponent<UISprite>();
		instructor.boostText = Label(lines, "txt_boost_tilt", "Tap to boost!").gameObject;
		instructor.boostText_Touch = Label(lines, "txt_boost_touch", "Press NOS to boost!").gameObject;
		instructor.boostText2 = Label(lines, "txt_boost2_tilt", "Tap again for a double boost!").gameObject;
		instructor.boostText2_Touch = Label(lines, "txt_boost2_touch", "Press NOS again for a double boost!").gameObject;
		instructor.driftText = Label(lines, "txt_drift_tilt", "Hold the brake to drift!").gameObject;
		instructor.driftText_Touch = Label(lines, "txt_drift_touch", "Hold the brake to drift!").gameObject;
		instructor.driftText2 = Label(lines, "txt_drift2_tilt", "Hold the brake longer!").gameObject;
		instructor.driftText2_Touch = Label(lines, "txt_drift2_touch", "Hold the brake longer!").gameObject;
		// All eight boost and drift hints start hidden; they are shown one at a time.
		foreach (GameObject hint in new[] { instructor.boostText, instructor.boostText_Touch, instructor.boostText2, instructor.boostText2_Touch,
			instructor.driftText, instructor.driftText_Touch, instructor.driftText2, instructor.driftText2_Touch }) {
			hint.SetActive(false);
		}
		// One marker per competitor. Each marker object carries both a UIFollowTarget (the anchor)
		// and a UISprite, so index i in both arrays is the same object.
		instructor.markerSprites = new UISprite[RaceManager.MAX_COMPETITORS];
		instructor.anchorSprites = new UIFollowTarget[RaceManager.MAX_COMPETITORS];
		for (int i = 0; i < RaceManager.MAX_COMPETITORS; i++) {
			instructor.anchorSprites[i] = Obj("marker_" + i, lines).AddComponent<UIFollowTarget>();
			instructor.markerSprites[i] = instructor.anchorSprites[i].gameObject.AddComponent<UISprite>();
		}
		// Nine car buttons, car_button_0 to car_button_8, copied into the nine separate carButton
		// fields.
		GameObject[] cars = new GameObject[9];
		for (int i = 0; i < cars.Length; i++) {
			cars[i] = Obj("car_button_" + i, lines, false);
		}
		instructor.carButton0 = cars[0]; instructor.carButton1 = cars[1]; instructor.carButton2 = cars[2];
		instructor.carButton3 = cars[3]; instructor.carButton4 = cars[4]; instructor.carButton5 = cars[5];
		instructor.carButton6 = cars[6]; instructor.carButton7 = cars[7]; instructor.carButton8 = cars[8];
		GameObject pause = Obj("pause", hud, false);
		Label(pause, "txt_paused", "Paused");
		// Two pause buttons: btn_tilt switches to accelerometer steering (true) and btn_touch
		// switches to touch steering (false).
		foreach (bool tilt in new[] { true, false }) {
			GameObject go = Obj(tilt ? "btn_tilt" : "btn_touch", pause);
			go.AddComponent<BoxCollider>();
			go.AddComponent<UISprite>();
			go.AddComponent<SetAccelerometer>().setAccelerometer = tilt;
		}
		// Only the pause object is listed as something the Instructor hides.
		instructor.hideyStuff = new[] { pause };
		instructor.touchOnlyObjects = touchOnly.ToArray();
		lines.SetActive(true);
	}

	// Asks whether to leave the level: each button sends its methods to the GameManager; both close the dialog and the
	// return button's state (StateManager's) that btn_levelend opened, and "yes" leaves as the HUD's exit does (a race or
	// mission is cancelled to its results, free roam goes to the race select).
	static void BuildConfirmLevelEnd(GameObject confirm) {
		Label(confirm, "txt_confirm", "Leave the level?");
		// The first string of each row names the button. The rest are GameManager methods added to
		// its onClick in the order given. "no" has the same row as "yes" without GotoLevelSelect,
		// so it only closes the dialog.
		foreach (string[] b in new[] { new[] { "btn_confirm_yes", "hideLastPrefab", "returnButtonClosed", "GotoLevelSelect" }, new[] { "btn_confirm_no", "hideLastPrefab", "returnButtonClosed" } }) {
			GameObject go = Obj(b[0], confirm);
			go.AddComponent<BoxCollider>();
			Click_Handler click = go.AddComponent<Click_Handler>();
			for (int i = 1; i < b.Length; i++) {
				click.onClick.Add(new EventDelegate { methodName = b[i] });
			}
		}
	}

	// The races of the level: each a loop of waypoints around its own centre, the lap triggers at them and a start grid.
	static partial void LevelRace(VehicleManager cars) {
		// Every race in the level draws on one shared RaceManager and one shared LevelManager.
		Obj("RaceManager").AddComponent<RaceManager>();
		Obj("LevelManager").AddComponent<LevelManager>();
		// Every available vehicle, including the one the player drives, is also listed as an
		// opponent.
		cars.opponentVehicles.AddRange(cars.availableVehicles);
		GameObject road = Obj("road");
		road.tag = "Road";
		// One box collider stands in for the whole road. Every available vehicle's wheels start
		// grounded on it; the ground command can clear that later.
		Collider ground = road.AddComponent<BoxCollider>();
		foreach (Motorcycle_Controller car in cars.availableVehicles) {
			foreach (EVP.Wheel wheel in car.GetComponent<EVP.VehicleController>().wheels) {
				wheel.wheelCollider.grounded = true;
				wheel.wheelCollider.groundCollider = ground;
			}
		}
		// Index 0 is the dash view and index 1 is the follow view.
		CameraSwitch cameras = GameObject.Find("Main Camera").AddComponent<CameraSwitch>();
		cameras.targetTransforms.Add(Obj("camera_dash").transform);
		cameras.targetTransforms.Add(Obj("camera_follow").transform);
		// The car HUD prefab has five weapon and pickup icons, all created with the false flag.
		cars.CarHudPrefab = Engine.NewPrefab("car_hud");
		CarHud carHud = cars.CarHudPrefab.AddComponent<CarHud>();
		carHud.icon_missile = Obj("icon_missile", cars.CarHudPrefab, false);
		carHud.icon_cannon = Obj("icon_cannon", cars.CarHudPrefab, false);
		carHud.icon_stopsign = Obj("icon_stopsign", cars.CarHudPrefab, false);
		carHud.icon_oilslick = Obj("icon_oilslick", cars.CarHudPrefab, false);
		carHud.icon_boost = Obj("icon_boost", cars.CarHudPrefab, false);
		cars.WheelTrailPrefab = Engine.NewPrefab("wheel_trail");
		cars.WindTrailPrefab = Engine.NewPrefab("wind_trail");
		cars.BoostTrailPrefab = Engine.NewPrefab("boost_trail");
		// The boost trail has three trail renderers from inner to outer, plus a particle system
		// and a lens flare on the prefab itself.
		BoostTrail boost = cars.BoostTrailPrefab.AddComponent<BoostTrail>();
		boost.innerRender = Trail(cars.BoostTrailPrefab, "trail_inner");
		boost.midRender = Trail(cars.BoostTrailPrefab, "trail_mid");
		boost.outerRender = Trail(cars.BoostTrailPrefab, "trail_outer");
		boost.particles = cars.BoostTrailPrefab.AddComponent<ParticleSystem>();
		boost.innerFlare = cars.BoostTrailPrefab.AddComponent<LensFlare>();
		// The layouts' parts: a selector for each of the first two layouts, the objects that the device check shows on Hi
		// and Med quality, and each race's own bits.
		RaceSelectorManager layouts = GameObject.Find("RaceSelectorManager").GetComponent<RaceSelectorManager>();
		layouts.dynStuff = Obj("dyn_stuff", layouts.gameObject);
		// Two selectors: layout_0 has only lev0 set and layout_1 has only lev1 set. lev2 to lev5
		// are false on both.
		for (int l = 0; l < 2; l++) {
			RaceSelector selector = Obj("layout_" + l, layouts.gameObject).AddComponent<RaceSelector>();
			selector.lev0 = l == 0;
			selector.lev1 = l == 1;
			selector.lev2 = selector.lev3 = selector.lev4 = selector.lev5 = false;
			layouts.selectors.Add(selector);
		}
		GameObject bits = Obj("level_bits");
		for (int r = 0; r < LevelManager.maxLevels; r++) {
			GameObject go = Obj("race_" + r);
			// Races sit 500 units apart along x at z = 1000, so their radius-40 loops never
			// overlap. For example, race 2's origin is at (1000, 0, 1000).
			go.transform.position = new Vector3(r * 500f, 0f, 1000f);
			RaceHandler race = go.AddComponent<RaceHandler>();
			race.raceNumber = r;
			race.levelBits = Obj("bits_" + r, bits);
			race.myName = "circuit" + r;
			race.raceTitle = "Circuit " + (r + 1);
			race.raceDescription = "Three laps round the block.";
			// Bonus types cycle through the enum's first five values, so race 5 gets the same type
			// as race 0.
			race.myBonusType = (RaceHandler.BONUSTYPE)(r % 5);
			race.introPostarget = Obj("intro_cam", go);
			race.previewPosTarget = Obj("preview_cam", go);
			GameObject triggers = Obj("sub_triggers", go, false);
			// The loop runs to RaceWaypoints inclusive, making nine waypoint sets. The ninth, at
			// angle 2π, lands back on the first and closes the loop.
			for (int i = 0; i <= RaceWaypoints; i++) {
				float a = i * 2f * Mathf.PI / RaceWaypoints;
				// For example, i = 0 is at (0, 0, 0), i = 2 at (40, 0, -40) and i = 4 at (0, 0,
				// -80). Between i = 0 and i = 2 the line heads +x, then -z.
				Vector3 at = new Vector3(Mathf.Sin(a) * RaceRadius, 0f, (Mathf.Cos(a) - 1f) * RaceRadius);
				// Left (outside of the loop), centre and right, as RaceWaypoint's locations name them.
				for (int l = 0; l < 3; l++) {
					RaceWaypoint point = Obj("waypoint_" + i + "_" + l, go).AddComponent<RaceWaypoint>();
					// (sin a, 0, cos a) points away from the loop's centre. With factor (1 - l)
					// the offsets are +4, 0 and -4, so at i = 0 the three points are (0, 0, 4),
					// (0, 0, 0) and (0, 0, -4).
					point.transform.localPosition = at + new Vector3(Mathf.Sin(a), 0f, Mathf.Cos(a)) * (1 - l) * RaceLaneWidth;
					point.m_Index = i;
					// The cast maps l = 0, 1 and 2 onto the enum's values in that order.
					point.m_Location = (RaceWaypoint.WaypointLocation)l;
					point.myParent = race;
				}
				// Lap triggers sit only on the eight distinct centre points, indices 0 to 7. Their
				// parent, sub_triggers, was made with the false flag.
				if (i < RaceWaypoints) {
					RaceWaypointTrigger trigger = Obj("x_race_" + i, triggers).AddComponent<RaceWaypointTrigger>();
					trigger.myIndex = i;
					trigger.transform.localPosition = at;
					trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
				}
			}
			race.startPositions = new GameObject[RaceManager.MAX_COMPETITORS];
			for (int i = 0; i < race.startPositions.Length; i++) {
				race.startPositions[i] = Obj("start_" + i, go);
				// The grid is two abreast, 4 units apart across z, in rows 6 units back along -x.
				// Slot 0 is at (0, 0, -2), slot 1 at (0, 0, 2), slot 2 at (-6, 0, -2) and slot 3
				// at (-6, 0, 2).
				race.startPositions[i].transform.localPosition = new Vector3(-6f * (i / 2), 0f, i % 2 * 4f - 2f);
				// A yaw of 90 degrees faces +x, the direction the loop leaves the start.
				race.startPositions[i].transform.localEulerAngles = new Vector3(0f, 90f, 0f);
			}
		}
	}

	static TrailRenderer Trail(GameObject parent, string name) {
		TrailRenderer trail = Obj(name, parent).AddComponent<TrailRenderer>();
		// Each call makes a new Material from the "trail" shader, so the three trails never share
		// one.
		trail.sharedMaterial = new Material(Shader.Find("trail"));
		return trail;
	}

	// Driving: the player's input (CarMain) with the camera's targets, the steering wheel, the wheels' meshes and the
	// boost trails' places.
	static partial void VehicleRace(GameObject car, Motorcycle_Controller controller) {
		// The dash and follow targets are the car's own anchor points for the camera views.
		CarMain main = car.AddComponent<CarMain>();
		main.dashTarget = Obj("dash_target", car).transform;
		main.followTarget = Obj("follow_target", car).transform;
		// The steering wheel object gets a MeshRenderer, and its transform is handed to
		// VehicleVisuals.
		car.AddComponent<EVP.VehicleVisuals>().steeringWheel = Obj("steering_wheel", car).AddComponent<MeshRenderer>().transform;
		// This relies on the VehicleController's wheels already being filled in; each wheel's
		// transform gets a MeshRenderer for its mesh.
		foreach (EVP.Wheel wheel in car.GetComponent<EVP.VehicleController>().wheels) {
			wheel.wheelTransform.gameObject.AddComponent<MeshRenderer>();
		}
		// Left and right anchors where the controller places the boost trails.
		controller.trailLeft = Obj("trail_left", car);
		controller.trailRight = Obj("trail_right", car);
	}
}
