/*
 * Checks the boot: the loading menu, the device check and its quality label, and the first garage
 * with the starter car. It also checks the play count and the opening menu on a second run of the
 * same game.
 */
using System;
using Xunit;

public class BootTests {
	[Fact]
	public void BootLoadsTheLevelDetectsTheDeviceAndOpensTheGarage() {
		using (var game = new GameRun()) {
			string run = game.Play("look Menus", "wait 0.6", "look UIRoot", "wait 4", "labels",
				"click btn_yes", "look Menus", "look garage", "labels");
			Assert.Contains("This is your 1 play!\n", run);
			Assert.Contains("> look Menus\n  landenex_loading\n", run);
			Assert.Contains("> look UIRoot\n  Loading\n", run);
			Assert.Contains("[engine] Loaded scene scene_TheCrazy", run);
			Assert.Contains("txt_hi: Hi quality", run);
			Assert.Contains("> look Menus\n  landenex_purchase\n", run);
			Assert.Contains("Car_Starter(Clone)", run);
			Assert.Contains("txt_info: This one's a freebie!", run);
			// The detected quality is saved as an int preference.
			Assert.Contains("quality\tint\t0", game.Prefs);

			// A second Play on the same game keeps the saved preferences, so the play count
			// reaches 2, and btn_no leads to the settings menu.
			run = game.Play("wait 4", "click btn_no", "look Menus");
			Assert.Contains("This is your 2 play!\n", run);
			Assert.Contains("> look Menus\n  landenex_settings\n", run);
		}
	}

	// The device check measures its 90 frames once; with no menu up there is no last menu; loading the drift city asks
	// for its own scene (which the host does not have).
	[Fact]
	public void TheCheckMeasuresOnceNoMenuHasNoLastMenuAndTheDriftCityLoadsItsScene() {
		using (var game = new GameRun()) {
			var seen = new System.Collections.Generic.List<object>();
			// Reads framesCounted through dynamic from the static self field, after 4 s and again
			// 1 s later.
			Action<Func<string, Type>> frames = type => seen.Add(((dynamic)type("Landenex_Detect").GetField("self").GetValue(null)).framesCounted);
			string run = game.Play("wait 4", frames, "wait 1", frames, (Action<Func<string, Type>>)(type => {
				type("LandenexManager").GetMethod("hideAllMenus").Invoke(null, null);
				seen.Add(((dynamic)type("LandenexManager").GetField("self").GetValue(null)).gotLastMenu);
				((dynamic)type("Screen_Manager").GetField("Instance").GetValue(null)).GotoLoading(false);
			}), "wait 3");
			// Both reads give 90, so the count stops at 90. The false is gotLastMenu after
			// hideAllMenus.
			Assert.Equal(new object[] { 90, 90, false }, seen);
			Assert.Contains("Scene 'scene_TheCity' couldn't be loaded", run);
		}
	}
}
