/*
 * Sets the global fog flag just for this camera's rendering and restores the previous value
 * afterwards.
 */
using UnityEngine;

public class Foggy : MonoBehaviour
{
    private bool previousFogState;
    [SerializeField]
    private bool enableFog = true;

    void OnPreRender()
    {
        previousFogState = RenderSettings.fog;
        RenderSettings.fog = enableFog;
    }

    void OnPostRender()
    {
        RenderSettings.fog = previousFogState;
    }
}
