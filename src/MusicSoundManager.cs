using UnityEngine;

/// <summary>
/// The background music, on the object tagged MainCamera. isPlay turns it on and off; it starts
/// as SettingsController saved it ("musicSetting" = "off" keeps it silent).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicSoundManager : MonoBehaviour
{
    [HideInInspector]
    public AudioSource audioSource;

    private string musicSetting = "musicSetting";
    private string musicOffState = "off";
    private bool playing;

    public bool isPlay
    {
        get
        {
            return playing;
        }
        set
        {
            playing = value;
            if (playing)
            {
                if (!audioSource.isPlaying)
                    audioSource.Play();
            }
            else
            {
                audioSource.Stop();
            }
        }
    }

    private void Awake()
    {
        audioSource = gameObject.GetComponent<AudioSource>();
        if (audioSource == null)
            audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.loop = true;
        isPlay = PlayerPrefs.GetString(musicSetting, string.Empty) != musicOffState;
    }
}
