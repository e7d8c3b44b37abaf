// The scenes of the game, built in code: the objects that the engine would load from the scene files, with only
// the components and fields that the game's code reads. The first scene holds the persistent UI; "scene_TheCrazy"
// is the level. Art is blank: empty textures, clips and meshes named as the game names them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// Registers the two scene builders by name, then the prefabs the game loads by name; the
	/// builders are only handed over here, not run.
	/// </summary>
	public static void Register() {
		Engine.RegisterScene("scene_Main", BuildBoot);
		Engine.RegisterScene("scene_TheCrazy", BuildLevel);
		// Of these eight prefabs only the two whose names begin with "puff" get a Puff component;
		// the cone, mine and four weapon prefabs stay bare objects.
		foreach (string name in new[] { "puff_source", "puff_source_red", "cone_source", "mine_source",
			"weapon_missile", "weapon_cannon", "weapon_stopsign", "weapon_oilslick" }) {
			GameObject prefab = Engine.NewPrefab(name);
			if (name.StartsWith("puff")) {
				prefab.AddComponent<Puff>();
			}
			Engine.RegisterResource(name, prefab);
		}
		// i runs 0 to 4 inclusive: five packages, each registered twice, for example as
		// "package_3_new" and "package_3_collected", ten resources in all.
		for (int i = 0; i <= 4; i++) {
			Engine.RegisterResource("package_" + i + "_new", Engine.NewPrefab("package_" + i + "_new"));
			Engine.RegisterResource("package_" + i + "_collected", Engine.NewPrefab("package_" + i + "_collected"));
		}
		// A partial method, like the Boot, Level and VehicleRace hooks declared below: its body is
		// given by another part of this partial class.
		PrefabsFreeRoam();
	}

	// The vehicles of the garage: name, unlock rule, the value it needs, and the garage's speed, acceleration and
	// traction bars.
	static readonly object[][] vehicles = {
		new object[] { "Car_Starter", Motorcycle_Controller.UNLOCKTYPE.FREE, 0, 0.4f, 0.5f, 0.6f },
		new object[] { "Car_Cruiser", Motorcycle_Controller.UNLOCKTYPE.DISTANCE, 10000, 0.6f, 0.4f, 0.5f },
		new object[] { "Car_Courier", Motorcycle_Controller.UNLOCKTYPE.NOS, 5, 0.5f, 0.6f, 0.5f },
		new object[] { "Car_Bluebird", Motorcycle_Controller.UNLOCKTYPE.NOSBLUE, 3, 0.7f, 0.5f, 0.4f },
		new object[] { "Car_Greenback", Motorcycle_Controller.UNLOCKTYPE.NOSGREEN, 3, 0.5f, 0.7f, 0.6f },
		new object[] { "Car_Redline", Motorcycle_Controller.UNLOCKTYPE.NOSRED, 3, 0.8f, 0.7f, 0.4f },
		new object[] { "Car_Blackout", Motorcycle_Controller.UNLOCKTYPE.NOSBLACK, 3, 0.8f, 0.8f, 0.7f },
		new object[] { "Car_Champion", Motorcycle_Controller.UNLOCKTYPE.STARS, 6, 0.9f, 0.9f, 0.9f },
	};

	// The first scene: managers and the persistent UI.
	static void BuildBoot() {
		// The managers, the music and the UI root each get a DontDestroyOnLoad component; the
		// billing and ad objects built here do not.
		GameObject managers = Obj("GameManager");
		managers.AddComponent<DontDestroyOnLoad>();
		GameManager game = managers.AddComponent<GameManager>();
		game.MoreGames_URL = "market://search?q=pub:Developer";
		game.Analytics_BundleID = "com.example.stuntracer";
		managers.AddComponent<Screen_Manager>();
		managers.AddComponent<StateManager>();
		managers.AddComponent<FrameTicker>();
		managers.AddComponent<TiltQuat>();
		managers.AddComponent<Backscreen_Manager>();
		SoundHandler sounds = managers.AddComponent<SoundHandler>();
		// One entry per value of SoundHandler.Sounds, each holding a single clip named "snd_" plus
		// the value's name, for example "snd_woo", so every id is found and a random pick from its
		// one-element array is always that clip.
		var clips = new List<SoundHandler.SoundClips>();
		foreach (SoundHandler.Sounds id in Enum.GetValues(typeof(SoundHandler.Sounds))) {
			clips.Add(new SoundHandler.SoundClips { id = id, clips = new[] { Clip("snd_" + id) } });
		}
		sounds.sounds = clips.ToArray();

		IAB_Manager billing = Obj("IAB_Manager").AddComponent<IAB_Manager>();
		// One billing item per row of the vehicles table, numbered from 1: eight items,
		// "bought_car_1" to "bought_car_8", so row i pairs with "bought_car_" + (i + 1).
		for (int i = 0; i < vehicles.Length; i++) {
			billing.ItemDetailsList.Add(new ItemDetails("bought_car_" + (i + 1), 0));
		}
		AdHandler ads = Obj("AdHandler").AddComponent<AdHandler>();
		ads.bannerID = "ad-unit/banner";
		ads.interstitialID = "ad-unit/interstitial";

		GameObject music = Obj("Choons");
		music.AddComponent<DontDestroyOnLoad>();
		music.AddComponent<AudioSource>();
		music.AddComponent<AudioLowPassFilter>();
		// The AudioSource and low-pass filter are added first, so they are already on the object
		// when Choons is added.
		Choons choons = music.AddComponent<Choons>();
		choons.clipGarage = Clip("music_garage");
		choons.clipGame = Clip("music_race");

		GameObject root = Obj("UIRoot");
		root.AddComponent<DontDestroyOnLoad>();
		root.AddComponent<UIRoot>();
		Rooter rooter = root.AddComponent<Rooter>();
		// The prefabs are children of the root, created inactive; Obj parents each one before
		// switching it off.
		rooter.Loading_Prefab = Obj("Loading", root, false);
		// The loading scroller is a UISlider with a LoadingScroller beside it on the same object,
		// under the inactive Loading prefab.
		Obj("LoadingScroller", rooter.Loading_Prefab).AddComponent<UISlider>().gameObject.AddComponent<LoadingScroller>();
		rooter.LoadingAd_Prefab = Obj("LoadingAd", root, false);
		rooter.BackScreen_Prefab = Obj("BackScreen", root, false);
		rooter.MobileHUD_Prefab = Obj("MobileHUD", root, false);
		rooter.BonusText_Prefab = Obj("BonusText", root, false);
		rooter.ComboText_Prefab = Obj("ComboText", root, false);
		rooter.ConfirmLevelEnd_Prefab = Obj("ConfirmLevelEnd", root, false);

		GameObject menus = Obj("Menus", root);
		LandenexManager manager = menus.AddComponent<LandenexManager>();
		manager.menuList = new List<LandenexMenu>();
		Menu<Landenex_Loading>(menus, "landenex_loading");
		BuildDetect(menus);
		BuildPurchase(menus);
		BuildSettings(menus);
		// The job parts get the root, the Rooter and the menu holder, so they can hang their own
		// prefabs and menus on them.
		BootRace(root, rooter, menus);
		BootBackScreen(root, rooter, menus);
		BootDebug(root, rooter, menus);
		BootFreeRoam(root, rooter, menus);
	}

	// Each job's part of the scenes stands in a file of its own (Scenes.Race.cs and so on).
	static partial void BootRace(GameObject root, Rooter rooter, GameObject menus);
	static partial void BootBackScreen(GameObject root, Rooter rooter, GameObject menus);
	static partial void BootDebug(GameObject root, Rooter rooter, GameObject menus);
	static partial void BootFreeRoam(GameObject root, Rooter rooter, GameObject menus);
	static partial void PrefabsFreeRoam();
	/// <summary>
	/// The Level hooks get the VehicleManager only after BuildLevel has listed every vehicle;
	/// VehicleRace runs once per vehicle, inside Vehicle.
	/// </summary>
	static partial void LevelRace(VehicleManager cars);
	static partial void LevelFreeRoam(VehicleManager cars);
	static partial void LevelWorld(VehicleManager cars);
	static partial void VehicleRace(GameObject car, Motorcycle_Controller controller);

	// The measuring background and slider come first: the menu destroys all but its last child when it closes.
	static void BuildDetect(GameObject menus) {
		Landenex_Detect detect = Menu<Landenex_Detect>(menus, "landenex_detect");
		GameObject m = detect.gameObject;
		detect.materialSwitches = new Landenex_Detect.MattSwitch[0];
		detect.backgroundScrollyBit = Obj("bg_scroll", m).AddComponent<UIWidget>();
		detect.mySlider = Obj("slider_detect", m).AddComponent<UISlider>();
		// The detecting text sits in the panel active from the start; the detected group starts
		// inactive and holds the three quality labels and the yes and no buttons.
		GameObject panel = Obj("panel", m);
		detect.detectingObject = Obj("detecting", panel);
		Label(detect.detectingObject, "txt_detecting", "Detecting device speed...");
		detect.detectedObject = Obj("detected", panel, false);
		detect.detectedHi = Obj("detected_hi", detect.detectedObject);
		Label(detect.detectedHi, "txt_hi", "Hi quality");
		detect.detectedMed = Obj("detected_med", detect.detectedObject);
		Label(detect.detectedMed, "txt_med", "Med quality");
		detect.detectedLow = Obj("detected_low", detect.detectedObject);
		Label(detect.detectedLow, "txt_low", "Low quality");
		// With no myString given, these buttons send their own names, "btn_yes" and "btn_no".
		Button(detect.detectedObject, "btn_yes");
		Button(detect.detectedObject, "btn_no");
	}

	static void BuildPurchase(GameObject menus) {
		Landenex_Purchase garage = Menu<Landenex_Purchase>(menus, "landenex_purchase");
		GameObject m = garage.gameObject;
		// vuList and dragButtons start empty rather than null.
		garage.vuList = new UISprite[0];
		garage.dragButtons = new List<GameObject>();
		garage.centerComponent = m.AddComponent<UICenterOnChild>();
		// Every sub_ panel starts inactive; the connecting label and sprite sit directly on the
		// menu and start active.
		garage.sub_connecting = Obj("sub_connecting", m, false);
		garage.txt_connecting = Label(m, "txt_connecting");
		garage.sprite_connecting = Obj("sprite_connecting", m);

		garage.sub_buttons = Obj("sub_buttons", m, false);
		Button(garage.sub_buttons, "btn_gotoCars");
		Button(garage.sub_buttons, "btn_gotoRaces");
		Button(garage.sub_buttons, "btn_gotoLevels");
		Button(garage.sub_buttons, "btn_settings");

		GameObject car = Obj("car_info", m);
		garage.infoLabel = Label(car, "txt_info");
		garage.sliderSpeed = Obj("slider_speed", car).AddComponent<UISlider>();
		garage.sliderAccel = Obj("slider_accel", car).AddComponent<UISlider>();
		// The traction bar's object is named slider_traction but fills the sliderClimb field.
		garage.sliderClimb = Obj("slider_traction", car).AddComponent<UISlider>();
		Button(car, "next");
		Button(car, "prev");
		garage.btn_selectCar = Button(car, "btn_selectcar").gameObject;
		// buyButtonString keeps the LandenexButton and btn_buy its object, so both fields point at
		// the same button.
		garage.buyButtonString = Button(car, "btn_buy");
		garage.btn_buy = garage.buyButtonString.gameObject;
		garage.txt_bought = Label(car, "txt_bought", "Bought!");
		garage.txt_unlocked = Label(car, "txt_unlocked", "Unlocked!");
		garage.txt_locked = Label(car, "txt_locked");
		garage.txt_flight_info = Label(car, "txt_flight_info");
		garage.sub_cars = Obj("sub_cars", m, false);
		Button(garage.sub_cars, "btn_cancelCar");

		garage.sub_avail = Obj("sub_avail", m, false);
		garage.sub_buying = Obj("sub_buying", m, false);
		garage.sub_error = Obj("sub_error", m, false);
		garage.txt_error = Label(garage.sub_error, "txt_error");
		Button(garage.sub_error, "back_error");
		garage.sub_bought = Obj("sub_bought", m, false);
		Label(garage.sub_bought, "txt_carbought", "Thank you! The car is yours.");
		Button(garage.sub_bought, "back_carbought");
		garage.sub_comingSoon = Obj("sub_comingSoon", m, false);
		Label(garage.sub_comingSoon, "txt_comingsoon", "More levels coming soon!");
		Button(garage.sub_comingSoon, "gotoMain");
	}

	// Three rows of choices, each button a label that its script colours when chosen.
	static void BuildSettings(GameObject menus) {
		GameObject m = Menu<Landenex_Settings>(menus, "landenex_settings").gameObject;
		// Index i picks both a quality and a sensitivity: i = 0 gives "Hi" with qualityLevel 0 and
		// "Low" with mySensitivity 0, while i = 2 gives "Low" quality with qualityLevel 2 and
		// "High" sensitivity with mySensitivity 2.
		string[] quality = { "Hi", "Med", "Low" };
		string[] sensitivity = { "Low", "Mid", "High" };
		for (int i = 0; i < 3; i++) {
			Choice(m, "btn_quality_" + i, quality[i]).AddComponent<SetQuality>().qualityLevel = i;
			Choice(m, "btn_sensitivity_" + i, sensitivity[i]).AddComponent<SetSensitivity>().mySensitivity = i;
		}
		// Tilt and touch share SetAccelerometer and differ only in its flag.
		Choice(m, "btn_tilt", "Tilt").AddComponent<SetAccelerometer>().setAccelerometer = true;
		Choice(m, "btn_touch", "Touch").AddComponent<SetAccelerometer>().setAccelerometer = false;
		// The only LandenexButton on this menu; Landenex_Settings.buttonPressed handles its
		// "btn_back".
		Button(m, "btn_back");
	}

	/// <summary>
	/// A clickable label: it gets a BoxCollider but no LandenexButton, so it sends nothing through
	/// the menu, and the caller adds the component that acts on it.
	/// </summary>
	static GameObject Choice(GameObject parent, string name, string text) {
		GameObject go = Label(parent, name, text).gameObject;
		go.AddComponent<BoxCollider>();
		return go;
	}

	// The level: the garage, the vehicles, the cameras and the places the game finds by name.
	static void BuildLevel() {
		Obj("PoolManager").AddComponent<PoolManager>();
		Obj("RaceSelectorManager").AddComponent<RaceSelectorManager>();

		GameObject cam = Obj("Main Camera");
		// Tagged MainCamera, the tag Unity's Camera.main looks for; the kinematic Rigidbody is
		// moved by script, not by physics.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<Rigidbody>().isKinematic = true;
		cam.AddComponent<CamSmoothFollow>();
		CamEffects effects = cam.AddComponent<CamEffects>();
		// Chained assignment: the first four effect lists share one empty array, and the boost and
		// drift lists share another.
		effects.screenieScripts = effects.hiQualityScripts = effects.medQualityScripts = effects.lowQualityScripts = new Behaviour[0];
		effects.hiQualityBoostScripts = effects.hiQualityDriftScripts = new Behaviour[0];

		// The turntable spawn point and the garage camera sit under "garage", which sits under the
		// container.
		GameObject garage = Obj("xx_named_Garage_Container");
		GameObject stage = Obj("garage", garage);
		Obj("named_turntable_spawnpoint", stage);
		Obj("GarageCamera", stage).AddComponent<Camera>().gameObject.AddComponent<GarageCamera>();

		// The two start points: stunt at the origin and drift 200 units along x, both 0.5 up.
		Obj("start_stunt").transform.position = new Vector3(0f, 0.5f, 0f);
		Obj("start_drift").transform.position = new Vector3(200f, 0.5f, 0f);

		VehicleManager cars = Obj("VehicleManager").AddComponent<VehicleManager>();
		foreach (object[] v in vehicles) {
			// Each row is unpacked by position and unboxed to its exact type, so the table must
			// keep an int in slot 2 and floats, with the f suffix, in slots 3 to 5, or the cast
			// throws; the Car_Cruiser row, for example, gives DISTANCE, 10000 and bars of 0.6, 0.4
			// and 0.5.
			Motorcycle_Controller car = Vehicle((string)v[0], (Motorcycle_Controller.UNLOCKTYPE)v[1], (int)v[2]);
			car._garageSliderSpeed = (float)v[3];
			car._garageSliderAccel = (float)v[4];
			car._garageSliderTraction = (float)v[5];
			// availableVehicles keeps the table's order, the same order that numbers the billing
			// items in BuildBoot.
			cars.availableVehicles.Add(car);
		}
		LevelRace(cars);
		LevelFreeRoam(cars);
		LevelWorld(cars);
	}

	static Motorcycle_Controller Vehicle(string name, Motorcycle_Controller.UNLOCKTYPE unlock, int value) {
		// A Rigidbody on the root, the box collider on a child, and four wheel children, each with
		// its own WheelCollider, listed front-left, front-right, rear-left, rear-right.
		GameObject car = Engine.NewPrefab(name);
		car.AddComponent<Rigidbody>();
		Obj("Collider", car).AddComponent<BoxCollider>();
		EVP.VehicleController vehicle = car.AddComponent<EVP.VehicleController>();
		var wheels = new List<EVP.Wheel>();
		foreach (string w in new[] { "wheel_fl", "wheel_fr", "wheel_rl", "wheel_rr" }) {
			GameObject wheel = Obj(w, car);
			wheels.Add(new EVP.Wheel { wheelTransform = wheel.transform, wheelCollider = wheel.AddComponent<WheelCollider>() });
		}
		vehicle.wheels = wheels.ToArray();
		car.AddComponent<EVP.VehicleAudio>();
		car.AddComponent<EVP.VehicleDamage>();
		Motorcycle_Controller controller = car.AddComponent<Motorcycle_Controller>();
		controller.myUnlockType = unlock;
		controller.myUnlockValue = value;
		// The map marker starts inactive; the HUD spawn point starts active.
		controller.simpleMapMarker = Obj("map_marker", car, false);
		controller.hud_spawn_point = Obj("hud_spawn_point", car);
		// VehicleRace runs last, after the unlock rule and both markers are set.
		VehicleRace(car, controller);
		return controller;
	}

	// Helpers: an object under a parent; a menu the manager lists; a button that sends its myString; a label.
	static GameObject Obj(string name, GameObject parent = null, bool active = true) {
		// A new object starts at the world origin; parenting with worldPositionStays false keeps
		// its local position at zero, so it sits at its parent's position.
		var go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent.transform, false);
		}
		// Switched off only after parenting, so the object is inactive in itself whatever its
		// parent's state.
		if (!active) {
			go.SetActive(false);
		}
		return go;
	}

	static T Menu<T>(GameObject menus, string name) where T : LandenexMenu {
		// Menus start inactive, and Unity runs a component's Awake only once its object becomes
		// active.
		GameObject go = Obj(name, menus, false);
		return go.AddComponent<T>();
	}

	static LandenexButton Button(GameObject parent, string name, string myString = null) {
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		LandenexButton button = go.AddComponent<LandenexButton>();
		// myString defaults to the object's name, so Button(car, "next") sends "next".
		button.myString = myString ?? name;
		return button;
	}

	static UILabel Label(GameObject parent, string name, string text = "") {
		UILabel label = Obj(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static AudioClip Clip(string name) {
		// A clip carrying only its name and no sample data.
		return new AudioClip { name = name };
	}
}
