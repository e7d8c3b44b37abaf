/*
 * Shows the result screen after a race or mission. It picks the player's placement image and moves
 * it toward an end marker. It then reveals four star results for this run, followed by four
 * all-time results, on a fixed timeline, each with a pitched sound. popUp captures first-race
 * status, resets every star sprite, loads the star states from the mission or race, and hides
 * gameplay objects before opening the base menu. doingEval gates the animation in safeUpdate and
 * is cleared on every close. Retry despawns and restarts the same mission or race; close despawns
 * it and goes to the garage.
 */
using UnityEngine;

public class Landenex_Eval : LandenexMenu {

	public static Landenex_Eval self;

	public GameObject[] img_eval_sources;
	public GameObject img_eval;
	public GameObject img_eval_start;
	public GameObject img_eval_end;
	public float img_eval_speed = 2;

	private bool gotInitialPosition = false;
	private float evalTime = 0;

	private bool blippedStar1 = false;
	private bool blippedStar2 = false;
	private bool blippedStar3 = false;
	private bool blippedStar4 = false;

	private bool blippedStar1a = false;
	private bool blippedStar2a = false;
	private bool blippedStar3a = false;
	private bool blippedStar4a = false;

	/// <summary>
	/// Indexed [row][star]. Row 2 drives this run's stars, and rows 1 and 2 together drive the
	/// all-time stars, so at least three rows of four values are needed.
	/// </summary>
	private bool[][] recentStarVals;

	public GameObject[] starSpritesOn;
	public GameObject[] starSpritesOff;
	public GameObject[] alltimeOn;
	public GameObject[] alltimeOff;
	
	/// <summary>
	/// Counts popUp calls across all instances; nothing in this class resets it.
	/// </summary>
	public static int startCount = 0;
	
	public bool wasFirstRace = false;
	
	public GameObject[] panels;
	
	public GameObject[] buttons;
	
	private bool ignoreButtonPress = false;
	private int buttonPresses = 0;

	public static void show() {
		Debug.Log("Showtrace");
		LandenexManager.show("landenex_eval");
	}
	
	public static bool doingEval = false;

	public override void safePoppingUp ()
	{
		// gotInitialPosition is never set in this class, so this block runs on every popping-up
		// frame.
		if (!gotInitialPosition) {
			FrameTicker.fullUpdateFrames = 25;
			// Competitor 0 is treated as the player. img_eval_sources needs six entries, and a
			// position outside 0–5 hides all of them and leaves img_eval unchanged.
			int pos = RaceManager.getPositionForCompetitor(0);
			for (int i=0; i<6; i++) {
				if (i == pos) {
					img_eval = img_eval_sources[i];
					img_eval.SetActive(true);
				} else {
					img_eval_sources[i].SetActive(false);
				}
			}
			// Places the image at the start marker so doEval moves it from there.
			img_eval.transform.localPosition = img_eval_start.transform.localPosition;
			img_eval.transform.localEulerAngles = img_eval_start.transform.localEulerAngles;
			
			this.GetComponent<UIPanel>().UpdateAnchors();
		}
		base.safePoppingUp ();
	}

	public override void safeUpdate ()
	{
		if (doingEval) {
			doEval ();
		}
	}

