// Stands in for NGUI's UITweener (part of the stand-ins in stubs/): src only holds references to tweens.
using UnityEngine;

public class UITweener : MonoBehaviour {
}
