/*
 * Component that also runs in edit mode, not only in play mode.
 */
namespace sickle {
		using UnityEngine;
		[ExecuteInEditMode]
		public class RoadCreator : MonoBehaviour {
				public void UnwrapMesh (Mesh inMesh) {
				}
		}
}
