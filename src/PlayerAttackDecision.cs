/*
 * Decides whether the player should be in the attack state. Missing ammo with the button held
 * refuses with a message, movement input cancels an active attack, and a stopped player with an
 * enemy stays in the state. The button starts an attack after ending any collect.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "PluggablePlayer/Decisions/Attack")]
public class PlayerAttackDecision : PlayerDecision
{
    public override bool Decide(PlayerStateController controller)
    {
        return Attack(controller);
    }
    
    private bool Attack(PlayerStateController controller)
    {
        Debug.DrawRay(controller.transform.position, controller.transform.forward.normalized * 10, Color.red);
        if(controller.attackButtonPressed.value && !controller.playerInventory.CanAttack())
        {
            controller.MessageNoAmmo();
            return false;
        }
        if(controller.stateEnum == PlayerStateEnum.Attack &&
         (controller.playerConroller.horizontalValue != 0 ||
         controller.playerConroller.verticalValue != 0))
        {
            controller.stateEnum = PlayerStateEnum.Deffault;
            return false;
        }
        if(controller.stateEnum == PlayerStateEnum.Attack)
        {
            if (controller.navMeshAgent.velocity.magnitude == 0 && controller.currentEnemy != null)
            {
                return true;
            }
        }
        if(controller.attackButtonPressed.value)
        {
            controller.stateEnum = PlayerStateEnum.Attack;
            controller.playerManager.playerInventory.OnEndCollect();
            return true;
        }
        // Falling through withdraws the attack permission, so no stale grant starts an attack
        // later.
        controller.playerConroller.playerCanAttackEnemy = false;
        return false;
    }
}
