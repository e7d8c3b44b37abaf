// Stands in for NGUI's UITexture (part of the stand-ins in stubs/): keeps the texture, draws nothing.
using UnityEngine;

public class UITexture : UIBasicSprite {
	[SerializeField] Texture mTexture;

	public Texture mainTexture {
		get { return mTexture; }
		set { mTexture = value; }
	}
}
