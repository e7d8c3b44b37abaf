/*
 * A pooled, hidden mine trigger that, the first time the player's non-AI motorcycle enters it
 * while a MineField exists, reports the hit, becomes visible and spawns puffs.
 */
using UnityEngine;

public class Mine : Poolable {

public bool asploded;

	public override void resetPoolable()
	{
		asploded = false;
		GetComponent<Collider>().enabled = true;
		GetComponent<Renderer>().enabled = false;
		base.resetPoolable();
	}

	void OnTriggerEnter(Collider coll){
		if (MineField.self != null) {
			Motorcycle_Controller mc = Motorcycle_Controller.getMCFromParent(coll.transform);
			if (mc != null) {
				if (mc == Motorcycle_Controller.playerCar)
					if (!mc.isAI) {
					if (asploded == false) {
						asploded = true;
						MineField.self.playerHit(gameObject);
						GetComponent<Renderer>().enabled = true;
						Puff.makeManyPuffs(this.transform.position + Vector3.up, false);
					}
				}
			}
		}
	}
}
