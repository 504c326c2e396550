using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/SwitchHill")]
public class SwitchHillDecision : EnemyDecision
{
    /// <summary>
    /// Decides whether the enemy should heal: the chase target must be active, the player outside
    /// attackCloseRange and within playerDetectRadius, and another collider on the heal mask must be
    /// within hillRange.
    /// </summary>
    public override bool Decide(EnemyStateController controller)
    {
        if (controller.playerStatsSO.IsPlayerDie())
        {
            controller.stateEnum = StateEnum.Deffault; 
            controller.animatorController.SpellAttackDisable();
            return false; 
        }
        bool shouldHeal = false;

        EnemyCloseAttackAbility enemyCloseAttackAbility = controller.GetComponent<EnemyCloseAttackAbility>();
        EnemyCallEnemyAbility enemyCallEnemyAbility = controller.GetComponent<EnemyCallEnemyAbility>();
        // Both close attack and call-enemy abilities are required; otherwise shouldHeal stays false.
        if (enemyCloseAttackAbility != null && enemyCallEnemyAbility != null)
        {
            shouldHeal = controller.chaseTarget.gameObject.activeSelf && Vector3.Distance(controller.transform.position, controller.playerPosition.value) > enemyCloseAttackAbility.attackCloseRange;
            // Outside close-attack range with an active target, the player must also be within the
            // detect radius.
            shouldHeal = shouldHeal && Vector3.Distance(controller.transform.position, controller.playerPosition.value) < enemyCallEnemyAbility.playerDetectRadius;
        }
        if (shouldHeal)
        {
            EnemyHillAbility enemyHillAbility = controller.GetComponent<EnemyHillAbility>();
            if (enemyHillAbility != null)
            {
                Collider[] overlapColliders = Physics.OverlapSphere(controller.transform.position, enemyHillAbility.hillRange, enemyHillAbility.mask);

                // One hit means only the enemy itself is in range, so there is nobody to heal.
                if (overlapColliders == null || overlapColliders.Length <= 1)
                { // (1) т.к есть хоть кто, то в этом радиусе - это сам враг.
                    shouldHeal = false; 
                }
            }
            else
            {
                shouldHeal = false; 
            }
        }

        // As in the distance decision, leaving HillAbillity returns true after the spell animation
        // is disabled, so the state machine switches out.
        if (!shouldHeal && controller.stateEnum == StateEnum.HillAbillity)
        {
            controller.animatorController.SpellAttackDisable();
            return true;
        }
        else
        {
            return shouldHeal;
        }
    }
}
