/*
 * Plays sounds for an enemy by picking one random clip from a per-action list and playing it
 * through the AudioSource on the same GameObject, each action with its own volume. Start sets that
 * source up as fully 3D with linear rolloff out to maxDistance, and the play methods rely on the
 * source Start fetched. All play methods share that one source, so each call replaces the clip and
 * cuts off whatever was still sounding. A null or empty list makes the matching call do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class EnemySoundManager : MonoBehaviour
{
    // Fields
    [HideInInspector]
    public AudioSource audioSource;
    public List<AudioClip> audioSteps;
    public List<AudioClip> playerDetect;
    public List<AudioClip> closeAttack;
    public List<AudioClip> distanceAttack;
    public List<AudioClip> spellAttack;
    public List<AudioClip> prepareBow;
    public List<AudioClip> deathSound;

    /// <summary>
    /// Read only in Start, so changing it later has no effect on the source until it is applied
    /// again.
    /// </summary>
    public float maxDistance = 45f;

    [SoundBar]
    public float volumeSteps = 1f;
    [SoundBar]
    public float volumePlayerDetect = 1f;
    [SoundBar]
    public float volumeCloseAttack = 1f;
    [SoundBar]
    public float volumeDistanceAttack = 1f;
    [SoundBar]
    public float volumeSpellAttack = 1f;
    [SoundBar]
    public float volumePrepareBow = 1f;
    [SoundBar]
    public float volumeDeath = 1f;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = gameObject.GetComponent<AudioSource>();
        // start dinamic playing
        audioSource.maxDistance = maxDistance;
        // A blend of 1 makes the sound fully 3D, so loudness depends on the listener's distance
        // and not only on the volume fields.
        audioSource.spatialBlend = 1f;
        // With linear rolloff the sound fades steadily and is silent from maxDistance on, so an
        // enemy beyond 45 units with the default value is not heard.
        audioSource.rolloffMode = AudioRolloffMode.Linear;
    }

    /// <summary>
    /// Uses the audioSteps clips at volumeSteps; like every method below it, it first checks that
    /// the list is non-null and non-empty.
    /// </summary>
    public void Runnig()
    {
        if (audioSteps != null && audioSteps.Count > 0)
        {
            // Integer Random.Range excludes the upper bound, so with 3 clips the index is 0, 1 or
            // 2, never out of range.
            audioSource.clip = audioSteps[Random.Range(0, audioSteps.Count)];
            audioSource.volume = volumeSteps;
            // Play restarts the source with the new clip, stopping any sound another method
            // started on it.
            audioSource.Play();
        }
    }

    public void PlayerDetect()
    {
        if (playerDetect != null && playerDetect.Count > 0)
        {
            audioSource.clip = playerDetect[Random.Range(0, playerDetect.Count)];
            audioSource.volume = volumePlayerDetect;
            audioSource.Play();
        }
    }

    public void CloseAttackSound()
    {
        if (closeAttack != null && closeAttack.Count > 0)
        {
            audioSource.clip = closeAttack[Random.Range(0, closeAttack.Count)];
            audioSource.volume = volumeCloseAttack;
            audioSource.Play();
        }
    }

    public void DistanceAttackSound()
    {
        if (distanceAttack != null && distanceAttack.Count > 0)
        {
            audioSource.clip = distanceAttack[Random.Range(0, distanceAttack.Count)];
            audioSource.volume = volumeDistanceAttack;
            audioSource.Play();
        }
    }

    public void SpellAttackSound()
    {
        if (spellAttack != null && spellAttack.Count > 0)
        {
            audioSource.clip = spellAttack[Random.Range(0, spellAttack.Count)];
            audioSource.volume = volumeSpellAttack;
            audioSource.Play();
        }
    }

    public void PrepareBow()
    {
        if (prepareBow != null && prepareBow.Count > 0)
        {
            audioSource.clip = prepareBow[Random.Range(0, prepareBow.Count)];
            audioSource.volume = volumePrepareBow;
            audioSource.Play();
        }
    }

    /// <summary>
    /// Plays through the same source as the other actions, so a later call on this component can
    /// cut the death sound short.
    /// </summary>
    public void Death()
    {
        if (deathSound != null && deathSound.Count > 0)
        {
            audioSource.clip = deathSound[Random.Range(0, deathSound.Count)];
            audioSource.volume = volumeDeath;
            audioSource.Play();
        }
    }
}
