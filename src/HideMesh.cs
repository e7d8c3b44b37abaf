/*
 * On start, switches off any attached light and renderer, then removes the renderer and itself.
 */
using UnityEngine;

public class HideMesh : MonoBehaviour
{
	void Start()
	{
		if (GetComponent<Light>())
		{
			GetComponent<Light>().enabled = false;
		}

		if (GetComponent<Renderer>())
		{
			GetComponent<Renderer>().enabled = false;
		}

		DestroyImmediate(GetComponent<Renderer>());
		DestroyImmediate(this);
	}
}
