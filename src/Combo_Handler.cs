/*
 * Builds and shows the on-screen stunt combo text. Trick counters (the add methods) and named
 * stunts (stuntRegister, then stuntFinish) mark the combo as running and reset its idle timer.
 * Update eases the label's scale and alpha, rebuilds its text from the counters, and ends the
 * combo through comboFinish after 2.28 seconds without a new stunt. The first frame with no combo
 * running clears the stored stunt strings.
 */
using UnityEngine;

public class Combo_Handler : MonoBehaviour
{
	public static Combo_Handler Instance;

	public UILabel		bonusNumber;
	
	public UILabel		bonusText;

	public UILabel		bonusCombo;
	
	public UITweener	bonusNumberTween;
	
	public UITweener	bonusTextTween;
	
	public UITweener	bonusComboTween;
	
	private bool		comboRunning;

	private bool		stuntRunning;

	private float		targScale 		= 1f;

	private float		outScale 		= 1.24f;
	
	private float		targAlpha 		= 1f;
	
	private float		outAlpha 		= 1f;

	private float		targScore 		= 0f;

	private float		followScore 	= 0f;

	private float 		lastStuntScore	= 0f;

	private float 		runningStuntScore	= 0f;

	private float 		timeSinceLastStunt	= 0f;

	private string 		runningString		= string.Empty;

	private string 		currentString		= string.Empty;

	private int 		leftRolls	= 0;
	
	private int 		rightRolls	= 0;
	
	private int 		frontFlips	= 0;
	
	private int 		backFlips	= 0;

	private int 		numBoosts	= 0;
	
	private int 		numHits		= 0;

	private int 		numItems	= 0;

	void Awake()
	{
		if (!Instance) 
			Instance = this;
	}

	/// <summary>
	/// Each add method counts a kind in numItems once, the first time it appears, then counts every
	/// repeat; addHit never touches numItems.
	/// </summary>
	public void addLeftRoll()
	{
		if (leftRolls == 0) {
			numItems++;
		}
		leftRolls++;
		insertStunt();
	}

	public void addRightRoll()
	{
		if (rightRolls == 0) {
			numItems++;
		}
		rightRolls++;
		insertStunt();
	}

	public void addFrontFlip()
	{
		if (frontFlips == 0) {
			numItems++;
		}
		frontFlips++;
		insertStunt();
	}

	public void addBackFlip()
	{
		if (backFlips == 0) {
			numItems++;
		}
		backFlips++;
		insertStunt();
	}

	public void addBoost()
	{
		if (numBoosts == 0) {
			numItems++;
		}
		numBoosts++;
		insertStunt();
	}

	public void addHit()
	{
		numHits++;
		insertStunt();
	}

	/// <summary>
	/// Sets the label to 1.6 times its size so that Update eases it back toward 1.
	/// </summary>
	private void scaleUp()
	{
		targScale 	= 1f;
		outScale 	= 1.6f;
	}

	private void alphaUp()
	{
		targAlpha 	= 0f;
		outAlpha 	= 1f;
	}

	/// <summary>
	/// A trick that starts a fresh combo zeroes the running score first; every trick then adds a
	/// flat 100.
	/// </summary>
	private void insertStunt()
	{
		if (!comboRunning) {
			runningStuntScore	= 0;
		}

		timeSinceLastStunt 			= 0f;
		stuntRunning 				= true;
		comboRunning 				= true;
		runningStuntScore 			+= 100f;

		scaleUp();
		alphaUp();
	}

	/// <summary>
	/// With no combo running, this also zeroes numItems. A stunt that is not already in progress
	/// resets the scale and counts as one more item. stuntTime becomes the pending score, which
	/// reaches the total only in stuntFinish.
	/// </summary>
	public void stuntRegister(string stuntName, float stuntTime = 0f)
	{
		if (!comboRunning) {
			runningStuntScore	= 0;
			numItems 			= 0;
		}

		if (!stuntRunning) {
			scaleUp ();
			lastStuntScore 	= 0f;
			numItems++;
		}

		alphaUp();

		currentString 				= stuntName;
		lastStuntScore 				= stuntTime;
		timeSinceLastStunt 			= 0f;
		stuntRunning 				= true;
		comboRunning 				= true;
	}

