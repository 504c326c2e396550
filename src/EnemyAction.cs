using UnityEngine;

/// <summary>
/// What an enemy does while one of its states runs; EnemyStateController calls Act every frame for
/// the current state.
/// </summary>
public abstract class EnemyAction : ScriptableObject
{
    public abstract void Act(EnemyStateController controller);
}
