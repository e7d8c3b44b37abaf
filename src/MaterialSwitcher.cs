/*
 * Attached to a camera, it switches every registered MaterialSwitch to its low material just
 * before that camera renders when enabled, and restores the saved materials just after, so other
 * cameras keep seeing the defaults.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialSwitcher : MonoBehaviour {

    public bool switcherEnabled;
    public static List<MaterialSwitch> switchList = new List<MaterialSwitch>();
    public static MaterialSwitcher self;

    bool mustDisable;

    public static void AddSwitch(MaterialSwitch inSwitch) {
        if (!switchList.Contains(inSwitch))
            switchList.Add(inSwitch);
    }

    public void Start() {
        self = this;
    }

    void OnPreRender() {
        if (switcherEnabled) {
            for (int i = 0; i < switchList.Count; i++) {
                // Destroyed switches stay in the static list; Unity's overloaded null comparison
                // lets both loops skip them.
                if (switchList[i] != null) {
                    switchList[i].goLow();
                }
            }
        }
    }

    void OnPostRender() {
        if (switcherEnabled || mustDisable) {
            mustDisable = false;
            for (int i = 0; i < switchList.Count; i++) {
                if (switchList[i] != null) {
                    switchList[i].goHigh();
                }
            }
        }
    }
}
