/*
 * Decision that reports whether the chased player is within the enemy's close-attack range. It
 * turns off the close-attack animation when the player is dead or out of range.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "PluggableAI/Decisions/SwitchCloseAttack")]
public class SwitchCloseAttackDecision : EnemyDecision
{
    public override bool Decide(EnemyStateController controller)
    {
        if (controller.playerStatsSO.IsPlayerDie())
        {
            // A dead player resets the state to default, and the result is then always false.
            controller.stateEnum = StateEnum.Deffault; 
            controller.animatorController.CloseAttackDisable();
            return false; 
        }

        bool inAttackRange = false; 

        EnemyCloseAttackAbility enemyCloseAttackAbility = controller.GetComponent<EnemyCloseAttackAbility>();
        // Without the ability component the result stays false and the animation is not touched.
        if (enemyCloseAttackAbility != null)
        {
            // Distance is measured to the shared player position, not to chaseTarget's transform,
            // and an inactive target counts as out of range.
            inAttackRange = controller.chaseTarget.gameObject.activeSelf && Vector3.Distance(controller.transform.position, controller.playerPosition.value) <= enemyCloseAttackAbility.attackCloseRange;
            if (!inAttackRange)
            {
                controller.animatorController.CloseAttackDisable(); 
            }
        }

        return inAttackRange;
    }
}
