using UnityEngine;
using System.Collections.Generic;

public class RaceSelector : MonoBehaviour
{
    public static List<RaceSelector> selectors = new List<RaceSelector>();
    
    [HideInInspector]
	public bool			ignoreOne;
	
    public bool			lev0	    = true;
    public bool			lev1	    = true;
    public bool			lev2	    = true;
    public bool			lev3	    = true;
    public bool			lev4	    = true;
    public bool			lev5	    = true;
    
    // If a component is reset it will automatically assign itself in the editor (i.e. becoming expanded in the inspector initially).
    void Reset () 
	{
		UpdateStatList();
	}
	
    // This function is called by the Editor whenever something in the inspector GUI has been changed
    void OnValidate () 
    {
		UpdateStatList();
    }
    
    // this object is being disabled....
    void OnDisable () 
    {
		UpdateStatList();		
	}
	
	public void UpdateStatList ()
	{
		// assign this object to the selector manager
		if ( RaceSelectorManager.self != null )
        {
			RaceSelectorManager.self.UpdateStatList(this);
		}
	}
    
}
