// Stands in for NGUI's NGUITools (part of the stand-ins in stubs/): the helpers src calls.
using UnityEngine;

public static class NGUITools {
	// Instantiates prefab as a child of parent, with a reset local transform and parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null) {
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// The first camera that draws the given layer, or the main camera if none does.
	public static Camera FindCameraForLayer(int layer) {
		int layerMask = 1 << layer;
		Camera[] cameras = Camera.allCameras;
		for (int i = 0; i < cameras.Length; i++) {
			Camera cam = cameras[i];
			if (cam != null && (cam.cullingMask & layerMask) != 0) return cam;
		}
		return Camera.main;
	}
}
