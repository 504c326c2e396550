using UnityEngine;

/// <summary>
/// How far the enemy notices the player, from its base stats; an enemy without it never becomes
/// active (ActiveStateDecision).
/// </summary>
public class EnemyCallEnemyAbility : MonoBehaviour
{
    public float playerDetectRadius;

    private void Start()
    {
        EnemyStatesLoader statesLoader = GetComponentInParent<EnemyStatesLoader>();
        if (statesLoader != null && statesLoader.baseState != null)
        {
            playerDetectRadius = statesLoader.baseState.playerDetectRadius;
        }
    }
}
