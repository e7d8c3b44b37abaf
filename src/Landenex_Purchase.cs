/*
 * Runs the vehicle purchase and garage menu. It spawns a preview of the chosen vehicle at a
 * turntable spawn point, orbits the garage camera around it and eases three stat sliders toward
 * that vehicle's values. It also shows whether the vehicle is free, bought, unlocked or can be
 * bought. Each frame safeUpdate polls static flags on IAB_Manager: it shows a connecting status
 * until the biller reports it is initialised, schedules a retry 8 seconds after a failed
 * connection, and turns purchase results into the error or bought panel. popUp picks currentCarID
 * and then presses "gotoMain", which shows the button panel and spawns the preview.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class Landenex_Purchase : LandenexMenu {

	/// <summary>
	/// When false, the connecting status is blanked at start and the buy button stays hidden for
	/// locked vehicles.
	/// </summary>
	public static bool enableBilling = true;

	//Car Panel
	public UISprite [] vuList;
	public GameObject btn_selectCar;
	public GameObject btn_buy;
	public UILabel txt_bought;
	public UILabel txt_unlocked;
	public UILabel txt_locked;
	public UILabel txt_flight_info;
	public UISlider sliderSpeed;
	public UISlider sliderAccel;
	public UISlider sliderClimb;
	public LandenexButton buyButtonString;
	public UILabel infoLabel;

	/// <summary>
	/// Resolved lazily by checkConnections; every preview spawn and camera position is measured
	/// from it.
	/// </summary>
	[HideInInspector]private Transform spawnPoint;
	private GameObject previewCar;
	private Rigidbody cachedRigidBody;
	/// <summary>
	/// Supplies the garage camera distance and heights and the three slider targets; replaced each
	/// time displayCar spawns a vehicle.
	/// </summary>
	private Motorcycle_Controller cachedController;
	public UICenterOnChild centerComponent;
	public List<GameObject> dragButtons;
	/// <summary>
	/// Displayed slider values, each eased toward its target in updateCar; starting at 0.5 keeps
	/// the sliders mid-way before the first vehicle arrives.
	/// </summary>
	private float sSpeedActual = 0.5f;
	private float sSpeedTarg = 0.5f;
	private float sAccelActual = 0.5f;
	private float sAccelTarg = 0.5f;
	private float sClimbActual = 0.5f;
	private float sClimbTarg = 0.5f;
	public float rightNess = 0;
	/// <summary>
	/// Static index used in parallel into VehicleManager.self.availableVehicles, dragButtons and
	/// IAB_Manager's item details.
	/// </summary>
	public static int currentCarID;

	/// <summary>
	/// Target button scales by distance from currentCarID in the scroller: 0, 1, 2, and anything
	/// further.
	/// </summary>
	public float selectedButtonScale = 1.1f;
	public float adjacentButtonScale = 0.88f;
	public float middleButtonScale = 0.80f;
	public float outerButtonScale = 0.74f;
	public float buttonScaleSpeed = 2f;
	public Vector3 thingyVector = Vector3.forward;

	public float camSnapSpeed = 0.98f;
	public float camSnapDistance = 4;

	public bool disableScroller = true;

    public static string item_name_cache = string.Empty;

    //Panels
    public UILabel txt_error;
	public UILabel txt_connecting;
	public GameObject sprite_connecting;
	public GameObject sub_cars;
	public GameObject sub_buttons;
	public GameObject sub_connecting;
	public GameObject sub_avail;
	public GameObject sub_buying;
	public GameObject sub_error;
	public GameObject sub_bought;
	public GameObject sub_comingSoon;
	private GameObject currentPanel;

	private bool tweeningTurntable = false;

	public static bool isOpen;
	private bool calledInit;

	public static void show() {
		LandenexManager.show("landenex_purchase");
	}

    /// <summary>
    /// One-shot override that popUp reads and resets to -1; -1 means use
    /// VehicleManager.selectedVehicle.
    /// </summary>
    public static int autoLoadCarID = -1;

	/// <summary>
	/// While true, safeUpdate shows the connecting status and polls IAB_Manager._billerInitialised.
	/// </summary>
	private static bool _wait_for_connection = false;
	private static bool retryInitialise = false;

	/// <summary>
	/// Waiting starts only when billing is enabled and this instance has not yet recorded a
	/// successful connection.
	/// </summary>
	public override void safeStart() {
		_wait_for_connection = enableBilling && !alreadyHadAConnectionSoDontResetTheFuckingThing;
		Debug.Log("setting "+_wait_for_connection);
		Debug.Break();
		if (! enableBilling) {
			this.txt_connecting.text = TT.green(" ");
            if (sprite_connecting != null) sprite_connecting.SetActive(false);
		}
	}

	/// <summary>
	/// Finds the spawn point by object name. If no such object exists, it falls back to this
	/// object's transform, so later reads of spawnPoint are never null.
	/// </summary>
	private void checkConnections(bool subState = true) {
		if(this.spawnPoint == null){
			GameObject testObj = GameObject.Find("named_turntable_spawnpoint");
			if(testObj != null){
				this.spawnPoint = testObj.transform;
			}
		}
		if(this.spawnPoint == null){
			Debug.LogError("Override: defaulting to origin spawn point");
			this.spawnPoint = transform;
		}
	}

	/// <summary>
	/// Walks the whole hierarchy depth-first and disables each plain collider, skipping wheel
	/// colliders, mesh colliders and any collider whose object has a MonitorJoint.
	/// </summary>
	public void disableColliders(Transform inTransform){
		if(inTransform == null){return;}
		Collider testCollider = inTransform.GetComponent<Collider>();
		if(testCollider != null && !(testCollider is WheelCollider) && !(testCollider is MeshCollider) && testCollider.GetComponent<MonitorJoint>() == null){
			testCollider.transform.GetComponent<Collider>().enabled = false;
		}
		foreach(Transform child in inTransform){
			this.disableColliders(child);
		}
	}

	/// <summary>
	/// Called every frame from safeUpdate. It does nothing until displayCar has spawned a preview,
	/// because it reads cachedController.
	/// </summary>
	public void updateCar(){
		if(previewCar != null){
            if (!disableScroller)
            {
                // Each frame a button's scale covers deltaTime*buttonScaleSpeed of the gap to its
                // target. For example, at 60 fps with speed 2, a button at 0.74 heading for 1.1
                // gains 0.36*(1/60)*2 = 0.012 on the first frame.
                for (int x = 0; x < dragButtons.Count; x++)
                {
                    if (dragButtons[x] == null) continue;
                    float xScale = dragButtons[x].transform.localScale.x;
                    float scaleTarg = outerButtonScale;
                    if (x == currentCarID) scaleTarg = selectedButtonScale;
                    if (x == currentCarID + 1 || x == currentCarID - 1) scaleTarg = adjacentButtonScale;
                    if (x == currentCarID + 2 || x == currentCarID - 2) scaleTarg = middleButtonScale;
                    xScale += (scaleTarg - xScale) * Time.deltaTime * buttonScaleSpeed;
                    if (!Mathf.Approximately(xScale, scaleTarg))
                    {
                        dragButtons[x].transform.localScale = Vector3.one * xScale;
                    }
                }
            }
            this.checkConnections();
			// Builds a horizontal unit direction from the orbit angle, scales it by the garage
			// distance and lifts it by the garage height. It then renormalises the result to 1.2
			// times the distance, so height only tilts the direction. With distance 5, height 5
			// and angle 0: (5,5,0) normalised times 6 gives about (4.24,4.24,0).
			Vector3 camSmoothTarg = new Vector3(Mathf.Cos(CamSmoothFollow.orbitOffset*Mathf.Deg2Rad),0,Mathf.Sin(CamSmoothFollow.orbitOffset*Mathf.Deg2Rad));
			camSmoothTarg *= cachedController._garageCameraDistance;
			camSmoothTarg += cachedController._garageCameraHeight * Vector3.up;
			camSmoothTarg = camSmoothTarg.normalized*cachedController._garageCameraDistance*1.2f;
			
			GarageCamera.self.transform.position = this.spawnPoint.position + camSmoothTarg;
			GarageCamera.self.transform.LookAt(this.spawnPoint.position + Vector3.up*cachedController._garageCameraTargHeight);

			sSpeedTarg = cachedController._garageSliderSpeed;
			sAccelTarg = cachedController._garageSliderAccel;
			sClimbTarg = cachedController._garageSliderTraction;
			
			// Same easing as the buttons, at a fixed rate of 2.
			sSpeedActual += (sSpeedTarg-sSpeedActual)*Time.deltaTime*2;
			sAccelActual += (sAccelTarg-sAccelActual)*Time.deltaTime*2;
			sClimbActual += (sClimbTarg-sClimbActual)*Time.deltaTime*2;
			
			sliderSpeed.value = sSpeedActual;
			sliderAccel.value = sAccelActual;
			sliderClimb.value = sClimbActual;
        }
	}

    public bool alreadyHadAConnectionSoDontResetTheFuckingThing = false;
	
	private bool appliedRapidTesting = false;
	
	public static Landenex_Purchase self;
	public static bool hasOpenedOnce;
    public static bool pendingSelection = false;

    private float retryTime = -1;

    bool mustFixButtons = false;

	/// <summary>
	/// Order each frame: rapid-testing jump, deferred re-centring, preview update, retry countdown,
	/// connection polling, then purchase results.
	/// </summary>
	public override void safeUpdate(){

        // In rapid-testing mode the menu jumps to race selection once per instance.
        if (!appliedRapidTesting && GameManager.rapidTesting) {
			appliedRapidTesting=true;
			this.buttonPressed("btn_gotoRaces");
		}
		FrameTicker.fullUpdateFrames=25;
		
		// displayCar raises pendingSelection, so the scroller is centred again on the next frame
		// as well.
		if(pendingSelection){
			pendingSelection = false;
            if (!disableScroller)
            {
                centerComponent.CenterOn(dragButtons[currentCarID].transform);
            }
		}
		updateCar();

        if (retryInitialise)
        {
            retryInitialise = false;
        }

        // Counts down the delay set after a failed connection. On expiry, waiting resumes unless
        // this instance has already connected.
        if (this.retryTime > -1)
        {
            this.retryTime -= Time.deltaTime;
            if (this.retryTime <= 0)
            {
                this.retryTime = 0;
                retryInitialise = true;
				_wait_for_connection = !alreadyHadAConnectionSoDontResetTheFuckingThing;
					
				Debug.Log("Biller error - Retrying init.");
            }
        }
		
		if(_wait_for_connection){
			// Once the biller reports it is initialised, waiting ends either way. Success records
			// the connection on this instance, so later popUp and setPanel calls leave waiting
			// off; failure shows an error and starts an 8-second retry.
			if (IAB_Manager._billerInitialised)
			{
				_wait_for_connection=false;
				
				if (IAB_Manager._billerNoError){
					if (sprite_connecting != null) sprite_connecting.SetActive(false);
					this.txt_connecting.gameObject.SetActive(true);
					this.txt_connecting.text = "Connected to Google Play!";
					alreadyHadAConnectionSoDontResetTheFuckingThing = true;
				}else{
					if(sprite_connecting != null) sprite_connecting.SetActive(false);
					this.txt_connecting.gameObject.SetActive(true);
					this.txt_connecting.text = TT.red(":alert: Can't connect to Google Play!");
					this.retryTime = 8;
					Debug.Log("Biller error - waiting 8 seconds");
				}
			}else{
				// Text and active states are written only when they differ from the current ones.
				string newText = "Connecting to Google Play...";
				if(!this.txt_connecting.gameObject.activeSelf){
					this.txt_connecting.gameObject.SetActive(true);
				}
				if(this.txt_connecting.text != newText){
					this.txt_connecting.text = newText;
				}
                if (sprite_connecting != null && !sprite_connecting.activeSelf)
                {
                    sprite_connecting.gameObject.SetActive(true);
                }
			}
		}
		
		// While a purchase is pending, the IAB_Manager component and its object are forced active.
		if (IAB_Manager._purchase_pending_flag)
        {
            if ( IAB_Manager.self != null) {
				if(!IAB_Manager.self.enabled){
					IAB_Manager.self.enabled = true;
				}
				if(!IAB_Manager.self.gameObject.activeSelf){
					IAB_Manager.self.gameObject.SetActive(true);
				}
			}

            // A non-empty failure message clears the pending and restoring flags and is shown on
            // the error panel.
            if (IAB_Manager._purchase_failed_flag != string.Empty)
            {
                string err_msg = IAB_Manager._purchase_failed_flag;
                IAB_Manager._purchase_failed_flag = string.Empty;
                IAB_Manager._purchase_pending_flag = false;
                if (IAB_Manager._restoringTransactions)
                {
					this.setError(err_msg);
                }
                else
                {
					this.setError(err_msg);
                }
                IAB_Manager._restoringTransactions = false;
            }

            // On completion, the vehicle on display becomes the selected vehicle and the bought
            // panel opens.
            if (IAB_Manager._purchase_complete_flag)
            {
				IAB_Manager._purchase_complete_flag = false;
                IAB_Manager._purchase_pending_flag = false;
                IAB_Manager._restoringTransactions = false;

				VehicleManager.selectedVehicle = currentCarID;

				this.setPanel(sub_bought);
            }

        }
		
    }
	
    public void setCar(int inCar) {
		this.displayCar(inCar,true);
	}

    /// <summary>
    /// Destroys any previous preview and spawns a fresh copy of the vehicle prefab at the spawn
    /// point, under the spawn point's parent. It strips the copy's ObjectHide component and then
    /// chooses which buttons and labels show. Returns at once while GameManager.Instance is null.
    /// </summary>
    public void displayCar(int inCar, bool doPanel = false)
    {
		if(GameManager.Instance == null){
			return;
		}

		//to force the camera a bit
		if (GarageCamera.self != null) {
			rightNess = Mathf.Sign((float)(inCar-currentCarID))*camSnapDistance;
		}
		rightNess = 0;

		checkConnections(true);
		if (doPanel) {
			this.setPanel(sub_cars);
		}
		if(previewCar != null){
			DestroyImmediate(previewCar);
		}
		// inCar must be a valid index into availableVehicles and the item details, and into
		// dragButtons when the scroller is enabled; it is not range-checked here.
		currentCarID = inCar;
        if (!disableScroller)
        {
            centerComponent.CenterOn(dragButtons[currentCarID].transform);
        }
		pendingSelection = true;
		previewCar = Instantiate(VehicleManager.self.availableVehicles[currentCarID]).gameObject;
		// Parent is cleared before setting position and scale, so both apply in world space, then
		// the preview is reattached.
		previewCar.transform.parent = null;
		previewCar.transform.position = this.spawnPoint.position;
		previewCar.transform.localScale  = Vector3.one;
		previewCar.transform.rotation = spawnPoint.transform.rotation;
		previewCar.transform.parent = spawnPoint.transform.parent;
		DestroyImmediate(previewCar.GetComponent<ObjectHide>());

		previewCar.gameObject.SetActive(true);

		cachedController = previewCar.GetComponent<Motorcycle_Controller>();
		cachedRigidBody = previewCar.GetComponent<Rigidbody>();
		disableColliders(previewCar.transform);

		bool isUnlocked = VehicleManager.isVehicleUnlocked(currentCarID);
		
		// The product id also becomes the string the buy button sends, which comes back through
		// buttonPressed.
		string iap_id = IAB_Manager.Instance.ItemDetailsList[currentCarID].ProductID;
		bool isBought = IAB_Manager.CheckPurchase(iap_id);
		
		buyButtonString.myString = iap_id;
		this.infoLabel.text = VehicleManager.vehicleUnlockString(currentCarID);

		// Cases are checked in this order: vehicle 0 is always selectable, then bought, then
		// unlocked. Otherwise the vehicle is locked, the buy button shows only with billing on,
		// and the info text gains a buy hint.
		if (currentCarID == 0)
		{
			this.btn_selectCar.gameObject.SetActive(true);
			this.btn_buy.gameObject.SetActive(false);
			this.txt_bought.gameObject.SetActive(false);
			this.txt_unlocked.gameObject.SetActive(false);
		}
		else if (isBought){
			this.btn_selectCar.gameObject.SetActive(true);
			this.btn_buy.gameObject.SetActive(false);
			this.txt_unlocked.gameObject.SetActive(false);
			this.txt_bought.gameObject.SetActive(true);

			this.infoLabel.text = "Unlocked!";
		}else if (isUnlocked)
		{
			this.btn_selectCar.gameObject.SetActive(true);
			this.btn_buy.gameObject.SetActive(false);
			this.txt_unlocked.gameObject.SetActive(false);
			this.txt_bought.gameObject.SetActive(false);
			
			this.infoLabel.text = "Unlocked!";

		}else{
			this.btn_buy.gameObject.SetActive(enableBilling);
			this.btn_selectCar.gameObject.SetActive(false);
			this.txt_unlocked.gameObject.SetActive(false);
			this.txt_bought.gameObject.SetActive(false);
			if (enableBilling) {
				this.infoLabel.text += "\n(Or buy now!)";
			}
		}
	}

	/// <summary>
	/// Waiting restarts unless this instance has already connected.
	/// </summary>
	public override void popUp(){
		_wait_for_connection = !alreadyHadAConnectionSoDontResetTheFuckingThing;
		Landenex_Purchase.isOpen = true;
		hasOpenedOnce = true;
		GameManager.playerInGarage = true;
		self = this;
		MirrorReflection.temporaryDisable = false;
		this.setScale(1,1);
		Debug.Log("MPurchase: OnEnable?");
		StateManager.carSelectOpen();

		this.mustFixButtons = true;
		if (autoLoadCarID != -1){
			int tempInt = autoLoadCarID;
			autoLoadCarID = -1;
			currentCarID = tempInt;
		}else{
			currentCarID = VehicleManager.selectedVehicle;
		}
		pendingSelection = false;
		// "gotoMain" shows the buttons panel and spawns the chosen vehicle's preview.
		buttonPressed("gotoMain");
		base.popUp();
    }

	public override void safePoppingUp(){
		base.safePoppingUp();
		FrameTicker.fullUpdateFrames=25;
	}

	public override void didPopUp(){
		isOpen = true;
		base.didPopUp();
	}

	public override void popDown(bool forced=false){
		GameManager.playerInGarage = false;
		Landenex_Purchase.isOpen = true;
		base.popDown(forced);
	}

	public override void didPopDown(bool forced=false){
        Landenex_Purchase.isOpen = true;
		base.didPopDown(forced);
	}

    public void Start () {
    }
	
	/// <summary>
	/// Closes the menu and hands off to Instructor.tryCar only when the vehicle is unlocked or
	/// continueAnyway is set; otherwise it just logs.
	/// </summary>
	public void loadCar(int inCarID, bool continueAnyway=false){
		if(continueAnyway || VehicleManager.isVehicleUnlocked(inCarID)){
			popDown();
			Instructor.tryCar(inCarID, continueAnyway);
		}else{
			Debug.Log("somehow hit play for the wrong car...("+inCarID+") hmmm!");
		}
	}

	/// <summary>
	/// The garage camera renders only for the car and button panels.
	/// </summary>
	public void setPanel(GameObject inObj){
		if(GarageCamera.self != null){
			GarageCamera.self.GetComponent<Camera>().enabled = (inObj == sub_cars || inObj == sub_buttons);
		}
		if(sub_cars.activeSelf && inObj != sub_cars){
			sub_cars.SetActive(false);
		}
		// Every listed sub-panel is switched off before the target is switched on, so passing null
		// leaves them all off; sub_avail is not touched here.
		sub_connecting.SetActive(false);
		sub_buying.SetActive(false);
		sub_error.SetActive(false);
		sub_bought.SetActive(false);
		sub_buttons.SetActive(false);
		sub_comingSoon.SetActive(false);

		currentPanel = inObj;
		if(currentPanel != null){
			if(!currentPanel.activeSelf){
				currentPanel.SetActive(true);
			}
		}
		// Every panel change resets the camera orbit to defaultOrbit.
		CamSmoothFollow.self.autoRotateyThingie = 0;
        CamSmoothFollow.orbitOffset = 0;
        CamSmoothFollow.self.orbitOffsetTarg = defaultOrbit;
        
        if(currentPanel == sub_connecting){
            _wait_for_connection = !alreadyHadAConnectionSoDontResetTheFuckingThing;
		}
    }

	/// <summary>
	/// Orbit angle, in degrees, handed to CamSmoothFollow on each panel change.
	/// </summary>
	public float defaultOrbit = 217;
    
	/// <summary>
	/// The message is fixed, whatever product id is passed.
	/// </summary>
	public void showSuccess(string inString){
		this.setError("Success!\n Thank you for your purchase, have fun with it!");
	}

	public void attemptPurchase(string inString){
		IAB_Manager.Instance.PurchaseItem (inString);
	}

	public void setError(string inString){
		this.txt_error.text = inString;
		this.setPanel(sub_error);
	}

	/// <summary>
	/// An already owned product shows success; anything else starts a purchase.
	/// </summary>
	public void checkBought(string inString){
		if (IAB_Manager.CheckPurchase (inString)) {
			this.showSuccess(inString);
		} else {
			this.attemptPurchase(inString);
		}
	}
	
	/// <summary>
	/// The blocks below are separate ifs, not else-ifs. A string matching an owned product id shows
	/// "You already have this!", and ids starting with "bought_car" go to checkBought.
	/// </summary>
	public override void buttonPressed(string inString){
		//RETAIL
		if(IAB_Manager.CheckPurchase (inString)){
			this.setError("You already have this!");
		}else if (inString.IndexOf("bought_car")==0){
			this.checkBought (inString);
		}
		
		//NAV
		if (inString == "gotoMain"){
            this.setPanel(sub_buttons);
            displayCar(currentCarID, false);
		}
		
		//system
		if(inString == "back_error"){
			this.buttonPressed("gotoMain");
		}
		if(inString == "back_loading"){
			this.buttonPressed("gotoMain");
		}
		if(inString == "back_purchasing_or_restoring"){
			show();
		}
		if(inString == "btn_debug"){
            // Marks the current vehicle as bought under the PlayerPrefs key "bought_<id>", then
            // selects it.
            PlayerPrefs.SetInt("bought_" + currentCarID, 1);
            PlayerPrefs.Save();
            this.buttonPressed("btn_selectcar");
		}
		if(inString == "back_carbought"){
			show();
		}
		
		if(inString == "prev" || inString == "next"){
			// Adding one and then subtracting two for "prev" gives current-1. With 4 vehicles,
			// "next" from 3 gives 4, which wraps to 0; "prev" from 0 gives -1, which wraps to 3.
			int targID = currentCarID+1;
			if(inString=="prev") targID-=2;
			if(targID >= VehicleManager.self.availableVehicles.Count){
				targID = 0;
			}
			if(targID<0){
				targID = VehicleManager.self.availableVehicles.Count-1;
			}
			this.setCar(targID);
		}
		if(inString == "btn_settings"){
			Landenex_Settings.show();
		}
		if(inString == "btn_selectcar"){
			// Selects the vehicle on display, then reopens this menu through show.
			VehicleManager.selectedVehicle = currentCarID;
			show();
		}
		if(inString == "btn_cancelCar"){
			show();
		}
		
		if(inString == "btn_gotoCars"){
			this.displayCar(VehicleManager.selectedVehicle, true);
		}
		if(inString == "btn_gotoLevels"){
			this.setPanel(sub_comingSoon);
		}
		
		if(inString == "btn_gotoRaces"){
            Landenex_Select.show();
		}
	}
}
