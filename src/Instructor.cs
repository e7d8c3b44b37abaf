/*
 * Drives the in-race HUD from a single scene instance, reachable through the static self that
 * Start assigns. Update counts frames for the lite-mode rate label, runs UpdateUI every frame, and
 * cycles the tutorial hints or the pause overlay. UpdateUI works out from global race state
 * whether the HUD is hidden, then refreshes the drift, lap, position, opponent marker and boost
 * gauge displays. Static flash feeds a three-line scrolling message area, and UpdateUI hides those
 * lines when the display timer runs out. Static helpers add up and periodically save total
 * distance and decide vehicle unlocks, setting forceTick so that the next UpdateUI redraws
 * everything.
 */
using UnityEngine;

public class Instructor : MonoBehaviour 
{
	/// <summary>
	/// Set by flashUnlock and cleared only in Start; while it is true, doFlash drops every message
	/// not flagged as an unlock.
	/// </summary>
	public static bool showingUnlock;
	// Singleton
    public static Instructor self;
	
	/// <summary>
	/// Objects shown while FrameTicker.doingPause is set and hidden otherwise, managed through
	/// updateHideyStuff.
	/// </summary>
	public GameObject[] hideyStuff;
	public GameObject[] touchOnlyObjects;
	
	public UILabel fips;
	/// <summary>
	/// Frame counts for the last six one-second windows, newest first; Update shifts them along
	/// once a second in lite mode.
	/// </summary>
	private float lastFipsTime;
	private int lastFipsFrame;
	private int lastFipsFrame1;
	private int lastFipsFrame2;
	private int lastFipsFrame3;
	private int lastFipsFrame4;
	private int lastFipsFrame5;

	private bool showingHideyStuff;
	
	public GameObject boostText;
    public GameObject boostText_Touch;
	public GameObject boostText2;
    public GameObject boostText2_Touch;
	public GameObject driftText;
    public GameObject driftText_Touch;
	public GameObject driftText2;
    public GameObject driftText2_Touch;
	private float exampleCounter;
	
	public float fuelConsumptionTime;
	public UISprite fuelSpriteBG;
	public UISprite fuelSpriteReal;
	public UISprite fuelSpriteBack;
	
	public UILabel line1;
	public UILabel line2;
	public UILabel line3;
	public UILabel distanceLabel;
	public UILabel NOSLabel;
	public UILabel lapLabel;
	public UILabel posLabel;
	
	public UISprite[] markerSprites;
	public UIFollowTarget[] anchorSprites;
	public UISprite driftBG;

	public GameObject carButton0;
	public GameObject carButton1;
	public GameObject carButton2;
	public GameObject carButton3;
	public GameObject carButton4;
	public GameObject carButton5;
	public GameObject carButton6;
	public GameObject carButton7;
	public GameObject carButton8;

	/// <summary>
	/// Seconds a flashed message stays up; doFlash copies it into currentTime.
	/// </summary>
	private float displayTime = 3.14f;

	/// <summary>
	/// An all-zero value means no previous position yet, so UpdateUI adds no distance on that
	/// frame.
	/// </summary>
	private Vector3 lastPos = Vector3.zero;
	/// <summary>
	/// -1 means nothing has been shown yet, so the next real lap or place always counts as a
	/// change.
	/// </summary>
	private float lastLap = -1;
	private float lastPlace = -1;
	
	public void setCar(int inVal)
	{
		// Stores the requested car for the purchase flow, then switches to the garage screen.
		Debug.LogError("SETCAR IN INSTRUCTOR");
		Landenex_Purchase.autoLoadCarID = inVal;
		Screen_Manager.Instance.buttonPressed("global_garage");
	}
	
	private void showHideyStuff()
	{
		showingHideyStuff = true;
		
		foreach(GameObject g in hideyStuff)
		{
			if(g!=null)
			{
				if(!g.gameObject.activeSelf)
				{
					g.gameObject.SetActive(true);
				}
			}
		}
	}
	public void hideHideyStuff()
	{
		showingHideyStuff = false;
		
		foreach(GameObject g in hideyStuff)
		{
			if(g!=null)
			{
				if(g.gameObject.activeSelf)
				{
					g.gameObject.SetActive(false);
				}
			}
		}
	}

	private void updateHideyStuff()
	{
		bool doShow = FrameTicker.doingPause;
		
		if(doShow != showingHideyStuff)
		{
			if(doShow)
			{
				showHideyStuff();
			}else
			{
				hideHideyStuff();
			}
		}
		
		// Overrides the pause result: with control selection unavailable the objects are hidden
		// every frame.
		if(!StateManager.controlSelectAvailable)
		{
			hideHideyStuff();
		}
	}
	
