/*
 * Drives a boost button: each frame it picks ring and number sprites from the player's boost fuel
 * and dims the button unless boosting is possible, and a click triggers the player's boost only
 * when allowed.
 */
using UnityEngine;

public class NosButton : MonoBehaviour
{
    public string[] ringStrings;
    public string[] numberStrings;
    public UISprite ringSprite;
    public UISprite numberSprite;
    public bool alwaysEnabled;

    public bool canBoost = true;

    public void Update()
    {
        string usingRingstring = ringStrings[0];
        string usingNumString = numberStrings[0];
        float newAlpha = 0.25f;

        int fuelNum = 0;

        canBoost = false;

        if (Motorcycle_Controller.playerCar != null && RaceManager.currentRace != null && RaceManager.currentRace.myState == RaceHandler.RaceState.PLAYING)
        {
            // Fuel is scaled by 3 and truncated into an index for both sprite arrays, so fuel 0.7
            // gives 2.1 and index 2, while fuel under one third leaves index 0, the dimmed default
            // look.
            fuelNum = (int)(Motorcycle_Controller.playerCar.boostFuel * 3);

            if (fuelNum > 0)
            {
                ringSprite.spriteName = ringStrings[fuelNum];
                numberSprite.spriteName = numberStrings[fuelNum];

                usingRingstring = ringStrings[fuelNum];
                usingNumString = numberStrings[fuelNum];
                newAlpha = 0.75f;

                canBoost = true;
            }
            // An active boost blocks a new one and dims the button but keeps the fuel sprites.
            if (Motorcycle_Controller.playerCar.boostTime > 0)
            {
                canBoost = false;
                newAlpha = 0.25f;
            }
        }

        if (ringSprite.alpha != newAlpha)
        {
            ringSprite.alpha = newAlpha;
        }

        if (ringSprite.spriteName != usingRingstring)
        {
            ringSprite.spriteName = usingRingstring;
        }
        if (numberSprite.spriteName != usingNumString)
        {
            numberSprite.spriteName = usingNumString;
        }
    }

    void OnClick()
    {
        if (canBoost)
            Motorcycle_Controller.playerCar.useNos(false, false, false, false, false);
    }

}
