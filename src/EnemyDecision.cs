using UnityEngine;

/// <summary>
/// Whether an enemy's state should run (or, for the switch decisions, change); EnemyStateController
/// asks it every frame.
/// </summary>
public abstract class EnemyDecision : ScriptableObject
{
    public abstract bool Decide(EnemyStateController controller);
}