	public void hideyOnClick()
	{
		Debug.Log("remove hideyonclick");
	}
	
	public void showBoostHint()
	{
        // Only the hint matching the current control scheme is shown, tilt or touch; the hide
        // methods always clear both.
        if (CarMain.accelerometerControls)
        {
            boostText.gameObject.SetActive(true);
        }
        else 
        {
            boostText_Touch.gameObject.SetActive(true);
        }
	}
	public void hideBoostHint()
	{
	    boostText.gameObject.SetActive(false);
        boostText_Touch.gameObject.SetActive(false);
	}

	public void showBoostHint2()
	{
        if (CarMain.accelerometerControls)
        {
            boostText2.gameObject.SetActive(true);
        }
        else 
        {
            boostText2_Touch.gameObject.SetActive(true);
        }
	}
	public void hideBoostHint2()
	{
	    boostText2.gameObject.SetActive(false);
        boostText2_Touch.gameObject.SetActive(false);
	}

	public void showDriftHint()
	{
        if (CarMain.accelerometerControls)
        {
            driftText.gameObject.SetActive(true);
        }
        else 
        {
            driftText_Touch.gameObject.SetActive(true);
        }
	}
	public void hideDriftHint()
	{
	    driftText.gameObject.SetActive(false);
        driftText_Touch.gameObject.SetActive(false);
	}

	public void showDriftHint2()
	{
        if (CarMain.accelerometerControls)
        {
            driftText2.gameObject.SetActive(true);
        }
        else 
        {
            driftText2_Touch.gameObject.SetActive(true);
        }
	}
	public void hideDriftHint2()
	{
	    driftText2.gameObject.SetActive(false);
        driftText2_Touch.gameObject.SetActive(false);
	}
	
	public void fuelConsumed(float inVal = 0.1f)
	{
		// Holds the trailing boost bar in place and fully opaque for one second after each call;
		// UpdateUI compares Time.time against this value.
		fuelConsumptionTime = Time.time + 1f;
	}
	
	public void Update()
	{
		// Each second the label shows the current window's count first, followed by the five older
		// ones. For example, 58 frames in the last second gives "FiPS58,..." before the counts
		// shift and the new window starts at 0.
		if(GameManager.liteMode)
		{
			if(Time.time>lastFipsTime+1f)
			{
				lastFipsTime = Time.time;
				fips.text = "FiPS" + lastFipsFrame + "," + lastFipsFrame1 + "," + lastFipsFrame2 + "," +
							lastFipsFrame3 + "," + lastFipsFrame4 + "," + lastFipsFrame5;
				lastFipsFrame5 = lastFipsFrame4;
				lastFipsFrame4 = lastFipsFrame3;
				lastFipsFrame3 = lastFipsFrame2;
				lastFipsFrame2 = lastFipsFrame1;
				lastFipsFrame1 = lastFipsFrame;
				lastFipsFrame = 0;
			}
			lastFipsFrame++;
		}else
		{
			// Outside lite mode the rate label is only switched off, never updated.
			if(fips.gameObject.activeSelf)
			{
				fips.gameObject.SetActive(false);
			}
		}
		UpdateUI();
		
		// While any tutorial example is active, the matching hints are re-shown every 0.25 s of
		// unscaled time, so this keeps working when the time scale is 0.
		if(RaceManager.doingBoostExample || RaceManager.doingBoostExample2 || RaceManager.doingDriftExample || RaceManager.doingDriftExample2)
		{
			exampleCounter += Time.unscaledDeltaTime;
			
			if(exampleCounter>0.25f)
			{
				// Resetting to 0.001 rather than 0 keeps the counter positive, which the else
				// branch uses to know that hints were shown and must be hidden exactly once.
				exampleCounter = 0.001f;
				if(RaceManager.doingBoostExample)
				{
					showBoostHint();
				}
                if(RaceManager.doingBoostExample2)
				{
					showBoostHint2();
				}
				if(RaceManager.doingDriftExample)
				{
					showDriftHint();
				}
                if(RaceManager.doingDriftExample2)
				{
					showDriftHint2();
				}
			}
		}else
		{
			if(exampleCounter>0f)
			{
				exampleCounter = 0f;
				hideBoostHint();
				hideBoostHint2();
				hideDriftHint();
				hideDriftHint2();
			}
			// Overlay handling runs only when no tutorial example is active.
			updateHideyStuff();	
		}
	}

