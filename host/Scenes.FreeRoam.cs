// The free roam's part of the scenes: the stunt and combo labels on the HUD with the siren button; in the level
// the packages in their colour groups (the green one a zombie), boost pads, a cone, a launch pad, a portal, the
// minefield, a smashable plane and a police car, laid along the road ahead of "start_stunt"; and the pool's
// placeholders that these make (a mine, a flying cone, the zombie).
using UnityEngine;

public static partial class Scenes {
	static partial void BootFreeRoam(GameObject root, Rooter rooter, GameObject menus) {
		GameManager game = GameObject.Find("GameManager").GetComponent<GameManager>();
		game.stuntsEnabled = game.combosEnabled = true;
		SimpleBonusHandler bonus = rooter.BonusText_Prefab.AddComponent<SimpleBonusHandler>();
		bonus.outputLabels = new System.Collections.Generic.List<UILabel> { Label(bonus.gameObject, "txt_jump"),
			Label(bonus.gameObject, "txt_air"), Label(bonus.gameObject, "txt_flips") };
		bonus.startPosition = Label(bonus.gameObject, "bonus_start");
		bonus.exitPosition = Label(bonus.gameObject, "bonus_exit");
		Combo_Handler combo = rooter.ComboText_Prefab.AddComponent<Combo_Handler>();
		combo.bonusText = Label(combo.gameObject, "txt_combo");
		combo.bonusNumber = Label(combo.gameObject, "txt_combo_score");
		combo.bonusCombo = Label(combo.gameObject, "txt_combo_count");
		GameObject siren = Obj("btn_siren", rooter.MobileHUD_Prefab);
		siren.AddComponent<BoxCollider>();
		siren.AddComponent<UISprite>();
		siren.AddComponent<sirenButton>();
	}

	// The pool's placeholders: a hidden mine with its trigger, a cone that flies, and the green package's zombie that
	// stands on its ground wheel and feels ahead with the other two.
	static partial void PrefabsFreeRoam() {
		GameObject mine = (GameObject)Resources.Load("mine_source", typeof(GameObject));
		mine.AddComponent<BoxCollider>().isTrigger = true;
		mine.AddComponent<MeshRenderer>();
		mine.AddComponent<Mine>();
		((GameObject)Resources.Load("cone_source", typeof(GameObject))).AddComponent<FlyingCone>();
		GameObject zombie = (GameObject)Resources.Load("package_3_new", typeof(GameObject));
		zombie.AddComponent<Rigidbody>();
		zombie.AddComponent<CapsuleCollider>();
		zombie.AddComponent<Animation>();
		AudioSource groan = zombie.AddComponent<AudioSource>();
		groan.playOnAwake = false;
		groan.clip = Clip("snd_zombie");
		CZombie z = zombie.AddComponent<CZombie>();
		z.wheel_down = Obj("wheel_down", zombie).AddComponent<WheelCollider>();
		z.wheel_proj = Obj("wheel_proj", zombie).AddComponent<WheelCollider>();
		z.wheel_forwards = Obj("wheel_forwards", zombie).AddComponent<WheelCollider>();
		z.wheel_down.grounded = z.wheel_proj.grounded = true;
	}

