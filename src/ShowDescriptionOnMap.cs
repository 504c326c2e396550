/*
 * Shows or hides an item description for a map icon by matching the icon Image's sprite name to an
 * item's Name.
 */
using UnityEngine;
using System.Linq;

public class ShowDescriptionOnMap : MonoBehaviour
{
    public ShowDescriptionOfItem descriptionOfItem;
    public ItemsStorage items;
    public void ShowDesc(GameObject go)
    {
        // A sprite name that matches no item leaves item null.
        BaseItemInfo item = items.Items.FirstOrDefault(i => i.Name == go.GetComponent<UnityEngine.UI.Image>().sprite.name);
        
        descriptionOfItem.ShowItemDescription(item.Id, go.transform.position);
    }
    public void HideDesc()
    {
        descriptionOfItem.HideDescription();
    }
}
