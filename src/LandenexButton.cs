/*
 * Routes a click to one of three receivers, checked in order: an explicit target object;
 * Screen_Manager for strings that begin with "global_"; otherwise the nearest LandenexMenu at or
 * above this object. A flag decides whether the string or the int payload goes out, and each
 * payload has its own message name.
 */
using UnityEngine;

public class LandenexButton : LandenexBase {

    public GameObject targetObject;

    public int myInt = 0;
    public string myString = "btn_test";

    public bool useString = true;

    [HideInInspector]
    public string functionString = "buttonPressed";
    [HideInInspector]
    public string intFunctionString = "setCar";

    public void OnClick() {
        if (targetObject != null) {
            if (useString) {
                targetObject.SendMessage(functionString, myString);
            } else {
                targetObject.SendMessage(intFunctionString, myInt);
            }
        } else if (myString.IndexOf("global_") == 0) {
            Screen_Manager.ProcessClick(myString);
        } else {
            sendUpwards(gameObject, myString, myInt, useString);
        }
    }

    /// <summary>
    /// Starts at the button's own object and climbs one parent per call, so a menu on the button
    /// itself takes precedence. A menu without the handler method is tolerated by
    /// DontRequireReceiver; reaching the root without any menu only logs.
    /// </summary>
    public void sendUpwards(GameObject go, string buttonString, int intVal, bool useString) {
        if (go != null) {
            if (go.GetComponent<LandenexMenu>()) {
                if (useString) {
                    go.SendMessage(functionString, buttonString, SendMessageOptions.DontRequireReceiver);
                } else {
                    go.SendMessage(intFunctionString, intVal, SendMessageOptions.DontRequireReceiver);
                }
            } else {
                if (go.transform.parent != null) {
                    sendUpwards(go.transform.parent.gameObject, buttonString, intVal, useString);
                } else {
                    Debug.Log("message went nowhere" + ": " + buttonString);
                }
            }
        }
    }
}
