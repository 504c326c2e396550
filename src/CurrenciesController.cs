/*
 * Positions the currency bar for each menu screen and shows only the counters that screen uses:
 * gold for inventory and quest, tech for craft, and gold, tech and key for the shop. Each Show
 * method moves the anchored position first, then hides every counter before enabling its own.
 */
using UnityEngine;

public class CurrenciesController : MonoBehaviour
{
    public Transform goldTransform;
    public Transform techTransform;
    public Transform keyTransform;

    public Vector2 inventoryPosition;
    public Vector2 craftPosition;
    public Vector2 questPosition;
    public Vector2 shopPosition;
    private Vector2 deffaultPosition;

    private RectTransform thisRectTransform;
    /// <summary>
    /// Caches the RectTransform; every Show method depends on it, so none may run before Awake.
    /// </summary>
    private void Awake()
    {
        thisRectTransform = GetComponent<RectTransform>();
        // Remembers the starting position set by the layout.
        deffaultPosition = thisRectTransform.anchoredPosition;
    }

    public void ShowInventory()
    {
        thisRectTransform.anchoredPosition = inventoryPosition;
        HideAll();
        goldTransform.gameObject.SetActive(true);
    }
    public void ShowCraft()
    {
        thisRectTransform.anchoredPosition = craftPosition;
        HideAll();
        techTransform.gameObject.SetActive(true);
    }
    public void ShowQuest()
    {
        thisRectTransform.anchoredPosition = questPosition;
        HideAll();
        goldTransform.gameObject.SetActive(true);
    }
    public void ShowShop()
    {
        thisRectTransform.anchoredPosition = shopPosition;
        HideAll();
        ShowAll();
    }
    public void ShowAll()
    {
        goldTransform.gameObject.SetActive(true);
        techTransform.gameObject.SetActive(true);
        keyTransform.gameObject.SetActive(true);
    }
    public void HideAll()
    {
        goldTransform.gameObject.SetActive(false);
        techTransform.gameObject.SetActive(false);
        keyTransform.gameObject.SetActive(false);
    }
}
