/*
 * Eases the active camera's field of view wider while the player's vehicle boosts or has been off
 * the ground past 0.84, and back to its resting value otherwise. Start registers the attached
 * camera here and with Billboarder.
 */
using UnityEngine;
using System.Collections.Generic;

public class CamEffects : MonoBehaviour
{
    public static CamEffects self = null;

    static float
        defaultFOV = 50f, FOVMax = 20f, targetFOV = 50f;
	public static List<Renderer> drawies = new List<Renderer>();

    public static Camera _currentCamera;
    /// <summary>
    /// Assigning records the camera's current field of view as the resting value and puts the
    /// widened one 20 degrees above it; value must not be null.
    /// </summary>
    public static Camera currentCamera
    {
        get
        {
            return _currentCamera;
        }
        set
        {
            defaultFOV = value.fieldOfView;
            FOVMax = defaultFOV + 20f;
            _currentCamera = value;
        }
    }

    public Behaviour[]
        screenieScripts, hiQualityScripts, medQualityScripts, lowQualityScripts, hiQualityBoostScripts, hiQualityDriftScripts;

    public bool doCull = true;
    
    public float FOVTime = 1f;
    float maxDist = 40000f;
	void Start ()
    {
        self = this;
        currentCamera = GetComponent<Camera>();
        Billboarder.currentCamera = GetComponent<Camera>();
	}
	
    // Check speed and apply appropriate changes
    void Update()
    {
        if (currentCamera == null)
        {
            return;
        }

        if (Motorcycle_Controller.playerCar != null && GameManager.playerInGame)
        {
            if (Motorcycle_Controller.playerCar.boostTime > 0f || Motorcycle_Controller.playerCar.timeOffGround > 0.84f)
            {
                targetFOV = FOVMax;
            }
            else
            {
                targetFOV = defaultFOV;
            }

            float mul = FOVTime;

            if (Motorcycle_Controller.playerCar.timeOffGround > 0.84f)
            {
                mul *= 2f;
            }

            // Each frame closes a deltaTime*mul share of the gap: resting 50, target 70, FOVTime 1
            // and deltaTime 0.02 move it 0.4 degrees, or 0.8 while airborne.
            currentCamera.fieldOfView += (((targetFOV) - currentCamera.fieldOfView) * (Time.deltaTime * mul));
            
        }
        else
        {
            currentCamera.fieldOfView = defaultFOV;
        }

    }
}
