/*
 * Spawns the enemy prefab under this object and keeps the references RecoverableEnemy polls.
 * enemySpowned and enemyTransform together tell whether a spawned enemy still exists.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    public GameObject enemyPrefab;
    public GameObject boxInTheEnemy;
    public GameObject enemyManager;
    public Transform respownPoint;

    private GameObject enemy;
    [HideInInspector]
    public bool enemySpowned;
    [HideInInspector]
    public Transform enemyTransform;
    DropContainer dropContainer;

    public void SpownEnemy()
    {
        // Each call creates a new instance and leaves any older one in place; RecoverableEnemy
        // calls it only after the old transform reads null.
        enemy = Instantiate(enemyPrefab, respownPoint.position, Quaternion.identity, transform);
        enemy.GetComponent<MobHealth>().boxInTheMob = boxInTheEnemy;
        enemy.GetComponent<EnemyStateController>().enemyManager = enemyManager;
        GetComponent<RecoverableEnemy>().enemy = enemy.transform;
        enemySpowned = true;
        enemyTransform = enemy.transform;
        dropContainer = boxInTheEnemy.gameObject.GetComponent<DropContainer>();
    }

    public void HideEnemy()
    {
        // Clearing enemyTransform while enemySpowned stays true is what RecoverableEnemy treats as
        // a death. The loot container's isGenerated flag is reset.
        enemyTransform = null;
        if (dropContainer != null)
        {
            dropContainer.isGenerated = false; 
        }
    }
}
