/*
 * Plays sound effects through an AudioSource of its own, reached statically through self, set in
 * Awake: each Sounds id maps to a set of clips, and playClip picks one at random, replacing
 * whatever the source was playing.
 */
using UnityEngine;

public class SoundHandler : MonoBehaviour {

	public enum Sounds {alarmbell, clip_morenos, clip_nos, hey, ouch, police_doitnow, police_garbled, police_thanks, popcone, thanks, toobad, weap_cannon, weap_missile, weap_oil, weap_rocket, weap_stopsign, woo};

	[System.Serializable]
	public class SoundClips {
		public Sounds id;
		public AudioClip[] clips;
	}

	public static SoundHandler self;

	public SoundClips[] sounds;
	AudioSource source;

	void Awake() {
		self = this;
		source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
	}

	public static AudioClip[] getClip(Sounds s) {
		foreach (SoundClips sc in self.sounds) {
			if (sc.id == s) {
				return sc.clips;
			}
		}
		return null;
	}

	public static AudioClip randomClip(Sounds s) {
		AudioClip[] clips = getClip(s);
		// Random.Range with ints excludes the top, so the index runs from 0 to Length - 1.
		return clips[Random.Range(0, clips.Length)];
	}

	public static void playClip(Sounds s) {
		self.source.clip = randomClip(s);
		self.source.Play();
	}
}
