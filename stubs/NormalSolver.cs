// Stand-in for the community script NormalSolver (angle-based normal recalculation; global namespace). This is
// a stand-in written from the game's callers, not the real library. Vertices at the same position share a
// smoothed normal across the faces that meet there, but only across faces whose normals differ by less than
// the given angle from a face of the vertex itself, so that sharp edges stay sharp.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NormalSolver {
	// Positions closer than this are treated as one.
	const double PositionTolerance = 1e-5;

	// angle: the largest angle, in degrees, between two faces that are still smoothed together.
	public static void RecalculateNormals(this Mesh mesh, float angle) {
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		int faceCount = triangles.Length / 3;
		double cosLimit = Math.Cos(angle * Math.PI / 180.0);

		// Each face's normal, weighted by its area (the edge cross product), and as a unit vector.
		var weighted = new Vector3[faceCount];
		var unit = new Vector3[faceCount];
		// The faces that use each vertex, and the faces that have a corner at each position.
		var facesOfVertex = new List<int>[vertices.Length];
		var facesAtPosition = new Dictionary<Key, List<int>>();

		for (int f = 0; f < faceCount; f++) {
			int a = triangles[f * 3];
			int b = triangles[f * 3 + 1];
			int c = triangles[f * 3 + 2];
			if (a < 0 || b < 0 || c < 0 || a >= vertices.Length || b >= vertices.Length || c >= vertices.Length) {
				continue;
			}
			Vector3 n = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
			weighted[f] = n;
			unit[f] = Unit(n);
			foreach (int v in new[] { a, b, c }) {
				if (facesOfVertex[v] == null) {
					facesOfVertex[v] = new List<int>();
				}
				if (!facesOfVertex[v].Contains(f)) {
					facesOfVertex[v].Add(f);
				}
				Key key = new Key(vertices[v]);
				List<int> here;
				if (!facesAtPosition.TryGetValue(key, out here)) {
					here = new List<int>();
					facesAtPosition[key] = here;
				}
				if (!here.Contains(f)) {
					here.Add(f);
				}
			}
		}

		Vector3[] old = mesh.normals;
		var normals = new Vector3[vertices.Length];
		var chosen = new HashSet<int>();
		for (int v = 0; v < vertices.Length; v++) {
			List<int> own = facesOfVertex[v];
			if (own == null) {
				// A vertex no face uses keeps the normal it had.
				normals[v] = old.Length == vertices.Length ? old[v] : Vector3.zero;
				continue;
			}
			chosen.Clear();
			foreach (int f in facesAtPosition[new Key(vertices[v])]) {
				foreach (int mine in own) {
					if (f == mine || Vector3.Dot(unit[f], unit[mine]) >= cosLimit) {
						chosen.Add(f);
						break;
					}
				}
			}
			Vector3 sum = Vector3.zero;
			foreach (int f in chosen) {
				sum += weighted[f];
			}
			normals[v] = Unit(sum);
		}
		mesh.normals = normals;
	}

	static Vector3 Unit(Vector3 v) {
		double length = Math.Sqrt((double)v.x * v.x + (double)v.y * v.y + (double)v.z * v.z);
		if (length <= 0.0) {
			return Vector3.zero;
		}
		return new Vector3((float)(v.x / length), (float)(v.y / length), (float)(v.z / length));
	}

	// A position rounded to the tolerance, for grouping vertices that sit at the same place.
	struct Key : IEquatable<Key> {
		readonly long x;
		readonly long y;
		readonly long z;

		public Key(Vector3 p) {
			x = (long)Math.Round(p.x / PositionTolerance);
			y = (long)Math.Round(p.y / PositionTolerance);
			z = (long)Math.Round(p.z / PositionTolerance);
		}

		public bool Equals(Key other) {
			return x == other.x && y == other.y && z == other.z;
		}

		public override bool Equals(object obj) {
			return obj is Key && Equals((Key)obj);
		}

		public override int GetHashCode() {
			return x.GetHashCode() * 31 * 31 + y.GetHashCode() * 31 + z.GetHashCode();
		}
	}
}
