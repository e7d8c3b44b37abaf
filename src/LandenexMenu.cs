/*
 * Drives a popup menu through four states, scaling its transform up from zero when it opens and
 * back down when it closes, while subclasses hook in through the virtual safe* and didPop*
 * methods. popUp and popDown start a Tweenie that writes the scale through scaleCallback. Update
 * watches that scale and, once it reaches 1 or 0, finishes the transition and reports closes to
 * LandenexManager. Every state assignment is passed on to the LandenexBase components that
 * checkSubComponents collects from the menu's hierarchy. Update deactivates the object unless
 * set_popped_by_manager has been called first.
 */
using UnityEngine;
using System.Collections.Generic;

public class LandenexMenu : MonoBehaviour {
	
	public enum stateType {
		state_down,
		popping_up,
		state_up,
		popping_down
	}
	
	/// <summary>
	/// Static, so it switches the scale and clickguard tweens on or off for every menu at once.
	/// </summary>
	public static bool doAnimation = true;
	
	public stateType _state;

	public stateType state {
		get {
			return _state;
		}
		// Every assignment notifies each registered non-null component, even when the value is
		// unchanged. popUp relies on this, so children see parentPoppedDown followed by
		// parentPoppingUp.
		set {
			_state = value;
			foreach( LandenexBase thisBase in notifyComponents ) {
				if (thisBase != null) {
					switch (_state) {
					case stateType.state_up:
						thisBase.parentPoppedUp();
						break;
					case stateType.state_down:
						thisBase.parentPoppedDown();
						break;
					case stateType.popping_up:
						thisBase.parentPoppingUp();
						break;
					case stateType.popping_down:
						thisBase.parentPoppingDown(false);
						break;
					}
				}
			}
		}
	}
	
	public string lastOpenedBy = "";
	
	public bool bottomBanner = false;
	public bool topBanner = true;
	public bool hideOthers = true;
	public bool hideHUD = false;
	
	protected GameObject clickGuard;

	private IAS_Handler adHolder;

	private bool popped_up_by_menu_manager = false;

	public void set_popped_by_manager() {
		popped_up_by_menu_manager = true;
	}
	
	public bool disableAnimation = false;

	public bool isOverlay = false;

	public void Start() {
		checkSubComponents();
		safeStart();
	}
	
	public void Update(){
		
		// Deactivating the object does not stop this frame: the rest of Update still runs.
		if(!popped_up_by_menu_manager) {
			this.gameObject.SetActive(false);
		}
		
		//animated!
		
		if (state == stateType.popping_up) {
			Vector2 scalenow = getScale();
			float t1 = scalenow.x;
			float t2 = scalenow.y;
			
			// Values within 0.01 of the target snap to it so the exact check below can succeed.
			// For example, a tween at 0.995 becomes 1 and the menu enters state_up.
			if (t1 > 0.99f) {
				t1 = 1.0f;
			}
			if (t2 > 0.99f) {
				t2 = 1.0f;
			}
			
			setScale(t1, t2);

			if (t1 == 1 && t2 == 1) {
				state = stateType.state_up;
				didPopUp();
			}
		}
		if (state == stateType.popping_down) {
			
			// With animation disabled, the menu closes on the first Update after popDown, whatever
			// its scale.
			if (disableAnimation) {
				//done straight away
				
				this.state = stateType.state_down;
				LandenexManager.menu_did_close( this );
				didPopDown( false );
			}
			
			else {
				Vector2 scalenow = getScale();
				float t1 = scalenow.x;
				float t2 = scalenow.y;
				
				if (t1 < 0.01f) {
					t1 = 0.0f;
				}
				if (t2 < 0.01f) {
					t2 = 0.0f;
				}
				
				setScale(t1, t2);
				
				// Closing here, unlike a forced popDown, also reports to
				// LandenexManager.menu_did_close.
				if (Mathf.Approximately(t1, 0) && Mathf.Approximately(t2, 0)) {
					state = stateType.state_down;
					LandenexManager.menu_did_close( this );
					didPopDown();
				}
			}
		}
		
		// These checks come after the transitions above, so safeUpdate already runs on the frame
		// the menu reaches state_up.
		if (state == stateType.popping_up) {
			safePoppingUp();
		}
		if (state == stateType.state_up) {
			safeUpdate();
		}
	}
	
	//delegates
	
	public void setScale(float inX, float inY) {
		this.transform.localScale = new Vector3(inX,inY,1);
	}
	
	public Vector2 getScale() {
		return new Vector2(this.transform.localScale.x, this.transform.localScale.y); 
	}
	
	public virtual void didPopUp() {
		clearTweenie();
	}
	public virtual void didPopDown(bool forced = false) {
		this.gameObject.SetActive(false);
		clearTweenie();
	}
	
