// Stands in for NGUI's EventDelegate (part of the stand-ins in stubs/): only the name of the method to call.
[System.Serializable]
public class EventDelegate {
	[UnityEngine.SerializeField] string mMethodName;

	public string methodName {
		get { return mMethodName; }
		set { mMethodName = value; }
	}
}
