// Stands in for NGUI's UISprite (part of the stand-ins in stubs/): keeps the sprite name, draws nothing.
using UnityEngine;

public class UISprite : UIBasicSprite {
	[SerializeField] string mSpriteName;

	public string spriteName {
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}
