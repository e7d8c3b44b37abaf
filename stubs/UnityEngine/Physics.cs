// Stands in for Unity's physics API (part of the UnityEngine stand-in in stubs/; no renderer, no physics
// solver): rigid bodies keep their velocities and move their transforms by them in each fixed step (no gravity,
// no contacts), colliders keep their settings, wheels report the ground a host gives them, and raycasts hit
// nothing. Trigger and collision messages come from Engine.ReportTrigger/ReportCollision, called by a host.

namespace UnityEngine {

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public enum RigidbodyConstraints {
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezePosition = 14,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

	public class Rigidbody : Component {
		// Velocity changes from AddForce and friends, applied at the next fixed step as Unity does.
		Vector3 pendingVelocity;
		Vector3 pendingAngular;
		// Targets of a kinematic body's MovePosition and of MoveRotation, reached at the next fixed step.
		bool hasMovePosition;
		Vector3 movePosition;
		bool hasMoveRotation;
		Quaternion moveRotation;

		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		// Local to the body; Unity computes it from the colliders, here it stays where it is set (default: the origin).
		public Vector3 centerOfMass { get; set; }
		// The diagonal inertia tensor, in the body's local axes; torques divide by it.
		public Vector3 inertiaTensor { get; set; } = Vector3.one;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }

		public Vector3 position {
			get { return transform.position; }
			set { transform.position = value; }
		}
		public Quaternion rotation {
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		public bool freezeRotation {
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set {
				if (value) {
					constraints |= RigidbodyConstraints.FreezeRotation;
				} else {
					constraints &= ~RigidbodyConstraints.FreezeRotation;
				}
			}
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) {
			if (isKinematic) {
				return;
			}
			pendingVelocity += VelocityChange(force, mode, mass);
		}
		public void AddRelativeForce(Vector3 force) { AddRelativeForce(force, ForceMode.Force); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }

		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode) {
			if (isKinematic) {
				return;
			}
			// Divide by the inertia about the body's own axes, then turn back into world axes.
			Quaternion rot = transform.rotation;
			Vector3 local = Quaternion.Inverse(rot) * torque;
			Vector3 inertia = inertiaTensor;
			bool scaled = mode == ForceMode.Force || mode == ForceMode.Impulse;
			local = new Vector3(Div(local.x, scaled ? inertia.x : 1f), Div(local.y, scaled ? inertia.y : 1f), Div(local.z, scaled ? inertia.z : 1f));
			pendingAngular += VelocityChange(rot * local, mode, 1f);
		}

		// The force acts on the centre of mass, and its lever arm about it gives a torque.
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) {
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		// A body that is not kinematic is teleported at once, as Unity does.
		public void MovePosition(Vector3 position) {
			if (!isKinematic) {
				transform.position = position;
				return;
			}
			movePosition = position;
			hasMovePosition = true;
		}
		public void MoveRotation(Quaternion rot) {
			moveRotation = rot;
			hasMoveRotation = true;
		}

		// Nothing moves a body at rest here, so sleeping is stopping.
		public void Sleep() {
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
			pendingVelocity = Vector3.zero;
			pendingAngular = Vector3.zero;
		}

		// Force and Acceleration act over one fixed step; Impulse and VelocityChange at once. Force and Impulse
		// divide by the mass.
		static Vector3 VelocityChange(Vector3 force, ForceMode mode, float mass) {
			switch (mode) {
				case ForceMode.Force:
					return force * (Div(1f, mass) * Time.fixedDeltaTime);
				case ForceMode.Acceleration:
					return force * Time.fixedDeltaTime;
				case ForceMode.Impulse:
					return force * Div(1f, mass);
				default:
					return force;
			}
		}

		internal override void EngineFixedStep(float dt) {
			if (hasMovePosition) {
				hasMovePosition = false;
				transform.position = movePosition;
			}
			if (hasMoveRotation) {
				hasMoveRotation = false;
				transform.rotation = moveRotation;
			}
			if (isKinematic) {
				pendingVelocity = Vector3.zero;
				pendingAngular = Vector3.zero;
				return;
			}
			velocity += pendingVelocity;
			angularVelocity += pendingAngular;
			pendingVelocity = Vector3.zero;
			pendingAngular = Vector3.zero;
			RigidbodyConstraints c = constraints;
			velocity = new Vector3(
				(c & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : velocity.x,
				(c & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : velocity.y,
				(c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : velocity.z);
			angularVelocity = new Vector3(
				(c & RigidbodyConstraints.FreezeRotationX) != 0 ? 0f : angularVelocity.x,
				(c & RigidbodyConstraints.FreezeRotationY) != 0 ? 0f : angularVelocity.y,
				(c & RigidbodyConstraints.FreezeRotationZ) != 0 ? 0f : angularVelocity.z);
			if (velocity.sqrMagnitude > 0f) {
				transform.position = transform.position + velocity * dt;
			}
			float speed = angularVelocity.magnitude;
			if (speed > 0f) {
				Quaternion turn = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed);
				transform.rotation = turn * transform.rotation;
			}
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
	}

	public class PhysicMaterial : Object {
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	// A Component, not a Behaviour, in Unity, with its own enabled flag.
	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		// The rigid body on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider { }

	public class CapsuleCollider : Collider { }

	public class MeshCollider : Collider {
		public Mesh sharedMesh { get; set; }
	}

	public struct WheelFrictionCurve {
		public float stiffness { get; set; }
	}

	public struct WheelHit {
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	// The ground contact is the physics engine's part: a host sets grounded (and groundCollider, the collider
	// under the wheel) to say what the wheel touches.
	public class WheelCollider : Collider {
		public bool grounded;
		public Collider groundCollider;

		public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { stiffness = 1f };
		public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { stiffness = 1f };

		public bool isGrounded { get { return grounded; } }

		// The contact, at the wheel's position with the wheel's up as its normal, while grounded.
		public bool GetGroundHit(out WheelHit hit) {
			if (!grounded) {
				hit = new WheelHit();
				return false;
			}
			hit = new WheelHit { collider = groundCollider, point = transform.position, normal = transform.up };
			return true;
		}
	}

	public struct ContactPoint {
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	// What a collision message receives: the other collider and body, the relative velocity and one contact,
	// placed at the other collider's position.
	public class Collision {
		readonly Collider _collider;
		readonly Vector3 _relativeVelocity;
		readonly ContactPoint[] _contacts;

		// self is the receiver's collider: the contact's thisCollider. Its normal points from the other
		// collider towards it (up when unknown or coincident).
		internal Collision(Collider self, Collider other, Vector3 relativeVelocity) {
			_collider = other;
			_relativeVelocity = relativeVelocity;
			Vector3 at = other != null ? other.transform.position : Vector3.zero;
			Vector3 normal = Vector3.up;
			if (self != null && other != null) {
				Vector3 d = self.transform.position - at;
				if (d != Vector3.zero) {
					normal = d.normalized;
				}
			}
			_contacts = new[] { new ContactPoint { point = at, normal = normal, thisCollider = self, otherCollider = other } };
		}

		public Collider collider { get { return _collider; } }
		public Rigidbody rigidbody { get { return _collider != null ? _collider.attachedRigidbody : null; } }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : _collider?.transform; } }
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : _collider?.gameObject; } }
		public Vector3 relativeVelocity { get { return _relativeVelocity; } }
		public ContactPoint[] contacts { get { return _contacts; } }
	}

	public struct RaycastHit {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	// No scene geometry exists to hit: every cast misses.
	public static class Physics {
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			return false;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public struct LayerMask {
		// Unity's built-in layers; 3, 6 and 7 are unnamed and user layers start at 8.
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		int m_Mask;

		public int value {
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		// -1 for a name that is not a layer.
		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) {
				return -1;
			}
			return System.Array.IndexOf(builtIn, layerName);
		}
	}
}
