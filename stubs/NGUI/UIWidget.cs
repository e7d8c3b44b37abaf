// Stands in for NGUI's UIWidget (part of the stand-ins in stubs/): keeps colour and alpha, draws nothing.
using UnityEngine;

public class UIWidget : UIRect {
	[SerializeField] protected Color mColor = Color.white;

	// Set by callers to hide the widget when it leaves the screen; the stand-in only keeps it.
	public bool hideIfOffScreen = false;

	public Color color {
		get { return mColor; }
		set { mColor = value; }
	}

	// The alpha of the widget's colour.
	public float alpha {
		get { return mColor.a; }
		set {
			Color c = mColor;
			c.a = value;
			mColor = c;
		}
	}

	// Whether the widget would be drawn: here, while its GameObject is active in the hierarchy.
	public bool isVisible {
		get { return gameObject.activeInHierarchy; }
	}
}
