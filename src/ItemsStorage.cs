using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item definitions. Each item is kept as its type name plus JSON, so the subclasses of
/// BaseItemInfo (weapons, armour, food ...) come back as the same subclass on load.
/// </summary>
[CreateAssetMenu()]
public class ItemsStorage : ScriptableObject
{
    [System.Serializable]
    public struct ItemData
    {
        public string Type;
        public string Data;

        public ItemData(string type, string data)
        {
            Type = type;
            Data = data;
        }

        public bool IsValid()
        {
            return (!string.IsNullOrEmpty(Type) && !string.IsNullOrEmpty(Data));
        }
    }

    public class AllItemsData
    {
        public List<ItemData> AllItems;
    }

    public List<BaseItemInfo> Items = new List<BaseItemInfo>();
    public List<ItemData> ItemsDataList = new List<ItemData>();

    /// <summary>
    /// Rebuilds Items from the saved entries, skipping any with an empty type or data. Callers
    /// run it before their lookups again and again; each call gives the same list.
    /// </summary>
    public void LoadData()
    {
        Items = new List<BaseItemInfo>();
        foreach (ItemData itemData in ItemsDataList)
        {
            if (itemData.IsValid())
            {
                // A plain type name ("FoodItemInfo") is found in this assembly.
                Type type = Type.GetType(itemData.Type);
                BaseItemInfo item = (BaseItemInfo)Activator.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(itemData.Data, item);
                Items.Add(item);
            }
        }
    }

    /// <summary>
    /// The JSON needs a top-level "AllItems" array of {Type, Data} entries; these replace the
    /// saved list before it is loaded.
    /// </summary>
    public void UpdateData(string json)
    {
        AllItemsData allItemsData = JsonUtility.FromJson<AllItemsData>(json);
        ItemsDataList = allItemsData.AllItems;
        LoadData();
    }
}