	public float _currentTime = 0;
	public float currentTime
	{
		get
		{
			return _currentTime;
		}
		set
		{
			_currentTime = value;
		}
	}

	/// <summary>
	/// The saved total is read lazily on the first get. Compound assignments such as += read first,
	/// so the saved value is loaded before this class ever adds to it.
	/// </summary>
	private static bool loadOriginalDistanceValue = true;

	public static float _distanceDriven = 0;
	public static float distanceDriven
	{
		get
		{
			if(loadOriginalDistanceValue)
			{
				loadOriginalDistanceValue = false;
				_distanceDriven = PlayerPrefs.GetFloat("distance_driven", 0f);
			}
			return _distanceDriven;
		}
		set
		{
			_distanceDriven = value;
		}
	}

	private static float lastSaveTime = 0;
	/// <summary>
	/// Writes at most once every 10 seconds of game time; lastSaveTime starts at 0, so no write
	/// happens before Time.time passes 10.
	/// </summary>
	public static void saveDistanceDriven()
	{
		if(Time.time>lastSaveTime+10f)
		{
			PlayerPrefs.SetFloat("distance_driven", distanceDriven);
			lastSaveTime = Time.time;
		}
	}

	private bool firstFrame;
	private float lastDistance;
	private int lastNosCount;
	private int lastNosCount1;
	private int lastNosCount3;

	public static float lastTotalScore = -1f;
	
	private int _lastNumCompletedMissions;

	private int NO2Max;
	private int ffc;

	public UILabel driftLabel;
	public bool lastDrifting;
	public bool lastDriftLabel;
	public float driftTarget;
	public float driftActual;
	public Vector3 lastDriftPos;
	public float totalDriftLength;
	public float lastDriftTime;
	public float driftSpeed = 2f;
	public float crawlSpeed = 1f;

	void Start () 
	{
		self = this;
		
		// lastDistance keeps the total as it stood when this instance started; UpdateUI saves only
		// once the total has grown past it.
		firstFrame = true;
		
		// Reset state of the flash text display
		lastDistance = distanceDriven; 
		// The init flag clears the scroll strings without showing the lines or starting the
		// display timer.
		doFlash("",true);
		
		// Hide the car buttons
		carButton1.gameObject.SetActive(false);
		carButton2.gameObject.SetActive(false);
		carButton3.gameObject.SetActive(false);
		carButton4.gameObject.SetActive(false);
		carButton5.gameObject.SetActive(false);
		carButton6.gameObject.SetActive(false);
		carButton7.gameObject.SetActive(false);
		carButton8.gameObject.SetActive(false);
		showingUnlock = false;
	}
	
	public static bool forceTick;
	
	/// <summary>
	/// Runs UpdateUI straight away only once Start has set self; until then it does nothing.
	/// </summary>
	public static void forceCheck()
	{
		if(self!=null)
		{
			forceTick = true;
			self.UpdateUI ();
		}
	}

	public void Awake()
	{	
		if(lapLabel.gameObject.activeSelf)
		{
			lapLabel.gameObject.SetActive(false);
		}
		if(posLabel.gameObject.activeSelf)
		{
			posLabel.gameObject.SetActive(false);
		}
		if(driftLabel.gameObject.activeSelf)
		{
			driftLabel.gameObject.SetActive(false);
		}
		// Setting forceTick here as well means the first UpdateUI after Awake still does a full
		// refresh, even when forceCheck finds no instance.
		forceTick = true;
		forceCheck();
	}
	
	private bool lastDoHide = false;
	
	public void OnEnable () 
	{
		lapLabel.gameObject.SetActive(false);
		posLabel.gameObject.SetActive(false);
		driftLabel.gameObject.SetActive(false);
		fuelSpriteBG.gameObject.SetActive(false);
		updateTouchObjs();
		
		forceTick = true;
		forceCheck();
	}
	
	/// <summary>
	/// Touch-only controls are active exactly when accelerometer controls are off; null entries are
	/// skipped.
	/// </summary>
	public void updateTouchObjs()
	{
		if(touchOnlyObjects != null && touchOnlyObjects.Length > 0)
		{
			for(int i = 0; i < touchOnlyObjects.Length; ++i)
			{
				if(touchOnlyObjects[i] != null)
				{
					touchOnlyObjects[i].SetActive(!CarMain.accelerometerControls);
				}
			}
		}
	}
	
