/*
 * Flies a camera with input axes while it keeps turning toward a target. LateUpdate moves a
 * desired position by the Sideways, Upwards and Forwards axes, eases the camera toward it, then
 * slerps toward the target's rigidbody centre of mass or position. The scroll wheel sets a clamped
 * field of view that the camera eases toward, and OnDisable restores the value saved in Start.
 */
using UnityEngine;

public class CamSmoothLookAt : MonoBehaviour {
	
	public Transform target;
	public float damping = 6.0f;
	public float minFov = 10f;
	public float maxFov = 60f;
	public float fovSensitivity=20f;
	public float fovDamping = 4f;
	public float moveSpeed = 2f;
	public float moveDamping = 5f;
	
	private Vector3 m_Pos;
	private float m_fov;
	private float   m_savedFov;
	private Camera  m_Camera;
	
	void Start() {
		m_Pos = transform.position;
		
		m_Camera = GetComponent<Camera>();
		if (m_Camera) {
			m_fov = m_Camera.fieldOfView;
			m_savedFov = m_Camera.fieldOfView;
		}
		
		// Frozen rotation keeps physics from turning a camera that this script aims.
		if (GetComponent<Rigidbody>()) GetComponent<Rigidbody>().freezeRotation = true;
	}

	void OnEnable() {
		m_Pos = transform.position;
		
		if (m_Camera) {
			m_fov = m_Camera.fieldOfView;
		}
	}
	void OnDisable() {
		if (m_Camera) {
			m_Camera.fieldOfView = m_savedFov;
		}
	}
	
	void LateUpdate() {
		if (!target) return;
		
		// Work in world space
		Vector3 center;
		if (target.GetComponent<Rigidbody>())
			center = target.GetComponent<Rigidbody>().worldCenterOfMass;
		else
			center = target.position;
		
		// Handle position
		float delta = moveSpeed * Time.deltaTime;
		m_Pos += Input.GetAxis("Sideways") * transform.right * delta;
		m_Pos += Input.GetAxis("Upwards") * transform.up * delta;
		// Forward movement is flattened to horizontal, so looking up or down does not change
		// height.
		m_Pos += Input.GetAxis("Forwards") * new Vector3(transform.forward.x, 0.0f, transform.forward.z).normalized * delta;
		
		transform.position = Vector3.Lerp(transform.position, m_Pos, moveDamping * Time.deltaTime);
		
		// Get the rotation we want
		Quaternion newRot = Quaternion.LookRotation(center - transform.position);
		
		// Smoothly turn in the right direction
		transform.rotation = Quaternion.Slerp(transform.rotation, newRot, Time.deltaTime * damping);
		
		// Handle field of view
		if (m_Camera) {
			m_fov -= Input.GetAxis("Mouse ScrollWheel") * fovSensitivity;
			m_fov = Mathf.Clamp(m_fov, minFov, maxFov);
			
			m_Camera.fieldOfView = Mathf.Lerp(m_Camera.fieldOfView, m_fov, fovDamping * Time.deltaTime);
		}
	}
}
