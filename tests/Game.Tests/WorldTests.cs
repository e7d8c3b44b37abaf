using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class WorldTests {
	static readonly string[] toFreeRoam = { "wait 4", "click btn_yes", "click btn_gotoRaces", "click btn_notutorial", "click btn_freeplay" };

	// A step that reads a traffic car of the running game, shown or not, with its AI.
	static Action<Func<string, Type>> Car(int k, Action<dynamic, dynamic> read, string script = "AIHandler") {
		return type => {
			dynamic car = GameRun.Find(type, "vehicle spawn parent").transform.Find("vspawn_" + k);
			read(car.position, car.gameObject.GetComponent(type(script)));
		};
	}

	static string At(dynamic v) {
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", (float)v.x, (float)v.y, (float)v.z);
	}

	// The traffic is placed on the loop's points and the parking spot; cars in the camera's view beyond 50 m show,
	// nearer ones do not pop in; each drives on to its next point (to the loop's last point too); a race puts them back.
	[Fact]
	public void TrafficDrivesItsLoopShowsInViewAndARaceResetsIt() {
		using (var game = new GameRun()) {
			string moved = "", reset = "", parked = "";
			string run = game.Play(toFreeRoam.Concat(new object[] { "look vehicle spawn parent", "wait 3",
				Car(0, (at, cv) => parked = cv.parked + " " + At(at), "CVehicle"),
				Car(3, (at, ai) => moved = (at.z > 85f) + " to " + At(ai.StoredDestination)),
				"press exit on", "click vs0", "click btn_play", Car(3, (at, ai) => reset = At(at)) }).ToArray());
			Assert.Contains("> look vehicle spawn parent\n  vspawn_2\n  vspawn_3\n>", run);
			Assert.Equal("True (30.0, 0.1, 20.0)", parked);
			Assert.Equal("True to (60.0, 0.0, 30.0)", moved);
			Assert.Equal("(60.0, 0.1, 80.0)", reset);
		}
	}

	// A random point of the loop's group is one of its points.
	[Fact]
	public void ARandomPointOfAGroupIsInIt() {
		using (var game = new GameRun()) {
			var points = new System.Collections.Generic.HashSet<string>();
			game.Play(toFreeRoam.Concat(new object[] { (Action<Func<string, Type>>)(type => {
				for (int i = 0; i < 40; i++) {
					points.Add(At(type("SimpleTrafficSpawner").GetMethod("GetRandomWaypointGroup").Invoke(null, new object[] { Activator.CreateInstance(type("UnityEngine.Vector3"), 0f, 0f, 0f), 1, 0 })));
				}
			}) }).ToArray());
			Assert.Subset(new System.Collections.Generic.HashSet<string> { "(10.0, 0.0, 30.0)", "(10.0, 0.0, 80.0)", "(60.0, 0.0, 80.0)", "(60.0, 0.0, 30.0)" }, points);
		}
	}

	// A traffic car (no GPS of its own) repaths; stuck again soon after a recovery, it is put back where and as it was placed.
	[Fact]
	public void TrafficRepathsAndARecoveryPutsItBackAsPlaced() {
		using (var game = new GameRun()) {
			string placed = "";
			Action<Func<string, Type>> recover = type => {
				dynamic car = GameRun.Find(type, "vehicle spawn parent").transform.Find("vspawn_3");
				dynamic ai = car.gameObject.GetComponent(type("AIHandler"));
				ai.forceRepath((dynamic)Enum.Parse(type("AIHandler+reasonType"), "timedRepath"));
				car.eulerAngles = (dynamic)Activator.CreateInstance(type("UnityEngine.Vector3"), 0f, 90f, 0f);
				ai.RecoverVehicle(true);
				placed = At(car.position) + " " + At(car.eulerAngles);
			};
			game.Play(toFreeRoam.Concat(new object[] { "wait 2", recover }).ToArray());
			Assert.Equal("(60.0, 0.1, 80.0) (0.0, 0.0, 0.0)", placed);
		}
	}

	// Of two waypoints, the nearer one's object goes (as with its scene): the search finds the other.
	[Fact]
	public void TheClosestWaypointIsOneThatStands() {
		using (var game = new GameRun()) {
			string found = "";
			dynamic gone = null;
			Func<Func<string, Type>, float, dynamic> waypoint = (type, x) => {
				dynamic go = Activator.CreateInstance(type("UnityEngine.GameObject"), "waypoint");
				go.transform.position = (dynamic)Activator.CreateInstance(type("UnityEngine.Vector3"), x, 0f, 0f);
				return go.AddComponent(type("Waypoint"));
			};
			game.Play(toFreeRoam.Concat(new object[] { (Action<Func<string, Type>>)(type => { gone = waypoint(type, 1f).gameObject; waypoint(type, 50f); }),
				"wait 0.5", (Action<Func<string, Type>>)(type => type("UnityEngine.Object").GetMethod("Destroy", new[] { type("UnityEngine.Object") }).Invoke(null, new object[] { gone })),
				"wait 0.5", (Action<Func<string, Type>>)(type => {
					dynamic wp = type("WaypointManager").GetMethod("getClosestWaypoint").Invoke(null, new object[] { Activator.CreateInstance(type("UnityEngine.Vector3"), 0f, 0f, 0f), -1, 0f, Enum.Parse(type("Waypoint+WaypointLocation"), "loc_either") });
					found = At(wp.transform.position);
				}) }).ToArray());
			Assert.Equal("(50.0, 0.0, 0.0)", found);
		}
	}

	// An object made always enabled and then moved to a grid, and on to another, is in that grid alone.
	[Fact]
	public void AnObjectMovedToAGridFromAlwaysEnabledIsInThatGridAlone() {
		using (var game = new GameRun()) {
			string found = "";
			game.Play(toFreeRoam.Concat(new object[] { (Action<Func<string, Type>>)(type => {
				Type manager = type("CObjectManager");
				dynamic cone = GameRun.Find(type, "cone").GetComponent(type("CGroundBoost"));
				foreach (int grid in new[] { -1, 5, 6 }) {
					manager.GetMethod("moveObject").Invoke(null, new object[] { cone, grid });
				}
				Func<string, IEnumerable<object>> all = name => ((IEnumerable)manager.GetField(name).GetValue(null)).Cast<object>();
				var grids = all("gridObjects").Zip(all("zombieObjects"), (g, z) => ((IEnumerable)g).Cast<object>().Concat(((IEnumerable)z).Cast<object>()));
				found = all("objects").Count(o => o == (object)cone) + " " + string.Join(" ", grids.Select((g, i) => g.Count(o => o == (object)cone) + "@" + i)
					.Where(n => !n.StartsWith("0@"))) + " " + cone.m_alwaysEnabled;
			}) }).ToArray());
			Assert.Equal("0 1@6 False", found);
		}
	}

	// A hard hit dents a flat mesh near it, whose normals and bounds then follow the dent; each hit gives the collider a
	// new mesh and destroys the one the hit before made.
	[Fact]
	public void AHitDentsAMeshWithItsNormalsAndBoundsAndFreesTheColliderMeshItReplaced() {
		using (var game = new GameRun()) {
			Func<string, Type> types = null;
			dynamic filter = null, collider = null, firstMade = null;
			string dent = "";
			Func<string, object[], dynamic> make = (name, args) => Activator.CreateInstance(types(name), args);
			Func<dynamic> flat = () => {
				dynamic mesh = make("UnityEngine.Mesh", new object[0]);
				var at = Array.CreateInstance(types("UnityEngine.Vector3"), 5);
				float[][] xz = { new[] { 0f, 0f }, new[] { 0.5f, 0f }, new[] { 0f, 0.5f }, new[] { -0.5f, 0f }, new[] { 0f, -0.5f } };
				for (int i = 0; i < 5; i++) {
					at.SetValue(make("UnityEngine.Vector3", new object[] { xz[i][0], 0f, xz[i][1] }), i);
				}
				mesh.vertices = (dynamic)at;
				mesh.triangles = new[] { 0, 2, 1, 0, 3, 2, 0, 4, 3, 0, 1, 4 };
				return mesh;
			};
			Func<string, dynamic> list = name => Activator.CreateInstance(typeof(List<>).MakeGenericType(types(name)));
			game.Play("wait 4", (Action<Func<string, Type>>)(type => {
				types = type;
				dynamic target = make("UnityEngine.GameObject", new object[] { "dent_target" });
				dynamic stone = make("UnityEngine.GameObject", new object[] { "dent_stone" });
				target.transform.position = stone.transform.position = make("UnityEngine.Vector3", new object[] { 50f, 0f, 0f });
				stone.AddComponent(type("UnityEngine.BoxCollider"));
				target.AddComponent(type("UnityEngine.Rigidbody"));
				filter = target.AddComponent(type("UnityEngine.MeshFilter"));
				filter.sharedMesh = flat();
				collider = target.AddComponent(type("UnityEngine.MeshCollider"));
				collider.sharedMesh = flat();
				dynamic mud = target.AddComponent(type("MudDamage"));
				mud.DeformMeshes = list("UnityEngine.MeshFilter");
				mud.DeformMeshes.Add(filter);
				mud.DeformColliders = list("UnityEngine.MeshCollider");
				mud.DeformColliders.Add(collider);
				mud.DeformNodes = list("UnityEngine.Transform");
			}), "wait 0.1", "collide dent_target dent_stone 10", (Action<Func<string, Type>>)(type => {
				firstMade = collider.sharedMesh;
				dynamic mesh = filter.sharedMesh;
				dent = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00} {1:0.00}", (float)mesh.bounds.size.y, (float)mesh.normals[1].y);
			}), "collide dent_target dent_stone 10");
			Assert.Equal("0.14 0.96", dent);
			Assert.False((bool)firstMade);
		}
	}

	// Each race has an always-visible marker; far off, it stands at the minimap's edge (120) in its direction from the
	// camera, with the off-screen sprite at 0.74 scale; a race's start clears the markers.
	[Fact]
	public void RaceMarkersClampToTheMinimapEdgeAndARaceClearsThem() {
		using (var game = new GameRun()) {
			var seen = new System.Collections.Generic.List<string>();
			Action<Func<string, Type>> markers = type => {
				seen.Add(string.Join(" ", ((System.Collections.IEnumerable)((dynamic)type("UnityEngine.GameObject").GetMethod("Find")
					.Invoke(null, new object[] { "minimap_container" })).transform).Cast<dynamic>()
					.Select(t => At(t.localPosition) + " " + t.GetComponent(type("UISprite")).spriteName + " " + ((float)t.localScale.x).ToString("0.00"))));
			};
			game.Play(toFreeRoam.Concat(new object[] { markers, "press exit on", "click vs0", "click btn_play", markers }).ToArray());
			Assert.StartsWith("(0.0, 120.0, 120.0) DefaultOffScreen 0.74 (54.8, 106.7, 106.7) DefaultOffScreen 0.74 ", seen[0]);
			Assert.Equal(12, seen[0].Split("DefaultOffScreen").Length - 1);
			Assert.Equal("", seen[1]);
		}
	}

	// A mission's start hands its handler to the GPS (nothing in the game starts one yet, so the step does): as the car
	// moves, the route is drawn from it to the mission's target 20 m up, with dots every 10 m from the car along it.
	[Fact]
	public void TheGPSDrawsTheRouteToTheMissionWithADotEvery10m() {
		using (var game = new GameRun()) {
			game.Prefs = "usingAccelerometer\tint\t0\n";
			string line = "";
			float[] gaps = null;
			game.Play(toFreeRoam.Concat(new object[] { "press handbrake on", "wait 1", (Action<Func<string, Type>>)(type => {
					dynamic gps = type("PlayerGPSHandler").GetField("self").GetValue(null);
					gps.beginMission(GameRun.Find(type, "mission_0").GetComponent(type("MissionHandler")));
				}), "press handbrake off", "press forward on", "wait 0.5", "press forward off", "press handbrake on", "wait 8", (Action<Func<string, Type>>)(type => {
					line = string.Join(" ", ((System.Collections.IEnumerable)GameRun.Find(type, "PlayerGPS").GetComponent(type("UnityEngine.LineRenderer")).positions).Cast<dynamic>().Select(p => At(p)));
					dynamic car = GameRun.Find(type, "Car_Starter(Clone)").transform.position;
					var dots = new[] { car }.Concat(((System.Collections.IEnumerable)type("UnityEngine.Object").GetMethod("FindObjectsOfType", new[] { typeof(Type) })
						.Invoke(null, new object[] { type("UnityEngine.MeshRenderer") })).Cast<dynamic>().Where(r => r.name == "gps_dot(Clone)" && r.enabled)
						.Select(r => r.transform.position)).ToArray();
					gaps = dots.Skip(1).Select((d, i) => (float)Math.Sqrt(Math.Pow((float)d.x - (float)dots[i].x, 2) + Math.Pow((float)d.z - (float)dots[i].z, 2))).ToArray();
				}) }).ToArray());
			Assert.Equal("(0.0, 20.5, 123.3) (-24.0, 20.0, 33.0)", line);
			Assert.True(gaps.Length == 10 && gaps.Take(9).All(g => Math.Abs(g - 10f) < 0.1f), string.Join(" ", gaps));
		}
	}

	// An ordinary marker shows while near the camera and hides when far; zooming in at the least zoom keeps it.
	[Fact]
	public void OrdinaryMarkersShowOnlyNearAndZoomingInKeepsItsLeast() {
		using (var game = new GameRun()) {
			dynamic map = null;
			string seen = "";
			game.Play(toFreeRoam.Concat(new object[] { (Action<Func<string, Type>>)(type => {
					map = type("MinimapManager").GetField("Instance").GetValue(null);
					dynamic at = ((dynamic)type("CamEffects").GetProperty("currentCamera").GetValue(null)).transform.position;
					object waypoint = Enum.ToObject(type("MinimapManager+MarkerType"), 0);
					map.CreateMarker((dynamic)waypoint, at + (dynamic)Activator.CreateInstance(type("UnityEngine.Vector3"), 5f, 0f, 0f));
					map.CreateMarker((dynamic)waypoint, at + (dynamic)Activator.CreateInstance(type("UnityEngine.Vector3"), 500f, 0f, 0f));
					map.ZoomIn();
				}), "wait 1", (Action<Func<string, Type>>)(type => {
					dynamic icons = map.MinimapContainer.transform;
					seen = icons.GetChild(icons.childCount - 2).gameObject.activeSelf + " " + icons.GetChild(icons.childCount - 1).gameObject.activeSelf + " " + map.ZoomLevel;
				}) }).ToArray());
			Assert.Equal("True False 0.488", seen);
		}
	}

	// On a path whose first corner is near the car, the dots go on along the leg from it to the second corner (25 m
	// along x), then along the last leg (x fixed, z from 5 to 47).
	[Fact]
	public void TheGPSDotsFollowEachLegPastTheFirstCorner() {
		using (var game = new GameRun()) {
			string dots = "";
			var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			game.Play(toFreeRoam.Concat(new object[] { "press handbrake on", "wait 1", (Action<Func<string, Type>>)(type => {
					object gps = type("PlayerGPSHandler").GetField("self").GetValue(null);
					dynamic car = GameRun.Find(type, "Car_Starter(Clone)").transform.position;
					Array corners = Array.CreateInstance(type("UnityEngine.Vector3"), 4);
					float[][] at = { new[] { 0f, 0f }, new[] { 0f, 5f }, new[] { 25f, 5f }, new[] { 25f, 47f } };
					for (int i = 0; i < 4; i++) {
						corners.SetValue(car + (dynamic)Activator.CreateInstance(type("UnityEngine.Vector3"), at[i][0], 0f, at[i][1]), i);
					}
					object path = Activator.CreateInstance(type("UnityEngine.AI.NavMeshPath"));
					path.GetType().GetMethod("Set", flags).Invoke(path, new[] { corners, Enum.ToObject(type("UnityEngine.AI.NavMeshPathStatus"), 0) });
					gps.GetType().GetField("StoredPath", flags).SetValue(gps, path);
					for (int i = 0; i < 300; i++) {
						gps.GetType().GetMethod("updateDots", flags).Invoke(gps, new object[] { true });
					}
					dots = string.Join(" ", ((System.Collections.IEnumerable)gps.GetType().GetField("lineDots", flags).GetValue(gps)).Cast<dynamic>().Take(4)
						.Select(d => At(d.transform.position - car)));
				}) }).ToArray());
			Assert.Equal("(10.0, 1.0, 5.0) (20.0, 1.0, 5.0) (25.0, 1.0, 15.0) (25.0, 1.0, 25.0)", dots);
		}
	}

	// A team arrow spins round.
	[Fact]
	public void ATeamArrowSpins() {
		using (var game = new GameRun()) {
			dynamic arrow = null;
			var angles = new System.Collections.Generic.List<float>();
			Action<Func<string, Type>> angle = type => angles.Add((float)arrow.transform.eulerAngles.y);
			game.Play((Action<Func<string, Type>>)(type => arrow = ((dynamic)Activator.CreateInstance(type("UnityEngine.GameObject"), "arrow")).AddComponent(type("TeamArrow"))),
				"wait 0.1", angle, "wait 0.1", angle);
			Assert.NotEqual(angles[0], angles[1]);
		}
	}
}
