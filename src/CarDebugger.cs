/*
 * Copies the vehicle's enabled and sub-state flags onto two marker objects every frame.
 */
using UnityEngine;

public class CarDebugger : MonoBehaviour {
	
	public GameObject objEnabled;
	
	public GameObject objSub;
	
	CVehicle myCar;
	
	void Start() {
		myCar = GetComponent<CVehicle>();
	}
	
	// Update is called once per frame
	void Update () {
		
		objEnabled.SetActive(myCar.currentlyEnabled);
		objSub.SetActive(myCar.subStateVisible);
		
	}
}
