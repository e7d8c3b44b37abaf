/*
 * Raises this widget's bottom anchor to leave room for a banner ad by converting a fixed ad height
 * through screen density and the UI root's scaling.
 */
using UnityEngine;

public class DisplayGoogleBannerSelfPos : MonoBehaviour {

	private UIWidget SelfWidget;
	private float ScrHeight;
	private float ScrDPI;
	private int WantedAdHeight;
	private float DP;

	void Awake ()
	{
		SelfWidget = GetComponent<UIWidget>();


		ScrDPI = JarLoader.GetDensity();
		if(ScrDPI <= 0)
			ScrDPI = 160.0f;
		// DP is density relative to 160 dpi, which is also the fallback when no density is
		// reported; 480 dpi gives DP 3.
		DP = (ScrDPI/160.0f);

		ScrHeight = (float)(Screen.height)/DP;
		
		Debug.Log ("DPI: "+ScrDPI);
		Debug.Log ("DP: "+DP);
		Debug.Log ("Raw Screen Height: "+ScrHeight);
		Debug.Log ("Screen Height / DP: "+ScrHeight);
		
	}

	void OnEnable()
	{
		WantedAdHeight = Mathf.FloorToInt(60f/DP);

		UIRoot ActiveRoot = Rooter.selfRoot;


		Debug.Log ("DPI: "+ScrDPI);
		Debug.Log ("DP: "+DP);
		Debug.Log ("WantedAdHeight: "+WantedAdHeight);
		Debug.Log ("ScrHeight: "+ScrHeight);
		Debug.Log ("NGUIActiveHeight: "+ActiveRoot.activeHeight);
		Debug.Log ("NGUIFixedHeight: "+ActiveRoot.manualHeight);
		Debug.Log ("Red box size NGUI: "+Mathf.RoundToInt((float)(WantedAdHeight)/((float)(Screen.height)/(float)(ActiveRoot.activeHeight))));
		// Example: DP 3 gives 60/3 = 20; on a 1920-pixel screen with active height 960 and pixel
		// adjustment 1 this becomes round(20/2) = 10, and the anchor is set to -round(10/3) = -3.
		WantedAdHeight = Mathf.RoundToInt((float)(WantedAdHeight)/((float)(Screen.height)/(float)(ActiveRoot.activeHeight))*(float)(ActiveRoot.pixelSizeAdjustment));

		SelfWidget.bottomAnchor.absolute = -Mathf.RoundToInt((float)(WantedAdHeight)/(float)(DP));
	}
}
