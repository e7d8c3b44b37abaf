using UnityEngine;

public class EditorOnly : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		DestroyImmediate(this.gameObject);
	}
}
