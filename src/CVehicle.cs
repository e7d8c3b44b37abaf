/*
 * Runs a traffic vehicle that picks a body mesh and keeps its grid cell current as it drives. Each
 * check decides whether it runs at high detail, at low detail, or not at all. secondaryCheck sets
 * subStateVisible (high versus low detail) and returnVal from distance, camera facing and road
 * state. stateChanged shuts everything off when hidden and raises updateFromSwitch when shown.
 * Tick then enables the matching script and object sets whenever the detail level or the switch
 * changes. ResetObject returns the vehicle to its start pose and re-files it through checkGrid.
 */
using UnityEngine;

public class CVehicle : CObject
{

	public bool isChaseBike;
	// is this object part of the mission?
	public bool parked;

	public Behaviour[] allQualityScripts;
	public Behaviour[] lowQualityScripts;
	public Behaviour[] highQualityScripts;

	public GameObject[] lowQualityObjects;
	public GameObject[] highQualityObjects;

	public MeshFilter[] hiMeshFilters;
	public MeshFilter[] loMeshFilters;

	public Mesh[] hiSharedMeshes;
	public Mesh[] loSharedMeshes;

	public MeshCollider meshCollider;

	private UnityEngine.AI.NavMeshAgent navAgent;

	public float _maxDistance = 1600;
	
	public float _minDistance = 1.96f;
	
	public float _maxStep = 0.2f;



	private AIHandler myHandler;

	private CarScaler myScaler;

	private int meshID = 0;

	private EVP.VehicleController myCC;
	private BikeControl myBC;
	
	private Motorcycle_Controller myController;
	
	public bool subStateVisible;

	public bool lastStubStateVisible;

	public int forceMeshID = -1;


	/// <summary>
	/// The handler recovers first and the start pose is set afterwards; velocities are zeroed again
	/// after the move. checkGrid then moves the vehicle back to its start cell if needed.
	/// </summary>
	public override void ResetObject()
	{
		base.ResetObject();

		beenOnRoad = false;

		if(_body && !_body.isKinematic)
		{
			_body.angularVelocity = Vector3.zero;
			_body.velocity = Vector3.zero;
		}


		myHandler.RecoverVehicle(true, false, new Vector3());

		_thisTransform.position = _startPos;

		_thisTransform.localEulerAngles = _startRotation;

		if(_body != null)
		{
			_body.velocity = Vector3.zero;
			_body.angularVelocity = Vector3.zero;
		}
		checkGrid();
	}


	/// <summary>
	/// Squared distances of 120, 50 and 10 units, compared against squared player distance.
	/// </summary>
	private float thresh_far = 120*120;
	private float thresh_mid = 50*50;
	private float thresh_close = 10*10;


	public override void Start ()
	{
		base.Start();

		navAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();

		myHandler = GetComponent<AIHandler>();

		myScaler = GetComponent<CarScaler>();

		myCC = GetComponent<EVP.VehicleController>();

		myBC = GetComponent<BikeControl>();

		myController = GetComponent<Motorcycle_Controller>();

		if(!m_alwaysEnabled)
			gameObject.SetActive(false);

		if(isChaseBike)
		{
		}
		else
		{
			// The integer Random.Range excludes its maximum. The last mesh is skipped unless
			// forced, so with 4 meshes index 3 becomes 2, making 2 twice as likely. The low mesh
			// array must be at least that long.
			meshID = Random.Range(0, hiSharedMeshes.Length);


			if(forceMeshID >= 0)
			{
				meshID = forceMeshID;
			}
			else
			if(hiSharedMeshes.Length > 1 && meshID == hiSharedMeshes.Length-1) // DONT EVER PICK THE BODY!
			{
				meshID--;
			}

			foreach(MeshFilter mf in loMeshFilters)
			{
				mf.sharedMesh = loSharedMeshes[meshID];
			}

			foreach(MeshFilter mf in hiMeshFilters)
			{
				mf.sharedMesh = hiSharedMeshes[meshID];
			}

			if(meshCollider != null)
			{
				meshCollider.sharedMesh = hiSharedMeshes[meshID];
			}
		}
	}

