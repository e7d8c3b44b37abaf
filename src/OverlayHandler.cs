/*
 * Fades an NGUI texture overlay in and out according to the player state chosen by myType:
 * boosting, drifting on mud or road, or a cinematic. Start records the texture's color and hides
 * it, and each Update moves currentTime between 0 and maxtime, upward while the condition holds
 * and downward otherwise. That value drives either the texture alpha for highlights or a color
 * blended with a pulsing randomColor, and the texture is shown only while currentTime is above
 * zero. Visual work is skipped when neither the time nor the race state changed since the last
 * frame.
 */
using UnityEngine;

public class OverlayHandler : MonoBehaviour
{
    public OverlayType myType;
    public Color offColor;
    public Color randomColor;
    [HideInInspector]
    public Color onColor;

    [HideInInspector]
    public UITexture myTexture;

    public float maxtime = 1;
    public float onSpeed = 0.4f;
    public float offSpeed = 0.2f;
    public float sinSpeed = 8f;

    public enum OverlayType
    {
        boost,
        driftOffroad,
        driftRoad,
        smash,
        highlight
    }
    public bool instantOn;

    public float currentTime;

    public bool forceHighlight;

    float leftAnchor;
    float rightAnchor;

    /// <summary>
    /// True only when racers tick and the last race is playing or in its outro.
    /// </summary>
    bool canUpdate
    {
        get
        {
            if (!StateManager.shouldRacersTick)
                return false;
            
            if (RaceManager.lastRace == null)
                return false;
            
            if (RaceManager.lastRace.myState == RaceHandler.RaceState.PLAYING)
                return true;

            if (RaceManager.lastRace.myState == RaceHandler.RaceState.OUTRO)
                return true;

            return false;
        }
    }

    void Start()
    {
        myTexture = GetComponent<UITexture>();
        onColor = myTexture.color;

        leftAnchor  = myTexture.leftAnchor.relative;
        rightAnchor = myTexture.rightAnchor.relative;

        if (myTexture.enabled)
            myTexture.enabled = false;
    }

    float lastTime;

    RaceHandler.RaceState lastState;

    void Update()
    {
        // The extra check lets an outro race update even when racers are not ticking.
        if (canUpdate || (RaceManager.lastRace != null && RaceManager.lastRace.myState == RaceHandler.RaceState.OUTRO))
        {

            bool onNow = false;
            // Outside mid-race no condition matches, so the overlay fades out.
            if (RaceManager.midRace)
            {
                if (myType == OverlayType.boost && Motorcycle_Controller.playerCar.boosting)
                    onNow = true;

                if (myType == OverlayType.driftOffroad && Motorcycle_Controller.playerCar.drifting && Motorcycle_Controller.playerCar.isOnMud)
                    onNow = true;

                if (myType == OverlayType.driftRoad && Motorcycle_Controller.playerCar.drifting && Motorcycle_Controller.playerCar.isOnRoad)
                    onNow = true;

                if (myType == OverlayType.smash && Motorcycle_Controller.playerCar.competitor.doingCinematic)
                    onNow = true;

                if (myType == OverlayType.highlight && Motorcycle_Controller.playerCar.competitor.doingCinematic)
                    onNow = true;
            }


            if (onNow)
            {
                // instantOn jumps straight to full; otherwise, with onSpeed 0.4, fading from 0 to
                // 1 takes 2.5 seconds of unscaled time, independent of Time.timeScale, and with
                // offSpeed 0.2 fading back takes 5.
                if (instantOn)
                    currentTime = maxtime;
                else
                    currentTime += Time.unscaledDeltaTime * onSpeed;
            }
            else
                currentTime -= Time.unscaledDeltaTime * offSpeed;

            if (currentTime > maxtime)
                currentTime = maxtime;

            if (currentTime < 0)
                currentTime = 0;

            if (lastTime != currentTime || lastState != RaceManager.lastRace.myState)
            {
                FrameTicker.fullUpdateFrames = 10;

                // Color.Lerp clamps its factor, so a currentTime beyond 1 gives the full onColor,
                // and the added randomColor term pulses between black and randomColor at sinSpeed.
                Color targetColor = Color.Lerp(Color.black, onColor, currentTime);
                targetColor += Color.Lerp(Color.black, randomColor, Mathf.Sin(Time.time * sinSpeed) * 0.5f + 0.5f);
                if (myType == OverlayType.highlight || forceHighlight)
                {
                    if (myTexture.alpha != currentTime)
                        myTexture.alpha = currentTime;
                }
                else
                {
                    if (myTexture.color != targetColor)
                        myTexture.color = targetColor;
                }

                bool showMe = currentTime > 0 ? true : false;
                if (myTexture.enabled != showMe)
                    myTexture.enabled = showMe;

            }

            lastState = RaceManager.lastRace.myState;
            lastTime = currentTime;
        }
        else
        {
            if (myTexture.enabled)
                myTexture.enabled = false;
        }

    }
}
