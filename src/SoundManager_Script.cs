using UnityEngine;

/// <summary>
/// The game's sound manager, one per game, reached through _instance. Music plays on a looping
/// source, the button click on its own source, and the level fail or complete sound on another, so
/// that stopping one leaves the others alone. Sources and clips are assigned in the scene.
/// </summary>
public class SoundManager_Script : MonoBehaviour {
    public static SoundManager_Script _instance;

    public AudioSource musicSource;
    public AudioSource clickSource;
    public AudioSource resultSource;

    public AudioClip gpSound;
    public AudioClip clickSound;
    public AudioClip levelFail;
    public AudioClip levelComplete;

    private void Awake() {
        _instance = this;
    }

    public void playMusic_Sound(AudioClip music) {
        musicSource.clip = music;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void gp_Sound_Stop() {
        musicSource.Pause();
    }

    public void gp_Sound_Resume() {
        musicSource.UnPause();
    }

    public void buttonClickSound() {
        clickSource.PlayOneShot(clickSound);
    }

    public void levelFail_Or_CompleteSound(AudioClip result) {
        resultSource.clip = result;
        resultSource.Play();
    }

    public void Stop_levelFail_Or_CompleteSound() {
        resultSource.Stop();
    }
}
