/*
 * Models a harvestable world object that loses one strength point per hit and, at zero, plays its
 * collect animation, leaves the resource list and hides itself after the animation time.
 * CollectingResource drives the normal path, CollectingTechResource adds a chance-based coin roll,
 * and CollectingLootBox only counts down and signals. Awake stores the starting strength and
 * layer, and OnEnable restores the strength and registers the object again, so a reactivated
 * object starts fresh. Particles are requested by writing a shared position asset and the static
 * particle type, then raising a game event, so those writes must come before Raise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectableGameObject : MonoBehaviour
{
    public event EventHandler disableResource;
    public ResourcesList resourcesList;
    public PlayerStatsSO playerStatsSO;
    [SerializeField] [EnumFlags]
    public InstrumentType requireInstrumentType;
    public ParticleType particleType;
    public GameEvent collectingEvent;
    public Vector3SO collectParticlePosition;
    public Vector3 collectParticleOffset;
    public GameEvent disableResourceEvent;
    public Vector3SO disableParticlePosition;
    public Vector3 disableParticleOffset;
    public NotificationEvent notificationEvent;
    public int strengthPoints = 1;
    public int expPoint;
    private int strengthPointsStarting;
    [Range(0.1f, 10.0F)]
    public float canvasScaler = 0.1f;
    [Range(0,1)] public float techChance;

    private NatureAnimationController natureAnimation;
    private EventSoundManager soundManager;
    public DropContainer dropContainer;

    private int originalLayer;
    
    private void Awake()
    {
        dropContainer = GetComponent<DropContainer>();
        strengthPointsStarting = strengthPoints;
        originalLayer = gameObject.layer;
        // With no instrument flag set in the inspector, Hand is added so the requirement is never
        // empty.
        if (requireInstrumentType == 0)
        {
            requireInstrumentType |= InstrumentType.Hand;
        }
    }

    private void OnEnable()
    {
        if (resourcesList != null)
        {
            resourcesList.AdddToList(transform,gameObject.layer);
        }

        // Looked up on this object first, then in its parents; when none is found, hits and
        // collection run without animation or sound, and RemovingNature waits only one frame.
        natureAnimation = GetComponent<NatureAnimationController>();
        if (natureAnimation == null)
        {
            natureAnimation = GetComponentInParent<NatureAnimationController>();
        }

        soundManager = GetComponent<EventSoundManager>();
        // Strength is reset on every enable, so an object that was deactivated and enabled again
        // needs its full count of hits.
        strengthPoints = strengthPointsStarting;
    }
    
    public void CollectingResource()
    {
        strengthPoints--;
        if (collectParticlePosition != null && collectingEvent != null)
        {
            collectParticlePosition.value = transform.position + collectParticleOffset;
            ParticlesManager.conreteParticleType = particleType;
            collectingEvent.Raise();
        }
        // Only the call that brings the count to exactly zero triggers removal; for example a
        // starting strength of 3 gives HitResource on the first two hits and collection on the
        // third.
        if (strengthPoints == 0)
        {

            if (natureAnimation != null)
            {
                natureAnimation.NatureCollect();
                if(soundManager != null)
                    soundManager.EventSound();
            }
            if (dropContainer != null)
            {
                dropContainer.isGenerated = false;
            }
            // Layer 0 is only held until RemovingNature restores originalLayer after deactivation,
            // so the next OnEnable registers the object with its original layer.
            gameObject.SetLayer(0, true);
            if (resourcesList != null)
            {
                resourcesList.RemoveFromList(transform);
            }
            
            if (disableResource != null)
            {
                disableResource(this, new EventArgs());
            }

            StartCoroutine(RemovingNature());
        }
        else
        {
            if (natureAnimation != null)
            {
                natureAnimation.HitResource();
            }
        }
    }

    IEnumerator RemovingNature()
    {
        if (natureAnimation != null)
        {
            // Waits timeToHide so the collect animation can play before the object is hidden.
            yield return new WaitForSeconds(natureAnimation.timeToHide);
        }
        else
        {
            yield return null;
        }
        gameObject.SetActive(false);
        gameObject.SetLayer(originalLayer, true);
    }
    
    /// <summary>
    /// Counts down and notifies on every call, with no zero check and no deactivation.
    /// </summary>
    public void CollectingLootBox()
    {
        strengthPoints--;
        if (disableResource != null)
        {
            disableResource(this, new EventArgs());
        }
    }
    
    public bool CollectingTechResource()
    {
        strengthPoints--;
        if (strengthPoints == 0)
        {
            // Deactivating runs OnDisable at once, which unregisters the object and raises the
            // disable particle before the coin roll.
            gameObject.SetActive(false);
            if (disableResource != null)
            {
                disableResource(this, new EventArgs());
            }
            // CanCollectTechCoin is checked first, so no roll is made when it is false; with
            // techChance 0.25 a roll of 0.1 succeeds and 0.6 fails, and techChance 1 always
            // succeeds.
            if (playerStatsSO.CanCollectTechCoin() && techChance >= UnityEngine.Random.Range(0f, 1f))
            {
                notificationEvent.Raise(NotificationType.CollectTechCoin);
                return true;
            }
            notificationEvent.Raise(NotificationType.TechCoinNotCollected);
            return false;
        }

        return false;
    }

    public void OnDisable()
    {
        if (resourcesList != null)
        {
            resourcesList.RemoveFromList(transform);
        }

        // Runs on every deactivation, including the end of RemovingNature, and always uses the
        // ResouceCollected particle type.
        if (disableParticlePosition != null && disableResourceEvent != null)
        {
            disableParticlePosition.value = transform.position + disableParticleOffset;
            ParticlesManager.conreteParticleType = ParticleType.ResouceCollected;
            disableResourceEvent.Raise();
        }
    }
}
