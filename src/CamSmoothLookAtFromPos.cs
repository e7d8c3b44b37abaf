using UnityEngine;

public class CamSmoothLookAtFromPos : MonoBehaviour {
	
	public Transform pos;
	public Transform target;
	public float damping = 6.0f;
	public float positionZ = -10.0f;
	public float positionY = 2.0f;
	
	void LateUpdate() {
		if (!target) return;
		
		// Work in world space
		Vector3 center;
		if (target.GetComponent<Rigidbody>())
			center = target.GetComponent<Rigidbody>().worldCenterOfMass;
		else
			center = target.position;
		
		// Get the rotation we want
		Quaternion newRot = Quaternion.LookRotation(center - transform.position);
		
		// Smoothly turn in the right direction
		transform.rotation = Quaternion.Slerp(transform.rotation, newRot, Time.deltaTime * damping);
		
		// position ourselves relative to camera
		if (pos) {
			transform.position = pos.transform.position + Vector3.up * positionY + transform.forward * positionZ;
		}		
	}
	
	void Start() {
		if (GetComponent<Rigidbody>()) GetComponent<Rigidbody>().freezeRotation = true;
	}
}
