/*
 * Chooses the resource the player should collect next, marks it with a highlight object, and tells
 * listeners which collect button to show. Update scans every requestFrequency seconds unless
 * scanning is paused, and a pause lasts only while currentResource stays present and active.
 * Normal mode collects colliders on the mask within radius and within 2 units of height. Auto-loot
 * mode instead takes ResourcesList entries that the player's inventory can collect. The chosen
 * target gets the highlight and a SetButtonEvent naming an instrument, and HideHighLight clears
 * both.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

public class ResourceDetector : MonoBehaviour
{
    public List<Transform> resourcesTrans;
	public ResourcesList resourcesList;
	public PlayerStatsSO playerStatsSO;
	[Tooltip("Radius where we detecting resources")]
	public float radius;
	/// <summary>
	/// Radius read from the player's stats in Start; AutoLootOff restores it.
	/// </summary>
	float baseRadius;
    [Tooltip("Resources Mask")]
    public LayerMask mask = new LayerMask();
	/// <summary>
	/// Mask captured in Start; AutoLootOff restores it.
	/// </summary>
	LayerMask baseMask;
	[SerializeField]
	[Tooltip("Canvas object with wich we want to hightlight our resource")]
	private GameObject highlightCanvasPrefab;
	[Tooltip("Canvas object with wich we want to hightlight our resource")]
    private Transform highlighTransform;
    [Tooltip("How often we want to check enable resources in radius")]
	[Range(0.01f, 1f)]
	public float requestFrequency = 0.01f;
	[SerializeField]
	[EnumFlags]
	[Tooltip("Instruments wich player have")]
	public InstrumentType instruments;

	[Tooltip("Varible to call SetClosest target")]
	float delay;
	[Tooltip("Current selected resource")]
	public Transform currentResource;
	 
	const int resourceLayer = 8;

	CircleMessGenerator circle;

	[Tooltip("Vatible used for not to jump between two close targets")]
	float deltaDistance = .5f;
	[Tooltip("Default vector3 to not use constructor often")]
	Vector3 vector3One = Vector3.one;
	public Vector3 offset = new Vector3(0,.5f,0);
	Collider[] resources;
	/// <summary>
	/// Freezes the selection while true; Update clears it once the selected resource is gone or
	/// inactive.
	/// </summary>
	public bool scannerIsInactive = false;
	bool autoMode = false;

	/// <summary>
	/// Any stone or iron variant matches its group, and the button is raised with the iron variant.
	/// </summary>
	InstrumentType Axe = InstrumentType.StoneAxe | InstrumentType.IronAxe;
	InstrumentType Hoe = InstrumentType.StoneHoe | InstrumentType.IronHoe;
	InstrumentType Pickaxe = InstrumentType.StonePickaxe | InstrumentType.IronPickaxe;

	Projector projector;

	public event EventHandler SetButtonEvent;
	public event EventHandler resourceDetectEvent;
	public event EventHandler noResourceEvent;

    public NotificationEvent notification;

    public List<ResourceItem> currRes = new List<ResourceItem>();


    /// <summary>
    /// Relies on playerStatsSO.playerManager, which PlayerManager assigns in OnEnable, so that must
    /// have run first. Hand is always added to instruments.
    /// </summary>
    void Start()
    {
		
        radius = playerStatsSO.playerManager.currentPlayerStats.playerDetectResourceRadius;
		baseRadius = radius;
         
        delay = requestFrequency;
		instruments |= InstrumentType.Hand;
		highlighTransform = Instantiate(highlightCanvasPrefab).transform;
		circle = highlighTransform.GetComponent<CircleMessGenerator>();
		projector = highlighTransform.GetComponent<Projector>();
		baseMask = mask;
    }

    void Update()
    {
		// While paused, the countdown is reset every frame, so after resuming the next scan comes
		// requestFrequency later.
		delay -= Time.deltaTime;
		if(scannerIsInactive)
		{
			delay = requestFrequency;
		}
		// The pause ends on its own when the held resource has been destroyed or deactivated.
		if((scannerIsInactive && currentResource == null) || (scannerIsInactive && !currentResource.gameObject.activeInHierarchy))
		{
			scannerIsInactive = false;	
		}
		if(!scannerIsInactive && delay <= 0)
		{
			SetClosestTarget();
			delay = requestFrequency;
		}
    }

	public void AutoLootOn()
	{
		// Drops the current pick and hides the highlight so the next scan chooses afresh. The mask
		// becomes the Resource and TechResource layers.
		radius = baseRadius * 150;
		mask = LayerMask.GetMask("Resource") + LayerMask.GetMask("TechResource");
		currentResource = null;
		HideHighLight();
		autoMode = true;
	}

	public void AutoLootOff()
	{
		radius = baseRadius;
		mask = baseMask;
		autoMode = false;
	}

    public void SetClosestTarget()
    {
        if (!autoMode)
        {
            // Physics query on the current mask, filtered to colliders within 2 units of the
            // player's height.
            resources = Physics.OverlapSphere(transform.position, radius, (int)mask);
            resources = resources.Where(r => Mathf.Abs(r.transform.position.y - transform.position.y) < 2).ToArray();
            if (resources != null && resources.Length > 0)
            {
                // Starts from the current target when it is still active and on the mask, so the
                // margin in the loop keeps it; otherwise starts from the first hit.
                Transform closestTarget = currentResource == null || currentResource.gameObject.activeInHierarchy == false || (mask.value & (1 << currentResource.gameObject.layer)) == 0 ? resources[0].transform : currentResource;

                for (int i = 0; i < resources.Length; i++)
                {
                    if (Vector3.Distance(resources[i].transform.position, transform.position) + deltaDistance < Vector3.Distance(closestTarget.transform.position, transform.position))
                    {
                        closestTarget = resources[i].transform;
                    }
                }
                currentResource = closestTarget.transform;
                if (resourceDetectEvent != null)
                {
                    resourceDetectEvent(this, new EventArgs());
                }

                highlighTransform.gameObject.SetActive(true);
                highlighTransform.position = currentResource.position + offset;
                // Hand is matched exactly; otherwise the first matching group in the order axe,
                // hoe, pickaxe is used. A requirement in none of them raises no button event.
                CollectableGameObject collectable = currentResource.GetComponent<CollectableGameObject>();
                if (collectable.requireInstrumentType == InstrumentType.Hand)
                {
                    InvokeButton(InstrumentType.Hand, true);
                }
                else if ((collectable.requireInstrumentType & Axe) != 0)
                {
                    InvokeButton(InstrumentType.IronAxe, true);
                }
                else if ((collectable.requireInstrumentType & Hoe) != 0)
                {
                    InvokeButton(InstrumentType.IronHoe, true);
                }
                else if ((collectable.requireInstrumentType & Pickaxe) != 0)
                {
                    InvokeButton(InstrumentType.IronPickaxe, true);
                }
                if (collectable != null)
                {
                    // The projector size and scale follow canvasScaler, so 2 doubles the marker;
                    // HideHighLight resets the scale to one.
                    projector.orthographicSize = collectable.canvasScaler;
                    highlighTransform.localScale = vector3One * collectable.canvasScaler;
                }

            }
            else
            {
                if (noResourceEvent != null)
                {
                    noResourceEvent(this, new EventArgs());
                }
                HideHighLight();
            }
        }
        else
        {
            if (resourcesList.resourceItems != null && resourcesList.resourceItems.Count > 0)
            {
                // An entry qualifies if it is on layer 13, or if its drops fit the inventory and
                // its instrument is allowed. Because && binds tighter than ||, layer-13 entries
                // skip both checks.
                currRes = resourcesList.resourceItems.FindAll(someitem => someitem.resourceLayer == 13 ||
                    playerStatsSO.playerManager.playerInventory.CanCollectLoot(someitem.colObj.dropContainer.dropList) && playerStatsSO.playerManager.playerInventory.CanCollectResource(someitem.colObj.requireInstrumentType));

                if (currRes != null && currRes.Count > 0)
                {
                    Transform closestTarget = currentResource == null || currentResource.gameObject.activeInHierarchy == false || (mask.value & (1 << currentResource.gameObject.layer)) == 0 ? currRes[0].resource : currentResource;
                    for (int i = 0; i < currRes.Count; i++)
                    {
                        // Uses the same margin rule as normal mode, but each closer candidate is
                        // checked against the inventory again before it replaces the pick.
                        if (Vector3.Distance(currRes[i].resource.position, transform.position) + deltaDistance < Vector3.Distance(closestTarget.transform.position, transform.position))
                        {

                            CollectableGameObject candidate = currRes[i].colObj;
                            if (candidate != null && candidate.dropContainer != null)
                            {
                                if (playerStatsSO.playerManager.playerInventory.CanCollectLoot(candidate.dropContainer.dropList) && playerStatsSO.playerManager.playerInventory.CanCollectResource(candidate.requireInstrumentType))
                                {
                                    closestTarget = currRes[i].resource;
                                }
                            }
                            else if (currRes[i].resourceLayer == 13)
                            {
                                closestTarget = currRes[i].resource;
                            }
                        }
                    }
                    // The final pick is checked again, because a retained currentResource never
                    // went through the filter. Failing this check raises NoSpaceAutoLoot instead.
                    CollectableGameObject closestCollectable = closestTarget.GetComponent<CollectableGameObject>();
                    if (closestTarget.gameObject.layer == 13 || (playerStatsSO.playerManager.playerInventory.CanCollectLoot(closestCollectable.dropContainer.dropList) && playerStatsSO.playerManager.playerInventory.CanCollectResource(closestCollectable.requireInstrumentType)))
                    {
                        currentResource = closestTarget.transform;
                        if (resourceDetectEvent != null)
                        {
                            resourceDetectEvent(this, new EventArgs());
                        }

                        highlighTransform.gameObject.SetActive(true);
                        highlighTransform.position = currentResource.position + offset;
                        CollectableGameObject collectable = currentResource.GetComponent<CollectableGameObject>();
                        if (collectable.requireInstrumentType == InstrumentType.Hand)
                        {
                            InvokeButton(InstrumentType.Hand, true);
                        }
                        else if ((collectable.requireInstrumentType & Axe) != 0)
                        {
                            InvokeButton(InstrumentType.IronAxe, true);
                        }
                        else if ((collectable.requireInstrumentType & Hoe) != 0)
                        {
                            InvokeButton(InstrumentType.IronHoe, true);
                        }
                        else if ((collectable.requireInstrumentType & Pickaxe) != 0)
                        {
                            InvokeButton(InstrumentType.IronPickaxe, true);
                        }
                        if (collectable != null)
                        {
                            projector.orthographicSize = collectable.canvasScaler;
                            highlighTransform.localScale = vector3One * collectable.canvasScaler;
                        }
                    }
                    else
                    {
                        HideHighLight();
						notification.Raise(NotificationType.NoSpaceAutoLoot);
                    }
                }
                else
                {
                    // No entry passed the filter.
                    HideHighLight();
					notification.Raise(NotificationType.NoRightResourcesAutoLoot);
                }
            }
            else
            {
                HideHighLight();
				notification.Raise(NotificationType.NoRightResourcesAutoLoot);
            }
        }
    }

    void HideHighLight()
    {
        InvokeButton(InstrumentType.Hand, false);
        currentResource = null;
        highlighTransform.localScale = vector3One;
        highlighTransform.gameObject.SetActive(false);
    }

    public void InvokeButton(InstrumentType instrument, bool active)
	{
		// Raises the event only when there are subscribers; the args carry the instrument and
		// whether the button should be active.
		if(SetButtonEvent != null)
		{
			
			SetButtonEvent(this, new CollectButtonEventArgs(instrument, active));
		}
			
	}
}
