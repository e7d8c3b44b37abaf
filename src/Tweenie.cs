/*
 * One-shot tween that destroys its own GameObject: makeTweenie creates the carrier object, and a
 * tween call sets the start, the end and a callback that Update feeds every frame. The value
 * follows a cosine curve until the counter reaches π/2, then one final frame delivers the exact
 * end value and the object is destroyed 0.2 s later. tweenSprite and scaleTweenSprite route the
 * value into setPos, which moves a target along x or y or scales it.
 */
using UnityEngine;

public class Tweenie : MonoBehaviour 
{

	public string mTag = string.Empty;
	float startPos;
	float endPos;
	public delegate void callBackMethod (float outParam);
	public delegate void bounceMethod();
	public callBackMethod callBack;
	public bounceMethod bounceBack;
	public float initialDistance;
	public float counter;
	public float velo;
	float tweenSpeed = 2;
	public bool ticked;
	public bool finished;
	public float outPos;
	public int sign = 1;
	public bool disabled;
	public bool spriteMode;
	public bool xMode = true;
	public GameObject tweenable;

	public bool scaleMode;
	public float sf = 10;

	public bool playSound;

	bool instant;

	public static Tweenie makeTweenie()
	{
		GameObject ng = new GameObject();
		ng.AddComponent<Tweenie>();
		Tweenie t = ng.GetComponent<Tweenie>();
		
		ng.name = "Tweener";
		
		return t;
	}
	
	void Start () 
	{
		
	}
		
	void Update () 
	{
		// With neither a callback nor a target there is nothing to drive, so the tweener removes
		// itself.
		if (callBack == null && tweenable == null) {
			disable();
		}

		if (spriteMode && tweenable == null) {
			disable();
		}

		float bouncePoint = Mathf.PI/2;

		if (!finished) {
			FrameTicker.fullUpdateFrames = 25;

			if (!ticked) {
				// The counter rises at 2 per second, so it reaches π/2 after about 0.79 s.
				counter += tweenSpeed * Time.deltaTime;
				
				if (counter > bouncePoint) {
					ticked = true;
					counter = bouncePoint;

					if (bounceBack != null) {
						bounceBack();
					}
				}
				
				// At counter 0, cos gives 1 and outPos equals the start. At counter 1 (0.5 s),
				// cos(π/2)=0 and outPos reaches endPos; it then moves past endPos, to about 0.78
				// of initialDistance beyond it at π/2 (cos(π²/4)≈-0.78), before the next frame
				// snaps to endPos.
				float overFactor = Mathf.Cos(counter * Mathf.PI * 0.5f);
				
				float xOver = overFactor * initialDistance;

				outPos = endPos - xOver;
			} else {				
				outPos = endPos;
				finished = true;
			}
			
			if (callBack != null) {
				callBack (outPos);
			} else {
				disable();
			}
		} else {
			disable();
		}
	}
	
	public void disable()
	{
		// Unity's overloaded equality makes this false once the component is destroyed, so late
		// calls do nothing.
		if (this != null) {
			enabled = false;
			Destroy(gameObject, 0.2f);
		}
	}
	
	public void setPos(float inVal)
	{
		if (tweenable != null) {
			if (!scaleMode) {
				if (xMode) {
					tweenable.transform.localPosition = new Vector3(inVal, tweenable.transform.localPosition.y, tweenable.transform.localPosition.z);
				} else {
						// In y mode both the current x and the new y are floored to whole units.
						tweenable.transform.localPosition = new Vector3(Mathf.Floor(tweenable.transform.localPosition.x), Mathf.Floor(inVal), tweenable.transform.localPosition.z);

				}
			} else {
				// The value is divided by sf, and scaleTweenSprite multiplies both ends by sf:
				// start 0.5 and end 1 with sf 10 tween from 5 to 10, giving scales 0.5 to 1.
				tweenable.transform.localScale = new Vector3(inVal/sf, inVal/sf, inVal/sf);
			}
		} else {
			disable();
		}
		
	}


	public Tweenie scaleTweenSprite(float _startPos, float _endPos, GameObject _tweenable)
	{
		return scaleTweenSprite(_startPos, _endPos, _tweenable, sf, true);
	}


	public Tweenie scaleTweenSprite(float _startPos, float _endPos, GameObject _tweenable, float _sf, bool _rough)
	{
		spriteMode = true;
		tweenable = _tweenable;
		scaleMode = true;

		sf = _sf;

		// Scale tweens pass a speed of 3.
		tween (_startPos*sf, _endPos*sf, setPos, _rough, 3);

		return this;
	}


	public Tweenie tweenSprite(float _startPos, float _endPos, GameObject _tweenable, bool _xMode = true, bool _rough = true, float _speed = 4, bool _enabled = true)
	{
		spriteMode = true;
		tweenable = _tweenable;
		xMode = _xMode;

		tween (_startPos, _endPos, setPos, _rough, _speed, "", _enabled );

		return this;
	}

	public Tweenie setInstant(bool inVal)
	{
		instant = inVal;
		return this;
	}

	public Tweenie tween(float _startPos, float _endPos, callBackMethod _callBack, bool _rough = true, float _speed = 4, string _tag = "", bool _enabled = true)
	{
		startPos = _startPos;
		endPos = _endPos;
		callBack = _callBack;
		mTag = _tag;

		
		// The signed distance from start to end sets sign, and _rough false inverts it.
		initialDistance = endPos - startPos;
		
		velo = 0;
		counter = 0;
		
		if (initialDistance < 0) {
			sign = -1;
		} else {
			sign = 1;
		}

		if (!_rough) {
			sign *= -1;
		}
		
		// Clearing ticked and finished restarts the curve even on a reused tweener.
		ticked = false;
		finished = false;

		// With _enabled false, the tweener is destroyed without running.
		if (!_enabled) {
			disable();
		}

		return this;
	}
	
}
