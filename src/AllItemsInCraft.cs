using System;
using System.Collections.Generic;

/// <summary>
/// The saved craft queue.
/// </summary>
[Serializable]
public class AllItemsInCraft
{
    public List<ItemInCraft> itemsInCraft;
}
