using UnityEngine;

/// <summary>
/// The enemy's health, from its base stats. At zero the enemy dies: it leaves the enemies' layer,
/// the player gets its experience, its loot box is put where it fell for the player to take, and
/// its spawner records the death (ControlledEnemy saves it, EnemyController starts the respawn
/// timer); the body is removed after timeToDestroy.
/// </summary>
public class MobHealth : MonoBehaviour
{
    public EnemyType enemyType;
    public int maximumHP;
    public int currentHP;
    public int Expirience;
    [Tooltip("Seconds the dead body stays, for the death clip")]
    public float timeToDestroy = 3f;
    [HideInInspector]
    public bool enemyDead;
    [HideInInspector]
    public GameObject boxInTheMob;

    private const int defaultLayer = 0;
    private EnemyStateController enemyStateController;

    private void Start()
    {
        enemyStateController = GetComponent<EnemyStateController>();
        EnemyStatesLoader statesLoader = GetComponentInParent<EnemyStatesLoader>();
        if (statesLoader != null && statesLoader.baseState != null)
        {
            enemyType = statesLoader.baseState.enemyType;
            maximumHP = statesLoader.baseState.maximumHP;
            Expirience = statesLoader.baseState.giveExpirience;
        }
        currentHP = maximumHP;
    }

    public void MobDamage(int damage)
    {
        if (enemyDead)
        {
            return;
        }
        currentHP -= damage;
        if (currentHP <= 0)
        {
            currentHP = 0;
            Die();
        }
        DiplayStats();
    }

    /// <summary>
    /// Heals a living enemy up to its maximum health.
    /// </summary>
    public void MobHill(int hill)
    {
        if (enemyDead)
        {
            return;
        }
        currentHP = Mathf.Min(currentHP + hill, maximumHP);
    }

    /// <summary>
    /// Shows the health on the highlight under the player's current enemy.
    /// </summary>
    public void DiplayStats()
    {
        EnemyCanvasDisplayer enemyCanvas = FindObjectOfType<EnemyCanvasDisplayer>();
        if (enemyCanvas != null)
        {
            enemyCanvas.DisplayHealth(currentHP, maximumHP);
        }
    }

    private void Die()
    {
        enemyDead = true;
        // Off the enemies' layer, so the detectors and the healers no longer find the body.
        gameObject.layer = defaultLayer;
        enemyStateController.navMeshAgent.isStopped = true;
        enemyStateController.animatorController.EnemyDieEnable();
        enemyStateController.playerStatsSO.ChangeExp(Expirience);

        if (boxInTheMob != null)
        {
            boxInTheMob.transform.position = transform.position;
            boxInTheMob.SetActive(true);
        }

        ControlledEnemy controlledEnemy = GetComponentInParent<ControlledEnemy>();
        if (controlledEnemy != null)
        {
            // The spawner stays active: the loot box is its child.
            controlledEnemy.HideEnemy(false);
        }
        else
        {
            EnemyController enemyController = GetComponentInParent<EnemyController>();
            if (enemyController != null)
            {
                enemyController.HideEnemy();
            }
        }
        Destroy(gameObject, timeToDestroy);
    }
}
