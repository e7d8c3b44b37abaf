/*
 * After the camera renders, draws one full-screen quad with a material built on first use from the
 * FX/GrabPassFlare shader, blending sourceTexture over the frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CopyToScreenRT : MonoBehaviour {
	// Render textures are used to render a scene to a
	// texture instead of to the actual screen
	private RenderTexture _activeRT;
	/// <summary>
	/// The getter creates a screen-sized texture with a 24-bit depth buffer on first read; the
	/// setter ignores its value and only drops the cached texture.
	/// </summary>
	public RenderTexture activeRT {
		get {
			if (_activeRT == null)
				_activeRT = new RenderTexture (Screen.width, Screen.height, 24);

			return _activeRT;
		}
		set {
			_activeRT = null;
		}
	}
	// The material needed to render the texture to the screen
	// Everything's rendered in this script
	public Material mat;
	public void Update () {
	}
	
	public Texture sourceTexture;
	
	
	public void OnEnable () {
		// Clearing the material forces a rebuild at the next post-render, which picks up the
		// current sourceTexture.
		mat = null;
	}
	
	public void OnPostRender() {
		if(!mat) {
			Shader shader = Shader.Find ("FX/GrabPassFlare");
			// Culling, depth writes and depth testing are turned off.
			mat = new Material (shader);
			mat.hideFlags = HideFlags.HideAndDontSave;
			// With these factors the result is the source scaled by one minus the existing colour,
			// and the existing colour is dropped.
			mat.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusDstColor);
			mat.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
			mat.SetInt ("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
			mat.SetInt ("_ZWrite", 0);
			mat.SetInt ("_ZTest", (int)UnityEngine.Rendering.CompareFunction.Always);
			
			mat.SetTexture("_MainTex", sourceTexture);
		}
		
		
		GL.PushMatrix();
		
		// Maps 0–1 onto the viewport so the quad below covers the whole screen.
		GL.LoadOrtho ();
		
		mat.SetPass (0);
		
		GL.Begin (GL.QUADS);
		
		GL.Vertex3 (0f, 0f, 0f);
		GL.Vertex3 (1f, 0f, 0f);
		GL.Vertex3 (1f, 1f, 0f);
		GL.Vertex3 (0f, 1f, 0f);
		
		GL.End ();
		GL.PopMatrix();
		
	}
	
	
}
