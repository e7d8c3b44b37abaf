/*
 * Trigger that passes the player's non-AI motorcycle entering it to MineField.collided, marked as
 * start or end by isStart.
 */
using UnityEngine;

public class MinefieldStartEnd : MonoBehaviour {

	public bool isStart = false;

	void OnTriggerEnter(Collider coll){
		if (MineField.self != null) {
			Motorcycle_Controller mc = Motorcycle_Controller.getMCFromParent(coll.transform);
			if (mc != null) {
				if (mc == Motorcycle_Controller.playerCar)
					if (!mc.isAI) {
						MineField.self.collided(isStart);
					}
			}
		}
	}
}
