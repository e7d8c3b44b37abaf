/*
 * Pooled road weapon dropped behind its launcher. As an oil slick it sets skid and spinout times
 * on the rider who enters it; otherwise it acts as a solid stopper that cuts the rider's speed.
 * deploy calls launch, which snaps the object to the ground with a downward raycast and marks it
 * placed. OnTriggerEnter applies payload to the entering rider and returns the object to the pool
 * through asplode.
 */
using UnityEngine;

public class Stopper : Weapon
{
    public bool isDummy = true;
    public bool isOilSlick;
    public LayerMask placementMask;

    float _startTime;
    stateType _currentState;

    public Motorcycle_Controller _launchedBy;
    public Motorcycle_Controller _currentTarget;

    /// <summary>
    /// Restores an inert dummy with a trigger collider; setting initialised stops Weapon.Start from
    /// resetting the object again.
    /// </summary>
    public override void resetPoolable()
    {
        base.resetPoolable();

        initialised = true;
        isDummy = true;
        _startTime =0;
        _currentState = stateType.ready;
        _currentTarget = null;
        _launchedBy = null;

        GetComponent<Collider>().isTrigger = true;
    }

    private enum stateType
    {
        ready, placed, finished
    }

    public override void deploy(Motorcycle_Controller inTarget, Motorcycle_Controller inLaunchedBy)
    {
        base.deploy(inTarget, inLaunchedBy);
        launch(inTarget, inLaunchedBy);
    }

    /// <summary>
    /// Resets first if Start has not run, so an object launched straight from the pool starts
    /// clean. It casts down from 10 units above a point one unit over the rear spawn point. A slick
    /// takes the hit point, faces along the surface normal and stays a trigger. A stopper takes the
    /// launcher's yaw and becomes solid. With no hit, the raised spawn position is kept.
    /// </summary>
    public void launch(Motorcycle_Controller inTarget, Motorcycle_Controller inLaunchedBy)
    {
        if (!initialised)
        {
            resetPoolable();
        }
        this.gameObject.SetActive(true);

        isDummy = false;
        _currentTarget = inTarget;
        _currentState = stateType.placed;
        _startTime = Time.time;
        _launchedBy = inLaunchedBy;
        transform.parent = null;
        transform.position = _launchedBy.competitor.weapon_spawn_point_rear.transform.position + Vector3.up;
        
        if (isOilSlick)
        {
            RaycastHit hit;
            Ray theRay = new Ray(transform.position + Vector3.up * 10.0f, Vector3.up * -1f);
            if (Physics.Raycast(theRay, out hit, Mathf.Infinity, placementMask))
            {
                transform.position = hit.point;
                transform.forward = hit.normal;
            }
        }
        else
        {
            transform.up = Vector3.up;
            transform.eulerAngles = new Vector3(0,_launchedBy.transform.eulerAngles.y, 0);

            RaycastHit hit;
            Ray theRay = new Ray(transform.position + Vector3.up * 10.0f, Vector3.up * -1f);
            if (Physics.Raycast(theRay, out hit, Mathf.Infinity, placementMask))
            {
                transform.position = hit.point;
            }
            GetComponent<Collider>().isTrigger = false;
        }
    }

    /// <summary>
    /// A placed stopper that nobody hits is puffed away and pooled 244 seconds after launch.
    /// </summary>
    void Update()
    {
        if (!isDummy && _currentState == stateType.placed)
        {
            float elapsedTime = Time.time - _startTime;

            if (elapsedTime > 244f)
            {
                Puff.makePuff(transform.position);
                removeThreat();
            }
        }
    }

    /// <summary>
    /// AI riders get half the player's oil-slick times: 2.222 versus 4.444 s of skid and 0.7 versus
    /// 1.4 s of spinout. The sound plays only near the player, and the FOV drop only for the human
    /// rider.
    /// </summary>
    public void payload()
    {
        if (isOilSlick)
        {
            _currentTarget.competitor.weaponSkidTime = (_currentTarget.isAI ? 2.222f : 4.444f);
            _currentTarget.competitor.weaponSpinoutTime = (_currentTarget.isAI ? 0.7f : 1.4f);
        }
        else
        {
            _currentTarget.competitor.reduceVelocity();
        }

        if (isNearPlayer())
        {
            if (isOilSlick)
            {
                _currentTarget.competitor.source_weapon.clip = SoundHandler.randomClip(SoundHandler.Sounds.weap_oil);
                _currentTarget.competitor.source_weapon.Play();
            }
            else
            {
                _currentTarget.competitor.source_weapon.clip = SoundHandler.randomClip(SoundHandler.Sounds.weap_stopsign);
                _currentTarget.competitor.source_weapon.Play();
            }
        }

        Puff.makePuffWide(_currentTarget.transform.position, _currentTarget.transform.forward);
        if (!_currentTarget.isAI)
        {
            CamSmoothFollow.self.dropFOV();
        }

    }

    public void asplode()
    {
        _currentState = stateType.finished;
        removeThreat();
    }

    public void removeThreat()
    {
        PoolManager.unMake(this.gameObject);
    }
    
    /// <summary>
    /// Acts only on a non-dummy whose entering collider has a parent carrying a
    /// Motorcycle_Controller; that rider replaces the launch target. A slick ignores contacts
    /// within 0.24 s of launch.
    /// </summary>
    void OnTriggerEnter(Collider obj)
    {
        if (!isDummy)
        {
            if (obj.gameObject != null && obj.gameObject.transform.parent != null)
            {
                GameObject otherGameObject = obj.gameObject.transform.parent.gameObject;
                Motorcycle_Controller otherController = otherGameObject.GetComponent<Motorcycle_Controller>();
                if (otherController != null)
                {
                    _currentTarget = otherController;
                    if (isOilSlick)
                    {
                        if (Time.time > _startTime + 0.24f)
                        {
                            payload();
                            asplode();
                        }
                    }
                    else
                    {
                        payload();
                        asplode();
                    }
                }
            }
        }
    }
}
