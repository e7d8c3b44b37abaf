/*
 * Deforms a set of render meshes, mesh colliders and child transforms when a hit is hard enough,
 * then can ease them back to their starting shape. lateStart snapshots the original vertices, node
 * positions and node angles. OnCollisionEnter pushes vertices and nodes near each non-wheel
 * contact point, capping every offset against those snapshots. Update, once bouncing is enabled
 * and the state is awake, moves everything part of the way home each frame. When every part is
 * within the sleep cap, it snaps the nodes home and rebuilds the colliders from the snapshots.
 * m_sleep gates that work and is cleared by each hard hit or bounce request.
 */
using UnityEngine;
using System.Collections.Generic;

public class FenceDamage : MonoBehaviour {	

public bool autoBounce = false;
/// <summary>
/// Collisions whose relative speed is below this cause no deformation at all.
/// </summary>
public float minForce = 1f;
/// <summary>
/// Scales the local relative velocity, with a further 0.1, into the push; a 10 m/s hit at 0.1 gives
/// a push of length 0.1 at the contact.
/// </summary>
public float multiplier = 0.1f;
/// <summary>
/// Vertices and nodes within this distance of a contact move, weighted linearly from 1 at the
/// contact to 0 at the radius.
/// </summary>
public float deformRadius = 1.0f;
public float deformNoise = 0.1f;
public float deformNodeRadius = 0.5f;
/// <summary>
/// Furthest a vertex or node may drift from its snapshot; larger offsets are scaled back onto this
/// distance.
/// </summary>
public float maxDeform = 0.5f;
public float maxNodeRotationStep = 10.0f;
/// <summary>
/// Per-axis limit in degrees either side of a node's starting angles.
/// </summary>
public float maxNodeRotation = 14f;
public float bounceBackSpeed = 2f;
/// <summary>
/// Offset below which a vertex counts as settled; nodes use it for position and twice it for
/// angles.
/// </summary>
public float bounceBackSleepCap = 0.002f;
public bool doRecalculateNormals = true;
public bool doRecalculateBounds = true;
/// <summary>
/// When set, vertices are pushed toward the mesh's local origin instead of along the impact
/// direction.
/// </summary>
public bool allDamageInwards = false;
/// <summary>
/// While true, Update does nothing; it starts true, so nothing moves before the first hit or bounce
/// request.
/// </summary>
private bool m_sleep = true;
	
public List<MeshFilter> DeformMeshes = new List<MeshFilter>(); 
public List<Transform>	DeformNodes = new List<Transform>();
public List<MeshCollider> DeformColliders = new List<MeshCollider>();
/// <summary>
/// Indexed in step with DeformMeshes; lateStart must run before any collision or Update reads these
/// arrays.
/// </summary>
private VertexData[] m_meshData;
private VertexData[] m_colliderData;
private Vector3[] m_permaNodes;
private Vector3[] m_permaNodeAngles;
/// <summary>
/// Per-collision flags so each node is deformed by at most one contact per collision.
/// </summary>
private bool[] m_nodeModified;
private bool m_doBounce;
bool tempBounce;

/// <summary>
/// Saved by DoTempBounce and put back after its single snap pass.
/// </summary>
bool old_m_doBounce, old_m_sleep;

class VertexData{
	public Vector3[] permaVerts;
	public Mesh madeMesh; // the collider mesh made last; the next one replaces and destroys it
}

void Start () {
	lateStart();
}

/// <summary>
/// Snapshots the undeformed state. Render meshes are read through MeshFilter.mesh, which gives this
/// renderer its own mesh to edit. Colliders are read through sharedMesh because later passes
/// replace them with newly built meshes. Calling this again re-snapshots whatever shape is current.
/// </summary>
public void lateStart(bool doubleDecker = false){
	m_meshData = new VertexData[DeformMeshes.Count];
	for (int i = 0; i < DeformMeshes.Count; i++){
		m_meshData[i] = new VertexData();
		m_meshData[i].permaVerts = DeformMeshes[i].mesh.vertices;
	}

	m_colliderData = new VertexData[DeformColliders.Count];
	for (int i = 0; i < DeformColliders.Count; i++){
		m_colliderData[i] = new VertexData();
		m_colliderData[i].permaVerts = DeformColliders[i].sharedMesh.vertices;
	}

	m_permaNodes = new Vector3[DeformNodes.Count];
	m_permaNodeAngles = new Vector3[DeformNodes.Count];
	m_nodeModified = new bool[DeformNodes.Count];
	for (int i = 0; i < DeformNodes.Count; i++){
		m_permaNodes[i] = DeformNodes[i].localPosition;
		// Stored in the signed range so clamping and easing work across zero; 350 is kept as -10.
		m_permaNodeAngles[i] = AnglesToVector(DeformNodes[i].localEulerAngles);
	}
}

/// <summary>
/// Moves each vertex within deformRadius of each contact by contactForce scaled by closeness, plus
/// noise, then caps it at maxDeform from originalMesh. originalMesh must have the same vertex count
/// as the mesh.
/// </summary>
void DeformMesh(Mesh mesh, Vector3[] originalMesh, Transform localTransform, ContactPoint[] contactPoints, Vector3 contactForce){
	Vector3[] vertices = mesh.vertices;
	
	foreach (ContactPoint cp in contactPoints){
		if (cp.thisCollider.GetType() == typeof(WheelCollider))
			continue;
		
		Vector3 p = localTransform.InverseTransformPoint(cp.point);
		
		for (int i = 0; i < vertices.Length; i++){
			float dist = (p - vertices[i]).magnitude;
			if (dist < deformRadius){
				if (allDamageInwards){
					// Direction is from the vertex toward the local origin, with length equal to
					// the force magnitude; a vertex at (0,0,2) with force 0.1 moves toward the
					// origin by 0.1 times the falloff.
					Vector3 fakeVelocity = vertices[i].normalized * contactForce.magnitude * (-1);
					vertices[i] += fakeVelocity * (deformRadius - dist) / deformRadius + Random.onUnitSphere * deformNoise;
				}
				else
				vertices[i] += contactForce * (deformRadius - dist) / deformRadius + Random.onUnitSphere * deformNoise;
				
				// Measured from the snapshot rather than the last shape, so repeated hits cannot
				// add up beyond maxDeform.
				Vector3 deltaVector = vertices[i] - originalMesh[i];
				
				if (deltaVector.magnitude > maxDeform)
					vertices[i] = originalMesh[i] + deltaVector.normalized * maxDeform;
				
			}
		}
	}
	
	// The edited array only takes effect once it is assigned back.
	mesh.vertices = vertices;
	if (doRecalculateNormals)
		mesh.RecalculateNormals();
	if (doRecalculateBounds)
		mesh.RecalculateBounds();
}
	

/// <summary>
/// Node and contact are both in this object's local space. Returns true if the node moved or
/// turned.
/// </summary>
bool DeformNode(Transform T, Vector3 originalLocalPos, Vector3 originalLocalRot, Vector3 contactPoint, Vector3 contactVector){
	bool modified = false;
	
	Vector3 p = transform.InverseTransformPoint(T.position);
	float dist = (contactPoint - p).magnitude;
	float forcePerc = 0f;
	
	if (dist < deformRadius){
		// With deformRadius 1 and dist 0.25, forcePerc is 0.75.
		forcePerc = (deformRadius - dist) / deformRadius;
		T.localPosition += contactVector * forcePerc  + Random.onUnitSphere * deformNoise;
		
		Vector3 deltaVector = T.localPosition - originalLocalPos;
		
		if (deltaVector.magnitude > maxDeform)
			T.localPosition = originalLocalPos + deltaVector.normalized * maxDeform;
		
		modified = true;
	}
	
	
	// If this radius is larger than deformRadius, forcePerc is 0 here, so only the clamp applies.
	if (dist < deformNodeRadius){
		Vector3 newLocalAngles = AnglesToVector(T.localEulerAngles);
		// With start y of -10 and a cap of 14, y stays within -24..4.
		Vector3 deformCap = new Vector3(maxNodeRotation, maxNodeRotation, maxNodeRotation);
		Vector3 maxAngle = originalLocalRot + deformCap;
		Vector3 minAngle = originalLocalRot - deformCap;
		newLocalAngles += forcePerc * Random.onUnitSphere * maxNodeRotationStep;
		
		T.localEulerAngles = new Vector3(Mathf.Clamp(newLocalAngles.x, minAngle.x, maxAngle.x),
		                                 Mathf.Clamp(newLocalAngles.y, minAngle.y, maxAngle.y),
		                                 Mathf.Clamp(newLocalAngles.z, minAngle.z, maxAngle.z));
		modified = true;
	}
	
	return modified;
	
}

/// <summary>
/// Moves each vertex bounceDelta of the way back. It returns true only if every vertex was within
/// the cap before this step, and a delta of 1 snaps exactly.
/// </summary>
bool BounceMesh(Mesh mesh, Vector3[] originalMesh, float bounceDelta){
	bool sleep = true;
	
	Vector3[] vertices = mesh.vertices;
	for (int i = 0; i < vertices.Length; i++){
		Vector3 deltaVector = originalMesh[i] - vertices[i];
		vertices[i] += deltaVector * bounceDelta;
		if (deltaVector.magnitude >= bounceBackSleepCap)
			sleep = false;
	}
	mesh.vertices = vertices;
	// Runs whatever doRecalculateNormals and doRecalculateBounds are set to.
	mesh.RecalculateNormals();
	mesh.RecalculateBounds();
	
	return sleep;
}

public void fixCar(){
}

bool BounceNode(Transform T, Vector3 originalLocalPos, Vector3 originalLocalAngles, float bounceDelta){
	
	Vector3 deltaVector = originalLocalPos - T.localPosition;
	T.localPosition += deltaVector * bounceDelta;
	
	// Angles are signed, so 350 heads back to 0 through -10 rather than the long way round.
	Vector3 newLocalAngles = AnglesToVector(T.localEulerAngles);
	Vector3 deltaAngles = originalLocalAngles - newLocalAngles;
	newLocalAngles += deltaAngles * bounceDelta;
	
	T.localEulerAngles = newLocalAngles;
	
	// Both offsets are measured before this step's move.
	return deltaVector.magnitude < bounceBackSleepCap && deltaAngles.magnitude < bounceBackSleepCap*2;
}

/// <summary>
/// Removes the small offset that gradual easing leaves once everything has settled.
/// </summary>
void RestoreNode(Transform T, Vector3 originalLocalPos, Vector3 originalLocalAngles){
	T.localPosition = originalLocalPos;
	T.localEulerAngles = originalLocalAngles;
}

/// <summary>
/// Maps each component above 180 to its negative equivalent, so 270 becomes -90; inputs in 0..360
/// come out in -180..180.
/// </summary>
Vector3 AnglesToVector(Vector3 Angles){
if (Angles.x > 180)Angles.x = -360 + Angles.x;
if (Angles.y > 180)Angles.y = -360 + Angles.y;
if (Angles.z > 180)Angles.z = -360 + Angles.z;
	return Angles;
}

// Puts a mesh made here into the collider and destroys the one made before it; the first, the model's own, is kept.
void SetColliderMesh(int i, Mesh mesh){
	DeformColliders[i].sharedMesh = mesh;
	if (m_colliderData[i].madeMesh != null)
		Destroy(m_colliderData[i].madeMesh);
	m_colliderData[i].madeMesh = mesh;
}

/// <summary>
/// Collider shapes are rebuilt whole from the snapshot instead of being eased back step by step.
/// </summary>
void RestoreColliders(){

	if (DeformColliders.Count > 0){
		// Read before and written back after the mesh swap, so replacing collider shapes leaves
		// the centre of mass where it was.
		Vector3 rCenter = GetComponent<Rigidbody>().centerOfMass;

		for (int i = 0; i < DeformColliders.Count; i++){
			Mesh mesh = new Mesh();
			mesh.vertices = m_colliderData[i].permaVerts;
			mesh.triangles = DeformColliders[i].sharedMesh.triangles;
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			SetColliderMesh(i, mesh);

		}
		GetComponent<Rigidbody>().centerOfMass = rCenter;
	}

}


void OnCollisionEnter(Collision collision) {
	float relativeVelocity = collision.relativeVelocity.magnitude;

	if (relativeVelocity >= minForce)
	{
		m_sleep = false;
			
		// This one local-space vector serves as the push for meshes, colliders and nodes alike.
		Vector3 localNormal = transform.InverseTransformDirection(collision.relativeVelocity) * multiplier * 0.1f;

		for (int i = 0; i < DeformMeshes.Count; i++){
			DeformMesh(DeformMeshes[i].mesh, m_meshData[i].permaVerts, DeformMeshes[i].transform, collision.contacts, localNormal);
			}

		if (DeformColliders.Count > 0){

			Vector3 rCenter = GetComponent<Rigidbody>().centerOfMass;

			for (int i = 0; i < DeformColliders.Count; i++){
				// Each hit starts from the current collider shape, so collider damage accumulates
				// across hits; the previous mesh is destroyed in SetColliderMesh.
				Mesh mesh = new Mesh();
				mesh.vertices = DeformColliders[i].sharedMesh.vertices;
				mesh.triangles = DeformColliders[i].sharedMesh.triangles;

				DeformMesh(mesh, m_colliderData[i].permaVerts, DeformColliders[i].transform, collision.contacts, localNormal);
				SetColliderMesh(i, mesh);

			}
			GetComponent<Rigidbody>().centerOfMass = rCenter;

		}

		for (int n = 0; n < DeformNodes.Count; n++)
			m_nodeModified[n] = false;

		for (int i = 0; i < collision.contacts.Length; i++){
			if (collision.contacts[i].thisCollider.GetType() == typeof(WheelCollider))
				continue;
		
			// Converted to this object's space to match the node positions in DeformNode.
			Vector3 localPoint = transform.InverseTransformPoint(collision.contacts[i].point);
		
			for (int n = 0; n < DeformNodes.Count; n++){
				if (!m_nodeModified[n])
					m_nodeModified[n] = DeformNode(DeformNodes[n], m_permaNodes[n], m_permaNodeAngles[n], localPoint, localNormal);
			}
		
		}

	}
}

/// <summary>
/// Bouncing stays on until everything settles, and Update then clears m_doBounce.
/// </summary>
public void DoBounce(){
	m_doBounce = true;
	m_sleep = false;
}

/// <summary>
/// Arms one snap pass at delta 1 in the next Update, after which the earlier flags return. Settling
/// is judged before the step, so in that pass colliders are rebuilt only if everything was already
/// within the cap.
/// </summary>
public void DoTempBounce(){
	old_m_sleep = m_sleep;
	old_m_doBounce = m_doBounce;

	m_doBounce = true;
	m_sleep = false;
	tempBounce = true;

	Debug.Log ("DoTempBounce...");
}

void Update () {

	if (!m_sleep){

		if (autoBounce || m_doBounce){

		// A bounceBackSpeed of zero or less disables gradual easing, but not the temporary snap.
		if (bounceBackSpeed > 0 || tempBounce){
			// Speed 2 at 60 fps gives about 0.033 of the remaining offset per frame.
			float deltaBounce = Time.deltaTime * bounceBackSpeed;
			// Assume settled; any part not yet within the cap clears this again.
			m_sleep = true;

			if (tempBounce){
				deltaBounce = 1f;
			}

			for (int i = 0; i < DeformMeshes.Count; i++)
				if (!BounceMesh(DeformMeshes[i].mesh, m_meshData[i].permaVerts, deltaBounce))
					m_sleep = false;
			
			for (int n = 0; n < DeformNodes.Count; n++)
				if (!BounceNode(DeformNodes[n], m_permaNodes[n], m_permaNodeAngles[n], deltaBounce))
					m_sleep = false;
			
			if (m_sleep){
				m_doBounce = false;

				for (int n = 0; n < DeformNodes.Count; n++)
					RestoreNode(DeformNodes[n], m_permaNodes[n], m_permaNodeAngles[n]);

				RestoreColliders();
			}

			if (tempBounce){
				m_doBounce = old_m_doBounce;
				m_sleep = old_m_sleep;
			}

			tempBounce = false;


		}
		}
	}
}

}
