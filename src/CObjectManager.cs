/*
 * Sorts scene objects into world grid cells and, on every physics step, decides which cells near
 * the camera are live. It shows, hides and ticks the objects in those cells. registerObject lazily
 * builds, for each cell, one ordinary list, one zombie list and a timer, or puts always-enabled
 * objects in a flat list. moveObject shifts objects between cells as they travel. FixedUpdate
 * records the player position into CObject statics, keeps cells around the car and ahead of the
 * camera alive, and lets others linger until their timer runs out before enableGrid switches them
 * off. The shared refreshVisibleGrids flag, raised by registration and moves, makes every cell
 * re-push its state on the next step.
 */
using UnityEngine;
using System.Collections.Generic;

public class CObjectManager : MonoBehaviour
{
	public static CObjectManager self;

	/// <summary>
	/// Holds objects registered with m_alwaysEnabled; they are never culled by grid and are the
	/// only ones findNearestPickup searches.
	/// </summary>
	public static List<CObject> objects = new List<CObject>();

	/// <summary>
	/// Indexed by the cell number GridCulling.getGridForPosition returns; createGrids sizes both
	/// lists to GridCulling.size. Zombie lists get showMesh on every pass, ordinary lists only on
	/// state changes.
	/// </summary>
	public static List<List<CObject> > gridObjects = new List<List<CObject>>();
	public static List<List<CObject> > zombieObjects = new List<List<CObject>>();

	public static int carGrid = 0;

	/// <summary>
	/// Per-cell linger timer: -1 before the cell is first seen, 2.28 while the cell is wanted, then
	/// counting down to 0; any value above zero counts as visible.
	/// </summary>
	public static List<float> gridTimes = new List<float>();
	static List<bool> gridInitialised = new List<bool>();

	public static List<int> activeGridSections = new List<int>();


	static bool canTick = false; // is it gameplay?

	private static bool refreshVisibleGrids = false;

	private static int tickyTick = 0;

	/// <summary>
	/// disableEverything skips the whole culling pass; debugEverything forces every cell visible.
	/// </summary>
	public static bool disableEverything = false;
	public static bool debugEverything = false;

	void Start ()
	{
		if(self != null)
		{
			Debug.LogError("Duplicate CObjectManager instance...");
		}
		else
		{
			self = this;
		}
	}
	
	/// <summary>
	/// Counts cells whose timer is above zero, so cells that are still fading out are included.
	/// </summary>
	public static int numActiveGrids
	{
		get
		{
			int ret = 0;
			for(int i=0; i<gridTimes.Count; i++)
			{
				if(gridTimes[i] > 0.0f)
				{
					ret++;
				}
			}

			return ret;
		}
	}

	/// <summary>
	/// Each visible cell shows the first character of its timer and each hidden cell shows a dot.
	/// Every finished row of xGridSegs cells is prepended, so the highest row prints first.
	/// </summary>
	public static string getDebugString
	{
		get
		{
			string ret = "";
			string inner = "";

			for(int i=0; i<gridTimes.Count; i++)
			{
				bool isVis = gridTimes[i] > 0.0f;

				if(isVis)
				{
					inner += gridTimes[i].ToString()[0];
				}
				else
				{
					inner += ". ";
				}
				inner += " ";

				if(i % (GridCulling.xGridSegs) == GridCulling.xGridSegs-1)
				{
					inner += "\n";
					ret = inner + ret;
					inner = "";
				}
	

			}

			return ret;
		}
	}

	public static void doRefresh()
	{

		refreshVisibleGrids = true;
	}


	/// <summary>
	/// Vehicles are collected first because CVehicle.ResetObject can call moveObject, which edits
	/// zombieObjects while they would otherwise still be iterated.
	/// </summary>
	public static void ResetTraffic()
	{
		List<CObject> itemsToRemove = new List<CObject>();

		for(int y = 0; y < CObjectManager.zombieObjects.Count; y++)
		{
			for(int x = 0; x < CObjectManager.zombieObjects[y].Count; x++)
			{
				if(CObjectManager.zombieObjects[y][x] != null)
				{
					if(CObjectManager.zombieObjects[y][x] is CVehicle)
					{
						itemsToRemove.Add(CObjectManager.zombieObjects[y][x]);
					}
				}
			}
		}

		foreach(CObject o in itemsToRemove)
		{
			o.ResetObject();
		}
	}

