/*
 * Holds global sound-effect and music volume and mute settings as static fields.
 */
using UnityEngine;

public class AppSoundManager : MonoBehaviour {

    public static float SfxVolume = 1f;
    public static float _MusicVolume = 1f;

    public static bool
        MuteSfx = false,
        MuteMusic = false;


}
