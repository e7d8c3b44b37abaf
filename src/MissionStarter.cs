/*
 * Drives the mission HUD each frame from a static mission and start person set through SetCurrent.
 * It shows contraband status sprites, enemy health bars in chase missions, a grow-and-shrink pulse
 * on the blinky sprites whenever a status sprite toggles, the timed GO animation, and the start
 * prompt with a marker and an arrow toward the start person. The prompt's label and stars are
 * rewritten only when visibility changes from the previous frame or after refreshUIElements.
 * During evaluation the start controls are hidden and the rest of the frame is skipped.
 */
using UnityEngine;

public class MissionStarter : MonoBehaviour {

    public static MissionStarter self;
    /// <summary>
    /// While true, the start prompt, marker and cancel state are forced off every ticking frame,
    /// and refresh requests are dropped.
    /// </summary>
    public static bool disableIngameInteraction = true;

    public float xblinkySpriteBlinkSize = 1.2f;
    public float xblinkyLerpSize = 1.0f;

    /// <summary>
    /// -1 means the GO animation is idle; showGO sets it to 0 and Update counts it up in seconds.
    /// </summary>
    public float goTimer = -1.0f;

    /// <summary>
    /// Static, so SetCurrent works with or without an instance; Update does nothing until both this
    /// and targetPerson are set.
    /// </summary>
    private static MissionHandler _currentMission;

    private static CStartPlayer targetPerson;

    public GameObject gotContraSprite;
    public GameObject teamieGotContraSprite;
    public GameObject otherTeamGotContraSprite;
    public GameObject getContraSprite;
    public GameObject enemyHealthSprites;
    public GameObject enemyHealthSprites2;

    public UISlider enemyHealthBar;
    public UISlider enemyHealthBar2;

    public GameObject[] blinkySprites;

    UISprite previewSprite;
    public GameObject floatyObject;
    public GameObject otherFloatyObject;
    public GameObject startObject;
    public GameObject previewObject;
    public GameObject cancelObject;
    public UISprite dotObject;
    public GameObject arrowObject;
    public GameObject[] sub_star_off;
    public GameObject[] sub_star_on;

    public UILabel infoLabel;

    public AnimationCurve superPosition;
    public UILabel goSprite;
    public AnimationCurve goXCurve;
    public AnimationCurve goYCurve;
    public AnimationCurve goZCurve;


    /// <summary>
    /// Set by refreshUIElements to force one rewrite of the prompt, then cleared at the end of the
    /// next frame that gets past the evaluation and tick checks.
    /// </summary>
    bool miniRefresh;
    /// <summary>
    /// This and the two flags below hold the previous frame's values and are compared with fresh
    /// ones to detect changes.
    /// </summary>
    bool lastInBox;
    bool lastFareVisible;
    bool lastCancelVisible;

    // Use this for initialization

    void Start() {
        // self, previewSprite and the hidden start controls are set up only when a level is
        // loaded; otherwise self stays unset and previewSprite stays null.
        if (StateManager.levelLoaded) {
            self = this;

            startObject.SetActive(false); cancelObject.SetActive(false); previewObject.SetActive(false);
            previewSprite = previewObject.GetComponent<UISprite>();
        }
    }

    public static MissionHandler currentMisison {
        get {
            return _currentMission;
        }
    }

    public static void SetCurrent(CStartPlayer inPlayer, MissionHandler inMission) {
        targetPerson = inPlayer;
        _currentMission = inMission;
    }

