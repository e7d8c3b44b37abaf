// Stands in for NGUI's UIBasicSprite (part of the stand-ins in stubs/): keeps the fill amount, draws nothing.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget {
	[SerializeField] protected float mFillAmount = 1f;

	// How much of the sprite a filled sprite shows, 0..1 (clamped).
	public float fillAmount {
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
