// Stand-in for the vehicle-physics asset's VehicleDamage (namespace EVP). This is a stand-in written from the
// game's callers, not the real library. It deforms no mesh: it adds up the impacts the vehicle takes (the
// speed of each collision above a threshold) and Repair clears them.
using UnityEngine;

namespace EVP {

	public class VehicleDamage : MonoBehaviour {
		// Collisions slower than this (m/s) leave no damage.
		public float minImpactSpeed = 3f;

		float _damage;

		// The sum of the impact speeds above minImpactSpeed since the last repair.
		public float damage { get { return _damage; } }

		void OnCollisionEnter(Collision collision) {
			if (collision == null) {
				return;
			}
			float impact = collision.relativeVelocity.magnitude;
			if (impact >= minImpactSpeed) {
				_damage += impact - minImpactSpeed;
			}
		}

		public void Repair() {
			_damage = 0f;
		}
	}
}