	public virtual void popUp() {
		// Ignored while the menu is up or opening, so repeated calls restart nothing.
		if (state == stateType.popping_down || state == stateType.state_down) {
			// Re-scanned on each open, so children added since Start get registered and the
			// clickguard and ad holder are found again.
			this.checkSubComponents();
			
			//clickguard
			
			if (clickGuard) {
				if (doAnimation) {
					clickGuard.transform.localScale = new Vector3(0,1,1);
					// The clickguard's x scale grows from 0 to 1; without animation it is set
					// straight to 2.
					Tweenie.makeTweenie().tween( 0.0f, 1f, new Tweenie.callBackMethod( callback_clickguard ), true, 4, "clickguard:"+this.name, true );
				}
				else {
					clickGuard.transform.localScale = new Vector3(2,1,1);
				}
			
			}

			//adholder
			
			if( adHolder ) {
				adHolder.unset();
			}
			updateAdMob();
			
			state = stateType.state_down;
			
			clearTweenie();

			if (disableAnimation) {
				setScale(1,1);
			}
			else {
				setScale(0,0);
			}
			state = stateType.popping_up;
			this.gameObject.SetActive(true);
			
			if (!disableAnimation) {
				tweenMe(0,1); //scale goes up
			}
		}
	}
	
	public void updateAdMob() {
		if(topBanner) {
			// The top banner takes precedence when both flags are set.
			AdHandler.showAdvert(true, true);
		}
		else if(bottomBanner) {
			AdHandler.showAdvert(false, true);
		}
		else {
			AdHandler.hideAdvert();
		}
	}
	
	public virtual void popDown( bool forced = false ) {
		if (state == stateType.popping_up || state == stateType.state_up) {
			clearTweenie();
			
			state = stateType.popping_down;
			tweenMe(1,0); //scale goes down
		}
	
		// A forced close works from any state and goes straight to state_down, skipping the shrink
		// and menu_did_close.
		if (forced) {
			state = stateType.state_down;
			didPopDown(forced);
		}
	}
	
	
	
	public virtual void safeStart() {
		Debug.Log("Unhandled safeStart() on " + this);
	}
	public virtual void safePoppingUp() {
		
	}
	public virtual void safeUpdate() {
		Debug.Log("unhandled safeupdate " + this.name);
	}
	public virtual void safeFixedUpdate() {
		
	}
	//for button presses etc
	public virtual void buttonPressed(string inString) {
		Debug.Log("Unhandled buttonpress() on " + this + " (" + inString + ")");
	}
	
	//tweens
	
	private Tweenie lastTweenie = null;
	
	/// <summary>
	/// Every scale tween from tweenMe goes through here first, so at most one of them writes the
	/// scale at a time.
	/// </summary>
	private void clearTweenie() {
		if (lastTweenie != null) {
			Destroy(lastTweenie.gameObject);
		}
	}
	
	public void tweenMe(float start, float end) {
		clearTweenie();
		
		if (doAnimation) {
			lastTweenie = Tweenie.makeTweenie();
			// Without doAnimation no tween runs, and the scale keeps whatever popUp or popDown
			// set.
			lastTweenie.tween (start, end, new Tweenie.callBackMethod( scaleCallback ), false, scaleSpeed, "", true);
		}
		else {
			
		}
	}
	
	public void scaleCallback(float inScale) {
		this.transform.localScale = new Vector3(inScale,inScale,1);
	}
	
	void callback_clickguard(float inVal) {
		if( clickGuard )
		clickGuard.transform.localScale = new Vector3(inVal,1,1);
	}
	
	private float scaleSpeed = 8;
	
	//fast fixed updates >> only when state == state_up
	
	void FixedUpdate() {
		if (state == stateType.state_up) {
			safeFixedUpdate();
		}
	}
	
	//component updating!
	
	List<LandenexBase> notifyComponents = new List<LandenexBase>();
	
	public void registerSubComponent(LandenexBase inBase) {
		if (notifyComponents.Contains(inBase)) {
			//already registered
		}
		else {
			notifyComponents.Add( inBase );
		}
	}
	
	/// <summary>
	/// Walks inTransform and all its descendants depth first, adding each LandenexBase once; the
	/// root's own components are included.
	/// </summary>
	public void populateSubComponents( Transform inTransform ) {
		
		LandenexBase[] registers = inTransform.GetComponents<LandenexBase>();

		foreach( LandenexBase register in registers ) {
			if (notifyComponents.Contains(register)) {
				//already registered
				continue;
			}
			notifyComponents.Add( register );
		}
		
		foreach( Transform t in inTransform ) {
			populateSubComponents( t );
		}
		
	}
	
	private void checkSubComponents() {
		// Only direct children are matched by name, ignoring case; where several children qualify,
		// the last one wins.
		foreach( Transform t in this.gameObject.transform ) {
			if (t.name.ToLower() == "clickguard") {
				clickGuard = t.gameObject;
				//animated
				if (doAnimation) {
					clickGuard.transform.localScale = new Vector3(0,1,1);
				}
				else {
					clickGuard.transform.localScale = new Vector3(2,1,1);
				}
			}
			
			// Any child carrying an IAS_Handler matches, whatever its name.
			if (t.name.ToLower() == "adholder" || t.GetComponent<IAS_Handler>()) {
				adHolder = t.gameObject.GetComponent<IAS_Handler>();
			}
			
			if (t.name.ToLower() == "ias_advert" || t.GetComponent<IAS_Handler>()) {
				adHolder = t.gameObject.GetComponent<IAS_Handler>();
			}
		}
		
		this.populateSubComponents( this.transform );
	}
	
	
}
