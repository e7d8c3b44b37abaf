using UnityEngine;

public class GarageCamera : MonoBehaviour
{
	public static GarageCamera self;
	// Use this for initialization
	void Awake () 
	{
		self = this;
	}
}
