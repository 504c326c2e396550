using UnityEngine;

public class HillExitBehaviour : StateMachineBehaviour
{
    /// <summary>
    /// When the heal animation ends, the state resets and the spell flag is cleared.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        EnemyStateController controller = animator.GetComponentInParent<EnemyStateController>();
        if (controller != null)
        {
            controller.stateEnum = StateEnum.Deffault;
            controller.animatorController.SpellAttackDisable();
        }
    }

}
