/*
 * Passes the first qualifying trigger hit to the parent plane, smashing whichever wings or body
 * this trigger is flagged for. Hits are ignored until a player vehicle exists, and hits from
 * colliders whose name contains "zombie" are always ignored.
 */
using System;
using UnityEngine;

public class SmashyplaneTrigger : MonoBehaviour
{
    public bool isLeft;
    public bool isRight;
    public bool isBody;

    public SmashyPlane myParent;
    bool triggered=false;

    void OnTriggerEnter (Collider coll)
    {
        if (triggered) {
            return;
        }
        if (Motorcycle_Controller.playerCar == null) {
            return;
        }
        if (coll.gameObject.name.ToLower ().IndexOf ("zombie") > -1) {
            return;
        }
        if (!triggered) {
            if (isLeft) {
                myParent.smashLeftWing ();
            }

            if (isRight) {
                myParent.smashRightWing ();
            }

            if (isBody) {
                myParent.smashMiddle ();
            }

            // Only this component is removed, not the GameObject, so the trigger cannot smash the
            // plane a second time.
            GameObject.Destroy(this);
        }
    }
}
