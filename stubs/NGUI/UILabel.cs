// Stands in for NGUI's UILabel (part of the stand-ins in stubs/): keeps the text, draws nothing.
using UnityEngine;

public class UILabel : UIWidget {
	[SerializeField] string mText = "";

	public string text {
		get { return mText; }
		set { mText = value; }
	}
}
