/*
 * Rerolls the random factor each time this Animator state is entered; NatureAnimationController
 * must be on the Animator's GameObject.
 */
using UnityEngine;

public class NatureCollectAnimation : StateMachineBehaviour
{
    private NatureAnimationController animationController;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animationController = animator.GetComponent<NatureAnimationController>();
        animationController.GetRandom();
    }
}
