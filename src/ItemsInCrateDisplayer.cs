using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The pop-up over a crate tile that lists what the crate may give: one cell per prize of the
/// crate's reward list; cells beyond the list are hidden.
/// </summary>
public class ItemsInCrateDisplayer : MonoBehaviour
{
    public SpriteAtlasContainer atlases;
    public Transform itemsContainer;

    private List<ItemInRewardDisplayer> cells;

    public void ShowDisplayer()
    {
        gameObject.SetActive(true);
    }

    public void HideDisplayer()
    {
        gameObject.SetActive(false);
    }

    public void DisplayCrateItems(RewardContainter crate)
    {
        // The cells are gathered on first use, since the pop-up may start inactive.
        if (cells == null)
        {
            cells = itemsContainer.GetComponentsInChildren<ItemInRewardDisplayer>(true).ToList();
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].getSprite += GetItemSprite;
            }
        }
        for (int i = 0; i < cells.Count; i++)
        {
            if (i < crate.rewardList.Count)
            {
                cells[i].gameObject.SetActive(true);
                cells[i].Display(crate.rewardList[i]);
            }
            else
            {
                cells[i].gameObject.SetActive(false);
            }
        }
    }

    public Sprite GetItemSprite(int id)
    {
        return atlases.GetItemSpriteById(id);
    }
}