    public void hideGO() {
        goTimer = -1.0f;
        goSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resetting scale and alpha before setting goTimer to 0 makes each showGO restart the
    /// animation from its full-size, opaque frame.
    /// </summary>
    public void showGO() {
        Instructor.flash("Mission Started!", false, false);
        goSprite.transform.localScale = Vector3.one;
        goSprite.alpha = 1.0f;
        goTimer = 0.0f;
        goSprite.gameObject.SetActive(true);
    }

	/// <summary>
	/// Calls SetActive only on a real change and ignores null objects.
	/// </summary>
	void checkActive( GameObject inObject, bool inVal ) {
		if( inObject != null ) {
			if( inObject.activeSelf != inVal ) {
				inObject.SetActive( inVal );
			}
		}
	}

    public void buttonPressed(string inString) {
        Debug.LogError("wrong button set...");
    }

    public void refreshUIElements() {
        miniRefresh = true;
    }

    // Update is called once per frame
    void Update() {

        // Until SetCurrent supplies both, the HUD keeps whatever state it last had.
        if (currentMisison == null || targetPerson == null) {
            return;
        }

        bool gotContraSprite1 = false;
        bool gotContraSprite2 = false;
        bool gotContraSprite3 = false;
        bool getContraSprite1 = false;
        bool enemyHealthSpritesOn1 = false;
        bool enemyHealthSpritesOn2 = false;
        bool redrawSprites = false;



        if (currentMisison != null) {
            // Status sprites are worked out only outside chase missions in the two contraband
            // states, because chase missions show health bars instead; during evaluation all four
            // flags stay false and the sprites turn off.
            if (!(currentMisison.chaseMode && (currentMisison.currentState == MissionHandler.MissionState.state_got_contraband ||
                                              currentMisison.currentState == MissionHandler.MissionState.state_get_contraband))) {

                if (!Landenex_Eval.doingEval) {

                    if (currentMisison.currentState == MissionHandler.MissionState.state_got_contraband) {

                        // Priority runs player, then teammate, then opponent, so at most one of
                        // the three got flags is set.
                        if (Motorcycle_Controller.playerCar != null && Motorcycle_Controller.playerCar.isBearer) {
                            gotContraSprite1 = true;
                        } else if (currentMisison.bearer != null && currentMisison.bearer.isPlayerTeam) {
                            gotContraSprite2 = true;
                        } else if (currentMisison.bearer != null && !currentMisison.bearer.isPlayerTeam) {
                            gotContraSprite3 = true;
                        }

                    } else
                    if (currentMisison.currentState == MissionHandler.MissionState.state_get_contraband) {
                        getContraSprite1 = true;
                    }
                }
            }
        }


        // Each toggle also flags a redraw, which makes the blinky sprites pulse.
        if (gotContraSprite.activeSelf != gotContraSprite1) {
            gotContraSprite.SetActive(gotContraSprite1);
            redrawSprites = true;
        }

        if (teamieGotContraSprite.activeSelf != gotContraSprite2) {
            teamieGotContraSprite.SetActive(gotContraSprite2);
            redrawSprites = true;
        }

        if (otherTeamGotContraSprite.activeSelf != gotContraSprite3) {
            otherTeamGotContraSprite.SetActive(gotContraSprite3);
            redrawSprites = true;
        }

        if (getContraSprite.activeSelf != getContraSprite1) {
            getContraSprite.SetActive(getContraSprite1);
            redrawSprites = true;
        }

        if (currentMisison.chaseMode) {
            if (currentMisison.currentState == MissionHandler.MissionState.state_got_contraband ||
                  currentMisison.currentState == MissionHandler.MissionState.state_get_contraband) {

                if (!Landenex_Eval.doingEval) {

                    //set enemyHealthBar values...
                    Motorcycle_Controller aiCar = currentMisison.getFirstAICar();

                    // Health above 0.2 draws white and 0.2 or below draws red. A missing or dead
                    // car hides the fill and zeroes the bar. Example: health 0.15 shows a red bar
                    // at 0.15.
                    if (aiCar != null && aiCar.carHealth > 0) {
                        if (aiCar.carHealth > 0.2f) {
                            enemyHealthBar.foregroundWidget.color = Color.white;
                        } else {
                            enemyHealthBar.foregroundWidget.color = Color.red;
                        }

                        enemyHealthBar.foregroundWidget.alpha = 1.0f;
                        enemyHealthBar.value = aiCar.carHealth;

                        enemyHealthSpritesOn1 = true;

                    } else {
                        enemyHealthBar.foregroundWidget.alpha = 0.0f;
                        enemyHealthBar.value = 0;

                        enemyHealthSpritesOn1 = false;

                    }

                    // The second AI car drives the second bar with the same thresholds.
                    Motorcycle_Controller aiCar2 = currentMisison.getSecondAICar();
                    if (aiCar2 != null && aiCar2.carHealth > 0) {
                        if (aiCar2.carHealth > 0.2f) {
                            enemyHealthBar2.foregroundWidget.color = Color.white;
                        } else {
                            enemyHealthBar2.foregroundWidget.color = Color.red;
                        }

                        enemyHealthBar2.foregroundWidget.alpha = 1.0f;
                        enemyHealthBar2.value = aiCar2.carHealth;

                        enemyHealthSpritesOn2 = true;

                    } else {
                        enemyHealthBar2.foregroundWidget.alpha = 0.0f;
                        enemyHealthBar2.value = 0;

                        enemyHealthSpritesOn2 = false;

                    }
                } else {
                    enemyHealthSpritesOn1 = false;
                    enemyHealthSpritesOn2 = false;
                }
            }
        }

        // Outside chase missions in the contraband states both flags stay false, so the bars'
        // sprites are turned off.
        if (enemyHealthSprites.activeSelf != enemyHealthSpritesOn1) {
            enemyHealthSprites.SetActive(enemyHealthSpritesOn1);
            redrawSprites = true;
        }

        if (enemyHealthSprites2.activeSelf != enemyHealthSpritesOn2) {
            enemyHealthSprites2.SetActive(enemyHealthSpritesOn2);
            redrawSprites = true;
        }

        // A state change snaps every blinky sprite to xblinkySpriteBlinkSize.
        if (redrawSprites) {
            for (int p = 0; p < blinkySprites.Length; p++) {
                blinkySprites[p].transform.localScale = Vector3.one * xblinkySpriteBlinkSize;
            }
        }

        // Moves the scale toward 1 by the remaining gap times deltaTime each frame, an exponential
        // ease. Example: from 1.2 at 0.02 s per frame, the next scale is 1.2 + (1 - 1.2) * 0.02 =
        // 1.196.
        for (int p = 0; p < blinkySprites.Length; p++) {
            float targetScale = 1.0f;
            float scale = blinkySprites[p].transform.localScale.x;
            float newScale = scale + (targetScale - scale) * Time.deltaTime;
            blinkySprites[p].transform.localScale = Vector3.one * newScale;
        }

        // During evaluation the start, preview, cancel, dot and arrow are hidden every frame,
        // whatever the prompt logic last set.
        if (Landenex_Eval.doingEval) {
            startObject.SetActive(false);
            previewObject.SetActive(false);
            cancelObject.SetActive(false);

            dotObject.gameObject.SetActive(false);
            arrowObject.SetActive(false);
        }

        // The GO label holds still for the first second, then follows the three curves over four
        // seconds with alpha taken from the Z curve, and hides at five seconds. Example: goTimer 3
        // gives cT = (3 - 1) / 4 = 0.5.
        if (goTimer != -1.0f) {

            goTimer += Time.deltaTime;

            float subTime = 1.0f;
            float totalTime = 4.0f;

            if (goTimer >= totalTime + subTime) {
                goTimer = -1.0f;
                goSprite.gameObject.SetActive(false);
            } else {

                if (goTimer > subTime) {

                    float cT = (goTimer - subTime) / totalTime;

                    float new_X = goXCurve.Evaluate(cT);
                    float new_Y = goYCurve.Evaluate(cT);
                    float new_Z = goZCurve.Evaluate(cT);

                    goSprite.transform.localScale = new Vector3(new_X, new_Y, new_Z);
                    goSprite.alpha = new_Z;

                    FrameTicker.fullUpdateFrames = 25;
                }
            }
        }

        // Below this point the start prompt and its marker are skipped during evaluation or while
        // things are not ticking; miniRefresh and the last-frame values keep their old contents.
        if (Landenex_Eval.doingEval) {
            return;
        }

        if (!StateManager.shouldThingsTick) {
            return;
        }

        //turn startButton on/off.
        bool carInside = targetPerson.carInside;
        bool fareVisible = targetPerson.publiclyVisible;

        bool cancelVisible = MissionManager.currentMission != null && !Landenex_Eval.doingEval;

        // A running mission hides the start prompt and marker.
        if (MissionManager.currentMission != null) {
            carInside = false;
            fareVisible = false;
        }

        if (disableIngameInteraction) {
            fareVisible = false;
            carInside = false;
            cancelVisible = false;
            miniRefresh = false;
        }

        // Rewrites only on a change in fare visibility or inside state, or on a refresh request.
        // carInside wins over fareVisible and shows the start button with the completed star count
        // out of 4.
        if (lastFareVisible != fareVisible || carInside != lastInBox || miniRefresh) {

            if (carInside) {
                startObject.SetActive(true);
                infoLabel.text = "Completed: " + TT.blue(currentMisison.numStars) + "/" + TT.blue(4);

                arrowObject.SetActive(false);
                dotObject.gameObject.SetActive(false);

            } else {
                startObject.SetActive(false);


                previewObject.SetActive(fareVisible);
                dotObject.gameObject.SetActive(fareVisible);

                arrowObject.SetActive(fareVisible);

                if (fareVisible) {
                    infoLabel.text = "Pull over to begin!";
                    //Colour sub_stars to visualize progress

                    MinimapManager.MarkerSprites markerSprite = currentMisison.getMarkerSprite();

                    // For each of the four stars, the on sprite shows when its flag is set and the
                    // off sprite otherwise, so exactly one of each pair is active.
                    sub_star_on[0].SetActive(currentMisison.star1);
                    sub_star_on[1].SetActive(currentMisison.star2);
                    sub_star_on[2].SetActive(currentMisison.star3);
                    sub_star_on[3].SetActive(currentMisison.star4);

                    sub_star_off[0].SetActive(!currentMisison.star1);
                    sub_star_off[1].SetActive(!currentMisison.star2);
                    sub_star_off[2].SetActive(!currentMisison.star3);
                    sub_star_off[3].SetActive(!currentMisison.star4);
                }



            }
        }

        if (fareVisible) {

            // The marker is sized from the distance between the start person and a point 0.1 ahead
            // of the camera. That distance times 0.01 is clamped to 0..1, passed through
            // superPosition, then cubed. Example: at 50 units, 0.5 goes into the curve; if it
            // returns 0.5, cubing gives 0.125 and the preview scales to 0.875.
            Vector3 playerPos = CamEffects.currentCamera.transform.position;

            playerPos += CamEffects.currentCamera.transform.forward * 0.1f;

            Vector3 diff = targetPerson.transform.position - playerPos;
            float mag = diff.magnitude;

            float sizer = Mathf.Clamp01(mag * 0.01f);

            sizer = Mathf.Clamp01(superPosition.Evaluate(sizer));
            sizer = Mathf.Clamp01(sizer * sizer * sizer);

            // scale invert the previewSprite
            previewSprite.transform.localScale = (1.0f - sizer) * Vector3.one;

            int sizeInt = Mathf.FloorToInt(sizer * 1000.0f);
            sizeInt = Mathf.Clamp(sizeInt, 5, 24);
            sizeInt = 0;

            dotObject.SetAnchor(targetPerson.gameObject, -sizeInt, -sizeInt, sizeInt, sizeInt);

            dotObject.hideIfOffScreen = true;
            arrowObject.SetActive(dotObject.isVisible);

            // The arrow's Z rotation is the Atan2 angle, in degrees, of the vector from the dot's
            // world position back to the origin. Example: a dot at (0, 1) gives Atan2(-1, 0) = -90
            // degrees.
            arrowObject.transform.localEulerAngles = Vector3.forward * Mathf.Atan2(-dotObject.transform.position.y, -dotObject.transform.position.x) * Mathf.Rad2Deg;

            // well, this is a correction factor more than anything...
            // and it's not exactly right anyway...

            float arrow_resize_mod = sizer * 4000.0f;
            // sizer times 4000, clamped to 0.28..1. A sizer of 0.00025 or more gives full size,
            // below 0.00007 gives the 0.28 floor, and the 0.125 example gives 500, which clamps to
            // 1.
            arrow_resize_mod = Mathf.Clamp(arrow_resize_mod, 0.28f, 1.0f);

            arrowObject.transform.localScale = Vector3.one * arrow_resize_mod;

            FrameTicker.fullUpdateFrames = 25;

        }

        // Reached only on ticking, non-evaluation frames, so the refresh request and last-frame
        // values are consumed only when the prompt logic actually ran.
        miniRefresh = false;

        lastInBox = carInside;
        lastFareVisible = fareVisible;
        lastCancelVisible = cancelVisible;

    }

}
