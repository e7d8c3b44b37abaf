/*
 * When a scene other than 0 loads without a GameManager, destroys every GameObject and loads scene
 * 0; otherwise removes itself.
 */
using UnityEngine;

public class Squizzer : MonoBehaviour
{
	public GameObject[] destroyList;
	
	void Awake () 
	{
		if (Application.loadedLevel > 0 && GameManager.Instance == null)
		{
			GameObject[] foundObjects = FindObjectsOfType<GameObject>();
			
			for (int i = foundObjects.Length-1; i >= 0; i--)
			{
				DestroyImmediate(foundObjects[i]);
			}
			
			Application.LoadLevel(0);
		}
		else
		{
			DestroyImmediate(this.gameObject);
		}
	}
}
