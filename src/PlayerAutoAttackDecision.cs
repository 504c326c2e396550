/*
 * Decides the attack state the way the manual attack decision does, except that being attacked,
 * rather than the button, starts an attack, and movement input also switches auto mode off.
 * Staying in the attack state also needs the detector to still report an enemy. Starting an attack
 * on being hit cancels any collect: the collect flag, animation and scanner are reset before the
 * state becomes Attack.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "PluggablePlayer/Decisions/AutoAttack")]
public class PlayerAutoAttackDecision : PlayerDecision
{
    public override bool Decide(PlayerStateController controller)
    {
        return Attack(controller);
    }
    
    private bool Attack(PlayerStateController controller)
    {
        Debug.DrawRay(controller.transform.position, controller.transform.forward.normalized * 10, Color.red);
        // The ammo check still reads the attack button, even though the button does not start an
        // attack here.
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
            controller.AutoModeOff();
            return false;
        }
        if(controller.stateEnum == PlayerStateEnum.Attack)
        {
            if (controller.navMeshAgent.velocity.magnitude == 0 && controller.currentEnemy != null 
            && controller.enemyDetector.currentEnemy != null)
            {
                return true;
            }
        }
        if(controller.isAttacked)
        {
            controller.inCollect = false;
            controller.stateEnum = PlayerStateEnum.Deffault;
            controller.animatorController.PlayerCollectDisable();
            controller.resourceDetector.scannerIsInactive = false;
            controller.stateEnum = PlayerStateEnum.Attack;
            controller.playerManager.playerInventory.OnEndCollect();
            return true;
        }
        controller.playerConroller.playerCanAttackEnemy = false;
        return false;
    }
}