	/// <summary>
	/// Null entries are dropped in place, and i-- re-examines the slot the removal shifted. Zombies
	/// are reset when a cell switches off.
	/// </summary>
	private static void enableGrid(int inGrid, bool  inVal, bool doTick=false, bool gridStateChanged=false)
	{
		if(inGrid == -1)
			return;

		if(inGrid > CObjectManager.gridObjects.Count)
			return;

		List<CObject> zombies = CObjectManager.zombieObjects[inGrid];

		for(int i=0; i<zombies.Count; i++)
		{
			if(zombies[i] == null)
			{
				zombies.RemoveAt(i);
				i--;
				continue;
			}
			bool shown = zombies[i].showMesh(inVal);


			if(!inVal && !shown && gridStateChanged)
			{
				// turn off zombie when it is removed from view
				zombies[i].ResetObject();
			}

			if(canTick && doTick && shown)
			{
				zombies[i].Tick();
			}

		}

		if(gridStateChanged || doTick)
		{
			List<CObject> gridItems = CObjectManager.gridObjects[inGrid];

			for(int i=0; i<gridItems.Count; i++)
			{
				if(gridItems[i] == null)
				{
					gridItems.RemoveAt(i);
					i--;
					continue;
				}
				// When the cell's state is unchanged, showMesh is skipped and the item counts as
				// shown, so live cells tick without re-toggling meshes.
				bool shown = !gridStateChanged || gridItems[i].showMesh(inVal, true);

				if(canTick && doTick && shown)
				{
					gridItems[i].Tick();
				}
			}
		}

		gridInitialised[inGrid] = true;
	}


