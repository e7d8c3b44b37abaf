/*
 * Lets the player tune a material's blur property at runtime: holding W raises the value, holding
 * S lowers it, and the current value is drawn on screen.
 */
using UnityEngine;

public class BlurControl : MonoBehaviour {

	private float value;

	void Start () {
		value = 0.0f;
		transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", this.value);
	}

	void Update () {
		if ( Input.GetKey( KeyCode.W ) ) {
			// The value moves one unit per second held and stays within 0 to 20, so two seconds of
			// W from 0 gives 2.
			this.value += Time.deltaTime;
			if(this.value > 20.0f) {
				this.value = 20.0f;
			}
			transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", this.value);
		} else if (Input.GetKey( KeyCode.S )) {
			this.value -= Time.deltaTime;
			this.value = this.value % 20.0f;
			if(this.value < 0.0f) {
				this.value = 0.0f;
			}
			transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", this.value);
		}
	}

	void OnGUI() {
		GUI.TextArea(new Rect(10, 10, 200, 50), "Press the 'Up' and 'Down' arrows \nto interact with the blur plane\nCurrent value: " + this.value);		
	}
}