	static partial void LevelFreeRoam(VehicleManager cars) {
		foreach (Motorcycle_Controller car in cars.availableVehicles) {
			CarMain main = car.GetComponent<CarMain>();
			main.combosEnabled = !(main.simpleStunts = car == cars.availableVehicles[0]);
		}
		foreach (object[] p in new[] { new object[] { "package_a", 0, 40f }, new object[] { "package_b", 0, 70f },
			new object[] { "package_c", 0, 100f }, new object[] { "package_blue", 1, 60f }, new object[] { "package_red", 2, 90f },
			new object[] { "package_black", 4, 110f }, new object[] { "package_green", 3, 80f } }) {
			CollectyCoin coin = Prop<CollectyCoin>((string)p[0], 4f, (float)p[2]);
			coin.myName = coin.name;
			coin.myGroup = (int)p[1];
			coin.spawnZombie = coin.myGroup == 3;
		}
		Prop<CGroundBoost>("boost_pad", 0f, 50f);
		Prop<CGroundBoost>("cone", 0f, 30f).isCone = true;
		CFlipper launch = Prop<CFlipper>("launch_pad", 0f, 130f);
		launch.targetObject = Obj("launch_target");
		launch.targetObject.transform.position = new Vector3(0f, 30f, 190f);
		launch.forcedExitSpeed = 30f;
		CPortal portal = Prop<CPortal>("portal", 0f, 150f);
		portal.isStart = true;
		portal.target = Prop<CPortal>("portal_exit", 0f, 20f);
		portal.target.transform.position += Vector3.up * 0.5f;
		portal.target.forcedExitSpeed = 20f;

		MineField field = Obj("minefield").AddComponent<MineField>();
		field.transform.position = new Vector3(0f, 0f, 250f);
		field.numMines = 10;
		field.minDistance = 6f;
		field.source_object = Obj("mine_origin", field.gameObject).AddComponent<Mine>();
		field.leftPoint = Point(field, "mine_left", -20f, 0f);
		field.rightPoint = Point(field, "mine_right", 20f, 0f);
		field.backPoint = Point(field, "mine_back", 0f, -30f);
		field.frontPoint = Point(field, "mine_front", 0f, 30f);
		Prop<MinefieldStartEnd>("minefield_start", 0f, 215f).isStart = true;
		Prop<MinefieldStartEnd>("minefield_goal", 0f, 285f);

		SmashyPlane plane = Obj("plane").AddComponent<SmashyPlane>();
		plane.transform.position = new Vector3(20f, 0f, 60f);
		plane.leftWing = Obj("left_wing", plane.gameObject).transform;
		plane.rightWing = Obj("right_wing", plane.gameObject).transform;
		plane.middle = Obj("middle", plane.gameObject).transform;
		foreach (string part in new[] { "left", "right", "middle" }) {
			SmashyplaneTrigger trigger = Obj("plane_trigger_" + part, plane.gameObject).AddComponent<SmashyplaneTrigger>();
			trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			trigger.myParent = plane;
			trigger.isLeft = part == "left";
			trigger.isRight = part == "right";
			trigger.isBody = part == "middle";
		}

		Mission("mission_0", 0, new Vector3(-24f, 0f, 33f));

		policeSirens police = Obj("police_car").AddComponent<policeSirens>();
		police.transform.position = new Vector3(-8f, 0f, 20f);
		police.lights = new[] { Obj("light_red", police.gameObject, false), Obj("light_blue", police.gameObject, false) };
		police.siren = police.gameObject.AddComponent<AudioSource>();
		police.siren.clip = Clip("snd_siren");
		police.siren.playOnAwake = false;
	}

	// A mission as its handler finds it: its start, end and person points, the targets and the contraband's dummies.
	static MissionHandler Mission(string name, int number, Vector3 at) {
		MissionHandler mission = Obj(name).AddComponent<MissionHandler>();
		mission.transform.position = at;
		mission.myName = name;
		mission.missionNumber = number;
		Obj("endpoint", mission.gameObject);
		Obj("startpoint", mission.gameObject);
		CStartPlayer person = Obj("personpoint", mission.gameObject).AddComponent<CStartPlayer>();
		person.gameObject.AddComponent<CapsuleCollider>().isTrigger = true;
		person.gameObject.AddComponent<Animation>();
		person.spinnyBit = Obj("spinny", person.gameObject);
		mission.playerTarget = Obj("player_target", mission.gameObject).AddComponent<MissionTarget>();
		mission.aiTarget = Obj("ai_target", mission.gameObject).AddComponent<MissionTarget>();
		mission.aiTarget.isFriendly = false;
		mission.dummy_contra = Obj("dummy_contra", mission.gameObject);
		mission.dummy_dropoff_friendly = Obj("dummy_dropoff_friendly", mission.gameObject);
		mission.dummy_dropoff_other = Obj("dummy_dropoff_other", mission.gameObject);
		return mission;
	}

	// An object of the road at (x, 0, z) with a trigger and the component T.
	static T Prop<T>(string name, float x, float z) where T : Component {
		GameObject go = Obj(name);
		go.transform.position = new Vector3(x, 0f, z);
		go.AddComponent<BoxCollider>().isTrigger = true;
		return go.AddComponent<T>();
	}

	static Transform Point(MineField field, string name, float x, float z) {
		Transform t = Obj(name, field.gameObject).transform;
		t.localPosition = new Vector3(x, 0f, z);
		return t;
	}
}
