using UnityEngine;

public class IntroClick : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		Debug.LogError("TODO: get rid of introclick");
	}
}
