using System;

/// <summary>
/// An item waiting in the cloud storage: what it is, where it came from, the id the server gave
/// it and whether it was taken.
/// </summary>
[Serializable]
public class CloudItem
{
    public string id;
    public string imageName;
    public bool inStuck;
    public int count;
    public CloudItemType sourceID;
    public bool isTaken;

    public CloudItem()
    {
    }

    public CloudItem(CloudItemType sourceID, string id, ShopItem shopItem, bool isTaken)
    {
        this.sourceID = sourceID;
        this.id = id;
        this.imageName = shopItem.imageName;
        this.inStuck = shopItem.inStuck;
        this.count = shopItem.count;
        this.isTaken = isTaken;
    }
}