	public void UpdateUI()
	{
		// ffc only counts UpdateUI calls, including those from forceCheck.
		ffc++;
		
		// figure out if the screen is hidden (different from disabled gameobject)
		bool doHide = false;
		if(ClearSettings.inScreenieMode)
		{
			doHide=true;
		}
		if(RaceManager.doingTutorialEffect)
		{
			doHide = true;
		}
		if(Landenex_MissionStart.doingIntro)
		{
			doHide = true;
		}
		if(!RaceManager.midRace)
		{
			doHide = true;
		}
		
		if(Motorcycle_Controller.playerCar == null)
		{
			doHide = true;
		}
		
		if(showingHideyStuff)
		{
			doHide = true;
		}
		if(Motorcycle_Controller.playerCar != null && Motorcycle_Controller.playerCar.competitor != null)
		{
			if(Motorcycle_Controller.playerCar.competitor.doingTimeeffects)
			{
				doHide = true;
			}
			if(Motorcycle_Controller.playerCar.competitor.doingCinematic)
			{
				doHide = true;
			}
		}
		
		bool doFlash = false;
		// Counts the display timer down in unscaled seconds. When it reaches 0 the flash lines are
		// hidden and clamped there, so a later frame at 0 does not trigger this again.
		if(currentTime>0)
		{
			currentTime-=Time.unscaledDeltaTime;
			
			if(currentTime<=0)
			{
				doFlash = true;
				currentTime = 0;
			}
		}
		if(Landenex_Eval.doingEval)
		{
			doFlash = true;
		}
		
		if(RaceManager.doingTutorialEffect)
		{
			doFlash = true;
		}
		if(showingHideyStuff)
		{
			doFlash = true;
		}
		
		if(doFlash)
		{
			if(line1.gameObject.activeSelf)
			{
				line1.gameObject.SetActive(false);
			}
			if(line2.gameObject.activeSelf)
			{
				line2.gameObject.SetActive(false);
			}
			if(line3.gameObject.activeSelf)
			{
				line3.gameObject.SetActive(false);
			}
			
			// Hiding the flash lines forces a full redraw so the labels that doFlash switched off
			// come back.
			forceTick = true;
		}	
		
		if(doHide)
		{
			if(carButton1.activeSelf)
			{
				carButton1.gameObject.SetActive(false);
			}
			if(carButton2.activeSelf)
			{
				carButton2.gameObject.SetActive(false);
			}
			if(carButton3.activeSelf)
			{
				carButton3.gameObject.SetActive(false);
			}
			if(carButton4.activeSelf)
			{
				carButton4.gameObject.SetActive(false);
			}
			if(carButton5.activeSelf)
			{
				carButton5.gameObject.SetActive(false);
			}
			if(carButton6.activeSelf)
			{
				carButton6.gameObject.SetActive(false);
			}
			if(carButton7.activeSelf)
			{
				carButton7.gameObject.SetActive(false);
			}
			if(carButton8.activeSelf)
			{
				carButton8.gameObject.SetActive(false);
			}
			
			if(lapLabel.gameObject.activeSelf)
			{
				lapLabel.gameObject.SetActive(false);
			}
			if(posLabel.gameObject.activeSelf)
			{
				posLabel.gameObject.SetActive(false);
			}
			if(driftLabel.gameObject.activeSelf)
			{
				driftLabel.gameObject.SetActive(false);
			}
			
			// Slot 0 is left out; it is handled separately below.
			for(int i = 1; i<6; i++)
			{
				if(anchorSprites[i].enabled)
				{
					anchorSprites[i].enabled = false;
				}
			}
		}
		
		// True on the frame the hidden state flips or when a full redraw was asked for; it makes
		// lap, position and drift refresh even if their values did not change. forceTick is used
		// up here.
		bool switchedHideState = (lastDoHide != doHide) || forceTick;
		
		forceTick = false;
		
		lastDoHide = doHide;
		
		Vector3 checkPos = Motorcycle_Controller.playerCar != null ? Motorcycle_Controller.playerCar.transform.position : lastPos;
		if(lastPos.x == 0 && lastPos.y == 0 && lastPos.z == 0)
		{
			lastPos = checkPos;
		}
		float moveSqr = (checkPos-lastPos).sqrMagnitude;
		// Only moves under 44 units in one frame count toward the total. For example, a 3-unit
		// move adds 3, while a 50-unit jump adds nothing and just resets lastPos.
		if(moveSqr < 44 * 44)
		{
			distanceDriven += Mathf.Sqrt(moveSqr);
		}
		lastPos = checkPos;
		if(distanceDriven > lastDistance)
		{
			saveDistanceDriven();
		}
			
		int distance = Mathf.FloorToInt(distanceDriven);
		float valDistance = distance;
		
		// The race widgets update only mid-race, or once on a forced or hide-state refresh.
		if(RaceManager.midRace || switchedHideState)
		{
			if(Motorcycle_Controller.playerCar != null && Motorcycle_Controller.playerCar.competitor != null)
			{
				Competitor playerCompetitor = Motorcycle_Controller.playerCar.competitor;
				
				// handle drift labels
				bool inDrift = Motorcycle_Controller.playerCar.drifting;
				
				if(inDrift)
				{
					lastDriftTime = Time.time;
				}
				
				// The drift label stays up for 2 seconds after the last drifting frame, unless the
				// HUD is hidden.
				bool doShowDrift = Time.time<lastDriftTime+2f && !doHide;
				
				// When the label appears, it starts at left anchor 1.4 and slides toward 0.64.
				if(doShowDrift && !lastDriftLabel)
				{
					driftTarget = 0.64f;
					driftActual = 1.4f;
				}
				
				// A new drift or a forced refresh restarts length measuring from the body's
				// current position. The end of a drift sends the label toward -0.5 instead.
				if((inDrift && !lastDrifting) || switchedHideState)
				{
					lastDriftPos = Motorcycle_Controller.playerCar.body.position;
					totalDriftLength = 0f;	
					driftTarget = 0.64f;
				}else
				if(!inDrift && lastDrifting)
				{
					driftTarget = (-0.50f);
				}
				
				if(inDrift || doShowDrift)
				{
					if(inDrift)
					{
						Vector3 currentPos = Motorcycle_Controller.playerCar.body.position;
						float diff = (currentPos - lastDriftPos).magnitude;
						totalDriftLength += diff;
						lastDriftPos = Motorcycle_Controller.playerCar.body.position;
					}

					driftLabel.text = "DRIFT: "+TT.formatDistance(totalDriftLength);
					float multiplier = driftSpeed;
					// Near its target during a drift, the label moves at crawlSpeed instead of
					// driftSpeed.
					if(Mathf.Abs(driftTarget - driftActual) < 0.14f && inDrift)
					{
						multiplier = crawlSpeed;
					}
					// Exponential ease toward the target. For example, with target 0.64, actual
					// 1.4, a frame time of 0.016 and multiplier 2, the anchor moves by -0.76 ×
					// 0.032 ≈ -0.024 to about 1.376.
					driftActual += (driftTarget-driftActual)*Time.deltaTime*multiplier;
					FrameTicker.fullUpdateFrames = 20;
					driftLabel.leftAnchor.Set(driftActual,driftLabel.leftAnchor.absolute);
					driftLabel.UpdateAnchors();
				}
				
				// A drift of zero length never shows the label.
				if(totalDriftLength==0f)
				{
					doShowDrift = false;
				}
					
				if(driftLabel.gameObject.activeSelf != doShowDrift)
				{
					driftLabel.gameObject.SetActive(doShowDrift);
				}
				
				lastDrifting = inDrift;
				lastDriftLabel = doShowDrift;
				
				int lap = playerCompetitor.currentLap;
				int place = RaceManager.getPositionForCompetitor(0);
				
				// lap indicator only changes on race lap change
				if(lap != lastLap || switchedHideState)
				{
					// actual lap is display lap - must scale it in array range
					int realLap = lap+1;
					// Lap is zero-based; the label shows lap + 1 capped at 3, so lap 0 shows "LAP
					// 1/3" and any lap past 2 still shows 3/3.
					if(realLap>3)
					{
						realLap = 3;
					}

					// do last lap effect
					// check lastLap != -1 to skip the first time we set this
					if(lap != lastLap && lap == 2 && lastLap != -1)
					{
						Debug.Log("lastlap");
						flash(" ");
						flash(" ");
						flash(TT.red("LAST LAP!"));
						realLap = 3;
					}
					
					if(Landenex_MissionStart.doingIntro)
					{
						lapLabel.text = "";
						// Storing -1 during the intro makes the first lap after the intro count as
						// a change, so the label is rebuilt.
						lap = -1;
					}else
					if(RaceManager.isFirstRace)
					{
						lapLabel.text = "LAP 1/1";
					}else
					{
						lapLabel.text = "LAP " + (realLap) + "/" + (3);
					}
					
					if(lapLabel.gameObject.activeSelf != !doHide)
					{
						lapLabel.gameObject.SetActive(!doHide);
					}
				}
				
				// store current race lap for comparison next step
				lastLap = lap;
				
				// place indicator only changes on race place change
				if(place != lastPlace || switchedHideState)
				{
					// internally we measure from 0, the player will see 1
					int displayPlace = place+1;
					
					if(Landenex_MissionStart.doingIntro)
					{
						posLabel.text = "";
						// As with lap, -1 forces a rebuild once the intro ends.
						place = -1;
					}else
					if(RaceManager.isFirstRace)
					{
						posLabel.text = "POS 1/1";
					}else
					{
						posLabel.text = "POS " + (displayPlace) + "/" + (6);
					}
					
					if(posLabel.gameObject.activeSelf != !doHide)
					{
						posLabel.gameObject.SetActive(!doHide);
					}
				}
				
				// store current race place for comparison next step
				lastPlace = place;
				
				float markerDistanceMin = 4f;
				float markerDistanceMax = 400f;
				
				// Slot 0's anchor is always switched off; opponents use slots 1 to 5.
				if(anchorSprites[0].gameObject.activeSelf)
				{
					anchorSprites[0].gameObject.SetActive(false);
				}
				
				for(int i = 1; i<6; i++)
				{
					bool doShowMarker = false;
					
					// An opponent between 4 and 400 units away at an absolute angle above 0.3 gets
					// a full-strength marker. Otherwise, while still in range, showTime halves
					// each frame: 1, 0.5, 0.25 and so on.
					if(playerCompetitor.cachedVehicleDistances[i]>markerDistanceMin && 
						playerCompetitor.cachedVehicleDistances[i]<markerDistanceMax)
					{
						if(Mathf.Abs(playerCompetitor.cachedVehicleAngles[i]) > 0.3f)
						{
							doShowMarker = true;
							anchorSprites[i].showTime = 1.0f;
						}else
						{
							doShowMarker = false;
							anchorSprites[i].showTime *= 0.5f;
						}
					}
					
					// Any positive showTime keeps the marker visible while it fades, but hiding,
					// the first race or the competitor's doShowMarkers flag turn it off.
					doShowMarker = (!doHide && !RaceManager.isFirstRace && (doShowMarker || anchorSprites[i].showTime>0f) && Motorcycle_Controller.playerCar.competitor.doShowMarkers);
	
					if(markerSprites[i].enabled != doShowMarker)
					{
						markerSprites[i].enabled = doShowMarker;
					}
					if(markerSprites[i].gameObject.activeSelf != doShowMarker)
					{
						markerSprites[i].gameObject.SetActive(doShowMarker);
					}
					if(doShowMarker)
					{
						float alpha = Mathf.Clamp01(anchorSprites[i].showTime);
						
						markerSprites[i].alpha = alpha;
						float lerpVal = Mathf.Clamp01(playerCompetitor.cachedVehicleDistances[i]/markerDistanceMin);
						// The scale follows alpha, so a fading marker also shrinks.
						markerSprites[i].transform.localScale = Vector3.one * alpha;
						
						// correct bad target
						if(anchorSprites[i].target == null)
						{
							// A missing follow target is filled from the competitor's cached
							// transform for that slot.
							anchorSprites[i].target = playerCompetitor.cachedVehicleTransforms[i];
							anchorSprites[i].XStart();
						}
					}
				}
				
				// Maps boost fuel onto the sprite fill. Full fuel (1) gives 0.9 and empty fuel (0)
				// gives 0.1, so the gauge never draws fully empty for fuel of 0 or more. The front
				// bar eases toward this value at about its remaining gap per second.
				float fuelMax = Motorcycle_Controller.playerCar.boostFuel*0.8f + 0.10f;
				float fuelCurrent = fuelSpriteReal.fillAmount;
				float fuelBack = fuelSpriteBack.fillAmount;
				
				fuelCurrent += (fuelMax-fuelCurrent)*Time.unscaledDeltaTime;
				
				// After the hold from fuelConsumed runs out, the back bar catches up with the
				// front one and fades toward alpha 0. While the hold is on, it stays frozen and
				// fully opaque, so the amount just spent shows as a trailing band.
				if(Time.time>fuelConsumptionTime)
				{
					fuelBack += (fuelMax-fuelBack)*Time.unscaledDeltaTime;
					
					float goalAlpha = fuelSpriteBack.alpha;
					float actualTarget = 0f;
					goalAlpha += (actualTarget-goalAlpha)*Time.unscaledDeltaTime;
					
					if(fuelSpriteBack.alpha!=goalAlpha)
					{
						fuelSpriteBack.alpha = goalAlpha;
					}
				}else
				{
					if(fuelSpriteBack.alpha!=1f)
					{
						fuelSpriteBack.alpha = 1f;
					}
				}
				
				if(!fuelSpriteBG.gameObject.activeSelf)
				{
					fuelSpriteBG.gameObject.SetActive(true);
				}
				
				if(fuelSpriteReal.fillAmount!=fuelCurrent)
				{
					fuelSpriteReal.fillAmount = fuelCurrent;
				}
				if(fuelSpriteBack.fillAmount!=fuelBack)
				{
					fuelSpriteBack.fillAmount = fuelBack;
				}
				if(CarMain.accelerometerControls && TiltQuat.self!=null)
				{	
					// With tilt controls, the gauge rotates with the smoothed tilt value, 30
					// degrees per unit of weightedXPos.
					fuelSpriteBG.transform.localEulerAngles = new Vector3(0,0,TiltQuat.self.weightedXPos*30f);
				}
				
				if(fuelSpriteBG.gameObject.activeSelf != !doHide)
				{
					fuelSpriteBG.gameObject.SetActive(!doHide);
				}
			}else
			{
				// Without a player competitor, the change trackers are reset, so the next valid
				// frame redraws lap, position and drift from scratch.
				lastDrifting = false;
				lastDriftLabel = false;
				lastLap = -1;
				lastPlace = -1;
			}
		}
	}
	
