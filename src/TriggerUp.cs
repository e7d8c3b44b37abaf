/*
 * Passes trigger hits by non-AI vehicles to the current mission's OnTriggerEnter, and each frame
 * holds its world rotation at zero and moves its minimap marker to its position.
 */
using UnityEngine;

public class TriggerUp : MonoBehaviour
{
    private bool _gotTransform = false;
    private Transform _transform;

    [HideInInspector]
    public int myMarkerId = -1;
    
    [HideInInspector]
    public MinimapManager.MarkerType myMarkerType = MinimapManager.MarkerType.Collectable;
    
    void OnTriggerEnter(Collider coll)
    {
        
        Motorcycle_Controller mo = Motorcycle_Controller.getMCFromParent(coll.transform);
        if (mo != null && !mo.isAI && MissionManager.currentMission != null)
        {
            MissionManager.currentMission.OnTriggerEnter(coll);
        }
    }

	void Start ()
    {
        // Start clears the marker id, so the marker moves only when other code sets one
        // afterwards.
        myMarkerId = -1;
	}
	
	void Update ()
    {
        if (!_gotTransform)
        {
            _gotTransform = true;
            _transform = this.transform;
        }

        transform.eulerAngles = Vector3.zero;

        if (myMarkerId != -1 && MinimapManager.Instance != null)
        {
            MinimapManager.Instance.SetMarkerLocation(myMarkerType, myMarkerId, _transform.position);
        }
	}
}
