/*
 * Finds cars of the current race inside a view cone around inObject and records the one nearest
 * the cone's centre line in most_central_target.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetLocator : MonoBehaviour {

	public static Motorcycle_Controller most_central_target;

	static List<Motorcycle_Controller> _currentTargets = new List<Motorcycle_Controller>();

	public static void cleanup()
	{
		_currentTargets.Clear ();
		most_central_target = null;
	}

	/// <summary>
	/// The result is a shared static list that the next call or cleanup clears. A car passes when
	/// its dot product with inForward exceeds cos(inDegrees); 30 degrees gives 0.866, so a car 20
	/// degrees off (0.94) passes.
	/// </summary>
	public static List<Motorcycle_Controller> checkConeOfInfluence(GameObject inObject, Vector3 inForward, float inDegrees, float inMinDistance = 0, float inMaxDistance = 500)
	{
		most_central_target = null;
		_currentTargets.Clear ();

		// Starting at 0 means only cars less than 90 degrees off forward can become most central.
		float bestDot = 0;
		float radians = inDegrees * Mathf.Deg2Rad;
		float threshold = Mathf.Cos(radians);

		List<Motorcycle_Controller> AllTargets = RaceManager.currentRace.spawnedCars;
		foreach (Motorcycle_Controller currentTarget in AllTargets)
		{
			Vector3 directionToTarget = currentTarget.transform.position - inObject.transform.position;
			Vector3 directionToTargetNormalized = directionToTarget.normalized;
			float squareDist = directionToTarget.sqrMagnitude;

			float dot = Vector3.Dot(inForward, directionToTargetNormalized);// Cosine of the angle
			if (dot > threshold && squareDist > inMinDistance * inMinDistance && squareDist < inMaxDistance * inMaxDistance)
			{
				if (dot > bestDot)
				{
					most_central_target = currentTarget;
					bestDot = dot;
				}
				_currentTargets.Add(currentTarget);
			}
		}
		return _currentTargets;
	}
}
