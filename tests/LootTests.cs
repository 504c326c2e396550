/*
 * Checks loot rolling in two places: a LootStorage that picks items from keyed collections by
 * chance, and a DropContainer that fills its slots from a drop list. Each test builds its inputs
 * in memory, swaps them between rolls on the same object, and asserts on the items or slots that
 * come out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LootNamespace;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LootTests : GameTest
{
    /// <summary>
    /// Builds loot under the key "crate" with a single collection at the given chance; every item
    /// drops exactly one unit, since its minimum and maximum are both 1.
    /// </summary>
    static ObjectLoot Collections(float chance, params int[] itemIDs)
    {
        ObjectLoot loot = new ObjectLoot { key = "crate" };
        ItemsCollection collection = new ItemsCollection { chance = chance };
        foreach (int id in itemIDs)
        {
            collection.items.Add(new Item { itemID = id, minValue = 1, maxValue = 1 });
        }
        loot.collections.Add(collection);
        return loot;
    }

    [Fact]
    public void ACollectionDropsOneOfItsItemsByItsChance()
    {
        LootStorage storage = ScriptableObject.CreateInstance<LootStorage>();
        storage.itemsCollections = new List<ObjectLoot> { Collections(100f, 3, 4) };

        // At chance 100 the collection always drops, and exactly one of its two items comes out,
        // never both.
        List<Item> sure = storage.GetItems("crate");
        Assert.Single(sure);
        Assert.Contains(sure[0].itemID, new[] { 3, 4 });

        storage.itemsCollections = new List<ObjectLoot> { Collections(0f, 3, 4) };
        Assert.Empty(storage.GetItems("crate"));
        // A key with no entry yields an empty list rather than failing.
        Assert.Empty(storage.GetItems("unknown"));
        // The possible loot lists both items even though a chance of 0 means neither can drop.
        Assert.Equal(2, storage.GetPossibleLoot("crate").Count);
    }

    [Fact]
    public void DropListGeneratorsFillUsableSlotsAndStopAtTheDistinctItems()
    {
        DropContainer drop = new GameObject("crate").AddComponent<DropContainer>();
        drop.storage = LoadItems();
        drop.dropList = new List<DropItem> { new DropItem(1) { chance = 100f } };
        // The slots must exist before loot is generated into them.
        drop.InitSlots();
        drop.GenerateLoot();
        Assert.Equal(1, drop.loot[0].ItemID);
        Assert.True(drop.loot[0].available);

        // Both weighted entries are item 1, next to the guaranteed item 2: two more distinct
        // items can't be picked, so the loot is the guaranteed item alone.
        drop.minLootSize = drop.maxLootSize = 2;
        drop.dropList = new List<DropItem> { new DropItem(1) { chance = 50f }, new DropItem(1) { chance = 50f }, new DropItem(2) { chance = -1f } };
        // Runs on a worker with a five-second limit, so a generator that keeps looking for
        // distinct items fails the test instead of hanging it.
        Assert.True(System.Threading.Tasks.Task.Run(drop.GenerateNewLoot).Wait(5000));
        Assert.Equal(2, drop.loot[0].ItemID);
        Assert.True(drop.loot[1].IsEmpty);
    }
}
