/*
 * Scene marker holding a level index, a lane location and a claimed flag; on Start it registers
 * with WaypointManager and appends a random number to its name.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	public enum WaypointLocation	
	{									
		loc_left,							
		loc_center,					
		loc_right,					
		loc_either						
	};	
	
	public	int			m_Index;	
	public	WaypointLocation	m_Location = WaypointLocation.loc_center;	
	public	bool		m_isClaimed;
	
	
	
	/* Start
	* Automatically register the waypoint with the agent manager
	*/
	void Start()
	{
		
		WaypointManager.RegisterWaypoint(this);
		base.name += UnityEngine.Random.value.ToString();
	}
}
