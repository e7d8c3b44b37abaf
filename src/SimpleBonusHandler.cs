/*
 * Shows three pop-up stat labels, for jump distance (id 0), air (id 1) and flips (id 2). Each
 * label slides in, may flash "New Record!" when its value beats the best saved in PlayerPrefs,
 * then slides out. registerJump sets a label's value and text, finishedJump compares the value
 * with the saved best, and Update moves each label through its states on a per-label timer. Labels
 * stack, so a later label takes an earlier slot that is free. Once play is running, a single intro
 * shows the saved bests.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleBonusHandler : MonoBehaviour {
    
    /// <summary>
    /// Set in both Awake and Start; justText goes through it.
    /// </summary>
    public static SimpleBonusHandler Instance;
    
    /// <summary>
    /// A label's position in this list is its id; Start builds one StatLabel per entry in the same
    /// order.
    /// </summary>
    public List<UILabel> outputLabels;
    
    public float ySpacing = 20;
    
    public UILabel exitPosition;
    
    public UILabel startPosition;
    
    

    private bool initialised = false;
    private float startTime = 0;
    private bool didShowIntro = false;

    /// <summary>
    /// Update checks slidingIn, then flashing, then slidingOut, so the first true flag wins.
    /// blocking marks that the label holds its slot, and registerJump then updates it in place
    /// instead of sliding in again.
    /// </summary>
    class StatLabel {
        public bool blocking;
        public bool slidingIn;
        public bool displaying;
        public bool flashing;
        public bool slidingOut;
        public Transform transform;
        public float timer;
        public float currentValue;
        public string text = "unset value";
        public Vector3 originalPosition;
    }

    List<StatLabel> labels = new List<StatLabel>();
    /// <summary>
    /// Bests are stored under this prefix plus the label id, for example "best_stunt_val_2" for
    /// flips.
    /// </summary>
    string prefsKeyPrefix = "best_stunt_val_";
    float inSpeed = 10;
    float outSpeed = 10;
    /// <summary>
    /// Seconds a label stays in slide-in after each update.
    /// </summary>
    float timeoutVal = 2;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Instance = this;
        initialised = true;
		startPosition.gameObject.SetActive(false);
		exitPosition.gameObject.SetActive(false);
        for (int i = 0; i < outputLabels.Count; i++)
        {
            outputLabels[i].gameObject.SetActive(false);
            StatLabel sl = new StatLabel();
            sl.transform = outputLabels[i].transform;
            labels.Add(sl);
            // World-space home slots captured at Start, used by positionForLabel.
            sl.originalPosition = sl.transform.position;
        }
    }
    
    private bool clearedAnchors;
    private void LateUpdate()
    {
        // On the first LateUpdate, every label is detached from its anchor, so the positions
        // Update sets are not reapplied by anchoring.
        if (!clearedAnchors)
        {
            clearedAnchors = true;
            for (int i = 0; i < outputLabels.Count; i++)
            {
                outputLabels[i].SetAnchor((Transform)null);
                outputLabels[i].ResetAnchors();
            }
        }
    }
    
    /// <summary>
    /// Puts the label back at its home slot and shows it.
    /// </summary>
    void doSlideIn(StatLabel inLabel)
    {
        inLabel.transform.position = inLabel.originalPosition;
        inLabel.slidingIn = true;
        inLabel.displaying = true;
        inLabel.timer = timeoutVal;
        inLabel.blocking = true;
        inLabel.flashing = true;
        inLabel.slidingOut = false;
        inLabel.transform.gameObject.SetActive(true);
    }

    /// <summary>
    /// Four-second record flash; the label keeps its slot.
    /// </summary>
    void doFlash(StatLabel inLabel)
    {
        inLabel.slidingIn = false;
        inLabel.displaying = true;
        inLabel.timer = 4;
        inLabel.blocking = true;
        inLabel.slidingOut = false;
        inLabel.flashing = true;
    }

    /// <summary>
    /// Releases the slot so other labels can move into it, and gives four seconds to glide to the
    /// exit.
    /// </summary>
    void doSlideOut(StatLabel inLabel)
    {
        inLabel.slidingIn = false;
        inLabel.displaying = true;
        inLabel.timer = 4;
        inLabel.blocking = false;
        inLabel.slidingOut = true;
        inLabel.flashing = false;
    }
    void labelOff(StatLabel inLabel)
    {
        inLabel.transform.gameObject.SetActive(false);
        inLabel.slidingIn = false;
        inLabel.displaying = false;
        inLabel.timer = 0;
        inLabel.blocking = false;
        inLabel.slidingOut = false;
        inLabel.flashing = false;
    }

	/// <summary>
	/// Shows arbitrary text on label 0.
	/// </summary>
	public static void justText(string inVal){
		if(Instance != null){
			Instance.registerJump(0,0,false,inVal);
		}
	}

    /// <summary>
    /// Ignored for ids past the list and while Screen_Manager is loading (loadInFrames above -1).
    /// </summary>
    public void registerJump(int labelID, float inValue, bool doingIntro = false, string otherStuff = "")
    {
        if (labelID >= labels.Count) return;

        if (Screen_Manager.Instance != null)
        {
            if (Screen_Manager.Instance.loadInFrames > -1)
            {
                return;
            }
        }
        StatLabel targ = labels[labelID];
        // A label not already showing starts sliding in; flips reset their count first, so a new
        // sequence counts from 1.
        if (!targ.blocking)
        {
            if (labelID == 2) targ.currentValue = 0;
            doSlideIn(targ);
        }

        // Each flip call adds one and gives 1.4 times the timeout, 2.8 seconds; other labels take
        // the new value and restart at 2 seconds.
        if (labelID == 2)
        { //flips!
            MissionManager.notifyFlip();
            //flips no longer do multipliers
            targ.currentValue++;
            targ.timer = timeoutVal * 1.4f;
        }
        else
        {
            targ.currentValue = inValue;
            targ.timer = timeoutVal;
        }
        // Intro labels show for 4 seconds with a value of zero and text built from the saved
        // bests.
        if (doingIntro)
        {
            targ.timer = timeoutVal * 2;
            targ.currentValue = 0;
        }

        // Custom text replaces the generated text; vehicles that can fly get Flight, Altitude and
        // Roll wording.
        if (otherStuff == string.Empty)
        {

            if (doingIntro)
            {
                
                if (labelID == 0)
                    targ.text = "Best Jump: " + TT.blue(PlayerPrefs.GetFloat(prefsKeyPrefix + "0", 0).ToString("F2")) + "m";
                if (labelID == 1)
                    targ.text = "Best Air: " + TT.blue(PlayerPrefs.GetFloat(prefsKeyPrefix + "1", 0).ToString("F2")) + "m";
                if (labelID == 2)
                    targ.text = "Most Flips: " + TT.blue(((int)PlayerPrefs.GetFloat(prefsKeyPrefix + "2", 0)).ToString());
            }
            else if (Motorcycle_Controller.playerCar != null && Motorcycle_Controller.playerCar.canFly)
            {
                if (labelID == 0)
                    targ.text = "Flight: " + TT.blue(targ.currentValue.ToString("F2")) + "m";
                if (labelID == 1)
                    targ.text = "Altitude: " + TT.blue(targ.currentValue.ToString("F2")) + "m";
                if (labelID == 2)
                    targ.text = "Roll: x" + TT.blue(((int)targ.currentValue).ToString());
            }
            else
            {
                if (labelID == 0)
                    targ.text = "Jump: " + TT.blue(targ.currentValue.ToString("F2")) + "m";
                if (labelID == 1)
                    targ.text = "Big Air: " + TT.blue(targ.currentValue.ToString("F2")) + "m";
                if (labelID == 2)
                    targ.text = "Flip: x" + TT.blue(((int)targ.currentValue).ToString());
            }
        }
        else
        {
            targ.text = otherStuff;
        }
    }

    /// <summary>
    /// Only a strictly greater value counts, so a saved 12.5 is not beaten by 12.5. Flying vehicles
    /// never set records; a record flashes and is saved, otherwise the label gets 2 more seconds.
    /// </summary>
    public void finishedJump(int labelID)
    {
        if (!initialised) return;
        if (labels == null || labels.Count <= labelID) return;
        float curVal = labels[labelID].currentValue;
        float previousVal = PlayerPrefs.GetFloat(prefsKeyPrefix + labelID.ToString(), 0);
        bool isNewRecord = (curVal > previousVal);

        if (Motorcycle_Controller.playerCar != null && Motorcycle_Controller.playerCar.canFly)
        {
            isNewRecord = false;
        }
        if (isNewRecord)
        {
            doFlash(labels[labelID]);
            PlayerPrefs.SetFloat(prefsKeyPrefix + labelID.ToString(), curVal);
            PlayerPrefs.Save();
            Debug.Log("PPSave");
        }
        else
        {
            labels[labelID].timer = 2;
        }
    }

    /// <summary>
    /// Flips take slot 0 when labels 0 and 1 are both free, slot 1 when only label 1 is free, and
    /// otherwise slot 2. Air takes slot 0 when label 0 is free. Other ids get the zero vector.
    /// </summary>
    public Vector3 positionForLabel(int inLabel){

        if (inLabel == 2)
        {
            if (!labels[1].blocking && !labels[0].blocking) return labels[0].originalPosition;
            if (!labels[1].blocking) return labels[1].originalPosition;
            return labels[2].originalPosition;
        }
        if (inLabel == 1)
        {
            if (!labels[0].blocking) return labels[0].originalPosition;
            return labels[1].originalPosition;
        }
        if (inLabel == 0) return labels[0].originalPosition;
        return Vector3.zero;
    }

    void Update()
    {
        if (!didShowIntro)
        {
            if (GameManager.Instance != null && StateManager.shouldThingsTick)
            {
                if (startTime == 0) startTime = Time.time;
                // The intro fires once: play must be ticking, with no mission intro, no pending
                // load and no current mission, at least 2 seconds after ticking was first seen.
                if (!StateManager.doingMissionIntro && Time.time > startTime + 2 && Screen_Manager.Instance.loadInFrames <= -1 && MissionManager.currentMission == null)
                {
                    registerJump(0, 0, true);
                    registerJump(1, 0, true);
                    registerJump(2, 0, true);
                    didShowIntro = true;
                }
            }
        }

        for (int i = 0; i < labels.Count; i++)
        {
            StatLabel stat = labels[i];

            if (stat.displaying) FrameTicker.fullUpdateFrames = 25;

            if (stat.slidingIn)
            {
                // Lerping toward the slot, instead of setting it, lets a label glide when a slot
                // frees up.
                stat.transform.position = Vector3.Lerp(stat.transform.position, positionForLabel(i), Time.deltaTime * inSpeed);
                stat.timer -= Time.deltaTime;
                if (stat.timer <= 0)
                {
                    doSlideOut(stat);
                }
                else
                {
                    this.outputLabels[i].text = stat.text;
                }
            }
            else if (stat.flashing)
            {
                stat.transform.position = Vector3.Lerp(stat.transform.position, positionForLabel(i), Time.deltaTime * inSpeed);
                stat.timer -= Time.deltaTime;
                // The timer's fractional part switches the text every half second: 3.7 gives 0.7,
                // showing "New Record!"; 3.3 shows the value.
                if (stat.timer % 1 > 0.5f)
                {
                    this.outputLabels[i].text = TT.blue("New Record!");
                }
                else
                {
                    this.outputLabels[i].text = stat.text;
                }
                if (stat.timer <= 0)
                {
                    doSlideOut(stat);
                }
            }
            else if (stat.slidingOut)
            {
                // Glides toward exitPosition and is switched off after four seconds.
                stat.transform.position = Vector3.Lerp(stat.transform.position, this.exitPosition.transform.position, Time.deltaTime * outSpeed);
                stat.timer -= Time.deltaTime;
                if (stat.timer <= 0)
                {
                    this.labelOff(stat);
                }
            }
        }
    }
}
