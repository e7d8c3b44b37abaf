/*
 * Empty component whose only member is an empty public constructor.
 */
using UnityEngine;

public class RaceWaypointManager : MonoBehaviour {

	public RaceWaypointManager ()
	{}
}
