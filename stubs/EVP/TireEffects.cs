// Stand-in for the vehicle-physics asset's TireMarksRenderer and TireParticleEmitter (namespace EVP). This is
// a stand-in written from the game's callers, not the real library: the game only names these types (in its
// GroundMaterial table), so they are plain components with nothing to draw or emit.
using UnityEngine;

namespace EVP {

	public class TireMarksRenderer : MonoBehaviour {
	}

	public class TireParticleEmitter : MonoBehaviour {
	}
}
