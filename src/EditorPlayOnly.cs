using UnityEngine;

public class EditorPlayOnly : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		if(Application.platform != RuntimePlatform.WindowsEditor){
			DestroyImmediate(this.gameObject);
		}
	}
}
