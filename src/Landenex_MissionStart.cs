/*
 * Intro card shown before a mission or race. popUp re-arms the countdown flags, stamps
 * poppedUpTime and builds the title, then safeUpdate types the description out one character at a
 * time. For races, safeUpdate also drives a timed sequence from poppedUpTime: HUD at 1.8 s, "3" at
 * 2 s, camera back to the player at 2.5 s, "2", "1", "GO", and an automatic btn_play at 5.5 s.
 * doingIntro is true from popUp until pop-down, and buttonPressed moves the mission or race into
 * play or cancels a mission.
 */
using UnityEngine;

public class Landenex_MissionStart : LandenexMenu 
{
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UIWidget walkie_start;
	public UIWidget walkie_end;
	public UIWidget walkie_ingame;
	public float walkieSpeed = 0.5f;
	public float minUpdateTime = 0.05f;
	public float blinkSpeed;
	bool flip;
	public GameObject blinkText;
	UIWidget blinkWidget;
	float lastUpdateTime;
	/// <summary>
	/// For missions, a value above -1 arms the five-second camera handoff in safeUpdate, which sets
	/// it back to -1 so it runs once.
	/// </summary>
	float poppedUpTime = -1;
	bool firstAdvert = true;
	int charsCopied;
	/// <summary>
	/// One-shot flags, one per countdown step; being static they are shared, and popUp clears them
	/// all before each intro.
	/// </summary>
	public static bool race_doneX = false;
	public static bool race_done3 = false;
	public static bool race_done2 = false;
	public static bool race_done1 = false;
	public static bool race_doneGo = false;
	public static bool race_camSwitch = false;
	public static bool race_transferred = false;
	public static bool doingIntro = false;

	//show()
	public static void show()
	{
		LandenexManager.show("landenex_missionstart");
	}
	
	// Use this for initialization
	public override void safeStart() 
	{
		blinkWidget = blinkText.GetComponent<UIWidget>();
	}
	
	// Update is called once per frame
	public override void safeUpdate () 
	{
		FrameTicker.fullUpdateFrames = 25;

		// blinkSpeed works as a timer, not a speed: every 0.5 s it resets and the blink text
		// alternates between full and almost zero alpha.
		blinkSpeed += Time.deltaTime;
		if (blinkSpeed>0.5f) {
			blinkSpeed = 0;

			blinkWidget.alpha = (blinkWidget.alpha<0.5)?1:0.00001f;
		}

		if (MissionManager.currentMission != null) {
			MissionManager.currentMission.refreshStart ();
		}
		
		if (MissionManager.currentMission != null) {
			// Typewriter effect: at most once per minUpdateTime the label is rebuilt from the
			// first charsCopied characters. With 0.05 s and a 40-character text, the whole text
			// appears after about 2 s; the <= bound lets the last pass include the final
			// character.
			if (charsCopied <= MissionStarter.currentMisison.missionText.Length && Time.time > lastUpdateTime+minUpdateTime) {
				string val = string.Empty;
				for (int i = 0; i < charsCopied; ++ i) {
					val += MissionStarter.currentMisison.missionText[i];
				}
				descriptionLabel.text = val;
				charsCopied++;

				lastUpdateTime = Time.time;
			}

			// Five seconds after pop-up, the camera follows the first AI car and CamSmoothFollow
			// tracks that car's rigidbody.
			if (poppedUpTime > -1 && Time.time > poppedUpTime + 5) {
				MissionStarter.currentMisison.getFirstAICar().sendToCamera(false);
				CamSmoothFollow.rigidBodyOverride = MissionStarter.currentMisison.getFirstAICar().GetComponent<Rigidbody>();
				poppedUpTime = -1;
			}
		}

		if (RaceManager.currentRace != null) {

			RaceManager.currentRace.refreshStart();
		}

		if (RaceManager.currentRace != null) {

			// The race branch is paced against raceDescription's length, but the label receives
			// the star summary text built below.
			if (charsCopied <= RaceManager.currentRace.raceDescription.Length && Time.time > lastUpdateTime+minUpdateTime) {
				
				var myDesc = ":star::star::star: - Finish [ffff60]Top 3[-]";

				myDesc += "\n:star: - " + RaceManager.currentRace.miniStringForBonusType(RaceManager.currentRace.myBonusType);

				// The first race replaces the star summary with a no-stars line.
				if (RaceManager.isFirstRace) {
					myDesc = ":nostar: No stars here! Strap in, driver.";
				}
									
				string val = string.Empty;

				for (int i = 0; i < charsCopied; ++ i) {
					if (i < myDesc.Length) {
						val += myDesc[i];
					}
				}
				descriptionLabel.text = myDesc;
				charsCopied++;
				
				lastUpdateTime = Time.time;
			}

			// Each step below fires on the first frame past its offset from poppedUpTime and sets
			// its own flag so it never repeats until popUp clears it. When didPopUp adds 3 s for
			// an interstitial, the whole sequence shifts later.
			if (!race_doneX) {
				if (Time.time > poppedUpTime + 1.8f) {
					race_doneX = true;
					Screen_Manager.Instance.ShowHud (true, false);
				}
			}

			if (!race_done3) {
				if (Time.time > poppedUpTime + 2.0f) {
					race_done3 = true;
					Instructor.flash(string.Empty, false, false);
					Instructor.flash(string.Empty, false, false);
					Instructor.flash(TT.red("3"), false, false);
				}
			}

			// At 2.5 s the camera returns to the player car, and clearing the override stops it
			// from tracking the AI car's rigidbody.
			if (!race_camSwitch) {
				if (Time.time > poppedUpTime + 2.5f) {
					race_camSwitch = true;
					Motorcycle_Controller.playerCar.sendToCamera(false);

					CamSmoothFollow.rigidBodyOverride = null;
				}
			}

			if (!race_done2) {
				if (Time.time > poppedUpTime + 3.0f) {
					race_done2 = true;
					Instructor.flash(TT.red("2"), false, false);
				}
			}
			
			if (!race_done1) {
				if (Time.time > poppedUpTime + 4.0f) {
					race_done1 = true;
					Instructor.flash(TT.red("1"), false, false);
				}
			}
			
			if (!race_doneGo) {
				if (Time.time > poppedUpTime + 5.0f) {
					race_doneGo = true;
					Instructor.flash(string.Empty, false, false);
					Instructor.flash(string.Empty, false, false);
					Instructor.flash("GO", false, false);

					// The interstitial is requested only when Landenex_Detect.qualityLevel is 1 or
					// lower.
					if (Landenex_Detect.qualityLevel <= 1) {
						AdHandler.showInterstitial(true);
					}

				}
			}
			
			// At 5.5 s the intro closes itself through the same path as pressing play.
			if (!race_transferred) {
				if (Time.time > poppedUpTime + 5.5f) {
					race_transferred = true;
					Instructor.flash(string.Empty, false, false);
					Instructor.flash(string.Empty, false, false);
					buttonPressed("btn_play");
				}
			}
		}
	}

