using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class IAB_Manager : MonoBehaviour
{
	public enum BillingReponses {	//Taken from Google enum as string, used to convert into int enum
	    BILLING_RESPONSE_RESULT_OK,	//0
		BILLING_RESPONSE_RESULT_USER_CANCELED,	//1
	    BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE,	//2
	    BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE,	//3
	    BILLING_RESPONSE_RESULT_DEVELOPER_ERROR,	//4
	    BILLING_RESPONSE_RESULT_ERROR,	//5
	    BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED,	//6
		BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED	//7
	};
    public enum BillingCodes	//Used to convert Google Responses into IAB_Manager Codes
	{
        OK = (int)BillingReponses.BILLING_RESPONSE_RESULT_OK,
        CANCELED = (int)BillingReponses.BILLING_RESPONSE_RESULT_USER_CANCELED,
        NOT_SUPPORTED = (int)BillingReponses.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE,
        UNAVAILABLE = (int)BillingReponses.BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE,
        DEVELOPER_ERROR = (int)BillingReponses.BILLING_RESPONSE_RESULT_DEVELOPER_ERROR,
        ERROR = (int)BillingReponses.BILLING_RESPONSE_RESULT_ERROR,
        ALREADY_OWNED = (int)BillingReponses.BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED,
        NOT_OWNED = (int)BillingReponses.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED
    };
    public static IAB_Manager Instance;	//The single instance to fire IAB functions
    public string PublicKey;	//The public key provided by the Market
	
    public static bool _purchase_complete_flag;	//Set to True when an item is purchased
    public static string _purchase_failed_flag = string.Empty;	//Set to a reason string if the purchase failed
	public static bool _purchase_pending_flag;	//Set to True while loading
	
    public static bool _billerNoError;	//Set to True on last operation no error
    public static bool _billerInitialised;	//Set to True when the IAB instance has Initialized
    public static bool _restoringTransactions;
	
    public List<ItemDetails> ItemDetailsList = new List<ItemDetails>();	//Item Details
    public LogType MinLogLevel = LogType.Log;	//The minimum level of message to output, below this nothing will be logged
    public List<IAB_PriceHandler> PriceHandlers = new List<IAB_PriceHandler>();	//Used to update GUI elements
    private bool ItemDataReady;	//Set to True when store item data is Ready
    private bool BillingSupported;	//Set to True if (or when) billing is enabled
    private bool SubscriptionSupported;	//Set to True if (or when) supscriptions are enabled
    private string ActiveDeveloperPayload;	//The active Developer Payload during a purchase

    public static IAB_Manager self;
    public static int lastState = 0; // 1=resume, 2=pause
    
    private static bool _bought_item_cache;
	private static bool _bought_item_cache_dirty = true;
    private static bool reUsePayloadOneTime = false;

    void dummyFunction()
    {
        Debug.Log("BillingSupported: " + BillingSupported);
        Debug.Log("SubscriptionSupported: " + SubscriptionSupported);
    }

    /// <summary>
    /// Returns the active developer payload in use during a purchase
    /// Useful for verifying the identity of your player or other security features
    /// to match up the original requested payload sent with the purchase reciept
    /// </summary>
    public string GetActiveDeveloperPayload()
    {
        return ActiveDeveloperPayload;
    }

    /// <summary>
    /// Private debugging function to facilitate easy in-game IAB debug logging
    /// </summary>
    protected void DebugLog(string Message, LogType MessageLogType = LogType.Log)
    {
		Debug.Log("Billing: " + Message);
        // Break if the required log level is lower than the set min
        if (MessageLogType > MinLogLevel) return;

        // Output the debug message
        switch (MessageLogType)
        {
            case LogType.Log: Debug.Log(Message, gameObject); break;
            case LogType.Warning: Debug.LogWarning(Message, gameObject); break;
            default: Debug.LogError(Message, gameObject); break;
        }
    }

	/// <summary>
	/// On Awake Create and Initialize the Google Play Store IAB Java Class File.
	/// </summary>
	private void Awake()
	{
        if (!Instance)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        //Don't destroy this crazy object across scenes
        DontDestroyOnLoad(this);
		
        //Start a new instance of the store
        GoogleIAB.Instance();
	}
	
	/// <summary>
	/// First Game Loop - Initialize IAB and Pass Data.
	/// </summary>
	void Start ()
	{
        //Setup instance
        self = this;

        //Load the billing information
        string[] Items = new string[ItemDetailsList.Count];
        for (int i = 0; i < ItemDetailsList.Count; i++)
            Items[i] = ItemDetailsList[i].ProductID;
        GoogleIAB.Instance().Initialize(PublicKey, new string[] { }, Items, new string[] { }, string.Empty);
        _billerInitialised = true;
        _billerNoError = true;
	}
	
	/// <summary>
	/// Update all the price handlers with new IAB pricing, only call when item data has finished loading.
	/// </summary>
	public void UpdateIABPrices ()
	{	//Update all price handlers in the scene
		foreach (IAB_PriceHandler PriceHandler in PriceHandlers)
			PriceHandler.UpdateIABPrices();
	}
	
	/// <summary>
	/// Enable - Create a local instance of all the delegates messages from IAB to auto-call functions within this class.
	/// </summary>
	void OnEnable()
	{//Subscribe all the delegates from IAB
        lastState = 1;
        GoogleIABAgent.OnBillingSupported += OnBillingSupported;
        GoogleIABAgent.OnSubscriptionSupported += OnSubscriptionSupported;
        GoogleIABAgent.OnItemDataReady += OnItemDataReady;
        GoogleIABAgent.OnItemDataFailed += OnItemDataFailed;
        GoogleIABAgent.OnOwnedItemReported += OnOwnedItemReported;
        GoogleIABAgent.OnPurchaseCompleted += OnPurchaseCompleted;
        GoogleIABAgent.OnPurchaseFailed += OnPurchaseFailed;
        GoogleIABAgent.OnPurchaseCancelled += OnPurchaseCancelled;
        GoogleIABAgent.OnItemAlreadyOwned += OnItemAlreadyOwned;
        GoogleIABAgent.OnPurchaseCancelledByGoogle += OnPurchaseCancelledByGoogle;
        GoogleIABAgent.OnItemConsumed += OnItemConsumed;
        GoogleIABAgent.OnItemFailedToConsume += OnItemFailedToConsume;
        GoogleIABAgent.OnReceiptPosted += OnReceiptPosted;
        GoogleIABAgent.OnFailedToPostReceipt += OnFailedToPostReceipt;
	}
	
	/// <summary>
	/// Disable - Delete the local instance of all IAB message delegates.
	/// </summary>
	void OnDisable()
	{//Disable all the delegates created from IAB
        lastState = 2;
        GoogleIABAgent.OnBillingSupported -= OnBillingSupported;
        GoogleIABAgent.OnSubscriptionSupported -= OnSubscriptionSupported;
        GoogleIABAgent.OnItemDataReady -= OnItemDataReady;
        GoogleIABAgent.OnItemDataFailed -= OnItemDataFailed;
        GoogleIABAgent.OnOwnedItemReported -= OnOwnedItemReported;
        GoogleIABAgent.OnPurchaseCompleted -= OnPurchaseCompleted;
        GoogleIABAgent.OnPurchaseFailed -= OnPurchaseFailed;
        GoogleIABAgent.OnPurchaseCancelled -= OnPurchaseCancelled;
        GoogleIABAgent.OnItemAlreadyOwned -= OnItemAlreadyOwned;
        GoogleIABAgent.OnPurchaseCancelledByGoogle -= OnPurchaseCancelledByGoogle; 
        GoogleIABAgent.OnItemConsumed -= OnItemConsumed;
        GoogleIABAgent.OnItemFailedToConsume -= OnItemFailedToConsume;
        GoogleIABAgent.OnReceiptPosted -= OnReceiptPosted;
        GoogleIABAgent.OnFailedToPostReceipt -= OnFailedToPostReceipt;
	}

    /// <summary>
    /// Initializes a new IAB purchase dialog request (Buy Crap!) :)
    /// </summary>
    public void PurchaseItem(string ProductID)
    {
		_purchase_pending_flag = true;
		_purchase_failed_flag = string.Empty;
		_purchase_complete_flag = false;
		
        if (!ItemDataReady)
        {
            _purchase_failed_flag = "Purchase Error! You need an active internet connection to purchase items! (noitemdata)";
            return;
        }

        //Refuse a new purchase while one is active, unless the current payload may be reused
        if (reUsePayloadOneTime == false && !string.IsNullOrEmpty(ActiveDeveloperPayload))
        {
            _purchase_failed_flag = "Purchase Error! You cannot start a new purchase while already in an active purchase!";
            return;
        }

        if (reUsePayloadOneTime == false) // Else use current payload
        {
            //Generate a new developer payload which is what we should get back later on
            ActiveDeveloperPayload = GenerateUniqueID();

        }
        reUsePayloadOneTime = false;
        //Purchase the item
        GoogleIAB.Instance().Purchase(ProductID, GoogleIAB.PurchaseType.Purchase, ActiveDeveloperPayload);
    }
    
    /// <summary>
    /// Generate a Unique ID from random, current timestamp and device id
    /// </summary>
    public string GenerateUniqueID()
    {//Generate a PlayerPrefs device ID if not available
        UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
        if (!PlayerPrefs.HasKey("DeviceID"))
        {
            PlayerPrefs.SetString("DeviceID", UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue).ToString());
            PlayerPrefs.Save();
        }

        //Get Epoch Seconds
        DateTime Epoch = new DateTime(1970, 1, 1, 1, 0, 0, DateTimeKind.Utc);
        Double NowToEpoch = (DateTime.UtcNow - Epoch).TotalSeconds;

        //Find or a make a new deviceID and Random int
        int RandomInt = UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue);
        string deviceID = PlayerPrefs.GetString("DeviceID", string.Empty);

        //Encode the three items into ASCII and get the byte array
        System.Text.ASCIIEncoding IDEncoder = new System.Text.ASCIIEncoding();
        byte[] ID = IDEncoder.GetBytes(NowToEpoch.ToString() + RandomInt.ToString() + deviceID);

        //Hash the bytes using the ID encoder and return as hex string
        MD5 ID_Hash = MD5.Create();
        byte[] hash = ID_Hash.ComputeHash(ID);

        //And we have us our network identifier.. Ant weaver!
        string NuggetID = BitConverter.ToString(hash).Replace("-", string.Empty).ToLower() + deviceID;
        return NuggetID;
    }

    //CachedInventory//
    /// <summary>
    /// Find the cached inventory item matching the given product ID.
    /// </summary>
    CachedIABInventory GetItemByProductID(string ProductID)
    {
        foreach (CachedIABInventory CachedItem in CachedIABInventory.IABInventory)
            if (CachedItem.IsProductID(ProductID.ToLower()))
				return CachedItem;
        return null;
    }

    //Event Handlers BEGIN//
    /// <summary>
    /// Event Handler - IAB Library Initialized and Billing Sucessfully Connected.
    /// </summary>
    void OnBillingSupported(bool IsSupported, string ResponseCodeString)
    {
        BillingSupported = IsSupported;

        //Convert string into corresponding billing response int enum, all in the switch is a debug test
        System.Int32 ResponseIntCode = (System.Int32)Enum.Parse(typeof(BillingReponses), ResponseCodeString);
        switch (ResponseIntCode)
        {
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_OK: _billerInitialised = true; _billerNoError = true; break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_USER_CANCELED: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_DEVELOPER_ERROR: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_ERROR: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED: break;
        }
    }
	
    /// <summary>
    /// Event Handler - IAB Subscription Support.
    /// </summary>
    void OnSubscriptionSupported(bool IsSupported, string ResponseCodeString)
    {
        SubscriptionSupported = IsSupported;

        //Convert string into corresponding billing response int enum, all in the switch is a debug test
        System.Int32 ResponseIntCode = (System.Int32)Enum.Parse(typeof(BillingReponses), ResponseCodeString);
        switch (ResponseIntCode)
        {
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_OK: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_USER_CANCELED: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_DEVELOPER_ERROR: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_ERROR: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED: break;
            case (System.Int32)BillingReponses.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED: break;
        }
    }

    /// <summary>
    /// Event Handler - Store Items are ready and prices details availible.
    /// </summary>
    void OnItemDataReady()
    {//Get the configure of all the items as declared and Load the Inventory with Details
        DebugLog("OnItemDataReady - Start!");
        //Clear IAB Inventory
        if (CachedIABInventory.IABInventory != null)
            CachedIABInventory.IABInventory.Clear();
        else
            CachedIABInventory.IABInventory = new List<CachedIABInventory>();

        //Get details on all items availible from provider and stuff it into the inventory
        for (int i = 0; i < ItemDetailsList.Count; i++)
        {
            DebugLog("Item" + i + " of " + ItemDetailsList.Count);
            DebugLog("TYPE (" + ItemDetailsList[i] + ") ID (" + ItemDetailsList[i].ProductID + ")");
            GoogleIABItem TheItem = GoogleIAB.Instance().GetItemInfo(ItemDetailsList[i].ProductID);
            if (TheItem != null)
            {//Load item details
                CachedIABInventory.IABInventory.Add(new CachedIABInventory(ItemDetailsList[i].ProductID, ItemDetailsList[i].CoinAmount, TheItem.formattedPrice));
            }
            else DebugLog("TheItem is null (" + i + ")");
        }

        //Set inventory ready if any items available
        if (CachedIABInventory.IABInventory.Count>0)
		{
			ItemDataReady = true;
        	UpdateIABPrices();
			DebugLog("Updated prices...");
		}
        DebugLog("OnItemDataReady - Finished");
    }

    /// <summary>
    /// Event Handler - Store Items failed to load.
    /// </summary>
    void OnItemDataFailed(string Error)
    {
        if (CachedIABInventory.IABInventory.Count>0)
		{
			ItemDataReady = true;
        	UpdateIABPrices();
		}
    }

    /// <summary>
    /// Event Handler - Item was already purchased and found inventory.
    /// </summary>
    void OnOwnedItemReported(string ProductID)
    {
        DebugLog("Owned item reported " + ProductID);
		_bought_item_cache_dirty = true;
		_bought_item_cache = true;
		
        PlayerPrefs.SetInt("bought_one_thing", 1);
        PlayerPrefs.SetInt("bought_" + ProductID, 1);
		PlayerPrefs.Save();
    }

    public static bool boughtOneThing()
    {
		bool result = _bought_item_cache;
		
		if (_bought_item_cache_dirty)
		{
			_bought_item_cache_dirty = false;
        	result = _bought_item_cache = PlayerPrefs.GetInt("bought_one_thing", 0) > 0;
		}
		
		return result;
    }

    public static bool CheckPurchase(string inString)
    {
        if (PlayerPrefs.GetInt("bought_" + inString, 0) == 1)
            return true;
        
		return false;
    }

    public static void forceConfirm()
    {
        Debug.Log("Force confirm");
        _purchase_pending_flag = true;
        _purchase_complete_flag = true;
        _purchase_failed_flag = string.Empty;
        Instance.ActiveDeveloperPayload = string.Empty;
    }

    /// <summary>
    /// Event Handler - Client purchased item, success.
    /// </summary>
    void OnPurchaseCompleted(GoogleIABReceipt Receipt)
    {
        if (Receipt.developerPayload == ActiveDeveloperPayload)
        {
            //Verify item exists in corrent client inventory
            CachedIABInventory CurItem = GetItemByProductID(Receipt.sku);
            if (CurItem != null)
            {
                _purchase_complete_flag = true;
                OnOwnedItemReported(Receipt.sku);
            }
            else
            {
                _purchase_failed_flag = "Purchase Error! You tried to purchase an invalid item! This item may have been removed, check if this app has updates avilable.";
            }
        }
        else
        {
            _purchase_failed_flag = "Purchase Error! Receipt payload did not match original sent with purchase! This error has been logged to us!";
        }
        ActiveDeveloperPayload = string.Empty;
    }

    /// <summary>
    /// Event Handler - Client purchased item, failed.
    /// </summary>
    void OnPurchaseFailed(string ProductID, string Error)
    {
        Debug.Log("Called?!");
        ActiveDeveloperPayload = string.Empty;
        _purchase_failed_flag = "Purchase Failed! " + Error;
    }

    /// <summary>
    /// Event Handler - Client cancelled purchase dialog.
    /// </summary>
    void OnPurchaseCancelled(string ProductID)
    {//e.g. Canceled + BackButton
        reUsePayloadOneTime = true;
        _purchase_failed_flag = "Purchase Failed! You cancelled the in-app purchase!";
    }

    /// <summary>
    /// Event Handler - Client attempted to purchase an item that was owned, but wasn't reported.
    /// </summary>
    void OnItemAlreadyOwned(string ProductID)
    {
        if (ActiveDeveloperPayload != string.Empty)
        {
            OnOwnedItemReported(ProductID);
            _purchase_complete_flag = true;
        }
        else
        {
            ActiveDeveloperPayload = string.Empty;
            _purchase_failed_flag = "Purchase Error! You already own this item. Please restart the app if you continue to encounter issues!";
        }
    }
    
    /// <summary>
    /// Event Handler - The Google Market refused a payment transaction :(
    /// </summary>
    void OnPurchaseCancelledByGoogle(string ProductID)
    {
        ActiveDeveloperPayload = string.Empty;
        _purchase_failed_flag = "Purchase Failed! Purchase refused by Google! This may be due to credit card validation failure, please try again.";
    }

    /// <summary>
    /// Event Handler - Client consumed item without error.
    /// </summary>
    void OnItemConsumed(string ProductID)
    {
    }

    /// <summary>
    /// Event Handler - Client consumed an item but errored :(
    /// </summary>
    void OnItemFailedToConsume(string ProductID)
    {
        _purchase_failed_flag = "Purchase Error! Something went wrong and we couldn't complete the purchase! This error has been logged to us!";
    }
    
    /// <summary>
    /// Event Handler - Server Reciept Posted 0 OK 1 Fail.
    /// </summary>
    void OnReceiptPosted(string ResponseCode)
    {
        DebugLog("Receipt posted! Server said: " + ResponseCode);
    }
    
    /// <summary>
    /// Event Handler - [Not OK Pass Verify] -> [OK No Cache]
    /// </summary>
    void OnFailedToPostReceipt(string Error)
    {
        ActiveDeveloperPayload = string.Empty;
        _purchase_failed_flag = "Purchase Error! Failed to send validation receipt to our server!";
    }
    //Event Handlers END//
}
