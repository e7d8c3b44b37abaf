/*
 * Switches the target object back on every physics step whenever it is inactive.
 */
using UnityEngine;

public class KeepObjectAwake : MonoBehaviour
{
	public GameObject targetObject;

	void FixedUpdate () 
	{
		if(targetObject != null)
		{
			if(targetObject.activeSelf == false)
			{
				targetObject.SetActive(true);
			}
		}
	}
}
