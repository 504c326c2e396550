using UnityEngine;

/// <summary>
/// A pluggable step of the player's state machine: PlayerStateController runs it each frame its
/// decision holds (PlayerAttackAction, CollectAction).
/// </summary>
public abstract class PlayerAction : ScriptableObject
{
    public abstract void Act(PlayerStateController controller);
}
