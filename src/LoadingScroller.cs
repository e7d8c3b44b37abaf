/*
 * Each frame, copies GameManager.Instance.ass progress into this object's UISlider value whenever
 * both exist.
 */
using UnityEngine;

public class LoadingScroller : MonoBehaviour {
	
	UISlider slidey;

	void Start () {
		slidey = GetComponent<UISlider>();
	}
	
	void Update () {
		if(GameManager.Instance.ass != null && slidey != null){
			slidey.value = GameManager.Instance.ass.progress;
		}
	}
}
