/*
 * Reports whether an enemy should become active: true only while the player is alive, the chase
 * target object is active and the player is inside the enemy's call-ability detection radius.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/ActiveState")]
public class ActiveStateDecision : EnemyDecision
{
    public override bool Decide(EnemyStateController controller)
    {
        bool playerDetected = false;
        // Enemies without the call ability never pass, so the decision stays false for them.
        EnemyCallEnemyAbility enemyCallAbility = controller.GetComponent<EnemyCallEnemyAbility>();

        if (!controller.playerStatsSO.IsPlayerDie() && enemyCallAbility != null)
        {
            playerDetected = controller.chaseTarget.gameObject.activeSelf 
                               && Vector3.Distance(controller.transform.position, controller.playerPosition.value) < enemyCallAbility.playerDetectRadius;
        }
        return playerDetected;
    }
}
