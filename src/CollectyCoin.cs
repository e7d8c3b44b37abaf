/*
 * Places a group's collectible at this position, either as a pooled package or as a spawned zombie
 * that carries it, and keeps collected counts per group. Each coin's collected state is stored in
 * PlayerPrefs under a key built from myName. When a player vehicle enters the trigger,
 * OnTriggerEnter stores the coin, raises the group count through addCoin, respawns the package or
 * knocks out the zombie and flashes collected against total. Totals come from scanning every
 * CollectyCoin and MissionHandler in the scene into static fields. Collected counts are rescanned
 * only while cacheDirty is set, and they are mirrored into highest_nos_cache keys.
 */
using UnityEngine;

public class CollectyCoin : MonoBehaviour
{
	[HideInInspector]
	public bool alreadyCollected;
	public string myName = "unset";
	public GameObject subObject;
	public int myGroup;
	public bool spawnZombie;

	/// <summary>
	/// Called before the coin's own key is written, so the count read excludes this coin and the +1
	/// adds it. dirtyCache makes the next read rescan.
	/// </summary>
	public static void addCoin(int inGroup = 0)
	{
		int numCollected = getNumCollectedCoins(inGroup);
		numCollected++;
		
		setHighestNosCache(inGroup, numCollected);
		
		GoogleAnalytics.Instance.LogEvent("Unlocks_Group" + inGroup, "Items Collected : " + numCollected, string.Empty,
		                                  0);
		
		dirtyCache();
	}

	/// <summary>
	/// Per-group totals: the plain fields include 4 per mission handler in group 0, while the ONLY
	/// fields count coins alone.
	/// </summary>
	static bool checkedAllCoins = false;
	static int _numCoinsCache = 0;
	static int _numCoinsCache1 = 0;
	static int _numCoinsCache2 = 0;
	static int _numCoinsCache3 = 0;
	static int _numCoinsCache4 = 0;
	static int _numCoinsONLYCache = 0;
	static int _numCoinsONLYCache1 = 0;
	static int _numCoinsONLYCache2 = 0;
	static int _numCoinsONLYCache3 = 0;
	static int _numCoinsONLYCache4 = 0;
	static int _numMissionsCache = 0;
	public static bool stopCheckingForCoins = false;

	public static void dirtyCache()
	{
		cacheDirty = true;
	}

	public static int numCompleteMissions
	{
		get
		{
			return(getNumCollectedCoins(6));
		}
	}

	public static int numMissions
	{
		get
		{
			return(getNumCoins(6, false));
		}
	}

