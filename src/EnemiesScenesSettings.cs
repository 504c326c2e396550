/*
 * Serializable settings tree of scenes, areas and candidate enemies, the per-spawner save records,
 * and a scene controller that picks one enemy per area. At Start the controller finds its scene's
 * entry and rolls each area's candidates in order. It hides random surplus spawners registered
 * under the area key and assigns the chosen enemy to the rest. Saves and the spawner list live in
 * the shared EnemiesScenesStorage, which spawners fill in their own Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

#region Свойства для сохранения концертных врагов на сцене. 
[Serializable]
public class ConcreteSceneEnemiesList
{
    public List<ConcreteSceneEnemies> concreteSceneEnemies;
}

[Serializable]
public class ConcreteSceneEnemies 
{
    public string sceneName;
    public List<ConcreteAreaEnemies> concreteAreaEnemies; 
}

[Serializable]
public class ConcreteAreaEnemies
{
    public string areaKey;
    public List<ConcreteEnemy> concreteEnemies;
} 

[Serializable]
public class ConcreteEnemy
{
    public EnemyType enemyType;
    public int enemyLevel;
    /// <summary>
    /// Upper limit of spawners kept for this enemy in its area; a smaller number of registered
    /// spawners lowers it.
    /// </summary>
    public int countInScene;
    public string lootKey;
    /// <summary>
    /// Percent compared with a 0–100 roll when the area chooses among its candidates.
    /// </summary>
    public float chanceToSelect;
    /// <summary>
    /// Percent compared with a separate 0–100 roll in each spawner's PlaceEnemy.
    /// </summary>
    public float chanceToInstatiate; 
}

[Serializable]
public class AllEnemiesSave
{
    public string localID;
    public List<EnemySave> enemySaves; 
} 

[Serializable]
public class EnemySave
{
    public string enemyName;
    public ConcreteEnemy enemyConcrete;
    public bool enemyDead; 
    /// <summary>
    /// Set only when a spawner is disabled; the constructor leaves it false.
    /// </summary>
    public bool enemyPlaced;

    public EnemySave(string _name, ConcreteEnemy _enemyConcrete, bool _dead)
    {
        enemyName = _name;
        enemyConcrete = _enemyConcrete;
        enemyDead = _dead; 
    }
}
#endregion

public class SceneEnemiesController : MonoBehaviour
{
    public EnemiesScenesStorage enemiesScenesStorageSO;
    private int countEnemies; 

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// For each area of its own scene, picks the first candidate whose roll passes, hides the
    /// extra spawners and places the rest.
    /// </summary>
    public void Init()
    {
        ConcreteSceneEnemies concreteSceneEnemies = enemiesScenesStorageSO.concreteSceneEnemies.concreteSceneEnemies.Find(sceneEnemies => sceneEnemies.sceneName == gameObject.scene.name);

        if (concreteSceneEnemies != null) 
        { 
            List<ConcreteAreaEnemies> cocnreteAreaEnemies = concreteSceneEnemies.concreteAreaEnemies;
            for(int i=0; i< cocnreteAreaEnemies.Count; i++)
            {
                for (int j = 0; j < cocnreteAreaEnemies[i].concreteEnemies.Count; j++)
                { 
                    // Each candidate gets its own roll and the first to pass wins. With chances 30
                    // and 50, the second is picked only when the first roll misses, which happens
                    // 0.7 × 0.5 = 35% of the time.
                    float xChance = UnityEngine.Random.Range(0f, 100f);

                    if (xChance <= cocnreteAreaEnemies[i].concreteEnemies[j].chanceToSelect)
                    {
                        ConcreteEnemy selectedEnemy = cocnreteAreaEnemies[i].concreteEnemies[j];  

                        // Spawners that already had a save never joined the list, so only fresh
                        // spawners in this area are used.
                        List<ControlledEnemy> areaSpawners = enemiesScenesStorageSO.controlledEnemiesList.FindAll(someEnemy => someEnemy.areaKey == cocnreteAreaEnemies[i].areaKey);

                        // Takes the smaller of countInScene and the spawner count, e.g. 3 wanted
                        // with 5 spawners keeps 3 and hides 2.
                        countEnemies = areaSpawners != null ? selectedEnemy.countInScene <= areaSpawners.Count ? selectedEnemy.countInScene : areaSpawners.Count : 0; 

                        if (areaSpawners.Count >= countEnemies)
                        {
                            // hideCount is fixed before the loop, so removing entries does not
                            // shorten it, and each pick is random among the spawners still left.
                            for(int hideCount = areaSpawners.Count - countEnemies, k = 0; k < hideCount; k++)
                            {
                                int enemyIndex = UnityEngine.Random.Range(0, areaSpawners.Count); 
                                // HideEnemy saves the spawner as dead and deactivates it, which
                                // also removes it from the storage list.
                                areaSpawners[enemyIndex].HideEnemy(); 
                                areaSpawners.Remove(areaSpawners[enemyIndex]); 
                            }

                            for(int spawnCount = 0; spawnCount < areaSpawners.Count; spawnCount++)
                            {
                                areaSpawners[spawnCount].concreteEnemy = selectedEnemy;
                                areaSpawners[spawnCount].PlaceEnemy();
                            }
                        }
                        // Stops at the first candidate that passes; if none passes, the area's
                        // spawners are left as they are.
                        break;
                    }
                }
            }
        }
    }
    public void ClearAllSaves()
    {
        enemiesScenesStorageSO.ClearAllEnemiesSave();
    }
}
