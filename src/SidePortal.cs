using UnityEngine;

public class SidePortal : MonoBehaviour {


    public bool matchX;
    public bool matchY;
    public bool matchZ;
    public Vector3 offsetVector = Vector3.up;

    private bool doUpdate = false;
    private Transform pt;
    private Transform mt;
    private Vector3 pv = Vector3.zero;
	
	void FixedUpdate () {
	    
        doUpdate = false;

        if (GameManager.Instance != null && Motorcycle_Controller.playerCar != null)
        {
            if (mt == null)
            {
                mt = transform;
            }

            pt = Motorcycle_Controller.playerCar.transform;
            pv = pt.position;

            float xDif = Mathf.Abs(pv.x - mt.position.x);
            float zDif = Mathf.Abs(pv.z - mt.position.z);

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

        Vector3 newPos = mt.position;

        if (matchX)
        {
            newPos.z = pt.position.z + offsetVector.z;
        }

        if (matchY)
        {
            newPos.y = pt.position.y + offsetVector.y;

        }

        if (matchZ)
        {
            newPos.x = pt.position.x + offsetVector.x;
        }

        transform.position = newPos;
	}
}
