/*
 * When the attached animator state is exited, the parent enemy controller goes back to its default
 * state and its close-attack animation is disabled.
 */
using UnityEngine;

public class CloseAttackExitBehaviour : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        EnemyStateController controller = animator.GetComponentInParent<EnemyStateController>();
        if (controller != null)
        {
            controller.stateEnum = StateEnum.Deffault;
            controller.animatorController.CloseAttackDisable();
        }
    }
}
