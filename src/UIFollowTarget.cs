/*
 * Keeps a UI element placed over a world target by projecting the target through the game camera
 * into the UI camera each frame, then snapping and limiting the result.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Follow Target")]
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;

    public float showTime = 0;

    Transform mTrans;
    void Awake() { mTrans = transform; }

    /// <summary>
    /// XStart must run before Update with a target set, since Update uses both cameras and this
    /// fills any missing one from the layers.
    /// </summary>
    public void XStart()
	{
		if (gameCamera == null)
		{
            gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
		}
		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}

    public float horizontalRangeMultiplier = 0.64f;

    void Update()
    {

        if (showTime > 0)
        {
            showTime -= Time.deltaTime;
        }



        if (target != null)
        {
            //get screen position
            Vector3 worldPos = gameCamera.WorldToViewportPoint( target.position );
            transform.position = uiCamera.ViewportToWorldPoint( worldPos );

            Vector3 pos = mTrans.localPosition;
            pos.x = Mathf.FloorToInt(pos.x) * horizontalRangeMultiplier;
            pos.y = Mathf.FloorToInt(pos.y);
            // With manualHeight 720, the allowed vertical band is -300 to -200, near the bottom of
            // the UI root.
            float minY = 60 - (UIRoot.list[0].manualHeight * .5f);
            float maxY = 160 - (UIRoot.list[0].manualHeight * .5f);
            pos.y = Mathf.Clamp(pos.y, minY, maxY);
            pos.z = 0;

            mTrans.localPosition = pos;
        }
    }


}
