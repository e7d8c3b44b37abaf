/*
 * Draws the NavMesh route to an AI car's destination as a line-renderer trail lifted 20 units, but
 * only while DrawLines is on.
 */
using UnityEngine;
using UnityEngine.AI;

public class AIGPSHandler : MonoBehaviour {

	public bool DrawLines;
	public LineRenderer GPSTrail;

	private Vector3 GPSHeightAdjustment = new Vector3(0f, 20f, 0f);

	// Shows this AI car's route; AIHandler.doDebug calls it before it starts sending destinations.
	public void doSub() {
		GPSTrail.enabled = true;
	}

	public void SetDestination(Vector3 Destination) {
		if (!DrawLines) {
			return;
		}
		// The path comes from this object's NavMeshAgent, and the line gets one point per corner.
		NavMeshPath path = new NavMeshPath();
		GetComponent<NavMeshAgent>().CalculatePath(Destination, path);
		GPSTrail.SetVertexCount(path.corners.Length);
		for (int i = 0; i < path.corners.Length; i++) {
			GPSTrail.SetPosition(i, path.corners[i] + GPSHeightAdjustment);
		}
	}
}
