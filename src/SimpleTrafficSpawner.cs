/*
 * Spawns traffic vehicles once per scene at the SimpleTrafficPoint children of the spawner and
 * exposes those points as waypoints. On the first LateUpdate after the game reports the player in
 * game, the spawner rebuilds static per-group tables and decides for each point whether a vehicle
 * appears. It then sets up each vehicle's AIHandler with the point's group and ID. On the next
 * LateUpdate it deactivates its own object. The static helpers read the tables to give AI a
 * waypoint position by group and index, or a random point away from a given position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks one waypoint: loopGroup picks its group, and ID picks its slot within that group.
/// </summary>
public class SimpleTrafficPoint : MonoBehaviour
{
	public  int loopGroup;
	public int ID;

	[HideInInspector]
	public Transform _transform;

	public string myName = "unset";

	public float spawnChance = 1f;

	public SimpleTrafficPoint.SpawnType spawnType = SimpleTrafficPoint.SpawnType.USE_CHANCE;

	/// <summary>
	/// Copied into the spawned vehicle's CVehicle.forceMeshID.
	/// </summary>
	public int overrideSpawnType = -1;

	public enum SpawnType
	{
		ALWAYS_SPAWN,
		NEVER_SPAWN,
		USE_CHANCE
	}
}

public class SimpleTrafficSpawner : MonoBehaviour
{
	/// <summary>
	/// pointList[group][ID] holds each group's points by ID, and loopMax[group] holds how many
	/// points the group has.
	/// </summary>
	public static List<List<SimpleTrafficPoint>> pointList = new List<List<SimpleTrafficPoint>>();

	public static List<SimpleTrafficPoint> simplePointList = new List<SimpleTrafficPoint>();

	public static List<int> loopMax = new List<int>();

	public int testGroup = 2;

	public int testNode = 2;

	public static SimpleTrafficSpawner self;

	/// <summary>
	/// Number of groups prepared, so every point's loopGroup must be below 20.
	/// </summary>
	private float maxGroups = 20f;

	public GameObject[] templateList;

	public bool testMode;

	private bool tickedOnce;

	private Transform _parentiser;

    public Transform parentiser
    {
        get
        {
                if (this._parentiser == null)
                {
                    this._parentiser = new GameObject("vehicle spawn parent").transform;
                    this._parentiser.transform.position = Vector3.zero;
                    this._parentiser.transform.localEulerAngles = Vector3.zero;
                }
            return this._parentiser;
        }
    }

    private void LateUpdate()
    {
        if (GameManager.Instance == null || !GameManager.playerInGame)
        {
            return;
        }
        if (this.tickedOnce)
        {
            base.gameObject.SetActive(false);
            return;
        }
        this.tickedOnce = true;
        // The static tables are replaced rather than cleared, so they start empty for this scene.
        SimpleTrafficSpawner.pointList = new List<List<SimpleTrafficPoint>>();
        SimpleTrafficSpawner.simplePointList = new List<SimpleTrafficPoint>();
        SimpleTrafficSpawner.loopMax = new List<int>();
        for (int i = 0; i < this.maxGroups; i++)
        {
            SimpleTrafficSpawner.loopMax.Add(0);
            SimpleTrafficSpawner.pointList.Add(new List<SimpleTrafficPoint>());
        }
        SimpleTrafficSpawner.self = this;
        // Every direct child must carry a SimpleTrafficPoint. Each one adds a null slot to its
        // group, and the second pass writes the point into slot ID, so IDs in a group must run
        // from 0 to count-1 with no repeats.
        for (int j = 0; j < base.transform.childCount; j++)
        {
            Transform child = base.transform.GetChild(j);
            SimpleTrafficPoint point = child.GetComponent<SimpleTrafficPoint>();
            point._transform = point.transform;
            int loopGroup = point.loopGroup;
            SimpleTrafficSpawner.loopMax[loopGroup]++;
            SimpleTrafficSpawner.simplePointList.Add(point);
            SimpleTrafficSpawner.pointList[loopGroup].Add(null);
        }
        for (int k = 0; k < SimpleTrafficSpawner.simplePointList.Count; k++)
        {
            SimpleTrafficPoint simpleTrafficPoint = SimpleTrafficSpawner.simplePointList[k];
            SimpleTrafficSpawner.pointList[simpleTrafficPoint.loopGroup][simpleTrafficPoint.ID] = simpleTrafficPoint;
            bool parked = false;
            bool spawn = false;
            // Spawn rules are applied in order, and later ones win: the point's type or chance
            // first, then group 0 always spawns parked, then test mode allows only
            // testGroup/testNode, and finally any point with child objects always spawns.
            if (simpleTrafficPoint.spawnType == SimpleTrafficPoint.SpawnType.USE_CHANCE)
            {
                // Random.value lies in [0,1], so a spawnChance of 1 always passes and 0.25 passes
                // about a quarter of the time.
                spawn = (UnityEngine.Random.value <= simpleTrafficPoint.spawnChance);
            }
            if (simpleTrafficPoint.spawnType == SimpleTrafficPoint.SpawnType.ALWAYS_SPAWN)
            {
                spawn = true;
            }
            if (simpleTrafficPoint.spawnType == SimpleTrafficPoint.SpawnType.NEVER_SPAWN)
            {
                spawn = false;
            }
            if (simpleTrafficPoint.loopGroup == 0)
            {
                spawn = true;
            }
            if (simpleTrafficPoint.loopGroup == 0)
            {
                parked = true;
            }
            if (this.testMode)
            {
                spawn = (simpleTrafficPoint.loopGroup == this.testGroup && simpleTrafficPoint.ID == this.testNode);
            }
            if (SimpleTrafficSpawner.simplePointList[k].gameObject.transform.childCount > 0)
            {
                spawn = true;
            }
            if (spawn)
            {
                // Templates are taken round-robin by point index: with 3 templates, points 0, 3
                // and 6 use the first one.
                GameObject vehicle = UnityEngine.Object.Instantiate<GameObject>(this.templateList[k % this.templateList.Length]);
                // Raised 0.14 along the point's up axis.
                vehicle.transform.position = simpleTrafficPoint._transform.position + simpleTrafficPoint._transform.up * 0.14f;
                vehicle.transform.eulerAngles = simpleTrafficPoint._transform.eulerAngles;
                vehicle.GetComponent<CVehicle>().forceMeshID = simpleTrafficPoint.overrideSpawnType;
                vehicle.GetComponent<CVehicle>().parked = parked;
                vehicle.GetComponent<CVehicle>().enabled = true;
                AIHandler ai = vehicle.GetComponent<AIHandler>();
                ai.currentWaypoint = simpleTrafficPoint.ID;
                ai.initialWaypoint = simpleTrafficPoint.ID;
                ai.currentGroup = simpleTrafficPoint.loopGroup;
                vehicle.name = "vspawn_" + k;
                vehicle.transform.parent = parentiser;

                // A point with children is moved under its vehicle, carrying those children along.
                if (SimpleTrafficSpawner.simplePointList[k].gameObject.transform.childCount > 0)
                {
                    SimpleTrafficSpawner.simplePointList[k].gameObject.transform.parent = vehicle.transform;
                }
            }
        }
    }

    public static Vector3 posForWaypoint(int inGroup, int inPoint)
    {
        // Returns the origin until the spawn pass has run. Indexes wrap: in a group of 8 points,
        // point 9 gives point 1.
        if (!SimpleTrafficSpawner.self.tickedOnce)
        {
            return Vector3.zero;
        }
        int pointCount = SimpleTrafficSpawner.loopMax[inGroup];
        int index = inPoint % pointCount;
        return SimpleTrafficSpawner.pointList[inGroup][index]._transform.position;
    }

    public static Vector3 GetRandomWaypointGroup(Vector3 originalPos, int inGroup, int recurseCount = 0)
    {
        if (SimpleTrafficSpawner.self == null)
        {
            return Vector3.zero;
        }
        int index = UnityEngine.Random.Range(0, SimpleTrafficSpawner.pointList[inGroup].Count);
        Vector3 position = SimpleTrafficSpawner.pointList[inGroup][index]._transform.position;
        // A pick closer than 10 units (squared, 100) is retried at most 20 times, after which the
        // last pick is returned even if it is close.
        if (Vector3.SqrMagnitude(originalPos - position) < 100f && recurseCount < 20)
        {
            return SimpleTrafficSpawner.GetRandomWaypointGroup(originalPos, inGroup, recurseCount + 1);
        }
        return position;
    }

    public static Vector3 GetRandomWaypoint(Vector3 originalPos, int recurseCount = 0)
    {
        if (SimpleTrafficSpawner.self == null)
        {
            return Vector3.zero;
        }
        int index = UnityEngine.Random.Range(0, SimpleTrafficSpawner.simplePointList.Count);
        Vector3 position = SimpleTrafficSpawner.simplePointList[index]._transform.position;
        // Same retry as GetRandomWaypointGroup but across all points, and at most 10 times.
        if (Vector3.SqrMagnitude(originalPos - position) < 100f && recurseCount < 10)
        {
            return SimpleTrafficSpawner.GetRandomWaypoint(originalPos, recurseCount + 1);
        }
        return position;
    }
}
