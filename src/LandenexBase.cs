/*
 * Links a component to its nearest ancestor LandenexMenu and registers it there, and offers empty
 * virtual hooks for that menu's pop-up and pop-down phases for subclasses to override.
 */
using UnityEngine;

public class LandenexBase : MonoBehaviour {

    public bool gotParent = false;
    public LandenexMenu parentMenu;

    //virtuals - use or abuse as you wish
    public virtual void parentPoppingUp() {
    }

    public virtual void parentPoppingDown(bool forced = false) {
    }

    public virtual void parentPoppedUp() {
    }

    public virtual void parentPoppedDown() {
    }

    public void Awake() {
        // Find parent if it exists
        for (Transform control = transform.parent; control != null && gotParent == false; control = control.parent) {
            LandenexMenu menu = control.GetComponent<LandenexMenu>();

            if (menu != null) {
                gotParent = true;
                parentMenu = menu;
            }
        }

        if (gotParent == true) {
            parentMenu.registerSubComponent(this);
        }
    }
}
