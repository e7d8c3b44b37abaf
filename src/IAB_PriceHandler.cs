using UnityEngine;

/*
 * This Base class is used for storing the latest price value retrieved via the 
 * IAB at restart of the app.
 */

public class IAB_PriceHandler : MonoBehaviour
{
	/// <summary>
	/// Need to call this gloabally to update price in single IAB manager class.
	/// </summary>
	public void UpdateIABPrices() {}

}
