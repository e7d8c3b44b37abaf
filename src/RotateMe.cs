/*
 * Spins the object by spinnyVec degrees per second on its local Euler angles, at the same rate
 * whatever the frame rate.
 */
using UnityEngine;

public class RotateMe : MonoBehaviour
{
    public Vector3 spinnyVec = Vector3.up * 4.28f;

    void Update ()
    {
        transform.localEulerAngles += Time.deltaTime * spinnyVec;
    }
}
