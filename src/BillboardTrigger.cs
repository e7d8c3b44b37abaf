/*
 * Hides this renderer when a collider enters the trigger, with puffs at the player vehicle and an
 * optional sound, then shows it again about eight seconds later.
 */
using UnityEngine;

public class BillboardTrigger : MonoBehaviour {

	public AudioSource myClip;

	float returnTime = -1f;

	void OnTriggerEnter (Collider coll) {
	
		returnTime = Time.time + 8f;
		
		if(Motorcycle_Controller.playerCar != null) {
			Puff.makeManyPuffs(Motorcycle_Controller.playerCar.transform.position, false);
		}
		
		if(myClip != null) {
			myClip.Play();
		}

		GetComponent<Renderer>().enabled = false;
	}
	
	void FixedUpdate () {
	
		// -1 means no return is pending.
		if(returnTime > -1f && Time.time > returnTime) {
		
			returnTime = -1f;
			GetComponent<Renderer>().enabled = true;
		
		}
	
	}
	
}
