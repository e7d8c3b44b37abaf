// Stands in for NGUI's UIPanel (part of the stand-ins in stubs/): a rect with anchors, draws nothing.
using UnityEngine;

public class UIPanel : UIRect {
}
