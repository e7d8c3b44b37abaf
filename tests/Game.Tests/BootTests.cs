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
			Assert.Contains("quality\tint\t0", game.Prefs);

			run = game.Play("wait 4", "click btn_no", "look Menus");
			Assert.Contains("This is your 2 play!\n", run);
			Assert.Contains("> look Menus\n  landenex_settings\n", run);
		}
	}
}
