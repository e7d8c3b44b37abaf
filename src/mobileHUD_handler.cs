/*
 * Drives one on-screen HUD element per instance, with curButton choosing its role. Update shows or
 * hides driving buttons according to CarMain.accelerometerControls, and refreshes the speedometer,
 * debug labels and health bar. Presses reach OnPress and go to changeState, which forwards key
 * states to CarMain and BikeControl or triggers pause, exit, retry, reset and camera actions. Each
 * instance joins the static currentList in Start, and refresh() walks that list to release every
 * button and rerun Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class mobileHUD_handler : MonoBehaviour {


	public enum hudButtons {
		forward,
		backward,
		left,
		right,
		handbrake,
		handbrake_tilt,
		reset,
		camera,
		speedometer,
		exit,
		healthbar,
		debugBar,
		debugLarge,
		changecontrols,
		nos,
		retry
	}
	public hudButtons curButton;

	/// <summary>
	/// When true, the backward and nos cases skip their visibility toggling.
	/// </summary>
	public bool largeButton = false;

	private static mobileHUD_handler currentInstance = null;

	/// <summary>
	/// Shared by all instances and created by the first Start; entries for destroyed objects
	/// compare equal to null and are removed in refresh.
	/// </summary>
	public static List<mobileHUD_handler> currentList;
	public static bool pendingRestore = false;

	public static void refresh()
	{
		if( currentList != null && currentList.Count > 0 )
		{
			// Walking backwards keeps RemoveAt from shifting entries not yet visited.
			for( int i = currentList.Count - 1; i >= 0; --i )
			{
				if( currentList[i] == null )
				{
					currentList.RemoveAt(i);
					continue;
				}
				
				// Sends a release for each button, e.g. setKey("forward", false); press-only
				// actions such as exit or retry do nothing when state is false.
				currentList[i].changeState(false);
				currentList[i].Update();
			}
		}
			
	}

	// Use this for initialization
	void Start () {
		if( currentList == null)
		{
			currentList = new List<mobileHUD_handler>();
		}
		currentList.Add(this);
		pendingRestore = false;
	}

	private UILabel myUILabel;

	void Update()
	{
		bool doOn = false;
		switch( curButton )
		{
		case hudButtons.backward:
		{
				if( largeButton == false )
				{
		doOn = !CarMain.accelerometerControls;
		if( gameObject.activeSelf != doOn )
		{
			// Unity stops calling Update on an inactive object, so switching it back on relies on
			// refresh() calling Update directly.
			gameObject.SetActive(doOn);
		}
		}
		}
			break;
		case hudButtons.nos:
		{
				if( largeButton == false )
				{
					doOn = !CarMain.accelerometerControls;
							if( gameObject.activeSelf != doOn )
							{
								gameObject.SetActive(doOn);
							}
					}
		}
			break;
		case hudButtons.left:
			doOn =  !CarMain.accelerometerControls;
			if( gameObject.activeSelf != doOn )
			{
				gameObject.SetActive(doOn);
			}
			break;
		case hudButtons.right:
			doOn =  !CarMain.accelerometerControls;
			if( gameObject.activeSelf != doOn )
			{
				gameObject.SetActive(doOn);
			}
			break;
		case hudButtons.handbrake:
			doOn =  !CarMain.accelerometerControls;
			if( gameObject.activeSelf != doOn )
			{
				gameObject.SetActive(doOn);
			}
			break;
		case hudButtons.handbrake_tilt:
			doOn =  CarMain.accelerometerControls;
			if( gameObject.activeSelf != doOn )
			{
				gameObject.SetActive(doOn);
			}
			break;
		case hudButtons.speedometer:
			if( myUILabel == null ) myUILabel = GetComponent<UILabel>();
			if( CarMain.Instance != null && myUILabel != null )
			{
				// The speed is multiplied by 3.6 and rounded, so a speed of 10 shows "36 km/h".
				myUILabel.text =  Mathf.Round(CarMain.Instance.getSpeed() * 3.6f).ToString() + " km/h";
			}
			// This runs after the car branch, so a non-AI bike overwrites the car text with its
			// own unscaled speed.
			if( BikeControl.Instance != null && !BikeControl.Instance.isAI && myUILabel != null )
			{
				myUILabel.text =  Mathf.Round(BikeControl.Instance.getSpeed() ).ToString() + " km/h";
			}
			break;
		case hudButtons.debugBar:
			if( myUILabel == null ) myUILabel = GetComponent<UILabel>();
			if( myUILabel != null )
			{
				myUILabel.text = "\n CAR" + CObjectManager.carGrid + " / " + CObjectManager.gridTimes.Count + "\n ZC " + CObject.activeZombieCount +
				"\n NUM" + CObjectManager.numActiveGrids;
			}
			break;
		case hudButtons.debugLarge:
			if( myUILabel == null ) myUILabel = GetComponent<UILabel>();
			if( myUILabel != null )
			{
				myUILabel.text = CObjectManager.getDebugString;
			}
			break;
		case hudButtons.healthbar:
			if( Motorcycle_Controller.playerCar != null )
			{
				// carHealth is written straight into the bar's value, so its scale sets how full
				// the bar looks.
				GetComponent<UIProgressBar>().value = Motorcycle_Controller.playerCar.carHealth / 1.0f;
			}
			break;
		}
	}

	public void OnPress(bool state)
	{
		changeState( state );
	}

	private void changeState( bool state )
	{
				// Set on every press and release, including the releases sent by refresh.
				FrameTicker.fullUpdateFrames = 25;
		switch( curButton )
		{
		case hudButtons.forward:
			// Each driving key goes to both the car and the bike, whichever of them exist.
			if( CarMain.Instance != null ) CarMain.Instance.setKey("forward", state);
			if( BikeControl.Instance != null ) BikeControl.Instance.setKey("forward", state);
			break;
		case hudButtons.nos:
			// NOS and brake act only on the press, not on the release.
			if( Motorcycle_Controller.playerCar )
			{
				if( state )
				{
					Motorcycle_Controller.playerCar.useNos();
				}
			}
			break;
		case hudButtons.backward:
			if( Motorcycle_Controller.playerCar )
			{
				if( state )
				{
					Motorcycle_Controller.playerCar.useBrake();
				}
			}
			if( CarMain.Instance != null ) CarMain.Instance.setKey("backward", state);
			if( BikeControl.Instance != null ) BikeControl.Instance.setKey("backward", state);
			break;
		case hudButtons.left:
			if( CarMain.Instance != null ) CarMain.Instance.setKey("left", state);
			if( BikeControl.Instance != null ) BikeControl.Instance.setKey("left", state);
			break;
		case hudButtons.right:
			if( CarMain.Instance != null ) CarMain.Instance.setKey("right", state);
			if( BikeControl.Instance != null ) BikeControl.Instance.setKey("right", state);
			break;
		case hudButtons.handbrake:
			if( CarMain.Instance != null ) CarMain.Instance.setKey("handbrake", state);
			if( BikeControl.Instance != null ) BikeControl.Instance.setKey("handbrake", state);
			break;
		case hudButtons.exit:
			if( state )
			{
				FrameTicker.doPause(false);
				Screen_Manager.Instance.GotoLevelSelect(false);
			}
			break;
		case hudButtons.retry:
			if( state )
			{
				FrameTicker.doPause(false);
				AdHandler.doPreload();
				// Cancels the active mission if there is one, otherwise the active race; if
				// neither exists, only the unpause and preload run.
				if( MissionManager.currentMission != null )
				{
					MissionManager.cancelMission();
				}
				else if( RaceManager.currentRace != null )
				{
					RaceManager.cancelRace(true);
				}
			}
			break;
		case hudButtons.handbrake_tilt:
			if( CarMain.Instance != null ) CarMain.Instance.setKey("handbrake", state);
			if( BikeControl.Instance != null ) BikeControl.Instance.setKey("handbrake", state);
			break;
		case hudButtons.changecontrols:
			if( state )
			{
				// With noEffects set this toggles pause; otherwise it can only unpause.
				if( FrameTicker.noEffects)
				{
					FrameTicker.doPause(FrameTicker.doingPause == false);
				}
				else if( FrameTicker.doingPause == true)
				{
					FrameTicker.doPause(false);
				}
			}
			break;
		case hudButtons.reset:
			if( state )
		{
				
					FrameTicker.doPause(false);
					
					// pendingRestore is raised before nativeRestore and is cleared again by the
					// next instance that runs Start.
					pendingRestore = true;
					if( Motorcycle_Controller.playerCar )
					{
						Motorcycle_Controller.playerCar.nativeRestore();
					}
				}
			break;
		case hudButtons.camera:
			if( state )
			{
				CameraSwitch.Instance.doCameraSwitch(true);
			}
			break;
		}
	}

}
