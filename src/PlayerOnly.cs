/*
 * Disables this object's collider when its parent motorcycle is AI-controlled, leaving it for the
 * player only.
 */
using UnityEngine;

public class PlayerOnly : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Motorcycle_Controller mc = Motorcycle_Controller.getMCFromParent(transform.parent);
        if (mc.isAI)
        {
            GetComponent<Collider>().enabled = false;
        }
    }
}
