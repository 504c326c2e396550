/*
 * Rebuilds the home scene's buildings from the player's technology progress. It first destroys
 * every object tagged "Building". Then, for each technology type, it keeps the last technology of
 * that type (in tree order) whose player state is Built. It instantiates the prefab loaded from
 * Resources at "Buildings/" plus that technology's name. In any other scene it does nothing.
 */
using System;
using System.Linq;
using UnityEngine;

public class BuildingManager : MonoBehaviour
{
    public PlayerStatsSO playerStatsSO;
    public TechnologiesTree technologiesTree;
    public ScenesManager scenesManager;
    private string buildingTag = "Building";

    void Start()
    {
        SpawnBuildings();
    }

    public void SpawnBuildings() 
    { 
        if(scenesManager.currentScene == scenesManager.homeScene) 
        {
            GameObject[] spawnedBuildings = GameObject.FindGameObjectsWithTag(buildingTag);

            foreach(GameObject building in spawnedBuildings) 
            {
                Destroy(building);
            }

            foreach (TechnologyType type in Enum.GetValues(typeof(TechnologyType))) 
            {
                var technologiesOfType = technologiesTree.technologies.Where(someTech => someTech.technologyType == type).ToList();

                string buildingName = string.Empty;

                for (int i = 0; i < technologiesOfType.Count; i++)
                {
                    // LINQ First throws if the player's technology list has no entry with this id,
                    // so every tree technology needs a matching state entry.
                    var state = playerStatsSO.playerTechnologies.playerTechnologiesSO.playerTechnologies.playerTechList.First(someTech => someTech.id == technologiesOfType[i].id);

                    if(state.technologyState == TechnologyState.Built)
                    {
                        // Later matches overwrite earlier ones. If a type lists A, B, C in tree
                        // order and A and C are Built, the name ends up as C's.
                        buildingName = technologiesTree.technologies.First(someTech => someTech.id == state.id).name;
                    }
                }
                
                // An empty name means no technology of this type is Built, so nothing is spawned
                // for it.
                if(buildingName != string.Empty) 
                {
                    GameObject spawned = Resources.Load<GameObject>("Buildings/" + buildingName);

                    // A missing prefab makes Resources.Load return null, and that type is skipped.
                    if(spawned != null) 
                    {
                        Instantiate(spawned);
                    }
                }
            }
        }
    }  
}