	/// <summary>
	/// Scans the scene on the first call and again whenever the group-0 total is still zero. With
	/// 10 group-0 coins and 3 handlers, group 0 gives 22, or 10 with coinsOnly. Group 6 gives the
	/// handler count in both modes.
	/// </summary>
	public static int getNumCoins(int inGroup = 0, bool coinsOnly = false)
	{
		if(stopCheckingForCoins)
		{
			return(1);
		}

		if(!checkedAllCoins || _numCoinsCache == 0)
		{
			checkedAllCoins = true;

			_numCoinsCache = 0;
			_numCoinsCache1 = 0;
			_numCoinsCache2 = 0;
			_numCoinsCache3 = 0;
			_numCoinsCache4 = 0;
			_numMissionsCache = 0;
			
			_numCoinsONLYCache = 0;
			_numCoinsONLYCache1 = 0;
			_numCoinsONLYCache2 = 0;
			_numCoinsONLYCache3 = 0;
			_numCoinsONLYCache4 = 0;
			
			CollectyCoin[] allCoins = FindObjectsOfType(typeof(CollectyCoin)) as CollectyCoin[];
			
			foreach(CollectyCoin c in allCoins)
			{
				switch(c.myGroup)
				{
					case 1: _numCoinsCache1++; _numCoinsONLYCache1++; break;
					case 2: _numCoinsCache2++; _numCoinsONLYCache2++; break;
					case 3: _numCoinsCache3++; _numCoinsONLYCache3++; break;
					case 4: _numCoinsCache4++; _numCoinsONLYCache4++; break;
					default: _numCoinsCache++; _numCoinsONLYCache++; break;					
				}
			}
			// Once set, every later call returns 1 for any group; nothing in this class clears it.
			if(allCoins.Length == 0)
			{
				Debug.LogError("Stopping coin check...(coins)");
				stopCheckingForCoins = true;
			}

			MissionHandler[] allMissions = FindObjectsOfType(typeof(MissionHandler)) as MissionHandler[];
			
			_numCoinsCache += allMissions.Length * 4;
			_numMissionsCache = allMissions.Length;

			if(allMissions.Length == 0 && allCoins.Length == 0)
			{
				Debug.LogError("Stopping coin check...(handlers)");
				stopCheckingForCoins = true;
			}
		}

		int val = _numCoinsCache1;

		if(!coinsOnly)
		{
			switch(inGroup)
			{
				case 1: val = _numCoinsCache1; break;
				case 2: val = _numCoinsCache2; break;
				case 3: val = _numCoinsCache3; break;
				case 4: val = _numCoinsCache4; break;
				case 6: val = _numMissionsCache; break;
				default: val = _numCoinsCache; break;
			}
		}
		else
		{
			switch(inGroup)
			{
				case 1: val = _numCoinsONLYCache1; break;
				case 2: val = _numCoinsONLYCache2; break;
				case 3: val = _numCoinsONLYCache3; break;
				case 4: val = _numCoinsONLYCache4; break;
				case 6: val = _numMissionsCache; break;
				default: val = _numCoinsONLYCache; break;
			}
		}

		return(val);
	}
	
	public static bool cacheDirty = true;
	
	static int cachedVal = 0;
	static int cachedVal1 = 0;
	static int cachedVal2 = 0;
	static int cachedVal3 = 0;
	static int cachedVal4 = 0;
	static int cachedVal6 = 0;
	
	/// <summary>
	/// On a rescan, coins whose stored key is above 0 count toward their own group. Each handler's
	/// numStars adds to group 0, and handlers with 4 stars add to group 6. The results are
	/// persisted only when group 0 is above 0.
	/// </summary>
	public static int getNumCollectedCoins(int inGroup = 0)
	{
		if(cacheDirty)
		{
			cachedVal = 0;
			cachedVal1 = 0;
			cachedVal2 = 0;
			cachedVal3 = 0;
			cachedVal4 = 0;
			cachedVal6 = 0;

			CollectyCoin[] allCoins = FindObjectsOfType(typeof(CollectyCoin)) as CollectyCoin[];
			
			foreach(CollectyCoin c in allCoins)
			{
				if(PlayerPrefs.GetInt("collected_coin_release_" + c.myName, 0) > 0)
				{
					switch(c.myGroup)
					{
						default: cachedVal += 1; break;
						case 1: cachedVal1 += 1; break;
						case 2: cachedVal2 += 1; break;
						case 3: cachedVal3 += 1; break;
						case 4: cachedVal4 += 1; break;
					}
				}
			}
			
			MissionHandler[] allMissions = FindObjectsOfType(typeof(MissionHandler)) as MissionHandler[];
			
			foreach(MissionHandler c in allMissions)
			{
				c.getMarkerSprite();
				cachedVal += c.numStars;

				if(c.numStars == 4)
					cachedVal6 += 1;
			}
			
			if(cachedVal > 0)
			{
				setHighestNosCache(0, cachedVal);
				setHighestNosCache(1, cachedVal1);
				setHighestNosCache(2, cachedVal2);
				setHighestNosCache(3, cachedVal3);
				setHighestNosCache(4, cachedVal4);
				setHighestNosCache(6, cachedVal6);
			}
			
			cacheDirty = false;
		}
		
		// When group 0 is still zero, all six counts are reloaded from the persisted cache, so the
		// last stored values are reported.
		if(cachedVal == 0)
		{
			getHighestNosCache(0);
		}
		
		int val = cachedVal1;
		switch(inGroup)
		{
			case 1: val = cachedVal1; break;
			case 2: val = cachedVal2; break;
			case 3: val = cachedVal3; break;
			case 4: val = cachedVal4; break;
			case 6: val = cachedVal6; break;
			default: val = cachedVal; break;
		}

		return(val);
	}

