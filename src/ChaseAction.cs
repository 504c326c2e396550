/*
 * Chase step for an enemy state: each call points the nav agent at the chase target's current
 * position and clears the stop flag, so movement resumes.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Actions/Chase")]
public class ChaseAction : EnemyAction
{

    public override void Act(EnemyStateController controller)
    {
        Chase(controller);
    }

    private void Chase(EnemyStateController controller)
    {
        controller.navMeshAgent.destination = controller.chaseTarget.position;
        controller.navMeshAgent.isStopped = false;
    }
}