	public bool isComboRunning
	{
		get
		{
			return comboRunning;
		}
	}

	/// <summary>
	/// Joins the non-zero counters in a fixed order, then the finished stunts, using the separator
	/// strings shown. The current stunt is always appended through TT.blue, even when it is empty.
	/// Example: 2 backflips and 1 left roll give "Backflip x 2 c Left Roll x 1" followed by the
	/// wrapped current name.
	/// </summary>
	public string getFullString()
	{
		string retVal = string.Empty;
		if(backFlips > 0){
			retVal += "Backflip x " + backFlips;
		}
		if(frontFlips > 0){
			retVal += (retVal != string.Empty ? " b " : string.Empty) + "FrontFlip x " + frontFlips;
		}
		if(leftRolls > 0){
			retVal += (retVal != string.Empty ? " c " : string.Empty) + "Left Roll x " + leftRolls;
		}
		if(rightRolls > 0){
			retVal += (retVal != string.Empty ? " d " : string.Empty) + "Right Roll x " + rightRolls;
		}
		if(numBoosts > 0){
			retVal += (retVal != string.Empty ? " e " : string.Empty) + "Boost x " + numBoosts;
		}
		if (numHits > 0) {
			retVal += (retVal != string.Empty ? " f " : string.Empty) + "Smash x " + numHits;
		}
		if(runningString != string.Empty){
			retVal += (retVal != string.Empty ? " g " : string.Empty) + runningString;
		}
		retVal += (retVal != string.Empty && currentString != string.Empty ? " h " : string.Empty) + TT.blue(currentString);
		return retVal;
	}

	/// <summary>
	/// currentString must be appended before it is cleared; its pending score moves into the
	/// running total.
	/// </summary>
	public void stuntFinish()
	{
		stuntRunning = false;
		runningString += (runningString != string.Empty ? " y " : string.Empty) + currentString;
		currentString = string.Empty;
		runningStuntScore += lastStuntScore;
		lastStuntScore = 0;
		targScore = 0;
		followScore = 0;
	}

	/// <summary>
	/// Leaves runningString, runningStuntScore and numItems in place. Update clears the strings on
	/// the next frame, and the next combo start zeroes the score.
	/// </summary>
	public void comboFinish()
	{
		comboRunning = false;
		timeSinceLastStunt = 0f;
		frontFlips = 0;
		backFlips = 0;
		leftRolls = 0;
		rightRolls = 0;
		numBoosts = 0;
		numHits = 0;
		targScore = 0;
		followScore = 0;
	}

	public void Update()
	{
		var tooLongTime = 2.28f;
		if (comboRunning) {
			// Exponential easing. At 60 fps, with the scale at 1.6 and the target at 1, one frame
			// moves it by 0.6 x 0.0167 x 0.4, about 0.004.
			outScale 	+= (targScale - outScale) * Time.deltaTime * 0.4f;
			outAlpha 	+= (targAlpha - outAlpha) * Time.deltaTime * 0.1248f;
			bonusText.transform.localScale = Vector3.one * outScale;
			timeSinceLastStunt += Time.deltaTime;
			// After 2.28 seconds without a stunt the combo ends; this frame's text is still
			// rebuilt, from the now zeroed counters.
			if (timeSinceLastStunt > tooLongTime) {
				timeSinceLastStunt = 0f;
				comboFinish();
			}
			bonusText.text = getFullString();
			bonusText.alpha = outAlpha;
		} else {
			bonusText.text 	= string.Empty;
			currentString 	= string.Empty;
			runningString 	= string.Empty;
		}
		targScore 		= lastStuntScore;
		followScore 	+= (targScore - followScore) * Time.deltaTime * 1.24f;
		
		// The score line changes only while both a total and a pending stunt score exist;
		// otherwise it keeps its last text.
		if (runningStuntScore > 0 && lastStuntScore > 0) {
			bonusNumber.text = runningStuntScore.ToString("F2") + " + " + lastStuntScore.ToString("F2");
		}
	}

	public void submitComboScore(){}
	public void clearBonusNumber(){}

	public void clearBonusText(){}

	public void clearBonusCombo(){}

	public void healthReceiver(float health){}

	private int calculateReward(string stuntName, float stuntTime)
	{
		return 0;
	}
}
