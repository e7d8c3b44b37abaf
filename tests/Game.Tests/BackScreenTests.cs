/*
 * Drives a GameRun with text commands and checks the transcript that Play returns: analytics
 * events, banner and interstitial ad lines, sounds, opened URLs and the UI children that look
 * lists. Each test makes its own GameRun in a using block. Setting Prefs between two Play calls
 * starts the next run with those saved values. An Action<Func<string, Type>> step runs code inside
 * the game, given a lookup of its types by name.
 */
using System;
using Xunit;

public class BackScreenTests {
	[Fact]
	public void BackKeyOpensTheQuitDialogWhoseButtonsAnswer() {
		using (var game = new GameRun()) {
			// Escape opens the back screen and rate opens the store page. Escape then leaves by
			// the hardware button, no returns to the game and yes quits, with UIRoot looked at
			// after each.
			string run = game.Play("wait 4", "click btn_yes", "key Escape", "look UIRoot", "click backscreen_rate",
				"key Escape", "look UIRoot", "key Escape", "click backscreen_no", "look UIRoot", "key Escape", "click backscreen_yes", "look UIRoot");
			// Opening logs its analytics event and then hides the banner. Leaving shows the banner
			// again at the top.
			Assert.Contains("> key Escape\nAnalytics event: Backscreen / Opened backscreen /  / 0\nBanner ad hidden", run);
			Assert.Contains("> look UIRoot\n  BackScreen\n  Menus\n", run);
			Assert.Contains("Open URL: http://play.google.com/store/apps/details?id=com.example.stuntracer", run);
			Assert.Contains("Return to game (Hardware btn) /  / 0\nBanner ad shown (ad-unit/banner, SmartBanner, Top).\n> look UIRoot\n  Menus\n", run);
			Assert.Contains("Backscreen / Return to game /  / 0\nBanner ad shown (ad-unit/banner, SmartBanner, Top).\n> look UIRoot\n  Menus\n", run);
			// The run ends at Application.Quit, so nothing is logged after the quit.
			Assert.EndsWith("Backscreen / Quit /  / 0\nApplication.Quit\n", run);
		}
	}

	[Fact]
	public void EachMenuPlacesTheBannerAndAPurchaseHidesIt() {
		using (var game = new GameRun()) {
			string[] commands = { "wait 4", "click btn_yes", "click btn_settings", "click btn_back" };
			string run = game.Play(commands);
			// InRange needs the bottom banner line to fall between the settings click and the back
			// click. A missing line gives IndexOf -1, which fails it.
			int settings = run.IndexOf("> click btn_settings"), back = run.IndexOf("> click btn_back");
			Assert.InRange(run.IndexOf("Banner ad shown (ad-unit/banner, SmartBanner, Bottom)."), settings, back);
			Assert.Contains("Banner ad shown (ad-unit/banner, SmartBanner, Top).", run.Substring(back));
			// Each Prefs line is a name, a type and a value split by tabs. With this purchase
			// saved, the same commands show no banner at all.
			game.Prefs = "bought_one_thing\tint\t1\n";
			Assert.DoesNotContain("Banner ad shown", game.Play(commands));
		}
	}

	[Fact]
	public void HouseAdShowsTheBannerItHoldsAndATapOpensIt() {
		using (var game = new GameRun()) {
			string run = game.Play("wait 4", "click btn_yes", "look landenex_purchase", "click ias_advert", "key Escape", "look BackScreen", "click backscreen_ias");
			// The tap on ias_advert in the purchase menu logs nothing before the next command.
			Assert.Contains("  ias_advert\n> click ias_advert\n> key Escape", run);
			// The look lists backscreen_ias with ias_banner beside it. The tap logs an IAS Clicks
			// event naming the game and the back screen, then opens the market link.
			Assert.Contains("  backscreen_ias: ias_banner\n> click backscreen_ias\n"
				+ "Analytics event: IAS Clicks / com.example.stuntracer (backscreen) / market://details?id=com.example.other / 0\n"
				+ "Open URL: market://details?id=com.example.other\n", run);
		}
	}

