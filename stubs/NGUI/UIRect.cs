// Stands in for NGUI's UIRect (part of the stand-ins in stubs/): no layout, the anchors only keep what they are given.
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
	// One side of a rect's anchoring: a target, a relative position on the target (0 = its left/bottom
	// edge, 1 = its right/top edge) and an absolute offset in pixels.
	[System.Serializable]
	public class AnchorPoint {
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		// Keeps both values; the absolute offset is rounded to the nearest whole pixel.
		public void Set(float relative, float absolute) {
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	// Would lay the rect out from its anchors; the stand-in has no layout.
	public void UpdateAnchors() { }

	// Would re-resolve the anchor targets; the stand-in keeps them as they are.
	public void ResetAnchors() { }

	// Anchors all four sides to t (null clears the targets), keeping relative and absolute.
	public void SetAnchor(Transform t) {
		leftAnchor.target = t;
		rightAnchor.target = t;
		bottomAnchor.target = t;
		topAnchor.target = t;
	}

	// Anchors all four sides to go's edges (left/bottom at relative 0, right/top at relative 1)
	// with the given pixel offsets.
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top) {
		Transform t = (go != null) ? go.transform : null;
		SetAnchor(t);
		leftAnchor.Set(0f, left);
		bottomAnchor.Set(0f, bottom);
		rightAnchor.Set(1f, right);
		topAnchor.Set(1f, top);
	}
}
