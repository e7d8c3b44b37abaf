/*
 * Shows the siren button only while a policeSirens instance exists and toggles the sirens when
 * pressed.
 */
using UnityEngine;

public class sirenButton : MonoBehaviour {

	private UISprite spritey;

	void Awake(){
		spritey = GetComponent<UISprite>();
	}

	void LateUpdate(){
		float newVal = policeSirens.Instance != null ? 1 : 0;
		if(spritey.alpha != newVal){
			spritey.alpha = newVal;
		}
	}

	void OnPress(bool state){
		if(state && policeSirens.Instance != null) {
			policeSirens.Instance.ToggleSirens();
		}
	}
}
