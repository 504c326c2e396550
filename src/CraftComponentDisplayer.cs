/*
 * Shows one recipe component slot as an icon with held and needed counts, colored by whether
 * enough is held. Pressing and releasing a visible slot raises showDescriptionEvent with its
 * sibling index and an active flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CraftComponentDisplayer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Count text color: the first when held ≥ needed, the second otherwise.
    /// </summary>
    public static Color availableGreenColor = new Color(255f / 255f, 221f / 255f, 150f / 255f, 1);
    public static Color unavailableRedColor = new Color(178f / 255f, 38f / 255f, 38f / 255f, 1);

    public Image MainImage;
    public Image Background;

    public Text CurrentCountText;
    public Text MaxCount;

    public Sprite availableBackground;
    public Sprite unavailableBackground;

    public static Color AvailableBackgroundColor = new Color(255f / 255f, 255f / 255f, 255f / 255f, 0.749f);
    public static Color UnavailableBackgroundColor = new Color(255f / 255f, 255f / 255f, 255f / 255f, 0.349f);

    public void SetItem(Sprite sprite, int curr, int max)
    {
        MainImage.sprite = sprite;
        CurrentCountText.text = curr.ToString();
        // For example, curr 3 and max 5 gives the second color and shows "3" and "/5".
        CurrentCountText.color = curr >= max ? availableGreenColor : unavailableRedColor;
        MaxCount.text = "/" + max.ToString();
    }

    public void Activate()
    {
        MainImage.gameObject.SetActive(true);
        // Shows or hides the parent of the count text, which toggles both count labels together.
        CurrentCountText.transform.parent.gameObject.SetActive(true); 
        Background.sprite = availableBackground;
    }
    public void Deactivate()
    {
        MainImage.gameObject.SetActive(false);
        CurrentCountText.transform.parent.gameObject.SetActive(false);
        Background.sprite = unavailableBackground;
    }

    public event System.EventHandler showDescriptionEvent;
    public void OnPointerDown(PointerEventData eventData)
    {
        // Hidden slots raise nothing, and the sibling index serves as the slot index.
        if (showDescriptionEvent != null && MainImage.gameObject.activeInHierarchy)
        {
            showDescriptionEvent(this, new ComponentDescriptionEventArgs(transform.GetSiblingIndex(), true));
        }
        
    }
    public void OnPointerUp(PointerEventData eventData)
    {

        if (showDescriptionEvent != null && MainImage.gameObject.activeInHierarchy)
        {
            showDescriptionEvent(this, new ComponentDescriptionEventArgs(transform.GetSiblingIndex(), false));
        }
        
    }
}

/// <summary>
/// Carries the slot index, with active true on press and false on release.
/// </summary>
public class ComponentDescriptionEventArgs : System.EventArgs
{
    public int index;
    public bool active;
    public ComponentDescriptionEventArgs(int index, bool active)
    {
        this.index = index;
        this.active = active;
    }
}
