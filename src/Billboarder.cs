/*
 * Turns registered billboards to face the current camera, but only those inside a 100-unit square
 * around the player vehicle's body on the X/Z plane. Each instance adds itself once to a static
 * list in Start, and BillboardManager calls StaticUpdate every frame. Nothing is turned until a
 * player exists, a game is running and currentCamera is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class Billboarder : MonoBehaviour
{
	public static List<Billboarder> billboarderList = new List<Billboarder>();
	public static Camera currentCamera;
	
	public static void StaticUpdate()
	{
		if(Motorcycle_Controller.playerCar != null && GameManager.playerInGame && currentCamera != null) {
			float playerPosX = Motorcycle_Controller.playerCar.body.transform.position.x;
			float playerPosZ = Motorcycle_Controller.playerCar.body.transform.position.z;
			
			float tickRange = 100f;
			
			Transform lookAtDude = currentCamera.transform;
			for(int i=0; i<billboarderList.Count; i++) {
				Billboarder bill = billboarderList[i];
				if(bill != null) {
					float dX = playerPosX-bill.transform.position.x;
					float dZ = playerPosZ-bill.transform.position.z;
					
					// This is a box test, not a distance test: a billboard at dX=90, dZ=90 is
					// still ticked.
					if(dX > -tickRange && dX < tickRange) {
						if(dZ > -tickRange && dZ < tickRange) {
							bill.tick(lookAtDude);
						}
					}
				}
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		if(billboarderList.IndexOf(this) == -1) {
			billboarderList.Add(this);
		}

		transform.localScale *= 0.8f;
	}
	
	void tick(Transform inTransform)
	{
		transform.LookAt(inTransform, Vector3.up);
	}
}
