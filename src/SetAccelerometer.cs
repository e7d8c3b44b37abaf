/*
 * Steering-mode menu button: clicking stores setAccelerometer in CarMain.accelerometerControls and
 * in PlayerPrefs as 1 or 0. Every physics step, the widget turns yellow while its mode is active
 * and white otherwise.
 */
using UnityEngine;

public class SetAccelerometer : MonoBehaviour
{
    public bool setAccelerometer;

    UIWidget myWidget;

    void Start()
    {
        myWidget = GetComponent<UIWidget>();
    }

    void FixedUpdate()
    {
        if(setAccelerometer == CarMain.accelerometerControls)
        {
            transform.localScale = Vector3.one;
            myWidget.color = Color.yellow;
        }
        else
        {
            transform.localScale = Vector3.one;
            myWidget.color = Color.white;

        }
    }

    void OnClick()
    {
        CarMain.accelerometerControls = setAccelerometer;
        PlayerPrefs.SetInt("usingAccelerometer", CarMain.accelerometerControls ? 1 : 0);
    }
}
