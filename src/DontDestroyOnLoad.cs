/*
 * Keeps this object alive across scene loads, marking it in Awake.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this);
        DontDestroyOnLoad(this.gameObject);
    }
}
