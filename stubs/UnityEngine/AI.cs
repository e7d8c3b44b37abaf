// Stands in for Unity's navigation API (part of the UnityEngine stand-in in stubs/; no renderer, no physics
// solver, no navigation mesh): every position is on the mesh, every path is the straight line from the agent
// to its target, and agents do not move by themselves.

namespace UnityEngine.AI {

	public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

	public struct NavMeshHit {
		public Vector3 position { get; set; }
	}

	public static class NavMesh {
		public const int AllAreas = -1;

		// The mesh covers everything: the nearest point is the source position itself.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) {
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}
	}

	public class NavMeshPath {
		Vector3[] _corners = new Vector3[0];

		// A new path has no corners and is invalid until a path is calculated into it.
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
		// A copy, as in Unity.
		public Vector3[] corners { get { return (Vector3[])_corners.Clone(); } }

		internal void Set(Vector3[] points, NavMeshPathStatus s) {
			_corners = (Vector3[])points.Clone();
			status = s;
		}
		internal NavMeshPath Copy() {
			var p = new NavMeshPath();
			p.Set(_corners, status);
			return p;
		}
	}

	public class NavMeshAgent : Behaviour {
		// With no path the status reads complete, as in Unity.
		NavMeshPath current = Straight(null);
		// The cost of each of the 32 areas (1 unless set).

		public float speed { get; set; } = 3.5f;
		public float radius { get; set; } = 0.5f;
		public bool autoRepath { get; set; } = true;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public bool isStopped { get; set; }
		// Paths are found at once.
		public bool pathPending { get { return false; } }

		public NavMeshPath path {
			get { return current.Copy(); }
			set { current = value == null ? Straight(null) : value.Copy(); }
		}
		public NavMeshPathStatus pathStatus { get { return current.status; } }

		public bool Warp(Vector3 newPosition) {
			transform.position = newPosition;
			return true;
		}
		public bool SetDestination(Vector3 target) {
			current = Straight(new[] { transform.position, target });
			return true;
		}
		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) {
			path.Set(new[] { transform.position, targetPosition }, NavMeshPathStatus.PathComplete);
			return true;
		}
		public void ResetPath() { current = Straight(null); }
		public void Resume() { isStopped = false; }
		// A straight path crosses no areas, so there is no cost to weigh.
		public void SetLayerCost(int layer, float cost) { }

		static NavMeshPath Straight(Vector3[] points) {
			var p = new NavMeshPath();
			p.Set(points ?? new Vector3[0], NavMeshPathStatus.PathComplete);
			return p;
		}
	}
}
