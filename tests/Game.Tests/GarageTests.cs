/*
 * Drives the garage through GameRun.Play with typed commands and checks the printed labels and the
 * PlayerPrefs saved afterwards. Most tests prefix their commands with toGarage through Then. Tests
 * that must run code between commands write the prefix out by hand, because Then takes only
 * strings. Some tests seed Prefs before a start to set progress, and each test uses its own
 * GameRun, so its prefs file starts empty.
 */
using System;
using System.Reflection;
using Xunit;

public class GarageTests {
	/// <summary>
	/// Waiting four seconds and then tapping btn_yes leaves the game in the garage, where every
	/// test here begins.
	/// </summary>
	static readonly string[] toGarage = { "wait 4", "click btn_yes" };

	/// <summary>
	/// Copies toGarage and then the given commands into one new array; for example, Then("labels")
	/// gives { "wait 4", "click btn_yes", "labels" }.
	/// </summary>
	static string[] Then(params string[] commands) {
		var all = new string[toGarage.Length + commands.Length];
		toGarage.CopyTo(all, 0);
		commands.CopyTo(all, toGarage.Length);
		return all;
	}

	[Fact]
	public void BrowsingShowsEachVehicleAndSelectingOneIsKept() {
		using (var game = new GameRun()) {
			string run = game.Play(Then("click next", "wait 2", "labels", "click btn_selectcar", "look garage", "click prev", "click btn_selectcar", "click prev", "labels"));
			Assert.Contains("txt_info: Drive [DFC960]10[-]km to unlock!", run);
			Assert.Contains("slider_speed: 0.60", run);
			// The first select is tried on the locked distance vehicle, whose select button is not
			// active, so the click finds nothing to press.
			Assert.Contains("> click btn_selectcar\nNo active object named btn_selectcar", run);
			Assert.Contains("Car_Cruiser(Clone)", run);
			Assert.Contains("txt_info: Earn [DFC960]6[-][E5E500] stars[-]:star: to unlock.", run);
			// The later select on the starting vehicle is what gets saved, as id 0.
			Assert.Contains("cached_vehicle_id\tint\t0", game.Prefs);
		}
	}

	[Fact]
	public void UnlockRulesOpenVehiclesByDistanceAndPackagesOfTheirColour() {
		using (var game = new GameRun()) {
			// 12000 distance is over the 10 km goal, and two blue packages leave that vehicle one
			// short of its three.
			game.Prefs = "distance_driven\tfloat\t12000\nhighest_nos_cache\tint\t5\nhighest_nos_cache1\tint\t2\n";
			string run = game.Play(Then("click next", "labels", "click btn_selectcar", "click next", "labels", "click next", "labels"));
			Assert.Contains("> click next\n> labels\n  txt_connecting: Connected to Google Play!\n  txt_info: Unlocked!", run);
			Assert.Contains("cached_vehicle_id\tint\t1", game.Prefs);
			Assert.Contains("txt_info: Collect [DFC960]3[-][6464DF] blue [-]packages to unlock. ([DFC960]2[-]/[DFC960]3[-])", run);
			// Split yields one more piece than there are matches, so this requires exactly two
			// unlocked vehicles.
			Assert.Equal(2, run.Split("txt_info: Unlocked!").Length - 1);
			// A second Play on the same GameRun reads the prefs the first one saved, so the
			// selected Cruiser is the car spawned in the garage.
			Assert.Contains("Car_Cruiser(Clone)", game.Play(Then("look garage")));
		}
	}

	[Fact]
	public void RaceStarsOpenTheStarVehicle() {
		using (var game = new GameRun()) {
			game.Prefs = "race_circuit0_star_1\tint\t1\nrace_circuit0_star_2\tint\t1\nrace_circuit0_star_3\tint\t1\nrace_circuit0_star_4\tint\t1\nrace_circuit1_star_1\tint\t1\n";
			// Five race stars give 5/6 on the star vehicle; adding a sixth in the next run unlocks
			// it.
			Assert.Contains("txt_info: Earn [DFC960]6[-][E5E500] stars[-]:star: to unlock. ([DFC960]5[-]/[DFC960]6[-])", game.Play(Then("click prev", "labels")));
			game.Prefs += "race_circuit1_star_2\tint\t1\n";
			Assert.Contains("txt_info: Unlocked!", game.Play(Then("click prev", "labels")));
		}
	}

