/*
 * Holds in-app purchase product entries (ID, coin reward, formatted price) in a shared static
 * list, and a component keeps its own separate list of the same entry type.
 */
using System.Collections.Generic;
using UnityEngine;

public class CachedIABInventory{

	public string ProductID;
	public int CoinReward;
	public string FormattedPrice;
	
	public CachedIABInventory(string InProductID, int InCoinReward, string InFormattedPrice)
	{
		ProductID = InProductID;
		CoinReward = InCoinReward;
		FormattedPrice = InFormattedPrice;
	}

	public static List<CachedIABInventory> IABInventory = new List<CachedIABInventory>();
	
	public bool IsProductID(string InProductID)
	{
		// Matches by exact, case-sensitive string equality.
		return InProductID == ProductID;
	}
}
 
public class MyClassName : MonoBehaviour {

	public List<CachedIABInventory> IABInventory = new List<CachedIABInventory>();
}
