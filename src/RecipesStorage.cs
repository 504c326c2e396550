/*
 * Keeps the craft recipes in a ScriptableObject asset and converts them to and from a serializable
 * form. SaveData stores each recipe as a pair of its runtime type name and its JsonUtility JSON.
 * LoadData rebuilds the objects from those pairs, and UpdateData replaces the pairs from a JSON
 * document and reloads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu()]
public class RecipesStorage : ScriptableObject
{
    [System.Serializable]
    public struct RecipeData
    {
        public string Type;
        public string Data;

        public RecipeData(string type, string data)
        {
            Type = type;
            Data = data;
        }

        public bool IsValid()
        {
            return (!string.IsNullOrEmpty(Type) && !string.IsNullOrEmpty(Data));
        }
    }

    public class AllRecepiesData
    {
        public List<RecipeData> AllRecepies;
    }

    public ItemsStorage Storage;

    public TechnologiesTree Technologies;

    public List<CraftRecipe> Recipes = new List<CraftRecipe>();
    public List<RecipeData> RecepiesDataList = new List<RecipeData>();

    public void SaveData()
    {
        RecepiesDataList = new List<RecipeData>();
        foreach (CraftRecipe cr in Recipes)
        {
            // The assembly-qualified name lets LoadData find the exact subclass again through
            // Type.GetType.
            string type = cr.GetType().AssemblyQualifiedName;
            string data = JsonUtility.ToJson(cr);
            RecepiesDataList.Add(new RecipeData(type, data));
        }
    }

    public void LoadData()
    {
        Recipes = new List<CraftRecipe>();
        foreach (RecipeData rd in RecepiesDataList)
        {
            // Entries with an empty type or data are skipped, so the rebuilt list can be shorter
            // than RecepiesDataList.
            if (rd.IsValid())
            {
                Type type = Type.GetType(rd.Type);
                CraftRecipe cr = (CraftRecipe)Activator.CreateInstance(type);
                // Creating the instance first and then overwriting its fields keeps the concrete
                // subclass, which FromJson<CraftRecipe> would not.
                JsonUtility.FromJsonOverwrite(rd.Data, cr);
                Recipes.Add(cr);
            }
        }
    }

    public void UpdateData(string json)
    {
        // The JSON is expected to hold an "AllRecepies" array of objects with Type and Data
        // strings.
        AllRecepiesData allRecepiesData = JsonUtility.FromJson<AllRecepiesData>(json);
        RecepiesDataList = allRecepiesData.AllRecepies;
        LoadData();
    }

    public ItemType GetItemType(InventorySlot slot)
    {
        switch (slot.ItemSlotType)
        {
            case (InventorySlotType.Resource):
                return ItemType.collectible;
            case (InventorySlotType.Weapon):
                return ItemType.weapon;
            case (InventorySlotType.Ammo):
                return ItemType.res;
            case (InventorySlotType.Food):
                return ItemType.food;
            case (InventorySlotType.Head):
                return ItemType.armor;
            case (InventorySlotType.Chest):
                return ItemType.chest;
            case (InventorySlotType.Pants):
                return ItemType.armor;
            case (InventorySlotType.Boots):
                return ItemType.armor;
            case (InventorySlotType.Bag):
                return ItemType.armor;
            case (InventorySlotType.Story):
                return ItemType.collectible;
        }
        // Head, pants, boots and bag slots all map to armor. Any slot type not listed falls back
        // to collectible.
        return ItemType.collectible;
    }

}
