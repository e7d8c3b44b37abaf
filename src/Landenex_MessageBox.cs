/*
 * Reusable dialog that shows a title and body with either a single OK button or a Yes/No pair,
 * each tied to a callback the caller supplies. A prepare method runs before the box is shown: it
 * stores the callbacks, fills the labels and switches on only the matching buttons. buttonPressed
 * then closes the box and invokes the callback that matches the pressed button's string.
 */
using UnityEngine;

public class Landenex_MessageBox : LandenexMenu 
{
	public delegate void okFunction();
	public okFunction current_ok_function;
	public okFunction current_no_function;
	public okFunction current_yes_function;
	public LandenexButton btn_yes;
	public LandenexButton btn_no;
	public LandenexButton btn_ok;
	public UILabel lbl_yes;
	public UILabel lbl_no;
	public UILabel lbl_ok;
	public UILabel title;
	public UILabel body;

	public override void safeUpdate () 
	{}
	
	public override void buttonPressed (string inString)
	{
		base.buttonPressed (inString);
		// The box is asked to close before the callback runs, so the callback executes after
		// popDown has been requested.
		popDown (false);

		if (inString == "yes") {
			current_yes_function();
		}
		if (inString == "no") {
			current_no_function();
		}
		if (inString == "ok") {
			current_ok_function();
		}
	}
	
	public void prepareOKBox(string inTitle, string inMessage, okFunction inOKFunction, string okText, string optionalOK = "empty" )
	{
		// Clearing the Yes/No callbacks drops any left over from an earlier Yes/No box.
		current_no_function = null;
		current_yes_function = null;

		current_ok_function = inOKFunction;
		
		lbl_ok.text = okText;
		title.text = inTitle;
		body.text = inMessage;

		// The literal "empty" means keep the button's current GameObject name; any other value
		// renames it, which changes the string buttonPressed receives.
		if (optionalOK != "empty")
			btn_ok.name = optionalOK;

		btn_no.gameObject.SetActive (false);
		btn_yes.gameObject.SetActive (false);
		btn_ok.gameObject.SetActive (true);
	}
	
	public void prepareYesNoBox(string inTitle, string inMessage, okFunction inNoFunction, string noText, okFunction inYesFunction, string yesText, string optionalNo = "empty", string optionalYes = "empty" )
	{
		current_no_function = inNoFunction;
		current_yes_function = inYesFunction;

		// The OK callback from an earlier OK box is dropped here for the same reason.
		current_ok_function = null;
		
		lbl_no.text = noText;
		lbl_yes.text = yesText;
		title.text = inTitle;
		body.text = inMessage;
		
		if (optionalNo != "empty")
			btn_no.name = optionalNo;

		if (optionalYes != "empty")
			btn_yes.name = optionalYes;

		btn_no.gameObject.SetActive (true);
		btn_yes.gameObject.SetActive (true);
		btn_ok.gameObject.SetActive (false);
	}
}
