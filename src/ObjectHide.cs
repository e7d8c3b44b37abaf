/*
 * A component holding one inspector flag and an empty Awake, so it adds no behaviour of its own.
 */
using UnityEngine;

public class ObjectHide : MonoBehaviour
{

	public bool dontDestroyOnLoad = false;
	void Awake()
	{
	}
}
