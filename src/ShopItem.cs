using System;

/// <summary>
/// One item in a shop offer: its image (the item's name), whether it stacks, and how many.
/// </summary>
[Serializable]
public class ShopItem
{
    public string imageName;
    public bool inStuck;
    public int count;

    public ShopItem(string imageName, bool inStuck, int count)
    {
        this.imageName = imageName;
        this.inStuck = inStuck;
        this.count = count;
    }
}
