/*
 * Base for world objects, with static player-position and zombie-list state shared by all
 * instances. Start can destroy the object in mission mode, marks certain subclasses as zombies,
 * registers it with CObjectManager and caches its transform, start pose and components.
 * Afterwards, Tick runs per-update behaviour and showMesh turns the object on or off. showMesh
 * toggles the renderer, keeps activeZombieList in step for zombies and calls stateChanged, which
 * activates or deactivates the whole game object. Subclasses detect the player's vehicle through
 * CarFromCollider and gate effects with s_isNearPlayer.
 */
using UnityEngine;
using System.Collections.Generic;

// override this and create new objects for rigidbody-driven objects

public class CObject : MonoBehaviour
{

	/// <summary>
	/// Zombie objects currently shown; destroyed entries can stay here until activeZombieCount
	/// prunes them.
	/// </summary>
	public static List<CObject> activeZombieList = new List<CObject>();
	public static float lastPlayerX = 0;
	public static float lastPlayerZ = 0;
	/// <summary>
	/// Reference point that s_isNearPlayer measures from.
	/// </summary>
	public static Vector3 lastPlayerVec = Vector3.zero;

	public static float myLastX = 0;
	public static float myLastZ = 0;
	public float reservedTime = 0;

	static public float _dvNearDistance = 68f;
	/// <summary>
	/// A squared distance, so the near-player radius is 40 units.
	/// </summary>
	static float _nearPlayerCutoff = 1600f;

	public enum PickupState
	{
		state_ready,
		state_regenerating,
		state_fan_spinning,
	}

	[HideInInspector]
	public Transform _thisTransform;
	[HideInInspector]
	public Rigidbody _body;

	public bool m_destroyInMissionMode = false;
	public bool m_isCollectable = false;
	public bool m_alwaysEnabled = false;
	public bool m_spins = false;
	public bool m_mustDestroyOnClear = false;
	float spinVal = 0;
	Renderer _renderer;
	Animation _animation;
	[HideInInspector]
	public bool isZombie = false;

	PickupState _state;

	protected Motorcycle_Controller _lastCar;

	bool checkedSMRenderer = false;
	public SkinnedMeshRenderer SMRenderer;
	bool gotSMRenderer = false;
	[HideInInspector]
	protected bool _currentlyEnabled = false;
	[HideInInspector]
	protected bool _previouslyEnabled = false;
	bool _nearPlayerCached = false;
	public int lastReservedBy = -1;
	[HideInInspector]
	public float m_hideTime = -1;
	[HideInInspector]
	public bool m_active = true;
	protected Vector3 _startPos = Vector3.zero;
	protected Vector3 _startRotation = Vector3.zero;
	public int myGridValue = -1;
	public int originalGridValue = -1;
	public float lowBoundX = -1, highBoundX = -1;
	public float lowBoundY = 1, highBoundY = 1;

