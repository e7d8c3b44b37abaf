/*
 * Tests the debug tools and some helper classes. These cover the tap code that opens the log
 * console, the settings menu's debug buttons, the road builder's meshes and side parts, atlas UVs,
 * ActionStateItems and the crash logger's reset event. UVsPickTheirAtlasCells and
 * ActionStateItemsTakeTheStatesGiven call the classes directly; the rest play commands through
 * GameRun.
 */
using System;
using System.Linq;
using BralaRa;
using UnityEngine;
using Xunit;

public class DebugTests {
	// The code's screen quarters: 1 and 3 left of three quarters across, 3 and 4 in the upper middle band.
	static string[] Taps(string code) {
		// Each character becomes a tap. x is 800 for '1' or '3' and 1100 otherwise; y is 500 for
		// '3' or '4' and 600 otherwise. So '2' gives "tap 1100 600" and '3' gives "tap 800 500".
		return code.Select(q => "tap " + (q == '1' || q == '3' ? "800" : "1100") + " " + (q == '3' || q == '4' ? "500" : "600")).ToArray();
	}

	[Fact]
	public void TapsInTheCodeOpenTheConsoleWhoseButtonsClearAndCloseIt() {
		using (var game = new GameRun()) {
			// The first code, ending in 1, leaves gui empty. The second, ending in 4, opens the
			// console, whose buttons are then pressed by their labels.
			string run = game.Play(Taps("1234223432344231").Concat(new[] { "gui" }).Concat(Taps("1234223432344234"))
				.Concat(new[] { "gui", "gui Hide Cam", "gui Clear", "gui", "gui Screenie", "gui Close", "gui" }).ToArray());
			Assert.Contains("> gui\n> tap", run);
			Assert.Contains("> gui\n  Logger active. Click for detailed information.\n  ** Log ", run);
			// After Clear the log lines are gone and only the header and buttons remain.
			Assert.Contains("> gui Clear\n> gui\n  Logger active. Click for detailed information.\n  Close\n  Clear\n  Unhide\n  Screenie\n  Move\n", run);
			Assert.Contains("> gui Screenie\nScreenie Attempted...\n", run);
			Assert.EndsWith("> gui Close\n> gui\n", run);
		}
	}

	[Fact]
	public void DebugButtonsUnlockChangeTheDistanceAndClearTheSettings() {
		using (var game = new GameRun()) {
			// Two adds and one subtract leave 5 km. That shows as 5000 in the log and as 5 of 10
			// km on the next car. prefs then lists highest_nos_cache.
			string run = game.Play("wait 4", "click btn_yes", "click btn_settings", "click unlock_all", "click add_distance",
				"click add_distance", "click sub_distance", "gui", "click btn_back", "click btn_gotoCars", "click next", "labels", "prefs");
			Assert.Contains("> gui\n  Logger active. Click for detailed information.\n", run);
			Assert.Contains("Removed 5km. Distance is now 5000", run);
			Assert.Contains("txt_info: Drive [DFC960]10[-]km to unlock! ([DFC960]5[-]/[DFC960]10[-])", run);
			Assert.Contains("highest_nos_cache = 150", run);

			// Clearing empties every saved preference and quits at once.
			run = game.Play("wait 4", "click btn_yes", "click btn_settings", "click clear_settings");
			Assert.Contains("Settings cleared...\nApplication.Quit", run);
			Assert.Equal("", game.Prefs);

			// The debug clear shows a message first, and is given 6 s before the quit and the
			// empty Prefs are checked.
			run = game.Play("wait 4", "click btn_yes", "click btn_settings", "click btn_debugclear", "wait 6");
			Assert.Contains("The game will close momentarily.", run);
			Assert.Contains("Application.Quit", run);
			Assert.Equal("", game.Prefs);
		}
	}

	[Fact]
	public void RoadBuilderMakesLinkedSectionMeshes() {
		using (var game = new GameRun()) {
			// The first command has no road to link to, so it only logs an error. After the
			// six-number command, road and its linked section each get a mesh of the same size.
			string run = game.Play("road 10 0 40", "road 0 0 0 0 0 20", "road 10 0 40");
			Assert.Contains("> road 10 0 40\nNo road to link a section to\n> road 0 0 0 0 0 20\n", run);
			Assert.Matches(@"> road 10 0 40\n(.*\n)*  road: road_[\d.]+ 384 vertices, 192 triangles\n  rd_RoadSection_1: road_[\d.]+ 384 vertices, 192 triangles\n", run);
		}
	}