	void flashUnlock(int inVal)
	{
		// The unlock lines pass isUnlock so they get through the showingUnlock gate that this call
		// just set.
		showingUnlock=true;
		
		flash("",false,true);
		flash(TT.white("Vehicle unlocked!"),false,true);
		flash(TT.blue("Tap")+TT.white(" to play!"),false,true);
	}
	
	private bool doneNosLabel;
	private bool doneUnlock1;
	private bool doneUnlock2;
	private bool doneUnlock3;
	private bool doneUnlock4;
	private bool doneUnlock5;
	private bool doneUnlock6;
	private bool doneUnlock7;
	private bool doneUnlock8;
	
	private bool checkUnlocks(int inCoins, int inLastCoins, float inDistance, float inLastDistance, int nosCount1, int nosCount2, int nosCount3, int nosCount4, int numCompletedMissions, int lastNumCompletedMissions)
	{
		return false;
	}

	private static int getHighestNos5()
	{
		return PlayerPrefs.GetInt("highest_nos5",0);
	}
	private static int getHighestDistance5()
	{
		return PlayerPrefs.GetInt("highest_distance5",0);
	}
	
	public static bool isCarUnlocked(int inCar, int inCoins, float inDistance, int numMissions = 0)
	{
		bool b;

		// A purchase unlocks any car. The key is offset by one, so car 2 checks "bought_car_3".
		if(IAB_Manager.CheckPurchase("bought_car_" + (inCar + 1)))
		{
			return true;
		}
		
		switch(inCar)
		{
			// Cars 0 and 8, and any index outside 1 to 7, are unlocked by default.
			default:
			b = true;
			break;
			
			case 1:
			b = inDistance >= 5000f;
			break;
			
			case 2:
			b = inCoins >= 10;
			break;
			
			case 3:
			b = inCoins >= 5;
			break;
			
			case 4:
			b = inCoins >= 40;
			break;
			
			case 5:
			b = inDistance >= 100000f;
			break;
			
			case 6:
			b = inCoins >= 8;
			break;
			
			case 7:
			b = inDistance >= 150000f;
			break;
			
			case 8:
			b = true;
			break;
		}
		
		return b;
	}
	
