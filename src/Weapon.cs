/*
 * Base for pooled weapons: deploy does nothing here, and Start resets the object once unless it is
 * already initialised.
 */
using UnityEngine;


public class Weapon : Poolable
{
    protected bool initialised;
    public AudioSource m_AudioSource;

    public virtual void deploy(Motorcycle_Controller inTarget, Motorcycle_Controller inLaunchedBy)
    {
    }

    public virtual void Start()
    {
        if (!initialised)
        {
            resetPoolable();
        }
    }

    protected bool isNearPlayer()
    {
        return CObject.s_isNearPlayer(transform);
    }
}
