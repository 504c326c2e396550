/*
 * Defines loot tables and looks them up by key. LootStorage is an asset holding three kinds of
 * table: Loot lists of drop items, AllDrop entries, and ObjectLoot groups whose collections roll
 * separately for one random item each. Each lookup takes the first entry whose key matches. When
 * no key matches, it returns an empty result instead of null.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace LootNamespace
{
    [System.Serializable]
    public class Item
    {
        public float minValue;
        public float maxValue;
        public int itemID;
    }
    
    [System.Serializable]
    public class ItemsCollection
    {
        /// <summary>
        /// A percent chance, compared against a roll from 0 to 100.
        /// </summary>
        public float chance;
        public List<Item> items;

        public ItemsCollection()
        {
            chance = 0f;
            items = new List<Item>();
        }
    }

    [System.Serializable]
    public class ObjectLoot
    {
        public string key;
        public List<ItemsCollection> collections;

        public ObjectLoot()
        {
            key = string.Empty;
            collections = new List<ItemsCollection>();
        }

        /// <summary>
        /// Each collection rolls once on its own, so three collections can yield from zero to three
        /// items. For example, a chance of 25 drops when the roll is below 25, about one time in
        /// four, and then one entry is picked uniformly. The integer Random.Range excludes its
        /// upper bound, so every index can be picked. The items returned are the table's own
        /// objects.
        /// </summary>
        public List<Item> GetItems()
        {
            List<Item> droppedItems = new List<Item>();
            var roll = 0f;
            for (int i = 0; i < collections.Count; i++)
            {
                roll = Random.Range(0f, 100f);
                if (roll < collections[i].chance)
                {
                    droppedItems.Add(collections[i].items[Random.Range(0, collections[i].items.Count)]);
                }
            }
            return droppedItems;
        }
    }

}

[System.Serializable]
public class Loot
{
    public string key;
    public int minRandomSize;
    public int maxRandomSize;
    public List<DropItem> loot;
    public Loot()
    {
        key = string.Empty;
        maxRandomSize = 0;
        minRandomSize = 0;
        loot = new List<DropItem>();
    }
}

[System.Serializable]
[CreateAssetMenuAttribute(fileName = "LootStorage", menuName = "Inventory/Create Loot Storage")]
public class LootStorage : ScriptableObject
{
    public List<Loot> itemsLists;
    public List<AllDrop> items;
    public List<LootNamespace.ObjectLoot> itemsCollections;

    /// <summary>
    /// Returns the stored list itself, so a caller that edits it changes the asset's data.
    /// </summary>
    public List<DropItem> GetDrop(string key)
    {
        var list = itemsLists.FirstOrDefault(l => l.key == key);
        if (list != null)
        {
            return list.loot;
        }
        else
        {
            return new List<DropItem>();
        }
    }

    public Loot GetLootByName(string key)
    {
        var list = itemsLists.FirstOrDefault(l => l.key == key);
        if (list != null)
        {
            return list;
        }
        else
        {
            return new Loot();
        }
    }

    public AllDrop GetLoot(string key)
    {
        // An unknown key gets a new AllDrop instead of null.
        var drop = items.FirstOrDefault(i => i.key == key);
        if (drop == null)
        {
            drop = new AllDrop();
        }
        return drop;
    }

    public List<LootNamespace.Item> GetItems(string key)
    {
        var collection = itemsCollections.FirstOrDefault(i => i.key == key);
        List<LootNamespace.Item> droppedItems = new List<LootNamespace.Item>();
        if (collection != null)
        {
            droppedItems = collection.GetItems();
        }
        return droppedItems;
    }

    /// <summary>
    /// Puts every collection of the table into one list and ignores the chances; an item listed in
    /// two collections appears twice.
    /// </summary>
    public List<LootNamespace.Item> GetPossibleLoot(string key)
    {
        LootNamespace.ObjectLoot collection = itemsCollections.FirstOrDefault(i => i.key == key);
        List<LootNamespace.Item> possibleItems = new List<LootNamespace.Item>();

        if (collection != null)
        {
            foreach (var itemsCollection in collection.collections)
            {
                possibleItems.AddRange(itemsCollection.items);
            }
        }

        return possibleItems;
    }
}
