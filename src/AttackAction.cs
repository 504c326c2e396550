/*
 * Close-attack step for an enemy state. When the player is inside the close-attack range, the
 * enemy stops, turns to face the target and, once its reload time has elapsed, resets that timer
 * and starts the close-attack animation.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Actions/Attack")]
public class AttackAction : EnemyAction
{
    public override void Act(EnemyStateController controller)
    {
        Attack(controller);
    }

    private void Attack(EnemyStateController controller)
    {
        Debug.DrawRay(controller.eyes.position, controller.eyes.forward.normalized * 10, Color.blue);
        EnemyCloseAttackAbility enemyCloseAttack = controller.GetComponent<EnemyCloseAttackAbility>();

        if (enemyCloseAttack != null)
        {
            if (Vector3.Distance(controller.transform.position, controller.playerPosition.value) < enemyCloseAttack.attackCloseRange)
            {
                // Setting the destination to the current position keeps the nav agent from
                // advancing while in range.
                controller.navMeshAgent.destination = controller.transform.position;
                // The target's height is replaced by the enemy's own y, so the turn stays level.
                controller.transform.LookAt(new Vector3(controller.chaseTarget.transform.position.x, controller.transform.position.y, controller.chaseTarget.transform.position.z));
                
                if (enemyCloseAttack.CheckIfCloseReloadTimeElapsed(enemyCloseAttack.attackCloseRate))
                {
                    enemyCloseAttack.stateCloseTimeElapsed = 0;
                    controller.animatorController.CloseAttackEneble();
                }
            }
        }
    }

}
