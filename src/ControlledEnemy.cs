/*
 * Spawner that places one configured enemy at a respawn point and keeps its state in a shared
 * EnemiesScenesStorage asset. Each spawner builds a save key from its scene, object name and
 * position. It registers in Awake unless a save already exists, then on enable either disables
 * itself from a dead save or restores and places a living one. On disable it writes its enemy back
 * as alive. PlaceEnemy rolls the instantiate chance, loads base stats and the prefab, and records
 * the spawner as dead when the roll fails.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ControlledEnemy : MonoBehaviour
{
    public EnemiesScenesStorage enemiesScenesStorageSO; 
    private readonly string prefabDir = "EnemiesPrefabs/"; 
    private string nameSave;

    private EnemyStatesLoader statesLoader;

    private GameObject enemyObject;
    public GameObject boxInTheEnemy;
    public GameObject enemyManager;
    public Transform respownPoint;
    private GameObject enemyPrefab; 

    public string areaKey;
    public ConcreteEnemy concreteEnemy;

    private void Awake()
    { 
        statesLoader = GetComponent<EnemyStatesLoader>();

        // The key is scene name, "_", object name, "_", then the three coordinates joined with no
        // separator. Moving the object gives it a different key, so earlier saves no longer match
        // it.
        nameSave = nameSave + gameObject.scene.name + "_" + name + "_" + transform.position.x.ToString() + transform.position.y.ToString() + transform.position.z.ToString();

        // Spawners that already have a save stay out of the list that SceneEnemiesController draws
        // area spawners from, so they are not assigned a new enemy.
        if(enemiesScenesStorageSO != null && !enemiesScenesStorageSO.IsConcreteEnemySave(nameSave))
        {
            enemiesScenesStorageSO.AddEnemy(this);
        }
    }

    private void OnEnable()
    {
        // A dead save deactivates the object, which also runs OnDisable and takes it out of the
        // storage list.
        if (enemiesScenesStorageSO.IsConcreteEnemyDead(nameSave))
        {
            gameObject.SetActive(false);
        }
        else if (enemiesScenesStorageSO.IsConcreteEnemySave(nameSave))
        {
            // A living save restores the stored enemy description and places it again; with
            // enemyPlaced set, PlaceEnemy skips the chance roll.
            EnemySave enemySave = enemiesScenesStorageSO.GetCocreteEnemySave(nameSave);

            if (enemySave != null)
            {
                this.concreteEnemy = enemySave.enemyConcrete;
                PlaceEnemy();
            }
        }
    }

    private void OnDisable()
    {
        if(enemiesScenesStorageSO != null)
        {
            enemiesScenesStorageSO.RemoveEnemy(this);
        }

        // Stores the current enemy as alive and records whether an instance exists. Dead saves are
        // not overwritten, and the record fetched next always exists because it was just added or
        // updated.
        if (concreteEnemy != null && !enemiesScenesStorageSO.IsConcreteEnemyDead(nameSave))
        {
            enemiesScenesStorageSO.AddConcreteEnemySave(nameSave, concreteEnemy, false);
            enemiesScenesStorageSO.GetCocreteEnemySave(nameSave).enemyPlaced = enemyObject != null;
        }
    }

    /// <summary>
    /// Сохранить врага как убитого. 
    /// </summary>
    /// <param name="hideAll">если true - скрыть GameObject со сценов. True по умолчанию.</param>
    public void HideEnemy(bool hideAll = true)
    {
        // Marks this key dead even when hideAll is false; concreteEnemy is stored as it is, null
        // included.
        enemiesScenesStorageSO.AddConcreteEnemySave(nameSave, concreteEnemy, true);

        if (hideAll)
        {
            gameObject.SetActive(false);
        }

    }

    public void PlaceEnemy()
    {
        // Does nothing if its scene has no settings entry.
        ConcreteSceneEnemies concreteSceneEnemies = enemiesScenesStorageSO.concreteSceneEnemies.concreteSceneEnemies.Find(sceneEnemies => sceneEnemies.sceneName == gameObject.scene.name);

        if (concreteSceneEnemies != null) 
        {
            //Дополнительная рандомизация.  
            // A spawner saved alive with its enemy placed passed its roll already, so it is placed
            // again without one.
            if (concreteEnemy != null && (enemiesScenesStorageSO.GetCocreteEnemySave(nameSave)?.enemyPlaced == true || UnityEngine.Random.Range(0f, 100f) <= concreteEnemy.chanceToInstatiate))
            {
                statesLoader.enemyType = this.concreteEnemy.enemyType;
                statesLoader.enemyLevel = this.concreteEnemy.enemyLevel;
                statesLoader.Init();

                // The prefab path is the folder followed by the enemy type's enum name.
                enemyPrefab = Resources.Load<GameObject>(prefabDir + concreteEnemy.enemyType);
                // An empty lootKey leaves the container's current key unchanged.
                if (concreteEnemy.lootKey != string.Empty)
                {
                    boxInTheEnemy.GetComponent<DropContainer>().lootKey = concreteEnemy.lootKey;
                }

                if (enemyPrefab != null) 
                {
                    // Destroys any previous instance so that repeated placement keeps one enemy
                    // per spawner.
                    if (enemyObject != null)
                    {
                        Destroy(enemyObject);
                    }

                    // Parents the instance to the spawner at the respawn point and hands it the
                    // loot box and manager references.
                    enemyObject = Instantiate(enemyPrefab, respownPoint.position, Quaternion.identity, transform);
                    enemyObject.GetComponent<MobHealth>().boxInTheMob = boxInTheEnemy;
                    enemyObject.GetComponent<EnemyStateController>().enemyManager = enemyManager;
                }
                else
                {
                    Debug.Log("no enought enemy prefab");
                }
            }
            else
            {
                // A failed roll or a missing enemy description records this spawner as dead and
                // deactivates it.
                HideEnemy();
            }
        }
    }
}
