using UnityEngine;
using System.Collections.Generic;

public class HUDFPS : MonoBehaviour {
	
	
	public bool fixedMode = false;
	
	public float updateInterval = 0.5f;
	public int maxLength = 5;
	
	private float accum = 0f; // Time accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private UILabel myLabel;
	
	public List<string> vals = new List<string>();
	
	void Start()
	{	
		myLabel = GetComponent<UILabel>();
	 
		if( !myLabel )
		{
			Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		
		timeleft = updateInterval;  
	}
	
	// Update is called once per frame
	void Update () {
	
		if(!fixedMode){
			doFont(fixedMode);	
		}
	}
	
	void FixedUpdate () {
	
		if(fixedMode){
			doFont(fixedMode);	
		}
	}
	
	void doFont(bool isFixed = false)
	{
		if(isFixed)
		{
			timeleft -= Time.fixedDeltaTime;
			accum += Time.unscaledDeltaTime;
		}else{
			timeleft -= Time.deltaTime;
			accum += Time.unscaledDeltaTime;
		}
		++frames;
		
		// Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 )
        {
            // display two fractional digits (f2 format)
            float fps = frames / accum;
			
            var format = System.String.Format("{0:F2} FPS",fps);
			
			vals.Insert(0, format);
			if(vals.Count > maxLength){
				vals.RemoveAt(vals.Count - 1);
			}
			
			for(int i = 1; i < vals.Count; i++)
			{
				format = format + " | " + vals[i];
			}
			
			myLabel.text = format;
			
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }	
	}
}