	public override void safePoppingUp ()
	{
		FrameTicker.fullUpdateFrames = 25;
	}
	
	public override void popUp ()
	{
		doingIntro = true;

		race_done1 = false;
		race_done2 = false;
		race_done3 = false;
		race_doneX = false;
		race_doneGo = false;
		race_camSwitch = false;
		race_transferred = false;

		poppedUpTime = Time.time;
	
		// Race and mission numbers start at zero, so they are shown plus one and padded to two
		// digits: raceNumber 4 gives "05", and 11 gives "12". The race number is used whenever a
		// race is active.
		var numberText = "" +  ((RaceManager.currentRace != null ? RaceManager.currentRace.raceNumber : MissionManager.currentMission.missionNumber)+1);
		
		if (numberText.Length == 1) {
			numberText = "0" + numberText;
		}

		// For the title, an active mission is checked before a race; with neither active the title
		// reads "Loading...".
		if (MissionManager.currentMission != null) {
			titleLabel.text = "[ffff88]" + numberText + "[-] : " + MissionManager.currentMission.missionTitle + "!";
		} else if (RaceManager.currentRace != null) {
			if (RaceManager.isFirstRace) {
				titleLabel.text = "[ffff88] Quick Tutorial [-]";
			} else {
				titleLabel.text = "[ffff88]" + numberText + "[-] : " + RaceManager.currentRace.raceTitle + "!";
			}
		} else {
			titleLabel.text = "Loading...";
		}

		// Resetting charsCopied restarts the typewriter. The walkie widgets are hidden, and the
		// in-game one is moved to the start widget's pose.
		charsCopied = 0;
		descriptionLabel.text = "...";
		walkie_start.alpha = 0;
		walkie_end.alpha = 0;
		walkie_ingame.alpha = 0;
		walkie_ingame.transform.localPosition = walkie_start.transform.localPosition;
		walkie_ingame.transform.localEulerAngles = walkie_start.transform.localEulerAngles;

		StateManager.evalIntroOpened ();

		if (RaceManager.currentRace != null) {
			// The race stays in INTRO until btn_play sets it to PLAYING.
			RaceManager.currentRace.myState = RaceHandler.RaceState.INTRO;
		}

		base.popUp ();
	}
	
	public override void didPopUp ()
	{
		// If an interstitial is ready, it is forced now and the countdown is pushed 3 s later so
		// it does not run under the ad.
		if (AdHandler.interstitialReady) {
			GameManager.Instance.forceInterstitial(false);
			poppedUpTime+=3f;
		}

		firstAdvert = false;
		base.didPopUp ();
	}
	
	public override void popDown (bool forced = false)
	{
		doingIntro = false;
		base.popDown (forced);
	}
	
	public override void didPopDown (bool forced = false)
	{
		doingIntro = false;
		base.didPopDown (forced);
	}
	
	public override void buttonPressed (string inString)
	{
		// Play closes the card, moves an active mission to state_get_contraband and an active race
		// to PLAYING, and sets Screen_Manager.debugTimer.
		if (inString == "btn_play") {
			popDown (false);

			if (MissionManager.currentMission != null) {
				MissionManager.currentMission.currentState = MissionHandler.MissionState.state_get_contraband;
			}

			if (RaceManager.currentRace != null) {
				RaceManager.currentRace.myState = RaceHandler.RaceState.PLAYING;
			}

			Screen_Manager.debugTimer = 0.1f;
		}
		// Cancel acts only during a mission: it closes the card, reports the intro closed, ends
		// the mission with true and flashes a cancel message.
		if (inString == "btn_cancel" && MissionManager.currentMission != null) {
			popDown (false);
			StateManager.evalIntroClosed();
			MissionManager.MissionEnded(MissionManager.currentMission, true);
			Instructor.flash("Mission " + TT.red("cancelled!"), false, false);
		}
	}
}
