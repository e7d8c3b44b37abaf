/*
 * Pairs a product ID with a coin amount and matches product IDs by exact string equality.
 */
using UnityEngine;

[System.Serializable]
public class ItemDetails{
	
	public ItemDetails(string InProductID, int InCoinAmount){
				ProductID = InProductID;
				CoinAmount = InCoinAmount;
	}
	
	public string ProductID;
	public int CoinAmount;
	
	public bool IsProductID(string InProductID){
		return InProductID == ProductID;
	}
}
