using UnityEngine;
using System.Collections.Generic;

public class WaypointManager
{
	public static bool forceTestLevels = false;
	private static List<Waypoint> _waypointList = new List<Waypoint>();
	static int	_highestLevelIndex = 0;
	
	
	/* Get Current Highest Level Index
	* Returns the highest level q.v.
	* @return {int} Hightest level known
	*/
	public static int highestWaypointIndex{get{return _highestLevelIndex;}}
	
	/* Register Waypoint
	* Adds a waypoint to the internal list
	* You don't need to call this as each waypoint auto registers on Start
	* @param {Waypoint} inpoint: Waypoint to register
	*/
	public static void RegisterWaypoint( Waypoint inPoint )
	{

		if (inPoint != null)
		{
			if (_waypointList.IndexOf(inPoint) == -1)
			{
				_waypointList.Add(inPoint);
				if (inPoint.m_Index > _highestLevelIndex) _highestLevelIndex = inPoint.m_Index;
			}
			else
			{
				Debug.LogError("WaypointManager.RegisterWaypoint(): Attempt to register duplicate waypoint");
			}
		}
		else
		{
			Debug.LogError("WaypointManager.RegisterWaypoint(): Recieved null Waypoint");
		}
	}//RegisterWaypoint

	public static void unClaimWaypoints()
	{
		foreach (Waypoint wp in _waypointList)
		{
				if( wp != null )
				{
					wp.m_isClaimed = false;
				}
		}
	}

	public static void clearWaypoints( )
	{
		if( forceTestLevels )
		{
			for( int i = 0; i < _waypointList.Count; i++ )
			{
				_waypointList[i] = null;
			}
			_waypointList.Clear();
		}

		_highestLevelIndex = -1;
	}
	
	/* Get Closest Waypoint
	* A convenience function to return the closest waypoint to the supplied position
	* Optionally allows omitting a suplied index to check against
	* Optionally allow prefered locations
	* If the prefered location is omitted, you must not omit the index
	* @param {Vector3} inPosition : Postion to test waypoints against
	* @param {int} inIndex : Level to check, defaults to -1 (All)
	* @param {float} inChanceOfError : Gives a percent chance to ignore the actual closest object and select another
	* @param {WaypointLocation} inPreferedLocation : Check only against waypoints in location * of the specifed location
	*/
	public static Waypoint getClosestWaypoint(Vector3 inPosition, int inIndex = -1, float inChanceOfError = 0, Waypoint.WaypointLocation inPreferedLocation = Waypoint.WaypointLocation.loc_either)
	{
		float dist = -1.0f;
		Waypoint foundPoint = null;
		bool errored = inChanceOfError == 0 || inPreferedLocation == Waypoint.WaypointLocation.loc_either == false;
		errored = true;
		foreach (Waypoint wp in _waypointList)
		{
			if (wp == null) continue;
			if (inPreferedLocation == Waypoint.WaypointLocation.loc_either || wp.m_Location == inPreferedLocation)
			{
				if (inIndex == -1 || wp.m_Index == inIndex)
				{
					Vector3 wpDis = inPosition - wp.transform.position;
					wpDis.Scale(new Vector3(1, 4, 1));
					float curDist = wpDis.sqrMagnitude;
					if (curDist < dist || dist == -1.0f)
					{
						bool _error = false;
						if (!errored && Random.value < inChanceOfError)
						{
							_error = true;
							errored = true;
						}
						if (!_error)
						{
							dist = curDist;
							foundPoint = wp;
						}
						_error = false;
					}
				}
			}
		}
		return foundPoint;
	}
	
	public static void debug()
	{
		Debug.Log (" WaypointList : " + _waypointList);
		Debug.Log(" Num Waypoints : " + _waypointList.Count);
	}
}
