using UnityEngine;

public class EditorPlayOnly : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		if(!Application.isEditor){
			DestroyImmediate(this.gameObject);
		}
	}
}
