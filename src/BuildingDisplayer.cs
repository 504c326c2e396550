using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A build-mode tile for one technology. BuildingsDisplayer sets the technology, the callbacks and
/// the player's level right after instantiating it; the tile draws itself on Start and raises
/// clickEvent when clicked.
/// </summary>
public class BuildingDisplayer : MonoBehaviour, IPointerClickHandler
{
    public Image MainImage;
    public Image ItemImage;
    public Text nameText;
    public Text descriptionText;
    public GameObject HighlightObject;
    public Image lockImage;
    public Text levelText;

    [HideInInspector]
    public Technology technology;
    [HideInInspector]
    public int playerLevel;

    public event EventHandler clickEvent;
    public event GetLocalizedString getName;
    public event GetLocalizedString getDescription;
    public event GetItemSpriteDelegate getItemSprite;
    public event GetItemSpriteDelegate getTechSprite;

    private void Start()
    {
        ShowBuilding();
    }

    /// <summary>
    /// Name, description and picture of the technology; the first item it unlocks, if any; the
    /// lock with the needed level while the player is below the technology's player level.
    /// </summary>
    public void ShowBuilding()
    {
        if (technology == null)
        {
            return;
        }
        if (getName != null)
        {
            nameText.text = getName(technology.name);
        }
        if (getDescription != null)
        {
            descriptionText.text = getDescription(technology.name);
        }
        if (getTechSprite != null)
        {
            MainImage.sprite = getTechSprite(technology.id);
        }
        if (getItemSprite != null && technology.oppenedItems != null && technology.oppenedItems.Count > 0)
        {
            ItemImage.sprite = getItemSprite(technology.oppenedItems[0]);
        }
        bool locked = playerLevel < technology.playerLevel;
        lockImage.gameObject.SetActive(locked);
        levelText.text = locked ? technology.playerLevel.ToString() : string.Empty;
    }

    public void Highlight()
    {
        HighlightObject.SetActive(true);
    }

    public void Dehighlight()
    {
        HighlightObject.SetActive(false);
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (clickEvent != null)
        {
            clickEvent(this, new EventArgs());
        }
    }
}