	public static string getErrorForCar(int inCar)
	{
		// Refreshes the coin type names first, because the cases below index typeNames by coin
		// type.
		CollectyCoin.updateNames();
		string returnVal = "hi!";
		switch(inCar)
		{
			// The requirement text for cars 1 to 7 is written to match the thresholds in
			// isCarUnlocked, so change both together.
			default:
			returnVal = "This one's a freebie!";
			break;
			
			case 1:
			returnVal = TT.white(" Drive ")+TT.blue(5)+TT.white(" km to unlock!");
			break;
			
			case 2:
			returnVal = TT.blue(10) + " " + CollectyCoin.typeNames[0] + TT.white(" to unlock! (")+TT.blue(CollectyCoin.getNumCollectedCoins(0))+ "/"+TT.blue(CollectyCoin.getNumCoins(0,false))+TT.white(")");
			break;
			
			case 3:
			returnVal = TT.blue(5) + " " + CollectyCoin.typeNames[1] + TT.white(" to unlock! (")+TT.realBlue(CollectyCoin.getNumCollectedCoins(1))+ "/"+TT.realBlue(CollectyCoin.getNumCoins(1,false))+TT.white(")");
			break;
			
			case 4:
			returnVal = TT.blue(40) + " " + CollectyCoin.typeNames[0] + TT.white(" to unlock! (")+TT.blue(CollectyCoin.getNumCollectedCoins(0))+ "/"+TT.blue(CollectyCoin.getNumCoins(0,false))+TT.white(")");
			break;
			
			case 5:
			returnVal = TT.white(" Drive ") + TT.blue(100) + TT.white(" km to unlock!");
			break;
			
			case 6:
			returnVal = TT.blue(8) + " " + CollectyCoin.typeNames[3] + TT.white(" to unlock! (")+TT.green(CollectyCoin.getNumCollectedCoins(3))+ "/"+TT.green(CollectyCoin.getNumCoins(3,false))+TT.white(")");
			break;
			
			case 7:
			returnVal = TT.white(" Drive ") + TT.blue(150) + TT.white(" km to unlock!");
			break;
			
			case 8:
			returnVal = TT.blue(100) + " " + CollectyCoin.typeNames[0] + TT.white(" to unlock! (")+TT.blue(CollectyCoin.getNumCollectedCoins(0))+ "/"+TT.blue(CollectyCoin.getNumCoins(0,false))+TT.white(")");
			break;
		}
		
		return returnVal;
	}
	
