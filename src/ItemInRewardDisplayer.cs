/*
 * One roulette slot showing an item's sprite and count. It gets the sprite through getSprite,
 * which its owner supplies. OnEnable removes a leftover glow clone so the slot can be shown again
 * without it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemInRewardDisplayer : MonoBehaviour
{
    public event GetItemSpriteDelegate getSprite;
    public Image ItemImage;
    public Text countText;
    public Reward reward;

    public void OnEnable()
    {
        var shining = transform.Find("Shining(Clone)");
        if(shining!=null)
            Destroy(shining.gameObject);

    }

    public void Display(Sprite sprite, int count)
    {
        ItemImage.sprite = sprite;
        countText.text = count.ToString();
    }

    public void Display(Reward newRew)
    {
        ItemImage.gameObject.SetActive(true); countText.gameObject.SetActive(true);
        reward = newRew;
        // getSprite must have a subscriber before this is called, because invoking a delegate with
        // no subscribers throws.
        ItemImage.sprite = getSprite(reward.itemID);
        countText.text = reward.count.ToString();
    }
}
