using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class FreeRoamTests {
	const string Car = " Car_Starter(Clone)";

	static object[] Play(params object[] steps) {
		return new object[] { "wait 4", "click btn_yes", "click btn_gotoRaces", "click btn_notutorial", "click btn_freeplay" }.Concat(steps).ToArray();
	}

	// Prints where the object of that name is, to the metre: the physics engine's part that no command shows.
	static Action<Func<string, Type>> Where(string name) {
		return type => {
			dynamic at = GameRun.Find(type, name).transform.position;
			Console.WriteLine("  " + name + " at " + Math.Round((double)at.x) + " " + Math.Round((double)at.y) + " " + Math.Round((double)at.z));
		};
	}

	static int Count(string run, string text) {
		return Regex.Matches(run, Regex.Escape(text)).Count;
	}

	[Fact]
	public void PackagesAreCountedInTheirGroupsAndStayCollectedAfterARestart() {
		using (var game = new GameRun()) {
			string run = game.Play(Play("trigger package_a" + Car, "labels", "trigger package_b" + Car, "labels", "trigger package_blue" + Car, "labels"));
			Assert.Contains("Analytics event: Unlocks_Group0 / Items Collected : 1 /", run);
			Assert.Contains("txt_line1:   [DFC960]1[-][FFFFFF] of [-][DFC960]3[-]\n  txt_line2:  Packages:", run);
			Assert.Contains("txt_line1:   [DFC960]2[-][FFFFFF] of [-][DFC960]3[-]\n  txt_line2:  Packages:", run);
			Assert.Contains("txt_line2:  [6464DF]Blue Packages[-]:", run);
			Assert.Contains("collected_coin_release_package_a\tint\t1", game.Prefs);
			Assert.Contains("highest_nos_cache\tint\t2", game.Prefs);
			Assert.Contains("highest_nos_cache1\tint\t1", game.Prefs);
			run = game.Play(Play("look !_NOSParent", "trigger package_a" + Car));
			Assert.Contains("  package_0_collected\n  package_0_collected\n  package_0_new\n  package_1_collected\n", run);
			Assert.DoesNotContain("CC_Trig", run);
		}
	}

	// With the pools off (the start's first step turns them off), a collected package's model is put away all the same.
	[Fact]
	public void APackageIsCollectedWithThePoolsOff() {
		using (var game = new GameRun()) {
			Action<Func<string, Type>> noPools = type => type("PoolManager").GetField("useCache").SetValue(null, false);
			string run = game.Play(new object[] { noPools }.Concat(Play("trigger package_a" + Car, "look !_NOSParent")).ToArray());
			Assert.Contains("> look !_NOSParent\n  package_0_new(Clone)\n  package_0_new(Clone)\n  package_1_new(Clone)\n", run);
			Assert.EndsWith("  Zombie_Group_3_woo!\n  package_0_collected(Clone)\n", run);
		}
	}

	// The cone is spent for 8 s, the boost pad, launch pad and portal fire again on the next pass (the portal
	// takes the car back to the start of the road).
	[Fact]
	public void PadsConesLaunchPadsAndPortalsFireAndRearm() {
		using (var game = new GameRun()) {
			string run = game.Play(Play("trigger cone" + Car, "trigger cone" + Car, "trigger boost_pad" + Car, "labels", "wait 1",
				"trigger launch_pad" + Car, Where(Car.Trim()), "trigger portal" + Car, Where(Car.Trim()), "wait 1",
				"trigger launch_pad" + Car, Where(Car.Trim()), "trigger portal" + Car, Where(Car.Trim()),
				"trigger cone" + Car, "trigger boost_pad" + Car));
			Assert.Equal(2, Count(run, "Play sound: snd_popcone"));
			Assert.Equal(2, Count(run, "Play sound: snd_weap_rocket"));
			Assert.Equal(2, Count(run, "  Car_Starter(Clone) at 0 0 46\n"));
			Assert.Equal(2, Regex.Matches(run, @"Car_Starter\(Clone\) at 0 ([89]|1\d) \d+\n").Count);
		}
	}

	// A traffic car on the launch pad leaves the player's car on the road and the pad ready for it.
	[Fact]
	public void ALaunchPadFiresForThePlayersCarAlone() {
		using (var game = new GameRun()) {
			string run = game.Play(Play("wait 0.5", "trigger launch_pad vspawn_3", Where(Car.Trim()), "trigger launch_pad" + Car, Where(Car.Trim())));
			Assert.Matches(@"> trigger launch_pad vspawn_3\n  Car_Starter\(Clone\) at 0 0 \d+\n", run);
			Assert.Matches(@"> trigger launch_pad Car_Starter\(Clone\)\n  Car_Starter\(Clone\) at 0 [1-9]\d* \d+\n", run);
		}
	}

	// A part of the car that broke off and vanished is back, and working, after the car's reset.
	[Fact]
	public void ABrokenPartWorksAgainAfterAReset() {
		using (var game = new GameRun()) {
			dynamic joint = null;
			string state = "";
			game.Play(Play((Action<Func<string, Type>>)(type => {
					dynamic part = Activator.CreateInstance(type("UnityEngine.GameObject"), "tail_light");
					part.transform.parent = GameRun.Find(type, Car.Trim()).transform;
					joint = part.AddComponent(type("MonitorJoint"));
				}), "wait 0.5", (Action<Func<string, Type>>)(type => joint.breakSequence()), "wait 5", "press reset on",
				(Action<Func<string, Type>>)(type => state = joint.myState + " " + joint.enabled)));
			Assert.Equal("STATE_NORMAL True", state);
		}
	}

	// A mine fires once; the goal keeps the fewest hits.
	[Fact]
	public void TheMinefieldCountsHitsToTheGoalAndKeepsTheFewest() {
		using (var game = new GameRun()) {
			string[] field = { "wait 5", "trigger minefield_start" + Car, "labels", "look Mine_Parent", "trigger mine_source" + Car,
				"trigger mine_source" + Car,
				"trigger minefield_goal" + Car, "labels" };
			string run = game.Play(Play(new[] { "trigger minefield_goal" + Car, "labels" }.Concat(field).ToArray()));
			Assert.Contains("txt_line1: Please start a new game at the other side!", run);
			Assert.Contains("txt_line1: Avoid hidden mines - reach the [40EE40]goal ramp[-]! ", run);
			Assert.Contains("> look Mine_Parent\n" + string.Concat(Enumerable.Repeat("  mine_source\n", 10)) + ">", run);
			Assert.Equal(1, Count(run, "Hit a mine!"));
			Assert.Contains("txt_line1: [FFFFFF]Score: [-][40EE40]1[-][FFFFFF] hits![-][FFFFFF]  Best: [-][40EE40]1[-]\n  txt_line2: [40EE40]New Record![-]", run);
			Assert.Contains("best_mine_score\tint\t1", game.Prefs);
			run = game.Play(Play(field));
			Assert.Contains("Best: [-][40EE40]1[-]\n  txt_line2: [40EE40]Finished![-]", run);
		}
	}

	// Pitches the car to that angle, as the physics engine would turn it in the air.
	static Action<Func<string, Type>> Pitch(float angle) {
		return type => {
			dynamic car = GameRun.Find(type, Car.Trim());
			car.transform.eulerAngles = (dynamic)Activator.CreateInstance(type("UnityEngine.Vector3"), angle, 0f, 0f);
		};
	}

	// The starter car does simple stunts only: the launch pad's jump with a flip in the air sets all three records.
	[Fact]
	public void TheStarterCarsJumpBigAirAndFlipSetRecords() {
		using (var game = new GameRun()) {
			string run = game.Play(Play("wait 3", "trigger launch_pad" + Car, "ground" + Car + " off", "wait 0.5", Pitch(90f), "wait 0.05",
				Pitch(135f), "wait 0.05", Pitch(180f), "wait 0.05", "labels", Pitch(0f), "ground" + Car + " on", "wait 0.2", "labels", "wait 0.5", "labels"));
			Assert.Matches(@"txt_jump: Jump: \[DFC960\]\d\d\.\d\d\[-\]m\n  txt_air: Big Air: \[DFC960\]\d\d\.\d\d\[-\]m\n  txt_flips: Flip: x\[DFC960\]1\[-\]\n> ground", run);
			foreach (string label in new[] { "txt_jump", "txt_air", "txt_flips" }) {
				Assert.Contains(label + ": [DFC960]New Record![-]", run);
			}
			Assert.Matches("best_stunt_val_0\tfloat\t\\d\\d\\.", game.Prefs);
			Assert.Matches("best_stunt_val_1\tfloat\t\\d+\\.", game.Prefs);
			Assert.Contains("best_stunt_val_2\tfloat\t1\n", game.Prefs);
			Assert.DoesNotContain("txt_combo:", run);
		}
	}

	// With combos on as well, the starter car's flip is both a simple stunt and a combo's.
	[Fact]
	public void AFlipWithCombosOnIsAlsoASimpleStunt() {
		using (var game = new GameRun()) {
			string run = game.Play(Play((Action<Func<string, Type>>)(type => {
				dynamic car = GameRun.Find(type, Car.Trim());
				car.GetComponent(type("CarMain")).combosEnabled = true;
			}), "wait 3", "trigger launch_pad" + Car, "ground" + Car + " off", "wait 0.5", Pitch(90f), "wait 0.05", Pitch(135f), "wait 0.05", Pitch(180f),
				"wait 0.05", "labels", Pitch(0f), "ground" + Car + " on", "wait 0.2", "labels", "wait 0.5", "labels"));
			Assert.Contains("txt_flips: Flip: x[DFC960]1[-]\n  txt_combo: FrontFlip x 1 h ", run);
			foreach (string label in new[] { "txt_jump", "txt_air", "txt_flips" }) {
				Assert.Contains(label + ": [DFC960]New Record![-]", run);
			}
		}
	}

	// Another car does combos only: a boost and a jump build a combo that ends when idle; the next starts afresh.
	[Fact]
	public void AnotherCarsBoostAndJumpBuildACombo() {
		using (var game = new GameRun()) {
			game.Prefs = "cached_vehicle_id\tint\t1\n";
			string car = " Car_Cruiser(Clone)";
			string run = game.Play(Play("trigger boost_pad" + car, "ground" + car + " off", "labels", "ground" + car + " on", "wait 1", "labels",
				"wait 1.5", "labels", (Action<Func<string, Type>>)(type => type("FenceCollider").GetField("pendingHit").SetValue(null, true)),
				"ground" + car + " off", "ground" + car + " on", "wait 1", "labels"));
			Assert.Contains("txt_combo: Boost x 1 h [DFC960]Jump 27.22m[-]", run);
			Assert.Contains("txt_combo: Boost x 1 g Jump 27.78m[DFC960][-] [FFFFFF]\n  txt_combo_score: 100.00 + 27.78\n> wait 1.5", run);
			Assert.Contains("Most Flips: [DFC960]0[-]\n  txt_combo_score: 100.00 + 27.78\n> ground", run);
			// A new combo that begins with a smash scores from nothing.
			Assert.EndsWith("txt_combo: Smash x 1 g Jump 27.78m[DFC960][-] [FFFFFF]\n  txt_combo_score: 100.00 + 27.78\n", run);
			Assert.DoesNotContain("best_stunt_val", game.Prefs);
			Assert.DoesNotContain("txt_jump: Jump:", run);
		}
	}

	// An AI bike (the motorbike model, no car controller, driven as traffic) rides forwards in free roam.
	[Fact]
	public void AnAIBikeRidesInFreeRoam() {
		using (var game = new GameRun()) {
			float throttle = 0;
			game.Play(Play((Action<Func<string, Type>>)(type => {
				dynamic bike = Activator.CreateInstance(type("UnityEngine.GameObject"), "bike");
				bike.AddComponent(type("UnityEngine.Rigidbody"));
				bike.AddComponent(type("BikeControl")).isAI = true;
				dynamic controller = bike.AddComponent(type("Motorcycle_Controller"));
				controller.isAI = controller.isBike = true;
				controller.simpleMapMarker = (dynamic)Activator.CreateInstance(type("UnityEngine.GameObject"), "bike_marker");
				dynamic agent = bike.AddComponent(type("UnityEngine.AI.NavMeshAgent"));
				bike.AddComponent(type("AIHandler")).NavAgent = agent;
			}), "wait 1", (Action<Func<string, Type>>)(type => throttle = ((dynamic)type("UnityEngine.GameObject").GetMethod("Find")
				.Invoke(null, new object[] { "bike" })).GetComponent(type("BikeControl")).AI_ACCEL)));
			Assert.Equal(1f, throttle);
		}
	}

	// The knocked-out zombie comes back knocked out when next seen, and after a restart.
	[Fact]
	public void AZombieWalksToThePlayerAndIsKnockedOutThePlaneSmashesAndTheSirensToggle() {
		using (var game = new GameRun()) {
			string zombie = "Zombie_Group_3_woo!";
			string run = game.Play(Play(Where(zombie), "wait 1", Where(zombie), "collide " + zombie + Car + " 10", "look !_NOSParent",
				"wait 3", "trigger portal" + Car, "look !_NOSParent",
				"trigger plane_trigger_left" + Car, "trigger plane_trigger_middle" + Car, "look plane",
				"press btn_siren on", "look police_car", "press btn_siren on", "look police_car"));
			Assert.Contains("Zombie_Group_3_woo! at 4 1 80\n", run);
			Assert.Matches(@"Zombie_Group_3_woo! at 3 1 7\d\n", run);
			Assert.Contains("  Zombie_Group_3_woo!_knockingout\n", run);
			Assert.Contains("collected_coin_release_package_green\tint\t1", game.Prefs);
			Assert.Contains("  Zombie_Group_3_woo!_knockedout\n> trigger plane_trigger_left", run);
			Assert.Contains("> look plane\n  right_wing\n  plane_trigger_left", run);
			Assert.Contains("Play sound: snd_siren\n", run);
			Assert.Contains("> look police_car\n  light_red\n  light_blue\n", run);
			Assert.EndsWith("> look police_car\n", run);
			run = game.Play(Play("look !_NOSParent"));
			Assert.Contains("  Zombie_Group_3_woo!_knockedout\n", run);
		}
	}

	// A mission's intro (the mission set as its start sets it, with no race running) shows the mission's number and title;
	// a mission finished late, with a flip and a civilian hit, earns and saves its first star only.
	[Fact]
	public void AMissionsIntroShowsItsTitleAndItsEndSavesTheStarsEarned() {
		Func<string, Type> types = null;
		Func<dynamic> mission = () => GameRun.Find(types, "mission_0")
			.GetComponent(types("MissionHandler"));
		using (var game = new GameRun()) {
			string run = game.Play(Play((Action<Func<string, Type>>)(type => {
					types = type;
					type("MissionManager").GetField("currentMission").SetValue(null, mission());
					type("MissionStarter").GetMethod("SetCurrent").Invoke(null, new object[] { null, mission() });
					type("Landenex_MissionStart").GetMethod("show").Invoke(null, null);
				}), "look Menus", "labels", (Action<Func<string, Type>>)(type => {
					dynamic m = mission();
					m.notifyTimeRanOut();
					m.notifyFlip();
					type("MissionHandler").GetMethod("notifyHitTraffic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(m, null);
					m.end(false);
					Console.WriteLine("stars " + m.numStars);
				})));
			Assert.Contains("> look Menus\n  landenex_missionstart\n", run);
			Assert.Contains("txt_title: [ffff88]01[-] : Training!", run);
			Assert.Contains("stars 1\n", run);
			Assert.Contains("mission_mission_0\tint\t1\n", game.Prefs);
		}
	}
}
