// Stands in for Unity's legacy Animation component (part of the UnityEngine stand-in in stubs/; no renderer,
// no physics solver, nothing animates): it keeps the name of the clip it plays and the clips queued after it.
using System.Collections.Generic;

namespace UnityEngine {

	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationState {
		public string name { get; internal set; }
	}

	public class Animation : Behaviour {
		// The clip playing now (null before any), and the clips queued to follow it. Time does not move clips
		// here: queued clips stay queued until a Play or CrossFade clears the queue.
		public string current { get; private set; }
		public readonly List<string> queued = new List<string>();

		public bool Play(string animation) {
			Begin(animation);
			return true;
		}
		public void CrossFade(string animation) { Begin(animation); }
		public void CrossFade(string animation, float fadeLength) { Begin(animation); }

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) {
			if (queue == QueueMode.PlayNow || current == null) {
				current = animation;
			} else {
				queued.Add(animation);
			}
			return new AnimationState { name = animation };
		}

		void Begin(string animation) {
			current = animation;
			queued.Clear();
		}
	}
}
