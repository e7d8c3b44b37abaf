using UnityEngine;

public class ClearSettings : MonoBehaviour
{
	GameObject uiroot;
		
	public static bool inScreenieMode;
	// Use this for initialization
	void Start ()
	{

	}

	public static bool forceClear = false; 
	// Update is called once per frame
	void Update ()
	{
		bool complete = false;

		if(forceClear)
			complete = true;

		if(complete)
		{
			DebugLogger.forceOpen();
			DebugLogger.forceHideCameras();
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();

			Debug.Log("Settings cleared...");
			Application.Quit();
		}
	}
}
