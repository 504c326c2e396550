using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The player's state machine on the player root. It holds the references and flags the pluggable
/// decisions and actions and the animation events read, and each frame asks the attack decision
/// (the auto one in auto mode) and then the collect decision, running the matching action when a
/// decision holds.
/// </summary>
public class PlayerStateController : MonoBehaviour
{
    public PlayerStatsSO playerStatsSO;
    public NotificationEvent notificationEvent;
    [Tooltip("True while the attack button is held")]
    public BoolSO attackButtonPressed;
    [Tooltip("True while the collect button is held")]
    public BoolSO collectButtonPressed;

    [Tooltip("Attack decision when the player plays by hand")]
    public PlayerDecision attackDecision;
    [Tooltip("Attack decision in auto mode")]
    public PlayerDecision autoAttackDecision;
    public PlayerAction attackAction;
    public PlayerDecision collectDecision;
    public PlayerAction collectAction;

    [HideInInspector]
    public PlayerManager playerManager;
    [HideInInspector]
    public Inventory playerInventory;
    [HideInInspector]
    public PlayerConroller playerConroller;
    [HideInInspector]
    public PlayerAnimationController animatorController;
    [HideInInspector]
    public EnemyDetector enemyDetector;
    [HideInInspector]
    public ResourceDetector resourceDetector;
    [HideInInspector]
    public NavMeshAgent navMeshAgent;

    [HideInInspector]
    public Transform currentEnemy;
    [HideInInspector]
    public Transform currentResource;
    [HideInInspector]
    public PlayerStateEnum stateEnum = PlayerStateEnum.Deffault;
    [HideInInspector]
    public bool inAttack;
    [HideInInspector]
    public bool inCollect;
    [HideInInspector]
    public bool isAttacked;
    [HideInInspector]
    public bool isAutoMode;

    private void Awake()
    {
        playerManager = GetComponent<PlayerManager>();
        playerInventory = GetComponent<Inventory>();
        playerConroller = GetComponent<PlayerConroller>();
        animatorController = GetComponent<PlayerAnimationController>();
        enemyDetector = GetComponent<EnemyDetector>();
        resourceDetector = GetComponent<ResourceDetector>();
        navMeshAgent = GetComponent<NavMeshAgent>();
    }

    private void Update()
    {
        // A dead player neither attacks nor collects.
        if (playerManager.currentPlayerStats.isDie)
        {
            return;
        }

        PlayerDecision currentAttackDecision = isAutoMode ? autoAttackDecision : attackDecision;
        if (currentAttackDecision.Decide(this))
        {
            attackAction.Act(this);
            return;
        }

        // In auto mode the resource picked by the detector from the resource list is collected
        // as if the collect button had been pressed.
        if (isAutoMode && stateEnum == PlayerStateEnum.Deffault && !inCollect && resourceDetector.currentResource != null)
        {
            stateEnum = PlayerStateEnum.Collect;
        }
        if (collectDecision.Decide(this))
        {
            collectAction.Act(this);
        }
    }

    public void MessageNoAmmo()
    {
        notificationEvent.Raise(NotificationType.NoAmmo);
    }

    public void MessageNoInstrument()
    {
        notificationEvent.Raise(NotificationType.NoInstrument);
    }

    public void MessageNoSpaceInInventory()
    {
        notificationEvent.Raise(NotificationType.NoSpaceInInventory);
    }

    /// <summary>
    /// Called when an enemy hits the player (the enemies' attack event), so the auto attack
    /// strikes back and a held attack goes on.
    /// </summary>
    public void PlayerAttacked()
    {
        isAttacked = true;
    }

    public void PlayerNotAttacked()
    {
        isAttacked = false;
    }

    /// <summary>
    /// The auto button: the detector picks resources from the resource list and the player
    /// collects them by itself.
    /// </summary>
    public void AutoModeOn()
    {
        isAutoMode = true;
        resourceDetector.AutoLootOn();
    }

    public void AutoModeOff()
    {
        isAutoMode = false;
        resourceDetector.AutoLootOff();
    }
}
