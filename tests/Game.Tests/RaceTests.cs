using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class RaceTests {
	static readonly string[] toSelect = { "wait 4", "click btn_yes", "click btn_gotoRaces" };

	static string[] Play(params string[] commands) {
		return toSelect.Concat(commands).ToArray();
	}

	[Fact]
	public void RaceSelectListsTheRacesAndShowsOneLockedOrOpen() {
		using (var game = new GameRun()) {
			string run = game.Play(Play("look Menus", "look landenex_select", "click btn_notutorial", "labels",
				"click vs1", "labels", "click btn_play", "click btn_back", "click vs0", "labels", "click btn_back", "click btn_back", "look Menus"));
			Assert.Contains("> look Menus\n  landenex_select\n", run);
			Assert.Contains("  panel_tutorial\n", run);
			Assert.Contains("txt_stars: 00/48\n  txt_level: 01\n  txt_level: [F83636]02[-]", run);
			Assert.Contains("txt_title: Get 1 [FFFF80]star[-] in the last race to play!\n  txt_bonus: Bonus: [ffff60]5x[-] airtime boost.", run);
			Assert.Contains("> click btn_play\nPlay sound: snd_ouch\n", run);
			Assert.Contains("txt_title: Circuit 1 - 3 laps\n  txt_bonus: Bonus: [ffff60]No Crashes[-].", run);
			Assert.EndsWith("> look Menus\n  landenex_purchase\n", run);
		}
	}

	// The laps: the player steers round the loop by tilt, and the physics engine reports each lap trigger passed; after
	// each, the player's progress in the race (waypoints passed, with the part to the next) that its place is ranked by.
	static IEnumerable<object> Laps(int laps) {
		Action<Func<string, Type>> progress = type =>
			Console.WriteLine("progress " + (int)((List<float>)type("RaceManager").GetField("_distance_for_competitor").GetValue(null))[0]);
		return Enumerable.Range(0, laps * 8).SelectMany(i => new object[] { "trigger x_race_" + (i + 1) % 8 + " Car_Starter(Clone)", progress });
	}

	[Fact]
	public void ARaceCountsDownLapsToTheResultsThenRetriesAndCloses() {
		using (var game = new GameRun()) {
			string run = game.Play(Play(new[] { "click btn_notutorial", "click vs0", "click btn_play", "labels", "tilt 0.05", "wait 4", "labels",
				"wait 2.5", "labels", "look MobileHUD" }).Concat<object>(Laps(1)).Concat(new[] { "labels" }).Concat(Laps(2))
				.Concat(new[] { "look Menus", "wait 3", "look landenex_eval", "click btn_eval_retry", "look Menus", "wait 9", "press exit on",
				"click btn_eval_close" }).ToArray());
			Assert.Contains("txt_title: [ffff88]01[-] : Circuit 1!\n  txt_description: :star::star::star: - Finish [ffff60]Top 3[-]", run);
			Assert.Contains("txt_line1: [F83636]2[-]\n  txt_line2: [F83636]3[-]", run);
			Assert.Contains("txt_line3: [88FFFFFF]GO[-]", run);
			Assert.Contains("txt_lap: LAP 1/3\n  txt_pos: POS ", run);
			Assert.Contains("  speedometer\n", run);
			Assert.Contains("txt_lap: LAP 2/3", run);
			Assert.Contains("lastlap", run);
			int[] progress = Regex.Matches(run, @"progress (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
			Assert.True(progress.Length == 24 && progress.Select((p, i) => p > i).All(b => b), string.Join(" ", progress));
			Assert.Contains("> look Menus\n  landenex_eval\n", run);
			Assert.Contains("  panel_race\n  img_start", run);
			Assert.Contains("> look Menus\n  landenex_missionstart\n", run);
			Assert.Contains("MissionMode? False\nAnalytics screen: Garage", run);
			// The bonus star (no crash) is won; a top-3 place gives the first three stars that it earns and unlocks race 2.
			Assert.Contains("race_circuit0_star_4\tint\t1", game.Prefs);
			Assert.Equal(game.Prefs.Contains("race_circuit0_star_3\tint\t1"), game.Prefs.Contains("raceunlocked_1\tint\t1"));
		}
	}

	// The bonus star needs the count that the race's text names: five airtime boosts (five jumps of over a second) in race 2,
	// two takedowns (as the player's car reports them) in race 5.
	[Fact]
	public void TheBonusStarNeedsTheCountThatItsTextNames() {
		var jumps = Enumerable.Range(0, 5).SelectMany(i => new[] { "ground Car_Starter(Clone) off", "wait 1", "ground Car_Starter(Clone) on", "wait 2" });
		Action<Func<string, Type>> takedowns = type => {
			dynamic race = type("RaceManager").GetField("currentRace").GetValue(null);
			race.notifyTakedown();
			race.notifyTakedown();
		};
		using (var game = new GameRun()) {
			game.Prefs = "raceunlocked_1\tint\t1\nraceunlocked_4\tint\t1\n";
			game.Play(Play("click btn_notutorial", "click vs1", "click btn_play", "wait 8").Concat(jumps).Concat(Laps(3))
				.Concat(new object[] { "wait 3", "click btn_eval_close", "click btn_gotoRaces", "click vs4", "click btn_play", "wait 8", takedowns })
				.Concat(Laps(3)).ToArray());
			Assert.Contains("race_circuit1_star_4\tint\t1", game.Prefs);
			Assert.Contains("race_circuit4_star_4\tint\t1", game.Prefs);
		}
	}

	// Two races of a level with one number (the last race numbered as the one before it) leave the last slot empty: the
	// first race is still found, the select reopens, counts the stars of the others and the first race starts.
	[Fact]
	public void TwoRacesWithOneNumberLeaveTheOthersToFindCountAndStart() {
		using (var game = new GameRun()) {
			string run = game.Play(Play("click btn_notutorial").Concat(new object[] { (Action<Func<string, Type>>)(type => {
					dynamic last = GameRun.Find(type, "race_11");
					last.GetComponent(type("RaceHandler")).raceNumber = 10;
					type("LevelManager").GetField("hasSortedRaces", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
					Console.WriteLine("first race " + ((dynamic)type("LevelManager").GetMethod("raceForLevel").Invoke(null, new object[] { 0, false })).name);
				}), "click btn_back", "click btn_gotoRaces", "click btn_notutorial", "click vs0", "labels", "click btn_play", "wait 8", "labels" }).ToArray());
			Assert.Contains("first race race_0\n", run);
			Assert.Contains("txt_stars: 00/48\n", run);
			Assert.Contains("txt_title: [ffff88]01[-] : Circuit 1!", run);
			Assert.Contains("txt_lap: LAP 1/3", run);
		}
	}

	// A race cancelled before the player's car has spawned (its Start sets it) ends to its results with no race left running.
	[Fact]
	public void ARaceCancelledBeforeTheCarSpawnsEndsToItsResults() {
		using (var game = new GameRun()) {
			string run = game.Play(Play("click btn_notutorial").Concat(new object[] { (Action<Func<string, Type>>)(type => {
					Type races = type("RaceManager");
					races.GetMethod("startRace").Invoke(null, new object[] { type("LevelManager").GetMethod("raceForLevel").Invoke(null, new object[] { 0, false }) });
					races.GetMethod("cancelRace").Invoke(null, new object[] { false });
					Console.WriteLine("race running " + (races.GetField("currentRace").GetValue(null) != null));
				}), "look Menus" }).ToArray());
			Assert.Contains("race running False\n", run);
			Assert.Contains("> look Menus\n  landenex_eval\n", run);
		}
	}

	static string[] Triggers(params int[] points) {
		return points.Select(i => "trigger x_race_" + i + " Car_Starter(Clone)").ToArray();
	}

	// The tutorial stops time at each prompt until the player answers it: a tap on the screen boosts, a second tap while
	// boosting double-boosts, the brake drifts; after the second drift it ends in its results.
	[Fact]
	public void TheTutorialPromptsBoostAndDriftInSlowMotionThenShowsItsResults() {
		using (var game = new GameRun()) {
			string run = game.Play(Play("click btn_tutorial", "tilt 0.05", "wait 7").Concat(Triggers(1, 2, 3)).Concat(new object[] { "look instructor",
				(Action<Func<string, Type>>)(type => Console.WriteLine("time scale " + Math.Round((float)type("UnityEngine.Time").GetProperty("timeScale").GetValue(null), 2))),
				"press nos_large on", "look instructor" }).Concat(Triggers(4, 5)).Concat(new[] { "look instructor", "press nos_large on",
				"press nos_large on" }).Concat(Triggers(6, 7)).Concat(new[] { "look instructor", "press backward_large on", "press backward_large off" })
				.Concat(Triggers(0, 1, 2, 3, 4, 5, 6, 7)).Concat(new[] { "look instructor", "press backward_large on", "wait 3", "labels" }).ToArray());
			Assert.Contains("> look instructor\n  drift_bg\n  txt_boost_tilt\ntime scale 0\n", run);
			Assert.Contains("> press nos_large on\ndoneboostexample1\n", run);
			Assert.Contains("  txt_boost2_tilt\n> press nos_large on\n> press nos_large on\ndoneboostexample2\n", run);
			Assert.Contains("  txt_drift_tilt\n> press backward_large on\ndonedriftexample1\n", run);
			Assert.Contains("  txt_drift2_tilt\n> press backward_large on\ndonedriftexample2\n", run);
			Assert.Contains("txt_tutorial_done: Tutorial complete!", run);
		}
	}

	// With touch controls, the left and right buttons steer the car (in free roam, away from a race's wrong-way correction,
	// it starts facing +z; a second of left faces it towards -x, then right turns it past +z), the handbrake stops it.
	[Fact]
	public void TouchButtonsSteerTheCarAndTheHandbrakeStopsIt() {
		Action<Func<string, Type>> heading = type => {
			dynamic car = GameRun.Find(type, "Car_Starter(Clone)");
			Console.WriteLine("facing x " + (int)Math.Round(car.transform.forward.x * 100));
		};
		using (var game = new GameRun()) {
			game.Prefs = "usingAccelerometer\tint\t0\n";
			string run = game.Play(Play("click btn_notutorial", "click btn_freeplay", "press forward on", "wait 3").Concat(new object[] { heading,
				"press left on", heading, "press left off", "press right on", "wait 1", heading, "press right off", "press handbrake on", "labels" }).ToArray());
			int[] h = Regex.Matches(run, @"facing x (-?\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
			Assert.True(h[0] == 0 && h[1] < -50 && h[2] > 0, string.Join(" ", h));
			Assert.Contains("speedometer: 0 km/h", run);
		}
	}

	// The AI cars brake into the loop's turns; choosing their next waypoint again, they keep the one they passed.
	[Fact]
	public void TheAICarsBrakeForTurnsAndKeepTheirWaypoints() {
		using (var game = new GameRun()) {
			var brakes = new List<float>();
			var segments = new List<int>();
			Action<Func<string, Type>> sample = type => {
				foreach (dynamic car in ((dynamic)type("RaceManager").GetField("lastRace").GetValue(null)).spawnedCars) {
					brakes.Add((float)car.competitor.WantedBrake);
					segments.Add((int)car.competitor.nextWaypoint.m_Index - (int)car.competitor.currentWaypoint.m_Index);
				}
			};
			game.Play(toSelect.Concat(new object[] { "click btn_notutorial", "click vs0", "click btn_play", "wait 8", sample, "wait 1", sample }).ToArray());
			Assert.True(brakes.Any(b => b > 0), string.Join(" ", brakes));
			Assert.All(segments, d => Assert.Equal(1, d));
		}
	}

	// A random weapon given to the player flickers through the choices (here four times, to the boost) and settles on one.
	[Fact]
	public void ARandomWeaponSettlesOnOne() {
		using (var game = new GameRun()) {
			string weapon = "";
			dynamic player = null;
			Action<Func<string, Type>> pickUp = type => {
				player = GameRun.Find(type, "Car_Starter(Clone)").GetComponent(type("Competitor"));
				foreach (string detail in new[] { "rocketlauncher", "cannon", "stopsign", "oilslick" }) {
					type("Competitor").GetField("weapon_detail_" + detail).SetValue(player, Activator.CreateInstance(type("UnityEngine.GameObject"), detail));
				}
				player.m_weapon_flicker_delay_start = 0.25f;
				player.setRandomWeapon();
			};
			string run = game.Play(toSelect.Concat(new object[] { "click btn_notutorial", "click vs0", "click btn_play", "tilt 0.05", "wait 8", pickUp, "wait 2",
				(Action<Func<string, Type>>)(type => weapon = player.currentWeapon.ToString()) }).ToArray());
			Assert.Equal(5, run.Split("Play sound: snd_popcone").Length - 1);
			Assert.Equal("weapon_boost", weapon);
		}
	}

	// The player's car lands from a jump on the ground at 25 m/s: no crash (it keeps the No Crashes bonus).
	[Fact]
	public void ALandingIsNoCrash() {
		using (var game = new GameRun()) {
			bool crashed = true;
			Action<Func<string, Type>> land = type => {
				dynamic car = GameRun.Find(type, "Car_Starter(Clone)");
				dynamic ground = Activator.CreateInstance(type("UnityEngine.GameObject"), "ground");
				ground.transform.position = car.transform.position - (dynamic)Activator.CreateInstance(type("UnityEngine.Vector3"), 0f, 5f, 0f);
				type("UnityEngine.Engine").GetMethod("ReportCollision").Invoke(null, new object[] { car.transform.Find("Collider").GetComponent(type("UnityEngine.BoxCollider")),
					ground.AddComponent(type("UnityEngine.BoxCollider")), Activator.CreateInstance(type("UnityEngine.Vector3"), 0f, 25f, 0f) });
			};
			game.Play(toSelect.Concat(new object[] { "click btn_notutorial", "click vs0", "click btn_play", "wait 9", land, "wait 1",
				(Action<Func<string, Type>>)(type => crashed = ((dynamic)type("RaceManager").GetField("lastRace").GetValue(null)).didBreakage) }).ToArray());
			Assert.False(crashed);
		}
	}

	// The player's missile, aimed at one AI car, hits another on its way: the car hit spins out, the one aimed at drives on.
	[Fact]
	public void AMissileHitsTheCarItMeets() {
		using (var game = new GameRun()) {
			string spun = "";
			Func<string, Type> types = null;
			Func<string, dynamic> car = name => GameRun.Find(types, name).GetComponent(types("Motorcycle_Controller"));
			Action<Func<string, Type>> launch = type => {
				types = type;
				dynamic puff = type("UnityEngine.Engine").GetMethod("NewPrefab").Invoke(null, new object[] { "puff_spin_wide" });
				puff.AddComponent(type("Puff"));
				type("UnityEngine.Engine").GetMethod("RegisterResource").Invoke(null, new object[] { "puff_spin_wide", puff });
				dynamic missile = Activator.CreateInstance(type("UnityEngine.GameObject"), "missile");
				foreach (string part in new[] { "Rigidbody", "TrailRenderer", "MeshRenderer", "BoxCollider" }) {
					missile.AddComponent(type("UnityEngine." + part));
				}
				missile.AddComponent(type("Missile")).launch(car("XXX_Car_Courier(Clone)"), car("Car_Starter(Clone)"));
			};
			game.Play(toSelect.Concat(new object[] { "click btn_notutorial", "click vs0", "click btn_play", "wait 9", launch, "trigger missile XXX_Car_Cruiser(Clone)",
				(Action<Func<string, Type>>)(type => spun = string.Join(" ", new[] { "XXX_Car_Courier(Clone)", "XXX_Car_Cruiser(Clone)" }.Select(n => car(n).competitor.weaponSpinoutTime > 0))) }).ToArray());
			Assert.Equal("False True", spun);
		}
	}

	[Fact]
	public void TheHudExitCancelsTheRaceToResultsWithNoStarsAndNoUnlock() {
		using (var game = new GameRun()) {
			string run = game.Play(Play("click btn_notutorial", "click vs0", "click btn_play", "wait 9", "press exit on", "look Menus", "wait 3",
				"look panel_race"));
			Assert.Contains("> look Menus\n  landenex_eval\n", run);
			Assert.Contains("  star_run_off_1\n  star_run_off_2\n  star_run_off_3\n  star_run_off_4\n  star_all_off_1\n", run);
			Assert.DoesNotContain("race_circuit0", game.Prefs);
			Assert.DoesNotContain("raceunlocked_1", game.Prefs);
		}
	}

	// A race started from free roam counts down to GO (free roam's mission giver is no running mission); free roam
	// entered from the garage that the race's results went to has its HUD.
	[Fact]
	public void ARaceAfterFreeRoamStartsAndFreeRoamAfterARaceHasItsHud() {
		using (var game = new GameRun()) {
			string run = game.Play(Play("click btn_notutorial", "click btn_freeplay", "wait 3", "press exit on", "click vs0", "click btn_play", "wait 8",
				"labels", "press exit on", "wait 3", "click btn_eval_close", "click btn_gotoRaces", "click btn_freeplay", "look UIRoot"));
			Assert.Contains("txt_line3: [88FFFFFF]GO[-]\n  txt_lap: LAP 1/3\n", run);
			Assert.EndsWith("> look UIRoot\n  MobileHUD\n  BonusText\n  ComboText\n  Menus\n", run);
		}
	}

	// A race shows its own bits and the selector of its layout; the device check has shown the dynamic objects.
	[Fact]
	public void EachRaceShowsItsLayoutsParts() {
		using (var game = new GameRun()) {
			game.Prefs = "raceunlocked_1\tint\t1\n";
			string run = game.Play(Play("click btn_notutorial", "click vs0", "click btn_play", "wait 8", "look RaceSelectorManager", "look level_bits",
				"press exit on", "wait 3", "click btn_eval_close", "click btn_gotoRaces", "click vs1", "click btn_play", "wait 8", "look RaceSelectorManager",
				"look level_bits"));
			Assert.Contains("> look RaceSelectorManager\n  dyn_stuff\n  layout_0\n> look level_bits\n  bits_0\n>", run);
			Assert.EndsWith("> look RaceSelectorManager\n  dyn_stuff\n  layout_1\n> look level_bits\n  bits_1\n", run);
		}
	}

	[Fact]
	public void TheDrivingHudDrivesSwitchesTheCameraResetsAndAsksToLeave() {
		using (var game = new GameRun()) {
			string run = game.Play(Play("click btn_notutorial", "click vs0", "click btn_play", "wait 8", "press changecontrols on", "labels", "press changecontrols on", "press forward on", "labels",
				"press camera on", "press reset on", "labels", "click btn_levelend", "look ConfirmLevelEnd", "click btn_confirm_no", "look UIRoot", "click btn_levelend",
				"look ConfirmLevelEnd", "click btn_confirm_yes", "look Menus", "wait 3", "click btn_eval_close", "look garage", "click btn_gotoRaces",
				"click btn_freeplay", "wait 3", "look UIRoot", "click btn_levelend", "click btn_confirm_yes", "look Menus"));
			Assert.Contains("speedometer: 100 km/h", run);
			Assert.Contains("> press camera on\nAnalytics event: Interior / User chose Exterior", run);
			Assert.Contains("txt_line1: GO!", run);
			Assert.Equal(1, run.Split("txt_paused: Paused").Length - 1);
			Assert.Contains("> look ConfirmLevelEnd\n  txt_confirm\n  btn_confirm_yes\n  btn_confirm_no\n", run);
			// "no" closes the dialog and lets it open again; "yes" cancels the race to its results, whose close goes to the garage,
			// and free roam after it has its HUD; "yes" in free roam goes to the race select.
			Assert.Contains("> look UIRoot\n  MobileHUD\n  BonusText\n  ComboText\n  Menus\n> click btn_levelend\nPause sound: music_race\n> look ConfirmLevelEnd\n  txt_confirm\n", run);
			Assert.Contains("> look Menus\n  landenex_eval\n", run);
			Assert.Contains("> look garage\n  named_turntable_spawnpoint\n  GarageCamera\n  Car_Starter(Clone)\n", run);
			Assert.Contains("> look UIRoot\n  MobileHUD\n  BonusText\n  ComboText\n  Menus\n> click btn_levelend", run);
			Assert.EndsWith("> look Menus\n  landenex_select\n", run);
		}
	}

	// A race button with no target passes its number up to the race select, which opens that race; the preview of a
	// race with no waypoints still runs.
	[Fact]
	public void ARaceButtonWithoutATargetOpensItsRaceWhosePreviewNeedsNoWaypoints() {
		Action<Func<string, Type>> untarget = type => {
			dynamic vs0 = GameRun.Find(type, "vs0");
			vs0.GetComponent(type("LandenexButton")).targetObject = null;
			((dynamic)type("LevelManager").GetMethod("raceForLevel").Invoke(null, new object[] { 0, false }))._waypointList.Clear();
		};
		using (var game = new GameRun()) {
			string run = game.Play(Play("click btn_notutorial").Concat(new object[] { untarget, "click vs0", "labels", "wait 2" }).ToArray());
			Assert.Contains("txt_title: Circuit 1 - 3 laps", run);
		}
	}

	// Back in the garage the HUD refreshes with no car; the camera waits for targets it lacks; a marker follows its
	// target's height within its band near the screen's bottom (60 to 160 up).
	[Fact]
	public void TheHudCopesWithoutACarOrCameraTargetsAndMarkersFollowInTheirBand() {
		var seen = new List<string>();
		dynamic target = null, marker = null;
		Func<string, Type> types = null;
		Func<string, dynamic> make = name => Activator.CreateInstance(types("UnityEngine.GameObject"), name);
		Action<Func<string, Type>> setUp = type => {
			types = type;
			type("Motorcycle_Controller").GetProperty("playerCar").SetValue(null, null);
			type("Instructor").GetMethod("forceCheck").Invoke(null, null);
			dynamic cameras = GameRun.Find(type, "Main Camera").GetComponent(type("CameraSwitch"));
			cameras.targetTransforms.Clear();
			dynamic ui = make("marker_camera").AddComponent(type("UnityEngine.Camera"));
			ui.orthographic = true;
			ui.orthographicSize = 360f;
			target = make("marker_target").transform;
			target.position = (dynamic)Activator.CreateInstance(type("UnityEngine.Vector3"), 0f, -250.5f, 10f);
			marker = make("marker").AddComponent(type("UIFollowTarget"));
			marker.gameCamera = ui;
			marker.uiCamera = ui;
			marker.target = target;
		};
		Action<Func<string, Type>> read = type => {
			seen.Add(((float)marker.transform.localPosition.y).ToString());
			target.position = (dynamic)Activator.CreateInstance(type("UnityEngine.Vector3"), 0f, -280.5f, 10f);
			type("CameraSwitch").GetField("nextDashTarget").SetValue(null, target);
			type("CameraSwitch").GetField("nextFollowTarget").SetValue(null, target);
		};
		using (var game = new GameRun()) {
			game.Play(Play("click btn_notutorial", "click vs0", "click btn_play", "wait 8", "press exit on", "wait 3", "click btn_eval_close")
				.Concat(new object[] { setUp, "wait 1", read, "wait 1", (Action<Func<string, Type>>)(type => {
					seen.Add(((float)marker.transform.localPosition.y).ToString());
					seen.Add(GameRun.Find(type, "Main Camera").GetComponent(type("CameraSwitch")).targetTransforms.Count.ToString());
				}) }).ToArray());
			Assert.Equal(new[] { "-251", "-281", "2" }, seen);
		}
	}
}
