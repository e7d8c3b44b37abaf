// Stands in for Unity's audio API (part of the UnityEngine stand-in in stubs/; no renderer, no physics solver,
// no sound): a source that plays logs "Play sound: <clip name>" through Debug.Log (a pause of a playing one logs
// "Pause sound: <clip name>") and counts as playing until it is stopped, paused or disabled, or its clip's length
// has passed (when the clip has a length and does not loop). The listener's spectrum is silence.

namespace UnityEngine {

	public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

	public class AudioClip : Object {
		// In seconds; 0 (the default) means unknown: the clip plays until it is stopped.
		public float length { get; set; }
	}

	public class AudioSource : Behaviour {
		bool playing;
		float startedAt;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;

		public bool isPlaying {
			get {
				if (!playing) {
					return false;
				}
				if (loop || clip == null || clip.length <= 0f || pitch == 0f) {
					return true;
				}
				return Time.time - startedAt < clip.length / Mathf.Abs(pitch);
			}
		}

		// With no clip it does nothing.
		public void Play() {
			if (clip == null) {
				return;
			}
			Debug.Log("Play sound: " + clip.name);
			playing = true;
			startedAt = Time.time;
		}
		public void Pause() {
			if (isPlaying) {
				Debug.Log("Pause sound: " + clip.name);
			}
			playing = false;
		}
		public void Stop() { playing = false; }

		// A source starts playing its clip when it becomes enabled if playOnAwake is set, and stops when disabled.
		internal override void OnEngineEnable() {
			playing = false;
			if (playOnAwake) {
				Play();
			}
		}
		internal override void OnEngineDisable() { playing = false; }
	}

	public class AudioListener : Behaviour {
		public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) {
			System.Array.Clear(samples, 0, samples.Length);
		}
	}

	public class AudioLowPassFilter : Behaviour { }
}