	/// <summary>
	/// Loads all six cached counts into the static fields; the caller above ignores the returned
	/// value.
	/// </summary>
	static int getHighestNosCache(int inGroup)
	{
		cachedVal = PlayerPrefs.GetInt("highest_nos_cache", 0);
		cachedVal1 = PlayerPrefs.GetInt("highest_nos_cache1", 0);
		cachedVal2 = PlayerPrefs.GetInt("highest_nos_cache2", 0);
		cachedVal3 = PlayerPrefs.GetInt("highest_nos_cache3", 0);
		cachedVal4 = PlayerPrefs.GetInt("highest_nos_cache4", 0);
		cachedVal6 = PlayerPrefs.GetInt("highest_nos_cache6", 0);
		
		int val = cachedVal1;
		switch(inGroup)
		{
			case 1: val = cachedVal1; break;
			case 2: val = cachedVal2; break;
			case 3: val = cachedVal3; break;
			case 4: val = cachedVal4; break;
			case 6: val = cachedVal6; break;
			default: val = cachedVal; break;
		}

		return(val);
		
	}

	/// <summary>
	/// Any group other than 1 to 4 or 6 writes the group-0 key. The value is saved immediately.
	/// </summary>
	public static void setHighestNosCache(int inGroup, int inVal)
	{
		
		switch(inGroup)
		{
			case 1: PlayerPrefs.SetInt("highest_nos_cache1", inVal); break;
			case 2: PlayerPrefs.SetInt("highest_nos_cache2", inVal); break;
			case 3: PlayerPrefs.SetInt("highest_nos_cache3", inVal); break;
			case 4: PlayerPrefs.SetInt("highest_nos_cache4", inVal); break;
			case 6: PlayerPrefs.SetInt("highest_nos_cache6", inVal); break;
			default: PlayerPrefs.SetInt("highest_nos_cache", inVal); break;
		}
		
		Debug.Log("SHNC");
		PlayerPrefs.Save();
	}

	// Use this for initialization
	void Start ()
	{
		// Builds the package or zombie at start only while Screen_Manager.currentlyStunt is set.
		if(Screen_Manager.currentlyStunt)
		{
			despawnRespawn();
		}
	}

	public static Transform _nosParent;
	/// <summary>
	/// Created on first use, and again if the object has been destroyed, since Unity objects
	/// compare equal to null after destruction.
	/// </summary>
	public static Transform nosParent
	{
		get
		{
			if(_nosParent == null)
			{
				GameObject j = new GameObject("!_NOSParent");
				_nosParent = j.transform;
				_nosParent.localPosition = Vector3.zero;
				_nosParent.localRotation = Quaternion.identity;
			}
			
			return _nosParent;
		}
	}

