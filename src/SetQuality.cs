/*
 * Quality menu button: clicking passes qualityLevel to Landenex_Detect.setQuality with false. Every
 * physics step, the widget shows yellow while Landenex_Detect.qualityLevel matches it and white
 * otherwise.
 */
using UnityEngine;

public class SetQuality : MonoBehaviour
{
    public int qualityLevel;

    UIWidget myWidget;

    void Start()
    {
        myWidget = GetComponent<UIWidget>();
    }

    void FixedUpdate()
    {
        if(qualityLevel == Landenex_Detect.qualityLevel)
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
        Landenex_Detect.setQuality(qualityLevel, false);
    }
}
