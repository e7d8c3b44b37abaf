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
			dynamic car = ((dynamic)type("UnityEngine.GameObject").GetMethod("Find").Invoke(null, new object[] { "vehicle spawn parent" })).transform.Find("vspawn_" + k);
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

	// An object made always enabled and then moved to a grid, and on to another, is in that grid alone.
	[Fact]
	public void AnObjectMovedToAGridFromAlwaysEnabledIsInThatGridAlone() {
		using (var game = new GameRun()) {
			string found = "";
			game.Play(toFreeRoam.Concat(new object[] { (Action<Func<string, Type>>)(type => {
				Type manager = type("CObjectManager");
				dynamic cone = ((dynamic)type("UnityEngine.GameObject").GetMethod("Find").Invoke(null, new object[] { "cone" })).GetComponent(type("CGroundBoost"));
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
			Func<string, Type> types = null;
			Func<string, dynamic> find = name => types("UnityEngine.GameObject").GetMethod("Find").Invoke(null, new object[] { name });
			game.Play(toFreeRoam.Concat(new object[] { "press handbrake on", "wait 1", (Action<Func<string, Type>>)(type => {
					types = type;
					dynamic gps = type("PlayerGPSHandler").GetField("self").GetValue(null);
					gps.beginMission(find("mission_0").GetComponent(type("MissionHandler")));
				}), "press handbrake off", "press forward on", "wait 0.5", "press forward off", "press handbrake on", "wait 8", (Action<Func<string, Type>>)(type => {
					line = string.Join(" ", ((System.Collections.IEnumerable)find("PlayerGPS").GetComponent(type("UnityEngine.LineRenderer")).positions).Cast<dynamic>().Select(p => At(p)));
					dynamic car = find("Car_Starter(Clone)").transform.position;
					var dots = new[] { car }.Concat(((System.Collections.IEnumerable)type("UnityEngine.Object").GetMethod("FindObjectsOfType", new[] { typeof(Type) })
						.Invoke(null, new object[] { type("UnityEngine.MeshRenderer") })).Cast<dynamic>().Where(r => r.name == "gps_dot(Clone)" && r.enabled)
						.Select(r => r.transform.position)).ToArray();
					gaps = dots.Skip(1).Select((d, i) => (float)Math.Sqrt(Math.Pow((float)d.x - (float)dots[i].x, 2) + Math.Pow((float)d.z - (float)dots[i].z, 2))).ToArray();
				}) }).ToArray());
			Assert.Equal("(0.0, 20.5, 123.3) (-24.0, 20.0, 33.0)", line);
			Assert.True(gaps.Length == 10 && gaps.Take(9).All(g => Math.Abs(g - 10f) < 0.1f), string.Join(" ", gaps));
		}
	}
}
