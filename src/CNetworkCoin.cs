/*
 * A coin whose visibility check fails while any mission is running and otherwise defers to the
 * base check; Start marks it as a zombie so the check applies.
 */
using UnityEngine;

public class CNetworkCoin : CObject
{
	public int networkID;
	public int networkValue = 1;

	public CNetworkCoin()
	{
	}

	protected override bool secondaryCheck()
	{
		if (MissionManager.currentMission != null)
		{
			return false;
		}
		return base.secondaryCheck();
	}
}
