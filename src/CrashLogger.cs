/*
 * Reports player restores and crashes to Google Analytics as events whose label packs position,
 * direction and one extra value into a ||-separated string. Restores store the up vector there and
 * crashes store the magnitude. A lazily created persistent singleton holds the settings and the
 * time of the last report. Each report type has its own cooldown, and crashes below
 * minCrashMagnitude are dropped. Optional debug cubes are parented under the singleton.
 */
using UnityEngine;

public class CrashLogger : MonoBehaviour {

	public float restoreCooldown = 5f;
	public float crashCooldown = 2f;

	public float minCrashMagnitude = 20f;

	public bool useDebugLogging = false;
	public bool useDebugBoxes = false;

	// Singleton pattern
	private static CrashLogger _instance;
	/// <summary>
	/// Reading Instance in a scene without one creates a new object; a CrashLogger placed in the
	/// scene takes the slot in Awake if it runs first.
	/// </summary>
	public static CrashLogger Instance {
		get {
			if(_instance == null) {
				createInstance();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Creates an instance for this class.
	/// </summary>
	private static void createInstance() {
		GameObject go = new GameObject("CrashLogger_Instance");
		go.transform.position = Vector3.zero;
		go.transform.rotation = Quaternion.identity;
		DontDestroyOnLoad(go);
		_instance = go.AddComponent<CrashLogger>();
	}
	
	void Awake() {
		if(_instance == null) {
			_instance = this;
		} else {
			// A later duplicate only logs and stays active; static calls keep using the first
			// instance.
			Debug.Log("CrashLogger: Multiple Instances");
		}
	}

	private float lastRestoreTime = 0f;
	private float lastCrashTime = 0f;
	
	public static void registerRestore(int mode, Vector3 worldPosition, Vector3 forward, Vector3 up, bool isCar = true) {

		// Example: with the default 5 s cooldown, a restore at 12.0 s is reported and further
		// restores before 17.0 s are dropped.
		if(Time.time < (Instance.lastRestoreTime + Instance.restoreCooldown)) {
			return;
		}
		Instance.lastRestoreTime = Time.time;
		
		// ||[[6156.88||5.29||12769.84||0.76||-0.08||0.65||0.64||0.66||-0.39||]]
		string str = "||[["+worldPosition.x.ToString ("F2") + "||" + worldPosition.y.ToString ("F2") + "||" + worldPosition.z.ToString ("F2") + "||"
			+forward.x.ToString ("F2") + "||" + forward.y.ToString ("F2") + "||" + forward.z.ToString ("F2") + "||"
			+up.x.ToString ("F2") + "||" + up.y.ToString ("F2") + "||" + up.z.ToString ("F2") + "||]]";

		// An up.y at or below zero counts as flipped; for example, a flipped car in mode 3 is
		// titled CarRestoredFlipped3.
		bool isNormal = (up.y > 0f);
		string title = (isNormal ? "RestoredNormal" : "RestoredFlipped");
		title = (isCar ? "Car" : "Bike") + title;
		title += mode;
		
		if(Instance.useDebugLogging) {
		Debug.Log("|" + title + str);
		}

		GoogleAnalytics.Instance.LogEvent(title, str, string.Empty, 0);
		
		if(Instance.useDebugBoxes) {
			debugPosition(worldPosition, up, 1f, (isNormal ? 0 : 1));
		}
	}
	
	public static void registerCrash(int mode, Vector3 worldPosition, Vector3 forward, float magnitude) {

		// lastCrashTime changes only for reported crashes, so weak impacts never delay the next
		// strong one.
		if(Time.time < (Instance.lastCrashTime + Instance.crashCooldown)) {
			return;
		}

		if(magnitude < Instance.minCrashMagnitude) {
			return;
		}
		Instance.lastCrashTime = Time.time;

		// ||[[6156.88||5.29||12769.84||0.76||-0.08||0.65||0.64||0.66||-0.39||]]
		string str = "||[["+worldPosition.x.ToString ("F2") + "||" + worldPosition.y.ToString ("F2") + "||" + worldPosition.z.ToString ("F2") + "||"
			+forward.x.ToString ("F2") + "||" + forward.y.ToString ("F2") + "||" + forward.z.ToString ("F2") + "||"
			+magnitude.ToString("F2") + "||]]";

		string title = "PlayerCrashed" + mode;

		if(Instance.useDebugLogging) {
		Debug.Log("|" + title + "Mag: " + magnitude + "  " + str);
		}
		
		GoogleAnalytics.Instance.LogEvent(title, str, string.Empty, 0);
		
		if(Instance.useDebugBoxes) {
			debugPosition(worldPosition, forward, magnitude, 2);
		}
	}
	
	private static Material _pinkMaterial;
	/// <summary>
	/// Each material is created on first use and shared by every debug cube of that colour.
	/// </summary>
	private static Material pinkMaterial {
		get {
			if(_pinkMaterial == null) {
				_pinkMaterial = new Material(Shader.Find("Diffuse"));
				_pinkMaterial.color = new Color(0.8f, 0.2f, 0.4f);
			}
			return _pinkMaterial;
		}
	}
	
	private static Material _blueMaterial;
	private static Material blueMaterial {
		get {
			if(_blueMaterial == null) {
				_blueMaterial = new Material(Shader.Find("Diffuse"));
				_blueMaterial.color = new Color(0.4f, 0.2f, 0.8f);
			}
			return _blueMaterial;
		}
	}
	
	private static Material _greenMaterial;
	private static Material greenMaterial {
		get {
			if(_greenMaterial == null) {
				_greenMaterial = new Material(Shader.Find("Diffuse"));
				_greenMaterial.color = new Color(0.42f, 0.8f, 0.42f);
			}
			return _greenMaterial;
		}
	}
	
	static void debugPosition(Vector3 worldPosition, Vector3 forward, float magnitude, int inType) {
		GameObject newObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
		newObj.transform.parent = Instance.transform;
		newObj.transform.position = worldPosition;
		newObj.transform.forward = forward;
		// Example: magnitude 30 gives a 0.1 by 0.1 by 30 cube, shifted back 15 and then forward 1,
		// so it runs from 29 units behind the point to 1 unit past it.
		newObj.transform.localScale = new Vector3(0.1f, 0.1f, magnitude);
		newObj.transform.position -= newObj.transform.forward * magnitude * 0.5f;
		newObj.transform.position += newObj.transform.forward;
		// Type 0 (upright restore) and any unknown type are pink, 1 (flipped restore) is blue, and
		// 2 (crash) is green.
		switch(inType) {
		default:
			newObj.GetComponent<Renderer>().sharedMaterial = pinkMaterial;
			break;
		case 1:
			newObj.GetComponent<Renderer>().sharedMaterial = blueMaterial;
			break;
		case 2:
			newObj.GetComponent<Renderer>().sharedMaterial = greenMaterial;
			break;
		}
		
		Collider col = newObj.GetComponent<Collider>();
		col.enabled = false;
	}
}
