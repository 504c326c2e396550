using UnityEngine;

/// <summary>
/// Sets the parameters of the player model's Animator. It remembers the instrument and attack
/// type an animation was started with, so the animation events and the animator's behaviours can
/// see that the equipment changed while it played.
/// </summary>
public class PlayerAnimationController : MonoBehaviour
{
    [HideInInspector]
    public InstrumentType instrumentType = InstrumentType.Hand;
    [HideInInspector]
    public AttackAnimation attackAnimationType = AttackAnimation.Hand;

    private const string dieParameter = "Die";
    private const string hasItemInHandParameter = "HasItemInHand";
    private const string attackParameter = "Attack";
    private const string attackTypeParameter = "AttackType";
    private const string attackSpeedParameter = "AttackSpeed";
    private const string collectParameter = "Collect";
    private const string instrumentParameter = "InstrumentType";
    private const string speedParameter = "Speed";

    private Animator animator;
    private PlayerManager playerManager;
    private PlayerStateController stateController;

    /// <summary>
    /// The Animator of the active model (the other gender's model is destroyed by PlayerManager).
    /// </summary>
    private Animator Animator
    {
        get
        {
            if (animator == null || !animator.gameObject.activeInHierarchy)
            {
                animator = GetComponentInChildren<Animator>();
            }
            return animator;
        }
    }

    private void Awake()
    {
        playerManager = GetComponent<PlayerManager>();
        stateController = GetComponent<PlayerStateController>();
    }

    public void PlayerDieEnable()
    {
        Animator.SetBool(attackParameter, false);
        Animator.SetBool(collectParameter, false);
        Animator.SetBool(dieParameter, true);
    }

    public void HasItemInHandEnable()
    {
        Animator.SetBool(hasItemInHandParameter, true);
    }

    public void HasItemInHandDisable()
    {
        Animator.SetBool(hasItemInHandParameter, false);
    }

    /// <summary>
    /// The attack clip follows the weapon's attack animation and plays at the player's attack
    /// speed.
    /// </summary>
    public void PlayerAttackEnable()
    {
        attackAnimationType = playerManager.currentPlayerStatsSO.attackAnimation;
        Animator.SetInteger(attackTypeParameter, (int)attackAnimationType);
        Animator.SetFloat(attackSpeedParameter, playerManager.currentPlayerStats.playerCurrentAttackSpeed);
        Animator.SetBool(attackParameter, true);
    }

    public void PlayerAttackDisable()
    {
        Animator.SetBool(attackParameter, false);
    }

    /// <summary>
    /// The collect clip follows the tool used on the current resource: the held instrument that
    /// the resource requires, or the hand when the resource needs none.
    /// </summary>
    public void PlayerCollectEnable()
    {
        InstrumentType used = playerManager.currentPlayerStatsSO.instrumentType;
        CollectableGameObject target = stateController.currentResource != null ?
            stateController.currentResource.GetComponent<CollectableGameObject>() : null;
        if (target != null)
        {
            used &= target.requireInstrumentType;
        }
        if ((used & ~InstrumentType.Hand) != 0)
        {
            used &= ~InstrumentType.Hand;
        }
        instrumentType = used == 0 ? InstrumentType.Hand : used;
        Animator.SetInteger(instrumentParameter, (int)instrumentType);
        Animator.SetBool(collectParameter, true);
    }

    public void PlayerCollectDisable()
    {
        Animator.SetBool(collectParameter, false);
    }

    public void SetSpeed(float speed)
    {
        Animator.SetFloat(speedParameter, speed);
    }
}
