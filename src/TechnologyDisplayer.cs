/*
 * One tile of the technology list. OnEnable draws it either locked with a level notice or open
 * with its stars. A click or DisplayRecipe raises clickEvent with the tile as sender. The owner
 * sets recipe, star counts and getPlayerLevel, then calls OnEnable itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class TechnologyDisplayer : MonoBehaviour, IPointerClickHandler
{
	public static Color AvailableBlue = new Color(0, 180f/255, 1, 191f/255);

	public Image MainImage;
	public Image backImage;

	public Sprite closeSprite;
	public Sprite openSprite;

	public GameObject Highlight;

	public Image NotificationImage;
	public Text notificationText;

	public Image lockImage;

	public event GetIntDelegate getPlayerLevel;


	public CraftRecipe recipe;

	[HideInInspector]
	public int allStar;
	[HideInInspector]
	public int buildStar;
	public LocalizationDictionary localizationDictionary;

	/// <summary>
	/// Localization key; the localized text is followed by the recipe level.
	/// </summary>
	public static string LevelText = "_craft_tag_at_level";

	public List<Image> allStarImages;
	public List<Image> buildStarImages;

    public event EventHandler clickEvent;

    public void OnEnable() {
		// Hides every star first. Both image lists are walked by allStarImages.Count, so
		// buildStarImages must be at least as long.
		for (int i = 0; i < allStarImages.Count; ++i) {
			allStarImages[i].gameObject.SetActive(false);
			buildStarImages[i].gameObject.SetActive(false);
		}
        // With no level source the player counts as level 1, so any recipe above level 1 shows as
        // locked.
        int level = getPlayerLevel == null ? 1 : getPlayerLevel.Invoke();
        // A locked tile shows the red notice and the lock, and never shows stars.
        if (recipe.Level > level) {
			backImage.sprite = closeSprite;

			NotificationImage.gameObject.SetActive(true);
			NotificationImage.color = CraftComponentDisplayer.unavailableRedColor;
			notificationText.gameObject.SetActive(true);
			lockImage.gameObject.SetActive(true);

			notificationText.text = localizationDictionary.GetLocalizedValueName(LevelText) + " " + recipe.Level.ToString();
        }
        else {
			backImage.sprite = openSprite;

			NotificationImage.gameObject.SetActive(true);
			NotificationImage.color = new Color(0, 0, 0, 0);
			notificationText.gameObject.SetActive(false);
			lockImage.gameObject.SetActive(false);

			// Both lists must be at least as long as the counts.
			for (int i = 0; i < allStar; ++i) {
				allStarImages[i].gameObject.SetActive(true);
			}
			for (int i = 0; i < buildStar; ++i) {
				buildStarImages[i].gameObject.SetActive(true);
			}
		}
    }

    public void DisplayRecipe()
    {
        if(clickEvent !=null)
        clickEvent(this, new EventArgs());
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
        DisplayRecipe();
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
