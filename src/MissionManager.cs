/*
 * Tracks registered missions and the one in progress through static state shared by every caller.
 * MissionStarted resets traffic, the camera and the player bike, restores the end object to its
 * first-seen pose, sets up the chase and shows the start screen. MissionEnded reparents the end
 * object, shows the evaluation screen, re-adds minimap markers for every registered mission and
 * plays sounds by outcome. The notify methods forward game events to the current mission and do
 * nothing while none runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionManager : MonoBehaviour {
	

	/// <summary>
	/// Static, so it outlives the scene instance; ClearMissions in Awake of the instance that
	/// claims self destroys earlier missions and resets the list.
	/// </summary>
	static List <MissionHandler> missionList = new List <MissionHandler> ();
	static public MissionManager self;
	
	static public MissionHandler currentMission = null;
	static public MissionHandler lastMission = null;

	public bool doPoliceSounds = true;
	public bool doTaxiSounds;

	/// <summary>
	/// Only the instance that finds self unset clears missions; a later instance leaves the list
	/// and self alone.
	/// </summary>
	void Awake () {
		if( self == null )
		{
			self = this;
			ClearMissions();
		}
	}
	

	/// <summary>
	/// A duplicate is rejected with an error and not initialised again, so init runs once per
	/// registered mission.
	/// </summary>
	public static void RegisterMission( MissionHandler inMission ) {
		if( !missionList.Contains( inMission )) {
			missionList.Add( inMission );
			inMission.init();
		}
		else {
			Debug.LogError("MissionManager::RegisterMission- Duplicate Mission " + inMission.gameObject.name  );
		}
	}
	
	/// <summary>
	/// A start clears all minimap markers; an end clears them and then asks every registered
	/// mission to add its marker back.
	/// </summary>
	public static void UpdateMissions( bool missionStarted, bool missionEnded = false ) {

		if( missionStarted ) {
			//it's just started.
			//hide the help marker and the start point marker.
			MinimapManager.Instance.ClearAllMarkers();

		}
		
		if( missionEnded ) {
			MinimapManager.Instance.ClearAllMarkers();
			foreach( MissionHandler mission in missionList ) {
				mission.addMarker();
			}
			
		}
	}
	
	/// <summary>
	/// MinimapManager may not exist yet, hence the null check. Each registered mission's GameObject
	/// is destroyed, then the list is replaced and currentMission cleared.
	/// </summary>
	public static void ClearMissions() {
	
		if( MinimapManager.Instance != null ) {
			MinimapManager.Instance.ClearAllMarkers();
		}
	
		for( int p=missionList.Count-1; p>=0; p-- ) {
			Destroy( missionList[p].gameObject );
		}
		missionList = new List <MissionHandler> ();
		
		currentMission = null;
	}
	
	public static void MissionStarted( MissionHandler inMission, bool isRetry = false ) {

		CObjectManager.ResetTraffic();
		
		currentMission = inMission;
		
		// lastMission survives MissionEnded, which clears currentMission.
		lastMission = currentMission;

		RaceManager.lastRace = null;
		
		UpdateMissions(true,false);
		
		PlayerGPSHandler.self.beginMission( inMission );
		
		//reset player:
		CamSmoothFollow.self.transform.position = 
			Motorcycle_Controller.playerCar.transform.position 
				- ( Motorcycle_Controller.playerCar.transform.forward * 10.0f )
				+ ( Vector3.up * 4.0f); 
				
		// The camera was just placed 10 units behind the bike and 4 above it. Aiming it at the
		// bike and giving the bike 5 units per second forward with no spin restarts the view
		// behind a moving bike.
		CamSmoothFollow.self.transform.LookAt( Motorcycle_Controller.playerCar.transform );
		
		Motorcycle_Controller.playerCar.body.velocity = Motorcycle_Controller.playerCar.transform.forward * 5.0f;
		Motorcycle_Controller.playerCar.body.angularVelocity = Vector3.zero;
		
		Motorcycle_Controller.playerCar.nativeRestore();
		
		// The end object's pose is cached on the first start only. Later starts detach it and
		// restore that pose, undoing the reparenting done in MissionEnded and any movement during
		// the last attempt.
		if( !currentMission.hasCachedEndPoints && currentMission.endObject != null ) {
			currentMission.hasCachedEndPoints = true;
			currentMission.cachedEndPos = currentMission.endObject.transform.position;
			currentMission.cachedEndEulers = currentMission.endObject.transform.eulerAngles;
		}
		else
		if( currentMission.endObject != null ) {
			currentMission.endObject.transform.parent = null;
			currentMission.endObject.transform.position = currentMission.cachedEndPos;
			currentMission.endObject.transform.eulerAngles = currentMission.cachedEndEulers;
		}
		
		currentMission.setupChase( isRetry );
		
		Landenex_MissionStart.show();
		
		currentMission.begin();
		MissionStarter.SetCurrent( currentMission.person, currentMission );
		
		// Sounds wait for the scene instance, since these static methods can run without one.
		if( self != null ) {
			if( currentMission.playBell ) {
				SoundHandler.playClip( SoundHandler.Sounds.alarmbell );
			}
			else {
				SoundHandler.playClip( SoundHandler.Sounds.police_garbled );
			}
		}
		
	}
	
	public static void cancelMission() {
		
		if( currentMission != null ) {
			MissionEnded( currentMission, true );
		}

	}
	
	/// <summary>
	/// Reads currentMission, not inMission, so a mission must be running; cancelMission checks this
	/// before calling.
	/// </summary>
	public static void MissionEnded( MissionHandler inMission, bool wasCancelled = false ) {

		Instructor.lastTotalScore = 0.0f;

		if( currentMission.endObject != null ) {
			// Reparenting under the mission keeps the end object with it until the next start
			// detaches it again.
			currentMission.endObject.transform.parent = currentMission.transform;
		}
		
		currentMission.end(wasCancelled);
		
		MissionStarter.self.hideGO();

		Landenex_Eval.show();
		
		PlayerGPSHandler.self.endMission( inMission );
		
		UpdateMissions(false,true);
		
		// Cleared only after the evaluation screen and markers are updated; from here on the
		// notify methods ignore events.
		currentMission = null;
		
		if( self != null ) {
			if( !wasCancelled ) {
				//successful mission complete...
				if( self.doTaxiSounds ) {
					SoundHandler.playClip( SoundHandler.Sounds.thanks );
				}
				if( self.doPoliceSounds ) {
					SoundHandler.playClip( SoundHandler.Sounds.police_thanks );
				}
			} else {
				//mission failed...
				if( self.doTaxiSounds ) {
					SoundHandler.playClip( SoundHandler.Sounds.toobad );
				}
				if( self.doPoliceSounds ) {
					SoundHandler.playClip( SoundHandler.Sounds.police_doitnow );
				}
			}
		}
		
	}
	
	public static void notifyHello() {
		if( currentMission != null ) {
			currentMission.notifyHello();
		}
	}
	
	public static void notifyFlip() {
		if( currentMission != null ) {
			currentMission.notifyFlip();
		}
	}
	
	/// <summary>
	/// With no mission running it returns true to the caller.
	/// </summary>
	public static bool notifyHit( Motorcycle_Controller ownController, Collision inCollision ) {
		if( currentMission != null ) {
			return currentMission.notifyHit( ownController, inCollision );
			
		}
		return true;
	}
	
	public static void notifyDamage() {
		if( currentMission != null ) {
			currentMission.notifyDamage();
			
		}
	}
	
	public static void notifyBigJump() {
		if( currentMission != null ) {
			currentMission.notifyBigJump();
			
		}
	}
	
}
