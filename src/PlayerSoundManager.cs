using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a random clip per player action through one AudioSource; each new sound cuts off the
/// previous one. Weapon attacks pick their clips by the weapon's item name.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PlayerSoundManager : MonoBehaviour
{
    /// <summary>
    /// The attack clips of one weapon, found by the equipped item's name.
    /// </summary>
    [Serializable]
    public class WeaponSound
    {
        public string weaponName;
        public List<AudioClip> clips;
    }

    [HideInInspector]
    public AudioSource audioSource;
    public List<AudioClip> eatSound;
    public List<AudioClip> drinkSound;
    public List<AudioClip> pickUpSound;
    public List<AudioClip> audioSteps;
    public List<AudioClip> woodCutting;
    public List<AudioClip> mining;
    public List<AudioClip> agriculture;
    public List<AudioClip> prepareBow;
    public List<AudioClip> arrowShot;
    public List<AudioClip> handAttack;
    public List<WeaponSound> weaponAttack;

    [SoundBar]
    public float volumeEat = 1f;
    [SoundBar]
    public float volumeDrink = 1f;
    [SoundBar]
    public float volumePickUp = 1f;
    [SoundBar]
    public float volumeSteps = 1f;
    [SoundBar]
    public float volumeCollecting = 1f;
    [SoundBar]
    public float volumeAttack = 1f;

    private void Awake()
    {
        // Taken in Awake: PlayerManager may play eating and drinking sounds before Start.
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayerEat()
    {
        Play(eatSound, volumeEat);
    }

    public void PlayerDrink()
    {
        Play(drinkSound, volumeDrink);
    }

    public void PickUpResource()
    {
        Play(pickUpSound, volumePickUp);
    }

    public void Runnig()
    {
        Play(audioSteps, volumeSteps);
    }

    public void WoodCutting()
    {
        Play(woodCutting, volumeCollecting);
    }

    public void Mining()
    {
        Play(mining, volumeCollecting);
    }

    public void Agriculture()
    {
        Play(agriculture, volumeCollecting);
    }

    public void PrepareBow()
    {
        Play(prepareBow, volumeAttack);
    }

    public void ArrowShot()
    {
        Play(arrowShot, volumeAttack);
    }

    public void HandAttack()
    {
        Play(handAttack, volumeAttack);
    }

    /// <summary>
    /// A weapon with no clips of its own plays nothing.
    /// </summary>
    public void PlayWeaponAttack(string weaponName)
    {
        if (weaponAttack == null)
        {
            return;
        }
        WeaponSound sound = weaponAttack.Find(item => item.weaponName == weaponName);
        if (sound != null)
        {
            Play(sound.clips, volumeAttack);
        }
    }

    private void Play(List<AudioClip> clips, float volume)
    {
        // Empty or unassigned clip lists are skipped silently.
        if (clips != null && clips.Count > 0)
        {
            audioSource.clip = clips[UnityEngine.Random.Range(0, clips.Count)];
            audioSource.volume = volume;
            audioSource.Play();
        }
    }
}
