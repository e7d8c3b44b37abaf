/*
 * Calls the shared Billboarder update once per rendered frame.
 */
using UnityEngine;

public class BillboardManager : MonoBehaviour
{
	void Update()
	{
		Billboarder.StaticUpdate();
	}
}
