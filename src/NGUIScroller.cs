/*
 * Makes an NGUI widget drift in a loop by offsetting its four anchor distances from their starting
 * values with sine and cosine waves each frame.
 */
using UnityEngine;

public class NGUIScroller : MonoBehaviour {
    float originalLeft;
    float originalRight;
    float originalTop;
    float originalBottom;
    public float _xSpeed = 2F;
    public float _ySpeed = 2F;
    public float _xAmplitude = 10F;
    public float _yAmplitude = 10F;

    UIWidget mySprite;

	// Use this for initialization
	void Start ()
    {
        mySprite = GetComponent<UIWidget>();
        // The starting absolute offsets are captured once here, so Update adds motion to a fixed
        // base instead of accumulating drift.
        originalLeft   = mySprite.leftAnchor.absolute;
        originalRight  = mySprite.rightAnchor.absolute;
        originalTop    = mySprite.topAnchor.absolute;
        originalBottom = mySprite.bottomAnchor.absolute;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // With the defaults, x swings between -10 and +10 units and completes a cycle every π
        // seconds (2π divided by a speed of 2).
        float xMovement = _xAmplitude * Mathf.Sin(Time.time * _xSpeed);
        float yMovement = _yAmplitude * Mathf.Cos(Time.time * _ySpeed);
        mySprite.leftAnchor.Set  (mySprite.leftAnchor.relative,   originalLeft   + xMovement);
        mySprite.rightAnchor.Set (mySprite.rightAnchor.relative,  originalRight  + xMovement);
        mySprite.topAnchor.Set   (mySprite.topAnchor.relative,    originalTop    + yMovement);
        mySprite.bottomAnchor.Set(mySprite.bottomAnchor.relative, originalBottom + yMovement);
        mySprite.UpdateAnchors();
        FrameTicker.fullUpdateFrames = 25;
    }
}
