/*
 * Keeps a minimap camera 200 units above the current game camera, optionally matching its yaw, and
 * sets its zoom from MinimapManager. Awake registers the single instance and deactivates the
 * object, so Update only runs once something activates it.
 */
using UnityEngine;

public class MinimapCamera : MonoBehaviour
{
    public static MinimapCamera Instance;
    public Camera SelfCamera;

    public bool doSwitch;

    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    private bool _DoRotate = true;
    public bool DoRotate
    {
        get { return _DoRotate; }
        set { _DoRotate = value; }
    }

    /// <summary>
    /// The camera hides while the backscreen window is open. With doSwitch it toggles every frame;
    /// otherwise it stays on. Movement stops when the game is not ticking.
    /// </summary>
    void Update()
    {
        if(Backscreen_Manager.Instance.windowState)
        {
            SelfCamera.enabled = false;
        }
        else if(doSwitch)
        {
            SelfCamera.enabled = !SelfCamera.enabled;
        }
        else
        {
            SelfCamera.enabled = true;
        }

        if (!StateManager.shouldThingsTick)
        {
            return;
        }

        Vector3 vec = CamEffects.currentCamera.transform.position;
        this.transform.position = new Vector3(vec.x, 200, vec.z);
        if (DoRotate)
        {
            this.transform.rotation = Quaternion.Euler(new Vector3(this.transform.rotation.eulerAngles.x, CamEffects.currentCamera.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z));
        }

        if (MinimapManager.Instance != null)
        {
            // Orthographic size is 100 times the zoom level, so a zoom of 1.5 shows 150 units.
            SelfCamera.orthographicSize = 100f * MinimapManager.Instance.ZoomLevel;
        }
    }
}
