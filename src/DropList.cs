/*
 * Serializable loot table holding a minimum and maximum item count and the possible drops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DropList
{
    public int minItems;
    public int maxItems;
    public List<DropItem> loot;
}
