/*
 * Loading screen that, once its pop-up has finished, waits just over one second and then asks
 * Screen_Manager to enter the game, doing so at most once per instance.
 */
using UnityEngine;

public class Landenex_Loading : LandenexMenu 
{

	bool calledInit;
	public static Landenex_Loading self;
	float popupTime = -1;

	//show()
	public static void show()
	{
		LandenexManager.show("landenex_loading");
	}
	
	// Use this for initialization
	public override void safeStart() 
	{}
	
	// Update is called once per frame
	public override void safeUpdate () 
	{
		// popupTime stays -1 until didPopUp stamps it, so the one-second countdown cannot start
		// while the menu is still popping up.
		if (popupTime != -1 && Time.time > popupTime + 1) {
				if (!calledInit && null != Screen_Manager.Instance) {
				calledInit = true;
					Screen_Manager.Instance.GotoGame ();
				}
		}
	}

	public override void popUp ()
	{
		base.popUp ();
		transform.localScale = Vector3.one;
		self = this;
	}
	
	public override void didPopUp ()
	{
		popupTime = Time.time;
		base.didPopUp ();
	}
	
	public override void popDown (bool forced)
	{
		base.popDown (forced);
	}
	
	public override void didPopDown (bool forced)
	{
		base.didPopDown (forced);
	}
	
	public override void buttonPressed (string inString)
	{
	}
}
