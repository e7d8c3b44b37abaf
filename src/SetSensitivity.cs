/*
 * Drives a row of steering-sensitivity buttons. Each button holds one value, clicking it saves
 * that value to PlayerPrefs, and every button highlights itself yellow while its value matches the
 * stored one.
 */
using UnityEngine;

public class SetSensitivity : MonoBehaviour
{
	public static int _sensitivity;

	public static bool sensDirty = true;

	private UIWidget myWidget;

	public int mySensitivity;

    public static int sensitivity
    {
        get
        {
            // The setter marks the cache dirty, so the next read reloads from PlayerPrefs, with 1
            // as the default when the key is missing.
            if (SetSensitivity.sensDirty)
            {
                SetSensitivity.sensDirty = false;
                SetSensitivity._sensitivity = PlayerPrefs.GetInt("SteerSensitivity", 1);
            }
            return SetSensitivity._sensitivity;
        }
        set
        {
            SetSensitivity.sensDirty = true;
            SetSensitivity._sensitivity = value;
            PlayerPrefs.SetInt("SteerSensitivity", SetSensitivity._sensitivity);
            Debug.Log("setsens");
            PlayerPrefs.Save();
        }
    }

	private void Start()
	{
		this.myWidget = base.GetComponent<UIWidget>();
	}

	private void FixedUpdate()
	{
		// Polled every physics tick, so a click on any button updates the highlight on all of
		// them.
		if (SetSensitivity.sensitivity == this.mySensitivity)
		{
			base.transform.localScale = Vector3.one;
			this.myWidget.color = Color.yellow;
		}
		else
		{
			base.transform.localScale = Vector3.one;
			this.myWidget.color = Color.white;
		}
	}

	private void OnClick()
	{
		SetSensitivity.sensitivity = this.mySensitivity;
	}
}
