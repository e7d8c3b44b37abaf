/*
 * Cycles the camera through targetTransforms on each doCameraSwitch call. At index 0 Update copies
 * the target's pose onto this transform, and index 1 hands control to CamSmoothFollow. Setting
 * both nextDashTarget and nextFollowTarget makes Update swap them in as entries 0 and 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraSwitch : MonoBehaviour
{
    public static CameraSwitch Instance;

    public static Transform nextFollowTarget = null;
    public static Transform nextDashTarget = null;
    public List<Transform> targetTransforms = new List<Transform>();

    public int startCamera = 0;
    int curCamID = 0;

    private Transform originalParent;
    private bool gotOriginalParent = false;

    public int getCamID()
    {
        return curCamID;
    }

    void Awake()
    {
        Instance = this;
    }


    void Start ()
    {
        curCamID = startCamera;

        // Only startCamera 1 starts with CamSmoothFollow on; any other value leaves it off.
        if (curCamID == 1) 
        {
            GetComponent<CamSmoothFollow>().enabled = true;
        }
        else
        {
            GetComponent<CamSmoothFollow>().enabled = false;
        }
	}

    private void dummyFunction()
    {
        Debug.Log("originalParent: " + originalParent);
    }

    public bool onSecondCamera
    {
        get
        {
            return (curCamID == 1);
        }
    }
	public void gotoMenuCamera()
    {
        
        GetComponent<CamSmoothFollow>().enabled = true;
    }

    public void doCameraSwitch(bool fromMenu=false)
    {
        if (targetTransforms.Count == 0)
        {
            return;
        }

        if (!gotOriginalParent)
        {
            originalParent = this.transform.parent;
            gotOriginalParent = true;
        }

		// Wraps to 0 after the last entry: with two targets the index alternates 0, 1, 0; an index
		// of 2 or more leaves CamSmoothFollow as it was.
		if (curCamID < (targetTransforms.Count-1))
		{
			curCamID++;
		}
		else
		{
			curCamID = 0;
		}
		
		if (curCamID == 0)
		{
			// Interior
			if (fromMenu)
			{
                // Analytics events are logged only for switches made from the menu.
                GoogleAnalytics.Instance.LogEvent("Interior", "User chose Interior", string.Empty, 0);
			}

			GetComponent<CamSmoothFollow>().enabled = false;
		}
		
		if (curCamID == 1)
		{
			// Side
			if (fromMenu)
			{
                GoogleAnalytics.Instance.LogEvent("Interior", "User chose Exterior", string.Empty, 0);
			}

			GetComponent<CamSmoothFollow>().enabled = true;
		}
	}

	void Update()
    {
		if (this.gameObject == null || this.transform == null)
		{
			Debug.Log("null cam");
			return;
		}

		if (curCamID == 0 && targetTransforms != null && targetTransforms.Count > 0 && targetTransforms[curCamID] != null)
		{
			
			// The copy runs only while both CamSmoothFollow flags are set, writing world position
			// and rotation into local values.
			if (CamSmoothFollow.trackingSwitch && CamSmoothFollow.chaseSwitch)
			{
				this.transform.localPosition = targetTransforms[curCamID].position;
				this.transform.localRotation = targetTransforms[curCamID].rotation;
			}
		}

        // Both pending targets must be set; curCamID is kept, so the same index then points at the
        // new target.
        if (nextDashTarget != null && nextFollowTarget != null)
        {
            targetTransforms = new List<Transform>();
            targetTransforms.Add(nextDashTarget);
            targetTransforms.Add(nextFollowTarget);
            nextDashTarget = null;
            nextFollowTarget = null;
        }
	}
}
