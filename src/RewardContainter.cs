using System;
using System.Collections.Generic;

/// <summary>
/// A reward chest: its id, name, rarity and the prizes it may give.
/// </summary>
[Serializable]
public class RewardContainter
{
    public int id;
    public string name;
    public RewardChestType chest;
    public List<Reward> rewardList = new List<Reward>();

    /// <summary>
    /// One prize drawn at random from the list; null when the list is empty.
    /// </summary>
    public Reward GetReward()
    {
        if (rewardList == null || rewardList.Count == 0)
        {
            return null;
        }
        return rewardList[UnityEngine.Random.Range(0, rewardList.Count)];
    }
}