	protected override bool secondaryCheck()
	{
		if(CObjectManager.debugEverything)
		{
			return true;
		}

		// Chase bikes always run at high detail.
		if(isChaseBike)
		{
			gotState = true;
			subStateVisible = true;
			returnVal = true;
			return true;
		}

		gotState = false;
		subStateVisible = false;
		returnVal = false;



		if(_thisTransform == null)
			return true;

		{
			bool fallDownFog = false;
			if(_thisTransform.position.y < -40)
				fallDownFog = true;
		}

		float distSqr = new Vector2(CObject.lastPlayerX - _thisTransform.position.x, CObject.lastPlayerZ - _thisTransform.position.z).sqrMagnitude;


		// Within 10 units, an enabled vehicle stays on at high detail, but a disabled one is not
		// switched on right beside the player.
		if(!gotState)
		if(distSqr < thresh_close)
		{
			if(currentlyEnabled)
			{
				subStateVisible = true;
				returnVal = true;
				gotState = true;
			}
			else
			{
				subStateVisible = true;
				returnVal = false;
				gotState = true;
			}
		}

		if(!gotState)
		if(distSqr > thresh_far)
		{
			if(!CObjectManager.debugEverything)
			{
				subStateVisible = false;
				returnVal = false;
				gotState = true;
			}
		}

		if(!gotState)
		if(!CObjectManager.debugEverything)
		{
			float dott = Vector3.Dot(CamEffects.currentCamera.transform.forward, (_thisTransform.position - CamEffects.currentCamera.transform.position).normalized);
			
			// A dot product below 0.24 means the vehicle is more than about 76° off the camera's
			// forward direction, so it is switched off.
			if(dott < 0.24f)
			{
				returnVal = false;
				gotState = true;
				subStateVisible = false;
			}
		}

		if(!gotState)
		if(distSqr < thresh_mid)
		{
			if(currentlyEnabled)
			{
				subStateVisible = true;
				returnVal = true;
				gotState = true;
			}
			else
			{
				subStateVisible = false;
				returnVal = false;
				gotState = true;
			}
		}
		

		// Cars between 50 and 120 units that are in view run at low detail.
		if(!gotState)
		{
			subStateVisible = false;
			gotState = true;
			returnVal = true;
		}

		if(returnVal)
		if(!currentlyEnabled)
		{
			// A car that is being switched on while upside down is flipped upright.
			if(transform.up.y < -0.1f)
			{
				transform.up *= -1;
				_body.angularVelocity = Vector3.zero;
			}
			
		}

		// Once a car has been on the road, a disabled car that is now off the road stays off.
		if(returnVal)
		if(beenOnRoad)
		if(!currentlyEnabled)
		if(myCC != null)
		if(!myController.isOnRoad)
		{
			subStateVisible = false;
			gotState = true;
			returnVal = false;
		}

		if(returnVal)
		if(!beenOnRoad)
		if(myCC != null)
		if(myController.isOnRoad)
		{
			beenOnRoad = true;
		}

		return returnVal;
	}

	public bool updateFromSwitch;

	// enabled or not
	public override void stateChanged(bool currVal)
	{
		if(gameObject.activeSelf != currVal)
		{
			gameObject.SetActive(currVal);
		}

		// Hiding turns off every quality set directly; showing defers the choice to the next Tick
		// through updateFromSwitch.
		if(!currVal)
		{
			foreach(Behaviour b in allQualityScripts)
			{
				b.enabled  = false;
			}
			foreach(Behaviour b in highQualityScripts)
			{
				b.enabled  = false;
			}
			foreach(Behaviour b in lowQualityScripts)
			{
				b.enabled  = false;
			}

			foreach(GameObject g in highQualityObjects)
			{
				g.SetActive(false);
			}
			foreach(GameObject g in lowQualityObjects)
			{
				g.SetActive(false);
			}
		}
		else
		{
			updateFromSwitch = true;
		}


		if(currVal)
		{
			// Each show restarts the AI update with the init reason and schedules a low-detail
			// rescale.
			myHandler.updateReason = AIHandler.reasonType.init;
			doHandleStateChange = true;
		}
	}

	
	private bool gotState;
	private bool returnVal;

	private bool beenOnRoad;

	private bool doHandleStateChange;




	public override void PositionChanged()
	{
		base.PositionChanged();

		// Only cars already moved away from their first cell re-check their grid here; the Tick
		// also calls checkGrid.
		if(this.myGridValue != this.originalGridValue)
		{
			checkGrid();
		}
	}

	private void checkGrid()
	{
		if(m_alwaysEnabled)
		{
			return;
		}

		int prevGrid = myGridValue;
		int newGrid = GridCulling.getGridForPosition(_thisTransform.position.x, _thisTransform.position.z);

		if(newGrid != prevGrid)
		{
			CObjectManager.moveObject(this, newGrid);
		}
	}

	private bool LCA = false;

	public override void Tick()
	{
		base.Tick();

		checkGrid();

		if(myHandler != null)
			myHandler.parked = this.parked;


		// The quality sets are rewritten only when the detail level changes or the car was just
		// switched on.
		if(currentlyEnabled)
		{
			if(lastStubStateVisible != subStateVisible || updateFromSwitch)
			{
				foreach(Behaviour b in allQualityScripts)
				{
					b.enabled  = currentlyEnabled;
				}
				
				foreach(Behaviour b in highQualityScripts)
				{
					b.enabled  = subStateVisible && currentlyEnabled;
				}
				
				foreach(Behaviour b in lowQualityScripts)
				{
					b.enabled  = !subStateVisible && currentlyEnabled;
				}
				
				foreach(GameObject g in highQualityObjects)
				{
					g.SetActive(subStateVisible && currentlyEnabled);
				}
				
				foreach(GameObject g in lowQualityObjects)
				{
					g.SetActive(!subStateVisible && currentlyEnabled);
				}
			}


			// The low-detail objects are scaled once, right after switching on, if the car starts
			// at low detail.
			if(doHandleStateChange && !subStateVisible && myScaler != null)
			{
				myScaler.scaleObjects(lowQualityObjects);

			}

			doHandleStateChange = false;

			lastStubStateVisible = subStateVisible;

			// The nav agent is stopped from moving or rotating the transform.
			navAgent.updatePosition = false;
			navAgent.updateRotation = false;
		}
		else
		{
		}

		updateFromSwitch = false;
	}

	private float fixAngle(float inAngle)
	{
		while(inAngle > 360)
			inAngle -= 360;
		
		while(inAngle < 0)
			inAngle += 360;
		
		// Deal with the continuity of our 0-360 -> look at -180-0-180;
		if(inAngle > 180)
			inAngle -= 360;
		
		return inAngle;
	}
}
