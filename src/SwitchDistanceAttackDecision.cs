/*
 * Decision for ranged attacks that mirrors the close-attack check but uses attackDistanceRange. It
 * still returns true when the enemy is out of range but remains in the distance-attack state.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/SwitchDistanceAttack")]
public class SwitchDistanceAttackDecision : EnemyDecision
{
    public override bool Decide(EnemyStateController controller)
    {
        if (controller.playerStatsSO.IsPlayerDie())
        {
            controller.stateEnum = StateEnum.Deffault; 
            controller.animatorController.DistanceAttackDisable();
            return false; 
        }

        bool inAttackRange = false;

        EnemyDistanceAttackAbility enemyDistanceAttackAbility = controller.GetComponent<EnemyDistanceAttackAbility>();
        if (enemyDistanceAttackAbility != null)
        {
            inAttackRange = controller.chaseTarget.gameObject.activeSelf && Vector3.Distance(controller.transform.position, controller.playerPosition.value) <= enemyDistanceAttackAbility.attackDistanceRange;
        }

        // Out of range while stateEnum is still DistanceAttack returns true after disabling the
        // animation; out of range in any other state returns false.
        if (!inAttackRange && controller.stateEnum == StateEnum.DistanceAttack)
        {
            controller.animatorController.DistanceAttackDisable();
            return true;
        }
        else
        {
            return inAttackRange;
        }
    }
}
