using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The reward chests: each with its id, name (also its box sprite and its cloud item name),
/// rarity and the prizes it may give.
/// </summary>
[CreateAssetMenu(menuName = "Rewards/RewardsStorage", fileName = "RewardsStorage")]
public class RewardsStorage : ScriptableObject
{
    public List<RewardContainter> rewards = new List<RewardContainter>();
}
