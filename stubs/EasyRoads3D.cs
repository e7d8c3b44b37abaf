// Stand-in for the EasyRoads3D v3 road-building asset (namespaces EasyRoads3D and EasyRoads3Dv3). This is a
// stand-in written from the game's callers, not the real library: the game imports the EasyRoads3D namespace
// without using anything in it, and finds road and crossing objects by their component types to switch their
// renderers on and off.
using UnityEngine;

namespace EasyRoads3D {

	// A namespace needs a type to exist.
	internal static class Placeholder {
	}
}

namespace EasyRoads3Dv3 {

	// A road object built by the asset.
	public class ERModularRoad : MonoBehaviour {
	}

	// A crossing object built by the asset.
	public class ERCrossings : MonoBehaviour {
	}
}