	public void doEval() {
		// Moves a fixed fraction of the remaining distance each frame. At speed 2 and 60 fps that
		// fraction is 1/30, so the image slows as it nears the end marker and never passes it.
		img_eval.transform.localPosition 	+= (img_eval_end.transform.localPosition-img_eval.transform.localPosition) * Time.deltaTime * img_eval_speed;
		img_eval.transform.localEulerAngles += (img_eval_end.transform.localEulerAngles-img_eval.transform.localEulerAngles) * Time.deltaTime * img_eval_speed;
		
		
		evalTime += Time.deltaTime;

		// No star results are revealed after a first race, which shows panel 1 instead.
		if (!wasFirstRace) {
			// Each flag makes its reveal happen once per popUp. If one frame crosses several
			// thresholds, they all fire in that frame.
			if (evalTime > 1.0f && !blippedStar1) {
				blippedStar1 = true;
				bool winner = recentStarVals[2][0];
				// The pitch is set after Play: 1.1 for a won star and 0.9 otherwise.
				GetComponent<AudioSource>().Play();
				GetComponent<AudioSource>().pitch = (winner) ? (1.1f) : (0.9f);
				starSpritesOn[0].SetActive(winner);
				starSpritesOff[0].SetActive(!winner);
				starSpritesOn[0].GetComponent<UISprite>().alpha = 1;
				starSpritesOff[0].GetComponent<UISprite>().alpha = 1;
			}

			if (evalTime > 1.25f && !blippedStar2) {
				blippedStar2 = true;
				bool winner = recentStarVals[2][1];
				GetComponent<AudioSource>().Play();
				GetComponent<AudioSource>().pitch = (winner) ? (1.1f) : (0.9f);
				starSpritesOn[1].SetActive(winner);
				starSpritesOff[1].SetActive(!winner);
				starSpritesOn[1].GetComponent<UISprite>().alpha = 1;
				starSpritesOff[1].GetComponent<UISprite>().alpha = 1;
			}

			if (evalTime > 1.5f && !blippedStar3) {
				blippedStar3 = true;
				bool winner = recentStarVals[2][2];
				GetComponent<AudioSource>().Play();
				GetComponent<AudioSource>().pitch = (winner) ? (1.1f) : (0.9f);
				starSpritesOn[2].SetActive(winner);
				starSpritesOff[2].SetActive(!winner);
				starSpritesOn[2].GetComponent<UISprite>().alpha = 1;
				starSpritesOff[2].GetComponent<UISprite>().alpha = 1;
			}
			
			if (evalTime > 1.75f && !blippedStar4) {
				blippedStar4 = true;
				bool winner = recentStarVals[2][3];
				GetComponent<AudioSource>().Play();
				GetComponent<AudioSource>().pitch = (winner) ? (1.1f) : (0.9f);
				starSpritesOn[3].SetActive(winner);
				starSpritesOff[3].SetActive(!winner);
				starSpritesOn[3].GetComponent<UISprite>().alpha = 1;
				starSpritesOff[3].GetComponent<UISprite>().alpha = 1;
			}
			
			if (evalTime > 1.85f && !blippedStar1a) {
				
				
				blippedStar1a = true;
				// An all-time star counts as won if row 2 or row 1 has it.
				bool winner = recentStarVals[2][0] || recentStarVals[1][0];
				GetComponent<AudioSource>().Play();
				GetComponent<AudioSource>().pitch = (winner) ? (1.1f) : (0.9f);
				alltimeOn[0].SetActive(winner);
				alltimeOff[0].SetActive(!winner);
				alltimeOn[0].GetComponent<UISprite>().alpha = 1;
				alltimeOff[0].GetComponent<UISprite>().alpha = 1;
			}
			
			if (evalTime > 1.95f && !blippedStar2a) {
				blippedStar2a = true;
				bool winner = recentStarVals[2][1] || recentStarVals[1][1];
				GetComponent<AudioSource>().Play();
				GetComponent<AudioSource>().pitch = (winner) ? (1.1f) : (0.9f);
				alltimeOn[1].SetActive(winner);
				alltimeOff[1].SetActive(!winner);
				alltimeOn[1].GetComponent<UISprite>().alpha = 1;
				alltimeOff[1].GetComponent<UISprite>().alpha = 1;
			}
			
			if (evalTime > 2.05f && !blippedStar3a) {
				blippedStar3a = true;
				bool winner = recentStarVals[2][2] || recentStarVals[1][2];
				GetComponent<AudioSource>().Play();
				GetComponent<AudioSource>().pitch = (winner) ? (1.1f) : (0.9f);
				alltimeOn[2].SetActive(winner);
				alltimeOff[2].SetActive(!winner);
				alltimeOn[2].GetComponent<UISprite>().alpha = 1;
				alltimeOff[2].GetComponent<UISprite>().alpha = 1;
			}
			if (evalTime > 2.14f && !blippedStar4a) {
				blippedStar4a = true;
				bool winner = recentStarVals[2][3] || recentStarVals[1][3];
				GetComponent<AudioSource>().Play();
				GetComponent<AudioSource>().pitch = (winner) ? (1.1f) : (0.9f);
				alltimeOn[3].SetActive(winner);
				alltimeOff[3].SetActive(!winner);
				alltimeOn[3].GetComponent<UISprite>().alpha = 1;
				alltimeOff[3].GetComponent<UISprite>().alpha = 1;
			}

		}
	}
	
