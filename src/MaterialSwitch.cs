/*
 * MaterialSwitch saves its renderer's shared material in Awake and registers with
 * MaterialSwitcher, which calls goLow and goHigh around a render.
 */
using UnityEngine;

public class KSwitch : MonoBehaviour {
    /// <summary>
    /// Static, so setting it once makes every KSwitch destroy its GameObject on that KSwitch's next
    /// Update.
    /// </summary>
    public static bool doSwich = false;
    // Update is called once per frame
    void Update () {
        if (doSwich) {
            DestroyImmediate(this.gameObject);
        }
    }
}


public class MaterialSwitch : MonoBehaviour {
    public Material lowMaterial;
    Material defaultMaterial;

	// Use this for initialization
	void Awake () {
        if (GetComponent<Renderer>() != null) {
            defaultMaterial = GetComponent<Renderer>().sharedMaterial;
        }
        MaterialSwitcher.AddSwitch(this);
	}

    public void goLow() {
        GetComponent<Renderer>().sharedMaterial = lowMaterial;
    }

    public void goHigh () {
        GetComponent<Renderer>().sharedMaterial = defaultMaterial;
    }
}
