/*
 * Holds one audio object, created on first use of Instance and kept across scene loads, with a
 * looping music source and a separate source for one-shot sounds; muting switches both together.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    private AudioSource musicSource;
    private AudioSource soundSource;

    private static AudioManager _instance;

    public static AudioManager Instance {
        get {
            if(_instance == null) {
                GameObject go = new GameObject("AudioManagerObject");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AudioManager>();
            }

            return _instance;
        }
    }

    void Awake() {
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
        soundSource = gameObject.AddComponent<AudioSource>();
    }

    public bool IsMuted {
        get { return musicSource.mute; }
    }

    public void PlayMusic(AudioClip clip) {
        // Volume returns to full on every call, even when the same clip keeps playing, which
        // undoes LowMusicVolume's 0.2.
        musicSource.volume = 1f;
        if(musicSource.clip == clip && musicSource.isPlaying) {
            return;
        }
        musicSource.clip = clip;
        musicSource.Play();
    }

    public void PlaySound(AudioClip clip) {
        soundSource.PlayOneShot(clip);
    }

    public void LowMusicVolume() {
        musicSource.volume = 0.2f;
    }

    public void ToggleVolumen() {
        musicSource.mute = !musicSource.mute;
        soundSource.mute = musicSource.mute;
    }

    public void OnApplicationQuit() {
        // Clearing the reference makes the next Instance access create a new object.
        _instance = null;
    }
}