	public void gotoPanel(int inVal){
		for (int i=0; i<panels.Length; i++) {
			if (i != inVal) {
				panels[i].SetActive(false);
			} else {
				panels[i].SetActive(true);
			}
		}
	}

	public override void popUp(){
		
		foreach (GameObject G in buttons) {
			G.SetActive(true);
		}
		
		// Captured before being cleared, so only the first evaluation after the first race sees
		// it.
		wasFirstRace = RaceManager.isFirstRace;

		RaceManager.isFirstRace = false;
		
		// Panel 1 for a first race, panel 0 otherwise.
		gotoPanel(((wasFirstRace)?(1):(0)));

		++startCount;
		
		Instructor.flash("", false, false);
		Instructor.flash("", false, false);
		Instructor.flash("", false, false);
		
		doingEval = true;
		self = this;
		
		GameManager.Instance.hideAllPrefabs();
		
		if (policeSirens.Instance!=null) {
			if (policeSirens.Instance.moop_enabled) {
				policeSirens.Instance.ToggleSirens();
			}
		}
		
		StateManager.evalOpened();
		
		evalTime = 0;

		blippedStar1 = false;
		blippedStar2 = false;
		blippedStar3 = false;
		blippedStar4 = false;
		
		starSpritesOn[0].SetActive(false);
		starSpritesOn[1].SetActive(false);
		starSpritesOn[2].SetActive(false);
		starSpritesOn[3].SetActive(false);
		
		starSpritesOff[0].SetActive(false);
		starSpritesOff[1].SetActive(false);
		starSpritesOff[2].SetActive(false);
		starSpritesOff[3].SetActive(false);

		blippedStar1a = false;
		blippedStar2a = false;
		blippedStar3a = false;
		blippedStar4a = false;
		
		alltimeOn[0].SetActive(false);
		alltimeOff[0].SetActive(false);
		alltimeOn[1].SetActive(false);
		alltimeOff[1].SetActive(false);
		alltimeOn[2].SetActive(false);
		alltimeOff[2].SetActive(false);
		alltimeOn[3].SetActive(false);
		alltimeOff[3].SetActive(false);

		
		// Every star sprite starts hidden and half transparent; doEval activates one of each pair
		// and makes it fully opaque.
		float invisAmount = 0.5f;
		
		starSpritesOn[0].GetComponent<UISprite>().alpha = invisAmount;
		starSpritesOff[0].GetComponent<UISprite>().alpha = invisAmount;
		starSpritesOn[1].GetComponent<UISprite>().alpha = invisAmount;
		starSpritesOff[1].GetComponent<UISprite>().alpha = invisAmount;
		starSpritesOn[2].GetComponent<UISprite>().alpha = invisAmount;
		starSpritesOff[2].GetComponent<UISprite>().alpha = invisAmount;
		starSpritesOn[3].GetComponent<UISprite>().alpha = invisAmount;
		starSpritesOff[3].GetComponent<UISprite>().alpha = invisAmount;

		alltimeOn[0].GetComponent<UISprite>().alpha = invisAmount;
		alltimeOff[0].GetComponent<UISprite>().alpha = invisAmount;
		alltimeOn[1].GetComponent<UISprite>().alpha = invisAmount;
		alltimeOff[1].GetComponent<UISprite>().alpha = invisAmount;
		alltimeOn[2].GetComponent<UISprite>().alpha = invisAmount;
		alltimeOff[2].GetComponent<UISprite>().alpha = invisAmount;
		alltimeOn[3].GetComponent<UISprite>().alpha = invisAmount;
		alltimeOff[3].GetComponent<UISprite>().alpha = invisAmount;


		// The mission check tests lastMission, but the stars are read from currentMission.
		if (MissionManager.lastMission != null) {
			recentStarVals = MissionManager.currentMission.getStarStates();
			Debug.Log("Mission mode = true");
		} else {
			recentStarVals = RaceManager.currentRace.getStarStates();
			Debug.Log("Mission mode = false");
		}


		SoundHandler.playClip(SoundHandler.Sounds.woo);
		
		// Runs last. base.popUp does nothing if the menu is already up or opening, but the resets
		// above still take effect.
		base.popUp();
	}

