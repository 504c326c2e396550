using UnityEngine;

/// <summary>
/// The enemy's melee attack: range, reload time and power from its base stats. The reload time
/// counts up every frame; AttackAction resets it when an attack starts.
/// </summary>
public class EnemyCloseAttackAbility : MonoBehaviour
{
    public float attackCloseRange;
    public float attackCloseRate;
    public int attackClosePower;
    [HideInInspector]
    public float stateCloseTimeElapsed;

    private void Start()
    {
        EnemyStatesLoader statesLoader = GetComponentInParent<EnemyStatesLoader>();
        if (statesLoader != null && statesLoader.baseState != null)
        {
            attackCloseRange = statesLoader.baseState.attackCloseRange;
            attackCloseRate = statesLoader.baseState.attackCloseRate;
            attackClosePower = statesLoader.baseState.attackClosePower;
        }
    }

    private void Update()
    {
        stateCloseTimeElapsed += Time.deltaTime;
    }

    public bool CheckIfCloseReloadTimeElapsed(float duration)
    {
        return stateCloseTimeElapsed >= duration;
    }
}