	// A road turned to face along x, with a side trigger on user layer 9, barrier posts and lights: the trigger is on layer
	// 9, the posts' boxes are square to the road (their sides along x) and the left light faces across it.
	[Fact]
	public void ARoadsSideTriggerTakesItsLayerAndItsPostsAndLightsFaceAlongIt() {
		using (var game = new GameRun()) {
			string built = "";
			game.Play("road 0 0 0 20 0 0", (Action<Func<string, Type>>)(type => {
				dynamic road = GameRun.Find(type, "road").GetComponent(type("BralaRa.MCRoad"));
				road.gameObject.AddComponent(type("UnityEngine.MeshRenderer"));
				road.turnStart = road.turnEnd = 90f;
				road.useSideColliderLeft = true;
				// This is a mask with bit 9 set, i.e. 512, and the trigger is expected on layer
				// index 9.
				road.sideColliderLayer = 1 << 9;
				road.leftBarrierPosts = road.hasLightsLeft = true;
				road.updateAll();
				dynamic a = road.leftPostBottoms[0], b = road.leftPostBottoms[1];
				dynamic light = road.myLights[0].transform.forward;
				// InvariantCulture keeps a dot as the decimal point, whatever the machine's
				// locale.
				built = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} ({1:0.0}, {2:0.0}) ({3:0.0}, {4:0.0})", (int)road.triggerObject.layer,
					(float)(b.x - a.x), (float)(b.z - a.z), (float)light.x, (float)light.z);
			}));
			// The first two left posts differ by 0.1 in x and by nothing in z. The light's forward
			// is (0, -1) in x and z.
			Assert.Equal("9 (0.1, 0.0) (0.0, -1.0)", built);
		}
	}

	// The atlas cells: road tiles are thirds of the sheet, row by row; house skins are eighths, the ninth (8) on in the upper half.
	[Fact]
	public void UVsPickTheirAtlasCells() {
		var uv = new Vector2[8];
		// setUV fills UVs from the start index and returns the next free one, 0 to 4 and then 4 to
		// 8. The call at 8 on an 8-long array also returns 8.
		Assert.Equal(4, RoadUVs.setUV(0, uv, RoadUVs.roadTypes.JUNCTION, false, false, -1, 0.4f));
		Near(0.3332, 0.3832, uv[0]);
		Near(0.6664, 0.4498, uv[2]);
		Assert.Equal(8, RoadUVs.setUV(4, uv, RoadUVs.roadTypes.WARNING, true, true));
		Near(0.6664, 0.9996, uv[4]);
		Assert.Equal(8, RoadUVs.setUV(8, uv, RoadUVs.roadTypes.WARNING));
		var tris = new int[6];
		// The quad from vertex 4 splits into triangles 4-5-6 and 4-6-7, and the next free index is
		// 6.
		Assert.Equal(6, RoadUVs.setTri(4, 0, tris, true));
		Assert.Equal(new[] { 4, 5, 6, 4, 6, 7 }, tris);
		// Skin 10 starts at u 1.375 and skin 8 at 1.125, which is 0.125 per skin, an eighth of the
		// sheet.
		Assert.Equal(4, HouseUVs.setUV(0, uv, 10, HouseUVs.type.window));
		Near(1.375, 0.75, uv[0]);
		Near(1.25, 0.875, uv[2]);
		Assert.Equal(4, HouseUVs.setUV(0, uv, 8, HouseUVs.type.window));
		Near(1.125, 0.75, uv[0]);
	}

	// A shorter list of states sets the checks that it reaches; the others keep theirs.
	[Fact]
	public void ActionStateItemsTakeTheStatesGiven() {
		var checks = new ActionStateItems();
		checks.items.Add(new ActionStateChecks(false, "first"));
		checks.items.Add(new ActionStateChecks(true, "second"));
		// The list holds one state, so only item 0 is set, and item 1 keeps its true.
		checks.UpdateItems(new System.Collections.Generic.List<bool> { true });
		Assert.True(checks.items[0].State && checks.items[1].State);
	}

	[Fact]
	public void CrashLoggerLogsAResetCarThroughAnalytics() {
		using (var game = new GameRun()) {
			string run = game.Play("wait 4", "click btn_yes", "click btn_gotoRaces", "click btn_notutorial", "click btn_freeplay", "press reset on");
			// Resetting the car logs a CarRestoredNormal0 event whose data begins with the values
			// shown.
			Assert.Contains("> press reset on\nAnalytics event: CarRestoredNormal0 / ||[[0.00||0.50||", run);
		}
	}

	/// <summary>
	/// xUnit's precision overload rounds both values to 4 decimals before comparing them.
	/// </summary>
	static void Near(double x, double y, Vector2 v) {
		Assert.Equal(x, v.x, 4);
		Assert.Equal(y, v.y, 4);
	}
}