	public static void tryCar(int inCar, bool continueAnyway = false)
	{
		// An unlocked car, or a forced one, becomes the selection and the HUD screen opens.
		// Otherwise the blank, "LOCKED!" and requirement lines are flashed.
		if(VehicleManager.isVehicleUnlocked(inCar) || continueAnyway)
		{
			VehicleManager.selectedVehicle = inCar;
			Screen_Manager.Instance.ShowHud(true);
			
			GoogleAnalytics.Instance.LogEvent("Vechile:", "Player chose car " + inCar);
			
			GameManager.Instance.delayInterstitial();
		}else
		{
			if(self!=null)
			{
				self.currentTime=0f; // stop quick normal error message from obstructing the longer-form one
			}
			GoogleAnalytics.Instance.LogEvent("Vechile:", "Player chose LOCKED car " + inCar);
			
			flash("");
			flash(TT.red("LOCKED!"));
			flash(getErrorForCar(inCar));
		}
	}
	
	public static void stopFlashing()
	{
		if(self == null)
		{
			return;
		}
		
		// Instead of hiding the lines at once, this leaves 0.28 s on the display timer, after
		// which UpdateUI hides them and forces a redraw.
		self.currentTime = 0.28f;
		forceTick = true;
	}
	
	private string string1 = "";
	private string string2 = "";
	private string string3 = "";
	
