/*
 * An item kind that carries a note id, which the slot view uses to find its diary icon.
 */
using UnityEngine;

[System.Serializable]
public class StoryItemInfo : BaseItemInfo
{
    public int noteID;
}
