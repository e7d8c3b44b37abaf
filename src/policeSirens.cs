/*
 * Turns a set of lights and a siren on or off together; each toggle flips moop_enabled and matches
 * every light to it.
 */
using UnityEngine;

public class policeSirens : MonoBehaviour {

	public static policeSirens Instance;

	public bool moop_enabled;
	public GameObject[] lights;
	public AudioSource siren;

	void Awake() {
		Instance = this;
	}

	public void ToggleSirens() {
		moop_enabled = !moop_enabled;
		foreach (GameObject g in lights) {
			g.SetActive(moop_enabled);
		}
		if (moop_enabled) {
			siren.Play();
		} else {
			siren.Stop();
		}
	}
}
