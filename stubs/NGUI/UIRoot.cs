// Stands in for NGUI's UIRoot (part of the stand-ins in stubs/): the UI's virtual height and the list of roots.
using UnityEngine;
using System.Collections.Generic;

public class UIRoot : MonoBehaviour {
	// Every enabled root.
	public static List<UIRoot> list = new List<UIRoot>();

	// The height the UI is laid out for, in virtual pixels, whatever the screen's height.
	public int manualHeight = 720;

	// The UI's height in virtual pixels: manualHeight, or the screen's height if manualHeight is not set.
	public int activeHeight {
		get {
			if (manualHeight > 0) return manualHeight;
			return Screen.height;
		}
	}

	// Virtual pixels per screen pixel.
	public float pixelSizeAdjustment {
		get {
			int height = Screen.height;
			if (height <= 0) return 1f;
			return (float)activeHeight / height;
		}
	}

	void OnEnable() {
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable() {
		list.Remove(this);
	}
}