	[Fact]
	public void AnalyticsLogsTheScreensTheGameShows() {
		using (var game = new GameRun()) {
			// The click echoes the button's name before the Garage screen is logged.
			Assert.Contains("> click btn_yes\nbtn_yes\nAnalytics screen: Garage\n", game.Play("wait 4", "click btn_yes"));
		}
	}

	[Fact]
	public void MusicPlaysTheGarageClipUnderTheMenus() {
		using (var game = new GameRun()) {
			Assert.Contains("Play sound: music_garage\n", game.Play("wait 4", "click btn_yes"));
		}
	}
	// In play: free roam from the race select (the race branch's menus and HUD).
	static readonly string[] toPlay = { "wait 4", "click btn_yes", "click btn_gotoRaces", "click btn_notutorial", "click btn_freeplay" };

	/// <summary>
	/// Puts the steps that reach free roam in front, so every command given runs in play.
	/// </summary>
	static string[] InPlay(params string[] commands) {
		return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(toPlay, commands));
	}

	[Fact]
	public void InPlayTheCountdownShowsAnInterstitialBetweenTheLoadingScreen() {
		using (var game = new GameRun()) {
			// Reads the countdown labels and the screen 121 s into play, then waits 3 s for the
			// ad. The last wait ends with a second interstitial loaded and shown.
			string run = game.Play(InPlay("wait 121", "labels", "look UIRoot", "wait 3", "look UIRoot", "wait 181"));
			Assert.Contains("> click btn_freeplay\nPause sound: music_garage\n", run);
			// Mid-countdown the third line carries a colour tag, and LoadingAd replaces the HUD.
			Assert.Contains("  txt_line1: Ad loading...\n  txt_line2: Ad in 1...\n  txt_line3: [88FFFFFF]Ad in 2...[-]\n> look UIRoot\n  LoadingAd\n", run);
			Assert.Contains("> wait 3\nInterstitial ad shown (ad-unit/interstitial).\n> look UIRoot\n  MobileHUD\n", run);
			Assert.EndsWith("> wait 181\nLoading interstitial..\nInterstitial ad shown (ad-unit/interstitial).\n", run);
		}
	}

	[Fact]
	public void TheCountdownWaitsOutTheBackScreenAndStopsAfterAPurchase() {
		using (var game = new GameRun()) {
			// The back screen stays up through the first 130 s, and the text before the return
			// line holds no interstitial. If the return line is missing, IndexOf gives -1 and
			// Substring throws.
			string run = game.Play(InPlay("key Escape", "wait 130", "key Escape", "wait 125"));
			Assert.DoesNotContain("Interstitial ad shown", run.Substring(0, run.IndexOf("Return to game (Hardware btn)")));
			Assert.Contains("Interstitial ad shown", run);
			game.Prefs = "bought_one_thing\tint\t1\n";
			// After a purchase the countdown never starts.
			Assert.DoesNotContain("Ad in", game.Play(InPlay("wait 130")));
		}
	}

	[Fact]
	public void BeforeARaceAReadyInterstitialShowsAndTheRaceClipPlays() {
		using (var game = new GameRun()) {
			// The race is picked through vs0 and play. The interstitial comes 3 s later, and the
			// race music 8 s after that.
			string run = game.Play("wait 4", "click btn_yes", "click btn_gotoRaces", "click btn_notutorial", "click vs0", "click btn_play", "wait 3", "wait 8");
			Assert.Contains("> wait 3\nInterstitial ad shown (ad-unit/interstitial).\n> wait 8\nPlay sound: music_race\n", run);
		}
	}

	// A banner holder shown before the cross-promotion service is up waits for it.
	[Fact]
	public void HouseAdWaitsForTheServiceToBeUp() {
		using (var game = new GameRun()) {
			// The lambda is cast so it can go into Play's list of steps. It clears
			// IAS_Manager.Instance by reflection, and the run then ends with nothing logged in the
			// following second.
			string run = game.Play("wait 4", "click btn_yes", (Action<Func<string, Type>>)(type => type("IAS_Manager").GetField("Instance").SetValue(null, null)), "wait 1");
			Assert.EndsWith("> wait 1\n", run);
		}
	}
}
