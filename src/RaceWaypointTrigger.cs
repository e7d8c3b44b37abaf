/*
 * Plain data component holding a waypoint index, a name and an inspector-hidden Transform.
 */
using UnityEngine;

public class RaceWaypointTrigger : MonoBehaviour 
{
	public int myIndex;
	public string myName = "unset";

	[HideInInspector]
	public Transform _transform;
}
