/*
 * Serializable pair of a recipe key and its learned flag, plus the save wrapper that tags a list
 * of them with a local ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LearnedRecipe
{
    public int recipeID;
    public bool isLearned;

    public LearnedRecipe(int recipeID, bool isLearned)
    {
        this.recipeID = recipeID;
        this.isLearned = isLearned;
    }

    public LearnedRecipe()
    {
        this.recipeID = default;
        this.isLearned = default;
    }
}

public class LearnedRecipes
{
    public string localID;
    public List<LearnedRecipe> learnedRecipes;
}
