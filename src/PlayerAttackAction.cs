/*
 * Turns the player toward the detected enemy and starts the attack animation once the controller
 * grants permission; otherwise it walks toward the moving enemy. It copies the detector's enemy
 * into the controller on each call until inAttack is set, after which it only updates the animator
 * speed.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "PluggablePlayer/Actions/Attack")]
public class PlayerAttackAction : PlayerAction
{
    public override void Act(PlayerStateController controller)
    {
        Attack(controller);
    }
    
    private void Attack(PlayerStateController controller)
    {
        controller.animatorController.SetSpeed(controller.navMeshAgent.velocity.magnitude);
        if(!controller.inAttack)
        {
            controller.currentEnemy = controller.enemyDetector.currentEnemy;
            controller.transform.LookAt(controller.enemyDetector.currentEnemy);
            controller.transform.rotation = Quaternion.Euler(0, controller.transform.rotation.eulerAngles.y, 0);
            if(controller.playerConroller.playerCanAttackEnemy)
            {
                controller.inAttack = true;
                // Consuming the permission means one animation start per grant.
                controller.playerConroller.playerCanAttackEnemy = false;
                
                controller.animatorController.PlayerAttackEnable();
            }
            else
            {
                if(controller.enemyDetector.currentEnemy != null)
                controller.playerConroller.MoveToMovingTarget(controller.enemyDetector.currentEnemy);                
            }
        }
    }
}
