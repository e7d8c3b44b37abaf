/*
 * Launch pad that fires the player's car when the car enters its trigger, either straight along
 * the pad's forward axis or toward a target object, at a set speed. OnTriggerEnter switches to
 * regenerating and sets a rearm time one second ahead. Tick, which runs from the shared update
 * cycle, slides the pad out toward two units and snaps it back to the ready state when the time
 * passes. ResetObject restores the start position.
 */
using UnityEngine;

public class CFlipper : CObject
{

	public enum CollectableState
	{
		state_ready,
		state_regenerating,
		state_null
	}

	public const float TARG_SCALE = 1.5f;

	CollectableState state;
	public bool isHinged = true;

	public GameObject targetObject;
	float resetTime;
	public float launchAngle;
	public float forcedExitSpeed;
	float extensionDistance;
	float lastExtensionDistance;
	const float maxExtensionDistance = 2f;
	public AudioSource myClip;

	public bool fixVehiclePosition = false;
	public override void Start()
	{
		base.Start();
	}
	void OnTriggerEnter(Collider obj)
	{
		// Only a ready pad fires, for a collider of the player car's body; one whose name
		// contains "wheel" is ignored.
		if (state == CollectableState.state_ready && obj.name.IndexOf("wheel") == -1 && obj.attachedRigidbody == Motorcycle_Controller.playerCar.body)
		{
			state = CollectableState.state_regenerating;
			resetTime = Time.time + 1f;
			if (fixVehiclePosition)
			{
				// Keeps the car's current distance from the pad but moves it onto the pad's
				// forward line, e.g. a car 3 units away ends up at the pad position plus forward
				// times 3.
				float dist = (transform.position - Motorcycle_Controller.playerCar.transform.position).magnitude;
				Motorcycle_Controller.playerCar.transform.position = transform.position + transform.forward * dist;
			}

			vector_from_angle = new Vector3(Mathf.Cos(Mathf.Deg2Rad * launchAngle),
			                                Mathf.Sin(Mathf.Deg2Rad * launchAngle),
			                                0);
			if (targetObject != null)
			{
				vector_from_angle = (targetObject.transform.position - Motorcycle_Controller.playerCar.body.transform.position).normalized;
			}
			else
			{
				vector_from_angle = transform.forward;
			}
			Motorcycle_Controller.playerCar.body.velocity = vector_from_angle * forcedExitSpeed;
			Motorcycle_Controller.playerCar.body.angularVelocity = Vector3.zero;
			if (myClip != null)
			{
				myClip.Play();
			}
		}
	}

	Vector3 vector_from_angle;
	bool reapply_heading_on_next_frame;

	public override void Tick()
	{
		base.Tick();
		if (state == CollectableState.state_regenerating)
		{
			if (reapply_heading_on_next_frame)
			{
				reapply_heading_on_next_frame = false;
				Motorcycle_Controller.playerCar.body.velocity = vector_from_angle * forcedExitSpeed;
				Motorcycle_Controller.playerCar.body.angularVelocity = Vector3.zero;
			}
			// Closes a quarter of the remaining gap each tick: 0, 0.5, 0.875, about 1.16,
			// converging on 2.
			extensionDistance += (maxExtensionDistance - extensionDistance) / 4f;
			if (Time.time > resetTime)
			{
				state = CollectableState.state_ready;
				extensionDistance = 0f;
			}
		}
		if (extensionDistance != lastExtensionDistance)
		{
			// _startPos is the position captured by the base setInitialValues, so the pad always
			// extends from its original spot.
			transform.position = _startPos + transform.forward * extensionDistance;
		}
		lastExtensionDistance = extensionDistance;
	}

	public override void ResetObject()
	{
		base.ResetObject();
		state = CollectableState.state_ready;
		transform.position = _startPos;
		extensionDistance = 0f;
	}
}
