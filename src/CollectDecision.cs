/*
 * Decides on each call whether the player should be in the collect state, and starts or cancels
 * collecting through the inventory as a side effect. It caches the detected resource's
 * CollectableGameObject and then checks in order: movement input cancels an active collect, a
 * pressed button with an unsuitable instrument cancels with a message, a stopped player already in
 * the collect state resumes, and a pressed button starts a new collect. Whenever a drop container
 * is hidden, its loot must fit in the inventory before collecting begins. Order matters, since a
 * branch that returns stops the later ones from running.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "PluggablePlayer/Decisions/Collect")]
public class CollectDecision : PlayerDecision
{
    private CollectableGameObject targetCollectable;

    public override bool Decide(PlayerStateController controller)
    {
        return Collect(controller);
    }

    private bool Collect(PlayerStateController controller)
    {
        Debug.DrawRay(controller.transform.position, controller.transform.forward.normalized * 10, Color.green);
        if(controller.resourceDetector.currentResource != null &&
         controller.resourceDetector.currentResource.GetComponent<CollectableGameObject>() != null)
        {
            targetCollectable = controller.resourceDetector.currentResource.GetComponent<CollectableGameObject>();
        }
        // Any nonzero movement axis during an active collect hands control back to movement and
        // turns the detector's scanner back on.
        if(controller.stateEnum == PlayerStateEnum.Collect &&
         (controller.playerConroller.horizontalValue != 0 ||
         controller.playerConroller.verticalValue != 0))
        {
            controller.stateEnum = PlayerStateEnum.Deffault;
            controller.resourceDetector.scannerIsInactive = false;
            controller.playerManager.playerInventory.OnEndCollect();
            return false;
        }
        // Uses targetCollectable, which can belong to an earlier target when the current one has no
        // CollectableGameObject.
        if(controller.collectButtonPressed.value && controller.resourceDetector.currentResource != null && 
        !controller.playerManager.playerInventory.CanCollectResource(targetCollectable.requireInstrumentType))
        {
            controller.MessageNoInstrument();
            controller.stateEnum = PlayerStateEnum.Deffault;
            controller.playerManager.playerInventory.OnEndCollect();
            return false;
        }
        // Resuming requires the agent to have stopped completely; a velocity magnitude of even
        // 0.01 falls through to the button check below.
        if(controller.stateEnum == PlayerStateEnum.Collect)
        {
            if (controller.navMeshAgent.velocity.magnitude == 0)
            {
                if (controller.resourceDetector.currentResource != null && controller.playerManager.playerInventory
                .CanCollectResource(targetCollectable.requireInstrumentType))
                {
                    if(targetCollectable.dropContainer == null)
                    {
                        controller.playerManager.playerInventory.OnBeginCollect(targetCollectable.requireInstrumentType);
                        return true;
                    }
                    else
                    {
                        // A visible container skips the space check; only a hidden container's
                        // drop list has to fit in the inventory.
                        if(targetCollectable.dropContainer.isVisible)
                        {
                            controller.playerManager.playerInventory.OnBeginCollect(targetCollectable.requireInstrumentType);
                            return true;
                        }
                        // CanCollectLoot judges by the container's drop list, so a full inventory
                        // turns the attempt into a no-space message and a default state.
                        if(controller.playerManager.playerInventory.CanCollectLoot(targetCollectable.dropContainer.dropList))
                        {
                            controller.playerManager.playerInventory.OnBeginCollect(targetCollectable.requireInstrumentType);
                            return true;
                        }
                        else
                        {
                            controller.MessageNoSpaceInInventory();
                            controller.stateEnum = PlayerStateEnum.Deffault;
                            return false;
                        }
                    }
                }
            }
        }
        // Unlike the resume branch, this one does not wait for the agent to stop, and it also sets
        // the collect state itself.
        if(controller.collectButtonPressed.value)
        {
            if(controller.resourceDetector.currentResource != null)
            {
                if(targetCollectable.dropContainer == null)
                {
                    controller.playerManager.playerInventory.OnBeginCollect(targetCollectable.requireInstrumentType);
                    controller.stateEnum = PlayerStateEnum.Collect;
                    return true;
                }
                else
                {
                    if(targetCollectable.dropContainer.isVisible)
                    {
                        controller.playerManager.playerInventory.OnBeginCollect(targetCollectable.requireInstrumentType);
                        controller.stateEnum = PlayerStateEnum.Collect;
                        return true;
                    }
                    if(controller.playerManager.playerInventory.CanCollectLoot(targetCollectable.dropContainer.dropList))
                    {
                        controller.playerManager.playerInventory.OnBeginCollect(targetCollectable.requireInstrumentType);
                        controller.stateEnum = PlayerStateEnum.Collect;
                        return true;
                    }
                    else
                    {
                        controller.MessageNoSpaceInInventory();
                        controller.stateEnum = PlayerStateEnum.Deffault;
                        return false;
                    }
                }
            }
            else
            {
                // With the button held and no resource detected, the state still switches to
                // collect and true is returned, without calling OnBeginCollect.
                controller.stateEnum = PlayerStateEnum.Collect;
                return true;
            }

        }
        // No button and no resumable collect leaves the state untouched.
        return false;
    }
}