	public void FixedUpdate()
	{
		// set player position
		// THIS IS THE ONLY PLACE THAT IS ALLOWED TO SET THIS!!!
		if(CObject.goodToGo)
		{
			CObject.lastPlayerX = CamEffects.currentCamera.transform.position.x;
			CObject.lastPlayerZ = CamEffects.currentCamera.transform.position.z;
			CObject.lastPlayerVec = CamEffects.currentCamera.transform.position;
		}
		else
		{
			// this should deal with stuff for the menu
			if(Landenex_Detect.isActive && CamEffects.self != null)
			{
				CObject.lastPlayerX = CamEffects.self.transform.position.x;
				CObject.lastPlayerZ = CamEffects.self.transform.position.z;
				CObject.lastPlayerVec = CamEffects.self.transform.position;
			}
			else
			{
				CObject.resetZombieList();
			}
		}

		// canTick stays false outside gameplay, which stops enableGrid from calling Tick at all.
		canTick = StateManager.carSelectAvailable || Landenex_Detect.isActive ? true : false; // is it gameplay?

		if(MissionStarter.self != null)
		{
			if(Landenex_MissionStart.doingIntro)
			{
				canTick = true; // WE NEEED TICK FOR THIS
			}
		}


		Camera cam = CamEffects.currentCamera;

		if(cam && !disableEverything)
		{
			Vector3 camPos = cam.transform.position;

			// The forward probes land 59.2 and 72 units ahead of the camera (40×1.48 and 40×1.8).
			float dist = 40;

			carGrid = GridCulling.getGridForPosition(CamEffects.self.transform.position.x, CamEffects.self.transform.position.z);

			int behindVal = GridCulling.getGridForPosition(camPos + cam.transform.forward*-dist);
			int infrontVal = GridCulling.getGridForPosition(camPos + cam.transform.forward*dist * 1.48f);
			int infrontVal2 = GridCulling.getGridForPosition(camPos + cam.transform.forward*dist * 1.8f);

			for(int i=0; i<CObjectManager.gridTimes.Count; i++)
			{
				// Together with the two row checks below, this keeps a 3×3 block alive. For
				// example, with xGridSegs 10 and carGrid 55, cells 44–46, 54–56 and 64–66 stay
				// visible.
				bool shouldBeVisible = (Mathf.Abs( i - carGrid ) < 2);

				// go foward more
				if(!shouldBeVisible)
					shouldBeVisible = i == infrontVal2;
				// go foward more
				if(!shouldBeVisible)
					shouldBeVisible = i == infrontVal;
				// go back a little bit
				if(!shouldBeVisible)
					shouldBeVisible = Mathf.Abs( i - GridCulling.xGridSegs - carGrid ) < 2;

				if(!shouldBeVisible)
					shouldBeVisible = Mathf.Abs( i + GridCulling.xGridSegs - carGrid ) < 2;

				if(i == carGrid)
				{
					// player grid = currently visible...
					shouldBeVisible = true;
				}

				float prev = CObjectManager.gridTimes[i];
				bool wasVisible = prev > 0.0f;

				bool nowVisible = shouldBeVisible == true;
				bool stateChanged = false;

				// The state change is reported only on the step the timer reaches 0. With a 0.02 s
				// step, a cell stays shown for 114 steps after it leaves range.
				if(!shouldBeVisible)
				{
					if(CObjectManager.gridTimes[i] > 0.0f)
					{
						CObjectManager.gridTimes[i] -= Time.fixedDeltaTime;

						if(CObjectManager.gridTimes[i] <= 0.0f)
						{
							CObjectManager.gridTimes[i] = 0.0f;
							stateChanged = true;
						}
					}

					nowVisible = false;
				}
				else
				{
					if(!wasVisible) // WAS NOT VISIBLE, IS NOW VISIBLE!
					  stateChanged = true;

					CObjectManager.gridTimes[i] = 2.28f;
				}

				if(debugEverything)
				{
					CObjectManager.gridTimes[i] = 8.00f;
					nowVisible = true;
				}

				if(refreshVisibleGrids)
				{
					stateChanged = true;
				}


				// nowVisible is passed as both the show value and doTick, so only visible cells
				// tick.
				CObjectManager.enableGrid(i, nowVisible, nowVisible, stateChanged);
			}
		}

		if(refreshVisibleGrids)
		{
			Debug.Log("RVG");
		}
		// Cleared after the single pass that consumed it.
		refreshVisibleGrids = false;
	}

	/// <summary>
	/// A non-always-enabled object with an invalid cell is ignored. Otherwise it leaves its current
	/// cell lists, then either becomes always-enabled (newGrid -1) or joins newGrid's list that
	/// matches isZombie.
	/// </summary>
	public static void moveObject(CObject inObject, int newGrid=-1)
	{
		if(inObject == null)
		{
			return;
		}

		if(inObject.myGridValue == -1 || inObject.myGridValue >= gridObjects.Count)
		{
			if(!inObject.m_alwaysEnabled)
				return;
		}

		if(!inObject.m_alwaysEnabled)
		{
			if(gridObjects[inObject.myGridValue] != null)
				gridObjects[inObject.myGridValue].Remove(inObject);

			if(zombieObjects[inObject.myGridValue].Contains(inObject))
				zombieObjects[inObject.myGridValue].Remove(inObject);
		}

		if(newGrid == -1)
		{
			inObject.m_alwaysEnabled = true;
			CObjectManager.registerObject(inObject);
			return;
		}
		else
		{
			if(inObject.m_alwaysEnabled)
			{
				// a real grid takes it out of the always-enabled list
				inObject.m_alwaysEnabled = false;
				objects.Remove(inObject);
			}

			inObject.myGridValue = newGrid;

			// Refresh makes the next FixedUpdate push the visibility of every cell, including the
			// new one.
			refreshVisibleGrids = true;
		}

		if(!inObject.isZombie)
		{
			gridObjects[newGrid].Add(inObject);
		}
		else
		{
			zombieObjects[newGrid].Add(inObject);
		}

	}

	/// <summary>
	/// Only ordinary grid objects are restored; zombie lists and the always-enabled list are not
	/// visited.
	/// </summary>
	public static void RestoreStuff()
	{
		for(int y=0; y<gridObjects.Count; y++)
		{
			for(int x=0; x<gridObjects[y].Count; x++)
			{
				gridObjects[y][x].RestoreMe();
			}
		}

	}