	public virtual void RestoreMe()
	{
	}
	public  PickupState m_state
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
		}
	}


	public Vector3 getStartPosition()
	{
		return _startPos;
	}

	public virtual void ResetObject()
	{
		reservedTime = 0;
	}

	public virtual void PositionChanged()
	{
	}
	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so a destroyed mission-mode object
	/// still registers and caches its values below.
	/// </summary>
	public virtual  void Start()
	{

		if (m_destroyInMissionMode)
		{
			if (MissionManager.currentMission != null)
			{
				Destroy(gameObject);
			}
		}
		// For these subclasses showMesh also requires secondaryCheck and tracks them in
		// activeZombieList.
		if (this is CZombie)
		{
			isZombie = true;
		}
		if (this is CVehicle)
		{
			isZombie = true;
		}
		if (this is CStartPlayer)
		{
			isZombie = true;
		}
		if (this is CNetworkCoin)
		{
			isZombie = true;
		}
		if (this is CGroundBoost)
		{
			isZombie = true;
		}

		CObjectManager.registerObject(this);
		setInitialValues();

		// Rigidbody objects start asleep until something wakes them.
		if (_body != null)
		{
			_body.Sleep();
		}
	}

	public void setInitialValues()
	{
		_thisTransform = transform;
		_startPos = _thisTransform.position;
		_startRotation = _thisTransform.localEulerAngles;
		_state = m_state;
		_body = GetComponent<Rigidbody>();
		myLastX = _thisTransform.position.x;
		myLastZ = _thisTransform.position.z;
		_renderer = GetComponent<Renderer>();
		_animation = GetComponent<Animation>();
	}
	/// <summary>
	/// Walks up the parent chain until it reaches the player car's transform; any other vehicle or
	/// a parentless root gives null, so only the player car is recognised.
	/// </summary>
	public Motorcycle_Controller getCarParent(Transform inTransform)
	{
		if (inTransform == Motorcycle_Controller.playerCar.transform)
		{
			return inTransform.GetComponent<Motorcycle_Controller>();
		}
		else
		{
			if (inTransform.parent == null) return null;

			return getCarParent(inTransform.parent);
		}
	}

	protected virtual bool CarFromCollider(Collider inObj)
	{
		
		// Cleared first, so a failed match leaves _lastCar null rather than pointing to an earlier
		// car.
		_lastCar = null;
		// Only colliders named exactly "Collider" or "CollidersBox" count, and the search starts
		// at their parent.
		if (inObj.gameObject.name == "Collider" || inObj.gameObject.name == "CollidersBox")
		{
			if (inObj.transform.parent != null)
			{
				Motorcycle_Controller car = getCarParent(inObj.transform.parent);
				if (car != null)
				{
					_lastCar = car;
					return true;
				}
			}
		}

		return false;

	}


	public virtual  void Tick()
	{
		if (m_spins)
		{
			spinVal += Time.deltaTime;
			// Bobs up to 0.25 units above the start height, repeating about every 1.5 seconds (pi
			// / 2.1), and swings up to 50 degrees each way about the vertical axis.
			_thisTransform.localPosition = _startPos + new Vector3(0, Mathf.Abs(Mathf.Sin(spinVal * 2.1f)) * 0.25f, 0);
			_thisTransform.localEulerAngles = _startRotation + new Vector3(0, Mathf.Sin(spinVal * 2.4486f) * 50f, 0);
		}
	}

	public bool currentlyEnabled
	{
		get
		{
			return _currentlyEnabled || m_alwaysEnabled;
		}
	}


	/// <summary>
	/// Replaces the list only when it is null or non-empty, so an existing empty list is kept.
	/// </summary>
	public static void resetZombieList()
	{
		if (activeZombieList == null || activeZombieList.Count > 0)
		{
			activeZombieList = new List<CObject>();
		}
	}
	public static int activeZombieCount {
		get {
			// Walks backwards so RemoveAt does not shift entries still to be checked; Unity's null
			// test also catches destroyed objects.
			for (int i = activeZombieList.Count - 1; i > -1; i--)
			{
				if (activeZombieList[i] == null)
				{
					activeZombieList.RemoveAt(i);
				}
			}
			return activeZombieList.Count;
		}
	}
	protected virtual  bool secondaryCheck()
	{
		return true;
	}
	bool first_mesh_call = true;
	public virtual bool showMesh(bool inVal, bool doDebug = false)
	{
		_previouslyEnabled = _currentlyEnabled;
		bool wasEnabled = _currentlyEnabled;
		if (isZombie)
		{
			// m_alwaysEnabled overrides everything; otherwise a zombie needs both the request and
			// secondaryCheck, e.g. a network coin asked to show during a mission stays hidden.
			_currentlyEnabled = m_alwaysEnabled  || (inVal && secondaryCheck());
		}
		else
		{
			_currentlyEnabled = m_alwaysEnabled || inVal;
		}
		if (_renderer != null)
		{
			if (_renderer.enabled != currentlyEnabled)
			{
				_renderer.enabled = _currentlyEnabled;
			}
		}
		// The first call always runs this block, so the active flag and the zombie list are synced
		// once even when nothing changed.
		if (wasEnabled != _currentlyEnabled || first_mesh_call)
		{
			first_mesh_call = false;
			if (isZombie)
			{
				if (_currentlyEnabled)
				{
					if (!activeZombieList.Contains(this))
					{
						activeZombieList.Add(this);
					}
				}
				else
				{
					if (activeZombieList.Contains(this))
					{
						activeZombieList.Remove(this);
					}
				}
			}
			stateChanged(_currentlyEnabled);
		}
		return _currentlyEnabled;
	}

	public virtual void stateChanged(bool currVal)
	{
		// A deactivated object also gets no trigger callbacks until it is shown again.
		gameObject.SetActive(currVal);
	}


	public static bool goodToGo {
		get {
			// True only while a game manager exists, the player is in game and a player car is
			// set.
			return GameManager.Instance != null && GameManager.playerInGame && Motorcycle_Controller.playerCar != null;

		}

	}

	public bool nearPlayerCached {
		get {
			return _nearPlayerCached;
		}
	}

	public static bool s_isNearPlayer(Transform inTransform)
	{
		if (inTransform != null)
		{
			if (goodToGo)
			{
				
				// Uses the full 3D squared distance against 1600; an object at (30, 0, 30) from
				// the player gives 1800 and is not near.
				if ((inTransform.position - lastPlayerVec).sqrMagnitude < _nearPlayerCutoff)
				{
					return true;
				}
			}
		}
		return false;
	}
}
