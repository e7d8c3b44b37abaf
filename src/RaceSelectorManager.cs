using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR
	using UnityEditor;
#endif 

[ExecuteInEditMode]
public class RaceSelectorManager : MonoBehaviour {

	static public	RaceSelectorManager		self;
    public GameObject                       dynStuff;

    public List<RaceSelector>               selectors = new List<RaceSelector>();

	// Called by Unity just before the first Update call
	void Start ()  
	{
		self = this;
	}
	
	// If a component is reset it will automatically assign itself in the editor (i.e. becoming expanded in the inspector initially).
	void Reset () 
	{
		self = this;
	}
	
	// This function is called by the Editor whenever something in the inspector GUI has been changed
	void OnValidate () 
	{
		self = this;
	}
    
    public void hideDynStuff()
    {
        if (dynStuff != null)
        {
            dynStuff.SetActive(false);
        }
    }
    public void showDynStuff()
    {
        if (dynStuff != null)
        {
            dynStuff.SetActive(true);
        }
    }

	public void UpdateStatList ( RaceSelector inSelector )
	{
		if ( selectors == null )
        {
			selectors = new List<RaceSelector>();
		}

		// add reference to this selector if it doesn't already exist
		if ( selectors.IndexOf(inSelector) == -1 )
        {
            selectors.Add( inSelector );
		}
		// iterate through backward, reiterate through each object to check for null targets... NOTE: this is 
		// triggered when making any selector change... this might be error prone if user is creating a new 
		// level at the same time... new levels won't show up in the list
		for ( int i = selectors.Count-1 ; i >= 0 ; i-- )
        {
			if ( selectors[ i ] == null )
            {
				selectors.RemoveAt(i);
			}
		}
	}

    public void enableFor (int inVal, bool forceAll = false)
    {

        int myVal = inVal % RaceManager.numUniqueLevels;

        foreach (RaceSelector select in selectors)
        {
            bool amEnabled = false;

            if (forceAll)
            {
                amEnabled = true;
            }
            else
            {
                if (myVal == 0 && select.lev0)
                    amEnabled = true;
                if (myVal == 1 && select.lev1)
                    amEnabled = true;
                if (myVal == 2 && select.lev2)
                    amEnabled = true;
                if (myVal == 3 && select.lev3)
                    amEnabled = true;
                if (myVal == 4 && select.lev4)
                    amEnabled = true;
                if (myVal == 5 && select.lev5)
                    amEnabled = true;
            }


            if (select.gameObject.activeSelf != amEnabled)
            {
                select.ignoreOne = true;
                select.gameObject.SetActive(amEnabled);
            }
        }

    }
}
