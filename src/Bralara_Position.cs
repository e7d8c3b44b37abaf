/*
 * Stores an object's original local position with a flag named wasSet.
 */
using UnityEngine;

public class Bralara_Position : MonoBehaviour {
    public Vector3 originalLocalPosition = Vector3.zero;
    public bool wasSet;
}
