using UnityEngine;
using myNameSpace;

/// <summary>
/// Plays sound effects at the sound volume from the options. Each sound gets its own temporary
/// object that removes itself when the clip ends, except looping sounds (footsteps), whose source
/// is kept by the caller.
/// </summary>
public static class Sound_Manager {

    /// <summary>
    /// A sound without a place: heard the same everywhere.
    /// </summary>
    public static AudioSource PlaySound(Sound sound) {
        AudioSource audioSource = PlaySound(sound, Vector3.zero, null);
        audioSource.panLevel = 0f;
        return audioSource;
    }

    /// <summary>
    /// Plays sound at position; when audioSource is given, it is played on that source instead of a
    /// new one.
    /// </summary>
    public static AudioSource PlaySound(Sound sound, Vector3 position, AudioSource audioSource = null) {
        AudioClip clip = GetAudioClip(sound);
        bool loop = IsLooping(sound);
        if (audioSource == null) {
            GameObject soundGameObject = new GameObject("Sound_" + sound);
            soundGameObject.transform.position = position;
            audioSource = soundGameObject.AddComponent<AudioSource>();
            audioSource.panLevel = 0.5f;
            if (!loop) {
                Object.Destroy(soundGameObject, clip.length);
            }
        }
        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.volume = Options.GetAudio(Options.AudioType.Sound);
        audioSource.Play();
        return audioSource;
    }

    private static bool IsLooping(Sound sound) {
        return sound == Sound.Footsteps_Hero;
    }

    private static AudioClip GetAudioClip(Sound sound) {
        return Resources.Load<AudioClip>("Sounds/" + sound);
    }
}
