using System;

/// <summary>
/// A recipe that makes a whole stack at once.
/// </summary>
[Serializable]
public class StackableRecipe : CraftRecipe
{
    public int InStack;

    public StackableRecipe()
    {
    }
}
