using UnityEngine;

public class GRCamRotate : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        transform.Rotate(Vector3.up * 0.3f);
    }
}
