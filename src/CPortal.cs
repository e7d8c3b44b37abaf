/*
 * Teleports the player bike from an entry portal to its linked exit portal. When a ready start
 * portal is entered, it moves the body to the target, sets heading and exit speed, and hands the
 * cached angle and velocity to the target. The target reapplies them for several ticks while it
 * grows from zero scale and then hides. The start portal regenerates for one second before Tick
 * makes it ready again, and exit portals start hidden.
 */
using UnityEngine;

public class CPortal : CObject
{
	public bool isStart;
	public CPortal target;

	private float resetTime;

	public enum CollectableState { state_ready, state_regenerating, state_null };

	CollectableState state;

	/// <summary>
	/// Current grow scale of an exit portal, eased toward TARG_SCALE in Tick.
	/// </summary>
	float outScale;

	public const float TARG_SCALE = 1.5f;

	public float           boostTime = 1.0f;
	public float           boostMultiplier = 1.0f;
	public float           forcedExitSpeed;
	public float           minimum_forcedExitSpeed;
    public const int       rotation_enforce_frames = 10;
    public AudioSource     mySource;


    private bool           reapply_heading_on_next_frame;
    public int             reapply_frames = -1;


    private Vector3        cachedVelocity = Vector3.zero;
    private Vector3        cachedAngle    = Vector3.zero;



	// Use this for initialization
	public override void Start ()
	{
		base.Start();

		if(!isStart)
		{
			hidePortal();
		}
	}

	// do something when we get pos.
	private void OnTriggerEnter(Collider obj)
	{
		// Only start portals react, and only while ready, which keeps the player from teleporting
		// again until the portal is reset.
		if (isStart && state == CollectableState.state_ready)
        {
            state = CollectableState.state_regenerating;
			resetTime = Time.time + 1.0f;

			Motorcycle_Controller.playerCar.body.transform.position    = target.transform.position;
            cachedAngle = target.transform.eulerAngles;
            Motorcycle_Controller.playerCar.body.transform.eulerAngles = cachedAngle;
            float magnitude = Motorcycle_Controller.playerCar.body.velocity.magnitude;
            // A nonzero forcedExitSpeed wins. Otherwise minimum_forcedExitSpeed applies when the
            // current speed is below it: a speed of 3 with a minimum of 8 exits at 8, while a
            // speed of 12 keeps 12.
            if(target.forcedExitSpeed != 0.0f)
            {
                cachedVelocity = target.transform.forward * target.forcedExitSpeed;
            }
            else if(target.minimum_forcedExitSpeed != 0.0f && magnitude < target.minimum_forcedExitSpeed)
            {
                cachedVelocity = target.transform.forward * target.minimum_forcedExitSpeed;
            }
            else 
            {
                cachedVelocity = target.transform.forward * magnitude;
            }

            Motorcycle_Controller.playerCar.body.velocity = cachedVelocity;
						Motorcycle_Controller.playerCar.body.angularVelocity = Vector3.zero;

            target.animate();


			// Boost fires only when both of the target's boost values are nonzero.
			if(target.boostTime != 0.0f && target.boostMultiplier != 0.0f)
			{
				Motorcycle_Controller.playerCar.useNos(false,false,false,false,true);
			}

            // do this in the target!
            target.reapply_heading_on_next_frame = true;
            // The target reapplies the values with counters 10 down to 0, so the heading and
            // velocity are enforced on 11 ticks.
            target.reapply_frames                = rotation_enforce_frames;
            target.cachedAngle                   = cachedAngle;
            target.cachedVelocity                = cachedVelocity;

            if(mySource != null)
            {
                mySource.Play();
            }
		}
	}

	public void animate()
	{
		hidePortal();
		state = CollectableState.state_regenerating;
	}

	private void hidePortal()
	{
        outScale = 0;
		transform.localScale = Vector3.zero;
	}

	public override void Tick()
	{
        base.Tick();

		if (isStart)
		{
			// The start portal reopens once resetTime, one second after entry, has passed.
			if (state == CollectableState.state_regenerating && Time.time > resetTime)
			{
				state = CollectableState.state_ready;
				showMesh(true);
			}
		}
        else
        {
            if (state == CollectableState.state_regenerating)
            {
                if(reapply_heading_on_next_frame || reapply_frames > -1)
                {
                    reapply_heading_on_next_frame = false;

                    Motorcycle_Controller.playerCar.body.transform.eulerAngles = cachedAngle;
                    Motorcycle_Controller.playerCar.body.velocity              = cachedVelocity;
                    Motorcycle_Controller.playerCar.body.angularVelocity       = Vector3.zero ;
                    

                    if(reapply_frames > -1)
                    {
                        reapply_frames--;
                    }
                }

                // Each tick closes 10% of the remaining gap (0, 0.15, 0.285, …), so the scale
                // passes 1.485 after about 44 ticks. The portal then hides and is ready again.
                outScale += (TARG_SCALE - outScale)/10.0f;

				if(outScale > 1.485f)
				{
                    outScale = TARG_SCALE;
					hidePortal();
					state = CollectableState.state_ready;
				}

				transform.localScale = Vector3.one * outScale;

			}
        }
	}

	/// <summary>
	/// Returns to ready; exit portals are hidden again.
	/// </summary>
	public override void ResetObject()
	{
		base.ResetObject();

		state = CollectableState.state_ready;

		if (!isStart)
		{
			hidePortal();
		}
		else
		{
		}
	}
}