	public void doFlash(string inString, bool init=false, bool isUnlock=false)
	{
		if(showingUnlock && !isUnlock)
		{
			return;
		}
		
		string3 = TT.alpha(string2);
		string2 = string1;
		string1 = inString;
		line1.text = string1;
		line2.text = string2;
		line3.text = string3;
		
		
		if(!init)
		{
			line1.gameObject.SetActive(true);
			line2.gameObject.SetActive(true);
			line3.gameObject.SetActive(true);
		}
		
		// While a message is shown, the drift, distance and NOS labels are switched off; the
		// forceTick redraw brings the race labels back once the lines are hidden.
		driftLabel.gameObject.SetActive(false);
		distanceLabel.gameObject.SetActive(false);
		NOSLabel.gameObject.SetActive(false);
		
		forceTick = true;
		
		FrameTicker.fullUpdateFrames = 20;
		
		if(!init)
		{
			currentTime = displayTime;
		}
	}
	
	public static bool lastWasFinishedMessage;
	
	public static void flash(string inString, bool init=false, bool isUnlock=false)
	{
		// Without an instance the message is dropped, but lastWasFinishedMessage is still cleared.
		if(self!=null)
		{
			self.doFlash(inString, init, isUnlock);
		}
		
		lastWasFinishedMessage = false;
	}
}
