using UnityEngine;

/// <summary>
/// A pluggable check of the player's state machine: PlayerStateController asks it each frame
/// whether its state applies (PlayerAttackDecision, PlayerAutoAttackDecision, CollectDecision).
/// </summary>
public abstract class PlayerDecision : ScriptableObject
{
    public abstract bool Decide(PlayerStateController controller);
}
