using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One crate tile of the earned-crates screen: the crate's box and how many the player holds.
/// A click selects it; pressing shows the crate's possible contents and releasing hides them. An
/// empty tile (no crate, or none left) shows nothing and answers no click.
/// </summary>
public class RewardDisplayer : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public event EventHandler onClick;
    public event GetBoxSpriteDelegate getBoxSprite;
    public event EventHandler onPointerUpDown;

    public Image boxImage;
    public Transform countTransform;
    public Text countText;
    public Transform highlight;

    private RewardController reward;

    public RewardController Reward
    {
        get { return reward; }
        set { reward = value; }
    }

    private bool IsEmpty
    {
        get { return reward == null || reward.reward == null || reward.count <= 0; }
    }

    public void Display()
    {
        if (IsEmpty)
        {
            boxImage.gameObject.SetActive(false);
            countTransform.gameObject.SetActive(false);
            return;
        }
        boxImage.gameObject.SetActive(true);
        if (getBoxSprite != null)
            boxImage.sprite = getBoxSprite(reward.reward.id);
        countTransform.gameObject.SetActive(true);
        countText.text = reward.count.ToString();
    }

    public void Highlight()
    {
        highlight.gameObject.SetActive(true);
    }

    public void Dehighlight()
    {
        highlight.gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsEmpty)
            return;
        if (onClick != null)
            onClick(this, new EventArgs());
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (IsEmpty)
            return;
        if (onPointerUpDown != null)
            onPointerUpDown(this, new LongClickEventArgs(true));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onPointerUpDown != null)
            onPointerUpDown(this, new LongClickEventArgs(false));
    }
}