	[Fact]
	public void TheGarageLeadsToRacesComingSoonAndSettingsAndBack() {
		using (var game = new GameRun()) {
			string run = game.Play(Then("click btn_gotoLevels", "labels", "click gotoMain", "look landenex_purchase", "click btn_gotoRaces", "look Menus",
				"click btn_notutorial", "click btn_options", "look Menus", "click btn_back", "look Menus"));
			Assert.Contains("txt_comingsoon: More levels coming soon!", run);
			Assert.Contains("> look landenex_purchase\n  txt_connecting\n  sub_buttons\n", run);
			Assert.Contains("> look Menus\n  landenex_select\n> click btn_notutorial", run);
			Assert.Contains("> look Menus\n  landenex_settings\n", run);
			Assert.EndsWith("> look Menus\n  landenex_select\n", run);
		}
	}

	[Fact]
	public void TheUnpaidStoreRefusesAPurchaseAndASecondWhileOneIsPending() {
		using (var game = new GameRun()) {
			// The second btn_buy comes while the first purchase is still pending. Once back_error
			// closes the error and the wait passes, the next buy gets the declined answer.
			string run = game.Play(Then("click next", "click btn_buy", "click btn_buy", "labels", "click back_error", "wait 2", "click btn_buy", "wait 2", "labels"));
			Assert.Contains("txt_error: Purchase Error! You cannot start a new purchase while already in an active purchase!", run);
			Assert.Contains("txt_error: Purchase Failed! Payment was declined.", run);
			Assert.DoesNotContain("bought_car_2", game.Prefs);
		}
	}

	[Fact]
	public void APurchaseBeforeTheItemsDataArrivedAsksForAConnection() {
		using (var game = new GameRun()) {
			string run = game.Play("wait 4", (Action<Func<string, Type>>)(type => {
				// Clears the store singleton's private ItemDataReady flag after the start wait and
				// before the garage opens, so the buy sees no item data.
				type("IAB_Manager").GetField("ItemDataReady", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(type("IAB_Manager").GetField("Instance").GetValue(null), false);
			}), "click btn_yes", "click next", "click btn_buy", "labels");
			Assert.Contains("txt_error: Purchase Error! You need an active internet connection to purchase items! (noitemdata)", run);
		}
	}

	// The store pays only here: the test raises the store's answer for the pending purchase.
	[Fact]
	public void APaidPurchaseOpensTheVehicleAndASecondTapSaysItIsOwned() {
		using (var game = new GameRun()) {
			string run = game.Play("wait 4", "click btn_yes", "click next", "click btn_buy", (Action<Func<string, Type>>)(type => {
				object billing = type("IAB_Manager").GetField("Instance").GetValue(null);
				object receipt = Activator.CreateInstance(type("GoogleIABReceipt"));
				type("GoogleIABReceipt").GetField("sku").SetValue(receipt, "bought_car_2");
				// The receipt carries the payload of the active purchase, so it answers the
				// pending buy. Invoking the private static OnPurchaseCompleted delegate delivers
				// it as the store would.
				type("GoogleIABReceipt").GetField("developerPayload").SetValue(receipt, type("IAB_Manager").GetMethod("GetActiveDeveloperPayload").Invoke(billing, null));
				var completed = (Delegate)type("GoogleIABAgent").GetField("OnPurchaseCompleted", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				completed.DynamicInvoke(receipt);
			}), "wait 1", "look landenex_purchase", "click btn_buy", "labels", "click back_error", "labels");
			Assert.Contains("  sub_bought\n", run);
			Assert.Contains("txt_error: You already have this!", run);
			Assert.Contains("txt_info: Unlocked!", run);
			Assert.Contains("bought_bought_car_2\tint\t1", game.Prefs);
			Assert.Contains("cached_vehicle_id\tint\t1", game.Prefs);
		}
	}

	[Fact]
	public void SettingsChoicesAreSavedHighlightedAndBackReturnsToTheOpener() {
		using (var game = new GameRun()) {
			string run = game.Play(Then("click btn_settings", "click btn_quality_2", "click btn_touch", "click btn_sensitivity_2", "labels", "click btn_back", "look Menus"));
			Assert.Contains("btn_quality_2: Low [FFEA04]", run);
			Assert.Contains("btn_touch: Touch [FFEA04]", run);
			Assert.Contains("btn_sensitivity_2: High [FFEA04]", run);
			// Once quality 2 is chosen, btn_quality_0 prints with no highlight tag after its
			// label.
			Assert.Contains("  btn_quality_0: Hi\n", run);
			// Settings was opened from the purchase panel, so back returns there.
			Assert.EndsWith("> look Menus\n  landenex_purchase\n", run);
			Assert.Contains("quality\tint\t2", game.Prefs);
			Assert.Contains("usingAccelerometer\tint\t0", game.Prefs);
			Assert.Contains("SteerSensitivity\tint\t2", game.Prefs);
		}
	}
}
