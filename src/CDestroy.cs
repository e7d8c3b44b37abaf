/*
 * A pickup that clears its reservation time through the base reset and then destroys its own game
 * object, so any reset removes it for good.
 */
using UnityEngine;

public class CDestroy : CObject
{

	public CDestroy()
	{
	}

	public override void ResetObject()
	{
		base.ResetObject();
		Destroy(gameObject);
	}
}
