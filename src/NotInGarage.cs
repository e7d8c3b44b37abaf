/*
 * Destroys its object during Awake whenever the player is in the garage.
 */
using UnityEngine;

public class NotInGarage : MonoBehaviour
{
	void Awake()
	{
		if (GameManager.playerInGarage)
		{
			DestroyImmediate(this.gameObject);
		}
	}
}
