/*
 * Coordinates the active race as static state. startRace records the race, rebuilds the competitor
 * tables and resets traffic, minimap and player physics, then sets up and begins the race behind
 * the mission-start screen. raceEnded tears the race down and either shows the evaluation screen
 * or restarts lastRace. The notify methods pass gameplay events to the running race and do nothing
 * when none is active. Parallel lists indexed by competitor slot map slots to characters,
 * positions, distances and scores, and recalculatePositions ranks slots from the distances
 * reported to it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RaceManager : MonoBehaviour {

	public static int numUniqueLevels = 6;
	public static RaceHandler currentRace;
	public static RaceHandler lastRace;
	public static RaceManager self;

	public const int MAX_LAPS = 3;
	/// <summary>
	/// Characters are the selectable riders (8, two more than NUM_NONBONUS_CHARACTERS), while
	/// competitor slots are the 6 riders in one race; the slot lists below are sized by
	/// MAX_COMPETITORS.
	/// </summary>
	public const int NUM_CHARACTERS = 8;
	public const int NUM_NONBONUS_CHARACTERS = 6;
	public const int MAX_COMPETITORS = 6;

	private static bool _isFirstRace = true;
	private static bool _isFirstRaceDirty = true;
	public static bool doingBoostExample = false;
	private static bool _doneBoostExample = false;
	private static bool _doneBoostExampleDirty = true;
	public static bool doingBoostExample2 = false;
	private static bool _doneBoostExample2 = false;
	private static bool _doneBoostExampleDirty2 = true;
	public static bool doingDriftExample = false;
	private static bool _doneDriftExample = false;
	private static bool _doneDriftExampleDirty = true;
	public static bool doingDriftExample2 = false;
	private static bool _doneDriftExample2 = false;
	private static bool _doneDriftExampleDirty2 = true;


	/// <summary>
	/// Only the first instance becomes self and clears race data; later instances leave both
	/// untouched.
	/// </summary>
	void Awake()
	{
		if (self == null)
		{
			self = this;
			ClearRaceData();
		}
	}

	/// <summary>
	/// True only while the race is PLAYING and the mission-start intro is not showing; midOrOutro
	/// below also accepts OUTRO.
	/// </summary>
	public static bool midRace {
		get
		{
			return (currentRace != null && (currentRace.myState == RaceHandler.RaceState.PLAYING && Landenex_MissionStart.doingIntro == false));
		}
	}	

	public static bool midOrOutro {
		get
		{
			return (currentRace != null && (currentRace.myState == RaceHandler.RaceState.PLAYING || currentRace.myState == RaceHandler.RaceState.OUTRO) && Landenex_MissionStart.doingIntro == false);
		}
	}

	public static void hideOtherTriggers()
	{
		foreach (RaceHandler raceHandler in LevelManager.sortedRaces)
		{
			if (raceHandler != null)
				raceHandler.setTriggers(false);
		}
	}

	public void ClearRaceData()
	{
		if (MinimapManager.Instance != null)
		{
			MinimapManager.Instance.ClearAllMarkers ();
		}
		currentRace = null;
	}

	/// <summary>
	/// currentRace is set before the tables are rebuilt and before setup and begin are called on
	/// it, and lastRace keeps the race so raceEnded can restart it after clearing currentRace. If
	/// the player car has not spawned yet, only a log is written and its velocity is left alone.
	/// </summary>
	public static void startRace(RaceHandler inRace)
	{
		CObjectManager.ResetTraffic();

		currentRace = inRace;
		lastRace = inRace;
		MissionManager.lastMission = null;
		setPlayerCharacter(VehicleManager.selectedVehicle);

		if (MinimapManager.Instance != null)
		{
			MinimapManager.Instance.ClearAllMarkers ();
		}
		if (Instructor.self != null)
			{
			Instructor.self.hideHideyStuff ();
		}
		if (Motorcycle_Controller.playerCar != null)
		{
			Motorcycle_Controller.playerCar.body.velocity = Vector3.zero;
			Motorcycle_Controller.playerCar.body.angularVelocity = Vector3.zero;
		}
		else
		{
			Debug.Log("RaceManager: Waiting for player car to spawn...");
		}
		currentRace.setup(false);
		Landenex_MissionStart.show();
		CamSmoothFollow.doIntro(currentRace.introPostarget, currentRace.introPostarget);
		currentRace.begin();
		GameManager.playerInGame = true;
		GameManager.playerInGarage = false;
	}

	/// <summary>
	/// Does nothing without a current race; with restarting true, raceEnded despawns the race and
	/// starts lastRace again instead of showing the evaluation screen.
	/// </summary>
	public static void cancelRace(bool restarting = false)
	{
		if (currentRace != null)
		{
			raceEnded(currentRace, true, restarting);
		}
		if (restarting)
		{
		}
	}

	/// <summary>
	/// Works on currentRace rather than inRace, so an active race is required; cancelRace checks
	/// this before calling. currentRace is cleared before startRace(lastRace) so the restart
	/// assigns it afresh.
	/// </summary>
	public static void raceEnded(RaceHandler inRace, bool wasCancelled = false, bool restarting = false )
	{
		if (CameraSwitch.Instance)
			CameraSwitch.Instance.gotoMenuCamera();

		if (Motorcycle_Controller.playerCar != null)
			Motorcycle_Controller.playerCar.competitor.AIOutro();
		Instructor.lastTotalScore = 0;

		currentRace.end(wasCancelled);
		if (!restarting)
			Landenex_Eval.show();
		else
			currentRace.deSpawn();
		if (MinimapManager.Instance != null)
		{
			MinimapManager.Instance.ClearAllMarkers ();
		}
		currentRace = null;
		if (restarting)
		{
			RaceManager.startRace(lastRace);
		}
	}

	public static void notifyFlip()
	{
		if (currentRace != null)
			currentRace.notifyFlip();
	}

	/// <summary>
	/// Returns the race's verdict on the collision, or false when no race is running.
	/// </summary>
	public static bool notifyHit(Motorcycle_Controller ownController, Collision inCollision)
	{
		if (currentRace != null)
			return currentRace.notifyHit(ownController, inCollision);
		else
			return false;
	}

	public static void notifyDamage()
	{
		if (currentRace != null)
			currentRace.notifyDamage();
	}

	public static void notifyBigJump()
	{
		if (currentRace != null)
			currentRace.notifyBigJump();
	}

	public static bool isFirstRace
	{
		get { return _isFirstRace; }
		// Unlike the tutorial flags below, this setter does not write to PlayerPrefs.
		set { _isFirstRace = value;  _isFirstRaceDirty = true; }
	}

	/// <summary>
	/// Each of the four example setters writes and saves its own PlayerPrefs key, so this call
	/// saves four times.
	/// </summary>
	public static void clearTutorial()
	{
		isFirstRace = true;
		doneBoostExample = false;
		doneBoostExample2 = false;
		doneDriftExample = false;
		doneDriftExample2 = false;
	}

	public static bool doingTutorialEffect
	{
		get { return doingBoostExample || doingBoostExample2 || doingDriftExample || doingDriftExample2; }
	}

	/// <summary>
	/// The setter stores 1 or 0 under its PlayerPrefs key and saves at once; the getter reads only
	/// the in-memory field. The three properties below follow the same pattern with their own keys.
	/// </summary>
	public static bool doneBoostExample {	
		get { return _doneBoostExample;}
		set
		{
            _doneBoostExample = value;
            _doneBoostExampleDirty = true;
            Debug.Log("doneboostexample1");
            PlayerPrefs.SetInt("doneBoostExample", value ? 1 : 0);
            PlayerPrefs.Save();
		}
	}

	public static bool doneBoostExample2 {	
		get { return _doneBoostExample2;}
		set
		{
            _doneBoostExample2 = value;
            _doneBoostExampleDirty2 = true;
            Debug.Log("doneboostexample2");
            PlayerPrefs.SetInt("doneBoostExample2", value ? 1 : 0);
            PlayerPrefs.Save();
		}
	}

	public static bool doneDriftExample {	
		get { return _doneDriftExample;}
		set
		{
            _doneDriftExample = value;
            _doneDriftExampleDirty = true;
            Debug.Log("donedriftexample1");
            PlayerPrefs.SetInt("doneDriftExample", value ? 1 : 0);
            PlayerPrefs.Save();
		}
	}

	public static bool doneDriftExample2 {	
		get { return _doneDriftExample2;}
		set
		{
            _doneDriftExample2 = value;
            _doneDriftExampleDirty2 = true;
            Debug.Log("donedriftexample2");
            PlayerPrefs.SetInt("doneDriftExample2", value ? 1 : 0);
            PlayerPrefs.Save();
		}
	}


	public static int currentPlayerCharacter {
		get { return VehicleManager.selectedVehicle; }
	}

	/// <summary>
	/// Rebuilds the competitor tables through resetVehicle, which reads the character from
	/// VehicleManager.selectedVehicle.
	/// </summary>
	public static void setPlayerCharacter(int inID)
	{
		resetVehicle();
	}

	public static bool initialised = false;

	/// <summary>
	/// Refills scores with MAX_COMPETITORS zeros; the other slot lists are rebuilt only by
	/// resetVehicle.
	/// </summary>
	public static void resetEverything()
	{
		_score_for_competitor.Clear();
		for (int i = 0; i < MAX_COMPETITORS; i++)
		{
			_score_for_competitor.Add(0);
		}
	}

	/// <summary>
	/// Starts every slot list as 0..5, then puts the player's character in slot 0. Selected
	/// character 3 swaps slots 0 and 3, giving 3,1,2,0,4,5. Selected character 7 (not below
	/// MAX_COMPETITORS) overwrites slot 0, giving 7,1,2,3,4,5, so character 0 drops out. Distances
	/// also start as 0..5 until racers report real values.
	/// </summary>
	public static void resetVehicle()
	{
		_character_for_competitor.Clear();
		_position_for_competitor.Clear();
		_distance_for_competitor.Clear();
		for (int i = 0; i < MAX_COMPETITORS; i++)
		{
			_character_for_competitor.Add(i);
			_position_for_competitor.Add(i);
			_distance_for_competitor.Add(i);
		}
		if (currentPlayerCharacter < MAX_COMPETITORS)
		{
			swapCompetitors(currentPlayerCharacter, 0);
		}
		else
		{
			_character_for_competitor[0] = currentPlayerCharacter;
		}
		randomiseNonPlayerCharacters();
		initialised = true; 
	}

	/// <summary>
	/// These lists are empty until resetVehicle (or resetEverything for scores) fills them with
	/// MAX_COMPETITORS entries; indexing them before that throws.
	/// </summary>
	private static List<int> _character_for_competitor = new List<int>();
	public static List<int> _position_for_competitor = new List<int>();
	public static List<float> _distance_for_competitor = new List<float>();
	public static List<int> _score_for_competitor = new List<int>();

	private static void swapCompetitors(int a, int b)
	{
		int tmp = _character_for_competitor[a];
		_character_for_competitor[a] = _character_for_competitor[b];
		_character_for_competitor[b] = tmp;
	}

	/// <summary>
	/// Makes 20 random swaps. Each index is 1 plus the truncation of Random.value * 6 - 1, and the
	/// cast truncates toward zero. For example, 0.5 gives 1 + (int)2.0 = 3, and 0.1 gives 1 +
	/// (int)(-0.4) = 1.
	/// </summary>
	private static  void randomiseNonPlayerCharacters()
	{
		for (int i = 0; i < 20; i++)
		{
			int orig = 1 +  (int)(UnityEngine.Random.value * MAX_COMPETITORS - 1);
			int newval = 1 +  (int)(UnityEngine.Random.value * MAX_COMPETITORS - 1);
			swapCompetitors(orig, newval);
		}
	}

	public static void dumpCompetitors()
	{
		for (int i = 0; i < MAX_COMPETITORS; i++)
		{
			Debug.Log("player " + i + " is using character " + getCharacterForCompetitor(i));
		}
		for (int i = 0; i < NUM_CHARACTERS; i++)
		{
			Debug.Log("character " + i + " is being played by competitor " + getCompetitorForCharacter(i));
		}
	}

	/// <summary>
	/// The slot index wraps modulo MAX_COMPETITORS, so slot 7 reads slot 1. If the stored character
	/// is the player's own, the next one modulo MAX_COMPETITORS is returned: with player character
	/// 2, a slot holding 2 reports 3, and 5 would wrap to 0.
	/// </summary>
	public static int getCharacterForCompetitor(int inCompetitor)
	{
		//skip over a character not to be used
		int out_char = _character_for_competitor[inCompetitor % MAX_COMPETITORS];
		if (out_char == currentPlayerCharacter)
		{
			out_char = (out_char + 1) % MAX_COMPETITORS;
		}

		return out_char;
	}

	/// <summary>
	/// Linear search; returns -1 when no slot holds the character, and on duplicates logs them and
	/// returns the last matching slot.
	/// </summary>
	public static int getCompetitorForCharacter(int inCharacter)
	{
		int out_competitor = -1;
		for (int i = 0; i < _character_for_competitor.Count; i++)
		{
			if(_character_for_competitor[i] == inCharacter)
			{
				if (out_competitor != -1)
				{
					Debug.Log("Duplicate character assignment! char:" + inCharacter);
				}
				out_competitor = i;
			}
		}

		return out_competitor;
	}

	/// <summary>
	/// -1, the not-found result of getCompetitorForCharacter, maps to last place (MAX_COMPETITORS -
	/// 1).
	/// </summary>
	public static int getPositionForCompetitor(int inCompetitor)
	{
		if (inCompetitor == -1)
			return MAX_COMPETITORS - 1;
		return _position_for_competitor[inCompetitor % MAX_COMPETITORS];
	}

	/// <summary>
	/// Indexed without wrapping, so inCompetitor must be 0..5 and the list already filled.
	/// </summary>
	public static void registerDistanceForCompetitor(int inCompetitor, float inDistance)
	{
		_distance_for_competitor[inCompetitor] = inDistance;
	}

	public static bool isCompetitorFinished(int inCompetitor)
	{
		if (currentRace != null)
			return currentRace.isCompetitorFinished(inCompetitor);
		return false;
	}

	/// <summary>
	/// A slot's 0-based position counts the slots with greater distance, plus tied slots with a
	/// higher index, so ties favour the higher index. Distances 50, 80, 80 in slots 0..2 (others
	/// lower) give slot 2 position 0, slot 1 position 1 and slot 0 position 2.
	/// </summary>
	public static void recalculatePositions()
	{
		for (int i = 0; i < MAX_COMPETITORS; i++)
		{
			int position = 0;
			float distance = _distance_for_competitor[i];
			for (int j = 0; j < MAX_COMPETITORS; j++)
			{
				if (_distance_for_competitor[j] > distance)
				{
					position++;
				}
				if (_distance_for_competitor[j] == distance && i < j)
				{
					position++;
				}
			}
			_position_for_competitor[i] = position;
		}
	}

	/// <summary>
	/// Takes a 0-based position; the default branch catches 0 and anything above 7, so both read
	/// "1st", and negatives give the error text.
	/// </summary>
	public static string stringFromPosition(int inVal)
	{
		if (inVal > -1)
		{
			switch (inVal)
	        {
				default: return "1st";
				case 1: return "2nd";
				case 2: return "3rd";
				case 3: return "4th";
				case 4: return "5th";
				case 5: return "6th";
				case 6: return "7th";
				case 7: return "8th";
			}
		}
		return "Error -1!";
	}
	public static void ClearRaces()
	{
	}
}
