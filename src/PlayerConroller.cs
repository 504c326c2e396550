using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Moves the player through its NavMeshAgent: by the joystick's axes, to a resource's point or
/// after a moving enemy, and tells the state machine when the player is close enough to attack or
/// to collect (playerCurrentAttackDistance and playerCollectDistance of the player's stats).
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class PlayerConroller : MonoBehaviour
{
    [Tooltip("Joystick's horizontal axis, -1 to 1")]
    public float horizontalValue;
    [Tooltip("Joystick's vertical axis, -1 to 1")]
    public float verticalValue;

    [HideInInspector]
    public bool playerCanAttackEnemy;
    [HideInInspector]
    public bool playerCanCollectResource;
    [HideInInspector]
    public bool playerHasDestinationToResource;
    [Tooltip("The player's position, written each frame for the minimap and the effects")]
    public Vector3SO playerPosition;

    private NavMeshAgent navMeshAgent;
    private PlayerManager playerManager;
    private PlayerAnimationController animationController;

    private Vector3 resourceDestination;
    private Transform movingTarget;
    private bool movedByJoystick;

    private void Awake()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        playerManager = GetComponent<PlayerManager>();
        animationController = GetComponent<PlayerAnimationController>();
    }

    private void Start()
    {
        navMeshAgent.speed = playerManager.currentPlayerStats.playerCurrentMovementSpeed * playerManager.movementMultiplier;
    }

    private void Update()
    {
        playerPosition.value = transform.position;
        if (playerManager.currentPlayerStats.isDie)
        {
            return;
        }

        if (horizontalValue != 0 || verticalValue != 0)
        {
            // The joystick overrides any walk to a target; the agent heads one unit ahead in the
            // stick's direction, so it goes at its own speed.
            Vector3 direction = new Vector3(horizontalValue, 0, verticalValue);
            movingTarget = null;
            playerHasDestinationToResource = false;
            movedByJoystick = true;
            navMeshAgent.destination = transform.position + direction.normalized;
        }
        else if (movedByJoystick)
        {
            movedByJoystick = false;
            PlayerStop();
        }

        if (movingTarget != null)
        {
            FollowMovingTarget();
        }

        if (playerHasDestinationToResource &&
            Vector3.Distance(transform.position, resourceDestination) <= playerManager.currentPlayerStats.playerCollectDistance)
        {
            playerHasDestinationToResource = false;
            playerCanCollectResource = true;
            PlayerStop();
        }

        animationController.SetSpeed(navMeshAgent.velocity.magnitude);
    }

    /// <summary>
    /// Walks to a fixed point (the point on a resource); once within the collect distance the
    /// player stops and may collect.
    /// </summary>
    public void MoveToTarget(Vector3 target)
    {
        movingTarget = null;
        resourceDestination = target;
        playerHasDestinationToResource = true;
        navMeshAgent.destination = target;
    }

    /// <summary>
    /// Follows a moving target (an enemy); once within the attack distance the player stops and
    /// may attack.
    /// </summary>
    public void MoveToMovingTarget(Transform target)
    {
        playerHasDestinationToResource = false;
        movingTarget = target;
        FollowMovingTarget();
    }

    public void PlayerStop()
    {
        movingTarget = null;
        navMeshAgent.ResetPath();
        navMeshAgent.velocity = Vector3.zero;
    }

    private void FollowMovingTarget()
    {
        if (!movingTarget.gameObject.activeInHierarchy)
        {
            PlayerStop();
            return;
        }
        if (Vector3.Distance(transform.position, movingTarget.position) <= playerManager.currentPlayerStats.playerCurrentAttackDistance)
        {
            playerCanAttackEnemy = true;
            PlayerStop();
        }
        else
        {
            playerCanAttackEnemy = false;
            navMeshAgent.destination = movingTarget.position;
        }
    }
}
