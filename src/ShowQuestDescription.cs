/*
 * Renders the description blocks stored for one quest ID into a container, creating one prefab per
 * block according to its mode.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShowQuestDescription : MonoBehaviour
{
    public GameObject headerText;
    public GameObject textLeft;
    public GameObject textRight;
    public GameObject wideText;
    public GameObject wideImage;

    public QuestDescriptionsSrotage questDescriptionsSrotage;

    public SpriteAtlasContainer sprites;
    public Transform container;

    public void Clear()
    {
        for (int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Always clears first, so -1 or an ID with no stored description leaves the container empty.
    /// Blocks are built in list order.
    /// </summary>
    public void SetQuest(int questID)
    {
        Clear();
        if (questID == -1)
            return;

        QuestDescription qd = questDescriptionsSrotage.questDescriptions.FirstOrDefault(d => d.questID == questID);
        if (qd == null)
        {
            return;
        }

        for (int i = 0; i < qd.descriptions.Count; i++)
        {
            // Text modes localize the block's text key immediately, and image modes set the first
            // child Image's sprite from the image name. Left and Right modes do both; modes with
            // no text or no image ignore that field.
            switch (qd.descriptions[i].mode)
            {
                case DescriptionMode.HeaderText:
                    GameObject hT = Instantiate(headerText, container);
                    // The header prefab must carry LocalizedUIText on its root, since only this
                    // mode uses GetComponent rather than searching children.
                    hT.GetComponent<LocalizedUIText>().LocalizeImmediatly(qd.descriptions[i].textKey);
                    break;
                case DescriptionMode.LeftText:
                    GameObject lT = Instantiate(textLeft, container);
                    lT.GetComponentInChildren<LocalizedUIText>().LocalizeImmediatly(qd.descriptions[i].textKey);
                    lT.GetComponentInChildren<Image>().sprite = sprites.GetQuestDescriptionSprite(qd.descriptions[i].imageName);
                    break;
                case DescriptionMode.RightText:
                    GameObject rT = Instantiate(textRight, container);
                    rT.GetComponentInChildren<LocalizedUIText>().LocalizeImmediatly(qd.descriptions[i].textKey);
                    rT.GetComponentInChildren<Image>().sprite = sprites.GetQuestDescriptionSprite(qd.descriptions[i].imageName);
                    break;
                case DescriptionMode.WideText:
                    GameObject wT = Instantiate(wideText, container);
                    wT.GetComponentInChildren<LocalizedUIText>().LocalizeImmediatly(qd.descriptions[i].textKey);
                    break;
                case DescriptionMode.WideImage:
                    GameObject wI = Instantiate(wideImage, container);
                    wI.GetComponentInChildren<Image>().sprite = sprites.GetQuestDescriptionSprite(qd.descriptions[i].imageName);
                    break;
            }
        }
    }
}