	public override void didPopUp ()
	{
		FrameTicker.fullUpdateFrames = 25;
		this.GetComponent<UIPanel>().UpdateAnchors();
		base.didPopUp ();
		// Called after base.didPopUp, once the menu is fully up.
		AdHandler.doPreload ();
	}

	public override void popDown (bool forced = false)
	{
		// Cleared first, so doEval stops at once and nothing animates during the shrink.
		doingEval = false;
		
		base.popDown (forced);
	}
	public override void didPopDown (bool forced = false)
	{
		doingEval = false;
		
		base.didPopDown (forced);
	}
	
	public override void buttonPressed (string inString)
	{
		// Unrecognised button names reach neither branch below and are ignored.
		ignoreButtonPress = false;
		if (inString == "btn_eval_retry") {
			evalRetry ();
		}
		
		if (inString == "btn_eval_close") {
			evalClose();
		}
	}

	public void evalRetry(){
		// Mission mode is decided by whether lastMission is set.
		bool missionMode = MissionManager.lastMission != null;
		
		if (missionMode) {
			MissionManager.lastMission.deSpawn();
			
			if (!doingEval) {
				Debug.LogError ("Landenex_Eval recieved a press while no menu visible");
			}
		} else {
			// In race mode this requires RaceManager.lastRace to be set.
			RaceManager.lastRace.deSpawn();
		}
		
		// Closes through the static self, which popUp set to the last opened instance.
		self.popDown(false);
		
		StateManager.evalClosed();
		
		if (missionMode) {
			// Restarts the mission held by MissionStarter rather than lastMission.
			MissionManager.MissionStarted(MissionStarter.currentMisison, true);
			MissionStarter.self.refreshUIElements();
			MissionStarter.self.showGO();
		} else {
			RaceManager.startRace( RaceManager.lastRace );
		}
		nextCloseGoesToGarage = false;
	}
	
	public static bool nextCloseGoesToGarage = false;

	/// <summary>
	/// Static, so it can run without an open menu; with self null it still despawns and goes to the
	/// garage.
	/// </summary>
	public static void evalClose(bool returnToMenu = true)
	{
		bool missionMode = MissionManager.lastMission != null;
		Debug.Log ("MissionMode? " + missionMode);
		if (missionMode) {
			MissionManager.lastMission.deSpawn();

			if (!doingEval) {
				Debug.LogError( "Mission starter recieved a press while no menu visible" );
			}
		} else if (RaceManager.lastRace != null) {
			RaceManager.lastRace.deSpawn();
		} else {
			Debug.Log ("Can't wipe last race");
		}
		
		doingEval = false;
		
		// Unity's null check skips this when no instance was opened or it has been destroyed.
		if (self) {
			self.popDown(false);
		}
		
		StateManager.evalClosed();
		
		// Passing false shows the HUD before the garage button is sent; the garage step runs
		// either way.
		if(!returnToMenu){
			Screen_Manager.Instance.ShowHud(false, true);
		}
		
		Screen_Manager.Instance.buttonPressed("global_garage");
	}

}
