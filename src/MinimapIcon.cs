/*
 * Registers a single minimap marker at this object's position, once the game is ticking and a
 * MinimapManager instance exists. It then uses the returned ID to make the marker always visible,
 * turn it away, set its sprite and show it.
 */
using UnityEngine;

public class MinimapIcon : MonoBehaviour {
    private int myID = -1;
    private bool registered = false;

    private void LateUpdate()
    {
        // The registered flag ensures the marker is created only once; until both conditions hold,
        // registration is retried each LateUpdate.
        if (!this.registered && StateManager.shouldThingsTick && MinimapManager.Instance != null)
        {
            this.registered = true;
            this.myID = MinimapManager.Instance.CreateMarker(MinimapManager.MarkerType.ng_tex_4star_fourstar, this.transform.position);
            Debug.Log("Created marker with id " + this.myID + " for gameObject " + this.gameObject);
            MinimapManager.Instance.SetMarkerAlwaysVisible(MinimapManager.MarkerType.ng_tex_4star_fourstar, this.myID, true);
            MinimapManager.Instance.SetMarkerRotateAway(MinimapManager.MarkerType.ng_tex_4star_fourstar, this.myID, true);
            MinimapManager.Instance.SetMarkerSprite(MinimapManager.MarkerType.ng_tex_4star_fourstar, this.myID, MinimapManager.MarkerSprites.ng_tex_4star_fourstar);
            MinimapManager.Instance.SetMarkerState(MinimapManager.MarkerType.ng_tex_4star_fourstar, MinimapManager.MarkerStates.Visible, this.myID); 
        }
    }
}
