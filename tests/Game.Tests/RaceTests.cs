using System.Linq;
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
}
