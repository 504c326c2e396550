using System;

/// <summary>
/// One ingredient of a recipe: the item's id and how many are needed.
/// </summary>
[Serializable]
public class RecipeComponent
{
    public int id;
    public int neededCount;
}
