using UnityEngine;

public class AdvertPlease : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		Debug.LogError("TODO: deprecate AdvertPlease");
	}
}
