/*
 * Base for pooled objects; PoolManager.make calls resetPoolable whenever one is handed out.
 */
using UnityEngine;

public class Poolable : MonoBehaviour
{
    public Poolable ()
    {
    }
    public virtual void resetPoolable(){

    }
}
