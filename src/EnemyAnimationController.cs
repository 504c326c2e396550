using UnityEngine;

/// <summary>
/// Sets the enemy animator's parameters. The attack clips call EnemyAnimationEvents at their hit
/// point, and the *ExitBehaviour state behaviours clear the flags when a clip ends.
/// </summary>
public class EnemyAnimationController : MonoBehaviour
{
    public Animator animator;
    private int speedFloat = Animator.StringToHash("speed");
    private int closeAttackBool = Animator.StringToHash("closeAttack");
    private int distanceAttackBool = Animator.StringToHash("distanceAttack");
    private int spellAttackBool = Animator.StringToHash("spellAttack");
    private int dieTrigger = Animator.StringToHash("die");

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
    }

    public void SetSpeed(float _speed)
    {
        animator.SetFloat(speedFloat, _speed);
    }

    public void CloseAttackEneble()
    {
        animator.SetBool(closeAttackBool, true);
    }

    public void CloseAttackDisable()
    {
        animator.SetBool(closeAttackBool, false);
    }

    public void DistanceAttackEnable()
    {
        animator.SetBool(distanceAttackBool, true);
    }

    public void DistanceAttackDisable()
    {
        animator.SetBool(distanceAttackBool, false);
    }

    public void SpellAttackEnable()
    {
        animator.SetBool(spellAttackBool, true);
    }

    public void SpellAttackDisable()
    {
        animator.SetBool(spellAttackBool, false);
    }

    public void EnemyDieEnable()
    {
        animator.SetTrigger(dieTrigger);
    }
}
