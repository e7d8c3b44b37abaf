// Stands in for NGUI's UISlider (part of the stand-ins in stubs/): a progress bar, draws nothing.
using UnityEngine;

public class UISlider : UIProgressBar {
}
