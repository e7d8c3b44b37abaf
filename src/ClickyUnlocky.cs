/*
 * Drives one selection button in two modes. As a level button it shows a zero-padded level number,
 * red while the level is locked, and an optional texture; otherwise it shows a lock overlay for a
 * vehicle that is not unlocked. Vehicle buttons run their first doUpdate in Start, and level
 * buttons wait for ButtonSpacer or the parent popup; after that, FixedUpdate refreshes the button
 * every 50 physics steps. The popup callbacks reapply the widget anchors and flag the current
 * vehicle's button for pending selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClickyUnlocky : LandenexBase {
	public bool isLevelButton = false;
	private int overCount = 0;

	public int myCarID = 0;
	public List<GameObject> onStars;
	public List<GameObject> offStars;
	public List<GameObject> icons;
	public GameObject subObject;

	public UILabel levelText;

	public UIWidget myWidget;

	public RaceHandler myRace;

	public UITexture switchableTexture;

	private bool doneInitialUpdate = false;

	void Start() {
		getWidget();
		
		if(!isLevelButton) {
			doUpdate();
		}
	}
	
	void getWidget() {
		if(myWidget == null) {
			myWidget = GetComponent<UIWidget>();
		}
		if(isLevelButton && myRace == null) {
			myRace = LevelManager.raceForLevel(myCarID);
		}
	}
	
	public override void parentPoppedUp()
	{
		base.parentPoppedUp();

		getWidget();
		myWidget.UpdateAnchors();
		if(!doneInitialUpdate) {
			doUpdate();
		}

		if(!isLevelButton) {
			if(myCarID == Landenex_Purchase.currentCarID) {
				Landenex_Purchase.pendingSelection = true;
			}
		}
	}

	public override void parentPoppingDown(bool forced) {
		base.parentPoppingDown(forced);

		getWidget();

		myWidget.UpdateAnchors();
	}

	void FixedUpdate () {
		if(doneInitialUpdate) {
			// overCount cycles through 0 to 49, so doUpdate runs on step 0 of each cycle; at
			// Unity's default 0.02 s fixed step that is once per second.
			if(overCount == 0) {
				doUpdate();
			}
			overCount++;
			if(overCount == 50) {
				overCount = 0;
			}
		}
	}
	
	public void hideStars() {
		for(int i=0; i < onStars.Count; i++) {
			onStars[i].SetActive(false);
			offStars[i].SetActive(false);
			subObject.SetActive(false);
		}
	}

	public void doUpdate(bool inHideStars = false, Texture inTexture = null)
	{
		doneInitialUpdate = true;
		if(isLevelButton)
		{
			bool isUnlocked = (myRace != null && LevelManager.isLevelUnlocked(myRace));
			
			// Example: myCarID 4 gives "05", and myCarID 9 gives "10", which needs no padding.
			string text = (myCarID+1).ToString();
			if(text.Length < 2) text = "0" + text;
			if(!isUnlocked){
				text = TT.red(text);
			}
			levelText.text = text;

			if(inTexture != null) {
				switchableTexture.mainTexture = inTexture;
			}
			
			RaceHandler forRace = LevelManager.raceForLevel(myCarID);
			if(forRace != null) {
				forRace.getMarkerSprite();
			}

			if(inHideStars)
			{
				hideStars();
			}
		}
		else
		{

			bool doShow = VehicleManager.isVehicleUnlocked(myCarID);

			bool isLocked = !doShow;

			if(subObject.activeSelf != isLocked) {
				subObject.gameObject.SetActive(isLocked);
			}
		}
	}
}
