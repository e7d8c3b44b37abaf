/*
 * Slides this object along with the player's vehicle once the player comes within 50 units on a
 * watched axis. FixedUpdate decides whether to follow and caches the player transform, and Update
 * then moves the object.
 */
using UnityEngine;

public class SidePortal : MonoBehaviour {


    public bool matchX;
    public bool matchY;
    public bool matchZ;
    public Vector3 offsetVector = Vector3.up;

    private bool doUpdate = false;
    private Transform playerTransform;
    private Transform myTransform;
    private Vector3 playerPos = Vector3.zero;
	
	void FixedUpdate () {
	    
        doUpdate = false;

        if (GameManager.Instance != null && Motorcycle_Controller.playerCar != null)
        {
            if (myTransform == null)
            {
                myTransform = transform;
            }

            playerTransform = Motorcycle_Controller.playerCar.transform;
            playerPos = playerTransform.position;

            float xDif = Mathf.Abs(playerPos.x - myTransform.position.x);
            float zDif = Mathf.Abs(playerPos.z - myTransform.position.z);

            // matchX tests the x distance but moves along z, and matchZ the reverse; matchY alone
            // never starts a move.
            if (matchX && xDif < 50)
            {
                doUpdate = true;
            }
            if (matchZ && zDif < 50)
            { 
                doUpdate = true;  
            }
        }
	}

	void Update ()
    {
        if (!doUpdate)
        {
            return;
        }

        Vector3 newPos = myTransform.position;

        if (matchX)
        {
            // Example: object at x 100, player at x 130 and z 500, offset z 0: within 50, so the
            // object moves to z 500.
            newPos.z = playerTransform.position.z + offsetVector.z;
        }

        if (matchY)
        {
            newPos.y = playerTransform.position.y + offsetVector.y;

        }

        if (matchZ)
        {
            newPos.x = playerTransform.position.x + offsetVector.x;
        }

        transform.position = newPos;
	}
}
