/*
 * Picks music every frame: state 0 pauses, 1 plays the garage clip, 2 the race clip, and the
 * source changes only when the state changes. It also toggles a low-pass filter and, while the
 * purchase screen is open, animates its VU bars from the listener's spectrum.
 */
using UnityEngine;

public class Choons : MonoBehaviour {
	public int shouldPlay;
	public int isPlaying;
	AudioSource mySource;

	public AudioClip clipGarage;
	public AudioClip clipGame;

	public AudioLowPassFilter myFilter;

	// Use this for initialization
	void Start () {
		mySource = GetComponent<AudioSource>();
		myFilter = GetComponent<AudioLowPassFilter>();

		posTarget = new float[16];
		for (int i=0; i<16; i++) {
			posTarget[i] = 0;
		}
	}

	public int startOffset = 0;

	public float heightMultiplierx = 60;
	float[] posTarget = new float[16];
	public float heightSpeed = 2.0f;

	// Update is called once per frame
	void Update () {

		// Race, intro and evaluation states win over menus; liteMode then forces silence.
		if ( (Landenex_MissionStart.doingIntro || RaceManager.midRace || Landenex_Eval.doingEval) && StateManager.allClear ) {
			shouldPlay = 2;
		} else {
			if (LandenexManager.activeMenus) {
				shouldPlay = 1;
			} else {
				shouldPlay = 0;
			}
		}

		if (GameManager.liteMode) {
			shouldPlay = 0;
		}

		if (shouldPlay != isPlaying) {
			if (shouldPlay == 0) {
				mySource.Pause();
			} else {
				// Leaving state 0 always reassigns the clip and calls Play.
				if (shouldPlay != isPlaying) {

					if (shouldPlay == 1) {
						mySource.clip = clipGarage;
					} else if (shouldPlay == 2) {
						mySource.clip = clipGame;
					}

					mySource.Play();
				}
			}
		}

		isPlaying = shouldPlay;


		bool shouldFilter = (isPlaying == 1 && !GameManager.playerInGarage) || (isPlaying == 2 && Landenex_Eval.doingEval);

		if (myFilter.enabled != shouldFilter) {
			myFilter.enabled = shouldFilter;
		}



		if (shouldPlay == 1 && !GameManager.playerInGame && Landenex_Purchase.isOpen) {

			// Only 64 bins exist, so the bar count plus startOffset must not exceed 64.
			float[] spectrum = new float[64];
			AudioListener.GetSpectrumData(spectrum, 0, FFTWindow.Triangle);

			if (Landenex_Purchase.self != null && Landenex_Purchase.self.vuList != null) {
				for (int i=0; i<Landenex_Purchase.self.vuList.Length; i++) {
					float srcVal = spectrum[i+startOffset]*heightMultiplierx;

					// Each frame closes a deltaTime × heightSpeed share of the gap, e.g. 4% at
					// 0.02 s and speed 2; posTarget holds 16 entries, so at most 16 bars.
					posTarget[i] += (srcVal - posTarget[i]) * Time.deltaTime * heightSpeed;
					
					Landenex_Purchase.self.vuList[i].topAnchor.Set(Landenex_Purchase.self.vuList[i].topAnchor.relative, posTarget[i]);
					Landenex_Purchase.self.vuList[i].UpdateAnchors();
				}
			}

		}

	}
}
