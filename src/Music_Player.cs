using UnityEngine;

/// <summary>
/// Background music: one looping source on an object kept across scene loads, at the music volume
/// from the options. Clips are loaded from Resources/Music by the Music name.
/// </summary>
public static class Music_Player {

    public enum Music {
        PirateAction,
        Dominion,
    }

    private static AudioSource audioSource;
    private static Music activeMusic;

    /// <summary>
    /// Starts music; a request for the music already playing leaves it running.
    /// </summary>
    public static void Play(Music music) {
        if (audioSource == null) {
            GameObject musicGameObject = new GameObject("Music_Player");
            Object.DontDestroyOnLoad(musicGameObject);
            audioSource = musicGameObject.AddComponent<AudioSource>();
            audioSource.loop = true;
            audioSource.panLevel = 0f;
        } else if (activeMusic == music && audioSource.isPlaying) {
            return;
        }
        activeMusic = music;
        audioSource.clip = Resources.Load<AudioClip>("Music/" + music);
        RefreshVolume();
        audioSource.Play();
    }

    public static void RefreshVolume() {
        if (audioSource != null) {
            audioSource.volume = Options.GetAudio(Options.AudioType.Music);
        }
    }
}
