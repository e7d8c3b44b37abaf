using UnityEngine;

namespace BralaRa {
	// Cubic Bezier from start to end; the handles are given as offsets from their own end point.
	public class MCRoadBez {

		Vector3 p0, p1, p2, p3;

		public MCRoadBez(Vector3 start, Vector3 startHandle, Vector3 endHandle, Vector3 end) {
			p0 = start;
			p1 = start + startHandle;
			p2 = end + endHandle;
			p3 = end;
		}

		public Vector3 pointAtTime(float t) {
			float u = 1f - t;
			return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
		}
	}
}
