/*
 * Shows a camera-facing help icon that steps through flashMeshes every 0.4 seconds, hides it while
 * a mission is running, and restarts the cycle when the mission ends.
 */
using UnityEngine;

public class MeshFlasher : MonoBehaviour {
	int helpMeshState = 0;		
	public Mesh[] flashMeshes;
	MeshFilter filter;
	float nextTimeUpdate = -1;
	
	void Update () {
		if(Time.time < nextTimeUpdate)
		{
			return;
		}
		if(!StateManager.shouldThingsTick)
		{
			return;
		}
		if(CamEffects.currentCamera == null)
		{
			return;
		}
		// -1 means hidden during a mission; nextTimeUpdate is not advanced then, so the end of the
		// mission is checked on every ticking frame.
		if(helpMeshState != -1)
		{
			
			nextTimeUpdate = Time.time + 0.4f;
			// The index is advanced before use, so after a reset the first mesh shown is index 1;
			// with three meshes the order is 1, 2, 0.
			helpMeshState = (helpMeshState+1)%flashMeshes.Length;
			if(filter == null)
			{
				filter = GetComponent<MeshFilter>();
			}
			filter.sharedMesh = flashMeshes[helpMeshState];
			transform.LookAt(CamEffects.currentCamera.transform);
			if(MissionManager.currentMission != null)
			{
				helpMeshState = -1;
				filter.sharedMesh = null;
			}
		}
		else
		{
			if(MissionManager.currentMission == null)
			{
				helpMeshState = 0;
			}
		}
	}
}
