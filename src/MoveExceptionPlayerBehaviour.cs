/*
 * An animator state behaviour that cancels collecting or attacking while its state is active. On
 * entering the state it finds the PlayerStateController among the animator's parents. On each
 * update it resets the player to the default state in two cases: when the NavMeshAgent is moving,
 * or, in the Attack state, when the animator's attack animation type differs from the one in
 * player stats. The reset disables both animator flags, reactivates the resource scanner and
 * clears the in-progress flags. It also sets the agent's destination to its own position.
 */
using UnityEngine;

public class MoveExceptionPlayerBehaviour : StateMachineBehaviour
{
    /// <summary>
    /// Cached on enter and used by every OnStateUpdate call, so OnStateEnter must have found the
    /// controller.
    /// </summary>
    PlayerStateController playerStateController;
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        playerStateController = animator.GetComponentInParent<PlayerStateController>();
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {        
        // Any nonzero speed, however small, triggers the reset.
        if (playerStateController.navMeshAgent.velocity.magnitude != 0)
        {
            playerStateController.animatorController.PlayerCollectDisable();
            playerStateController.animatorController.PlayerAttackDisable();
            playerStateController.resourceDetector.scannerIsInactive = false;
            playerStateController.stateEnum = PlayerStateEnum.Deffault;
            playerStateController.playerConroller.playerCanCollectResource = false;
            playerStateController.inCollect = false;
            playerStateController.inAttack = false;
            // Targeting the current position stops the agent from continuing toward the resource
            // or enemy.
            playerStateController.navMeshAgent.destination = playerStateController.transform.position;
            playerStateController.playerConroller.playerHasDestinationToResource = false;
        }

        // After the first reset, stateEnum is Deffault, so this block does not run again in the
        // same frame.
        if (playerStateController.stateEnum == PlayerStateEnum.Attack)
        {
            // Resets when the animator's attack type no longer matches the one held in player
            // stats.
            if (playerStateController.animatorController.attackAnimationType != playerStateController.playerStatsSO.attackAnimation)
            {
                playerStateController.animatorController.PlayerCollectDisable();
                playerStateController.animatorController.PlayerAttackDisable();
                playerStateController.resourceDetector.scannerIsInactive = false;
                playerStateController.stateEnum = PlayerStateEnum.Deffault;
                playerStateController.playerConroller.playerCanCollectResource = false;
                playerStateController.inCollect = false;
                playerStateController.inAttack = false;
                playerStateController.navMeshAgent.destination = playerStateController.transform.position;
                playerStateController.playerConroller.playerHasDestinationToResource = false;
            }
        }           
    }   
}