	// WARNING: CALLED ON LEVEL RESET!
	public static void Cleanup()
	{
		// Destroys only objects flagged m_mustDestroyOnClear; all other entries stay registered.
		cleanArray(objects);

		for(int y=0; y<gridObjects.Count; y++)
		{
			cleanArray(gridObjects[y]);
		}

		for(int y=0; y<zombieObjects.Count; y++)
		{
			cleanArray(zombieObjects[y]);
		}
	}

	// WARNING: CALLED ON LEVEL RESET!
	private static void cleanArray(List<CObject> inArray)
	{
		// The list is walked backwards so RemoveAt never shifts an entry that has not yet been
		// visited.
		for(int i=inArray.Count-1; i>=0; i--)
		{
			CObject obj = inArray[i];

			if(obj == null)
				continue;
			
			if(!obj.m_mustDestroyOnClear)
				continue;

			{
				inArray.RemoveAt(i);
				GameObject.DestroyImmediate(obj.gameObject);
			}
		}
	}

	private static bool createdGrids = false;

	/// <summary>
	/// Runs once. It initialises GridCulling first so that the number of cells matches
	/// GridCulling.size.
	/// </summary>
	private static void createGrids()
	{
		if(createdGrids)
		{
			return;
		}

		createdGrids = true;

		if(!GridCulling.initialised)
		{
			GridCulling.initialise();
		}


		for(int i=0; i<GridCulling.size; i++)
		{
			CObjectManager.gridObjects.Add(new List<CObject>());
			CObjectManager.zombieObjects.Add(new List<CObject>());

			CObjectManager.gridTimes.Add(-1.0f);
			CObjectManager.gridInitialised.Add(false);
		}

	}

	public static void registerObject(CObject inObject)
	{
		if(!createdGrids)
		{
			createGrids();
		}


		// Duplicates are checked only against the always-enabled list.
		if(CObjectManager.objects.Contains(inObject))
		{
			Debug.Log("Duplicate object registration : "+inObject);

			return;
		}

		if(inObject.m_alwaysEnabled)
		{
			CObjectManager.objects.Add(inObject);
		}
		else
		{
			int gridVal = GridCulling.getGridForPosition(inObject.transform.position.x, inObject.transform.position.z);

			inObject.myGridValue = gridVal;

			// The first cell is kept, and CVehicle.PositionChanged compares against it.
			if(inObject.originalGridValue == -1)
			{
				inObject.originalGridValue = gridVal;
			}

			inObject.lowBoundX = GridCulling.lowBoundX;
			inObject.lowBoundY = GridCulling.lowBoundY;

			inObject.highBoundX = GridCulling.highBoundX;
			inObject.highBoundY = GridCulling.highBoundY;

			if(inObject.isZombie)
			{
				zombieObjects[gridVal].Add(inObject);
			}
			else
			{
				gridObjects[gridVal].Add(inObject);
			}

			CObjectManager.refreshVisibleGrids = true;
		}
	}

	/// <summary>
	/// Compares squared distances to avoid square roots, and -1 means nothing has been found yet.
	/// For example, with inMinDistance 5 (25 squared), ready pickups at squared distances 16 and 9
	/// return the one at 9. If no ready pickup is within range, the result is null.
	/// </summary>
	public static CObject findNearestPickup(GameObject inSourceObject, float inMinDistance)
	{
		float minDist = -1f;
		CObject retVal = null;
		float minDistSqr = inMinDistance * inMinDistance;

		foreach(CObject o in objects)
		{
			if(o != null)
			{
				if(o.m_isCollectable)
				{
					if(o.m_state == CObject.PickupState.state_ready)
					{
						float distSqr = (o.transform.position - inSourceObject.transform.position).sqrMagnitude;

						if(distSqr < minDistSqr)
						{
							if(distSqr < minDist || minDist == -1f)
							{
								retVal = o;
								minDist = distSqr;
							}
						}
					}
				}
			}
		}

		return retVal;
	}
}
