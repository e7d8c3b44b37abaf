/*
 * Grows a given set of objects from zero to full size after scaleObjects, easing each frame and
 * disabling itself at full size.
 */
using UnityEngine;

public class CarScaler : MonoBehaviour {

	private GameObject[] objectList;
	private float scaleFactor = 0f;
	
	public void scaleObjects(GameObject[] inObjects)
	{
		objectList = inObjects;
		this.enabled = true;
		scaleFactor = 0f;
	}
	
	void Update()
	{
		if (scaleFactor < 1)
		{
			// At deltaTime 0.02 the first step reaches 0.08.
			scaleFactor += (1 - scaleFactor) * 4 * Time.deltaTime;
			
			
			if (scaleFactor > 0.99f)
			{
				scaleFactor = 1;
			}
			
			foreach (GameObject localRef in objectList)
			{
				localRef.transform.localScale = Vector3.one * scaleFactor;
			}
			
			if (scaleFactor >= 1)
			{
				this.enabled = false;
			}
		}
	}
}
