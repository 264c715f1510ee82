using UnityEngine;

/// <summary>
/// Plays the sound effects by index and the music tracks in turn, starting with the first.
/// </summary>
public class SoundManager : MonoBehaviour {

    public static SoundManager Instance;

    public AudioClip[] seClips;
    public AudioClip[] bgmClips;

    private AudioSource audioSource;

    private int bgmIndex = -1;

    void Awake() {
        Instance = this;
        audioSource = GetComponent<AudioSource>();
    }

    void Start() {
        ChangeBGM();
    }

    public void PlaySE(int index) {
        audioSource.PlayOneShot(seClips[index]);
    }

    public void ChangeBGM() {
        bgmIndex = (bgmIndex + 1) % bgmClips.Length;
        audioSource.clip = bgmClips[bgmIndex];
        audioSource.Play();
    }
}