	/// <summary>
	/// Rereads the stored collected flag and returns any previous object to the pool. With
	/// spawnZombie, the "_new" package is spawned either way, this coin's collider and script are
	/// turned off, and a CZombie on it is linked back, then knocked out without animation if
	/// already collected. Otherwise the "_collected" or "_new" package is chosen by the flag.
	/// </summary>
	public void despawnRespawn()
	{
		alreadyCollected = PlayerPrefs.GetInt("collected_coin_release_" + myName, 0) > 0;

		if(subObject != null)
		{
			PoolManager.unMake(subObject);
		}

		if(spawnZombie)
		{
			if(!alreadyCollected)
			{
				subObject = PoolManager.make("package_" + myGroup + "_new");
				subObject.transform.parent = nosParent;
				subObject.transform.position = this.transform.position + Vector3.up;
			}
			else
			{
				if(GetComponent<Collider>() != null)
					GetComponent<Collider>().enabled = false;
				subObject = PoolManager.make("package_" + myGroup + "_new");
				subObject.transform.parent = nosParent;
				subObject.transform.position = this.transform.position + Vector3.up;
			}

			Destroy(GetComponent<Collider>());
			this.enabled = false;

			myZombie = subObject.GetComponent<CZombie>();
			if(myZombie != null)
			{
				myZombie.myGroup = this.myGroup;
				myZombie.name = "Zombie_Group_" + this.myGroup + "_woo!";
				myZombie.triggerObject = this;
				
				if(alreadyCollected)
				{
					myZombie.setKnockout(false);
				}
			}
		}

		if(!spawnZombie)
		{
			subObject = PoolManager.make("package_" + myGroup + (alreadyCollected ? "_collected" : "_new"));
			subObject.transform.parent = nosParent;
			subObject.transform.position = this.transform.position + Vector3.up;
			subObject.transform.localEulerAngles = Vector3.zero;
		}
	}

	private CZombie myZombie;

	/// <summary>
	/// Indexed by myGroup when flashing counts, for groups 0 to 4.
	/// </summary>
	public static string[] typeNames = new string[]{"Packages", "Blue Packages", "Red Packages", "Green Packages", "Black Stars"};

	private static bool updatedNames = false;
	/// <summary>
	/// Passes entries 1 to 4 through TT once; the static flag keeps later calls from wrapping them
	/// again.
	/// </summary>
	public static void updateNames()
	{	
		if(!updatedNames)
		{
			updatedNames = true;
			typeNames[1] = TT.realBlue(typeNames[1]);
			typeNames[2] = TT.red(typeNames[2]);
			typeNames[3] = TT.green(typeNames[3]);
			typeNames[4] = TT.white(typeNames[4]);
		}
	}

	/// <summary>
	/// Ignored during a mission and for colliders with no Motorcycle_Controller parent. A collected
	/// group-0 coin returns silently, while a collected coin of another group still flashes its
	/// count.
	/// </summary>
	public void OnTriggerEnter(Collider coll)
	{
		if(MissionManager.currentMission != null)
			return;

		if(Motorcycle_Controller.getMCFromParent(coll.transform) != null)
		{
			updateNames();

			bool wasAlreadyCollected = alreadyCollected;

			if(alreadyCollected && this.myGroup == 0)
			{
				return;
			}
			
			if(Motorcycle_Controller.playerCar != null)
			{
				alreadyCollected = true;

				Debug.Log("CC_Trig");
				
				if(!wasAlreadyCollected)
				{
					addCoin(myGroup);
					
					PlayerPrefs.SetInt("collected_coin_release_" + myName, 1);
				
					PlayerPrefs.Save();
					
					Puff.makeManyPuffs(transform.position, false);

					Instructor.forceCheck();
					
					// A carried coin shows puffs at the zombie and knocks it out after the flash;
					// a plain coin respawns, which picks the "_collected" package.
					if(myZombie != null)
					{
						Puff.makeManyPuffs(myZombie.transform.position + Vector3.up*0.5f, true);
					}
					else
					{
						despawnRespawn();
					}
				}
				
				Instructor.flash(" ", false);
				
				Instructor.flash(" " + typeNames[myGroup] + ":", false);
				
				// addCoin marked the cache dirty, so this read rescans with this coin's key
				// already set.
				Instructor.flash("  " + TT.blue("" + getNumCollectedCoins(myGroup))
				                 + TT.white(" of ") 
				                 + TT.blue("" + getNumCoins(myGroup, true)), false);
				
				if(!wasAlreadyCollected && myZombie != null)
				{
					myZombie.setKnockout(true);
				}
			}
		}
	}
}
