/*
 * Keeps the player's learned-recipe flags in a ScriptableObject, keyed by recipe ItemID, and
 * converts them to and from JSON saves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Craft/PlayerLearnedRecipes", fileName = "PlayerLearnedRecipes")][System.Serializable]
public class PlayerLearnedRecipes : ScriptableObject
{
    [SerializeField] public RecipesStorage recipesStorage;
    
    [SerializeField] public List<LearnedRecipe> learnedRecipes;
    
    /// <summary>
    /// Unknown IDs are added as unlearned entries, so a lookup can grow the list; the result for
    /// them is false.
    /// </summary>
    public bool IsLearned(int recipeID)
    {
        LearnedRecipe learnedRecipe = learnedRecipes.FirstOrDefault(r=>r.recipeID==recipeID);

        if (learnedRecipe != null)
        {
            return learnedRecipe.isLearned;
        }
        else
        {
            learnedRecipe = new LearnedRecipe();
            learnedRecipe.recipeID = recipeID;
            learnedRecipe.isLearned = false;
            learnedRecipes.Add(learnedRecipe);
            return learnedRecipe.isLearned;
        }
    }
    
    /// <summary>
    /// An empty string starts a fresh list with one unlearned entry per non-technology recipe.
    /// Otherwise JsonUtility overwrites only the fields whose names appear in the JSON, such as
    /// learnedRecipes from GetSaveString, and leaves recipesStorage as set.
    /// </summary>
    public void LoadData(string json)
    {
        if (json == string.Empty)
        {
            List<CraftRecipe> recipes = recipesStorage.Recipes.Where(r=>!(r.recipeType==RecipeType.Technology)).ToList();
            learnedRecipes = new List<LearnedRecipe>();
            for (int i = 0; i < recipes.Count; i++)
            {
                learnedRecipes.Add(new LearnedRecipe(recipes[i].ItemID, false));
            }
        }
        else
        {
            JsonUtility.FromJsonOverwrite(json, this);
        }
    }

    /// <summary>
    /// Marks the ID learned, adding an entry when none exists.
    /// </summary>
    public void LearnRecipe(int recipeID)
    {
        LearnedRecipe learnedRecipe = learnedRecipes.FirstOrDefault(r=>r.recipeID==recipeID);

        if (learnedRecipe == null)
        {
            learnedRecipe = new LearnedRecipe();
            learnedRecipe.recipeID = recipeID;
            learnedRecipe.isLearned = true;
            learnedRecipes.Add(learnedRecipe);
        }
        else
        {
            learnedRecipe.isLearned = true;
        }
    }
    
    /// <summary>
    /// Wraps the current list with the given ID as localID and serializes it immediately.
    /// </summary>
    public string GetSaveString(string googleID)
    {
        return JsonUtility.ToJson(new LearnedRecipes()
        {
            localID = googleID,
            learnedRecipes = learnedRecipes,
        });
    }
}
