/*
 * Dents a vehicle when something hits it hard, and can spring the dents back. lateStart records
 * the rest shape of every listed render mesh, collider mesh and node transform. Collisions at or
 * above minForce push nearby vertices and nodes away from that rest shape, and each offset is
 * clamped to maxDeform. Update eases everything back toward the recorded shape when autoBounce is
 * on or DoBounce was called. Once every part is within bounceBackSleepCap, it snaps nodes and
 * colliders exactly home and goes to sleep. Collider meshes are replaced with new Mesh objects (the
 * one made before is destroyed), and the rigidbody's center of mass is saved and put back around
 * each swap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
    
    public class MudDamage : MonoBehaviour {
        
        /// <summary>
        /// Relative collision speed below which a hit is ignored entirely.
        /// </summary>
        public float minForce = 2f;
        /// <summary>
        /// Scales the relative velocity, together with a fixed 0.1, into the push applied to nodes.
        /// </summary>
        public float multiplier =2f;
        public float deformRadius = 0.5f;
        public float outerMultiplier = 0.5f;
        /// <summary>
        /// Number of cosine cycles across the dent falloff; it feeds rippleFrequency in DeformMesh.
        /// </summary>
        public float outerRipples = 2f;
        public float outerRadius = 1f;
        public float maxDeform = 0.4f;
        /// <summary>
        /// A contact counts as near a mesh only if it lies within this distance of that mesh's
        /// transform origin; the test compares squared distances.
        /// </summary>
        public float deformCenterCheck = 4f;
        public float deformNoise;
        public float deformNodeRadius;
        public float maxNodeRotationStep;
        public float maxNodeRotation;
        public float bounceBackSpeed = 2f;
        /// <summary>
        /// Distance below which a vertex or node counts as back home, so bounce-back can stop.
        /// </summary>
        public float bounceBackSleepCap = 0.002f;
        public bool autoBounce = false;
        public bool doRecalculateNormals = true;
        public bool doRecalculateBounds = true;
        
        public List<MeshFilter> DeformMeshes;
        public List<Transform> DeformNodes;
        public List<MeshCollider> DeformColliders;
        
        /// <summary>
        /// Rest vertices for each DeformMeshes entry, at the same index; m_colliderData does the
        /// same for DeformColliders.
        /// </summary>
        VertexData[] m_meshData;
        VertexData[] m_colliderData;
        Vector3[] m_permaNodes;
        Vector3[] m_permaNodeAngles;
        /// <summary>
        /// Per-collision flags, so each node is pushed by at most one contact per hit.
        /// </summary>
        bool[] m_nodeModified;
        bool m_doBounce = false;
        /// <summary>
        /// True when there is nothing left to bounce back; any qualifying hit clears it.
        /// </summary>
        bool m_sleep = true;
        
        private List<Bounds> meshBounds = new List<Bounds>();
        
        /// <summary>
        /// Toggled on every stay callback, so only every second OnCollisionStay runs the damage
        /// code.
        /// </summary>
        bool flipFlop = false;
        public bool allDamageInwards = false;
        /// <summary>
        /// Set at the end of lateStart; until then collisions do nothing, because there is no rest
        /// shape to clamp against.
        /// </summary>
        bool setInitialTensor = false;
        bool changesWereMade = false;
        
        private class VertexData {
            public Vector3[] permaVerts;
            /// <summary>
            /// The collider mesh this script made last; the next one replaces and destroys it.
            /// </summary>
            public Mesh madeMesh;
        }
        
        void Start () {
            lateStart();
        }
        
        public void findBounds() {
            for(int i=0;i<DeformMeshes.Count;i++) {
                meshBounds.Add(DeformMeshes[i].mesh.bounds);
            }
        }
        
        /// <summary>
        /// Takes the current vertices and node poses as the rest shape that deformation clamps
        /// against and bounce-back returns to.
        /// </summary>
        public void lateStart(bool doubleDecker = false) {
            m_meshData = new VertexData[DeformMeshes.Count];
            for(int i=0;i<DeformMeshes.Count;i++) {
                m_meshData[i] = new VertexData();
                m_meshData[i].permaVerts = DeformMeshes[i].mesh.vertices;
            }
            m_colliderData = new VertexData[DeformColliders.Count];
            for(int i=0;i<DeformColliders.Count;i++) {
                m_colliderData[i] = new VertexData();
                m_colliderData[i].permaVerts = DeformColliders[i].sharedMesh.vertices;
            }
            m_permaNodes = new Vector3[DeformNodes.Count];
            m_permaNodeAngles = new Vector3[DeformNodes.Count];
            m_nodeModified = new bool[DeformNodes.Count];
            for(int i=0;i<DeformNodes.Count;i++) {
                m_permaNodes[i] = DeformNodes[i].localPosition;
                // Stored as signed angles (350 becomes -10), so bounce-back interpolates toward
                // small values and never across the 0/360 wrap.
                m_permaNodeAngles[i] = AnglesToVector(DeformNodes[i].localEulerAngles);
            }
            findBounds();
            setInitialTensor = true;
        }
        
        void OnCollisionStay(Collision collision) {
            flipFlop = !flipFlop;
            if (!flipFlop) {
                OnCollisionEnter(collision);
            }
        }
        
        public bool meshIsnearAContact(Collision inCollision, Transform inTransform) {
            
            bool returnMe = false;
            
            // Compares squared values to avoid a square root; with the default 4, a contact must
            // lie within 4 units.
            float closestSqr = deformCenterCheck * deformCenterCheck;
            // Any one contact in range is enough.
            foreach (ContactPoint contactPoint in inCollision.contacts) {
                float dist = (contactPoint.point-inTransform.position).sqrMagnitude;
                if (dist < closestSqr) {
                    returnMe = true;
                }
            }
            return returnMe;
        }
        
        void OnCollisionEnter (Collision collision) {
            if (setInitialTensor) {
                if (collision.relativeVelocity.magnitude >= minForce) {
            
            
                    changesWereMade = false;
                    
                    m_sleep = false;
                    // Example: a local relative velocity of (0,0,-10) with multiplier 2 gives a
                    // push of (0,0,-2).
                    Vector3 localVelocity = transform.InverseTransformDirection(collision.relativeVelocity) * multiplier * 0.1f;
                    
                    for (int k=0;k<DeformMeshes.Count;k++) {
                        if (meshIsnearAContact(collision, DeformMeshes[k].transform)) {
                            DeformMesh(DeformMeshes[k].mesh, m_meshData[k].permaVerts, DeformMeshes[k].transform, collision.contacts, localVelocity);
                        }
                    }
                    if (DeformColliders.Count > 0) {
                        // The center of mass is read before the collider meshes are replaced and
                        // written back afterwards.
                        Vector3 tempCM = GetComponent<Rigidbody>().centerOfMass;
                        for (int k=0;k<DeformColliders.Count;k++) {
                            if (meshIsnearAContact(collision, DeformColliders[k].transform)) {
                                // The vertices and triangles are copied into a fresh mesh, which
                                // is deformed and then assigned. The collider's existing
                                // sharedMesh is therefore never edited in place.
                                Mesh tempMesh = new Mesh();
                                tempMesh.vertices = DeformColliders[k].sharedMesh.vertices;
                                tempMesh.triangles = DeformColliders[k].sharedMesh.triangles;
                                DeformMesh(tempMesh, m_colliderData[k].permaVerts, DeformColliders[k].transform, collision.contacts, localVelocity, true);
                                try {
                                    SetColliderMesh(k, tempMesh);
                                } catch(Exception e) {
                                    Debug.Log("MudDamage Error: "+ e);
                                }
                            }
                        }
                        GetComponent<Rigidbody>().centerOfMass = tempCM;
                    }
                    for (int k=0;k<DeformNodes.Count;k++) {
                        m_nodeModified[k] = false;
                    }
                    
                    for (int c=0;c<collision.contacts.Length;c++) {
                        // Wheel-collider contacts are skipped only for nodes; the mesh passes
                        // above use every contact.
                        if (collision.contacts[c].thisCollider.GetType() == typeof(WheelCollider))
                        continue;
                        // Nodes are tested in this object's local space, so the contact point is
                        // converted once per contact.
                        Vector3 contactPoint = transform.InverseTransformPoint(collision.contacts[c].point);
                        for (int i=0;i<DeformNodes.Count;i++) {
                            if (!m_nodeModified[i]) {
                                // Once a node has moved, later contacts in the same collision
                                // leave it alone.
                                m_nodeModified[i] = DeformNode(DeformNodes[i], m_permaNodes[i], m_permaNodeAngles[i], contactPoint, localVelocity);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// For each contact, every vertex within outerRadius (in localTransform's space) moves
        /// along local up by a cosine ripple of its distance plus random noise. Its total offset
        /// from the rest position is then clamped to maxDeform. Distances are measured from the
        /// current, possibly already dented, positions.
        /// </summary>
        void DeformMesh(Mesh mesh, Vector3[] originalMesh, Transform localTransform, ContactPoint[] contactPoints, Vector3 contactForce, bool isCollider=false) {
            changesWereMade = false;
            
            Vector3[] vertices = mesh.vertices;
            float rippleFrequency = Mathf.PI * 2 * outerRipples;
            float oneOverRadius = 1f/outerRadius;
            float outerRadiusSquare = outerRadius * outerRadius;
            foreach (ContactPoint contact in contactPoints) {
                Vector3 contactPoint = localTransform.InverseTransformPoint(contact.point);
                int i = 0;
                while (i < vertices.Length) {
                        float sqrMagnitude = (contactPoint - vertices[i]).sqrMagnitude;
                        if (sqrMagnitude < outerRadiusSquare) {
                            sqrMagnitude = Mathf.Sqrt(sqrMagnitude);
                            // Worked example with outerRadius 1, maxDeform 0.4, outerRipples 2 and
                            // outerMultiplier 0.5. A vertex 0.5 away gives dist 0.2 and
                            // cos(12.566*0.2) ≈ -0.809, so radiusMod = 0.809*0.2*0.5 ≈ 0.081
                            // upward. At the contact itself, dist 0.4 gives cos ≈ 0.309, so
                            // radiusMod ≈ -0.062, which is downward.
                            float dist = sqrMagnitude * oneOverRadius;
                            dist = 1 - dist;
                            dist *= maxDeform;
                            float radiusMod = (float)Math.Cos(rippleFrequency * dist) * dist;
                            radiusMod *= -1;
                            radiusMod *= outerMultiplier;
                            Vector3 outerDamage = Vector3.up * radiusMod;
                            vertices[i] += outerDamage + UnityEngine.Random.onUnitSphere * deformNoise;
                            
                            
                            // The clamp applies to the total offset from the rest shape, not to
                            // this hit alone, so repeated hits can never push a vertex further
                            // than maxDeform; an offset of 0.5 is scaled back to 0.4.
                            Vector3 diff = (vertices[i] - originalMesh[i]);
                            if (diff.magnitude > maxDeform) {
                                vertices[i] = originalMesh[i] + diff.normalized * maxDeform;
                            }
                            
                            changesWereMade = true;
                        }
                        i++;
                }
            }
            mesh.vertices = vertices;
            // Normals and bounds are recomputed only for render meshes and only when a vertex
            // moved; each step can also be switched off by its own flag.
            if (changesWereMade) {
                if (!isCollider) {
                    if (doRecalculateNormals) { mesh.RecalculateNormals(); }
                    if (doRecalculateBounds) { mesh.RecalculateBounds(); }
                }
            }
        }
        
        /// <summary>
        /// Moves the node by contactVector scaled linearly with nearness. With deformRadius 0.5 and
        /// a distance of 0.2, distTemp is 0.6. Inside deformNodeRadius, the node also gets a random
        /// rotation step scaled by distTemp, which is 0 when the node lies outside deformRadius.
        /// Returns true if either radius was hit.
        /// </summary>
        bool DeformNode(Transform T, Vector3 originalLocalPos, Vector3 originalLocalRot, Vector3 contactPoint, Vector3 contactVector) {
            bool returnBool = false;
            Vector3 localPosition = transform.InverseTransformPoint(T.position);
            float dist = (contactPoint - localPosition).magnitude;
            float distTemp = 0;
            if (dist < deformRadius) {
                
                distTemp = (deformRadius - dist) / deformRadius;
                T.localPosition += (contactVector * distTemp)+ UnityEngine.Random.onUnitSphere * deformNoise;
                
                Vector3 diff = (T.localPosition - originalLocalPos);
                if (diff.magnitude > maxDeform) {
                    T.localPosition = originalLocalPos + diff.normalized * maxDeform;
                }
                
                returnBool = true;
            }
            if (dist < deformNodeRadius) {
                Vector3 localEulerAngles = AnglesToVector(T.localEulerAngles);
                Vector3 permaEA = new Vector3(maxNodeRotation, maxNodeRotation, maxNodeRotation);
                Vector3 maxEA = originalLocalRot + permaEA;
                Vector3 minEA = originalLocalRot - permaEA;
                localEulerAngles += distTemp * UnityEngine.Random.onUnitSphere * maxNodeRotationStep;
                T.localEulerAngles = new Vector3(Mathf.Clamp(localEulerAngles.x, minEA.x, maxEA.x), Mathf.Clamp(localEulerAngles.y, minEA.y, maxEA.y), Mathf.Clamp(localEulerAngles.z, minEA.z, maxEA.z));
                returnBool = true;
            }
            return returnBool;
        }
        
        /// <summary>
        /// Moves every vertex by the fraction bounceDelta of its remaining gap, so the shape decays
        /// exponentially. With speed 2 at 60 fps, bounceDelta ≈ 0.033, and a 0.4 gap closes by
        /// about 0.013 this frame. Returns true only if every gap was already under
        /// bounceBackSleepCap before this step.
        /// </summary>
        bool BounceMesh(Mesh mesh, Vector3[] originalMesh, float bounceDelta) {
            bool returnBool = true;
            Vector3[] vertices = mesh.vertices;
            for(int i=0;i<vertices.Length;i++) {
                Vector3 direction = originalMesh[i] - vertices[i];
                vertices[i] += direction * bounceDelta;
                if (direction.magnitude >= bounceBackSleepCap) {
                    returnBool = false;
                }
            }
            mesh.vertices = vertices;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return returnBool;
        }
        
        /// <summary>
        /// Eases the position and signed angles the same way as BounceMesh. Angles get twice the
        /// positional tolerance before the node counts as settled.
        /// </summary>
        bool BounceNode(Transform T, Vector3 originalLocalPos, Vector3 originalLocalAngles, float bounceDelta) {
                    
            Vector3 direction = originalLocalPos - T.localPosition;
            T.localPosition += direction * bounceDelta;
            
            Vector3 localEulerAngles = AnglesToVector(T.localEulerAngles);
            Vector3 angleDelta = originalLocalAngles - localEulerAngles;
            localEulerAngles += angleDelta * bounceDelta;
            T.localEulerAngles = localEulerAngles;
            
            return (direction.magnitude < bounceBackSleepCap) && (angleDelta.magnitude < bounceBackSleepCap * 2);
        }
        
        /// <summary>
        /// Final snap, needed because the exponential easing never reaches the rest pose exactly.
        /// </summary>
        void RestoreNode(Transform T, Vector3 originalLocalPos, Vector3 originalLocalAngles) {
            T.localPosition = originalLocalPos;
            T.localEulerAngles = originalLocalAngles;
        }
        
        /// <summary>
        /// Maps Unity's 0..360 range to -180..180; 350 becomes -10 and 90 stays 90.
        /// </summary>
        Vector3 AnglesToVector(Vector3 Angles) {
            if (Angles.x > 180f) {Angles.x = -360f + Angles.x;}
            if (Angles.y > 180f) {Angles.y = -360f + Angles.y;}
            if (Angles.z > 180f) {Angles.z = -360f + Angles.z;}
            return Angles;
        }
        
        /// <summary>
        /// Rebuilds each collider from its recorded rest vertices, again keeping the rigidbody's
        /// center of mass unchanged.
        /// </summary>
        void RestoreColliders() {
            if (DeformColliders.Count > 0) {
                Vector3 tempCM = GetComponent<Rigidbody>().centerOfMass;
                for(int k=0;k<DeformColliders.Count;k++) {
                    Mesh tempMesh = new Mesh();
                    tempMesh.vertices = m_colliderData[k].permaVerts;
                    tempMesh.triangles = DeformColliders[k].sharedMesh.triangles;
                    tempMesh.RecalculateNormals();
                    tempMesh.RecalculateBounds();
                    SetColliderMesh(k, tempMesh);
                }
                GetComponent<Rigidbody>().centerOfMass = tempCM;
            }
        }
        
        /// <summary>
        /// Puts a mesh made here into the collider and destroys the one made before it; the
        /// collider's first mesh, the model's own, is kept.
        /// </summary>
        void SetColliderMesh(int k, Mesh mesh) {
            DeformColliders[k].sharedMesh = mesh;
            if (m_colliderData[k].madeMesh != null) {
                Destroy(m_colliderData[k].madeMesh);
            }
            m_colliderData[k].madeMesh = mesh;
        }
        
        /// <summary>
        /// Starts a one-off bounce-back; it ends by itself once every part has settled.
        /// </summary>
        void DoBounce() {
            m_doBounce = true;
            m_sleep = false;
        }
        
        void Update() {
            if (!m_sleep) {
                if (autoBounce || m_doBounce) {
                    if (bounceBackSpeed > 0) {
                        float bounceDelta = Time.deltaTime * bounceBackSpeed;
                        // Assumed settled until some mesh or node reports it is still away from
                        // rest.
                        m_sleep = true;
                        for (int k=0;k<DeformMeshes.Count;k++) {
                            if (!BounceMesh(DeformMeshes[k].mesh, m_meshData[k].permaVerts, bounceDelta)) {
                                m_sleep = false;
                            }
                        }
                        for (int k=0;k<DeformNodes.Count;k++) {
                            if (!BounceNode(DeformNodes[k], m_permaNodes[k], m_permaNodeAngles[k], bounceDelta)) {
                                m_sleep = false;
                            }
                        }
                        // Nodes and colliders are restored exactly; render meshes are left where
                        // the easing stopped, within the cap.
                        if (m_sleep) {
                            m_doBounce = false;
                            for(int k=0;k<DeformNodes.Count;k++) {
                                RestoreNode(DeformNodes[k], m_permaNodes[k], m_permaNodeAngles[k]);
                            }
                            RestoreColliders();
                        }
                    }
                }
            }
        }
    }
