/*
 * On the 25th fixed step, removes this object's UIPanel, then this component.
 */
using UnityEngine;

public class DestroyPanel : MonoBehaviour {
	
	int fc = 0;
	
	void FixedUpdate () {
		fc++;
		if(fc == 25){
			UIPanel panel = gameObject.GetComponent<UIPanel>();
			DestroyImmediate(panel);
			DestroyImmediate(this);
		}
	}
}
