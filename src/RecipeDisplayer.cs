/*
 * Draws one recipe tile and passes clicks on it to listeners. SetRecipe only stores the recipe.
 * ShowRecipe redraws the tile and runs on every enable: it compares the recipe's level with the
 * level from getPlayerLevel, dims the icon and shows the lock when the recipe's level is higher,
 * and asks getBackground for a backdrop sprite. Pointer clicks reach DisplayRecipe through the
 * explicit IPointerClickHandler implementation and are passed on as clickEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public delegate string GetStringDelegate(string text);
public delegate Sprite GetRecipeBackground(int itemID, int price, int level);

public class RecipeDisplayer : MonoBehaviour, IPointerClickHandler
{
    public static Color AvailableBlue = new Color(0, 0.7058824f, 1, 0.7490196f);
    public static Color HalphWhite = new Color(1, 1, 1, 0.25f);
    public static string LevelText = "At Level ";
    private static string levelTag = "_craft_tag_at_level";

    public Image BackgroundImage;
    public Image MainImage;
    public GameObject Highlight;

    public Text notificationText;
    public Image Lock;
    public event GetIntDelegate getPlayerLevel;
    public event GetStringDelegate getLocalizedText;
    public event EventHandler pointerHoldEvent;
    public event EventHandler clickEvent;
    public event GetRecipeBackground getBackground;

    private CraftRecipe Recipe;

    public CraftRecipe recipe { get { return Recipe; } }

    public void OnEnable()
    {
        ShowRecipe();
    }

    public virtual void ShowRecipe()
    {
        if (Recipe == null)
            return;

        // Without a getPlayerLevel handler the player counts as level 1, so any recipe at level 2
        // or above shows as locked.
        int playerLevel = getPlayerLevel == null ? 1 : getPlayerLevel();
        // A recipe at level 3 with a player at level 2 gives a locked tile with a quarter-opaque
        // icon. Equal levels unlock it.
        if (recipe.Level > playerLevel)
        {
            notificationText.gameObject.SetActive(true);
            notificationText.text = getLocalizedText(recipe.Name);
            MainImage.color = HalphWhite;
            Lock.gameObject.SetActive(true);
        }
        else
        {
            notificationText.gameObject.SetActive(true);
            notificationText.text = getLocalizedText(recipe.Name);
            MainImage.color = Color.white;
            Lock.gameObject.SetActive(false);
        }
        GetBackground();
    }

    public void GetBackground()
    {
        // With no handler attached, the background sprite stays as it was.
        if (getBackground != null)
        {
            BackgroundImage.sprite = getBackground(recipe.ItemID, recipe.price, recipe.Level);
        }
    }

    public bool HoldEventNull()
    {
        return (pointerHoldEvent == null);
    }

    public void InvokeHoldEvent(bool pressed)
    {
        pointerHoldEvent(this, new LongClickEventArgs(pressed));
    }

    public void DisplayRecipe()
    {
        // A click before SetRecipe, or with no listener attached, does nothing.
        if (clickEvent != null && recipe != null)
            clickEvent(this, new EventArgs());
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        DisplayRecipe();
    }

    public void SetRecipe(CraftRecipe cr)
    {
        Recipe = cr;
    }

    public void HighlightObject()
    {
        Highlight.SetActive(true);
    }

    public void DehighlightObject()
    {
        Highlight.SetActive(false);
    }
}
