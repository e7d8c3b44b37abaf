// Stands in for NGUI's UIProgressBar (part of the stand-ins in stubs/): keeps its value, draws nothing.
using UnityEngine;

public class UIProgressBar : MonoBehaviour {
	// The widget that shows the filled part of the bar.
	public UIWidget foregroundWidget;

	[SerializeField] protected float mValue = 1f;

	// The bar's value, 0..1 (clamped).
	public float value {
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
