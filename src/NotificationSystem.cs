/*
 * Shows short on-screen notifications as message prefabs stacked under a layout parent. A caller
 * fills the public text, count and notificationType fields and then calls SetText, which builds
 * the localized string and picks the icon for that type before SendMessage instantiates the prefab
 * and appends it to a queue. Update removes queued messages one at a time, oldest first, each
 * after timeMessageLive seconds. Several types are rate-limited: a flag blocks further messages of
 * that type until a coroutine waits the type's delay and clears it, and repeats within that window
 * are dropped rather than queued.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationSystem : MonoBehaviour
{
#region Parents variables
    /// <summary>
    /// Input for SetText, usually a localization key that gets wrapped in a type-specific phrase;
    /// SetText overwrites it with the final shown string.
    /// </summary>
    [HideInInspector]
    public string text;
    /// <summary>
    /// Seconds each message spends at the front of the queue; because only the front one is timed,
    /// three messages sent together disappear at about 1, 2 and 3 seconds with the default of 1.
    /// </summary>
    public float timeMessageLive = 1f;
    /// <summary>
    /// Ordered oldest first; only the entry at index 0 has its lifetime counted.
    /// </summary>
    private List<NotMessage> messagesList = new List<NotMessage>();
    [HideInInspector]
    public NotificationType notificationType;

    /// <summary>
    /// Quantity put in front of the resource name for Collecting; no other type reads it.
    /// </summary>
    [HideInInspector]
    public int count;

    public LocalizationDictionary localizationDictionary;
    /// <summary>
    /// Parent the message prefabs are created under; it is cast to RectTransform for the layout
    /// rebuild, so it must be a UI element.
    /// </summary>
    public Transform parrentTransform;
    /// <summary>
    /// Prefab copied for each message; its root needs a NotificationContainer component.
    /// </summary>
    public Transform transformMessage;
    
    /// <summary>
    /// Elapsed seconds for the front message only; reset to zero on removal, so the next message
    /// gets its full lifetime from then, not from when it was sent.
    /// </summary>
    private float timer;

    #endregion

#region No instrument variables
    public Sprite notInstrumentSprite;

    public string messageNoEnoughtInstrument = "You do not have the right tool!";
    public float timerNoEnoughtInstrument = 1f;
    
    /// <summary>
    /// Cleared when a no-tool message is shown and set again by MessageNoInstrumentTimerCoroutine
    /// after timerNoEnoughtInstrument seconds.
    /// </summary>
    private bool canPullMessageNoEnoughtInstrument = true;
    
    private Coroutine coroutineNoEnoughtInstrument;
#endregion

#region Low parameter variables
    public Sprite lowParameterSprite;

    public string messageLowLevelParameter = "You have a low level of ";
#endregion

#region Demage from variables
    public Sprite damageSprite;

    public string messageDamage = "You got damage from ";
#endregion

#region Colleting variables
    public Sprite collectedSprite;

    public string messageCollectedResource = " collected";
#endregion

#region NoSpaceInInventory variables
    public Sprite noSpaceSprite;

    public string messageNoSpaceInInventory = "No enough space in Inventory!";
    public float timerNoSpaceInInventory = 3f;
    
    private bool canPullMessageNoSpaceInInventory = true;
    
    private Coroutine coroutineNoSpaceInInventory;
#endregion

#region NewLevel variables
    public Sprite newLevelSprite;

    public string messageNewLevel = "You new LVL - ";
#endregion

#region WeaponBroke variables
    public Sprite weaponBrokeSprite;

    public string messageWeaponBroke = "Your weapon is broken - ";
#endregion

#region AmmoIsOver variables
    public Sprite ammoIsOverSprite;

    public string messageAmmoOver = "Your ammo is over - ";
#endregion

#region NoAmmo variables
    public Sprite noAmmoSprite;

    public string messageNoAmmo = "You don't have ammo";
    public float timerNoAmmo = 1f;
    
    private bool canPullMessageNoAmmo = true;
    
    private Coroutine coroutineNoAmmo;
#endregion

#region ArmorBroke variables
    public Sprite armorBrokeSprite;

    public string messageArmorBroke = "Your equipement is broken - ";
#endregion

#region CollectTechCoin variables
    public Sprite techCollectSprite;

    public string messageTechCoinCollect = "You collect tech coin";
#endregion

#region TechCoinNotCollected variables
    public Sprite noTechCoinSprite;

    public string messageNoTechCoin = "No tech coin";
#endregion                      

#region CompleteQuest variables
    public Sprite questCompleteSprite;

    public string messageQuestComplete = "Quest complete";
#endregion

#region EndBuilidng variables
    public Sprite endBuildingSprite;
    public string messageEndBuilding = "Build end";
#endregion

#region EndCraft variables
    public Sprite endCraftSprite;
    public string messageEndCraft = "Craft end";
#endregion

#region Auto loot variables

    public Sprite noSpaceAutoLootSprite;
    public Sprite noRightResourcesAutoLootSprite;

    /// <summary>
    /// Shared by both auto-loot message types, so showing either one also silences the other for
    /// timerAuto seconds.
    /// </summary>
    private bool canPullAutoMessage = true;
    public string messageNoSpaceAutoLoot = "No Space";
    public float timerAuto = 3f;
    public string messageNoRightResourcesAutoLoot = "No Available Resources";

    private bool canPullDeffoultMessage = true;

    public Sprite deffoultSprite;

    public float timerDeffoult = 3f;
#endregion

    /// <summary>
    /// Icon chosen by SetText and read by SendMessage, so it must be assigned before each
    /// SendMessage call.
    /// </summary>
    private Sprite currentSprite;

    private bool isSprited = false;

    void Update()
    {
        // With an empty queue the timer stays where it was, which is zero after the last removal.
        if(messagesList.Count > 0)
        {
            NotMessage oldestMessage = messagesList[0];
            if(timer < timeMessageLive)
            {
                timer += Time.deltaTime;
            }
            else
            {
                // Removes the list entry and destroys its GameObject together so the queue never
                // holds a destroyed message.
                messagesList.Remove(messagesList[0]);
                Destroy(oldestMessage.transform.gameObject);
                timer = 0;
                isSprited = false;
                
            }
        }
    }

    /// <summary>
    /// Call after setting notificationType and, for the types that use them, text and count; the
    /// message appears at once unless its type is currently throttled.
    /// </summary>
    public void SetText()
    {
        switch (notificationType)
        {
            case NotificationType.NoInstrument:
                if(canPullMessageNoEnoughtInstrument)
                {
                    canPullMessageNoEnoughtInstrument = false;
                    text = localizationDictionary.GetLocalizedValueName(messageNoEnoughtInstrument, "not localized");
                    currentSprite = notInstrumentSprite;
                    SendMessage();

                    coroutineNoEnoughtInstrument = StartCoroutine(MessageNoInstrumentTimerCoroutine());
                }
            break;

            case NotificationType.Collecting:
                // Example: count 3 and text holding a resource key give "3 x " followed by the
                // localized resource name, a space and the localized collected suffix.
                text = count + " x " + localizationDictionary.GetLocalizedValueName(text, "not localized") + " " + localizationDictionary.GetLocalizedValueName(messageCollectedResource, "not localized");
                currentSprite = collectedSprite;
                SendMessage();
            break;

            case NotificationType.NoSpaceInInventory:
                if(canPullMessageNoSpaceInInventory)
                {
                    canPullMessageNoSpaceInInventory = false;
                    text = localizationDictionary.GetLocalizedValueName(messageNoSpaceInInventory, "not localized");
                    currentSprite = noSpaceSprite;
                    SendMessage();

                    coroutineNoSpaceInInventory = StartCoroutine(MessageNoSpaceInInventoryCoroutine());
                }
            break;

            case NotificationType.NewLevel:
                // The caller's text, such as a level number, is appended without localization,
                // unlike the parameter-name types below.
                text = localizationDictionary.GetLocalizedValueName(messageNewLevel, "not localized") + text;
                currentSprite = newLevelSprite;
                SendMessage();
            break;

            case NotificationType.LowLevelParameter:
                // Both the phrase and the caller's parameter name are localized and joined with a
                // space.
                text = localizationDictionary.GetLocalizedValueName(messageLowLevelParameter, "not localized") + " " + localizationDictionary.GetLocalizedValueName(text, "not localized");
                currentSprite = lowParameterSprite;
                SendMessage();
            break;

            case NotificationType.DamageFromParameter:
                text = localizationDictionary.GetLocalizedValueName(messageDamage, "not localized") + " " + localizationDictionary.GetLocalizedValueName(text, "not localized");
                currentSprite = damageSprite;
                SendMessage();
            break;

            case NotificationType.WeaponBroke:
                text = localizationDictionary.GetLocalizedValueName(messageWeaponBroke, "not localized") + " " + localizationDictionary.GetLocalizedValueName(text, "not localized");
                currentSprite = weaponBrokeSprite;
                SendMessage();
            break;

            case NotificationType.ArmorBroke:
                text = localizationDictionary.GetLocalizedValueName(messageArmorBroke, "not localized") + " " + localizationDictionary.GetLocalizedValueName(text, "not localized");
                currentSprite = armorBrokeSprite;
                SendMessage();
            break;

            case NotificationType.AmmoIsOver:
                text = localizationDictionary.GetLocalizedValueName(messageAmmoOver, "not localized") + " " + localizationDictionary.GetLocalizedValueName(text, "not localized");
                currentSprite = ammoIsOverSprite;
                SendMessage();
            break;

            case NotificationType.CollectTechCoin:
                text = localizationDictionary.GetLocalizedValueName(messageTechCoinCollect, "not localized");
                currentSprite = techCollectSprite;
                SendMessage();
            break;

            case NotificationType.TechCoinNotCollected:
                text = localizationDictionary.GetLocalizedValueName(messageNoTechCoin, "not localized");
                currentSprite = noTechCoinSprite;
                SendMessage();
            break;

            case NotificationType.CompleteQuest:
                text = localizationDictionary.GetLocalizedValueName(messageQuestComplete, "not localized");
                currentSprite = questCompleteSprite;
                SendMessage();
            break;

            case NotificationType.NoAmmo:
                if(canPullMessageNoAmmo)
                {
                    canPullMessageNoAmmo = false;
                    text = localizationDictionary.GetLocalizedValueName(messageNoAmmo, "not localized");
                    currentSprite = noAmmoSprite;
                    SendMessage();

                    coroutineNoAmmo = StartCoroutine(MessageNoAmmoCoroutine());
                }
            break;

            case NotificationType.EndBuilding:
                text = localizationDictionary.GetLocalizedValueName(messageEndBuilding, "not localized");
                currentSprite = endBuildingSprite;
                SendMessage();
            break;

            case NotificationType.EndCraft:
                text = localizationDictionary.GetLocalizedValueName(messageEndCraft, "not localized");
                currentSprite = endCraftSprite;
                SendMessage();
            break;

            case NotificationType.NoSpaceAutoLoot:
                if(canPullAutoMessage)
                {
                    canPullAutoMessage = false;
                    text = localizationDictionary.GetLocalizedValueName(messageNoSpaceAutoLoot, "not localized");
                    currentSprite = noSpaceAutoLootSprite;
                    SendMessage();
                    StartCoroutine(MessageAutoCoroutine());
                }
            break;

            case NotificationType.NoRightResourcesAutoLoot:
                if(canPullAutoMessage)
                {
                    canPullAutoMessage = false;
                    text = localizationDictionary.GetLocalizedValueName(messageNoRightResourcesAutoLoot, "not localized");
                    currentSprite = noRightResourcesAutoLootSprite;
                    SendMessage();
                    StartCoroutine(MessageAutoCoroutine());
                }
            break;

            // Shows the caller's text exactly as given, with no localization, under its own
            // throttle flag.
            case NotificationType.Deffoult:
                if(canPullDeffoultMessage)
                {
                    canPullDeffoultMessage = false;
                    currentSprite = deffoultSprite;
                    SendMessage();
                    StartCoroutine(MessageDeffoultCoroutine());
                }
            break;
        }
    }

    private void SendMessage()
    {
        GameObject messageObject = Instantiate(
                transformMessage.gameObject,
                parrentTransform);

        // Rebuilds the parent's layout at once so the new child is positioned this frame rather
        // than after the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)parrentTransform);

        NotificationContainer notificationContainer = messageObject.GetComponent<NotificationContainer>();

        notificationContainer.messageText.text = text;
        notificationContainer.iconImage.sprite = currentSprite;

        // Appended at the end, so its lifetime starts counting only after every earlier message
        // has expired.
        messagesList.Add(new NotMessage(messageObject.transform));    
    }


    #region Coroutines

    /// <summary>
    /// Each of these coroutines waits its type's delay and then re-enables that type's flag; until
    /// then SetText skips that type silently.
    /// </summary>
    IEnumerator MessageNoInstrumentTimerCoroutine()
    {
        yield return new WaitForSeconds(timerNoEnoughtInstrument);

        canPullMessageNoEnoughtInstrument = true;
    }

    IEnumerator MessageDeffoultCoroutine()
    {
        yield return new WaitForSeconds(timerDeffoult);

        canPullDeffoultMessage = true;
    }

    IEnumerator MessageAutoCoroutine()
    {
        yield return new WaitForSeconds(timerAuto);

        canPullAutoMessage = true;
    }

    IEnumerator MessageNoAmmoCoroutine()
    {
        yield return new WaitForSeconds(timerNoAmmo);

        canPullMessageNoAmmo = true;
    }

    IEnumerator MessageNoSpaceInInventoryCoroutine()
    {
        yield return new WaitForSeconds(timerNoSpaceInInventory);

        canPullMessageNoSpaceInInventory = true;
    }
    #endregion
}
