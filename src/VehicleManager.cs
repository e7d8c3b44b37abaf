/*
 * Holds the vehicle lists and prefabs of the last awakened instance, reachable through self, and
 * serves static queries about them. Unlock checks compare a progress value, read per unlock type,
 * with each vehicle's myUnlockValue, and vehicleUnlockString builds the matching progress text.
 * The chosen vehicle index lives in PlayerPrefs, and spawnAndEnableCar makes active copies of
 * vehicle objects. Index-based queries give false or a fixed message before an instance has
 * awakened.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleManager : MonoBehaviour
{
    public static VehicleManager self = null;

    public List<Motorcycle_Controller> availableVehicles = new List<Motorcycle_Controller>();
    public List<Motorcycle_Controller> opponentVehicles = new List<Motorcycle_Controller>();


    public GameObject CarHudPrefab;
    public GameObject WheelTrailPrefab;
    public GameObject BoostTrailPrefab;
    public GameObject WindTrailPrefab;
    public GameObject marker4Prefab;
    public GameObject marker5Prefab;

    
    static bool queryWarning = false;

    void Awake()
    {
        self = this;
    }

    /// <summary>
    /// Spawns a copy of the vehicle at the saved selection index.
    /// </summary>
    public static void testSpawn()
    {
        spawnAndEnableCar(self.availableVehicles[selectedVehicle], false);
    }

    public static bool isVehicleUnlocked(int inCar)
    {
        if (self == null)
        {
            return false;
        }

        // An index past the list end counts as unlocked and logs one error per run, since
        // queryWarning is never reset.
        if (inCar >= self.availableVehicles.Count)
        {
            if (!queryWarning)
            {
                queryWarning = true;
                Debug.LogError("Querying Vehicle with out of bounds ID");
            }

            return true;
        }

        // Valid indexes fall through to the controller overload with current progress.
        return isVehicleUnlocked(self.availableVehicles[inCar]);
    }
    
    /// <summary>
    /// Judges the vehicle against the supplied value instead of current progress.
    /// </summary>
    public static bool isVehicleUnlocked(int inCar, int inVal)
    {
        if (self == null)
        {
            return false;
        }
        
        return isVehicleUnlocked(self.availableVehicles[inCar], inVal);
    }

    public static bool isVehicleUnlocked(Motorcycle_Controller inController, int inVal = -1)
    {
        int val = inVal;

        if (inController == null)
        {
            return false;
        }

        // -1 means read current progress; a supplied value skips the FREE shortcut and is compared
        // directly.
        if (val == -1)
        {
            if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.FREE)
            {
                return true;
            }
            if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.DISTANCE)
            {
                // Distance is truncated: with myUnlockValue 5000, 4999.9 gives 4999 and stays
                // locked.
                val = (int)(Instructor.distanceDriven);
            }
            else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.NOS)
            {
                // Coin indices: NOS 0, NOSBLUE 1, NOSRED 2, NOSGREEN 3, NOSBLACK 4.
                val = CollectyCoin.getNumCollectedCoins(0);
            }
            else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.NOSBLUE)
            {
                val = CollectyCoin.getNumCollectedCoins(1);
            }
            else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.NOSGREEN)
            {
                val = CollectyCoin.getNumCollectedCoins(3);
            }
            else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.NOSRED)
            {
                val = CollectyCoin.getNumCollectedCoins(2);
            }
            else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.NOSBLACK)
            {
                val = CollectyCoin.getNumCollectedCoins(4);
            }
            else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.STARS)
            {
                val = LevelManager.refreshRaceStars();
            }
        }

        // An unlock type not handled above leaves val at -1, unlocking only when myUnlockValue is
        // -1 or less.
        bool isUnlocked = (val >= inController.myUnlockValue);

        return isUnlocked;
    }
    
    public static string vehicleUnlockString(int inCar)
    {
        if (self == null)
        {
            return "Vehicle Manager Not Loaded";
        }

        return vehicleUnlockString(self.availableVehicles[inCar]);
    }
    
    public static string vehicleUnlockString(Motorcycle_Controller inController)
    {
        if (inController == null)
        {
            return "Vehicle identification error.";
        }

        int val = inController.myUnlockValue;

        if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.FREE)
        {
            return "This one's a freebie!";
        }
        else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.DISTANCE)
        {
            // Both distances are shown divided by 1000 as km; the target uses integer division, so
            // 5500 shows as 5.
            float driveVal = Instructor.distanceDriven/1000;
            string blueInt = TT.blue("" + (val/1000));
            // The '#.##' format drops a leading zero and empty decimals: 2340 shows as 2.34, 500
            // as .5 and 0 as an empty string.
            string blueFloat = TT.blue("" + driveVal.ToString("#.##"));

            return "Drive " + blueInt + "km to unlock! (" + blueFloat + "/" +  blueInt + ")"  ;
        }
        else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.NOS)
        {
            // Package branches show the goal and the current count of the matching coin index, as
            // in isVehicleUnlocked.
            string blueInt = TT.blue("" + val);
            string blueFloat = TT.blue("" + CollectyCoin.getNumCollectedCoins(0));
            return "Collect " + blueInt + TT.yellow(" ") + "packages to unlock. (" + blueFloat + "/" + blueInt + ")";
        }
        else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.NOSBLUE)
        {
            string blueInt = TT.blue("" + val);
            string blueFloat = TT.blue("" + CollectyCoin.getNumCollectedCoins(1));
            return "Collect " + blueInt + TT.realBlue(" blue ") + "packages to unlock. (" + blueFloat + "/" + blueInt + ")";
        }
        else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.NOSGREEN)
        {
            string blueInt = TT.blue("" + val);
            string blueFloat = TT.blue("" + CollectyCoin.getNumCollectedCoins(3));
            return "Collect " + blueInt + TT.green(" green ") + "packages to unlock. (" + blueFloat + "/" + blueInt + ")";
        }
        else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.NOSRED)
        {
            string blueInt = TT.blue("" + val);
            string blueFloat = TT.blue("" + CollectyCoin.getNumCollectedCoins(2));
            return "Collect " + blueInt + TT.red(" red ") + "packages to unlock. (" + blueFloat + "/" + blueInt + ")";
        }
        else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.NOSBLACK)
        {
            string blueInt = TT.blue("" + val);
            string blueFloat = TT.blue("" + CollectyCoin.getNumCollectedCoins(4));
            return "Collect " + blueInt + TT.black(" BLACK ") + "packages to unlock. (" + blueFloat + "/" + blueInt + ")";
        }
        else if (inController.myUnlockType == Motorcycle_Controller.UNLOCKTYPE.STARS)
        {
            string blueInt = TT.blue("" + val);
            string blueFloat = TT.blue("" + LevelManager.refreshRaceStars());

            // Only a target of exactly one star uses the singular word.
            if (val == 1)
            {
                return "Earn " + blueInt + TT.yellow(" star") + ":star: to unlock. (" + blueFloat + "/" + blueInt + ")"; 
            }
            else
            {
                return "Earn " + blueInt + TT.yellow(" stars") + ":star: to unlock. (" + blueFloat + "/" + blueInt + ")"; 
            }
        }
        else
        {
            // Reached for any unlock type with no text branch.
            return "No such vehicle";
        }
    }

	/// <summary>
	/// Each read goes to PlayerPrefs under cached_vehicle_id, defaulting to 0; each write updates
	/// RaceManager when it is initialised and saves at once.
	/// </summary>
	public static int selectedVehicle 
	{
        get 
		{
            return PlayerPrefs.GetInt("cached_vehicle_id", 0);
        }

        set
		{
			if (RaceManager.initialised)
			{
				RaceManager.setPlayerCharacter(value);
			}

            PlayerPrefs.SetInt("cached_vehicle_id", value);
            
            Debug.Log("selvehicle");
            
            PlayerPrefs.Save();
		}
	}
	
	
	
	/// <summary>
	/// The instance made by the most recent spawnAndEnableCar call.
	/// </summary>
	public static GameObject lastCar;
	public static GameObject spawnAndEnableCar(Motorcycle_Controller mo, bool doEnable=false)
	{
		return spawnAndEnableCar(mo.gameObject, doEnable);
	}
	
	// Get a new, activated (duh) version of a vehicle that has spawned hidey!
	public static GameObject spawnAndEnableCar(GameObject go, bool doEnable=false)
	{
		// Spawn it!
		GameObject spawnCar = Instantiate(go);
		// The source object is not changed; a copy of an inactive object starts inactive, which
		// SetActive below overrides.
		lastCar = spawnCar;
		
		// Any ObjectHide on the copy is disabled and then destroyed at once, so it is gone before
		// the copy is activated.
		ObjectHide hider = spawnCar.GetComponent<ObjectHide>();
		
		if (hider != null)
		{
			hider.enabled = false;
		}
		
		if (hider != null)
		{
			DestroyImmediate(hider);
		}
		
		spawnCar.SetActive(true);
		
		return spawnCar;
	}
}
