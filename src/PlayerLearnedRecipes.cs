using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Craft/PlayerLearnedRecipes", fileName = "PlayerLearnedRecipes")][System.Serializable]
public class PlayerLearnedRecipes : ScriptableObject
{
    [SerializeField] public RecipesStorage recipesStorage;
    
    [SerializeField] public List<LearnedRecipe> learnedRecipes;
    
    /// <summary>
    /// A lookup for an unknown ID adds an unlearned entry, so this query also grows the list.
    /// </summary>
    public bool IsLearned(int techID)
    {
        LearnedRecipe temp = learnedRecipes.FirstOrDefault(r=>r.recipeID==techID);

        if (temp != null)
        {
            return temp.isLearned;
        }
        else
        {
            temp = new LearnedRecipe();
            temp.recipeID = techID;
            temp.isLearned = false;
            learnedRecipes.Add(temp);
            return temp.isLearned;
        }
    }
    
    public void LoadData(string srt)
    {
        // An empty save string starts fresh, with every non-technology recipe unlearned.
        if (srt == string.Empty)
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
            // Overwrites the fields with the saved JSON; the recipesStorage reference is kept,
            // since the saved data never contains it.
            JsonUtility.FromJsonOverwrite(srt, this);
        }
    }

    /// <summary>
    /// Adds the entry if it is missing, so learning works even for IDs that were never listed.
    /// </summary>
    public void LearnRecipe(int techID)
    {
        LearnedRecipe temp = learnedRecipes.FirstOrDefault(r=>r.recipeID==techID);

        if (temp == null)
        {
            temp = new LearnedRecipe();
            temp.recipeID = techID;
            temp.isLearned = true;
            learnedRecipes.Add(temp);
        }
        else
        {
            temp.isLearned = true;
        }
    }
    
    /// <summary>
    /// Saved in the same LearnedRecipes shape, and the learnedRecipes key matches the field name
    /// LoadData reads back.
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
