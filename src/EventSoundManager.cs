/*
 * Plays a random clip from eventSound at volumeButtonDown through the AudioSource on the same
 * GameObject. Awake fetches the source, so EventSound works from the first frame.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class EventSoundManager : MonoBehaviour
{
    // Fields
    [HideInInspector]
    public AudioSource audioSource;
    public List<AudioClip> eventSound;

    [SoundBar]
    public float volumeButtonDown = 1f;

    private void Awake()
    {
        audioSource = gameObject.GetComponent<AudioSource>();
    }

    public void EventSound()
    {
        // A null or empty list turns the call into a no-op.
        if (eventSound != null && eventSound.Count > 0)
        {
            audioSource.clip = eventSound[Random.Range(0, eventSound.Count)];
            audioSource.volume = volumeButtonDown;
            audioSource.Play();
        }
    }
}
