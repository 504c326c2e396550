/*
 * Receives animation event calls from an enemy's animator and turns them into game effects. Close
 * and distance hits damage the player, the Hill spell calls HillOtherEnemies, and the other events
 * play sounds. All collaborators are fetched once in Start from this object or its parents.
 */
using UnityEngine;

public class EnemyAnimationEvents : MonoBehaviour
{

    EnemyStateController enemyStateController;

    EnemyCloseAttackAbility enemyCloseAttackAbility;
    EnemyDistanceAttackAbility enemyDistanceAttackAbility;
    EnemyHillAbility enemyHillAbility;
    EnemySoundManager enemySoundManager;

    GameEvent enemyAttack;
    MobHealth mobHealth;
    

    // Start is called before the first frame update
    void Start()
    {
        enemyStateController = GetComponentInParent<EnemyStateController>();
        enemyCloseAttackAbility = GetComponentInParent<EnemyCloseAttackAbility>();
        enemyDistanceAttackAbility = GetComponentInParent<EnemyDistanceAttackAbility>();
        enemyHillAbility = GetComponentInParent<EnemyHillAbility>();
        enemySoundManager = GetComponentInParent<EnemySoundManager>();
        mobHealth = GetComponentInParent<MobHealth>();
        // The attack game event is taken from the controller instead of being set on this object.
        enemyAttack = enemyStateController.enemyAttack;
    }

    public void MakeCloseDamageToPlayer()
    {
        // Damage lands only when the player manager currently accepts damage and this enemy is not
        // dead, so a hit event after death does nothing.
        if (enemyStateController.playerStatsSO.playerManager.canGiveDamage && !mobHealth.enemyDead)
        {
            enemyStateController.playerStatsSO.TakeDamage(enemyCloseAttackAbility.attackClosePower, mobHealth.enemyType.ToString(),false);
            enemyStateController.playerStatsSO.playerManager.playerInventory.OnTakeDamage();
            enemySoundManager.CloseAttackSound();
            enemyAttack.Raise();
        }
    }

    public void MakeDistanceDamageToPlayer()
    {
        if (enemyStateController.playerStatsSO.playerManager.canGiveDamage && !mobHealth.enemyDead)
        {
            // Works like the close hit but uses the distance attack power and sound.
            enemyStateController.playerStatsSO.TakeDamage(enemyDistanceAttackAbility.attackDistancePower, mobHealth.enemyType.ToString(), false);
            enemyStateController.playerStatsSO.playerManager.playerInventory.OnTakeDamage();
            enemySoundManager.DistanceAttackSound();
            enemyAttack.Raise();
        }
    }

    public void MakeHillSpell()
    {
        enemyHillAbility.HillOtherEnemies();
        // After the spell, the player's EnemyDetector is asked to refresh its enemy stats.
        enemyStateController.playerStatsSO.playerManager.GetComponent<EnemyDetector>().UpdateEnemyStats();
        enemySoundManager.SpellAttackSound();
    }

    public void PlaySoundMoving()
    {
        enemySoundManager.Runnig();
    }

    public void PrepareBow()
    {
        enemySoundManager.PrepareBow();
    }
    public void EnemyDie()
    {
        enemySoundManager.Death();
    }
}
