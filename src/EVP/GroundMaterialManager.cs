/*
 * Maps the physic material asset on a ground collider to per-surface grip, drag, mark and particle
 * settings. The manager keeps the table, and a caller looks up what a wheel touches through
 * GetGroundMaterial. The lookup scans the whole table every call, which suits a short list.
 */
using System;
using UnityEngine;

namespace EVP
{
	/// <summary>
	/// Ground materials affect wheel grip, drag, rolling resistance, wheel particles and skid marks.
	/// Physic material determines surface type for wheel connected to collided ground collider.
	/// </summary>
    [Serializable]
	public class GroundMaterial
	{
        /// <summary>
        /// The physic material (must be the same asset as assigned on a ground collider).
        /// </summary>
		public PhysicMaterial physicMaterial;

        /// <summary>
        /// The marks renderer for surface type.
        /// </summary>
		public TireMarksRenderer marksRenderer;

        /// <summary>
        /// The particle emitter for surface type.
        /// </summary>
		public TireParticleEmitter particleEmitter;

        /// <summary>
        /// The surface type.
        /// </summary>
		public SurfaceType surfaceType;

        /// <summary>
        /// The grip of the wheel on surface.
        /// Values: float; 0: no grip; 1: full grip.
        /// </summary>
		public float grip = 1;

        /// <summary>
        /// How much drag is applied on vehicle while driven trough surface (rolling resistance).
        /// Values: float; 0: no drag; 1: full brake force.
        /// </summary>
		public float drag = 0.1f;


        /// <summary>
        /// The type of the surface.
        /// </summary>
        public enum SurfaceType
        {
            /// <summary>
            /// Hard surface (asphalt).
            /// </summary>
            Hard,

            /// <summary>
            /// Soft surface (grass).
            /// </summary>
            Soft
        }
	}

	/// <summary>
	/// Manages ground materials array and gets material by physic material asset.
	/// </summary>
	public class GroundMaterialManager : MonoBehaviour
	{
		/// <summary>
		/// The ground materials array.
		/// </summary>
		public GroundMaterial[]	groundMaterials = new GroundMaterial[0];

        /// <summary>
        /// Gets a ground material script by physic material reference.
        /// </summary>
        /// <returns>The ground material settings if physic material was found in a list; otherwise null.</returns>
        /// <param name="physicMaterial">The physic material to find in array.</param>
		public GroundMaterial GetGroundMaterial (PhysicMaterial physicMaterial)
		{
			// Length is read once before the loop, and entries are checked in array order.
			for (int i = 0, count = groundMaterials.Length; i < count; i++) {
				// Unity compares these objects by identity, so only the same asset matches, not a
				// copy with equal values. When two entries share one asset, the first wins. A null
				// array entry throws here.
				if (groundMaterials[i].physicMaterial == physicMaterial)
					return groundMaterials[i];
			}
			
			// Surfaces not in the table return null, so callers must handle a miss.
			return null;
		}
	}
}
