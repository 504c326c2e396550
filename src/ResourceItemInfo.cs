/*
 * An item kind whose slot always shows a stack count and no durability bar.
 */
using UnityEngine;

[System.Serializable]
public class ResourceItemInfo : BaseItemInfo
{
    public override DisplayItemStatus DisplayItem()
    {
        return DisplayItemStatus.CountOnly;
    }
}
