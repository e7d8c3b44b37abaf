/*
 * A mission pickup that hovers above and spins with a target transform, keeps a minimap marker in
 * step when friendly, and reports team vehicles touching it to the current mission. Nothing moves
 * until setTarget supplies a transform and a mission is running.
 */
using UnityEngine;

public class MissionTarget : MonoBehaviour
{
    public bool isFriendly = true;
    public float heightAdjust = 1.42f;
    public int myMarkerId = -1;
    public MinimapManager.MarkerType myMarkerType = MinimapManager.MarkerType.Collectable;
    public bool isDummyItem = false;

    [HideInInspector]
    public Transform _cachedTransform;

    [HideInInspector]
    public Motorcycle_Controller _targetController;

    private bool _gotTransform = false;
    private Transform _transform;

    public float sinAmplitude = 1f;
    public float sinPeriod = 1f;
    public float spinSpeed = 41f;

    public static float lastSwitchTime = 0;

    /// <summary>
    /// With addToMap false no marker is made; the marker is created before the object moves to the
    /// target, and Update later corrects its location.
    /// </summary>
    public void setTarget(Transform inTransform, bool gotContra=false, bool addToMap = true)
    {
        _cachedTransform = inTransform;
        _targetController = inTransform.GetComponent<Motorcycle_Controller>();

        if (addToMap)
        {
            updateMarker(gotContra);
        }

        if (_cachedTransform != null)
        {
            transform.position = inTransform.position;
        }
    }

    /// <summary>
    /// Friendly targets get a marker with the always-visible and rotate-away-off-screen options,
    /// using icon_garage_flag_PSD on and off screen; non-friendly ones show their renderer only for
    /// an AI vehicle on the player team.
    /// </summary>
    private void updateMarker(bool gotContra=false)
    {
        if (isDummyItem)
        {
        }
        else if (isFriendly)
        {
            myMarkerType = MinimapManager.MarkerType.ng_tex_4star_fourstar;

            MinimapManager.MarkerSprites markerSprite = MinimapManager.MarkerSprites.ng_tex_car_contraband;

            // quick fix for temporary art 
            markerSprite = MinimapManager.MarkerSprites.icon_garage_flag_PSD;

            
            myMarkerId = MinimapManager.Instance.CreateMarker(myMarkerType, transform.position);
            MinimapManager.Instance.SetMarkerAlwaysVisible(myMarkerType, myMarkerId, true);
            MinimapManager.Instance.SetMarkerRotateAwayOffScreen(myMarkerType, myMarkerId, true);
            MinimapManager.Instance.SetMarkerSprite(myMarkerType, myMarkerId, markerSprite);
            MinimapManager.Instance.SetMarkerOffScreenSprite(myMarkerType, myMarkerId, markerSprite);
        }
        else
        {
            // hide for AI
            GetComponent<Renderer>().enabled = (_targetController != null && _targetController.isPlayerTeam && _targetController.isAI);
        }
    }

	void OnTriggerEnter(Collider coll)
	{
		if (MissionManager.currentMission == null)
		{
			return;
		}

		// Colliders not belonging to a vehicle, and vehicles outside a team, are ignored.
		Motorcycle_Controller mo = Motorcycle_Controller.getMCFromParent(coll.transform);
        
		if (mo == null)
		{
			return;
		}

        if (!mo.isInTeam)
        {
            return;
        }
        
		MissionManager.currentMission.teamHitTarget(this, mo);
	}

    void Update()
    {
        if (_cachedTransform == null)
        {
            return;
        }

        if (MissionManager.currentMission == null)
        {
            return;
        }

        if (!_gotTransform)
        {
            _gotTransform = true;
            _transform = transform;
        }
   
        // Bobs around heightAdjust: with 1.42 and amplitude 1 it swings from 0.42 to 2.42 above
        // the target; sinPeriod scales time, so at 1 a cycle takes about 6.28 seconds.
        _transform.position = _cachedTransform.position + (Vector3.up * (heightAdjust + Mathf.Sin(Time.time * sinPeriod)*sinAmplitude));

        _transform.localEulerAngles += Vector3.up * Time.deltaTime * spinSpeed;
        // Keeps only the yaw, so the spin stays flat.
        transform.eulerAngles = Vector3.up * transform.eulerAngles.y;

        if (myMarkerId > -1 && isFriendly && MinimapManager.Instance != null)
        {
            MinimapManager.Instance.SetMarkerLocation(myMarkerType, myMarkerId, _transform.position);
        }
    }
}
