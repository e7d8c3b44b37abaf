// The debug part of the scenes: the debug console (with the device's picture folder) and the debug buttons (in the
// settings menu); in the level the traffic (its spawner, waypoint groups and car template), the object manager, the minimap (with an icon at each race) and the GPS.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public static partial class Scenes {
	static partial void BootDebug(GameObject root, Rooter rooter, GameObject menus) {
		GameObject debug = Obj("DebugLogger");
		debug.AddComponent<DebugLogger>().Settings.StartHidden = true;
		debug.AddComponent<DebugHandler>();
		debug.AddComponent<ClearSettings>();
		GameObject buttons = Obj("debug_buttons", menus.transform.Find("landenex_settings").gameObject);
		foreach (string name in new[] { "unlock_all", "add_distance", "sub_distance", "clear_settings" }) {
			Button(buttons, name).targetObject = debug;
		}
		Obj("btn_debugclear", buttons).AddComponent<DebugClear>();
		// The device's picture folder, which the console's Screenie writes to.
		try {
			Directory.CreateDirectory("/mnt/sdcard/DCIM/Images/");
		} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
		}
	}

	// Waypoint groups: group 0 holds parked cars; group 1 is a loop round a block ahead of the start, in the camera's view.
	static readonly float[][] trafficPoints = {
		new[] { 0f, 0f, 30f, 20f }, new[] { 1f, 0f, 10f, 30f }, new[] { 1f, 1f, 10f, 80f },
		new[] { 1f, 2f, 60f, 80f }, new[] { 1f, 3f, 60f, 30f },
	};

	static partial void LevelWorld(VehicleManager cars) {
		Obj("CObjectManager").AddComponent<CObjectManager>();
		SimpleTrafficSpawner spawner = Obj("SimpleTrafficSpawner").AddComponent<SimpleTrafficSpawner>();
		foreach (float[] p in trafficPoints) {
			SimpleTrafficPoint point = Obj("traffic_point", spawner.gameObject).AddComponent<SimpleTrafficPoint>();
			point.loopGroup = (int)p[0];
			point.ID = (int)p[1];
			point.transform.position = new Vector3(p[2], 0f, p[3]);
		}
		spawner.templateList = new[] { TrafficCar("traffic_van"), TrafficCar("traffic_taxi") };

		MinimapManager minimap = Obj("MinimapManager").AddComponent<MinimapManager>();
		minimap.MinimapContainer = Obj("minimap_container", minimap.gameObject);
		minimap.IconTemplate = Engine.NewPrefab("minimap_icon");
		minimap.IconTemplate.AddComponent<UISprite>();
		minimap.MarkerSpriteNames = Enum.GetNames(typeof(MinimapManager.MarkerSprites)).ToList();
		MinimapCamera mapCam = Obj("MinimapCamera").AddComponent<MinimapCamera>();
		mapCam.SelfCamera = mapCam.gameObject.AddComponent<Camera>();
		foreach (RaceHandler race in UnityEngine.Object.FindObjectsOfType<RaceHandler>()) {
			race.gameObject.AddComponent<MinimapIcon>();
		}

		GameObject gps = Obj("PlayerGPS");
		gps.AddComponent<NavMeshAgent>();
		PlayerGPSHandler handler = gps.AddComponent<PlayerGPSHandler>();
		handler.DrawLines = true;
		handler.GPSTrail = gps.AddComponent<LineRenderer>();
		handler.dotSource = Obj("gps_dot", gps);
		handler.dotSource.AddComponent<MeshRenderer>();
	}

	// A traffic car: the vehicle model driven by the AI through the controller, shown and hidden by CVehicle.
	static GameObject TrafficCar(string name) {
		GameObject car = Engine.NewPrefab(name);
		car.AddComponent<Rigidbody>().mass = 1200f;
		car.AddComponent<BoxCollider>();
		EVP.VehicleController vehicle = car.AddComponent<EVP.VehicleController>();
		vehicle.wheels = new[] { "wheel_fl", "wheel_fr", "wheel_rl", "wheel_rr" }.Select(w => Obj(w, car))
			.Select(w => new EVP.Wheel { wheelTransform = w.transform, wheelCollider = w.AddComponent<WheelCollider>() }).ToArray();
		Motorcycle_Controller controller = car.AddComponent<Motorcycle_Controller>();
		controller.isAI = true;
		controller.simpleMapMarker = Obj("map_marker", car, false);
		controller.hud_spawn_point = Obj("hud_spawn_point", car);
		AIHandler ai = car.AddComponent<AIHandler>();
		ai.NavAgent = car.AddComponent<NavMeshAgent>();
		CVehicle cv = car.AddComponent<CVehicle>();
		cv.enabled = false;
		cv.allQualityScripts = cv.lowQualityScripts = cv.highQualityScripts = new Behaviour[0];
		cv.lowQualityObjects = cv.highQualityObjects = new GameObject[0];
		cv.hiMeshFilters = cv.loMeshFilters = new MeshFilter[0];
		cv.hiSharedMeshes = cv.loSharedMeshes = new[] { new Mesh { name = name + "_body" } };
		return car;
	}
}
