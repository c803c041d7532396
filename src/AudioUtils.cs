using UnityEngine;

public static class MyAudioSettings {

    /// <summary>
    /// Kept in PlayerPrefs; on until the player turns it off.
    /// </summary>
    public static bool IsSoundOn {
        get {
            return PlayerPrefs.GetInt("sound_on", 1) == 1;
        }
        set {
            PlayerPrefs.SetInt("sound_on", value ? 1 : 0);
        }
    }
}

public static class AudioUtils {

    public static void PlaySound(AudioSource source, AudioClip clip) {
        if (MyAudioSettings.IsSoundOn) {
            source.PlayOneShot(clip);
        }
    }
}
