/*
 * Holds static, scene-wide lookups for levels: the nearest respawn point, mission and race
 * handlers indexed by their own numbers, the total of earned race stars, and race unlock flags
 * kept in PlayerPrefs. Handler lists are built lazily on first lookup and then cached in static
 * fields, so they outlive the component. The first race lookup that builds the list also recounts
 * stars. Awake only stores the instance in self; every other member works without an instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour {
	public static bool raceMode = true;
	
	public static Vector3 lastRestorePoint = Vector3.zero;
	
	public static int maxLevels = 12;

	private static bool hasSortedMissions = false;
	public static List<MissionHandler> sortedMissions = new List<MissionHandler>();
	private static bool hasSortedRaces = false;
	public static List<RaceHandler> sortedRaces = new List<RaceHandler>();
	public static LevelManager self;
	
	/// <summary>
	/// Compares squared distances, which rank points the same as true distances without a square
	/// root. If no object is tagged "Respawn", it returns false and leaves lastRestorePoint
	/// unchanged.
	/// </summary>
	public static bool getNearestRestorePoint(Vector3 pos)
	{
		int bestIndex = -1;
		// -1 marks "no candidate yet", since a real squared distance is never negative.
		float bestDistance = -1;
		GameObject[] points = GameObject.FindGameObjectsWithTag("Respawn");
		for(int i = 0; i < points.Length; i++)
		{
			float newDistance = (pos - points[i].transform.position).sqrMagnitude;
			if(bestDistance == -1 || newDistance < bestDistance)
			{
				bestDistance = newDistance;
				bestIndex = i;
			}
		}
		if(bestIndex > -1)
		{
			// Lifted 0.1 units so the stored point sits just above the marker.
			lastRestorePoint = points[bestIndex].transform.position + Vector3.up*0.1f;
			return true;
		}
		return false;
	}
		
	
	public static MissionHandler handlerForLevel(int inLevel)
	{
		if(!hasSortedMissions)
		{			 
			// The cache is only marked built when at least one handler exists, so an empty scene
			// searches again on every call.
			MissionHandler[] missions = GameObject.FindObjectsOfType<MissionHandler>();
			if(missions.Length > 0)
			{			
				sortedMissions = new List<MissionHandler>();
				// Slot count equals the number of handlers found, so mission numbers must run from
				// 0 to count-1; with three missions, the valid numbers are 0, 1 and 2.
				for(int i = 0; i < missions.Length; i++)
				{
					sortedMissions.Add(null);
				}
				for(int j = 0; j < missions.Length; j++)
				{
					int missionNum = missions[j].missionNumber;
					// On duplicate numbers, the first handler found keeps the slot.
					if(sortedMissions[missionNum] != null)
					{
						continue;
					}
					sortedMissions[missionNum] = missions[j];
				}
				hasSortedMissions = true;
			}
		}
		if(inLevel >= 0 && inLevel < sortedMissions.Count)
		{
			return sortedMissions[inLevel];
		}
		return null;
	}
	public static int numRaces
	{
		get
		{
			if(!hasSortedRaces)
			{
				// Called only for its side effect of building the race list.
				LevelManager.raceForLevel(0);
			}
			return sortedRaces.Count;
		}
	}
	public static RaceHandler raceForLevel(int inLevel, bool dbg = false)
	{
		bool justRefreshed = false;
		if(dbg) Debug.Log("A");
		if(!hasSortedRaces)
		{
			if(dbg) Debug.Log("B");			 
			RaceHandler[] races = GameObject.FindObjectsOfType<RaceHandler>();
			
			if(races.Length > 0)
			{			
				justRefreshed = true;
				if(dbg) Debug.Log("C");
				sortedRaces = new List<RaceHandler>();
				for(int i = 0; i < races.Length; i++)
				{
					sortedRaces.Add(null);
				}
				if(dbg) Debug.Log("D");
				for(int j = 0; j < races.Length; j++)
				{
					int raceNum = races[j].raceNumber;
					if(dbg) Debug.Log("E");
					if(sortedRaces[raceNum] != null)
					{
						continue;
					}
					sortedRaces[raceNum] = races[j];
				}				
				hasSortedRaces = true;
			}
		}
		if(justRefreshed)
		{
			// refreshRaceStars calls back into raceForLevel, but hasSortedRaces is already true by
			// then, so the list is not rebuilt and the loop ends; its total is discarded here.
			refreshRaceStars();
		}
		if(inLevel >= 0 && inLevel < sortedRaces.Count)
		{
			return sortedRaces[inLevel];
		}
		return null;
	}
	
	
	
	
	
	/// <summary>
	/// Each race can add up to four stars, one per getStar index 0 to 3; three races with every
	/// star earned give 12. Empty slots are skipped.
	/// </summary>
	public static int refreshRaceStars()
	{
		raceForLevel(0);		
		int total = 0;
		for(int i = 0; i < sortedRaces.Count; i++)
		{
			if(sortedRaces[i] == null)
			{
				continue;
			}
			if(sortedRaces[i].getStar(0))
			{
				total++;
			}
			if(sortedRaces[i].getStar(1))
			{
				total++;
			}
			if(sortedRaces[i].getStar(2))
			{
				total++;
			}
			if(sortedRaces[i].getStar(3))
			{
				total++;
			}
		}
		return total;
	} 
	
	
	public void Awake()
	{
		self = this;
	}
	public static void setLevelUnlocked(int inRace, bool inVal = true)
	{		
		PlayerPrefs.SetInt("raceunlocked_"+inRace, inVal ? 1 : 0);
		
		PlayerPrefs.Save();
		Debug.Log("SLU");
	}
	public static void setLevelUnlocked(RaceHandler inRace, bool inVal = true)
	{
		setLevelUnlocked(inRace.raceNumber, inVal);
	}
	public static bool isLevelUnlocked(int inRace)
	{	
		// Race 0 counts as unlocked without reading PlayerPrefs.
		if(inRace == 0)
		{
			return true;
		}
		// Races never saved default to 0, meaning locked.
		return PlayerPrefs.GetInt("raceunlocked_"+inRace, 0) > 0;
	}
	public static bool isLevelUnlocked(RaceHandler inRace)
	{	
		if(inRace == null)
		{
			return false;
		}
		if(inRace.raceNumber == 0)
		{
			return true;
		}		
		return isLevelUnlocked(inRace.raceNumber);
	}
}
