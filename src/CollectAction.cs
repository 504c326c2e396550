/*
 * Moves the player toward a detected resource and starts the gathering animation once it is
 * reachable. Each call updates the animator's speed. When a resource is detected and no collection
 * is running, it stops the detector from scanning, checks the player's instrument against the
 * resource's requirement and casts up to three rays to find a reachable point on it. When the
 * controller grants permission, it faces the resource, halts and sets inCollect, which keeps later
 * calls from repeating this; otherwise it walks to the hit point.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "PluggablePlayer/Actions/Collect")]
public class CollectAction : PlayerAction
{
    /// <summary>
    /// Shared by all three rays. Because of short-circuit evaluation it ends up holding the result
    /// of the last ray cast, which is the one that passed when the test succeeds. As fields, these
    /// values carry over between calls and between any controllers that run the same instance.
    /// </summary>
    private RaycastHit hit;
    private Vector3 offsetPoint = new Vector3();
    private Vector3 offsetPointInv = new Vector3();

    public override void Act(PlayerStateController controller)
    {
        Collect(controller);
    }

    private void Collect(PlayerStateController controller)
    {
        controller.animatorController.SetSpeed(controller.navMeshAgent.velocity.magnitude);
        if(controller.playerConroller != null)
        {
            if(controller.resourceDetector.currentResource != null)
            {
                controller.currentResource = controller.resourceDetector.currentResource;
                if(!controller.inCollect)
                {
                    // Set before the instrument test, so it stays set even when that test fails.
                    controller.resourceDetector.scannerIsInactive = true;
                    // The instrument types are combined as bit flags: a player value of 0b0110
                    // against a requirement of 0b0010 gives 0b0010 and passes, while a requirement
                    // of 0b0001 gives zero and the resource is skipped.
                    if((controller.playerStatsSO.instrumentType &
                        controller.resourceDetector.currentResource.GetComponent<CollectableGameObject>().requireInstrumentType) != 0)
                    {
                        offsetPoint.x = controller.transform.position.x;
                        offsetPoint.y = controller.transform.position.y;
                        offsetPoint.z = controller.transform.position.z - 10;
                        offsetPointInv.x = controller.resourceDetector.currentResource.position.x;
                        offsetPointInv.y = controller.resourceDetector.currentResource.position.y;
                        offsetPointInv.z = controller.resourceDetector.currentResource.position.z - 3;
                        // Three rays look for a clear line to the target: from the player, from a
                        // point 10 units behind on z, and from 3 units behind the resource. A hit
                        // counts only when the hit object's name matches the resource's name.
                        if((Physics.Raycast(controller.transform.position, controller.resourceDetector.currentResource.position - 
                        controller.transform.position, out hit,
                        100, controller.resourceDetector.mask) && hit.transform.name == controller.currentResource.name)
                        || (Physics.Raycast(offsetPoint, controller.resourceDetector.currentResource.position - offsetPoint, out hit,
                        100, controller.resourceDetector.mask) && hit.transform.name == controller.currentResource.name
                        || Physics.Raycast(offsetPointInv, controller.resourceDetector.currentResource.position - offsetPointInv, out hit,
                        100, controller.resourceDetector.mask) && hit.transform.name == controller.currentResource.name))
                        {
                            controller.navMeshAgent.destination = hit.point;
                            // The permission flag is consumed here, so the animation starts once
                            // per grant; until it is granted, the player keeps walking toward the
                            // hit point below.
                            if(controller.playerConroller.playerCanCollectResource)
                            {
                                controller.transform.LookAt(controller.resourceDetector.currentResource);
                                // LookAt can tilt the body toward a target above or below; keeping
                                // only the yaw holds the player upright.
                                controller.transform.rotation = Quaternion.Euler(0, controller.transform.rotation.eulerAngles.y, 0);
                                controller.navMeshAgent.velocity = new Vector3(0, 0, 0);
                                controller.inCollect = true;
                                controller.playerConroller.playerCanCollectResource = false;
                                controller.animatorController.PlayerCollectEnable();
                                return;
                            }
                            controller.playerConroller.MoveToTarget(hit.point);
                        }
                    }
                }
            }
        }
    }
}
