using UnityEngine;

/// <summary>
/// The enemy's ranged attack: range and power from its base stats.
/// </summary>
public class EnemyDistanceAttackAbility : MonoBehaviour
{
    public float attackDistanceRange;
    public int attackDistancePower;

    private void Start()
    {
        EnemyStatesLoader statesLoader = GetComponentInParent<EnemyStatesLoader>();
        if (statesLoader != null && statesLoader.baseState != null)
        {
            attackDistanceRange = statesLoader.baseState.attackDistanceRange;
            attackDistancePower = statesLoader.baseState.attackDistancePower;
        }
    }
}
