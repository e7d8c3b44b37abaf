/*
 * Computes a NavMesh route from the player's car to the current mission target and draws it as a
 * LineRenderer trail and a row of dot objects. beginMission enables the component and flags that
 * the agent must first be warped onto the car, which FixedUpdate then does. After that, on every
 * other physics tick, FixedUpdate re-warps the agent to the car, recalculates the path once the
 * handler has moved more than 2 units, and copies the path's corners into the trail. Update places
 * the dots along the stored path once IsPathReady is set. endMission and DisableGPS turn the
 * agent, trail and dots off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class PlayerGPSHandler : MonoBehaviour
{
	public static PlayerGPSHandler self;

	private NavMeshAgent NavAgent;
	private Vector3 StoredDestination = Vector3.zero;
	/// <summary>
	/// Lifts trail vertices 20 units above the path corners.
	/// </summary>
	private Vector3 GPSHeightAdjustment = new Vector3(0f, 20f, 0f);
	private bool IsNavAgentPaused = true;

	public float lerpSpeed = 2.8f;

	public bool DrawLines;
	public LineRenderer GPSTrail;

	public int maxDots = 10;

	/// <summary>
	/// Pool of maxDots clones of dotSource, built once in Awake. maxDots must not change
	/// afterwards, since updateDots indexes this list up to maxDots.
	/// </summary>
	private List<GameObject> lineDots = new List<GameObject>();

	private NavMeshPath StoredPath;
	private bool HasPathBeenDrawn;

	private bool NeedsUpdatingPerFrame;
	private bool HasUpdatedOnce;

	public List<float> NavLayerCosts = new List<float>();

	public GameObject dotSource;

	public bool IsPathReady { get; private set; }

	public float DistToNextCorner { get; private set; }

	private void Awake()
	{
		PlayerGPSHandler.self = this;
		// Starts disabled; beginMission enables it.
		base.enabled = false;
		for (int i = 0; i < this.maxDots; i++)
		{
			GameObject dot = UnityEngine.Object.Instantiate<GameObject>(this.dotSource);
			this.lineDots.Add(dot);
			dot.transform.parent = this.dotSource.transform.parent;
			dot.GetComponent<Renderer>().enabled = false;
			dot.SetActive(true);

			// Clones are detached to the scene root, so they are placed in world space
			// independently of dotSource's parent.
			dot.transform.parent = null;
		}
		this.dotSource.GetComponent<Renderer>().enabled = false;
	}

	public bool waitingToApplyDestination;
	private NavMeshHit nullHit;
	private MissionHandler cachedMission;

	public void beginMission(MissionHandler m)
	{
		base.enabled = true;
		this.cachedMission = m;
		this.waitingToApplyDestination = true;
	}

	public void endMission(MissionHandler m)
	{
		this.waitingToApplyDestination = false;
		if (this.NavAgent != null)
		{
			this.NavAgent.enabled = false;
		}
		base.enabled = false;
		this.DisableGPS();
	}

	public void SetDestination(Vector3 Destination, bool refresh = false)
	{
		// Without refresh, a new destination is ignored while a stored one has not been drawn yet.
		// Vector3.zero counts as no destination, so a target exactly at the origin never blocks.
		if (!refresh && !this.HasPathBeenDrawn && this.StoredDestination != Vector3.zero)
		{
			return;
		}

		NavAgent.SetDestination(Destination);
		this.StoredDestination = Destination;
		this.HasPathBeenDrawn = false;
		this.GPSTrail.enabled = true;
		this.StoredPath = new NavMeshPath();
		this.NeedsUpdatingPerFrame = true;
		this.HasUpdatedOnce = false;
		this.IsPathReady = false;
		this.IsNavAgentPaused = false;
		this.destWasSet = true;
	}

	private IEnumerator SetPathDrawnState()
	{
		yield return new WaitForEndOfFrame();
		this.HasPathBeenDrawn = true;
	}

	public void DisableGPS()
	{
		this.GPSTrail.enabled = false;
		this.IsNavAgentPaused = true;
		this.updateDots(false);
	}

	private void updateDots(bool inVisible)
	{
		if (inVisible)
		{
			if (!StateManager.shouldThingsTick)
			{
				return;
			}

			if (Motorcycle_Controller.playerCar == null)
			{
				return;
			}
			if (this.StoredPath == null || this.StoredPath.corners.Length < 2)
			{
				return;
			}
			// Dots are laid every 10 units, starting from the car and following the corners. On a
			// first leg of 35 units they target 10, 20 and 30; the 5 units left over are dropped,
			// and the next dot sits 10 units past corner 1.
			float dotSpacing = 10f;
			int dotsPlaced = 0;
			int cornerIndex = 1;
			Vector3 segmentStart = Motorcycle_Controller.playerCar.transform.position;
			Vector3 segmentEnd = this.StoredPath.corners[1];
			bool pathEnded = false;
			for (int i = 0; i < this.maxDots; i++)
			{
				Transform dot = this.lineDots[i].transform;
				if (pathEnded)
				{
					dot.GetComponent<Renderer>().enabled = false;
				}
				else
				{
					float segmentLength = Vector3.Distance(segmentStart, segmentEnd);
					
					while (segmentLength < dotSpacing && !pathEnded)
					{
						if (cornerIndex + 1 < this.StoredPath.corners.Length)
						{
							segmentStart = this.StoredPath.corners[cornerIndex];
							segmentEnd = this.StoredPath.corners[cornerIndex + 1];
							segmentLength = Vector3.Distance(segmentStart, segmentEnd);
							cornerIndex++;
						}
						else
						{
							pathEnded = true;
							dot.GetComponent<Renderer>().enabled = false;
						}
					}
					Vector3 direction = segmentEnd - segmentStart;
					direction.Normalize();
					Vector3 target = segmentStart + (dotSpacing * direction + Vector3.up);
					// Each dot eases toward its target by Time.deltaTime * lerpSpeed per frame,
					// about 0.047 at 60 fps. The next dot is measured from where this dot actually
					// is, lowered by the up offset.
					dot.position = Vector3.Lerp(dot.position, target, Time.deltaTime * this.lerpSpeed);
					dot.forward = direction;
					dot.GetComponent<Renderer>().enabled = true;
					segmentStart = dot.position + Vector3.down;

					dotsPlaced++;
				}
			}
			// When only one dot was placed, it is put halfway between the car and the destination
			// and turned to face the destination.
			if (dotsPlaced == 1)
			{
				segmentStart = Motorcycle_Controller.playerCar.transform.position;
				segmentEnd = this.StoredDestination;
				Vector3 position = (segmentStart + segmentEnd) * 0.5f;
				this.lineDots[0].transform.position = position;
				this.lineDots[0].transform.LookAt(segmentEnd);
			}
		}
		else
		{
			for (int j = 0; j < this.maxDots; j++)
			{
				this.lineDots[j].GetComponent<Renderer>().enabled = false;
			}
		}
	}

	private void Update()
	{
		if (!StateManager.shouldThingsTick)
		{
			return;
		}

		if (Motorcycle_Controller.playerCar == null)
		{
			return;
		}

		// After the first successful path update, per-frame work continues only while
		// NeedsUpdatingPerFrame is set, which SetDestination does.
		if (!this.NeedsUpdatingPerFrame)
		{
			if (this.HasUpdatedOnce)
			{
				return;
			}
		}

		if (!this.GPSTrail.enabled)
		{
			if (this.DrawLines)
			{
				return;
			}
		}

		if (IsPathReady)
		{
			this.updateDots(true);
		}
	}

	bool cachedTransform;
	private Transform _transform;

	bool destWasSet;

	private Vector3 lastPos = Vector3.zero;
	int ffc;
	private void FixedUpdate()
	{
		if (!cachedTransform)
		{
			cachedTransform = true;
			_transform = this.transform;
		}

		if (!StateManager.shouldThingsTick)
		{
			return;
		}

		if (Motorcycle_Controller.playerCar == null)
		{
			return;
		}

		if (!this.NeedsUpdatingPerFrame)
		{
			if (this.HasUpdatedOnce)
			{
				return;
			}
		}

		// First step after beginMission: the agent has to sit on the NavMesh at the car before a
		// destination can be set, so this retries each tick until Warp succeeds.
		if (waitingToApplyDestination)
		{
			NavAgent = this.GetComponent<NavMeshAgent>();
			bool success = NavAgent.Warp(Motorcycle_Controller.playerCar._thisTransform.position);
			if (success)
			{
				waitingToApplyDestination = false;
				if (cachedMission != null)
				{
					NavAgent.enabled = true;
					this.SetDestination(cachedMission.transform.position, refresh: true);
				}
			}

			return;
		}

		if (!this.GPSTrail.enabled && this.DrawLines)
		{
			return;
		}

		// Once a path has been drawn, only every second physics tick goes further.
		ffc++;
		if (ffc % 2 != 0 && HasUpdatedOnce)
		{
			return;
		}

		bool warped = false;
		if (this.DrawLines)
		{
			this.GPSTrail.SetWidth(8f * MinimapManager.Instance.ZoomLevel, 8f * MinimapManager.Instance.ZoomLevel);
		}
		if (cachedMission != null)
		{
			// Each tick the agent is moved to the car and aimed at the mission's playerTarget,
			// which may differ from the mission transform used for the first destination.
			if (NavAgent.Warp(Motorcycle_Controller.playerCar._thisTransform.position))
			{
				warped = true;
				StoredDestination = cachedMission.playerTarget.transform.position;
				this.NavAgent.SetDestination(StoredDestination);
			}
		}

		float distanceSinceLastPathCheck = (lastPos - this._transform.position).sqrMagnitude;
		if (warped && destWasSet)
		{
			// The path is recalculated only after the handler has moved more than 2 units
			// (squared, 4) since the last recalculation. Layer costs are applied only after the
			// first path update.
			if (distanceSinceLastPathCheck > 2 * 2)
			{
				lastPos = this._transform.position;
				if (this.HasUpdatedOnce)
				{
					// Set custom path costs.
					for (int i = 0; i < this.NavLayerCosts.Count; i++)
					{
						this.NavAgent.SetLayerCost(i, this.NavLayerCosts[i]);
					}
				}
				NavAgent.ResetPath();
				this.NavAgent.CalculatePath(StoredDestination, StoredPath);
			}
		}

		if (this.IsNavAgentPaused)
		{
			this.NavAgent.Resume();
			this.IsNavAgentPaused = false;
		}
		if (!this.IsPathReady)
		{
			// IsPathReady latches once the agent reports a complete path and stays set until
			// SetDestination clears it.
			if (!this.NavAgent.pathPending && this.NavAgent.pathStatus == NavMeshPathStatus.PathComplete)
			{
				this.StoredPath = this.NavAgent.path;
				this.IsPathReady = true;
			}
			else
			{
				this.IsPathReady = false;
				return;
			}
		}
		if (this.StoredPath.status != NavMeshPathStatus.PathComplete)
		{
			return;
		}

		if (this.StoredPath.corners.Length == 0)
		{
			return;
		}

		if (this.DrawLines)
		{
			this.GPSTrail.SetVertexCount(this.StoredPath.corners.Length);
		}

		float pathLength = 0f;
		// Sums each corner-to-corner leg. DistToNextCorner is taken after the first leg, so it is
		// the distance from corner 0 to corner 1.
		for (int j = 0; j < this.StoredPath.corners.Length; j++)
		{
			if (j > 0)
			{
				pathLength += Vector3.Distance(this.StoredPath.corners[j - 1], this.StoredPath.corners[j]);
			}
			if (j == 1)
			{
				this.DistToNextCorner = pathLength;
			}
			if (this.DrawLines)
			{
				this.GPSTrail.SetPosition(j, this.StoredPath.corners[j] + this.GPSHeightAdjustment);
			}
		}
		this.HasUpdatedOnce = true;

	}
}
