/*
 * Forwards a click to GameManager by sending each listed delegate's method name through
 * SendMessage; the delegate's own target is ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class Click_Handler : MonoBehaviour
{
	public List < EventDelegate > onClick = new List < EventDelegate > ();

	private void OnClick()
	{
		foreach (EventDelegate e in this.onClick) 
		{
			GameManager.Instance.SendMessage(e.methodName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
