using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The enemy's state machine on the enemy root. It holds the references the pluggable decisions
/// and actions and the animation events read, and each frame asks the decisions of the current
/// state: from Deffault the close attack, the distance attack, the heal and the chase in that
/// order; in DistanceAttack and HillAbillity its decision, which stops the clip when the reason is
/// gone, after which the clip's exit behaviour returns the state to Deffault.
/// </summary>
public class EnemyStateController : MonoBehaviour
{
    public PlayerStatsSO playerStatsSO;
    [Tooltip("Where the player is; written here every frame from the chase target")]
    public Vector3SO playerPosition;
    [Tooltip("Raised when the enemy's attack hits the player")]
    public GameEvent enemyAttack;
    public Transform eyes;

    public EnemyDecision closeAttackDecision;
    public EnemyAction attackAction;
    public EnemyDecision distanceAttackDecision;
    public EnemyDecision hillDecision;
    public EnemyDecision activeDecision;
    public EnemyAction chaseAction;

    [HideInInspector]
    public Transform chaseTarget;
    [HideInInspector]
    public NavMeshAgent navMeshAgent;
    [HideInInspector]
    public EnemyAnimationController animatorController;
    [HideInInspector]
    public GameObject enemyManager;
    [HideInInspector]
    public StateEnum stateEnum = StateEnum.Deffault;

    private MobHealth mobHealth;

    private void Awake()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        animatorController = GetComponent<EnemyAnimationController>();
        mobHealth = GetComponent<MobHealth>();
        if (eyes == null)
        {
            eyes = transform;
        }
    }

    private void Start()
    {
        EnemyStatesLoader statesLoader = GetComponentInParent<EnemyStatesLoader>();
        if (statesLoader != null && statesLoader.baseState != null)
        {
            navMeshAgent.speed = statesLoader.baseState.movementSpeed;
        }
    }

    private void Update()
    {
        // The enemy is a prefab placed at run time, so the player is found through the stats asset;
        // it is spawned after the scene's objects, and again after each death.
        if (mobHealth.enemyDead || playerStatsSO.playerManager == null)
        {
            return;
        }
        chaseTarget = playerStatsSO.playerManager.transform;
        playerPosition.value = chaseTarget.position;
        animatorController.SetSpeed(navMeshAgent.velocity.magnitude);

        switch (stateEnum)
        {
            case StateEnum.DistanceAttack:
                distanceAttackDecision.Decide(this);
                LookAtTarget();
                break;
            case StateEnum.HillAbillity:
                hillDecision.Decide(this);
                break;
            default:
                if (closeAttackDecision.Decide(this))
                {
                    stateEnum = StateEnum.CloseAttack;
                    attackAction.Act(this);
                }
                else if (distanceAttackDecision.Decide(this))
                {
                    stateEnum = StateEnum.DistanceAttack;
                    navMeshAgent.destination = transform.position;
                    LookAtTarget();
                    animatorController.DistanceAttackEnable();
                }
                else if (hillDecision.Decide(this))
                {
                    stateEnum = StateEnum.HillAbillity;
                    navMeshAgent.destination = transform.position;
                    animatorController.SpellAttackEnable();
                }
                else
                {
                    // Out of close range the close attack is over at once, even before its clip
                    // has started.
                    if (stateEnum == StateEnum.CloseAttack)
                    {
                        stateEnum = StateEnum.Deffault;
                    }
                    if (activeDecision.Decide(this))
                    {
                        chaseAction.Act(this);
                    }
                    else
                    {
                        navMeshAgent.isStopped = true;
                    }
                }
                break;
        }
    }

    private void LookAtTarget()
    {
        transform.LookAt(new Vector3(chaseTarget.position.x, transform.position.y, chaseTarget.position.z));
    }
}
