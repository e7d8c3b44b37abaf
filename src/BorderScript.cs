/*
 * When a collider named CollidersBox enters this trigger, the owning bike's competitor is told it
 * broke, or an error is logged.
 */
using UnityEngine;

public class BorderScript : MonoBehaviour {


	void OnTriggerEnter(Collider obj) {
		
		if (obj.name == "CollidersBox") {
			Motorcycle_Controller theMC = Motorcycle_Controller.getMCFromParent(obj.gameObject);
			Competitor competitor = theMC != null ? theMC.competitor : null;

			if (competitor == null) {
				Debug.LogError("This car is not competing in any races...");
			} else {
				competitor.notifyBreakage(true);
			}
		}
	}
}
