using System;
using System.Collections.Generic;

/// <summary>
/// What an item or technology costs to make: the components, the technologies it needs, the
/// level, the price in tech coins and the crafting time.
/// </summary>
[Serializable]
public class CraftRecipe
{
    public int ItemID;
    public string Name;
    public int Level;
    public int price;
    public RecipeType recipeType;
    public List<int> TechnologiesIDs = new List<int>();
    public List<RecipeComponent> Components = new List<RecipeComponent>();
    public float CraftTime;

    public CraftRecipe()
    {
    }
}
