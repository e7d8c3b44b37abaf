/*
 * Waypoint marker that hides its renderer on Start, registers with myParent (which must be
 * assigned), and appends a random number to its name.
 */
using UnityEngine;

public class RaceWaypoint : MonoBehaviour 
{
	public int m_Index;
	public WaypointLocation m_Location = WaypointLocation.loc_center;
	public bool m_isClaimed;
	public RaceHandler myParent;

	public enum WaypointLocation : int
	{
		loc_left,
		loc_center,
		loc_right,
		loc_either
	}

	// Use this for initialization
	void Start () {
		if (GetComponent<Renderer>())
			GetComponent<Renderer>().enabled = false;
		myParent.RegisterWaypoint(this);
		name += Random.value.ToString();
	}

}
