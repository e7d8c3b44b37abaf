// Stands in for NGUI's UICenterOnChild (part of the stand-ins in stubs/): records the centered child, moves nothing.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour {
	GameObject mCenteredObject;

	// Would scroll the view so that target is centered; the stand-in only records it.
	public void CenterOn(Transform target) {
		mCenteredObject = (target != null) ? target.gameObject : null;
	}
}
